// Replacement for the lobby web server that uiLogin pings (lobby.example) and HostPing pulses (pulse.example):
// a small HTTP server on 127.0.0.1 run inside the player, counting seconds in the player's time. It can
// also play another instance of the app hosting a session (StartPeer), since Netcode here only joins hosts
// of this process.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using UnityEngine;
using UnityEngine.Networking;

namespace Stubs
{
    public static class LobbyServer
    {
        static HttpListener s_Listener;
        static readonly object s_Lock = new object();
        static float s_HostAt = float.NaN;
        static string s_Alias = "", s_Code = "", s_Lob = "";
        static NetworkManager s_Peer;
        public static int Port { get; private set; }
        static readonly List<Dictionary<string, string>> s_Requests = new List<Dictionary<string, string>>();
        /// <summary>The queries received, oldest first (pings and pulses).</summary>
        public static Dictionary<string, string>[] Requests { get { lock (s_Lock) return s_Requests.ToArray(); } }

        /// <summary>Starts the server (or forgets what a running one recorded) and maps lobby.example and
        /// pulse.example to it unless CARPET_HOSTS maps them; port 0 takes a free one.</summary>
        public static int Start(int port = 0)
        {
            lock (s_Lock) { s_Requests.Clear(); s_HostAt = float.NaN; s_Alias = s_Code = s_Lob = ""; s_Peer = null; }
            if (s_Listener == null)
            {
                if (port == 0) { var t = new TcpListener(IPAddress.Loopback, 0); t.Start(); port = ((IPEndPoint)t.LocalEndpoint).Port; t.Stop(); }
                s_Listener = new HttpListener();
                s_Listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                s_Listener.Start();
                Port = port;
                Task.Run(Serve);
            }
            foreach (string host in new[] { "lobby.example", "pulse.example" })
                if (!UnityWebRequest.HostMap.ContainsKey(host)) UnityWebRequest.HostMap[host] = "http://127.0.0.1:" + Port;
            return Port;
        }

        static async Task Serve()
        {
            while (true)
            {
                HttpListenerContext c = await s_Listener.GetContextAsync();
                try
                {
                    byte[] body = Encoding.UTF8.GetBytes(Answer(c.Request.Url.Query));
                    c.Response.ContentType = "text/xml";
                    c.Response.OutputStream.Write(body, 0, body.Length);
                    c.Response.Close();
                }
                catch (Exception) { c.Response.Abort(); } // the caller went away
            }
        }

        static string Answer(string query)
        {
            var q = new Dictionary<string, string>();
            foreach (string part in query.TrimStart('?').Split('&'))
            {
                int eq = part.IndexOf('=');
                q[Uri.UnescapeDataString(eq < 0 ? part : part.Substring(0, eq))] = eq < 0 ? "" : Uri.UnescapeDataString(part.Substring(eq + 1));
            }
            lock (s_Lock)
            {
                s_Requests.Add(q);
                if (q.TryGetValue("a", out string a) && a == "Pulse") return "Pulse LOB=" + q.GetValueOrDefault("LOB");
                float now = Time.time;
                if (s_Peer != null && s_Peer.IsListening) { s_HostAt = now; s_Lob = s_Peer.ConnectedClients.Count.ToString(); }
                else if (q.GetValueOrDefault("ROLE") == "Host")
                {
                    s_HostAt = now; s_Lob = q.GetValueOrDefault("LOB", ""); s_Code = q.GetValueOrDefault("CODE", ""); s_Alias = q.GetValueOrDefault("ALIAS", "");
                }
                string since = float.IsNaN(s_HostAt) ? "9999" : ((int)Math.Max(0, now - s_HostAt)).ToString();
                Func<string, string> x = System.Security.SecurityElement.Escape;
                return "<host><since>" + since + "</since><alias>" + x(s_Alias) + "</alias><code>" + x(s_Code) + "</code><lob>" + x(s_Lob) + "</lob></host>";
            }
        }

        /// <summary>Another instance hosting: a second NetworkManager serving a Relay allocation (no player
        /// of its own, nothing here plays it), reported to the lobby as its host while it runs.</summary>
        public static NetworkManager StartPeer(string alias)
        {
            var go = new GameObject("LobbyPeer");
            UnityTransport transport = go.AddComponent<UnityTransport>();
            NetworkManager peer = go.AddComponent<NetworkManager>();
            if (NetworkManager.Singleton != null) peer.NetworkConfig.PlayerPrefab = NetworkManager.Singleton.NetworkConfig.PlayerPrefab;
            Allocation allocation = RelayService.Instance.CreateAllocationAsync(50).Result;
            string code = RelayService.Instance.GetJoinCodeAsync(allocation.AllocationId).Result;
            transport.SetHostRelayData(allocation.RelayServer.IpV4, (ushort)allocation.RelayServer.Port, allocation.AllocationIdBytes, allocation.Key, allocation.ConnectionData);
            peer.StartServer();
            lock (s_Lock) { s_Peer = peer; s_Alias = alias; s_Code = code; }
            return peer;
        }
    }
}
