// Stand-in for Unity Netcode for GameObjects: NetworkManager; hosts and clients meet inside this process, nothing crosses a network.
using System;
using System.Collections.Generic;
using Unity.Netcode.Transports.UTP;
using UnityEngine;

namespace Unity.Netcode
{
    [Serializable]
    public class NetworkConfig
    {
        public GameObject PlayerPrefab;
        public bool ConnectionApproval;
    }

    public class NetworkClient
    {
        public ulong ClientId;
        public NetworkObject PlayerObject;
    }

    public class NetworkManager : MonoBehaviour
    {
        public const ulong ServerClientId = 0;
        // A manager whose object is gone (destroyed, or left behind by a fresh engine) is no singleton and listens no more.
        static NetworkManager s_Singleton;
        public static NetworkManager Singleton { get => Live(s_Singleton) ? s_Singleton : null; private set => s_Singleton = value; }
        static bool Live(NetworkManager m) => m != null && m.gameObject != null;

        // Hosts listening in this process, by "address:port" of their transport.
        static readonly Dictionary<string, NetworkManager> hosts = new Dictionary<string, NetworkManager>();

        public class ConnectionApprovalRequest { public ulong ClientNetworkId; public byte[] Payload = new byte[0]; }
        public class ConnectionApprovalResponse { public bool Approved; public bool CreatePlayerObject; }

        public NetworkConfig NetworkConfig = new NetworkConfig();
        public Action<ConnectionApprovalRequest, ConnectionApprovalResponse> ConnectionApprovalCallback;
        public event Action OnServerStarted;
        public event Action<ulong> OnClientConnectedCallback;
        public event Action<ulong> OnClientDisconnectCallback;
        public event Action OnTransportFailure;

        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsHost => IsServer && IsClient;
        public bool IsListening { get; private set; }
        public ulong LocalClientId { get; private set; }

        readonly Dictionary<ulong, NetworkClient> clients = new Dictionary<ulong, NetworkClient>();
        readonly List<NetworkClient> clientList = new List<NetworkClient>();
        public Dictionary<ulong, NetworkClient> ConnectedClients => clients;
        public IReadOnlyList<NetworkClient> ConnectedClientsList => clientList;

        internal readonly List<NetworkObject> spawned = new List<NetworkObject>();
        internal NetworkManager host;
        internal readonly Dictionary<ulong, NetworkManager> remotes = new Dictionary<ulong, NetworkManager>();
        ulong nextClientId = 1;
        string key;

        void Awake() { if (Singleton == null) Singleton = this; }

        void OnDestroy()
        {
            if (IsListening) Shutdown();
            if (Singleton == this) Singleton = null;
        }

        string TransportKey()
        {
            UnityTransport t = GetComponent<UnityTransport>();
            return t == null ? "127.0.0.1:7777" : t.ConnectionData.Address + ":" + t.ConnectionData.Port;
        }

        public bool StartServer() { return StartListening(false); }
        public bool StartHost() { return StartListening(true); }

        bool StartListening(bool asHost)
        {
            if (IsListening) { Debug.LogWarning("Cannot start: NetworkManager is already running."); return false; }
            key = TransportKey();
            if (hosts.TryGetValue(key, out NetworkManager other) && Live(other) && other.IsListening)
            {
                OnTransportFailure?.Invoke();
                return false;
            }
            hosts[key] = this;
            IsListening = IsServer = true;
            IsClient = asHost;
            LocalClientId = ServerClientId;
            nextClientId = 1;
            OnServerStarted?.Invoke();
            if (asHost) Connect(this, ServerClientId);
            return true;
        }

        public bool StartClient()
        {
            if (IsListening) { Debug.LogWarning("Cannot start client: NetworkManager is already running."); return false; }
            // The client connects inside this call, so approval and connect callbacks run before
            // it returns; in Netcode, StartClient returns first and the connection completes on
            // later frames.
            if (!hosts.TryGetValue(TransportKey(), out NetworkManager h) || !Live(h) || !h.IsListening)
            {
                OnTransportFailure?.Invoke();
                return false;
            }
            host = h;
            IsListening = IsClient = true;
            LocalClientId = h.nextClientId++;
            h.remotes[LocalClientId] = this;
            h.Connect(this, LocalClientId);
            return true;
        }

        // Server side: approve, record and spawn the player of a connecting client (this process's own or a remote manager).
        void Connect(NetworkManager peer, ulong id)
        {
            bool createPlayer = true;
            if (NetworkConfig.ConnectionApproval && ConnectionApprovalCallback != null)
            {
                // As Netcode: the response starts unapproved and with no player; the host's own connection cannot be
                // declined, a declined client is disconnected.
                var response = new ConnectionApprovalResponse();
                // The request's Payload is always empty here, while Netcode fills it with the
                // client's NetworkConfig.ConnectionData.
                ConnectionApprovalCallback(new ConnectionApprovalRequest { ClientNetworkId = id }, response);
                if (!response.Approved && peer != this) { remotes.Remove(id); peer.host = null; peer.Shutdown(); return; }
                createPlayer = response.CreatePlayerObject;
            }
            NetworkClient c = new NetworkClient { ClientId = id };
            clients[id] = c;
            clientList.Add(c);
            if (createPlayer && NetworkConfig.PlayerPrefab != null)
            {
                NetworkObject no = Instantiate(NetworkConfig.PlayerPrefab).GetComponent<NetworkObject>();
                if (no != null) { no.SpawnInternal(id, true, peer); c.PlayerObject = no; }
            }
            OnClientConnectedCallback?.Invoke(id);
            if (peer != this) peer.OnClientConnectedCallback?.Invoke(id);
        }

        public void Shutdown(bool discardMessageQueue = false)
        {
            // discardMessageQueue is ignored and everything is torn down at once, whereas Netcode
            // finishes a shutdown later in the frame.
            if (!IsListening) return;
            if (IsServer)
            {
                foreach (NetworkManager r in new List<NetworkManager>(remotes.Values)) r.Shutdown();
                if (hosts.TryGetValue(key, out NetworkManager h) && h == this) hosts.Remove(key);
            }
            else if (host != null)
            {
                host.remotes.Remove(LocalClientId);
                if (host.clients.TryGetValue(LocalClientId, out NetworkClient c)) { host.clients.Remove(LocalClientId); host.clientList.Remove(c); }
                host.OnClientDisconnectCallback?.Invoke(LocalClientId);
            }
            foreach (NetworkObject no in new List<NetworkObject>(spawned)) if (no != null) no.Despawn();
            spawned.Clear();
            bool wasClient = IsClient;
            ulong id = LocalClientId;
            IsListening = IsServer = IsClient = false;
            clients.Clear();
            clientList.Clear();
            host = null;
            if (wasClient) OnClientDisconnectCallback?.Invoke(id);
        }
    }
}
