// The host program: does the engine's part for the game. It builds the main menu (scene 0) and
// the game (scene 1) from blank placeholder objects, sets the scripts' fields as an inspector
// would, wires the buttons as the scenes' OnClick events would, runs frames of a fixed step and
// takes typed commands (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

/// <summary>
/// Every registry below is static and is emptied by Clear when a scene builder runs, so a name
/// always refers to an object of the scene that is built now.
/// </summary>
public static class Host
{
    /// <summary>A piece's height, as GenerateBuild stacks them.</summary>
    public const float PieceHeight = 43.88f;
    /// <summary>
    /// The distance from the tower's axis at which Piece places ring boxes, gaps, orbs and spikes;
    /// LevelSpawn is also set this far along z.
    /// </summary>
    const float TowerRadius = 3;

    /// <summary>
    /// Buttons are keyed by object name, and the action stands in for the scene's OnClick; a second
    /// button with the same name replaces the first here, so names must differ across panels.
    /// </summary>
    static readonly Dictionary<string, (Button button, Action onClick)> buttons = new Dictionary<string, (Button, Action)>();
    /// <summary>
    /// The action stands in for onValueChanged and runs after isOn has been set.
    /// </summary>
    static readonly Dictionary<string, (Toggle toggle, Action onValueChanged)> toggles = new Dictionary<string, (Toggle, Action)>();
    /// <summary>
    /// Sliders get no handler: Slide only sets the value.
    /// </summary>
    static readonly Dictionary<string, Slider> sliders = new Dictionary<string, Slider>();
    /// <summary>
    /// Panels in order of creation; Screen gives each shown one its own line, nested panels
    /// included.
    /// </summary>
    static readonly List<GameObject> panels = new List<GameObject>();
    /// <summary>
    /// Set only by BuildGame; Clear sets it to null, so in the menu it stays null and Swipe does
    /// nothing.
    /// </summary>
    static GameManager game;

