/*
 * Netcode connection events are tracked here as flags: server started, client connected and
 * approval handled. Each frame the connection state is forwarded to the login window on the object
 * tagged MAIN. When chk is set, it also counts connected clients into lob and passes that count to
 * a HostPing on the same GameObject and to the login window. Handlers are attached in Start and
 * removed in OnDestroy.
 */
using UnityEngine;
using Unity.Netcode;

public class NetcodeBootstrap : MonoBehaviour
{
    public bool            serverStarted = false;
    public bool            clientConnected = false;
    public bool            connectionApproval = false;

    public int             lob = 0;
    public bool            chk;
    private uiMain         main;

    // Start is called before the first frame update
    void Start()
    {
        // Start requires a GameObject tagged MAIN that carries a uiMain component.
        main = GameObject.FindGameObjectWithTag("MAIN").GetComponent<uiMain>();
        AddNetworkManagerCallbacks();      
    }

    void OnDestroy()
    {
        RemoveNetworkManagerCallbacks();
    }

    private void AddNetworkManagerCallbacks() {
        // Removing first means a repeated call cannot subscribe each handler twice.
        RemoveNetworkManagerCallbacks();

        NetworkManager.Singleton.ConnectionApprovalCallback += OnConnectionApproval;
        NetworkManager.Singleton.OnServerStarted += OnServerStarted;
        NetworkManager.Singleton.OnClientConnectedCallback += OnClientConnected;
        NetworkManager.Singleton.OnClientDisconnectCallback += OnClientDisconnect;
        NetworkManager.Singleton.OnTransportFailure += OnTransportFailure;
    }

    private void RemoveNetworkManagerCallbacks() {
        // The singleton may already be destroyed when this object is destroyed, so detaching is
        // skipped then.
        if (NetworkManager.Singleton != null) {
            NetworkManager.Singleton.ConnectionApprovalCallback -= OnConnectionApproval;
            NetworkManager.Singleton.OnServerStarted -= OnServerStarted;
            NetworkManager.Singleton.OnClientConnectedCallback -= OnClientConnected;
            NetworkManager.Singleton.OnClientDisconnectCallback -= OnClientDisconnect;
            NetworkManager.Singleton.OnTransportFailure -= OnTransportFailure;
        }
    }

    // Callbacks

    private void OnServerStarted() {
        Debug.Log("OnServerStarted");
        serverStarted = true;
    }

    private void OnClientConnected(ulong clientId) {
        Debug.Log("OnClientConnected");
        clientConnected = true;
    }

    private void OnClientDisconnect(ulong clientId) {
        Debug.Log("OnClientDisconnect");
        // Every disconnect clears the flag, whichever client it was, so with several clients this
        // reflects the latest event, not a count.
        clientConnected = false;
    }

    private void OnTransportFailure() {
        Debug.Log("OnTransportFailure");
    }

    /// <summary>
    /// Fires only when connection approval is enabled on the NetworkManager; this logs, records
    /// that it ran, and approves the client with its player object.
    /// </summary>
    private void OnConnectionApproval(NetworkManager.ConnectionApprovalRequest request, NetworkManager.ConnectionApprovalResponse response) {
        Debug.Log("OnConnectionApproval");
        connectionApproval = true;
        response.Approved = true;
        response.CreatePlayerObject = true;
    }

    void Update()
    {
        // The sign-in window (registered as main.login) shows this state: Exit once connected, the count.
        if (main.login != null) main.login.SetClientConnected(clientConnected);
        if (chk){
            // The count includes the host's own client when running as host; HostPing must be on
            // this GameObject.
            lob = NetworkManager.Singleton.ConnectedClients.Count;
            GetComponent<HostPing>().lob = lob;
            if (main.login != null) main.login.SetLob(lob);
        }
        
    }
}
