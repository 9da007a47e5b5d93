// The console player: builds a scene, runs the frames and feeds the input commands (DESIGN.md).
using System;
using System.IO;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = "Desktop", script = null, peer = null, data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".carpet");
            int width = 1920, height = 1080;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--script": script = args[++i]; break;
                    case "--data": data = args[++i]; break;
                    case "--lobby": Stubs.LobbyServer.Start(int.Parse(args[++i])); break;
                    case "--peer": peer = args[++i]; break;
                    case "--screen":
                        string[] wh = args[++i].Split('x');
                        width = int.Parse(wh[0]); height = int.Parse(wh[1]);
                        break;
                    default: scene = args[i]; break;
                }
            }
            var player = new Player(data, width, height);
            player.Load(scene);
            if (peer != null) Stubs.LobbyServer.StartPeer(peer);
            TextReader input = script == null ? Console.In : new StringReader(File.ReadAllText(script));
            string line;
            while (!player.Quit && (line = input.ReadLine()) != null)
            {
                try { Console.Write(player.Run(line)); }
                catch (Exception e) { Console.WriteLine("error: " + e.Message); if (script != null) return 1; }
            }
            player.Run("quit");
            return 0;
        }
    }
}
