// The host's part: builds the launch and the game scene in code, with what the scripts look up,
// check for or set; art and sounds are blank placeholders.
using System;
using System.IO;
using UnityEngine;

public static class Scenes {
    /// <summary>
    /// GameController.launchSceneName defaults to the same "scene_Launch" string, so quitting a
    /// game loads the scene built by BuildLaunch.
    /// </summary>
    public const string Launch = "scene_Launch", Game = "scene_Game";
    /// <summary>
    /// The same value goes into gameCtrl.beachLayer and onto the Beach object's layer; both must
    /// change together.
    /// </summary>
    public const int BeachLayer = 8;
    /// <summary>
    /// The order must match GameController.levelNames and the tab methods in ScorePanel, because
    /// the same index i selects from each.
    /// </summary>
    static readonly string[] levelNames = { "CLASSIC", "EXTENDED", "BONUS 1", "BONUS 2" };

    public static void Register() {
        Host.Register(Launch, BuildLaunch);
        Host.Register(Game, BuildGame);
    }

    //---------------------------------------------------------------

    static void BuildLaunch() {
        // The message panel prefab is built first so that the main menu handler and the score
        // panel handler share one prefab.
        GameObject messagePrefab = MessagePanel();
        Camera uiCam;
        Transform ui = UI(out uiCam);
        var launchCtrl = Obj("LaunchController", null).AddComponent<LaunchController>();
        // All menu panels hang under this manager, which sits under the UIManager root, so
        // Program.ShowUI reaches them through the UI transform.
        var panels = Add<UIPanelManager>("Panels", ui);
        launchCtrl.panelManager = panels;

        UIPanel main = Add<UIPanel>("MainMenuPanel", panels.transform);
        launchCtrl.mainMenuPanel = main;
        var mainHandler = main.gameObject.AddComponent<MainScreenPanelHandler>();
        mainHandler.masterCtrl = launchCtrl;
        mainHandler.messagePanelPrefab = messagePrefab;
        // The exit button is stored on the handler, but its press carries only the method name
        // OnQuitPressed, with no target script set; the same goes for every control given a null
        // target below.
        mainHandler.exitButton = Control<UIButton>("ExitButton", main.transform, null, "OnQuitPressed");
        launchCtrl.playerTextField = Control<UITextField>("PlayerNameField", main.transform, launchCtrl, "OnPlayerNameCommit");
        Control<UIButton>("EditNameButton", main.transform, launchCtrl, "OnPlayerEditPressed");
        launchCtrl.musicOnOffButton = Control<UIStateToggleBtn>("MusicButton", main.transform, launchCtrl, "OnMusicOnOffButtonPressed");
        Control<UIButton>("PlayButton", main.transform, launchCtrl, "OnLevelSelectPressed");
        Control<UIButton>("HighScoresButton", main.transform, launchCtrl, "OnHighScoresPressed");
        Control<UIButton>("HelpButton", main.transform, launchCtrl, "OnHelpPressed");
        Control<UIButton>("AboutButton", main.transform, launchCtrl, "OnAboutPressed");
        Control<UIButton>("WebsiteButton", main.transform, launchCtrl, "OnOpenGameWebsitePressed");

        UIPanel levelSelect = Add<UIPanel>("guiLevelSelectPanel", panels.transform);
        var levelHandler = levelSelect.gameObject.AddComponent<LevelSelectPanelHandler>();
        levelHandler.masterCtrl = launchCtrl;
        // Each level description is read from disk while the scene is built, so a missing level
        // file stops BuildLaunch with an exception.
        levelHandler.Level001 = Level("Level001");
        levelHandler.Level002 = Level("Level002");
        levelHandler.Level003 = Level("Level003");
        Control<UIButton>("ClassicButton", levelSelect.transform, null, "OnStartClassicPressed");
        Control<UIButton>("ExtendedButton", levelSelect.transform, null, "OnStartExtendedPressed");
        Control<UIButton>("Bonus1Button", levelSelect.transform, null, "OnStartBonus01Pressed");
        Control<UIButton>("Bonus2Button", levelSelect.transform, null, "OnStartBonus02Pressed");
        Control<UIButton>("LevelSelectBackButton", levelSelect.transform, null, "OnQuitPressed");

        // The returned handler is not needed in this scene, since the panel is already parented
        // under the panel manager with launchCtrl as its master.
        ScorePanel(panels.transform, launchCtrl, messagePrefab);

        UIPanel about = Add<UIPanel>("AboutPanel", panels.transform);
        about.gameObject.AddComponent<AboutPanelHandler>().masterCtrl = launchCtrl;
        Text("AboutText", about.transform, "ABOUT\nA penguin flight game.\nMusic, art and code by the studio.");
        Control<UIButton>("AboutQuitButton", about.transform, null, "OnQuitPressed");

        UIPanel help = Add<UIPanel>("HelpPanel", panels.transform);
        var helpHandler = help.gameObject.AddComponent<HelpPanelHandler>();
        helpHandler.masterCtrl = launchCtrl;
        // The help text sits in a nested panel manager with two pages. Each page has a header and
        // a body that start empty and are handed to helpHandler.
        var pages = Add<UIPanelManager>("HelpPages", help.transform);
        Transform page1 = Add<UIPanel>("HelpPage1", pages.transform).transform;
        helpHandler.headerText = Text("HelpHeader", page1, "");
        helpHandler.bodyText = Text("HelpBody", page1, "");
        Transform page2 = Add<UIPanel>("HelpPage2", pages.transform).transform;
        helpHandler.headerTextExtended = Text("HelpHeaderExtended", page2, "");
        helpHandler.bodyTextExtended = Text("HelpBodyExtended", page2, "");
        Control<UIButton>("HelpForwardButton", help.transform, null, "OnForwardPressed");
        Control<UIButton>("HelpBackButton", help.transform, null, "OnBackwardPressed");
        Control<UIButton>("HelpQuitButton", help.transform, null, "OnQuitPressed");

        Text("LoadingText", Add<UIPanel>("guiLoadingScreenPanel", panels.transform).transform, "LOADING...");

        // The persistent object is first built in the scene with its audio source, music clips and
        // ads handler. It then goes through Host.Prefab, and the result is kept as
        // launchCtrl.eternalFlamePrefab.
        GameObject flame = Obj("PersistentObject", null);
        var eternalFlame = flame.AddComponent<PersistenceHandler>();
        flame.AddComponent<UIInteractivePanel>();
        flame.AddComponent<AudioSource>();
        eternalFlame.musicInMenuTrackToPlay = new AudioClip("MenuMusic", 60);
        eternalFlame.musicInGameTrackToPlay = new AudioClip("GameMusic", 90);
        var ads = flame.AddComponent<MobileAdsHandler>();
        // Both the banner and the interstitial are switched on through a chained assignment.
        ads.enableBanner = ads.enableInterstitial = true;
        launchCtrl.eternalFlamePrefab = Host.Prefab(flame);

        Obj("LiteVersion", null).AddComponent<LiteVersionHandler>();
    }

