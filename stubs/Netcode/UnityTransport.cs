// Stand-in for Unity Transport (UTP) of Netcode: holds the address/port a NetworkManager listens on or connects to.
using System;
using UnityEngine;

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : MonoBehaviour
    {
        [Serializable]
        public struct ConnectionAddressData
        {
            public string Address;
            public ushort Port;
            public string ServerListenAddress;
        }

        public ConnectionAddressData ConnectionData = new ConnectionAddressData { Address = "127.0.0.1", Port = 7777, ServerListenAddress = "127.0.0.1" };

        public void SetHostRelayData(string ipAddress, ushort port, byte[] allocationIdBytes, byte[] keyBytes, byte[] connectionDataBytes, bool isSecure = false)
        {
            // The allocation, key and connection bytes and isSecure are ignored in both relay
            // setters; only the address and port are kept.
            ConnectionData.Address = ipAddress;
            ConnectionData.Port = port;
        }

        public void SetClientRelayData(string ipAddress, ushort port, byte[] allocationIdBytes, byte[] keyBytes, byte[] connectionDataBytes, byte[] hostConnectionDataBytes, bool isSecure = false)
        {
            ConnectionData.Address = ipAddress;
            ConnectionData.Port = port;
        }
    }
}
