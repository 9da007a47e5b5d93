/*
 * Runs a lobby panel that signs in anonymously to Unity Services, then lets the player host or
 * join a Netcode session over Unity Relay. Awake hides all buttons until sign-in finishes, then
 * offers hosting and starts PingServer. Every three seconds PingServer reports role, player count,
 * join code and alias to a lobby web service and reads back an XML host record. The age of that
 * record decides whether the host or the join button is shown, and the code it carries is copied
 * into the field JoinAsClient reads. Other code calls SetClientConnected, which drives the count
 * display and the exit button.
 */
using System;
using System.Globalization;
using System.Xml;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;
using Unity.Netcode.Transports.UTP;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using System.Collections;
using Unity.Netcode;
using System.Threading.Tasks;


public class uiLogin : MonoBehaviour
{
    [SerializeField] TMP_Text _role;
    [SerializeField] TMP_Text hostedBy;
    [SerializeField] TMP_Text lob;
    [SerializeField] TMP_Text since;
    [SerializeField] TMP_Text lobServer;
    [SerializeField] TMP_InputField joinCode;
    [SerializeField] TMP_Text joinCodeServer;
    [SerializeField] TMP_InputField alias;
    [SerializeField] GameObject hostButton;
    [SerializeField] GameObject clientButton;
    [SerializeField] GameObject exitButton;

    private UnityTransport _transport;
    /// <summary>
    /// Passed to CreateAllocationAsync as the relay's maximum number of connections.
    /// </summary>
    private const int MaxPlayers = 50;
    public uiFile _file;
    private XmlDocument ping;
    public bool clientConnected;


    /// <summary>
    /// The parent must carry a uiFile, because this panel registers itself as that file's
    /// main.login.
    /// </summary>
    private async void Awake()
    {
        _file = transform.parent.GetComponent<uiFile>();
        _file.main.login = this;
        _transport = FindObjectOfType<UnityTransport>();
        hostButton.SetActive(false);
        clientButton.SetActive(false);
        exitButton.SetActive(false);
        await Authenticate();
        hostButton.SetActive(true);
        StartCoroutine(PingServer());


    }

    /// <summary>
    /// The number is shown only while clientConnected is true; otherwise it is replaced by "-".
    /// </summary>
    public void SetLob(int v)
    {
        lob.text = v.ToString();
        if (!clientConnected)
        {
            lob.text = "-";
        }
    }

    public void SetClientConnected(bool v)
    {
        clientConnected = v;
        if (!clientConnected) lob.text = "-";
        if (clientConnected) exitButton.SetActive(true);
        else exitButton.SetActive(false);
    }

    /// <summary>
    /// Services must be initialized before sign-in, and both must finish before any Relay call is
    /// made.
    /// </summary>
    private static async Task Authenticate()
    {
        await UnityServices.InitializeAsync();
        await AuthenticationService.Instance.SignInAnonymouslyAsync();
    }

    /// <summary>
    /// The alias is stored under the "playerNameFromLobby" key before connecting. The host button
    /// is hidden so a second allocation cannot be requested. The join code placed in joinCode is
    /// what PingServer then sends as CODE.
    /// </summary>
    public async void JoinAsHost()
    {
        PlayerPrefs.SetString("playerNameFromLobby", alias.text);

        hostButton.SetActive(false);
        _role.text = "Host";

        Allocation allocation = await RelayService.Instance.CreateAllocationAsync(MaxPlayers);
        joinCode.text = await RelayService.Instance.GetJoinCodeAsync(allocation.AllocationId);

        // The transport gets the relay endpoint and keys before StartHost; the final false selects
        // the non-secure connection type.
        _transport.SetHostRelayData(allocation.RelayServer.IpV4, (ushort)allocation.RelayServer.Port,
            allocation.AllocationIdBytes, allocation.Key, allocation.ConnectionData, false);
        _ = NetworkManager.Singleton.StartHost();
    }

    public async void JoinAsClient()
    {
        PlayerPrefs.SetString("playerNameFromLobby", alias.text);

        clientButton.SetActive(false);
        _role.text = "Client";
        // Uses whatever the joinCode field holds, which PingServer overwrites from the server's
        // host/code on each poll.
        JoinAllocation allocation = await RelayService.Instance.JoinAllocationAsync(joinCode.text);
        _transport.SetClientRelayData(allocation.RelayServer.IpV4, (ushort)allocation.RelayServer.Port,
            allocation.AllocationIdBytes, allocation.Key, allocation.ConnectionData,
            allocation.HostConnectionData, false);
        _ = NetworkManager.Singleton.StartClient();
    }

    public async void Shutdown()
    {
        NetworkManager.Singleton.Shutdown();
    }

    IEnumerator PingServer()
    {
        while (true)
        {
            // Only the alias is URL-escaped; role, count and code are sent as the text currently
            // displayed.
            string url = @"https://lobby.example/oracle/index.cgi?Ping&ROLE=" + _role.text
                           + "&LOB=" + lob.text
                           + "&CODE=" + joinCode.text
                           + "&ALIAS=" + Uri.EscapeDataString(alias.text);

            Uri requestUri = new Uri(url);

            using (UnityWebRequest uwr = UnityWebRequest.Get(url))
            {
                string webTxt = "";
                // One frame passes before the request is sent.
                yield return null;
                yield return uwr.SendWebRequest();

                if (uwr.result != UnityWebRequest.Result.Success)
                {
                    // On failure the error text takes the body's place and goes to the XML parser,
                    // where it normally fails into the warning below.
                    webTxt = uwr.error;
                }
                else
                {
                    webTxt = uwr.downloadHandler.text;
                }

                // A new document is built every round, and the null XmlResolver stops external
                // entities from being resolved. If parsing fails, the document stays empty, every
                // lookup below returns null and the panel keeps its previous values.
                ping = new XmlDocument();
                ping.XmlResolver = null;
                try
                {
                    ping.LoadXml(webTxt);
                }
                catch (XmlException)
                {
                    Debug.LogWarning(webTxt);
                }
                Debug.Log(ping.OuterXml);

                // The paths are relative to the document, so they match children of a root element
                // named host.
                if (ping.SelectSingleNode("host/since") != null)
                {
                    since.text = ping.SelectSingleNode("host/since").InnerText;
                    // A since value above 5, or one that is no number, is taken to mean the host is
                    // gone, so hosting is offered instead of joining. Otherwise joining is offered
                    // unless already connected.
                    if (!float.TryParse(since.text, NumberStyles.Float, CultureInfo.InvariantCulture, out float sinceSeconds) || sinceSeconds > 5)
                    {
                        lob.text = "-";
                        clientButton.SetActive(false);
                        hostButton.SetActive(true);
                    }
                    else
                    {
                        clientButton.SetActive(!clientConnected);
                        hostButton.SetActive(false);
                    }
                }

                if (ping.SelectSingleNode("host/alias") != null)
                {
                    hostedBy.text = ping.SelectSingleNode("host/alias").InnerText;
                }

                if (ping.SelectSingleNode("host/code") != null)
                {
                    joinCodeServer.text = ping.SelectSingleNode("host/code").InnerText;
                    // Copied into the input field so a later JoinAsClient uses the code the server
                    // advertises.
                    joinCode.text = joinCodeServer.text;
                }

                if (ping.SelectSingleNode("host/lob") != null)
                {
                    lobServer.text = ping.SelectSingleNode("host/lob").InnerText;
                }

                // The loop has no exit, so polling continues until the GameObject is deactivated
                // or destroyed.
                yield return new WaitForSeconds(3f); //wait x seconds
            }
        }
    }

}