    //---------------------------------------------------------------

    static void BuildGame() {
        var gameCtrl = Obj("GameController", null).AddComponent<GameController>();
        gameCtrl.beachLayer = BeachLayer;
        // The camera starts at (0, 40, -100). GameController.Update only ever changes its x, so
        // its height and distance stay fixed during a round.
        GameObject camera = Obj("GameCamera", null, 0, 40, -100);
        gameCtrl.gameCam = camera.AddComponent<Camera>();
        camera.AddComponent<ScreenAspectHandler>();

        Camera uiCam;
        Transform ui = UI(out uiCam);
        // The game GUI and the HUD both hang under the UI root, next to the UI camera that UI
        // created.
        var gui = Add<GameGUIHandler>("GameGUI", ui);
        gameCtrl.guiCtrl = gui;
        Transform hud = Obj("HUD", ui).transform;
        gui.guiEnergyBar = Add<UIProgressBar>("EnergyBar", hud);
        gui.guiHUDBackground = Add<SimpleSprite>("HUDBackground", hud);
        gui.guiPlayerNameDisplay = Text("PlayerNameDisplay", hud, "");
        gui.guiLevelNameDisplay = Text("LevelNameDisplay", hud, "");
        gui.guiDistanceText = Text("DistanceText", hud, "");
        gui.guiScoreText = Text("TotalText", hud, "");
        gui.guiLifeCount = Text("LifeCount", hud, "");
        gui.guiPauseButton = Control<UIStateToggleBtn>("PauseButton", hud, gui, "OnPausePressed");
        // The pause toggle is pinned to the top-right of the UI camera's view, with an offset of
        // (20, 20).
        var snap = gui.guiPauseButton.gameObject.AddComponent<SnapToScreenEdge>();
        snap.snapHorizontal = SnapToScreenEdge.snapHTag.Right;
        snap.snapVertical = SnapToScreenEdge.snapVTag.Top;
        snap.relativeOffset = new Vector2(20, 20);
        snap.cameraToUse = uiCam;

        // The pause and results panels are direct children of the UI root, not of the HUD, so they
        // are shown and hidden apart from it.
        gui.guiPausePanel = Add<UIPanel>("PausePanel", ui);
        Control<UIButton>("ResumeButton", gui.guiPausePanel.transform, gui, "OnResumePressed");
        Control<UIButton>("RestartButton", gui.guiPausePanel.transform, gui, "OnRestartPressed");
        Control<UIButton>("PauseQuitButton", gui.guiPausePanel.transform, gui, "OnQuitPressed");
        gui.guiResultsPanel = Add<UIPanel>("ResultsPanel", ui);
        Transform results = gui.guiResultsPanel.transform;
        gui.guiResultsScoreText = Text("ResultsScore", results, "");
        gui.guiResultsBestScoreText = Text("ResultsBest", results, "");
        // The results name field gets no method to call, only the GUI as its target;
        // GameGUIHandler keeps the field to read it.
        gui.guiPlayerNameInput = Control<UITextField>("ResultsNameField", results, gui, null);
        Control<UIButton>("GoButton", results, gui, "OnResultsGoPressed");
        Control<UIButton>("ResultsHighScoresButton", results, gui, "OnHighScoresPressed");
        Control<UIButton>("ResultsQuitButton", results, gui, "OnQuitPressed");
        // A second score panel is built with no parent and no master, and with its own message
        // panel prefab. It becomes a prefab for the GUI rather than a live panel.
        gui.scorePanelPrefab = Host.Prefab(ScorePanel(null, null, MessagePanel()).gameObject);

        GameObject pinguObject = Obj("Pingu", null, 0, 10);
        // Pingu starts at (0, 10), turned 70 degrees about z.
        pinguObject.transform.localRotation = Quaternion.Euler(0, 0, 70);
        gameCtrl.pingu = pinguObject.AddComponent<PinguHandler>();
        // The clips are stored in this order: Ready, Launch, Land, Crash.
        gameCtrl.pingu.sounds = new[] { new AudioClip("Ready", 1), new AudioClip("Launch", 1), new AudioClip("Land", 1), new AudioClip("Crash", 1) };
        var body = pinguObject.AddComponent<Rigidbody>();
        // Gravity starts off and GameController.OnCatapultLaunched turns it on, so Pingu hangs
        // still until the tap.
        body.useGravity = false;
        body.drag = 0.05f;
        pinguObject.AddComponent<Collider>().size = new Vector3(4, 4, 4);
        pinguObject.AddComponent<AudioSource>();
        // The three animations are named Fly, Land and Crash.
        pinguObject.AddComponent<exSpriteAnimation>().animations = new[] {
            new exSpriteAnimClip { name = "Fly" }, new exSpriteAnimClip { name = "Land" }, new exSpriteAnimClip { name = "Crash" } };

        // The beach is a 200-unit-wide collider centred at x = 400, on BeachLayer.
        GameObject beach = Obj("Beach", null, 400, 0);
        beach.layer = BeachLayer;
        beach.AddComponent<Collider>().size = new Vector3(200, 10, 10);

        // The tiles sit side by side behind the action: i = 0 at (0, 40, 50) and i = 1 at (100,
        // 40, 50). Each mesh is 100 wide, matching that spacing.
        for(int i = 0; i < 2; i++) {
            var tile = Add<TileHandler>("BackgroundTile" + (i + 1), null);
            tile.transform.localPosition = new Vector3(i * 100, 40, 50);
            tile.tileMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(100, 80, 0)) };
        }

        var items = Add<ItemArrayHandler>("Items", null);
        items.maxHeightRange = 15;
        // There is one prefab per item type, named from itemTags at the same index. GameController
        // instantiates itemPrefabs[(int) item.type] and skips any type at or past the array's
        // length, so sizing it to TYPECOUNT lets every type appear.
        items.itemPrefabs = new GameObject[ItemArrayHandler.TYPECOUNT];
        for(int i = 0; i < items.itemPrefabs.Length; i++) {
            items.itemPrefabs[i] = Obj(ItemArrayHandler.itemTags[i], null);
            items.itemPrefabs[i].AddComponent<ItemHandler>();
            Host.Prefab(items.itemPrefabs[i]);
        }
        gameCtrl.itemArray = items;

        // The bird is a 20 by 40 collider at (40, 30). BirdCatchedHandler starts this bird's turbo
        // the first time Pingu enters it.
        GameObject bird = Obj("RocketBird", null, 40, 30);
        bird.AddComponent<Collider>().size = new Vector3(20, 40, 10);
        var turbo = bird.AddComponent<TurboHandler>();
        bird.AddComponent<BirdCatchedHandler>().turbo = turbo;
        turbo.engineAudio = bird.AddComponent<AudioSource>();
        turbo.engineAudio.clip = new AudioClip("Engine", 2);
        GameObject engine = Obj("Engine", bird.transform);
        turbo.engineSmoke = engine.AddComponent<ParticleEmitter>();
        turbo.engineAnimation = engine.AddComponent<Animation>();
        // The engine's smoke, animation and audio hang on the bird and its Engine child; the
        // drop-off clip lasts half a second.
        turbo.engineDropOff = new AnimationClip { name = "DropOff", length = 0.5f };
        // turboSpeedPush is the force BirdCatchedHandler applies along +x on every Update while it
        // is pushing Pingu.
        turbo.turboSpeedPush = 10;
        turbo.activeDuration = 2;

        Obj("LevelEdit", null).AddComponent<LevelEditHandler>();
    }

    //---------------------------------------------------------------

    static Transform UI(out Camera uiCam) {
        var manager = Obj("UIManager", null).AddComponent<UIManager>();
        uiCam = Add<Camera>("UICamera", manager.transform);
        uiCam.orthographic = true;
        // Screen.height / 2 is integer division, so 768 gives 384 and 1025 gives 512. With half
        // the height as orthographicSize, one world unit covers about one pixel.
        uiCam.orthographicSize = Screen.height / 2;
        uiCam.gameObject.AddComponent<AudioSource>().clip = new AudioClip("Click", 0.1f);
        // The camera gets an AudioSource with a short click clip and is the only entry in the
        // manager's camera list.
        manager.uiCameras = new[] { uiCam };
        return manager.transform;
    }

    static GameObject MessagePanel() {
        GameObject panel = Obj("MessagePanel", null);
        panel.AddComponent<UIPanel>();
        var handler = panel.AddComponent<MessagePanelHandler>();
        handler.headerText = Text("MessageHeader", panel.transform, "");
        handler.bodyText = Text("MessageBody", panel.transform, "");
        handler.okButton = Control<UIButton>("MessageOkButton", panel.transform, null, "OnOkPressed");
        handler.cancelButton = Control<UIButton>("MessageCancelButton", panel.transform, null, "OnCancelPressed");
        // Each call builds a new panel and its own prefab, so the two scenes do not share one.
        return Host.Prefab(panel);
    }

    static ScorePanelHandler ScorePanel(Transform parent, MonoBehaviour master, GameObject messagePrefab) {
        UIPanel panel = Add<UIPanel>("HighScorePanel", parent);
        var handler = panel.gameObject.AddComponent<ScorePanelHandler>();
        handler.masterCtrl = master;
        handler.messagePanelPrefab = messagePrefab;
        handler.connectingIconPrefab = Host.Prefab(Obj("ConnectingIcon", null));
        handler.headerText = Text("ScoreHeader", panel.transform, "");
        // The tabs are grouped under LevelButtons. With spaces removed from the level names, they
        // are named CLASSICTab, EXTENDEDTab, BONUS1Tab and BONUS2Tab, and each has a child Label
        // holding the level name.
        Transform group = Obj("LevelButtons", panel.transform).transform;
        string[] methods = { "OnClassicButtonPressed", "OnExtendedButtonPressed", "OnBonus1ButtonPressed", "OnBonus2ButtonPressed" };
        // The array takes its length from methods, while the loop also indexes levelNames; both
        // hold four entries and must stay the same length.
        handler.gameLevelButtons = new UIRadioBtn[methods.Length];
        for(int i = 0; i < methods.Length; i++) {
            handler.gameLevelButtons[i] = Control<UIRadioBtn>(levelNames[i].Replace(" ", "") + "Tab", group, null, methods[i]);
            Text("Label", handler.gameLevelButtons[i].transform, levelNames[i]);
        }
        Add<UIScrollList>("ScoreList", panel.transform);
        // The row prefab is built at the root. Its rank, name, score and background parts are the
        // ones Program.ShowUI reads from each list row.
        GameObject row = Obj("ScoreRow", null);
        handler.scrollListItemPrefab = row.AddComponent<UIListItemContainer>();
        var entry = row.AddComponent<ScoreListEntryHandler>();
        entry.rankSpriteText = Text("Rank", row.transform, "");
        entry.nameSpriteText = Text("Name", row.transform, "");
        entry.scoreSpriteText = Text("Score", row.transform, "");
        // The background is added as a plain UIButton through Add rather than Control, so it has
        // no target and no method.
        entry.backgroundDummy = Add<UIButton>("Background", row.transform);
        Host.Prefab(row);
        Control<UIButton>("ScoreForwardButton", panel.transform, null, "OnForwardPressed");
        Control<UIButton>("ScoreBackButton", panel.transform, null, "OnBackwardPressed");
        Control<UIButton>("ScoreQuitButton", panel.transform, null, "OnQuitPressed");
        return handler;
    }

    static TextAsset Level(string name) {
        // The file is looked up beside the program, for example "Level001" gives
        // BaseDirectory/Resources/Level001.txt; File.ReadAllText throws if that file is missing.
        return new TextAsset(name, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", name + ".txt")));
    }

    //---------------------------------------------------------------

    static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, float z = 0) {
        var g = new GameObject(name);
        // The parent is set before the position, so x, y and z are relative to the parent; a null
        // parent leaves them in world space.
        g.transform.parent = parent;
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    static T Add<T>(string name, Transform parent) where T : Component, new() {
        return Obj(name, parent).AddComponent<T>();
    }

    static SpriteText Text(string name, Transform parent, string text) {
        var t = Add<SpriteText>(name, parent);
        t.Text = text;
        return t;
    }

    static T Control<T>(string name, Transform parent, MonoBehaviour target, string method) where T : ControlBase, new() {
        var c = Add<T>(name, parent);
        // A null method, as on ResultsNameField, leaves the control with nothing to invoke.
        c.scriptWithMethodToInvoke = target;
        c.methodToInvoke = method;
        return c;
    }
}
