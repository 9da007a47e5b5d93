// Scene "Desktop", the network part: the NetworkManager with its bootstrap and pulse, the
// networked player with its fireball, and the NetworkUI panel.
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.UI;
using static Player.Build;

namespace Player
{
    public static partial class Scenes
    {
        static partial void DesktopNet(uiMain main, GameObject canvas)
        {
            // The fireball: a trigger sphere flying forward at its speed, no gravity.
            var ball = new GameObject("FireBall");
            ball.AddComponent<NetworkObject>();
            ball.AddComponent<SphereCollider>().isTrigger = true;
            ball.AddComponent<Rigidbody>().useGravity = false;
            Set(ball.AddComponent<MoveProjectile>(), "shootForce", 10f);

            // The player every connecting client gets: its name label, animator and fireball.
            var player = new GameObject("Player");
            player.AddComponent<NetworkObject>();
            player.AddComponent<Animator>();
            player.AddComponent<OwnerNetworkAnimator>();
            var basic = player.AddComponent<PlayerBasic>();
            var label = new GameObject("Label");
            label.transform.SetParent(player.transform, false);
            label.transform.localPosition = new Vector3(0, 2, 0);
            basic.label = label.AddComponent<TextMeshPro>();
            Set(player.AddComponent<ShootFireBall>(), "fireball", Prefab(ball));

            var net = new GameObject("NetworkManager");
            net.AddComponent<UnityTransport>();
            net.AddComponent<NetworkManager>().NetworkConfig.PlayerPrefab = Prefab(player);
            net.AddComponent<NetcodeBootstrap>();
            net.AddComponent<HostPing>();

            GameObject panel = At(UI("NetworkUI", canvas.transform, 360, 100, typeof(Image), typeof(NetworkObject)), -Screen.width / 2f + 290, Screen.height / 2f - 140); // right of the Left panel, under the bars and clear of the folder panel
            var ui = panel.AddComponent<NetworkUI>();
            Set(ui, "hostButton", At(Button("Host", panel.transform, "Host", 100).gameObject, -120, 30).GetComponent<Button>());
            Set(ui, "clientButton", At(Button("Client", panel.transform, "Client", 100).gameObject, 0, 30).GetComponent<Button>());
            Set(ui, "exitButton", At(Button("Exit", panel.transform, "Exit", 100).gameObject, 120, 30).GetComponent<Button>());
            Set(ui, "playerName", At(Input("PlayerName", panel.transform, 160).gameObject, -90, -20).GetComponent<TMP_InputField>());
            Set(ui, "playerRole", At(Text("PlayerRole", panel.transform, "", 80).gameObject, 40, -20).GetComponent<TextMeshProUGUI>());
            Set(ui, "playersCountText", At(Text("PlayersCount", panel.transform, "", 80).gameObject, 130, -20).GetComponent<TextMeshProUGUI>());
        }
    }
}
