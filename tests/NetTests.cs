/*
 * Tests the login panel and the networking against a lobby server started for each test. The
 * checks cover hosting, joining, leaving, the lobby pings, and the player's walking and firing.
 * The constructor starts the server and the Desktop scene before every test. W builds the path to
 * the login panel inside the desktop window that holds the uiLogin, and T and On read a part's
 * text and whether it is active. Until runs one frame at a time with a 5 ms sleep, because the
 * lobby's answers arrive over HTTP outside the frame loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Stubs;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using Xunit;

public class NetTests : SceneTest
{
    public NetTests() { LobbyServer.Start(); Start("Desktop"); }

    static string W => "Canvas/Desktop/" + UnityEngine.Object.FindObjectOfType<uiLogin>().transform.parent.name + "/_login/";
    static string T(string p) => Find(W + p).GetComponent<TMP_Text>().text;
    static bool On(string p) => Find(W + p).activeSelf;
    static NetworkManager Net => NetworkManager.Singleton;
    static PlayerBasic Me => UnityEngine.Object.FindObjectOfType<PlayerBasic>();
    // Runs frames until the lobby's answer (over real HTTP) has come in.
    void Until(Func<bool> ok) { for (int i = 0; i < 400 && !ok(); i++) { Run("frames 1"); Thread.Sleep(5); } Assert.True(ok()); }
    // Hosts once the first ping is answered (an answer overwrites the join field with the lobby's code).
    void Host() { Until(() => T("Since") != ""); Run("type " + W + "Alias Ann", "click " + W + "Host", "frames 2"); }

    [Fact]
    public void SignInOffersHostAndPingsTheLobbyEvery3s()
    {
        Until(() => T("Since") != "");
        Assert.True(On("Host"));
        Assert.False(On("Join") || On("Exit"));
        // With no host in the lobby, Since reads 9999.
        Assert.Equal("9999", T("Since"));
        // After 2.5 s there is no new request and after 3.5 s there is exactly one, so pings come
        // 3 s apart.
        int n = LobbyServer.Requests.Length;
        Run("wait 2.5");
        Thread.Sleep(100);
        Assert.Equal(n, LobbyServer.Requests.Length);
        Run("wait 1");
        Until(() => LobbyServer.Requests.Length == n + 1);
    }

    [Fact]
    public void HostSavesTheAliasShowsTheCodeAndSpawnsTheNamedPlayer()
    {
        Host();
        Assert.Equal("Host", T("Role"));
        Assert.Equal("Ann", PlayerPrefs.GetString("playerNameFromLobby"));
        // The join code is six upper-case letters or digits.
        Assert.Matches("^[A-Z0-9]{6}$", Find(W + "JoinCode").GetComponent<TMP_InputField>().text);
        Assert.True(Net.IsHost);
        Assert.Equal("Ann", Me.label.text);
    }

    [Fact]
    public void LobbyOffersClientWhileAHostPingsAndHostOnceItIsGone()
    {
        NetworkManager peer = LobbyServer.StartPeer("Bob");
        Until(() => T("HostedBy") == "Bob");
        // While Bob's host pings, Since reads 0 and the join field takes the server's code, so
        // Join is offered instead of Host.
        Assert.Equal("0", T("Since"));
        Assert.Equal(T("JoinCodeServer"), Find(W + "JoinCode").GetComponent<TMP_InputField>().text);
        Assert.Equal("0", T("LobServer"));
        Assert.True(On("Join") && !On("Host"));
        // A ping after the alias is typed carries it, with an empty role, "-" for the lobby and
        // the server's code.
        Run("type " + W + "Alias Eve", "wait 3");
        Until(() => LobbyServer.Requests.Any(q => q.GetValueOrDefault("ALIAS") == "Eve"));
        var ping = LobbyServer.Requests.Last(q => q.GetValueOrDefault("ALIAS") == "Eve");
        Assert.Equal(("", "-", T("JoinCodeServer")), (ping["ROLE"], ping["LOB"], ping["CODE"]));
        // Once the peer shuts down and over 5 s pass since its last ping, Host is offered again.
        peer.Shutdown();
        Run("wait 6");
        Until(() => float.Parse(T("Since")) > 5);
        Assert.True(On("Host") && !On("Join"));
        Assert.Equal("-", T("Lob"));
    }

    [Fact]
    public void ClientJoinsTheHostAndItsPlayerGetsItsAlias()
    {
        LobbyServer.StartPeer("Bob");
        Until(() => On("Join"));
        Run("type " + W + "Alias Cid", "click " + W + "Join", "frames 2");
        Assert.Equal("Client", T("Role"));
        Assert.True(Net.IsClient && !Net.IsServer);
        Assert.Equal("Cid", Me.label.text);
        Assert.True(On("Exit"));
    }

    [Fact]
    public void ExitShowsOnceConnectedAndShutsTheSessionDown()
    {
        Host();
        Assert.True(On("Exit"));
        Run("click " + W + "Exit");
        Assert.False(Net.IsListening || On("Exit"));
        Assert.Null(Me);
    }

    [Fact]
    public void NetworkUIStartsAndStopsTheSessionAndShowsThePlayers()
    {
        // Each part's screen point hits that part or one of its children, so nothing lies over it.
        foreach (Transform part in Find("Canvas/NetworkUI").transform) // no bar or panel drawn over the buttons and fields
            Assert.True(Player.Player.Under(Player.Player.ScreenPoint(part.gameObject)).transform.IsChildOf(part), part.name);
        Run("type Canvas/NetworkUI/PlayerName Dee", "press Canvas/NetworkUI/Host", "frames 1");
        Assert.Equal("Host", Find("Canvas/NetworkUI/PlayerRole").GetComponent<TMP_Text>().text);
        Assert.Equal("Players:1", Find("Canvas/NetworkUI/PlayersCount").GetComponent<TMP_Text>().text);
        Assert.Equal("Dee", PlayerPrefs.GetString("playerName"));
        Run("press Canvas/NetworkUI/Exit");
        Assert.False(Net.IsListening);
        // With no host at the transport's address, the role still reads Client and the failure is
        // logged.
        Run("press Canvas/NetworkUI/Client"); // no host listens on the transport's address
        Assert.Equal("Client", Find("Canvas/NetworkUI/PlayerRole").GetComponent<TMP_Text>().text);
        Assert.Contains("OnTransportFailure", Log);
    }

    [Fact]
    public void BootstrapLogsTheCallbacksCopiesTheCountAndHostPingSendsAPulse()
    {
        Host();
        Assert.Contains("OnServerStarted", Log);
        Assert.Contains("OnClientConnected", Log);
        // chk copies the count of connected players (1) into HostPing.lob and the Lob text, and go
        // sends a pulse carrying it.
        Run("set NetworkManager NetcodeBootstrap.chk true");
        Assert.Equal(1, Find("NetworkManager").GetComponent<HostPing>().lob);
        Assert.Equal("1", T("Lob"));
        Run("set NetworkManager HostPing.go true");
        Until(() => Log.Contains("Pulse LOB=1"));
    }

    [Fact]
    public void WithConnectionApprovalOnTheHostAdmitsItselfAndAClientWithTheirPlayers()
    {
        // Approval has to be switched on before hosting for the callback to run.
        Net.NetworkConfig.ConnectionApproval = true;
        Host();
        Assert.Contains("OnConnectionApproval", Log);
        Assert.Equal("Ann", Me?.label.text);
        // A second NetworkManager on a new object uses the host's connection data, so the host
        // ends with two clients and two players.
        var guest = new GameObject("Guest");
        guest.AddComponent<UnityTransport>().ConnectionData = Net.GetComponent<UnityTransport>().ConnectionData;
        NetworkManager client = guest.AddComponent<NetworkManager>();
        client.StartClient();
        Assert.True(client.IsClient);
        Assert.Equal(2, Net.ConnectedClients.Count);
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<PlayerBasic>().Length);
    }

    [Fact]
    public void OwnerWalksWithTheArrowsTurningTheWayItGoes()
    {
        Host();
        Vector3 start = Me.transform.position;
        // Half a second on the right arrow moves the player 3 to 4 units along x, leaves z
        // unchanged, turns it to face 90° and sets run to 1; releasing sets run back to 0.
        Run("hold RightArrow", "wait 0.5");
        Assert.InRange(Me.transform.position.x - start.x, 3, 4);
        Assert.Equal(start.z, Me.transform.position.z, 3);
        Assert.Equal(90, Me.transform.eulerAngles.y, 1);
        Assert.Equal(1, Me.GetComponent<Animator>().GetFloat("run"));
        Run("release RightArrow");
        Assert.Equal(0, Me.GetComponent<Animator>().GetFloat("run"));
    }

    [Fact]
    public void FireSpawnsAFireballThatFliesForwardUntilItHitsACollider()
    {
        Host();
        Vector3 at = Me.transform.position;
        // A wall is placed 5 units ahead on z, LeftControl fires, and the ball's parent is the
        // shooter.
        new GameObject("Wall").AddComponent<BoxCollider>().transform.position = at + new Vector3(0, 0, 5);
        Run("key LeftControl");
        var ball = UnityEngine.Object.FindObjectOfType<MoveProjectile>();
        Assert.Equal(Me.GetComponent<ShootFireBall>(), ball.parent);
        // Six frames move the ball 1.5 to 3.5 units forward, and within 0.5 s it hits the wall and
        // is gone.
        Run("frames 6");
        Assert.InRange(ball.transform.position.z - at.z, 1.5f, 3.5f);
        Run("wait 0.5");
        Assert.Null(UnityEngine.Object.FindObjectOfType<MoveProjectile>());
    }
}
