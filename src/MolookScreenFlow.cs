/*
 * Drives the game's menu screens and the hand-off into play. Each call to Show tears down the
 * previous screen's canvas widgets and its primitive-built 3D scenery, then rebuilds the requested
 * page from scratch in code, with layout given as fractional screen anchors and world positions.
 * Initialize must be called first with the bootstrap, which supplies the board root and camera; it
 * then runs a timed splash into the sign-in page. Online actions run LudoApiClient coroutines
 * whose callbacks store the room code, seat and player count in shared fields, open the room page,
 * and poll it until the room is playing. The gameplay page configures and initializes
 * LudoGameController once per match, online or local, guarded by gameStarted, and the public
 * ShowResult ends the match and names the winner.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Shares its GameObject with the optional LudoGameController and LudoApiClient components. It
/// looks each of them up with GetComponent every time it needs one rather than caching it, so a
/// client added later is still picked up.
/// </summary>
public sealed class MolookScreenFlow : MonoBehaviour
{
    /// <summary>
    /// One value per screen. Show switches on it, and only Gameplay leaves the board active and the
    /// game controller enabled.
    /// </summary>
    private enum Page
    {
        Splash,
        Auth,
        Main,
        Modes,
        Online,
        Room,
        Store,
        Profile,
        Progress,
        Social,
        Notifications,
        Settings,
        Gameplay,
        Result
    }

    /// <summary>
    /// Set once by Initialize. Show, ConfigureMenuCamera and BuildGameplay dereference it without a
    /// check, so no page can be shown before Initialize has run.
    /// </summary>
    private MolookLudoBootstrap world;
    private Canvas canvas;
    private RectTransform uiRoot;
    /// <summary>
    /// Parent of the current page's 3D scenery. ClearVisuals replaces it on every page change, so
    /// anything parented here lives exactly as long as one page.
    /// </summary>
    private Transform visualRoot;

    /// <summary>
    /// One Standard-shader material per colour, built once in BuildMaterials and passed to every
    /// primitive the stage and icon builders create.
    /// </summary>
    private Material gold;
    private Material dark;
    private Material marble;
    private Material red;
    private Material green;
    private Material blue;
    private Material amber;
    private Material glass;
    private Material white;

    /// <summary>
    /// The page last passed to Show. PollRoom and StartOnlineGameplay read it so they stop acting
    /// once the room page is gone.
    /// </summary>
    private Page current;
    /// <summary>
    /// True from the first Gameplay build until ShowResult or PLAY AGAIN clears it. While it is
    /// set, re-entering Gameplay rebuilds the HUD but does not configure or initialize the
    /// controller again.
    /// </summary>
    private bool gameStarted;
    /// <summary>
    /// Handles to widgets on the current page, used by async callbacks. Once a page is cleared its
    /// widgets are destroyed, and Unity's overloaded null check then makes the callbacks' != null
    /// guards skip the update.
    /// </summary>
    private InputField joinInput;
    private Text onlineStatus;
    private Text profileStats;
    private Text walletStatus;
    private Text roomStatusText;
    /// <summary>
    /// Last known player count. It is set to 1 or 2 on entering a room, refreshed by each poll,
    /// forced to 4 for local games, and clamped to 2–4 before it reaches the controller or the
    /// snapshot.
    /// </summary>
    private int roomPlayers;
    /// <summary>
    /// Generation counter for PollRoom. Each new loop increments it, and older loops stop as soon
    /// as their number no longer matches.
    /// </summary>
    private int roomPolls;
    /// <summary>
    /// Decides between ConfigureOnline and ConfigureLocal when BuildGameplay first sets up the
    /// controller. It is raised by every successful room action and lowered by StartGame(false) and
    /// by the room page's BACK.
    /// </summary>
    private bool launchOnlineGame;

    /// <summary>
    /// The order matters. The event system and materials must exist before the first page is built,
    /// and the board is hidden before the menus appear. The splash coroutine then opens the first
    /// pages on its own.
    /// </summary>
    public void Initialize(MolookLudoBootstrap bootstrap)
    {
        world = bootstrap;
        EnsureEventSystem();
        BuildMaterials();
        BuildCanvas();
        // Hidden up front. From here on only Show toggles it, and it is active only on the
        // gameplay page.
        world.BoardRoot.gameObject.SetActive(false);
        StartCoroutine(SplashSequence());
    }

    /// <summary>
    /// Without an EventSystem, uGUI buttons and the input field receive no pointer or keyboard
    /// events. An existing one is reused so the scene never ends up with two.
    /// </summary>
    private void EnsureEventSystem()
    {
        if (FindObjectOfType<EventSystem>() != null) return;
        var es = new GameObject("EventSystem");
        es.AddComponent<EventSystem>();
        es.AddComponent<StandaloneInputModule>();
    }

    /// <summary>
    /// The arguments are colour, metallic and smoothness. For example, gold is 0.78 metallic and
    /// 0.88 smooth, while marble is only 0.18 metallic and 0.68 smooth.
    /// </summary>
    private void BuildMaterials()
    {
        gold = Mat(new Color(0.86f, 0.58f, 0.12f), 0.78f, 0.88f);
        dark = Mat(new Color(0.035f, 0.018f, 0.075f), 0.35f, 0.82f);
        marble = Mat(new Color(0.15f, 0.11f, 0.22f), 0.18f, 0.68f);
        red = Mat(new Color(0.78f, 0.08f, 0.09f), 0.36f, 0.82f);
        green = Mat(new Color(0.04f, 0.58f, 0.24f), 0.32f, 0.78f);
        blue = Mat(new Color(0.06f, 0.30f, 0.78f), 0.36f, 0.84f);
        amber = Mat(new Color(0.98f, 0.62f, 0.06f), 0.48f, 0.9f);
        glass = Mat(new Color(0.23f, 0.1f, 0.42f), 0.55f, 0.92f);
        white = Mat(new Color(0.93f, 0.91f, 0.86f), 0.12f, 0.72f);
    }

    /// <summary>
    /// Relies on the built-in Standard shader, whose metallic and smoothness properties are named
    /// _Metallic and _Glossiness.
    /// </summary>
    private Material Mat(Color c, float metal, float smooth)
    {
        var m = new Material(Shader.Find("Standard")) { color = c };
        m.SetFloat("_Metallic", metal);
        m.SetFloat("_Glossiness", smooth);
        return m;
    }

    /// <summary>
    /// Creates an overlay canvas scaled against a 1080×1920 portrait reference, with width and
    /// height weighted equally (0.5), so fractional anchors keep their proportion on any screen.
    /// GraphicRaycaster lets the EventSystem hit-test this canvas. uiRoot is the parent of every
    /// widget and is what ClearUi empties.
    /// </summary>
    private void BuildCanvas()
    {
        var go = new GameObject("Molook UI");
        canvas = go.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        var scaler = go.AddComponent<CanvasScaler>();
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        scaler.referenceResolution = new Vector2(1080f, 1920f);
        scaler.matchWidthOrHeight = .5f;
        go.AddComponent<GraphicRaycaster>();
        uiRoot = go.GetComponent<RectTransform>();
    }

    /// <summary>
    /// The splash page has no buttons. After 2.3 s the auth page replaces it.
    /// </summary>
    private IEnumerator SplashSequence()
    {
        Show(Page.Splash);
        yield return new WaitForSeconds(2.3f);
        Show(Page.Auth);
    }

    /// <summary>
    /// Public route back to the home page for other components.
    /// </summary>
    public void ShowMain() { Show(Page.Main); }

    /// <summary>
    /// Every page change rebuilds from scratch. Old widgets and scenery are removed, the menu
    /// camera pose is restored, and the board and controller are switched on only for Gameplay. The
    /// stage backdrop is added on every other page before the page-specific builder runs, and
    /// BuildGameplay later overrides the camera pose set here.
    /// </summary>
    private void Show(Page page)
    {
        current = page;
        ClearUi();
        ClearVisuals();
        ConfigureMenuCamera();
        world.BoardRoot.gameObject.SetActive(page == Page.Gameplay);
        // On the first entry to Gameplay the controller may not exist yet. BuildGameplay adds it
        // afterwards, and a freshly added component starts enabled.
        var logic = GetComponent<LudoGameController>();
        if (logic != null) logic.enabled = page == Page.Gameplay;
        // Must come after ClearVisuals, which creates the visualRoot that the stage pieces are
        // parented to.
        if (page != Page.Gameplay) BuildRoyalStage();

        switch (page)
        {
            case Page.Splash: BuildSplash(); break;
            case Page.Auth: BuildAuth(); break;
            case Page.Main: BuildMain(); break;
            case Page.Modes: BuildModes(); break;
            case Page.Online: BuildOnline(); break;
            case Page.Room: BuildRoom(); break;
            case Page.Store: BuildStore(); break;
            case Page.Profile: BuildProfile(); break;
            case Page.Progress: BuildProgress(); break;
            case Page.Social: BuildSocial(); break;
            case Page.Notifications: BuildNotifications(); break;
            case Page.Settings: BuildSettings(); break;
            case Page.Gameplay: BuildGameplay(); break;
            case Page.Result: BuildResult(); break;
        }
    }

    /// <summary>
    /// Children are gathered into a list first, so the loop runs over a fixed set. Destroy is
    /// deferred to the end of the frame, so the old widgets still exist while the next page is
    /// built in the same call.
    /// </summary>
    private void ClearUi()
    {
        var children = new System.Collections.Generic.List<GameObject>();
        foreach (Transform child in uiRoot) children.Add(child.gameObject);
        for (int i = 0; i < children.Count; i++) Destroy(children[i]);
    }

    /// <summary>
    /// Destroying the old root removes every icon and stage piece of the previous page at once,
    /// because all of them hang beneath it. The fresh root carries a Royal3DAnimator.
    /// </summary>
    private void ClearVisuals()
    {
        if (visualRoot != null) Destroy(visualRoot.gameObject);
        visualRoot = new GameObject("Page 3D Visuals").transform;
        visualRoot.gameObject.AddComponent<Royal3DAnimator>();
    }

    /// <summary>
    /// Menu pose: the camera sits 7.2 up and 13.5 back, pitched 19° down with a 37° field of view,
    /// facing the icons placed near z 1.6–2.1.
    /// </summary>
    private void ConfigureMenuCamera()
    {
        var cam = world.MainCamera;
        cam.transform.position = new Vector3(0f, 7.2f, -13.5f);
        cam.transform.rotation = Quaternion.Euler(19f, 0f, 0f);
        cam.fieldOfView = 37f;
        cam.backgroundColor = new Color(.012f, .006f, .03f);
    }

    /// <summary>
    /// SetParent without a second argument keeps the world positions given here. The icon builders
    /// instead parent with worldPositionStays false.
    /// </summary>
    private void BuildRoyalStage()
    {
        Cube("Royal Floor", new Vector3(0, -1.35f, 2f), new Vector3(14, .45f, 18), dark).transform.SetParent(visualRoot);
        Cube("Back Wall", new Vector3(0, 2.4f, 5.5f), new Vector3(13, 8, .35f), marble).transform.SetParent(visualRoot);
        // Runs only for i = −2 and i = 2, giving one pair of columns at x = ±3.1.
        for (int i = -2; i <= 2; i += 4)
        {
            Cylinder("Column", new Vector3(i * 1.55f, 1.4f, 4.85f), .42f, 5.6f, gold).transform.SetParent(visualRoot);
            Cylinder("Column Crown", new Vector3(i * 1.55f, 4.22f, 4.85f), .62f, .24f, gold).transform.SetParent(visualRoot);
        }
        // Seven lights spaced 1.6 apart, running from x = −4.8 to −4.8 + 6·1.6 = 4.8.
        for (int i = 0; i < 7; i++)
            Sphere("Royal Light", new Vector3(-4.8f + i * 1.6f, 4.2f, 4.55f), new Vector3(.1f, .1f, .1f), gold).transform.SetParent(visualRoot);
    }

    // ===== PAGES =====
    private void BuildSplash()
    {
        // Label arguments are font size, then the bottom and top anchor fractions. The title band
        // spans 77–91 % of the screen height.
        BuildCrown(new Vector3(0, 1.1f, 1.1f), 2.0f);
        Title("MOLOOK LUDO", 86, .77f, .91f);
        Subtitle("3D ROYAL EDITION", 36, .70f, .77f);
        TextLabel("Loading royal world...", 26, .08f, .16f, new Color(.82f, .74f, .92f));
    }

    /// <summary>
    /// All four sign-in buttons simply open the home page. None of them calls LudoApiClient.
    /// </summary>
    private void BuildAuth()
    {
        Title("ENTER THE KINGDOM", 60, .89f, .975f);
        BuildCrown(new Vector3(0, 2.0f, 1.9f), .85f);
        BuildEnvelope(new Vector3(-2.7f, .25f, 1.7f), .9f);
        BuildKey(new Vector3(0, .25f, 1.7f), .95f);
        BuildGlobe(new Vector3(2.7f, .25f, 1.7f), .65f);
        Button("CONTINUE AS GUEST", .1f, .47f, .9f, .57f, () => Show(Page.Main));
        Button("LOGIN", .1f, .35f, .48f, .44f, () => Show(Page.Main));
        Button("CREATE ACCOUNT", .52f, .35f, .9f, .44f, () => Show(Page.Main));
        Button("GOOGLE", .22f, .23f, .78f, .32f, () => Show(Page.Main));
        TextLabel("Login • Create account • Google • Guest", 22, .16f, .21f, new Color(.82f, .74f, .92f));
    }

    /// <summary>
    /// The four large buttons open the main sections and the small ones open the secondary pages.
    /// Every one of those pages offers a BACK button leading here.
    /// </summary>
    private void BuildMain()
    {
        BuildCrown(new Vector3(0, 2.55f, 2.1f), 1.05f);
        Title("MOLOOK LUDO 3D", 62, .89f, .975f);
        Subtitle("ROYAL HOME", 28, .845f, .895f);
        BuildSwordIcon(new Vector3(-2.55f, .95f, 1.7f), 1f);
        BuildGlobe(new Vector3(2.55f, .95f, 1.7f), .78f);
        BuildChest(new Vector3(-2.55f, -1.25f, 1.7f), 1f);
        BuildBust(new Vector3(2.55f, -1.25f, 1.7f), 1f);
        // Anchors are screen fractions. At the 1080×1920 reference, PLAY spans 0.41·1080 ≈ 443 px
        // across and 0.11·1920 ≈ 211 px tall.
        Button("PLAY", .06f, .55f, .47f, .66f, () => Show(Page.Modes));
        Button("ONLINE", .53f, .55f, .94f, .66f, () => Show(Page.Online));
        Button("STORE", .06f, .31f, .47f, .42f, () => Show(Page.Store));
        Button("PROFILE", .53f, .31f, .94f, .42f, () => Show(Page.Profile));
        SmallButton("SEASON", .05f, .17f, .31f, .235f, () => Show(Page.Progress));
        SmallButton("SOCIAL", .37f, .17f, .63f, .235f, () => Show(Page.Social));
        SmallButton("ALERTS", .69f, .17f, .95f, .235f, () => Show(Page.Notifications));
        SmallButton("SETTINGS", .33f, .075f, .67f, .135f, () => Show(Page.Settings));
    }

    /// <summary>
    /// LOCAL, VS BOT and PASS &amp; PLAY all call StartGame(false), which sets up a four-seat local
    /// game. PRIVATE ROOM opens the online page instead.
    /// </summary>
    private void BuildModes()
    {
        Title("CHOOSE MODE", 58, .89f, .975f);
        BuildPawnGroup(new Vector3(-2.5f, 1.3f, 1.6f), 1f, red);
        BuildBot(new Vector3(2.5f, 1.3f, 1.6f), 1f);
        BuildPeople(new Vector3(-2.5f, -1.1f, 1.6f), 1f);
        BuildLock(new Vector3(2.5f, -1.1f, 1.6f), 1f);
        Button("LOCAL", .06f, .58f, .47f, .69f, () => StartGame(false));
        Button("VS BOT", .53f, .58f, .94f, .69f, () => StartGame(false));
        Button("PASS & PLAY", .06f, .33f, .47f, .44f, () => StartGame(false));
        Button("PRIVATE ROOM", .53f, .33f, .94f, .44f, () => Show(Page.Online));
        BackButton(() => Show(Page.Main));
    }

    /// <summary>
    /// The status label starts with connecting text and is overwritten once here from OnlineReady.
    /// It is read only when the page is built.
    /// </summary>
    private void BuildOnline()
    {
        Title("ONLINE ROYAL HALL", 54, .89f, .975f);
        BuildGlobe(new Vector3(0f, 1.45f, 1.8f), 1.15f);
        BuildPeople(new Vector3(-2.6f, -.65f, 1.7f), .85f);
        BuildLock(new Vector3(2.6f, -.65f, 1.7f), .85f);
        onlineStatus = TextLabel("CONNECTING TO ROYAL SERVER...", 23, .57f, .625f, new Color(.86f, .76f, .94f));
        Button("QUICK MATCH", .1f, .46f, .9f, .56f, QuickMatch);
        joinInput = InputBox("ROOM CODE", .2f, .34f, .8f, .42f);
        // Allows at most six characters of integer input, which lines up with the length check in
        // JoinRoom.
        joinInput.characterLimit = 6; joinInput.contentType = InputField.ContentType.IntegerNumber;
        Button("CREATE ROOM", .1f, .22f, .48f, .31f, CreateRoom);
        Button("JOIN ROOM", .52f, .22f, .9f, .31f, JoinRoom);
        BackButton(() => Show(Page.Main));
        var api = GetComponent<LudoApiClient>();
        if (api != null) onlineStatus.text = api.OnlineReady ? "ROYAL SERVER ONLINE" : "SERVER SESSION IS CONNECTING...";
    }

    /// <summary>
    /// Same shape as CreateRoom and JoinRoom. It checks the session, shows progress, runs the API
    /// coroutine, and on success stores code, seat and count, flags the game as online and opens
    /// the room page. An empty returned code counts as failure.
    /// </summary>
    private void QuickMatch()
    {
        var api = GetComponent<LudoApiClient>();
        if (api == null || !api.OnlineReady)
        {
            if (onlineStatus != null) onlineStatus.text = "SERVER SESSION NOT READY";
            return;
        }
        if (onlineStatus != null) onlineStatus.text = "SEARCHING FOR PLAYER...";
        // Matchmake reports a code, a seat and a status value; the status is not read here.
        StartCoroutine(api.Matchmake((code, seat, status) =>
        {
            if (string.IsNullOrEmpty(code))
            {
                if (onlineStatus != null) onlineStatus.text = "MATCHMAKING FAILED";
                return;
            }
            roomCode = code;
            roomSeat = seat;
            // A matched room is taken to hold two players from the start, so StartOnlineRoom's
            // player check passes without waiting for a poll.
            roomPlayers = 2;
            launchOnlineGame = true;
            Show(Page.Room);
        }));
    }

    /// <summary>
    /// The creator takes seat 0, the only seat StartOnlineRoom lets start a match. It begins with a
    /// count of one, so START MATCH is refused until a poll reports at least two players.
    /// </summary>
    private void CreateRoom()
    {
        var api = GetComponent<LudoApiClient>();
        if (api == null || !api.OnlineReady)
        {
            if (onlineStatus != null) onlineStatus.text = "SERVER SESSION NOT READY";
            return;
        }
        if (onlineStatus != null) onlineStatus.text = "CREATING PRIVATE ROOM...";
        StartCoroutine(api.CreateRoom(code =>
        {
            if (string.IsNullOrEmpty(code))
            {
                if (onlineStatus != null) onlineStatus.text = "CREATE ROOM FAILED";
                return;
            }
            roomCode = code;
            roomSeat = 0;
            roomPlayers = 1;
            launchOnlineGame = true;
            Show(Page.Room);
        }));
    }

    /// <summary>
    /// The code's length is checked before the session, so a wrong-length code is reported even
    /// while offline. A missing joinInput is treated as an empty code.
    /// </summary>
    private void JoinRoom()
    {
        var code = joinInput != null ? joinInput.text.Trim() : "";
        // Example: " 12345 " trims to five characters and is rejected, while "123456" passes.
        if (code.Length != 6)
        {
            if (onlineStatus != null) onlineStatus.text = "ENTER 6 DIGIT ROOM CODE";
            return;
        }
        var api = GetComponent<LudoApiClient>();
        if (api == null || !api.OnlineReady)
        {
            if (onlineStatus != null) onlineStatus.text = "SERVER SESSION NOT READY";
            return;
        }
        if (onlineStatus != null) onlineStatus.text = "JOINING ROOM " + code + "...";
        StartCoroutine(api.JoinRoom(code, seat =>
        {
            // A negative seat signals failure. On success, the typed code becomes the room code.
            if (seat < 0)
            {
                if (onlineStatus != null) onlineStatus.text = "ROOM NOT FOUND OR FULL";
                return;
            }
            roomCode = code;
            roomSeat = seat;
            // A joiner starts with a count of one until the first poll reports the real number.
            roomPlayers = 1;
            launchOnlineGame = true;
            Show(Page.Room);
        }));
    }

    /// <summary>
    /// The wallet label reads "GEMS: ..." until LoadWallet answers. With no client or no ready
    /// session it is never filled in.
    /// </summary>
    private void BuildStore()
    {
        Title("ROYAL STORE", 60, .89f, .975f);
        BuildChest(new Vector3(0, 1.65f, 1.9f), 1.1f);
        BuildDice(new Vector3(-3.4f, -.2f, 1.7f), .65f);
        BuildFrame(new Vector3(-2.0f, -.2f, 1.7f), .65f);
        BuildEmoji(new Vector3(-0.7f, -.2f, 1.7f), .65f);
        BuildCardIcon(new Vector3(0.7f, -.2f, 1.7f), .65f);
        BuildPawnGroup(new Vector3(2.05f, -.2f, 1.7f), .52f, red);
        BuildRocket(new Vector3(3.4f, -.2f, 1.7f), .65f);
        BuildCoinStack(new Vector3(-2.5f, -1.55f, 1.65f), .72f);
        BuildGem(new Vector3(0f, -1.55f, 1.6f), .62f);
        BuildCrown(new Vector3(2.5f, -1.55f, 1.65f), .52f);
        SmallButton("MOVES", .03f, .34f, .18f, .40f, () => { }); SmallButton("FRAMES", .19f, .34f, .34f, .40f, () => { });
        SmallButton("EMOTES", .35f, .34f, .50f, .40f, () => { }); SmallButton("CARDS", .51f, .34f, .66f, .40f, () => { });
        SmallButton("PAWNS", .67f, .34f, .82f, .40f, () => { }); SmallButton("FX", .83f, .34f, .97f, .40f, () => { });
        walletStatus = TextLabel("GEMS: ...", 24, .415f, .465f, new Color(1f, .82f, .34f));
        Button("GEMS", .22f, .22f, .48f, .30f, () => { });
        Button("OWNED", .52f, .22f, .78f, .30f, () => { });
        BackButton(() => Show(Page.Main));
        var api = GetComponent<LudoApiClient>();
        // The callback writes the value as it arrives; for example, 40 becomes "GEMS: 40".
        if (api != null && api.OnlineReady) StartCoroutine(api.LoadWallet(g =>
        {
            if (walletStatus != null) walletStatus.text = "GEMS: " + g;
        }));
    }

    /// <summary>
    /// Stats stay at "LOADING PROFILE..." unless a ready client answers LoadProfile.
    /// </summary>
    private void BuildProfile()
    {
        Title("ROYAL PROFILE", 58, .89f, .975f);
        BuildBust(new Vector3(0f, 1.15f, 1.8f), 1.55f);
        BuildBadge(new Vector3(-2.7f, -1f, 1.7f), red); BuildBadge(new Vector3(0f, -1f, 1.7f), gold); BuildBadge(new Vector3(2.7f, -1f, 1.7f), blue);
        TextLabel("PLAYER PROFILE", 34, .38f, .47f, Color.white);
        profileStats = TextLabel("LOADING PROFILE...", 24, .30f, .36f, new Color(.92f, .78f, .46f));
        BackButton(() => Show(Page.Main));
        var api = GetComponent<LudoApiClient>();
        if (api != null && api.OnlineReady) StartCoroutine(api.LoadProfile((name, points, wins, losses) =>
        {
            // An empty name falls back to "PLAYER". For example, ("rook", 120, 5, 3) gives "ROOK
            // •  POINTS 120" on the first line and "WINS 5  •  LOSSES 3" on the second.
            if (profileStats != null) profileStats.text = (string.IsNullOrEmpty(name) ? "PLAYER" : name.ToUpper()) +
                "  •  POINTS " + points + "\nWINS " + wins + "  •  LOSSES " + losses;
        }));
    }

    /// <summary>
    /// Seats are zero-based internally and shown one-based, so seat 0 reads "SEAT 1". Polling
    /// starts immediately and continues while this page stays current.
    /// </summary>
    private void BuildRoom()
    {
        // An empty room code is shown as six dashes.
        Title("ROOM " + (string.IsNullOrEmpty(roomCode) ? "------" : roomCode), 54, .89f, .975f);
        BuildPeople(new Vector3(0f, 1.35f, 1.7f), 1.15f);
        BuildChat(new Vector3(-2.6f, -.8f, 1.7f), .9f);
        BuildEnvelope(new Vector3(0f, -.8f, 1.7f), .82f);
        BuildSwordIcon(new Vector3(2.6f, -.8f, 1.7f), .72f);
        roomStatusText = TextLabel("SEAT " + (roomSeat + 1) + " • CHECKING PLAYERS...",
            25, .47f, .54f, new Color(.88f, .78f, .96f));
        Button("ROOM CHAT", .06f, .28f, .31f, .37f, () => { });
        Button("INVITE", .37f, .28f, .63f, .37f, () => { });
        Button("START MATCH", .69f, .28f, .94f, .37f, StartOnlineRoom);
        // Leaving the room clears the online flag. The room code and seat keep their values.
        BackButton(() => { launchOnlineGame = false; Show(Page.Online); });
        StartCoroutine(PollRoom());
    }

    /// <summary>
    /// Polls the room every 1.2 s for as long as the room page is open and a code is set. Leaving
    /// the page, or opening it again, ends the loop at the next check.
    /// </summary>
    private IEnumerator PollRoom()
    {
        var api = GetComponent<LudoApiClient>();
        // Only the newest loop runs on: an older one still waiting out its 1.2 s when the page is
        // opened again would otherwise poll alongside it.
        int poll = ++roomPolls;
        while (poll == roomPolls && current == Page.Room && api != null && !string.IsNullOrEmpty(roomCode))
        {
            // Yielding the API's enumerator runs it as a nested coroutine, so the 1.2 s wait
            // starts only after the request has finished.
            yield return api.GetRoom(roomCode, (room, count) =>
            {
                // roomPlayers is floored at 1, so a count of 0 stores 1, but the label shows the
                // raw count.
                roomPlayers = Mathf.Max(1, count);
                if (roomStatusText != null)
                    roomStatusText.text = "SEAT " + (roomSeat + 1) + " • PLAYERS " + count +
                                          " • " + (room != null ? room.status.ToUpper() : "WAITING");
                // Once the room's status is "playing", this client moves to gameplay whether or
                // not it is the host. That page change also ends the loop at the check below.
                if (room != null && room.status == "playing")
                {
                    launchOnlineGame = true;
                    StartOnlineGameplay();
                }
            });
            // The callback may already have left the page through StartOnlineGameplay, so the loop
            // stops here instead of waiting first.
            if (current != Page.Room) yield break;
            yield return new WaitForSeconds(1.2f);
        }
    }

    /// <summary>
    /// The checks run in a fixed order, seat first and then count, and each failure only updates
    /// the status label.
    /// </summary>
    private void StartOnlineRoom()
    {
        // Only seat 0 may start a match. CreateRoom always takes seat 0, while matchmaking and
        // joining take whatever seat the API returns.
        if (roomSeat != 0)
        {
            if (roomStatusText != null) roomStatusText.text = "ONLY ROOM HOST CAN START";
            return;
        }
        // roomPlayers is 2 right after matchmaking, and 1 after creating or joining until a poll
        // raises it.
        if (roomPlayers < 2)
        {
            if (roomStatusText != null) roomStatusText.text = "WAITING FOR ANOTHER PLAYER";
            return;
        }
        var api = GetComponent<LudoApiClient>();
        // Without a client the press does nothing at all.
        if (api == null) return;
        // The initial state is built from the current count; for example, two players give a
        // snapshot that begins "NDL4|2|".
        string snapshot = NewOnlineSnapshot(roomPlayers);
        if (roomStatusText != null) roomStatusText.text = "STARTING MATCH...";
        StartCoroutine(api.StartRoom(roomCode, snapshot, ok =>
        {
            if (ok) StartOnlineGameplay();
            else if (roomStatusText != null) roomStatusText.text = "START FAILED";
        }));
    }

    /// <summary>
    /// Builds a pipe-separated string of a fixed tag, the player count clamped to 2–4, three zeros,
    /// NORMAL, an empty field, four names joined by '~', and sixteen comma-separated -1 entries.
    /// For three players it is "NDL4|3|0|0|0|NORMAL||PLAYER 1~PLAYER 2~PLAYER 3~PLAYER 4|-1,…,-1".
    /// The name list always has four entries, whatever the count.
    /// </summary>
    private string NewOnlineSnapshot(int players)
    {
        string pieces = "";
        // The first entry gets no leading comma, giving 15 commas between 16 values.
        for (int i = 0; i < 16; i++) pieces += (i == 0 ? "" : ",") + "-1";
        return "NDL4|" + Mathf.Clamp(players, 2, 4) + "|0|0|0|NORMAL||PLAYER 1~PLAYER 2~" +
               "PLAYER 3~PLAYER 4|" + pieces;
    }

    /// <summary>
    /// Does nothing unless the room page is still current, so a StartRoom answer that arrives after
    /// BACK cannot jump into gameplay. After the first call the page is Gameplay, so a later call
    /// from the poll is ignored.
    /// </summary>
    private void StartOnlineGameplay()
    {
        if (current != Page.Room) return;
        launchOnlineGame = true;
        Show(Page.Gameplay);
    }

    private void BuildProgress()
    {
        Title("ROYAL SEASON", 58, .89f, .975f);
        BuildTrophy(new Vector3(0, 1.35f, 1.8f), 1.1f);
        BuildGift(new Vector3(-2.7f, -.8f, 1.7f), .9f);
        BuildTarget(new Vector3(0f, -.8f, 1.7f), .9f);
        BuildBadge(new Vector3(2.7f, -.8f, 1.7f), gold);
        TextLabel("LEVEL 1 • 0 XP • 0 SEASON POINTS", 28, .48f, .55f, Color.white);
        Button("DAILY REWARD", .06f, .28f, .31f, .37f, () => { });
        Button("MISSIONS", .37f, .28f, .63f, .37f, () => { });
        Button("RANKING", .69f, .28f, .94f, .37f, () => { });
        BackButton(() => Show(Page.Main));
    }

    private void BuildSocial()
    {
        Title("ROYAL COMMUNITY", 58, .89f, .975f);
        BuildPeople(new Vector3(0f, 1.35f, 1.75f), 1.15f);
        BuildMagnifier(new Vector3(-2.7f, -.8f, 1.7f), .9f);
        BuildBust(new Vector3(0f, -.8f, 1.7f), .78f);
        BuildTrophy(new Vector3(2.7f, -.8f, 1.7f), .72f);
        Button("FRIENDS", .06f, .28f, .31f, .37f, () => { });
        Button("SEARCH", .37f, .28f, .63f, .37f, () => { });
        Button("RANKING", .69f, .28f, .94f, .37f, () => { });
        TextLabel("Stats • Friends • Requests • Search • Ranking", 22, .20f, .25f, new Color(.86f, .76f, .94f));
        BackButton(() => Show(Page.Main));
    }

    private void BuildNotifications()
    {
        Title("NOTIFICATIONS", 58, .89f, .975f);
        BuildBell(new Vector3(0f, 1.25f, 1.8f), 1.35f);
        BuildEnvelope(new Vector3(-2.5f, -.7f, 1.7f), .78f);
        BuildChat(new Vector3(0f, -.7f, 1.7f), .78f);
        BuildGift(new Vector3(2.5f, -.7f, 1.7f), .72f);
        TextLabel("No new notifications", 30, .36f, .45f, Color.white);
        TextLabel("Room invites • Rewards • Friend requests", 22, .28f, .34f, new Color(.86f, .76f, .94f));
        BackButton(() => Show(Page.Main));
    }

    private void BuildSettings()
    {
        Title("SETTINGS", 60, .89f, .975f);
        BuildGear(new Vector3(0f, 1.15f, 1.8f), 1.3f);
        BuildSpeaker(new Vector3(-2.5f, -1f, 1.65f), .9f);
        BuildGlobe(new Vector3(0f, -1f, 1.65f), .68f);
        BuildVibration(new Vector3(2.5f, -1f, 1.65f), .9f);
        Button("SOUND ON", .06f, .27f, .32f, .38f, () => { });
        Button("LANGUAGE", .365f, .27f, .635f, .38f, () => { });
        Button("VIBRATION", .68f, .27f, .94f, .38f, () => { });
        BackButton(() => Show(Page.Main));
    }

    /// <summary>
    /// For local play the room state is reset to no code, seat -1 and four players, so nothing left
    /// over from an earlier room reaches the controller.
    /// </summary>
    private void StartGame(bool online)
    {
        launchOnlineGame = online;
        if (!online)
        {
            roomCode = "";
            roomSeat = -1;
            roomPlayers = 4;
        }
        Show(Page.Gameplay);
    }

    /// <summary>
    /// Overrides the menu camera that Show just set. The camera moves to 12.8 up and 10.8 back,
    /// pitched 48° down with a 43° field of view.
    /// </summary>
    private void BuildGameplay()
    {
        world.BoardRoot.gameObject.SetActive(true);
        var cam = world.MainCamera;
        cam.transform.position = new Vector3(0f, 12.8f, -10.8f);
        cam.transform.rotation = Quaternion.Euler(48f, 0f, 0f);
        cam.fieldOfView = 43f;
        Title("MOLOOK LUDO 3D", 44, .925f, .985f);
        // The status label and draw button get fixed names so they can be found by name. The draw
        // button is built without a click listener.
        TextLabel("PLAYER 1  •  DRAW A CARD", 30, .075f, .125f, Color.white).name = "StatusText";
        Button("DRAW CARD", .20f, .012f, .80f, .068f, null).name = "DrawButton";
        // Only the first Gameplay build of a match configures the controller. Returning here while
        // gameStarted is set only redraws the HUD.
        if (!gameStarted)
        {
            gameStarted = true;
            var logic = gameObject.GetComponent<LudoGameController>();
            // Added on first use; later matches reuse the same component.
            if (logic == null) logic = gameObject.AddComponent<LudoGameController>();
            // The online path passes the client, room code, seat and a count clamped to 2–4, so a
            // count of 1 becomes 2. The local path always uses four players. Configuration happens
            // before Initialize.
            if (launchOnlineGame)
                logic.ConfigureOnline(GetComponent<LudoApiClient>(), roomCode, roomSeat,
                    Mathf.Clamp(roomPlayers, 2, 4));
            else logic.ConfigureLocal(4);
            logic.Initialize(world);
        }
    }

    /// <summary>
    /// Clears gameStarted so the next Gameplay build sets up the controller again. It then shows
    /// the result page and writes the winner into the label BuildResult named ResultWinner; "PLAYER
    /// 2" becomes "PLAYER 2 WINS". If the label is not found, the default text stays.
    /// </summary>
    public void ShowResult(string winner)
    {
        gameStarted = false;
        Show(Page.Result);
        // The lookup works because Show has just built the page synchronously, so the named label
        // already exists.
        var resultGo = GameObject.Find("ResultWinner");
        if (resultGo != null)
        {
            var label = resultGo.GetComponent<Text>();
            if (label != null) label.text = winner + " WINS";
        }
    }

    private void BuildResult()
    {
        Title("ROYAL VICTORY", 64, .89f, .975f);
        BuildTrophy(new Vector3(0, .9f, 1.8f), 1.55f);
        TextLabel("KING PLAYER WINS", 42, .37f, .48f, new Color(1f, .82f, .34f)).name = "ResultWinner";
        // Clearing the flag here too means PLAY AGAIN always leads to a fresh controller setup
        // from the modes page.
        Button("PLAY AGAIN", .16f, .22f, .84f, .32f, () => { gameStarted = false; Show(Page.Modes); });
        BackButton(() => Show(Page.Main));
    }

    // ===== UI PRIMITIVES =====
    private Text Title(string value, int size, float y0, float y1)
    {
        // Gold and bold. Like every label it spans 4–96 % of the width, with only its vertical
        // band chosen by the caller.
        var t = TextLabel(value, size, y0, y1, new Color(1f, .82f, .34f));
        t.fontStyle = FontStyle.Bold;
        return t;
    }

    /// <summary>
    /// Lavender label with regular weight.
    /// </summary>
    private Text Subtitle(string value, int size, float y0, float y1)
    { return TextLabel(value, size, y0, y1, new Color(.86f, .75f, .96f)); }

    /// <summary>
    /// The GameObject is named after its text, which is why callers rename the few labels they
    /// later look up. Text wraps horizontally but may spill above and below its band, as the
    /// two-line profile stats do.
    /// </summary>
    private Text TextLabel(string value, int size, float y0, float y1, Color color)
    {
        var go = new GameObject(value);
        go.transform.SetParent(uiRoot, false);
        var t = go.AddComponent<Text>();
        t.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
        t.text = value; t.fontSize = size; t.alignment = TextAnchor.MiddleCenter;
        t.color = color; t.horizontalOverflow = HorizontalWrapMode.Wrap; t.verticalOverflow = VerticalWrapMode.Overflow;
        var r = t.rectTransform;
        r.anchorMin = new Vector2(.04f, y0); r.anchorMax = new Vector2(.96f, y1);
        // Zero offsets make the rect fill its anchor band exactly, so its size follows the screen.
        r.offsetMin = r.offsetMax = Vector2.zero;
        return t;
    }

    /// <summary>
    /// Builds the field by hand: a background image with a gold outline, a padded child Text for
    /// typed input, and a dimmer child placeholder. The InputField is added last and wired to both
    /// children, and it shows the placeholder only while its text is empty.
    /// </summary>
    private InputField InputBox(string placeholder, float x0, float y0, float x1, float y1)
    {
        var go = new GameObject("Input " + placeholder);
        go.transform.SetParent(uiRoot, false);
        var bg = go.AddComponent<Image>();
        bg.color = new Color(.08f, .035f, .16f, .94f);
        var outline = go.AddComponent<Outline>();
        outline.effectColor = new Color(.86f, .58f, .14f, .8f);
        outline.effectDistance = new Vector2(2f, -2f);
        var r = go.GetComponent<RectTransform>();
        r.anchorMin = new Vector2(x0, y0); r.anchorMax = new Vector2(x1, y1);
        r.offsetMin = r.offsetMax = Vector2.zero;
        var textGo = new GameObject("Text");
        textGo.transform.SetParent(go.transform, false);
        var text = textGo.AddComponent<Text>();
        text.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
        text.fontSize = 28;
        text.alignment = TextAnchor.MiddleCenter;
        text.color = Color.white;
        text.rectTransform.anchorMin = Vector2.zero;
        text.rectTransform.anchorMax = Vector2.one;
        // Pads the typed text 12 px from the left and right edges and 4 px from the top and
        // bottom.
        text.rectTransform.offsetMin = new Vector2(12f, 4f);
        text.rectTransform.offsetMax = new Vector2(-12f, -4f);
        var phGo = new GameObject("Placeholder");
        phGo.transform.SetParent(go.transform, false);
        var ph = phGo.AddComponent<Text>();
        ph.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
        ph.fontSize = 26;
        ph.alignment = TextAnchor.MiddleCenter;
        ph.color = new Color(.72f, .64f, .82f, .75f);
        ph.text = placeholder;
        ph.rectTransform.anchorMin = Vector2.zero;
        ph.rectTransform.anchorMax = Vector2.one;
        ph.rectTransform.offsetMin = ph.rectTransform.offsetMax = Vector2.zero;
        var input = go.AddComponent<InputField>();
        input.targetGraphic = bg;
        input.textComponent = text;
        input.placeholder = ph;
        return input;
    }

    /// <summary>
    /// Every button gets a RoyalButton3D, a shadow 8 px below and a 3 px gold outline. A null
    /// action leaves onClick without a listener, as with the draw button.
    /// </summary>
    private Button Button(string label, float x0, float y0, float x1, float y1, UnityEngine.Events.UnityAction action)
    {
        var go = new GameObject(label);
        go.transform.SetParent(uiRoot, false);
        var img = go.AddComponent<Image>();
        img.color = new Color(.14f, .06f, .27f, .92f);
        var btn = go.AddComponent<Button>();
        btn.targetGraphic = img;
        go.AddComponent<RoyalButton3D>();
        if (action != null) btn.onClick.AddListener(action);
        var shadow = go.AddComponent<Shadow>();
        shadow.effectColor = new Color(0f, 0f, 0f, .75f);
        shadow.effectDistance = new Vector2(0f, -8f);
        var outline = go.AddComponent<Outline>();
        outline.effectColor = new Color(.88f, .58f, .15f, .85f);
        outline.effectDistance = new Vector2(3f, -3f);
        var r = go.GetComponent<RectTransform>();
        r.anchorMin = new Vector2(x0, y0); r.anchorMax = new Vector2(x1, y1);
        r.offsetMin = r.offsetMax = Vector2.zero;
        var txtGo = new GameObject("Label");
        txtGo.transform.SetParent(go.transform, false);
        var t = txtGo.AddComponent<Text>();
        t.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
        t.text = label; t.fontSize = 31; t.alignment = TextAnchor.MiddleCenter;
        t.color = Color.white; t.fontStyle = FontStyle.Bold;
        t.rectTransform.anchorMin = Vector2.zero;
        t.rectTransform.anchorMax = Vector2.one;
        t.rectTransform.offsetMin = t.rectTransform.offsetMax = Vector2.zero;
        return btn;
    }

    /// <summary>
    /// Same as Button with a 25 pt label instead of 31. GetComponentInChildren finds the Label
    /// child because the button's own object carries no Text.
    /// </summary>
    private Button SmallButton(string label, float x0, float y0, float x1, float y1, UnityEngine.Events.UnityAction action)
    {
        var b = Button(label, x0, y0, x1, y1, action);
        b.GetComponentInChildren<Text>().fontSize = 25;
        return b;
    }

    /// <summary>
    /// Always in the same spot, 36–64 % across and 8–14.5 % up the screen.
    /// </summary>
    private void BackButton(UnityEngine.Events.UnityAction action) { SmallButton("BACK", .36f, .08f, .64f, .145f, action); }

    /// <summary>
    /// The position is a world position at creation time; the icon builders turn it into a local
    /// offset by parenting with worldPositionStays false. Each primitive also comes with a
    /// collider.
    /// </summary>
    private GameObject Cube(string name, Vector3 p, Vector3 s, Material m)
    {
        var g = GameObject.CreatePrimitive(PrimitiveType.Cube); g.name = name; g.transform.position = p; g.transform.localScale = s;
        g.GetComponent<Renderer>().material = m; return g;
    }
    private GameObject Sphere(string name, Vector3 p, Vector3 s, Material m)
    {
        var g = GameObject.CreatePrimitive(PrimitiveType.Sphere); g.name = name; g.transform.position = p; g.transform.localScale = s;
        g.GetComponent<Renderer>().material = m; return g;
    }
    /// <summary>
    /// Unity's cylinder primitive is 1 unit wide and 2 tall, so this scale yields radius r and
    /// height h. For example, r .8 and h .28 give a scale of (1.6, .14, 1.6).
    /// </summary>
    private GameObject Cylinder(string name, Vector3 p, float r, float h, Material m)
    {
        var g = GameObject.CreatePrimitive(PrimitiveType.Cylinder); g.name = name; g.transform.position = p; g.transform.localScale = new Vector3(r * 2f, h * .5f, r * 2f);
        g.GetComponent<Renderer>().material = m; return g;
    }
    /// <summary>
    /// The capsule primitive is 2 tall and 1 wide, so a y scale of .62 gives a height of 1.24.
    /// </summary>
    private GameObject Capsule(string name, Vector3 p, Vector3 s, Material m)
    {
        var g = GameObject.CreatePrimitive(PrimitiveType.Capsule); g.name = name; g.transform.position = p; g.transform.localScale = s;
        g.GetComponent<Renderer>().material = m; return g;
    }
    /// <summary>
    /// Parents while keeping the world position, as BuildRoyalStage does.
    /// </summary>
    private void Parent(GameObject g) { g.transform.SetParent(visualRoot); }

    /// <summary>
    /// Empty while no room is joined; StartGame(false) also resets it to empty.
    /// </summary>
    private string roomCode = "";
    /// <summary>
    /// -1 means no seat, and 0 is the room's creator.
    /// </summary>
    private int roomSeat = -1;

    /// <summary>
    /// Shared by every icon builder: an unscaled root at p carries RoyalIdle3D, parts are placed in
    /// root-local coordinates, and the whole root is scaled by scale about p at the end.
    /// </summary>
    private void BuildCrown(Vector3 p, float scale)
    {
        var root = new GameObject("3D Crown"); root.transform.position = p;
        root.transform.SetParent(visualRoot);
        root.AddComponent<RoyalIdle3D>();
        var ring = Cylinder("Crown Ring", Vector3.zero, .8f, .28f, gold); ring.transform.SetParent(root.transform, false);
        for (int i = 0; i < 7; i++)
        {
            // Seven spikes sit 2π/7 ≈ 51.4° apart on a ring of radius .63, and each is turned to
            // face outward.
            float a = i / 7f * Mathf.PI * 2f;
            var spike = Cube("Crown Spike", new Vector3(Mathf.Sin(a) * .63f, .45f, Mathf.Cos(a) * .63f), new Vector3(.18f, .82f, .18f), gold);
            spike.transform.rotation = Quaternion.Euler(0, a * Mathf.Rad2Deg, Mathf.Sin(a) * 10f); spike.transform.SetParent(root.transform, false);
            // i % 2 alternates red and blue. With an odd count, spikes 6 and 0 are both red and
            // sit side by side.
            var gem = Sphere("Crown Gem", new Vector3(Mathf.Sin(a) * .66f, .91f, Mathf.Cos(a) * .66f), Vector3.one * .16f, i % 2 == 0 ? red : blue); gem.transform.SetParent(root.transform, false);
        }
        // Scaling last also stretches the part offsets. At the splash scale of 2, a spike .63 from
        // the centre ends up 1.26 away.
        root.transform.localScale = Vector3.one * scale;
    }

    private void BuildSwordIcon(Vector3 p, float scale)
    {
        var root = new GameObject("3D Play Swords"); root.transform.position = p;
        root.transform.SetParent(visualRoot);
        root.AddComponent<RoyalIdle3D>();
        for (int i = 0; i < 2; i++)
        {
            var blade = Cube("Sword Blade", new Vector3(0, .25f, 0), new Vector3(.14f, 1.8f, .12f), gold); blade.transform.SetParent(root.transform, false);
            // The two blades tilt ±38° to cross. Each guard turns with its blade about the blade's
            // middle, but is a child of the root, not the blade, so it keeps its own scale.
            blade.transform.rotation = Quaternion.Euler(0, 0, i == 0 ? 38 : -38);
            var guard = Cube("Sword Guard", new Vector3(0, -.55f, 0), new Vector3(.7f, .12f, .16f), marble); guard.transform.SetParent(root.transform, false);
            var turn = blade.transform.localRotation; guard.transform.localRotation = turn;
            // Worked example for the first sword: the offset (0, −.8, 0) from the blade rotated
            // 38° about z becomes (.49, −.63, 0), so the guard lands at (.49, −.38, 0).
            guard.transform.localPosition = blade.transform.localPosition + turn * (guard.transform.localPosition - blade.transform.localPosition);
        }
        root.transform.localScale = Vector3.one * scale;
    }

    /// <summary>
    /// The globe has radius .625. Three flat gold discs of radius 1.33 stand on edge after the 90°
    /// z turn and are fanned at 0°, 60° and 120° about x.
    /// </summary>
    private void BuildGlobe(Vector3 p, float scale)
    {
        var root = new GameObject("3D Online Globe"); root.transform.position = p;
        root.transform.SetParent(visualRoot);
        root.AddComponent<RoyalIdle3D>();
        var s = Sphere("Globe", Vector3.zero, Vector3.one * 1.25f, blue); s.transform.SetParent(root.transform, false);
        for (int i = 0; i < 3; i++) { var ring = Cylinder("Orbit", Vector3.zero, 1.33f, .035f, gold); ring.transform.SetParent(root.transform, false); ring.transform.rotation = Quaternion.Euler(i * 60, 0, 90); }
        root.transform.localScale = Vector3.one * scale;
    }

    private void BuildChest(Vector3 p, float scale)
    {
        var root = new GameObject("3D Store Chest"); root.transform.position = p;
        root.transform.SetParent(visualRoot);
        root.AddComponent<RoyalIdle3D>();
        var b = Cube("Chest", new Vector3(0, -.2f, 0), new Vector3(1.7f, .85f, 1.05f), marble); b.transform.SetParent(root.transform, false);
        // The rotation is set after parenting, but the root is unrotated, so world and local
        // agree: a −14° tilt about x.
        var lid = Cube("Chest Lid", new Vector3(0, .45f, -.05f), new Vector3(1.72f, .55f, 1.08f), gold); lid.transform.SetParent(root.transform, false); lid.transform.rotation = Quaternion.Euler(-14, 0, 0);
        var chestLock = Cube("Lock", new Vector3(0, .02f, -.58f), new Vector3(.35f, .46f, .16f), gold); chestLock.transform.SetParent(root.transform, false);
        // Five coins run from x −.55 to −.55 + 4·.27 = .53.
        for (int i = 0; i < 5; i++) { var coin = Cylinder("Coin", new Vector3(-.55f + i * .27f, .55f, -.12f), .15f, .06f, amber); coin.transform.SetParent(root.transform, false); }
        root.transform.localScale = Vector3.one * scale;
    }

    private void BuildBust(Vector3 p, float scale)
    {
        var root = new GameObject("3D Profile"); root.transform.position = p;
        root.transform.SetParent(visualRoot);
        root.AddComponent<RoyalIdle3D>();
        var shoulders = Sphere("Shoulders", new Vector3(0, -.38f, 0), new Vector3(1.15f, .55f, .72f), blue); shoulders.transform.SetParent(root.transform, false);
        var neck = Cylinder("Neck", new Vector3(0, .12f, 0), .24f, .35f, gold); neck.transform.SetParent(root.transform, false);
        var head = Sphere("Head", new Vector3(0, .62f, 0), new Vector3(.58f, .68f, .58f), gold); head.transform.SetParent(root.transform, false);
        var crown = Cylinder("Mini Crown", new Vector3(0, 1.16f, 0), .42f, .18f, amber); crown.transform.SetParent(root.transform, false);
        root.transform.localScale = Vector3.one * scale;
    }

    /// <summary>
    /// The hub and centre are turned 90° about x so their round faces point at the camera. Ten
    /// teeth sit .88 out every 36°, each rotated so its long side points outward.
    /// </summary>
    private void BuildGear(Vector3 p, float scale)
    {
        var root = new GameObject("3D Gear"); root.transform.position = p;
        root.transform.SetParent(visualRoot);
        root.AddComponent<RoyalIdle3D>();
        var hub = Cylinder("Gear Hub", Vector3.zero, .58f, .32f, gold); hub.transform.SetParent(root.transform, false); hub.transform.rotation = Quaternion.Euler(90, 0, 0);
        for (int i = 0; i < 10; i++)
        {
            float a = i * Mathf.PI * 2f / 10f;
            var tooth = Cube("Gear Tooth", new Vector3(Mathf.Cos(a) * .88f, Mathf.Sin(a) * .88f, 0), new Vector3(.38f, .24f, .34f), gold);
            tooth.transform.SetParent(root.transform, false); tooth.transform.rotation = Quaternion.Euler(0, 0, a * Mathf.Rad2Deg);
        }
        var center = Cylinder("Gear Center", new Vector3(0, 0, -.18f), .25f, .36f, dark); center.transform.SetParent(root.transform, false); center.transform.rotation = Quaternion.Euler(90, 0, 0);
        root.transform.localScale = Vector3.one * scale;
    }

    private void BuildPawnGroup(Vector3 p, float scale, Material m)
    {
        var root = new GameObject("3D Pawns"); root.transform.position = p;
        root.transform.SetParent(visualRoot);
        root.AddComponent<RoyalIdle3D>();
        for (int i = 0; i < 3; i++)
        {
            // The three pawns sit at x = −.72, 0 and .72. m colours the foot and body, and the
            // heads are always gold.
            float x = (i - 1) * .72f;
            var foot = Cylinder("Pawn Foot", new Vector3(x, -.55f, 0), .28f, .22f, m); foot.transform.SetParent(root.transform, false);
            var body = Sphere("Pawn Body", new Vector3(x, -.1f, 0), new Vector3(.42f, .52f, .42f), m); body.transform.SetParent(root.transform, false);
            var head = Sphere("Pawn Head", new Vector3(x, .55f, 0), Vector3.one * .34f, gold); head.transform.SetParent(root.transform, false);
        }
        root.transform.localScale = Vector3.one * scale;
    }

    private void BuildBot(Vector3 p, float scale)
    {
        var root = new GameObject("3D Bot"); root.transform.position = p;
        root.transform.SetParent(visualRoot);
        root.AddComponent<RoyalIdle3D>();
        var head = Cube("Bot Head", new Vector3(0, .25f, 0), new Vector3(1.5f, 1.05f, .8f), marble); head.transform.SetParent(root.transform, false);
        var eye1 = Sphere("Eye", new Vector3(-.38f, .38f, -.45f), Vector3.one * .18f, blue); eye1.transform.SetParent(root.transform, false);
        var eye2 = Sphere("Eye", new Vector3(.38f, .38f, -.45f), Vector3.one * .18f, blue); eye2.transform.SetParent(root.transform, false);
        var ant = Cylinder("Antenna", new Vector3(0, 1.0f, 0), .07f, .65f, gold); ant.transform.SetParent(root.transform, false);
        var tip = Sphere("Antenna Tip", new Vector3(0, 1.38f, 0), Vector3.one * .16f, red); tip.transform.SetParent(root.transform, false);
        root.transform.localScale = Vector3.one * scale;
    }

    private void BuildPeople(Vector3 p, float scale)
    {
        var root = new GameObject("3D Players"); root.transform.position = p;
        root.transform.SetParent(visualRoot);
        root.AddComponent<RoyalIdle3D>();
        // One colour per figure, left to right: red, green, blue.
        Material[] mats = { red, green, blue };
        for (int i = 0; i < 3; i++)
        {
            float x = (i - 1) * .75f;
            var body = Capsule("Player Body", new Vector3(x, -.2f, 0), new Vector3(.42f, .62f, .42f), mats[i]); body.transform.SetParent(root.transform, false);
            var head = Sphere("Player Head", new Vector3(x, .72f, 0), Vector3.one * .32f, gold); head.transform.SetParent(root.transform, false);
        }
        root.transform.localScale = Vector3.one * scale;
    }

    private void BuildLock(Vector3 p, float scale)
    {
        var root = new GameObject("3D Lock"); root.transform.position = p;
        root.transform.SetParent(visualRoot);
        root.AddComponent<RoyalIdle3D>();
        var body = Cube("Lock Body", new Vector3(0, -.25f, 0), new Vector3(1.45f, 1.1f, .65f), marble); body.transform.SetParent(root.transform, false);
        var shackle = Cylinder("Shackle", new Vector3(0, .72f, 0), .58f, .16f, gold); shackle.transform.SetParent(root.transform, false); shackle.transform.rotation = Quaternion.Euler(90, 0, 0);
        var key = Sphere("Keyhole", new Vector3(0, -.15f, -.38f), new Vector3(.17f, .24f, .08f), gold); key.transform.SetParent(root.transform, false);
        root.transform.localScale = Vector3.one * scale;
    }

    private void BuildCoinStack(Vector3 p, float scale)
    {
        var root = new GameObject("3D Coins"); root.transform.position = p;
        root.transform.SetParent(visualRoot);
        root.AddComponent<RoyalIdle3D>();
        // Columns of 4, 3 and 2 coins (nine in all) stand at x −.25, 0 and .25. Each coin is .1
        // thick on a .14 step, leaving a .04 gap.
        for (int i = 0; i < 3; i++)
            for (int j = 0; j < 4 - i; j++)
            {
                var c = Cylinder("Gold Coin", new Vector3((i - 1) * .25f, j * .14f, 0), .38f, .1f, amber); c.transform.SetParent(root.transform, false);
            }
        root.transform.localScale = Vector3.one * scale;
    }

    /// <summary>
    /// A single cylinder of radius .72 and height 1, turned 45° about z.
    /// </summary>
    private void BuildGem(Vector3 p, float scale)
    {
        var root = new GameObject("3D Gem"); root.transform.position = p;
        root.transform.SetParent(visualRoot);
        root.AddComponent<RoyalIdle3D>();
        var gem = Cylinder("Gem", Vector3.zero, .72f, 1f, blue); gem.transform.SetParent(root.transform, false); gem.transform.rotation = Quaternion.Euler(0, 0, 45);
        root.transform.localScale = Vector3.one * scale;
    }

    /// <summary>
    /// Unlike the other builders it takes no scale, so badges stay at unit size. The jewel sits .18
    /// in front of the disc.
    /// </summary>
    private void BuildBadge(Vector3 p, Material m)
    {
        var root = new GameObject("3D Badge"); root.transform.position = p;
        root.transform.SetParent(visualRoot);
        root.AddComponent<RoyalIdle3D>();
        var medal = Cylinder("Badge", Vector3.zero, .52f, .16f, m); medal.transform.SetParent(root.transform, false); medal.transform.rotation = Quaternion.Euler(90, 0, 0);
        var d = Sphere("Badge Jewel", new Vector3(0, 0, -.18f), Vector3.one * .24f, gold); d.transform.SetParent(root.transform, false);
    }

    private void BuildSpeaker(Vector3 p, float scale)
    {
        var root = new GameObject("3D Speaker"); root.transform.position = p;
        root.transform.SetParent(visualRoot);
        root.AddComponent<RoyalIdle3D>();
        var box = Cube("Speaker Box", Vector3.zero, new Vector3(.85f, 1.25f, .65f), marble); box.transform.SetParent(root.transform, false);
        var cone = Cylinder("Speaker Cone", new Vector3(0, .15f, -.4f), .35f, .16f, gold); cone.transform.SetParent(root.transform, false); cone.transform.rotation = Quaternion.Euler(90, 0, 0);
        root.transform.localScale = Vector3.one * scale;
    }

    private void BuildVibration(Vector3 p, float scale)
    {
        var root = new GameObject("3D Vibration"); root.transform.position = p;
        root.transform.SetParent(visualRoot);
        root.AddComponent<RoyalIdle3D>();
        var phone = Cube("Phone", Vector3.zero, new Vector3(.78f, 1.45f, .22f), blue); phone.transform.SetParent(root.transform, false);
        // i takes only −1 and 1, giving waves at x = ±.78 tilted ±18°.
        for (int i = -1; i <= 1; i += 2)
        {
            var arc = Cube("Wave", new Vector3(i * .78f, 0, 0), new Vector3(.12f, .82f, .12f), gold); arc.transform.SetParent(root.transform, false); arc.transform.rotation = Quaternion.Euler(0, 0, i * 18);
        }
        root.transform.localScale = Vector3.one * scale;
    }

    private void BuildEnvelope(Vector3 p, float scale)
    {
        var root = new GameObject("3D Envelope"); root.transform.position = p;
        root.transform.SetParent(visualRoot);
        root.AddComponent<RoyalIdle3D>();
        var mail = Cube("Mail", Vector3.zero, new Vector3(1.6f, 1f, .24f), marble); mail.transform.SetParent(root.transform, false);
        var flap = Cube("Mail Flap", new Vector3(0, .18f, -.16f), new Vector3(1.2f, .12f, .18f), gold); flap.transform.SetParent(root.transform, false); flap.transform.rotation = Quaternion.Euler(0, 0, 30);
        root.transform.localScale = Vector3.one * scale;
    }

    private void BuildKey(Vector3 p, float scale)
    {
        var root = new GameObject("3D Key"); root.transform.position = p;
        root.transform.SetParent(visualRoot);
        root.AddComponent<RoyalIdle3D>();
        var ring = Cylinder("Key Ring", new Vector3(-.45f, .15f, 0), .42f, .12f, gold); ring.transform.SetParent(root.transform, false); ring.transform.rotation = Quaternion.Euler(90, 0, 0);
        var shaft = Cube("Key Shaft", new Vector3(.35f, -.05f, 0), new Vector3(1.4f, .18f, .18f), gold); shaft.transform.SetParent(root.transform, false);
        var tooth = Cube("Key Tooth", new Vector3(.85f, -.3f, 0), new Vector3(.22f, .42f, .18f), gold); tooth.transform.SetParent(root.transform, false);
        root.transform.localScale = Vector3.one * scale;
    }

    private void BuildChat(Vector3 p, float scale)
    {
        var root = new GameObject("3D Chat"); root.transform.position = p;
        root.transform.SetParent(visualRoot);
        root.AddComponent<RoyalIdle3D>();
        var bubble = Cube("Bubble", Vector3.zero, new Vector3(1.55f, .95f, .35f), blue); bubble.transform.SetParent(root.transform, false);
        var tail = Cube("Tail", new Vector3(.45f, -.62f, 0), new Vector3(.28f, .45f, .24f), blue); tail.transform.SetParent(root.transform, false); tail.transform.rotation = Quaternion.Euler(0, 0, 38);
        // Three dots at x −.42, 0 and .42, placed .24 toward the camera so they sit in front of
        // the bubble.
        for (int i = -1; i <= 1; i++) { var d = Sphere("Dot", new Vector3(i * .42f, 0, -.24f), Vector3.one * .13f, gold); d.transform.SetParent(root.transform, false); }
        root.transform.localScale = Vector3.one * scale;
    }

    private void BuildGift(Vector3 p, float scale)
    {
        var root = new GameObject("3D Gift"); root.transform.position = p;
        root.transform.SetParent(visualRoot);
        root.AddComponent<RoyalIdle3D>();
        var box = Cube("Gift Box", new Vector3(0, -.15f, 0), new Vector3(1.3f, 1.1f, 1f), red); box.transform.SetParent(root.transform, false);
        var ribbon = Cube("Ribbon", new Vector3(0, -.15f, -.55f), new Vector3(.22f, 1.15f, .12f), gold); ribbon.transform.SetParent(root.transform, false);
        var lid = Cube("Gift Lid", new Vector3(0, .48f, 0), new Vector3(1.45f, .2f, 1.12f), gold); lid.transform.SetParent(root.transform, false);
        root.transform.localScale = Vector3.one * scale;
    }

    private void BuildTarget(Vector3 p, float scale)
    {
        var root = new GameObject("3D Target"); root.transform.position = p;
        root.transform.SetParent(visualRoot);
        root.AddComponent<RoyalIdle3D>();
        // Ring radii are .72, .57, .42 and .27 from the outside in, each stepped .035 further
        // along z.
        Material[] mats = { red, white, red, gold };
        for (int i = 0; i < 4; i++)
        {
            var ring = Cylinder("Target Ring", new Vector3(0, 0, i * .035f), .72f - i * .15f, .06f, mats[i]);
            ring.transform.SetParent(root.transform, false); ring.transform.rotation = Quaternion.Euler(90, 0, 0);
        }
        root.transform.localScale = Vector3.one * scale;
    }

    private void BuildMagnifier(Vector3 p, float scale)
    {
        var root = new GameObject("3D Search"); root.transform.position = p;
        root.transform.SetParent(visualRoot);
        root.AddComponent<RoyalIdle3D>();
        var lens = Cylinder("Lens", Vector3.zero, .58f, .1f, blue); lens.transform.SetParent(root.transform, false); lens.transform.rotation = Quaternion.Euler(90, 0, 0);
        var handle = Cube("Handle", new Vector3(.62f, -.65f, 0), new Vector3(.18f, 1f, .18f), gold); handle.transform.SetParent(root.transform, false); handle.transform.rotation = Quaternion.Euler(0, 0, -42);
        root.transform.localScale = Vector3.one * scale;
    }

    private void BuildBell(Vector3 p, float scale)
    {
        var root = new GameObject("3D Bell"); root.transform.position = p;
        root.transform.SetParent(visualRoot);
        root.AddComponent<RoyalIdle3D>();
        var dome = Sphere("Bell Dome", new Vector3(0, .12f, 0), new Vector3(.78f, .72f, .78f), gold); dome.transform.SetParent(root.transform, false);
        // A block in the dark material covers the upper part of the dome.
        var cut = Cube("Bell Cut", new Vector3(0, .52f, 0), new Vector3(1.7f, .7f, 1.7f), dark); cut.transform.SetParent(root.transform, false);
        var lip = Cylinder("Bell Lip", new Vector3(0, -.38f, 0), .88f, .12f, gold); lip.transform.SetParent(root.transform, false);
        var clapper = Sphere("Clapper", new Vector3(0, -.72f, 0), Vector3.one * .2f, red); clapper.transform.SetParent(root.transform, false);
        root.transform.localScale = Vector3.one * scale;
    }

    private void BuildDice(Vector3 p, float scale)
    {
        var root = new GameObject("3D Dice"); root.transform.position = p;
        root.transform.SetParent(visualRoot);
        root.AddComponent<RoyalIdle3D>();
        // Only the die is tilted. The pips are children of the root rather than the die, so they
        // keep a straight row at z −.62.
        var die = Cube("Die", Vector3.zero, Vector3.one * 1.15f, white); die.transform.SetParent(root.transform, false); die.transform.rotation = Quaternion.Euler(22, 30, 14);
        for (int i = -1; i <= 1; i++) { var pip = Sphere("Pip", new Vector3(i * .28f, 0, -.62f), Vector3.one * .11f, dark); pip.transform.SetParent(root.transform, false); }
        root.transform.localScale = Vector3.one * scale;
    }

    private void BuildFrame(Vector3 p, float scale)
    {
        var root = new GameObject("3D Frame"); root.transform.position = p;
        root.transform.SetParent(visualRoot);
        root.AddComponent<RoyalIdle3D>();
        var top = Cube("Frame Top", new Vector3(0, .65f, 0), new Vector3(1.45f, .16f, .18f), gold); top.transform.SetParent(root.transform, false);
        var bottom = Cube("Frame Bottom", new Vector3(0, -.65f, 0), new Vector3(1.45f, .16f, .18f), gold); bottom.transform.SetParent(root.transform, false);
        for (int i = -1; i <= 1; i += 2) { var side = Cube("Frame Side", new Vector3(i * .65f, 0, 0), new Vector3(.16f, 1.45f, .18f), gold); side.transform.SetParent(root.transform, false); }
        root.transform.localScale = Vector3.one * scale;
    }

    private void BuildEmoji(Vector3 p, float scale)
    {
        var root = new GameObject("3D Emoji"); root.transform.position = p;
        root.transform.SetParent(visualRoot);
        root.AddComponent<RoyalIdle3D>();
        var face = Sphere("Face", Vector3.zero, Vector3.one * 1.15f, amber); face.transform.SetParent(root.transform, false);
        for (int i = -1; i <= 1; i += 2) { var eye = Sphere("Eye", new Vector3(i * .32f, .2f, -.55f), Vector3.one * .13f, dark); eye.transform.SetParent(root.transform, false); }
        var smile = Cube("Smile", new Vector3(0, -.28f, -.58f), new Vector3(.62f, .1f, .1f), dark); smile.transform.SetParent(root.transform, false);
        root.transform.localScale = Vector3.one * scale;
    }

    private void BuildCardIcon(Vector3 p, float scale)
    {
        var root = new GameObject("3D Card"); root.transform.position = p;
        root.transform.SetParent(visualRoot);
        root.AddComponent<RoyalIdle3D>();
        var card = Cube("Card", Vector3.zero, new Vector3(1.05f, 1.45f, .12f), white); card.transform.SetParent(root.transform, false); card.transform.rotation = Quaternion.Euler(0, 0, -12);
        var gem = Sphere("Card Gem", new Vector3(0, 0, -.12f), Vector3.one * .25f, red); gem.transform.SetParent(root.transform, false);
        root.transform.localScale = Vector3.one * scale;
    }

    private void BuildRocket(Vector3 p, float scale)
    {
        var root = new GameObject("3D Rocket"); root.transform.position = p;
        root.transform.SetParent(visualRoot);
        root.AddComponent<RoyalIdle3D>();
        // The capsule's height of 1.7 puts its bottom at y −.85. The flame is centred at −1 and is
        // .45 tall.
        var body = Capsule("Rocket Body", Vector3.zero, new Vector3(.48f, .85f, .48f), blue); body.transform.SetParent(root.transform, false);
        var flame = Cylinder("Flame", new Vector3(0, -1f, 0), .24f, .45f, amber); flame.transform.SetParent(root.transform, false);
        for (int i = -1; i <= 1; i += 2) { var fin = Cube("Fin", new Vector3(i * .42f, -.55f, 0), new Vector3(.32f, .55f, .12f), red); fin.transform.SetParent(root.transform, false); }
        root.transform.localScale = Vector3.one * scale;
    }

    private void BuildTrophy(Vector3 p, float scale)
    {
        var root = new GameObject("3D Trophy"); root.transform.position = p;
        root.transform.SetParent(visualRoot);
        root.AddComponent<RoyalIdle3D>();
        var basePart = Cylinder("Trophy Base", new Vector3(0, -.95f, 0), .78f, .25f, marble); basePart.transform.SetParent(root.transform, false);
        var stem = Cylinder("Trophy Stem", new Vector3(0, -.55f, 0), .18f, .75f, gold); stem.transform.SetParent(root.transform, false);
        var cup = Sphere("Trophy Cup", new Vector3(0, .2f, 0), new Vector3(.78f, .68f, .78f), gold); cup.transform.SetParent(root.transform, false);
        // The same dark-block covering as the bell, here over the top of the cup.
        var cut = Cube("Cup Cut", new Vector3(0, .62f, -.03f), new Vector3(1.3f, .48f, 1.3f), dark); cut.transform.SetParent(root.transform, false);
        for (int i = -1; i <= 1; i += 2) { var handle = Cylinder("Handle", new Vector3(i * .88f, .18f, 0), .34f, .12f, gold); handle.transform.SetParent(root.transform, false); handle.transform.rotation = Quaternion.Euler(90, 0, 0); }
        // The crown is a separate root under visualRoot, not a child of the trophy. It sits 1.35
        // above the trophy's origin with its own .38 scale, so the trophy's scale on the next line
        // neither moves nor resizes it. On the result page the crown lands at y 2.25.
        BuildCrown(root.transform.position + new Vector3(0f, 1.35f, 0f), .38f);
        root.transform.localScale = Vector3.one * scale;
    }
}
