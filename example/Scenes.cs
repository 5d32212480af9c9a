// Builds each scene's objects as Unity would load them from the scene files, which are not written here,
// turns the table's commands into the pointer's drags, and prints what the screen shows.
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The objects of the table scene that the commands and the screen reach.</summary>
public class Table
{
    public Game game;
    public Player player;
    public PlayerAI[] opponents;
    public List<GameObject> slots = new List<GameObject>();
    public GameObject[] discardSlots = new GameObject[4];
    public GameObject endSlot;
}

public static class Scenes
{
    /// <summary>The table now loaded; Application.LoadLevel builds it anew.</summary>
    public static Table table;
    static GameObject canvas;

    /// <summary>Unloads the scene before and starts a new one with its canvas, under which the objects stand.</summary>
    static void NewScene()
    {
        Engine.Clear();
        // New hangs an object without a parent under the canvas; clearing it first keeps the new
        // canvas from hanging under the old one.
        canvas = null;
        canvas = New("Canvas");
    }

    static GameObject New(string name, GameObject parent = null, string tag = "Untagged", float x = 0, float y = 0)
    {
        var go = new GameObject(name) { tag = tag };
        // While the canvas is null this leaves the object at the root.
        go.transform.SetParent((parent ?? canvas)?.transform);
        go.transform.position = new Vector3(x, y);
        return go;
    }

