// Stand-in for Unity Relay: allocations and join codes are made and looked up in this process, on loopback.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Services.Relay.Models;

namespace Unity.Services.Relay
{
    public class RelayServiceException : Exception
    {
        public RelayServiceException(string message) : base(message) { }
    }

    public class RelayService
    {
        public static RelayService Instance { get; } = new RelayService();
        readonly Dictionary<Guid, Allocation> allocations = new Dictionary<Guid, Allocation>();
        readonly Dictionary<string, Allocation> codes = new Dictionary<string, Allocation>(StringComparer.OrdinalIgnoreCase);
        readonly Random random = new Random();
        ushort nextPort = 10000;

        byte[] Bytes(int n) { byte[] b = new byte[n]; random.NextBytes(b); return b; }

        /// <summary>
        /// maxConnections and region are ignored, so any number of clients may join. Unity Relay
        /// caps an allocation at maxConnections and places it in a region.
        /// </summary>
        public Task<Allocation> CreateAllocationAsync(int maxConnections, string region = null)
        {
            Guid id = Guid.NewGuid();
            Allocation a = new Allocation
            {
                AllocationId = id, AllocationIdBytes = id.ToByteArray(), Key = Bytes(64), ConnectionData = Bytes(16),
                RelayServer = new RelayServer { IpV4 = "127.0.0.1", Port = nextPort++ }
            };
            allocations[id] = a;
            return Task.FromResult(a);
        }

        public Task<string> GetJoinCodeAsync(Guid allocationId)
        {
            if (!allocations.TryGetValue(allocationId, out Allocation a))
                return Task.FromException<string>(new RelayServiceException("Allocation not found: " + allocationId));
            foreach (KeyValuePair<string, Allocation> kv in codes) if (kv.Value == a) return Task.FromResult(kv.Key);
            const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            string code;
            do
            {
                char[] c = new char[6];
                for (int i = 0; i < c.Length; i++) c[i] = chars[random.Next(chars.Length)];
                code = new string(c);
            } while (codes.ContainsKey(code));
            codes[code] = a;
            return Task.FromResult(code);
        }

        public Task<JoinAllocation> JoinAllocationAsync(string joinCode)
        {
            if (joinCode == null || !codes.TryGetValue(joinCode.Trim(), out Allocation a))
                return Task.FromException<JoinAllocation>(new RelayServiceException("Join code not found: " + joinCode));
            Guid id = Guid.NewGuid();
            return Task.FromResult(new JoinAllocation
            {
                AllocationId = id, AllocationIdBytes = id.ToByteArray(), Key = Bytes(64), ConnectionData = Bytes(16),
                HostConnectionData = a.ConnectionData, RelayServer = a.RelayServer
            });
        }
    }
}

namespace Unity.Services.Relay.Models
{
    public class RelayServer
    {
        public string IpV4 { get; set; }
        public int Port { get; set; }
    }

    public class Allocation
    {
        public Guid AllocationId { get; set; }
        public byte[] AllocationIdBytes { get; set; }
        public byte[] Key { get; set; }
        public byte[] ConnectionData { get; set; }
        public RelayServer RelayServer { get; set; }
    }

    public class JoinAllocation : Allocation
    {
        public byte[] HostConnectionData { get; set; }
    }
}
