// The start: does the engine's part for the game's scripts. It builds the scene that they look up
// (art is a blank placeholder), then reads one command a line, runs it and prints what a player
// would see. At the end of its input it saves PlayerPrefs, as the engine does when a game quits.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Scene {

    private static readonly float[] lanes = { 47.9f, 50, 52.1f };
    private static readonly List<GameObject> objects = new List<GameObject>();

    public static void Main()
    {
        Build();
        EngineHost.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Run(line);
        }
        PlayerPrefs.Save();
    }

    /// <summary>Any object of the scene by name, shown or hidden.</summary>
    public static GameObject Find(string name)
    {
        return objects.First(o => o.name == name);
    }

    private static GameObject Make(string name, GameObject parent = null, bool active = true, string tag = "Untagged")
    {
        var o = new GameObject(name) { tag = tag };
        o.transform.parent = parent == null ? null : parent.transform;
        o.SetActive(active);
        objects.Add(o);
        return o;
    }

    private static void Box(GameObject o, Vector3 center, Vector3 size, bool isTrigger = false)
    {
        var box = o.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = isTrigger;
    }

    private static T[] Children<T>(GameObject parent, string name, int count) where T : Component, new()
    {
        return Enumerable.Range(0, count).Select(i => Make(name + i, parent).AddComponent<T>()).ToArray();
    }

    public static void Build()
    {
        objects.Clear();
        var main = Make("MainScreen");
        var sound = main.AddComponent<SoundController>();
        sound.audioSource = main.AddComponent<AudioSource>();
        foreach (var field in typeof(SoundController).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
        {
            field.SetValue(sound, new AudioClip { name = field.Name });
        }
        main.AddComponent<UnityAdsController>();
        var mainScreen = main.AddComponent<MainScreen>();
        var game = Make("GameController", null, true, "GameController");
        game.AddComponent<AnimationHash>();
        var gameController = game.AddComponent<GameController>();
        Make("SlidePanel").AddComponent<SlidePanel>();
        Make("Main Camera", null, true, "MainCamera").AddComponent<Camera>();
        Box(Make("Ground"), new Vector3(50, -0.5f, 1000), new Vector3(12, 1, 2000));

        // The player wakes once all its parts are there.
        var playerObject = Make("Player", null, false);
        playerObject.AddComponent<Rigidbody>();
        var body = Make("Body", playerObject);
        var rotation = body.AddComponent<TweenRotation>();
        rotation.enabled = false;
        rotation.duration = 0.3f;
        var models = Children<Animator>(body, "Model", 2).Select(a => a.gameObject).ToArray();
        foreach (var name in new[] { "Halo", "CoinsMagnet", "Rocket" })
        {
            Make(name, playerObject, false);
        }
        var coinsTrigger = Make("CoinsTrigger", playerObject, true, "CoinsTrigger");
        coinsTrigger.transform.localPosition = new Vector3(0, 1, 0);
        Box(coinsTrigger, new Vector3(0, -0.5f, -0.3f), new Vector3(0.5f, 1, 1.5f), true);
        coinsTrigger.AddComponent<CoinsTrigger>();
        var player = playerObject.AddComponent<PlayerController>();
        player.models = models;
        player.turnCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        player.deathCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        playerObject.transform.position = new Vector3(50, 0, 15);
        playerObject.SetActive(true);

        // The screens start hidden.
        var daily = Make("DailyRewardWindow", null, false);
        daily.AddComponent<DailyRewardScreen>().highlights = Children<UITexture>(daily, "Day", 4).Select(t => t.gameObject).ToArray();

        var diceScreenObject = Make("DiceScreen", null, false);
        diceScreenObject.transform.position = new Vector3(1000, 0, 0);
        var dice = Make("Dice", diceScreenObject);
        dice.AddComponent<Rigidbody>();
        dice.AddComponent<BoxCollider>();
        var anchor = Make("DiceAnchor", diceScreenObject);
        anchor.transform.localPosition = new Vector3(0, 1, 0);
        Box(Make("DiceFloor", diceScreenObject), new Vector3(0, -0.5f, 0), new Vector3(20, 1, 20));
        var panel = Make("DicePanel", diceScreenObject);
        var scale = panel.AddComponent<TweenScale>();
        scale.enabled = false;
        scale.from = Vector3.zero;
        scale.duration = 0.3f;
        var diceScreen = diceScreenObject.AddComponent<DiceScreen>();
        diceScreen.scaleOnEnable = panel.AddComponent<ScaleOnEnable>();
        diceScreen.dice = dice;
        diceScreen.diceAnchor = anchor;
        diceScreen.rewardBgTextures = Children<UITexture>(diceScreenObject, "Reward", 6);
        diceScreen.highlighted = new Texture { name = "highlighted" };
        diceScreen.usual = new Texture { name = "usual" };

        var continueScreen = Make("ContinueScreen", null, false);
        gameController.continueScreen = continueScreen.AddComponent<ContinueScreen>();
        // A private inspector field, set as the engine's serializer does.
        typeof(ContinueScreen).GetField("priceLabel", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(gameController.continueScreen, Make("PriceLabel", continueScreen).AddComponent<UILabel>());
        var dialog = Make("DialogScreen", null, false);
        mainScreen.dialogScreen = dialog.AddComponent<DialogScreen>();
        mainScreen.dialogScreen.label = Make("DialogText", dialog).AddComponent<UILabel>();
        mainScreen.dailyRewardWindow = daily;
        mainScreen.shopPremiumTab = Make("ShopPremiumTab", null, false);
        mainScreen.transitionScreen = Make("TransitionScreen", null, false);
        gameController.player = player;
    }

    public static void Run(string line)
    {
        var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        switch (words.Length == 0 ? "" : words[0])
        {
            case "frames":
                Frames(int.Parse(words[1]));
                break;
            case "swipe":
                Swipe(words[1]);
                break;
            case "back":
                Input.SetKeyDown(KeyCode.Escape);
                EngineHost.Frame();
                break;
            case "click":
                Click(words[1], words[2]);
                break;
            case "open":
                MainScreen.Instance().SetActiveScreen(Find(words[1]), false);
                break;
            case "place":
                Place(words[1], Array.IndexOf(new[] { "left", "middle", "right" }, words[2]), float.Parse(words[3], CultureInfo.InvariantCulture));
                break;
            case "orientation":
                Screen.orientation = words[1] == "portrait" ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft;
                break;
            case "look":
                Look();
                break;
            default:
                Console.WriteLine("unknown command; the README lists them");
                break;
        }
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineHost.Frame();
        }
    }

    /// <summary>A touch pressed in one frame and released 200 pixels away in the next.</summary>
    public static void Swipe(string direction)
    {
        var start = new Vector3(400, 400, 0);
        var moves = new Dictionary<string, Vector3> { { "left", -Vector3.right }, { "right", Vector3.right }, { "up", Vector3.up }, { "down", -Vector3.up } };
        Input.SetMouseButton(0, true, start);
        EngineHost.Frame();
        Input.SetMouseButton(0, false, start + moves[direction] * 200);
        EngineHost.Frame();
    }

    /// <summary>A button on a shown object, calling the method by name as a button does.</summary>
    public static void Click(string name, string method)
    {
        var o = Find(name);
        var target = o.GetComponents<MonoBehaviour>().FirstOrDefault(b => b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null);
        if (!o.activeInHierarchy || target == null)
        {
            Console.WriteLine("no button " + method + " is shown on " + name);
            return;
        }
        new EventDelegate(target, method).Execute();
    }

    /// <summary>A box tagged tag in a lane, z ahead of the player; a coin stands in a coin row.</summary>
    public static GameObject Place(string tag, int lane, float z)
    {
        var position = new Vector3(lanes[lane], 0, Find("Player").transform.position.z + z);
        var box = Make(tag, null, true, tag);
        if (tag == "Coin")
        {
            var row = Make("CoinRow");
            row.AddComponent<CoinRotate>().canSoundPitch = true;
            row.transform.position = position;
            box.transform.parent = row.transform;
        }
        box.transform.position = position;
        var solid = tag == "ObstacleCollider";
        Box(box, new Vector3(0, solid ? 1 : 0.5f, 0), solid ? new Vector3(1.5f, 2, 1.2f) : new Vector3(0.5f, 0.5f, 0.5f), !solid);
        return box;
    }

    public static void Look()
    {
        foreach (var o in objects.Where(o => o.activeInHierarchy))
        {
            var label = o.GetComponent<UILabel>();
            var texture = o.GetComponent<UITexture>();
            Console.WriteLine("  " + o.name + (label == null ? "" : " \"" + label.text + "\"")
                + (texture == null ? "" : " texture " + (texture.mainTexture == null ? "none" : texture.mainTexture.name) + " alpha " + texture.alpha));
        }
        var player = Find("Player").GetComponent<PlayerController>();
        var game = Find("GameController");
        Console.WriteLine("player: lane {0}, position {1}, dead {2}, run on {3}; protection {4}, magnet {5}, high jump {6}, rocket {7}",
            player.playerPosition, player.transform.position, player.GetComponentInChildren<Animator>().GetBool(game.GetComponent<AnimationHash>().Dead),
            game.GetComponent<GameController>().IsGameStarted, player.IsInvulnerable, player.IsMagnetEnabled(), player.IsHighJumpEnabled(), player.IsRocketEnabled());
        Console.WriteLine("camera size {0}; coins {1}, hearts {2}, head starts {3}, login days in a row {4}, last login {5:yyyy-MM-dd}",
            Camera.main.orthographicSize, Account.Coins, Account.Hearts, Account.Headstarts, Account.LoginDaysRow, Account.LastLoginDate);
    }
}
