// The engine's part: the scenes the engine would load, built in code (each built inactive, wired, then activated).
using System;
using Skill.Ads;
using Skill.Framework;
using Skill.Framework.Managers;
using Skill.Framework.ModernUI;
using Skill.Framework.UI;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>Registers the scenes and the prefabs Resources serves.</summary>
    public static void Register()
    {
        // Builders are keyed by scene name. Program.Start loads "Splash", and the splash's
        // NextScene names "Game".
        Engine.Scenes["Splash"] = BuildSplash;
        Engine.Scenes["Game"] = BuildGame;
        Engine.Scenes["ExitScene"] = BuildExit;

        // Resources serves these prefabs by path, and BuildGame loads "HitParticle" and "LeadItem"
        // from here. Grounds and HitParticle are plain new objects. The marbles and LeadItem are
        // built inactive and go through Publish.
        RegisterMarble("Marble0");
        RegisterMarble("Marble1");
        Engine.Register("Grounds/Ground0", new GameObject("Ground0"));
        Engine.Register("Grounds/Ground1", new GameObject("Ground1"));
        Engine.Register("HitParticle", new GameObject("HitParticle"));

        // The leaderboard row gets three child labels and a background Image on the row itself,
        // all wired before Publish activates it.
        var row = Root("LeadItem");
        var item = row.AddComponent<LeadItem>();
        item.Degree = Label("Degree", row.transform);
        item.Name = Label("Name", row.transform);
        item.Score = Label("Score", row.transform);
        item.Background = row.AddComponent<Image>();
        Publish("LeadItem", row);
    }

    static void RegisterMarble(string name)
    {
        var marble = Root(name);
        marble.AddComponent<AudioSource>();
        // The AudioSource is added before Marble, so it is already there when Marble's Awake looks
        // it up. Awake runs only when the prefab is activated in Publish.
        marble.AddComponent<Marble>().HitSound = new AudioClip() { name = "Hit" };
        Publish("Marbles/" + name, marble);
    }

    /// <summary>Registers a prefab built inactive; it stays outside every scene.</summary>
    static void Publish(string path, GameObject prefab)
    {
        // The prefab is registered while still inactive and then activated.
        Engine.Register(path, prefab);
        prefab.SetActive(true);
    }

    static GameObject Make(string name, Transform parent)
    {
        var go = new GameObject(name);
        // Passing false to SetParent keeps the local transform, so a new child sits at its
        // parent's origin.
        go.transform.SetParent(parent, false);
        return go;
    }

    static T Add<T>(string name, Transform parent) where T : Component
    {
        return Make(name, parent).AddComponent<T>();
    }

    static Text Label(string name, Transform parent)
    {
        return Add<Text>(name, parent);
    }

    static GameObject Root(string name)
    {
        var root = new GameObject(name);
        // Unity does not call Awake on components under an inactive object, so builders wire
        // fields first and activate last. HelpPage.Awake uses Steps and MoveTutorial.Awake uses
        // Visual, so both must already be set.
        root.SetActive(false);
        return root;
    }

    static void BuildSplash()
    {
        var root = Root("Splash");
        Add<Localization>("Localization", root.transform);
        var splash = Add<LocalizedSplash>("Splash", root.transform);
        splash.Persian = new Texture2D(1024, 1024) { name = "SplashPersian" };
        splash.English = new Texture2D(1024, 1024) { name = "SplashEnglish" };
        // Images holds one default SplashImage entry. Display is an Image on the splash's own
        // object.
        splash.Images = new[] { new SplashScreen.SplashImage() };
        splash.Display = splash.gameObject.AddComponent<Image>();
        splash.NextScene = "Game";
        root.SetActive(true);
    }

    static void BuildGame()
    {
        var root = Root("Game").transform;
        var global = Make("Global", root);
        global.AddComponent<GlobalSettings>();
        global.AddComponent<Localization>();
        global.AddComponent<InputManager>();

        // The camera sits 10 units above the origin with an orthographic half-height of 9 world
        // units.
        var camera = Add<Camera>("Main Camera", root);
        camera.transform.position = new Vector3(0, 10, 0);
        camera.orthographicSize = 9;

        var items = Add<ItemDatabase>("Items", root);
        items.MarbleRoot = Make("Marbles", items.transform).transform;
        items.GroundRoot = Make("Grounds", items.transform).transform;
        // The arguments are id, price, undo, hint and score factors, score add, and the En flag.
        // Marble1 costs 500, halves the undo factor and scores 1.5 times. Ground1 costs 1000,
        // halves the hint factor, adds 20 to the score and has Adv cleared on the returned item.
        Item("Marble0", items.MarbleRoot, 0, 0, 1, 1, 1, 0, true);
        Item("Marble1", items.MarbleRoot, 1, 500, 0.5f, 1, 1.5f, 0, false);
        Item("Ground0", items.GroundRoot, 0, 0, 1, 1, 1, 0, true);
        Item("Ground1", items.GroundRoot, 1, 1000, 1, 0.5f, 1, 20, true).Adv = false;

        var board = Add<GameBoard>("Board", root);
        // The board's clips play through this AudioSource on the board's own object.
        board.gameObject.AddComponent<AudioSource>();
        board.FoulSound = new AudioClip() { name = "Foul" };
        board.FoulSound2 = new AudioClip() { name = "Foul2" };
        board.WinSound = new AudioClip() { name = "Win" };
        board.HitParticle = Resources.Load<GameObject>("HitParticle");
        // Adv is a Rotator turning about the y axis at speed 20.
        board.Adv = Add<Rotator>("AdvBoard", root).gameObject;
        board.Adv.GetComponent<Rotator>().EulerAngles = new Vector3(0, 1, 0);
        board.Adv.GetComponent<Rotator>().Speed = 20;

        var menu = Add<Menu>("Menu", root);
        var start = Add<MenuPage>("StartPage", menu.transform);
        Label("LevelText", start.transform).gameObject.AddComponent<LevelText>();
        Label("ScoreText", start.transform).gameObject.AddComponent<ScoreText>();
        // Show reads the hint button's fill image, HintFill, for its "hint:" line.
        var hint = Add<HintButton>("HintButton", start.transform);
        hint.Board = board;
        hint.Fill = Add<Image>("HintFill", hint.transform);
        Add<Button>("UndoButton", start.transform);
        menu.StartPage = start;

        var help = Add<HelpPage>("HelpPage", menu.transform);
        help.Steps = new[] { Label("Help1", help.transform).gameObject, Label("Help2", help.transform).gameObject };
        menu.HelpPage = help;
        menu.BuyPage = Add<MenuPage>("BuyPage", menu.transform);
        menu.CommentPage = Add<MenuPage>("CommentPage", menu.transform);
        Label("RateUs", menu.CommentPage.transform);

        var lead = Add<LeaderboardsPage>("LeaderboardPage", menu.transform);
        // The leaderboard URL comes from the SCOREBOARD_URL environment variable when it is set,
        // and otherwise falls back to a local address.
        lead.Url = Environment.GetEnvironmentVariable("SCOREBOARD_URL") ?? "http://localhost:5080/";
        lead.ItemPrefab = Resources.Load<GameObject>("LeadItem");
        lead.ItemList = Make("List", lead.transform).transform;
        // MyScore repeats the LeadItem prefab's layout, but with its own label names.
        lead.MyScore = Add<LeadItem>("MyScore", lead.transform);
        lead.MyScore.Degree = Label("MyDegree", lead.MyScore.transform);
        lead.MyScore.Name = Label("MyName", lead.MyScore.transform);
        lead.MyScore.Score = Label("MyLevel", lead.MyScore.transform);
        lead.MyScore.Background = lead.MyScore.gameObject.AddComponent<Image>();
        lead.Buttons = new[] { Add<Button>("RefreshButton", lead.transform) };
        menu.LeaderboardPage = lead;

        var complete = Add<LevelCompletePage>("LevelCompletePage", menu.transform);
        // References run both ways: these pages hold the board, and the board holds them.
        complete.Board = board;
        complete.LevelName = Label("LevelName", complete.transform);
        complete.LevelScore = Label("LevelScore", complete.transform);
        complete.RewardScore = Label("RewardScore", complete.transform);
        board.LevelComplete = complete;

        var challenge = Add<ChallengePage>("ChallengePage", menu.transform);
        challenge.Board = board;
        challenge.TimeText = Label("ChallengeTime", challenge.transform);
        challenge.RewardText = Label("ChallengeReward", challenge.transform);
        challenge.CostText = Label("ChallengeCost", challenge.transform);
        board.Challenge = challenge;

        menu.Fading = Add<Fading>("Fading", menu.transform);
        menu.Fading.Image = menu.Fading.gameObject.AddComponent<Image>();
        // Dialog builds each one inactive, with a Text on its own object. NewBall, Info and AdInfo
        // share the InfoDialog type.
        menu.Info = Dialog<InfoDialog>("Info", menu.transform);
        menu.Foul = Dialog<FoulDialog>("Foul", menu.transform);
        menu.NewBall = Dialog<InfoDialog>("NewBall", menu.transform);
        menu.AdInfo = Dialog<InfoDialog>("AdInfo", menu.transform);

        board.Timer = Add<TimerHud>("Timer", root);
        board.Timer.Board = board;
        board.Timer.Text = Label("TimerText", board.Timer.transform);
        board.SelectedIndicator = Add<SelectedIndicator>("SelectedIndicator", root);
        board.SelectedIndicator.Visual = Make("Mark", board.SelectedIndicator.transform);
        var move = Add<MoveTutorial>("MoveTutorial", root);
        move.Visual = Make("Hand", move.transform);
        var rotation = Add<RotationTutorial>("RotationTutorial", root);
        rotation.Visual = Label("RotateHint", rotation.transform).gameObject;
        board.CommentChecker = Add<CommentChecker>("CommentChecker", root);

        // Texts are localized after activation, once the scene's components have woken, including
        // the Localization under Global.
        root.gameObject.SetActive(true);
        Localize(help.Steps[0], "Help1");
        Localize(help.Steps[1], "Help2");
        // Child 0 is the RateUs label, the only child added to CommentPage.
        Localize(menu.CommentPage.transform.GetChild(0).gameObject, "RateUs");
        // The NewBall dialog is still inactive, but GetComponent finds the Text that Dialog added
        // to it.
        Localize(menu.NewBall.gameObject, "NewBall");
        Localize(rotation.Visual, "RotateHint");
    }

    static ItemData Item(string name, Transform parent, int id, int price, float undo, float hint, float score, int scoreAdd, bool persianAndEnglish)
    {
        var item = Add<ItemData>(name, parent);
        item.Id = id;
        item.Price = price;
        item.UndoFactor = undo;
        item.HintFactor = hint;
        item.ScoreFactor = score;
        item.ScoreAdd = scoreAdd;
        // The last parameter is stored in the En field.
        item.En = persianAndEnglish;
        return item;
    }

    static T Dialog<T>(string name, Transform parent) where T : InfoDialog
    {
        var dialog = Add<T>(name, parent);
        dialog.Text = dialog.gameObject.AddComponent<Text>();
        // The dialog stays hidden until one of its Show methods is called.
        dialog.gameObject.SetActive(false);
        return dialog;
    }

    static void Localize(GameObject go, string key)
    {
        // GetComponent returns null on an object without a Text, so every caller passes an object
        // built with one.
        go.GetComponent<Text>().text = Localization.Instance.GetText(key);
    }

    static void BuildExit()
    {
        var root = Root("ExitScene").transform;
        // The exit scene carries an advertisement manager, filled with a title, description, image
        // and package, next to the exit menu.
        var ad = Add<AdvertisementManager>("AdvertisementManager", root);
        ad.Title = "Stack Tower";
        ad.Description = "Stack the blocks as high as you can.";
        ad.Image = new Texture2D(512, 512) { name = "StackTower" };
        ad.Package = "com.example.stacktower";
        var exit = Add<ExitMenu>("ExitMenu", root);
        exit.Image = exit.gameObject.AddComponent<Image>();
        exit.GameTitle = Label("GameTitle", exit.transform);
        exit.GameDescription = Label("GameDescription", exit.transform);
        // ExitFill is a separate child Image, kept apart from the menu's own background Image.
        exit.ExitFill = Add<Image>("ExitFill", exit.transform);
        root.gameObject.SetActive(true);
    }
}
