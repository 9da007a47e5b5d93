// Stand-in for Unity Netcode for GameObjects: NetworkObject, NetworkBehaviour, NetworkVariable and the RPC attributes (RPCs are plain calls).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Netcode
{
    public class NetworkObject : MonoBehaviour
    {
        static ulong nextId = 1;
        [field: NonSerialized] public ulong NetworkObjectId { get; private set; }
        [field: NonSerialized] public ulong OwnerClientId { get; private set; }
        [field: NonSerialized] public bool IsSpawned { get; private set; }
        [field: NonSerialized] public bool IsPlayerObject { get; private set; }
        [field: NonSerialized] public NetworkManager NetworkManager { get; private set; }
        public bool IsOwner => IsSpawned && NetworkManager != null && OwnerClientId == NetworkManager.LocalClientId;

        /// <summary>
        /// No server check is made here, and destroyWithScene is ignored; in Netcode, calling Spawn
        /// on a non-server throws NotServerException.
        /// </summary>
        public void Spawn(bool destroyWithScene = false) { SpawnInternal(NetworkManager.ServerClientId, false, null); }
        public void SpawnWithOwnership(ulong clientId, bool destroyWithScene = false) { SpawnInternal(clientId, false, null); }

        internal void SpawnInternal(ulong owner, bool player, NetworkManager manager)
        {
            if (IsSpawned) return;
            if (manager == null)
            {
                manager = NetworkManager.Singleton;
                if (manager != null && !manager.IsServer && manager.host != null) manager = manager.host;
                if (manager != null && manager.remotes.TryGetValue(owner, out NetworkManager r)) manager = r;
            }
            NetworkManager = manager;
            OwnerClientId = owner;
            IsPlayerObject = player;
            NetworkObjectId = nextId++;
            IsSpawned = true;
            if (manager != null) manager.spawned.Add(this);
            foreach (NetworkBehaviour b in GetComponentsInChildren<NetworkBehaviour>(true)) b.OnNetworkSpawn();
        }

        public void Despawn(bool destroy = true)
        {
            // In this stub any caller may despawn, while Netcode allows only the server to
            // despawn.
            if (!IsSpawned) return;
            foreach (NetworkBehaviour b in GetComponentsInChildren<NetworkBehaviour>(true)) b.OnNetworkDespawn();
            IsSpawned = false;
            if (NetworkManager != null) NetworkManager.spawned.Remove(this);
            if (destroy) Destroy(gameObject);
        }
    }

    public abstract class NetworkBehaviour : MonoBehaviour
    {
        public NetworkObject NetworkObject => GetComponentInParent<NetworkObject>();
        public NetworkManager NetworkManager
        {
            get { NetworkObject no = NetworkObject; return no != null && no.NetworkManager != null ? no.NetworkManager : NetworkManager.Singleton; }
        }
        public bool IsServer => NetworkManager != null && NetworkManager.IsServer;
        public bool IsClient => NetworkManager != null && NetworkManager.IsClient;
        public bool IsHost => NetworkManager != null && NetworkManager.IsHost;
        public bool IsSpawned { get { NetworkObject no = NetworkObject; return no != null && no.IsSpawned; } }
        public bool IsOwner { get { NetworkObject no = NetworkObject; return no != null && no.IsOwner; } }
        public bool IsLocalPlayer { get { NetworkObject no = NetworkObject; return no != null && no.IsOwner && no.IsPlayerObject; } }
        public ulong OwnerClientId { get { NetworkObject no = NetworkObject; return no != null ? no.OwnerClientId : 0; } }

        public virtual void OnNetworkSpawn() { }
        public virtual void OnNetworkDespawn() { }
    }

    public enum NetworkVariableReadPermission { Everyone, Owner }
    public enum NetworkVariableWritePermission { Server, Owner }

    [Serializable]
    public class NetworkVariable<T>
    {
        public delegate void OnValueChangedDelegate(T previousValue, T newValue);
        public OnValueChangedDelegate OnValueChanged;
        public NetworkVariableReadPermission ReadPerm;
        public NetworkVariableWritePermission WritePerm;
        T value;

        public NetworkVariable() { }
        public NetworkVariable(T value, NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
        { this.value = value; ReadPerm = readPerm; WritePerm = writePerm; }

        public T Value
        {
            get => value;
            set
            {
                // WritePerm is stored but never checked, so any side may write; Netcode rejects
                // writes from a client without write permission.
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                T previous = this.value;
                this.value = value;
                OnValueChanged?.Invoke(previous, value);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ServerRpcAttribute : Attribute { public bool RequireOwnership = true; }
    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }
    public struct ServerRpcParams { }
    public struct ClientRpcParams { }
}

namespace Unity.Netcode.Components
{
    public class NetworkAnimator : NetworkBehaviour
    {
        /// <summary>
        /// This stub synchronises no Animator state; only the authority hook is kept.
        /// </summary>
        protected virtual bool OnIsServerAuthoritative() { return true; }
    }
}
