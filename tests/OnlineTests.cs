/*
 * Tests the online flow against a real game server, which ServerFixture starts once for the whole
 * class. OnlineHall signs in a guest and waits until its session is ready before opening the hall.
 * A second LudoApiClient in the same scene stands in for another player: the tests start its
 * coroutines directly, their callbacks write into locals, and Game.Until steps frames until those
 * locals are set or ten seconds pass. Seat numbers from the callbacks count from zero, while the
 * screen counts seats from one.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public sealed class OnlineTests : IClassFixture<ServerFixture>
{
    private readonly string url;

    public OnlineTests(ServerFixture server) { url = server.Url; }

    /// <summary>
    /// The player's client, signed in, on the online hall.
    /// </summary>
    private void OnlineHall()
    {
        Game.Start(url);
        Game.Click("CONTINUE AS GUEST");
        // Waiting here makes the hall open as online rather than still connecting.
        Game.Until(() => Object.FindObjectOfType<LudoApiClient>().OnlineReady);
        Game.Click("ONLINE");
    }

    /// <summary>
    /// A second player's client in the same scene, driven through its calls.
    /// </summary>
    private LudoApiClient OtherClient()
    {
        // The object is active, so Awake and OnEnable run inside AddComponent, before ServerUrl is
        // set; Start follows on the next step.
        var other = new GameObject("Other Client").AddComponent<LudoApiClient>();
        other.ServerUrl = url;
        Game.Until(() => other.OnlineReady);
        return other;
    }

    private static LudoApiClient.Room ReadRoom(LudoApiClient client, string code)
    {
        LudoApiClient.Room room = null;
        // The room count is not used; Until steps frames until the callback fills room.
        client.StartCoroutine(client.GetRoom(code, (r, count) => room = r));
        Game.Until(() => room != null);
        return room;
    }

    /// <summary>
    /// Gives an empty string when the screen does not start with "ROOM" and six digits; "ROOM
    /// 123456 | ..." gives "123456".
    /// </summary>
    private static string RoomCode() { return Regex.Match(Game.Screen, "^ROOM (\\d{6}) ").Groups[1].Value; }

    [Fact]
    public void HallSaysWhetherTheServerSessionIsReady()
    {
        Game.Start();
        Game.Click("CONTINUE AS GUEST");
        Game.Click("ONLINE");
        // With no URL, Game.Start points the client at a port where nothing listens, so the
        // session stays unready.
        Assert.Contains("SERVER SESSION IS CONNECTING...", Game.Screen);
        foreach (var button in new[] { "QUICK MATCH", "CREATE ROOM" })
        {
            Game.Click(button);
            Assert.Contains("SERVER SESSION NOT READY", Game.Screen);
        }

        // The client keeps trying, so it gets a session once the server can be reached.
        var client = Object.FindObjectOfType<LudoApiClient>();
        client.ServerUrl = url;
        Game.Until(() => client.OnlineReady);
        Game.Click("BACK");
        Game.Click("ONLINE");
        Assert.Contains("ROYAL SERVER ONLINE", Game.Screen);
    }

    [Fact]
    public void HostCreatesARoomAndStartsItOnceASecondPlayerHasJoined()
    {
        OnlineHall();
        Game.Click("CREATE ROOM");
        Game.Until(() => RoomCode() != "");
        string code = RoomCode();
        Assert.Contains("SEAT 1 • ", Game.Screen);
        // Read before the next frame, whose poll may write the label over.
        Assert.True(Host.Click("START MATCH"));
        Assert.Contains("WAITING FOR ANOTHER PLAYER", Game.Screen);

        var other = OtherClient();
        int seat = -1;
        other.StartCoroutine(other.JoinRoom(code, s => seat = s));
        // Seat 1 from the callback is the second seat, and the host's page then shows two players.
        Game.Until(() => seat == 1);
        Game.UntilShown("SEAT 1 • PLAYERS 2 • WAITING");
        Game.Click("START MATCH");
        Game.UntilShown("[DRAW CARD]");

        var room = ReadRoom(other, code);
        Assert.Equal("playing", room.status);
        // Pins the exact state string the host's page sent to the server, so any change to that
        // format breaks this test.
        Assert.Equal("NDL4|2|0|0|0|NORMAL||PLAYER 1~PLAYER 2~PLAYER 3~PLAYER 4|-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1", room.state);
    }

    [Fact]
    public void JoinerFollowsTheHostToTheBoardAndEachCardReachesTheOtherClient()
    {
        OnlineHall();
        var host = OtherClient();
        string code = null;
        host.StartCoroutine(host.CreateRoom(c => code = c));
        Game.Until(() => code != null);
        Host.Type(code);
        Game.Click("JOIN ROOM");
        Game.UntilShown("ROOM " + code + " | SEAT 2 • ");
        // Read before the next frame, whose poll may write the label over.
        Assert.True(Host.Click("START MATCH"));
        Assert.Contains("ONLY ROOM HOST CAN START", Game.Screen);

        // The host's side of the match: its own controller, kept off the page's buttons.
        var hostMatch = host.gameObject.AddComponent<LudoGameController>();
        // Player.Step skips disabled behaviours, so this controller gets no Start or Update, and
        // Initialize is called by hand.
        hostMatch.enabled = false;
        hostMatch.ConfigureOnline(host, code, 0, 2);
        hostMatch.Initialize(Object.FindObjectOfType<MolookLudoBootstrap>());
        host.StartCoroutine(host.StartRoom(code, hostMatch.State, ok => { }));
        Game.UntilShown("PLAYER 1  •  DRAW A CARD | [DRAW CARD]");
        // The controller takes up the new page's button on the frame after it is built.
        Game.Run(.05f);

        Game.Click("DRAW CARD");
        // This client holds the second seat, so its draw is refused while player 1 is to draw.
        Assert.Contains("NOT YOUR TURN  •  PLAYER 1 TO DRAW", Game.Screen);
        // Fixing the host's card at 4 makes the joiner's expected screen exact.
        hostMatch.Play(4);
        host.StartCoroutine(host.SendState(code, hostMatch.State));
        Game.UntilShown("PLAYER 1 DREW 4  •  PLAYER 2 TO DRAW");

        Game.Click("DRAW CARD");
        // Each check starts another GetRoom request and waits for its answer, so the loop keeps
        // reading the server until the joiner's draw is stored.
        Game.Until(() => ReadRoom(host, code).state.StartsWith("NDL4|2|0|"));
        Assert.Matches("PLAYER 2 DREW [1-6]  •  PLAYER 1 TO DRAW", Game.Screen);
    }

    [Fact]
    public void QuickMatchPutsTwoSearchingPlayersInOneRoom()
    {
        OnlineHall();
        Game.Click("QUICK MATCH");
        Assert.Contains("SEARCHING FOR PLAYER...", Game.Screen);
        var other = OtherClient();
        string code = null;
        int seat = -1;
        other.StartCoroutine(other.Matchmake((c, s, status) => { code = c; seat = s; }));
        // Waits for both sides: the other client's callback and the player's own room page.
        Game.Until(() => code != null && RoomCode() != "");
        Assert.Equal(code, RoomCode());
        Assert.Contains("SEAT 1 • ", Game.Screen);
        // The second searcher joins the first one's room, taking the second seat.
        Assert.Equal(1, seat);
    }

    [Fact]
    public void StoreAndProfileShowThePlayersOwnServerRecords()
    {
        OnlineHall();
        Game.Click("BACK");
        Game.Click("STORE");
        Game.Until(() => Regex.IsMatch(Game.Screen, "GEMS: \\d+ \\|"));
        Game.Click("BACK");
        Game.Click("PROFILE");
        // A fresh guest is expected to have a four-digit number and an empty record.
        Game.Until(() => Regex.IsMatch(Game.Screen, "\\| GUEST \\d{4}  •  POINTS 0 / WINS 0  •  LOSSES 0 \\|"));
    }

    [Fact]
    public void BadRoomCodesAndALonelySearchFail()
    {
        OnlineHall();
        Host.Type("123");
        Game.Click("JOIN ROOM");
        // Checked right after one step with no waiting, so a code that is too short must be
        // refused before any request is made.
        Assert.Contains("ENTER 6 DIGIT ROOM CODE", Game.Screen);
        Host.Type("000000");
        Game.Click("JOIN ROOM");
        Game.UntilShown("ROOM NOT FOUND OR FULL");

        Game.Click("QUICK MATCH");
        // With no second searcher the search has to fail on its own within Until's ten seconds.
        Game.UntilShown("MATCHMAKING FAILED");
    }
}