    static Text NewText(string name, GameObject parent = null, string text = "")
    {
        Text t = New(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Sprite NewSprite(string name) => new Sprite { name = name };

    static GameObject NewSlot(string name, string tag, GameObject parent, float x, float y)
    {
        GameObject slot = New(name, parent, tag, x, y);
        slot.AddComponent<Slot>();
        slot.AddComponent<GridLayoutGroup>();
        return slot;
    }

    static GameObject NewScreen(string name)
    {
        GameObject go = New(name);
        var screen = go.AddComponent<GameWinLoseScreen>();
        screen.btnClose = New("Close", go);
        screen.playerAvatar = New("Avatar", go).AddComponent<Image>();
        screen.txtPlayerName = NewText("Name", go);
        screen.txtRate = NewText("Rate", go);
        screen.txtTotalCash = NewText("TotalCash", go);
        screen.txtWinLoseCash = NewText("WinLoseCash", go);
        go.SetActive(false);
        return go;
    }

    /// <summary>The table scene; its first frame runs Awake and Start.</summary>
    public static Table Table()
    {
        NewScene();
        // Reloading the level builds a fresh table through this same method.
        Engine.loadLevel = level => Table();
        var t = table = new Table();
        GameObject gameObject = New("Game", tag: "Game");
        Game game = t.game = gameObject.AddComponent<Game>();
        ResourceLoader loader = gameObject.AddComponent<ResourceLoader>();
        loader.manNames = new[] { "Ahmet", "Mehmet", "Murat" };
        loader.womanNames = new[] { "Ayşe", "Fatma", "Zeynep" };
        loader.manSprites = new[] { NewSprite("man_1"), NewSprite("man_2") };
        loader.womanSprites = new[] { NewSprite("woman_1"), NewSprite("woman_2") };

        // 54 sprites: the four colours with values 1 to 13, in this order, then "joker" and "j".
        game.tileSprites = new[] { "s", "m", "t", "k" }
            .SelectMany(c => Enumerable.Range(1, 13).Select(v => NewSprite(c + "_" + v)))
            .Append(NewSprite("joker")).Append(NewSprite("j")).ToList();
        game.tilePrefab = new GameObject("Tile");
        game.tilePrefab.AddComponent<Image>();
        game.tilePrefab.AddComponent<CanvasGroup>();
        game.tilePrefab.AddComponent<PlayerTile>();
        game.tilePrefab.AddComponent<DragHandeler>();
        Engine.Prefab(game.tilePrefab);
        game.tilePrefabClosed = new GameObject("TileClosed");
        game.tilePrefabClosed.AddComponent<Image>();
        Engine.Prefab(game.tilePrefabClosed);
        // One entry per room: room 1 joins for 100, earns 400 and gives 45 s; room 2 joins for 500
        // and gives 30 s.
        game.roomMoneyValuesForJoin = new List<int> { 50, 100, 500 };
        game.roomMoneyValuesForEarn = new List<int> { 150, 400, 2500 };
        game.roomTimes = new List<int> { 60, 45, 30 };

        game.txtMessage = NewText("Message");
        game.messageBox = New("MessageBox");
        game.txtMessageBox = NewText("Text", game.messageBox);
        game.messageBox.SetActive(false);
        game.timerObject = New("Timer");
        game.playerTimeText = NewText("Text", game.timerObject);
        // The count the scene file shows before the first move: 105 tiles less the 57 dealt.
        game.txtTileCount = NewText("TileCount", text: "48");
        game.Console = New("Console");
        game.txtConsole = NewText("Text", game.Console);
        game.gostergeObject = New("Gosterge");
        game.gostergeObject.AddComponent<Image>();
        game.gostergeObject.AddComponent<PlayerTile>();
        game.winScreen = NewScreen("WinScreen");
        game.loseScreen = NewScreen("LoseScreen");

        New("SpriteLibrary", tag: "SpriteLibrary").AddComponent<SpriteLibrary>().avatars =
            new[] { NewSprite("avatar_0"), NewSprite("avatar_1"), NewSprite("avatar_2") };
        New("Clicked", tag: "Clicked");
        for (int seat = 0; seat < 4; seat++)
        {
            // Seat 0 at (0, 0), seat 1 at (600, 200), seat 2 at (-300, 400), seat 3 at (300, 600).
            t.discardSlots[seat] = NewSlot("DiscardSlot" + seat, "DiscardSlot", null, 600 * (seat % 2) - 300 * (seat / 2), 200 * seat);
        }

        GameObject playerObject = New("Player");
        Player player = game.player = t.player = playerObject.AddComponent<Player>();
        player.myIndex = 0;
        player.playerSlots = new List<GameObject>();
        player.playerBar = New("PlayerBar", playerObject);
        for (int i = 0; i < 28; i++)
        {
            // Two rows of 14: slot 13 sits at (1560, -300), slot 14 at (0, -480).
            t.slots.Add(NewSlot("BarSlot" + i, "BarSlot", player.playerBar, 120 * (i % 14), i < 14 ? -300 : -480));
        }
        player.myDiscardSlot = t.discardSlots[0];
        // The player takes from seat 3's pile and each opponent from the seat before it, so seat 1
        // takes the player's discard.
        player.myGetSlot = t.discardSlots[3];

        t.opponents = game.players = new PlayerAI[3];
        for (int index = 1; index <= 3; index++)
        {
            GameObject seat = New("Opponent" + index, x: 500 * index, y: 400);
            PlayerAI ai = t.opponents[index - 1] = seat.AddComponent<PlayerAI>();
            ai.index = index;
            ai.PlayerActiveImage = NewSprite("active");
            ai.PlayerPassiveImage = NewSprite("passive");
            // Every seat starts passive; Show marks the active one by this sprite.
            seat.AddComponent<Image>().sprite = ai.PlayerPassiveImage;
            ai.myImage = New("Avatar", seat).AddComponent<Image>();
            ai.myName = NewText("Name", seat);
            ai.myMoney = NewText("Money", seat);
            ai.myDiscardSlot = t.discardSlots[index];
            ai.myGetSlot = t.discardSlots[index - 1];
        }

        game.endSlot = t.endSlot = New("EndSlot", tag: "EndSlot");
        game.endSlot.AddComponent<GridLayoutGroup>();
        // The end slot holds one transparent tile, the one "draw" drags from the centre; the tests
        // expect its alpha to stay 0.
        GameObject hidden = UnityEngine.Object.Instantiate(game.tilePrefab);
        hidden.transform.SetParent(game.endSlot.transform);
        hidden.GetComponent<Image>().color = new UnityEngine.Color(1, 1, 1, 0);
        return t;
    }

    /// <summary>
    /// A slot's last child is the tile on top; null when the slot is empty.
    /// </summary>
    static GameObject Top(GameObject slot) =>
        slot.transform.childCount > 0 ? slot.transform.GetChild(slot.transform.childCount - 1).gameObject : null;

    static string Name(GameObject slot) => Top(slot)?.GetComponent<Image>().sprite?.name ?? "-";

    /// <summary>
    /// One table command: move A B, draw B, take B, discard A, finish A (bar slots 0..27) or wait S;
    /// then a frame of 0 s. Returns what stood in the way, or null.
    /// </summary>
    public static string Do(string command)
    {
        // Program skips blank lines, which would leave w empty and make w[0] throw.
        string[] w = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        Table t = table;
        // A bad number throws FormatException, a slot past 27 ArgumentOutOfRangeException, a
        // missing one IndexOutOfRangeException; Program reports each.
        GameObject Bar(int i) => t.slots[int.Parse(w[i])];
        if (w[0] == "wait")
        {
            // Runs S seconds in steps of 0.1 s.
            Engine.Run(float.Parse(w[1], CultureInfo.InvariantCulture), 0.1f);
        }
        else
        {
            (GameObject dragged, GameObject onto) = w[0] switch
            {
                "move" => (Top(Bar(1)), Bar(2)),
                "draw" => (Top(t.endSlot), Bar(1)),
                "take" => (Top(t.player.myGetSlot), Bar(1)),
                "discard" => (Top(Bar(1)), t.player.myDiscardSlot),
                "finish" => (Top(Bar(1)), t.endSlot),
                _ => throw new ArgumentException("commands: move A B, draw B, take B, discard A, finish A, wait S"),
            };
            if (dragged == null)
            {
                return "no tile there";
            }
            Engine.Drag(dragged, onto);
        }
        Engine.Frame(0);
        return null;
    }

    /// <summary>What the table's screen shows.</summary>
    public static string Show()
    {
        Table t = table;
        Game game = t.game;
        var sb = new StringBuilder();
        sb.AppendLine("Gösterge: " + game.gostergeObject.GetComponent<Image>().sprite?.name + "   Taş: " + game.txtTileCount.text
            + "   Süre: " + (game.timerObject.activeSelf ? game.playerTimeText.text : "-"));
        sb.AppendLine("Mesaj: " + game.txtMessage.text);
        if (game.messageBox.activeSelf)
        {
            sb.AppendLine("Mesaj kutusu: " + game.txtMessageBox.text);
        }
        for (int row = 0; row < 2; row++)
        {
            sb.AppendLine(string.Join(" ", Enumerable.Range(row * 14, 14).Select(i => i + ":" + Name(t.slots[i]))));
        }
        sb.AppendLine("Atılan: " + string.Join("  ", Enumerable.Range(0, 4).Select(s => s + ":" + Name(t.discardSlots[s]))));
        sb.AppendLine("Rakipler: " + string.Join("  ", t.opponents.Select(ai =>
            (ai.GetComponent<Image>().sprite == ai.PlayerActiveImage ? "*" : "") + ai.index + " " + ai.myName.text + " " + ai.myMoney.text)));
        if (game.Console.activeSelf)
        {
            // Only the console's last line is shown.
            sb.AppendLine("Konsol: " + game.txtConsole.text.TrimEnd().Split('\n').Last());
        }
        foreach (GameObject screen in new[] { game.winScreen, game.loseScreen }.Where(s => s.activeSelf))
        {
            var s = screen.GetComponent<GameWinLoseScreen>();
            sb.AppendLine(screen.name + ": " + s.txtPlayerName.text + "  " + s.txtRate.text + "  " + s.txtTotalCash.text + "  " + s.txtWinLoseCash.text);
        }
        return sb.ToString();
    }

    /// <summary>The coin rain: a CoinSlider with three spawn points above a floor that destroys the coins.</summary>
    public static CoinSlider Coins()
    {
        NewScene();
        var coin = new GameObject("Coin");
        coin.AddComponent<Rigidbody2D>();
        // The prefab is drawn at half size; each coin is set back to scale 1 under the slider.
        coin.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        Engine.Prefab(coin);
        CoinSlider slider = New("CoinSlider").AddComponent<CoinSlider>();
        slider.coinPrefab = coin;
        // Spawn points at x -200, 0 and 200, all at y 100.
        slider.coinInstantiateTransforms = Enumerable.Range(0, 3).Select(i => New("Spawn" + i, x: 200 * i - 200, y: 100).transform).ToList();
        GameObject floor = New("Floor");
        floor.AddComponent<BoxCollider2D>();
        floor.AddComponent<CoinDestroyer>();
        return slider;
    }

    /// <summary>The bot-only simulation: one frame, in which Start plays all the games.</summary>
    public static Simulation Simulation(int gameCount)
    {
        NewScene();
        var simulation = New("Simulation").AddComponent<Simulation>();
        simulation.gameCount = gameCount;
        simulation.message = NewText("Message");
        // This single frame plays every game; the result is left in message.
        Engine.Frame(0);
        return simulation;
    }
}
