/*
 * This is the host, client and exit menu for a Netcode session. It restores the player name from
 * PlayerPrefs and saves it before starting as host or client. It then shows a player count that
 * the server writes into a network variable and every peer reads.
 */
using Unity.Netcode;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NetworkUI : NetworkBehaviour
{
    [SerializeField] private Button hostButton;
    [SerializeField] private Button clientButton;
    [SerializeField] private Button exitButton;
    [SerializeField] private TextMeshProUGUI playersCountText;
    [SerializeField] public  TMP_InputField playerName;
    [SerializeField] private TextMeshProUGUI playerRole;

    //syncing variable
    private NetworkVariable<int> playersNum = new NetworkVariable<int>();

    private void Awake()
    {
        //Load In the Player Name
        playerName.text = PlayerPrefs.GetString("playerName");

        //Setup UI when selecting Host button
        hostButton.onClick.AddListener(() =>
        {
            PlayerPrefs.SetString("playerName", playerName.text);
            NetworkManager.Singleton.StartHost();
            playerRole.text = "Host";
        });

        //Setup UI when selecting Client button
        clientButton.onClick.AddListener(() =>
        {
             PlayerPrefs.SetString("playerName", playerName.text);
            NetworkManager.Singleton.StartClient();
            playerRole.text = "Client";
        });

        exitButton.onClick.AddListener(() =>
        {
            NetworkManager.Singleton.Shutdown();
        });
    }

    private void Update()
    {                 
        // Shown before the server check, so clients display the value replicated from the server.
        playersCountText.text = "Players:" + playersNum.Value;
        if (!IsServer)
            return;

        //Sync num of player with Clients
        playersNum.Value = NetworkManager.Singleton.ConnectedClients.Count;


        

    }


}
