using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays one match on the board MolookLudoBootstrap built. The match is the state text that
/// NewOnlineSnapshot writes: "NDL4|players|turn|card|moves|NORMAL|winner|names|pieces". Online the
/// server stores the same text, so each client sends it after its own card and takes a newer one
/// from the room as it polls.
/// </summary>
public sealed class LudoGameController : MonoBehaviour
{
    // Progress 0..50 is the loop from the seat's start square, 51..55 its home lane, 56 home.
    private const int Home = 56;
    private const int LoopEnd = 50;

    private MolookLudoBootstrap world;
    private LudoApiClient api;
    private string roomCode = "";
    private int seat = -1;
    private bool online;

    // The fields of the state text, in its order.
    private int players = 4;
    private int turn;
    private int card;
    private int moves;
    private string rules = "NORMAL";
    private string winner = "";
    private string[] names;
    private readonly int[] pieces = new int[16];

    private readonly List<Transform> pawns = new List<Transform>();
    private Text statusText;
    private Button drawButton;
    // Online, nothing is drawn until the room's state has been read once.
    private bool loaded;
    private bool polling;
    private float nextPoll;

    public void ConfigureLocal(int playerCount)
    {
        online = false;
        api = null;
        roomCode = "";
        seat = -1;
        players = playerCount;
    }

    public void ConfigureOnline(LudoApiClient client, string code, int ownSeat, int playerCount)
    {
        online = true;
        api = client;
        roomCode = code;
        seat = ownSeat;
        players = playerCount;
    }

    /// <summary>
    /// Starts a new match from the opening state NewOnlineSnapshot writes: seat 0 to draw, no card
    /// yet and every piece in its yard.
    /// </summary>
    public void Initialize(MolookLudoBootstrap bootstrap)
    {
        world = bootstrap;
        turn = card = moves = 0;
        rules = "NORMAL";
        winner = "";
        names = new[] { "PLAYER 1", "PLAYER 2", "PLAYER 3", "PLAYER 4" };
        for (int i = 0; i < pieces.Length; i++) pieces[i] = -1;
        loaded = !online;
        nextPoll = 0f;
        ShowState();
    }

    public string State
    {
        get
        {
            return "NDL4|" + players + "|" + turn + "|" + card + "|" + moves + "|" + rules + "|" + winner + "|" +
                   string.Join("~", names) + "|" + string.Join(",", pieces);
        }
        set
        {
            var f = value.Split('|');
            players = int.Parse(f[1]);
            turn = int.Parse(f[2]);
            card = int.Parse(f[3]);
            moves = int.Parse(f[4]);
            rules = f[5];
            winner = f[6];
            names = f[7].Split('~');
            var p = f[8].Split(',');
            for (int i = 0; i < pieces.Length; i++) pieces[i] = int.Parse(p[i]);
        }
    }

    /// <summary>
    /// The page is rebuilt on every change, so the label and the button are looked up by name
    /// whenever the ones held have been destroyed.
    /// </summary>
    private void Update()
    {
        if (statusText == null)
        {
            var label = GameObject.Find("StatusText");
            if (label != null)
            {
                statusText = label.GetComponent<Text>();
                statusText.text = StatusLine();
            }
        }
        if (drawButton == null)
        {
            var button = GameObject.Find("DrawButton");
            if (button != null)
            {
                drawButton = button.GetComponent<Button>();
                drawButton.onClick.AddListener(Draw);
            }
        }
        if (online && !polling && Time.unscaledTime >= nextPoll) StartCoroutine(PollRoom());
    }

    /// <summary>
    /// One DRAW CARD press. Online only the seat whose turn it is draws, and its state goes to the
    /// server for the others.
    /// </summary>
    private void Draw()
    {
        if (online && turn != seat)
        {
            if (statusText != null) statusText.text = "NOT YOUR TURN  •  " + names[turn] + " TO DRAW";
            return;
        }
        if (!loaded || winner != "") return;
        Play(Random.Range(1, 7));
        if (online) StartCoroutine(api.SendState(roomCode, State));
        ShowState();
    }

    /// <summary>
    /// Applies a card for the seat to play: the first of its pieces the card can move moves, a 6
    /// being needed to leave the yard and no piece going past home. Landing on another seat's piece
    /// on the loop sends that piece to its yard. Then the turn passes.
    /// </summary>
    public void Play(int drawn)
    {
        card = drawn;
        moves++;
        for (int i = turn * 4; i < turn * 4 + 4; i++)
        {
            int to = pieces[i] < 0 ? (drawn == 6 ? 0 : -1) : pieces[i] + drawn;
            if (to < 0 || to > Home) continue;
            pieces[i] = to;
            if (to <= LoopEnd)
                for (int j = 0; j < players * 4; j++)
                    if (j / 4 != turn && pieces[j] >= 0 && pieces[j] <= LoopEnd && Square(j / 4, pieces[j]) == Square(turn, to))
                        pieces[j] = -1;
            break;
        }
        if (pieces[turn * 4] == Home && pieces[turn * 4 + 1] == Home && pieces[turn * 4 + 2] == Home && pieces[turn * 4 + 3] == Home)
            winner = names[turn];
        turn = (turn + 1) % players;
    }

    // The loop square a seat's progress stands on, counted from seat 0's start square.
    private static int Square(int of, int progress) { return (progress + 13 * of) % 52; }

    private string StatusLine()
    {
        if (card == 0) return names[turn] + "  •  DRAW A CARD";
        return names[(turn + players - 1) % players] + " DREW " + card + "  •  " + names[turn] + " TO DRAW";
    }

    private void ShowState()
    {
        PlacePawns();
        if (statusText != null) statusText.text = StatusLine();
        if (winner != "") GetComponent<MolookScreenFlow>().ShowResult(winner);
    }

    /// <summary>
    /// One pawn for each piece of each seat in play, made again only when the number of seats
    /// changes.
    /// </summary>
    private void PlacePawns()
    {
        if (pawns.Count != players * 4)
        {
            foreach (var old in pawns) Destroy(old.gameObject);
            pawns.Clear();
            for (int i = 0; i < players * 4; i++)
            {
                var pawn = GameObject.CreatePrimitive(PrimitiveType.Capsule);
                pawn.name = "Pawn " + (i / 4 + 1) + "-" + (i % 4 + 1);
                pawn.transform.SetParent(world.BoardRoot, false);
                pawn.transform.localScale = new Vector3(.42f, .3f, .42f);
                pawn.GetComponent<Renderer>().material = world.SeatMaterials[i / 4];
                pawns.Add(pawn.transform);
            }
        }
        for (int i = 0; i < pawns.Count; i++) pawns[i].position = world.PiecePosition(i / 4, i % 4, pieces[i]);
    }

    /// <summary>
    /// Takes the room's state when it is the first one read or has more cards drawn than this
    /// client's, so a poll that crosses this client's own send doesn't undo its card.
    /// </summary>
    private IEnumerator PollRoom()
    {
        polling = true;
        yield return api.GetRoom(roomCode, (room, count) =>
        {
            if (room == null || string.IsNullOrEmpty(room.state)) return;
            if (loaded && int.Parse(room.state.Split('|')[4]) <= moves) return;
            State = room.state;
            loaded = true;
            ShowState();
        });
        polling = false;
        nextPoll = Time.unscaledTime + 1f;
    }
}