    public static void Main()
    {
        // The prefs file comes from PREFS_FILE, else prefs.txt, and is opened before scene 0 is
        // built, so it is already open when the menu scripts run Awake.
        PlayerPrefs.Open(Environment.GetEnvironmentVariable("PREFS_FILE") ?? "prefs.txt");
        Setup();
        // Load builds the menu and runs Awake; the one Frame after it runs Start, so the first
        // screen shows the started scripts.
        Engine.Load(0);
        Engine.Frame();
        Console.Write(Screen());
        string line;
        // Reading stops at end of input or at a line that is just "quit".
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim() == "") continue;
            try
            {
                // RemoveEmptyEntries lets several spaces separate words, and since blank lines
                // were skipped, words always has a first element.
                string said = Do(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));
                if (said != null) Console.WriteLine(said);
            }
            catch (Exception e)
            {
                // A failed command, such as a number that does not parse, is printed and the loop
                // goes on; the screen is still printed below.
                Console.WriteLine("error: " + e.Message);
            }
            Console.Write(Screen());
        }
    }

    /// <summary>Registers the two scenes; layer 8 (passed rings) does not collide with the character.</summary>
    public static void Setup()
    {
        Engine.Register(0, "MainMenu", BuildMenu);
        Engine.Register(1, "Game", BuildGame);
        Physics.IgnoreLayerCollision(8, 0);
    }

    /// <summary>Runs one command; returns a line to show when it could not be done.</summary>
    internal static string Do(string[] words)
    {
        // Missing words read as "", so a bare "tap" answers "nothing to tap called " with an empty
        // name.
        string Arg(int i) => words.Length > i ? words[i] : "";
        // A missing or malformed number throws a FormatException, which Main catches and prints.
        float Number(int i) => float.Parse(Arg(i), CultureInfo.InvariantCulture);
        switch (words[0])
        {
            case "tap": if (!Tap(Arg(1))) return "nothing to tap called " + Arg(1); break;
            case "toggle": if (!Toggle(Arg(1), Arg(2) == "on")) return "no toggle " + Arg(1); break;
            case "slide": if (!Slide(Arg(1), Number(2))) return "no slider " + Arg(1); break;
            case "swipe": Swipe(Number(1)); break;
            case "ad":
                // skip gives Skipped, fail gives Failed, none gives null, and any other word, or
                // none at all, gives Finished.
                Advertisement.nextResult = Arg(1) == "skip" ? ShowResult.Skipped : Arg(1) == "fail" ? ShowResult.Failed : Arg(1) == "none" ? null : ShowResult.Finished;
                break;
            // Wait runs its own frames and returns at once; the other commands that succeed fall
            // through to exactly one frame below, while failed ones return before it.
            case "wait": Wait(Number(1)); return null;
            default: return "commands: tap NAME, toggle NAME on|off, slide NAME VALUE, swipe DX, ad finish|skip|fail|none, wait SECONDS, quit";
        }
        Engine.Frame();
        return null;
    }

    public static void Wait(float seconds)
    {
        // The count is seconds over the step, rounded: 1 second at 1/60 gives 60 frames, 0.01
        // gives round(0.6) = 1, and a negative time gives none; Math.Round rounds halves to even,
        // so 0.5 frames gives 0.
        for (int i = 0; i < Math.Round(seconds / Engine.step); i++) Engine.Frame();
    }

    /// <summary>Taps a button that is shown and can be pressed, as its OnClick would.</summary>
    public static bool Tap(string name)
    {
        // A tap needs all three: a registered name, a shown object and an interactable button;
        // otherwise the action is not run.
        if (!buttons.TryGetValue(name, out var b) || !Shown(b.button.gameObject) || !b.button.interactable) return false;
        b.onClick();
        return true;
    }

    public static bool Toggle(string name, bool on)
    {
        if (!toggles.TryGetValue(name, out var t) || !Shown(t.toggle.gameObject)) return false;
        // The handler runs even when the value does not change, as with "toggle Music on" twice.
        t.toggle.isOn = on;
        t.onValueChanged();
        return true;
    }

    public static bool Slide(string name, float value)
    {
        if (!sliders.TryGetValue(name, out Slider slider) || !Shown(slider.gameObject)) return false;
        slider.value = value;
        return true;
    }

    /// <summary>
    /// Does nothing in the menu, where game is null.
    /// </summary>
    public static void Swipe(float dx) => game?.ControllerTouchPad.GetComponent<ETCTouchPad>().Swipe(dx);

    static bool Closed(GameObject g)
    {
        // An object without an Animator gives "", so it never counts as closed; an order of
        // "Close=True" or one ending in "Close" does.
        string order = g.GetComponent<Animator>()?.lastOrder ?? "";
        return order == "Close=True" || order.EndsWith("Close");
    }

    /// <summary>Active, and not inside a panel whose animator was last told to close.</summary>
    static bool Shown(GameObject g)
    {
        if (!g.activeInHierarchy) return false;
        // The walk starts at the object itself and climbs to the root, so a closed ancestor hides
        // everything under it.
        for (Transform t = g.transform; t != null; t = t.parent)
            if (Closed(t.gameObject)) return false;
        return true;
    }

    /// <summary>What the screen shows: the scene, the open panels with their contents, and in the game the climb.</summary>
    public static string Screen()
    {
        var s = new StringBuilder("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "\n");
        // Only panels that are shown get a line, so a panel whose animator was told to close
        // disappears from the screen even while it is still active.
        foreach (GameObject panel in panels.Where(Shown))
        {
            s.Append("  " + panel.name + ":");
            Contents(panel, s, true);
            s.Append('\n');
        }
        // The climb line is skipped until a character is selected and after the GameManager's
        // object is destroyed.
        if (game != null && !game.gameObject.destroyed && game.SelectChar != null)
        {
            Transform player = game.SelectChar.transform;
            // The turn shown is the yaw of the transform that the pad rotates, not the player's
            // own rotation.
            Transform turned = game.ControllerTouchPad.GetComponent<ETCTouchPad>().axisX.directTransform;
            s.Append(string.Format(CultureInfo.InvariantCulture, "  height {0:0.0}  turn {1:0}  above: ", player.position.y, turned.rotation.yaw));
            // A ray of length 50 from the player straight up names the tag and distance of the
            // nearest box above, e.g. "Ring at 7.0".
            s.Append(Physics.Raycast(player.position, Vector3.up, out RaycastHit hit, 50)
                ? string.Format(CultureInfo.InvariantCulture, "{0} at {1:0.0}\n", hit.collider.tag, hit.distance) : "nothing\n");
        }
        return s.ToString();
    }

    static void Contents(GameObject g, StringBuilder s, bool top)
    {
        // Inactive objects and their children are left out, and so are panels nested below the top
        // one, because those print on their own line.
        if (!g.activeSelf || (!top && panels.Contains(g))) return;
        // A button that cannot be pressed shows as <Name x>.
        if (g.GetComponent<Button>() is Button b) s.Append(b.interactable ? " <" + g.name + ">" : " <" + g.name + " x>");
        if (g.GetComponent<Text>() is Text t) s.Append(" \"" + t.text + "\"");
        if (g.GetComponent<UnityEngine.UI.Toggle>() is UnityEngine.UI.Toggle o) s.Append(" " + g.name + (o.isOn ? "=on" : "=off"));
        if (g.GetComponent<Slider>() is Slider l) s.Append(string.Format(CultureInfo.InvariantCulture, " {0}={1}", g.name, l.value));
        if (g.GetComponent<ETCTouchPad>() != null) s.Append(" [pad]");
        foreach (Transform child in g.transform.children) Contents(child.gameObject, s, false);
    }

    // ---- placeholder building blocks ----

    static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0, bool active = true)
    {
        // activeSelf is set before parenting, so an inactive object never counts as active under
        // its parent.
        var g = new GameObject(name) { activeSelf = active };
        if (parent != null) g.transform.SetParent(parent.transform);
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    static GameObject Panel(string name, bool active, GameObject parent = null)
    {
        GameObject g = Make(name, parent, active: active);
        panels.Add(g);
        return g;
    }

    static GameObject Animated(GameObject g)
    {
        g.AddComponent<Animator>();
        return g;
    }

    static Text Label(GameObject parent, string name, string text)
    {
        Text t = Make(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Button Btn(GameObject parent, string name, Action onClick)
    {
        Button b = Make(name, parent).AddComponent<Button>();
        // Returned so that callers can set interactable or keep the reference.
        buttons[name] = (b, onClick);
        return b;
    }

    static AudioSource Sound(string name) => Make(name).AddComponent<AudioSource>();

    /// <summary>
    /// The tag goes on the object itself, which is what collision code reads; the box is width ×
    /// height × width, centred on the object.
    /// </summary>
    static Collider Box(GameObject g, float width, float height, string tag, bool trigger)
    {
        g.tag = tag;
        Collider c = g.AddComponent<Collider>();
        c.size = new Vector3(width, height, width);
        c.isTrigger = trigger;
        return c;
    }

    /// <summary>
    /// Run first by both builders, so buttons, panels and the game from the last scene can no
    /// longer be tapped or shown.
    /// </summary>
    static void Clear()
    {
        buttons.Clear();
        toggles.Clear();
        sliders.Clear();
        panels.Clear();
        game = null;
    }

    // ---- scene 0: the main menu ----

    static void BuildMenu()
    {
        Clear();
        GameObject manager = Make("MainMenuManager");
        MainMenuManager menu = manager.AddComponent<MainMenuManager>();
        // Both scripts share one object, and the daily bonus button calls the second one directly.
        DailyBonusScript bonus = manager.AddComponent<DailyBonusScript>();

        menu.MainMenu = Panel("MainMenu", true);
        menu.MoneyText = Label(menu.MainMenu, "MoneyText", "0");
        Btn(menu.MainMenu, "Play", menu.Play);
        Btn(menu.MainMenu, "Character", menu.Character);
        Btn(menu.MainMenu, "Setting", menu.Setting);
        Btn(menu.MainMenu, "DailyBonus", bonus.GetDailyBonus);

        menu.SettingMenu = Animated(Panel("SettingMenu", false));
        menu.Music = Make("Music", menu.SettingMenu).AddComponent<UnityEngine.UI.Toggle>();
        // The toggles and the back button pass 2, 3 and 1 to the same SettingMenuButton, which
        // tells the three apart by that number.
        toggles["Music"] = (menu.Music, () => menu.SettingMenuButton(2));
        menu.SFX = Make("SFX", menu.SettingMenu).AddComponent<UnityEngine.UI.Toggle>();
        toggles["SFX"] = (menu.SFX, () => menu.SettingMenuButton(3));
        menu.Sensitivity = Make("Sensitivity", menu.SettingMenu).AddComponent<Slider>();
        // The slider starts at 1 before any script runs.
        menu.Sensitivity.value = 1;
        sliders["Sensitivity"] = menu.Sensitivity;
        Btn(menu.SettingMenu, "SettingBack", () => menu.SettingMenuButton(1));

        menu.LoadingMenu = Panel("LoadingMenu", false);
        Label(menu.LoadingMenu, "LoadingText", "Loading...");
        menu.loadingChar = Make("loadingChar", menu.LoadingMenu);
        // The three LoadingChar panels start inactive under loadingChar, which is itself active
        // inside the inactive LoadingMenu.
        for (int i = 0; i < 3; i++) Panel("LoadingChar" + i, false, menu.loadingChar);

        menu.CharacterMenu = Panel("CharacterMenu", false);
        menu.Previous = Btn(menu.CharacterMenu, "Previous", menu.previous);
        menu.next = Btn(menu.CharacterMenu, "Next", menu.Next);
        Btn(menu.CharacterMenu, "CharacterBack", menu.CharacterBackButton);

        menu.MusicAS = Sound("MusicAS");
        menu.SFXAS = Sound("SFXAS");
        menu.MenuOpenAS = Sound("MenuOpenAS");
        menu.MenuCloseAS = Sound("MenuCloseAS");

        menu.Characters = Make("Characters");
        // Char0 to Char2 are active panels, so each shows on the screen on its own line.
        menu.MenuChar = Enumerable.Range(0, 3).Select(i => Panel("Char" + i, true, menu.Characters)).ToArray();
        // Build starts inactive, so nothing under it wakes or collides until something activates
        // it.
        menu.Build = Make("Build", active: false);
        menu.Castle = Make("Castle");
        menu.NativePopUpsRating = Make("RatePopUp").AddComponent<NativePopUpsTab>();

        bonus.DailyBonusMenu = Panel("DailyBonusMenu", false);
        bonus.Days = new Image[7];
        bonus.DailyBonusMoneyText = new Text[7];
        for (int i = 0; i < 7; i++)
        {
            // The closure captures this copy; capturing i instead would give every button the
            // final value 7.
            int day = i;
            Button b = Btn(bonus.DailyBonusMenu, "Day" + (i + 1), () =>
            {
                bonus.DayClaimId(day);
                bonus.DayCalimButton(bonus.DailyBonusMoneyText[day]);
            });
            // Every day button starts disabled, so Tap refuses it until something sets
            // interactable.
            b.interactable = false;
            bonus.Days[i] = b.gameObject.AddComponent<Image>();
            bonus.DailyBonusMoneyText[i] = Label(b.gameObject, "Day" + (i + 1) + "Money", "00");
        }
        // The normal menu's close button and the error menu's close button both run
        // DailyBonusClose.
        Btn(bonus.DailyBonusMenu, "DailyBonusClose", bonus.DailyBonusClose);
        bonus.DailyBonusErrorMenu = Panel("DailyBonusErrorMenu", false);
        Btn(bonus.DailyBonusErrorMenu, "ErrorClose", bonus.DailyBonusClose);
        bonus.DayClaimMenu = Panel("DayClaimMenu", false);
        Btn(bonus.DayClaimMenu, "Claim", bonus.Claim);
        bonus.G = new Color(0, 1, 0);
        bonus.W = new Color(1, 1, 1);
    }

    // ---- scene 1: the game ----

    static void BuildGame()
    {
        Clear();
        // The skybox gets a material before the GameManager exists.
        RenderSettings.skybox = new Material();
        game = Make("GameManager").AddComponent<GameManager>();

        game.GamePlayCanvas = Panel("GamePlayCanvas", true);
        game.PsoreText = Label(game.GamePlayCanvas, "Score", "0");
        // pausebtn holds the button's object, not the Button.
        game.pausebtn = Btn(game.GamePlayCanvas, "Pause", game.Pause).gameObject;
        game.ControllerTouchPad = Make("ControllerTouchPad", game.GamePlayCanvas);
        game.ControllerTouchPad.AddComponent<ETCTouchPad>();
        game.ControllerTouchPad.AddComponent<Image>();
        // The score position is given twice: as a local position and as the RectTransform's
        // anchored position, both at (0, 2).
        GameObject scorePos = Make("ScoreTextPos", game.GamePlayCanvas, 0, 2, 0);
        scorePos.AddComponent<RectTransform>().anchoredPosition = new Vector2(0, 2);

        // Only the animated panels can count as closed; CountDown and Note have no Animator, so
        // they show whenever they are active.
        game.LoadingMenu = Animated(Panel("LoadingMenu", false));
        Label(game.LoadingMenu, "LoadingText", "Loading...");
        game.pausemenu = Animated(Panel("PauseMenu", false));
        Btn(game.pausemenu, "Resume", game.Resume);
        Btn(game.pausemenu, "Home", game.Home);
        Btn(game.pausemenu, "Restart", game.Restart);
        game.GameOver = Animated(Panel("GameOver", false));
        game.CurrentScore = Label(game.GameOver, "CurrentScore", "0");
        game.HighScoreT = Label(game.GameOver, "HighScore", "0");
        // These names differ from Home and Restart because buttons are keyed by name and the pause
        // menu already uses those.
        Btn(game.GameOver, "GameOverHome", game.Home);
        Btn(game.GameOver, "GameOverRestart", game.Restart);
        game.GameOverawatchVideoMenu = Animated(Panel("ContinueMenu", false));
        Label(game.GameOverawatchVideoMenu, "ContinueText", "Watch an ad to go on?");
        Btn(game.GameOverawatchVideoMenu, "Yes", game.Yes);
        Btn(game.GameOverawatchVideoMenu, "No", game.No);
        game.CountDown = Panel("CountDown", false);
        Label(game.CountDown, "CountDownText", "3 2 1");
        game.Note = Panel("Note", false);
        Label(game.Note, "NoteText", "Thanks for watching");

        game.UISound = Sound("UISound");
        game.BGSound = Sound("BGSound");
        game.MenuOpen = Sound("MenuOpen");
        game.MenuClose = Sound("MenuClose");
        game.SkyColor = new[] { new Color(0.5f, 0.7f, 1), new Color(1, 0.6f, 0.4f), new Color(0.3f, 0.2f, 0.5f) };
        game.DirectLight = Make("DirectLight");
        // The spawn point sits TowerRadius along z, off the tower's axis.
        game.LevelSpawn = Make("LevelSpawn", null, 0, 0, TowerRadius).transform;

        // Prefabs starts inactive, so its children never wake or collide; copies of them can still
        // be active, because each part keeps its own activeSelf.
        GameObject prefabs = Make("Prefabs", active: false);
        // Every effect prefab gets a DestroyScript.
        GameObject Effect(string name)
        {
            GameObject effect = Make(name, prefabs);
            effect.AddComponent<DestroyScript>();
            return effect;
        }
        // All three players share this one ScoreText prefab.
        GameObject scoreText = Effect("ScoreText");
        scoreText.AddComponent<Text>().text = "+1";

        game.Cam = Make("Camera", null, 0, 5, -10);
        CameraController follow = game.Cam.AddComponent<CameraController>();
        Make("DeathView", game.Cam, active: false);

        game.Character = Make("Character");
        game.Cameras = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // Each body starts 1 above its parent and has a 1 × 2 × 1 collider.
            GameObject body = Make("Player" + i, game.Character, 0, 1, 0);
            // Only X and Z are frozen, so gravity still pulls the body down.
            body.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
            body.AddComponent<CapsuleCollider>().size = new Vector3(1, 2, 1);
            GameObject model = Make("Model", body);
            model.AddComponent<Animator>();
            PlayerControllerScript limbs = model.AddComponent<PlayerControllerScript>();
            limbs.LeftHandPos = Make("LeftHandHold", model, -0.4f, 0.8f, 0.3f).transform;
            limbs.RightHandPos = Make("RightHandHold", model, 0.4f, 0.8f, 0.3f).transform;
            limbs.LeftLegLbow = Make("LeftLegHold", model, -0.3f, -0.6f, 0.3f).transform;
            limbs.RightLegLbow = Make("RightLegHold", model, 0.3f, -0.6f, 0.3f).transform;
            // Off to the side, where only the pieces' GenerateBuild triggers reach it.
            Box(Make("GeneratePath", body, -10, 0, 0), 1, 1, "GeneratePath", true);

            PlayerController player = body.AddComponent<PlayerController>();
            player.Upspeed = 5;
            player.DownSpeed = 5;
            player.Capsule = body.GetComponent<CapsuleCollider>();
            player.PowerEffect = Make("PowerEffect", body, active: false);
            player.RingCollide = Sound("RingCollide");
            player.SpikeCollide = Sound("SpikeCollide");
            player.GameOverSound = Sound("GameOverSound");
            player.DustEffect = Effect("Dust");
            player.FracturePref = Effect("Fracture");
            player.GameoverEffect = Effect("GameoverEffect");
            player.ScoreText = scoreText;
            player.ScoreTextPos = scorePos;
            // Cameras holds the three bodies, not cameras; the camera follows body 0 at first.
            game.Cameras[i] = body;
        }
        follow._player = game.Cameras[0].transform;

        // Six variants, 0 to 5, give each tower piece its own set of gap angles.
        game.StartLevel = new[] { Piece("Start", prefabs, 0) };
        game.LevelPrefabEasy = new[] { Piece("Easy0", prefabs, 0), Piece("Easy1", prefabs, 1) };
        game.LevelPrefabMedium = new[] { Piece("Medium0", prefabs, 2), Piece("Medium1", prefabs, 3) };
        game.LevelPrefabHard = new[] { Piece("Hard0", prefabs, 4), Piece("Hard1", prefabs, 5) };
    }

    /// <summary>The angle of the gap in each ring of a piece, by variant.</summary>
    public static int Gap(int variant, int ring) => ((ring + variant) % 4) * 90;

    /// <summary>
    /// A tower piece: child 0 the column, with the GenerateBuild trigger; child 1 what the pad
    /// turns, holding the piece's tier: five rings (at 8, 16, 24, 32 and 40) of Ring boxes round
    /// the tower with one gap, a PlayerTrigger in the gap and two Power orbs 1.5 and 3 over it; a Spike and a
    /// SideSpike; and on top the Destroy trigger that removes the tier once the climber is past.
    /// At angle 0 a thing stands straight over the climber; the pad's turn t brings angle t there.
    /// </summary>
    static GameObject Piece(string name, GameObject prefabs, int variant)
    {
        // Children are made in this order so that the column is child 0 and the turned part is
        // child 1.
        GameObject root = Make(name, prefabs);
        GameObject column = Make(name + " column", root);
        // The trigger sits at x = -10, the same sideways offset as each body's GeneratePath box,
        // far outside the ring boxes at radius 3.
        Box(Make("GenerateBuild", column, -10, 10, -TowerRadius), 2, 2, "Untagged", true).gameObject.AddComponent<GenerateBuild>();
        GameObject turned = Make(name + " turn", root);
        GameObject tier = Make(name + " tier", turned);

        GameObject At(string thing, GameObject parent, float degrees, float height)
        {
            // Degrees become a point on the circle: 0 gives (0, h, -3) and 90 gives (3, h, 0).
            double a = degrees * Math.PI / 180;
            return Make(thing, parent, (float)(TowerRadius * Math.Sin(a)), height, (float)(-TowerRadius * Math.Cos(a)));
        }
        for (int r = 0; r < 5; r++)
        {
            // Rings stand at 8, 16, 24, 32 and 40.
            GameObject ring = Make("Ring" + (r + 1), tier, 0, 8 * (r + 1), 0);
            int gap = Gap(variant, r);
            // There are 12 slots, 30 degrees apart, and the gap slot is skipped, so each ring has
            // 11 solid boxes.
            for (int a = 0; a < 360; a += 30)
                if (a != gap) Box(At("RingBox", ring, a, 0), 1.2f, 1, "Ring", false);
            // The gap gets a trigger the same size as a ring box, tagged PlayerTrigger, instead of
            // a solid box.
            Box(At("Gap", ring, gap, 0), 1.2f, 1, "PlayerTrigger", true);
            Box(At("Orb", ring, gap, 1.5f), 1, 1, "Power", true);
            Box(At("Orb", ring, gap, 3), 1, 1, "Power", true);
        }
        GameObject hazards = Make("Hazards", tier);
        // The Spike stands at ring 2's gap angle, at 12 between the rings at 8 and 16; the
        // SideSpike stands at ring 0's gap angle, at 28.
        Box(At("Spike", hazards, Gap(variant, 2), 12), 1, 1, "Spike", false);
        Box(At("SideSpike", hazards, Gap(variant, 0), 28), 1, 1, "SideSpike", false);
        // At 42, just above the top ring, an 8 × 0.5 × 8 trigger centred on the axis reaches 4
        // each way, past the radius of 3.
        Box(Make("Destroy", tier, 0, 42, 0), 8, 0.5f, "Destroy", true);
        return root;
    }
}
