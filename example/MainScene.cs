// The game's scene, as Unity would load it from the scene file: every object, component and serialized field.
// Art and sounds are blank placeholders.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Build makes every object of the scene in one call. Program.Load hands it to Engine.LoadScene,
/// which holds back every Awake until Build returns. So each field set here is in place before any
/// script reads it, whatever the order of the lines.
/// </summary>
public static class MainScene
{
    /// <summary>
    /// Handed to SupplementAccess on GameMaster as its two directory names. PictureFolder has the
    /// same text as UserDataManager's itsFolderName below, which is written as a literal, so
    /// changing one leaves the other as it is.
    /// </summary>
    public const string FaceFolder = "Faces";
    public const string PictureFolder = "ChainShotEX";

    public static void Build()
    {
        Screen.SetResolution(1280, 720, false);

        // The MainCamera tag is what Camera.main looks for. Program reaches this camera through it
        // to turn field coordinates into mouse positions and to print the camera rect.
        var mainCamera = new GameObject("MainCamera") { tag = "MainCamera" };
        mainCamera.transform.position = new Vector3(0f, 1f, -10f);
        Camera camera = mainCamera.AddComponent<Camera>();
        // orthographicSize is half the visible height. With 6.5 around y = 1, the view shows y
        // from -5.5 to 7.5, which holds the field rows Program places at y = -4 to 7 and the
        // buttons at y = 4 to 7.
        camera.orthographicSize = 6.5f;
        mainCamera.AddComponent<ScreenManagerCamera>();

        var backCamera = new GameObject("BackCamera");
        backCamera.transform.position = new Vector3(0f, 1f, -10f);
        backCamera.AddComponent<Camera>().orthographicSize = 6.5f;
        // Set writes a field by name through reflection, private ones included and searching base
        // classes, and returns the component so calls chain. A name the class lacks throws
        // MissingFieldException while the scene is built.
        backCamera.AddComponent<ScreenManager>().Set("itsStandardSize", new Vector2Int(1280, 720));

        var cell = new GameObject("GameCell");
        cell.AddComponent<SpriteRenderer>();
        cell.AddComponent<GameCellMotor>();
        cell.AddComponent<GameCellController>();
        cell.AddComponent<BoxCollider2D>();
        cell.AddComponent<MouseClickReceiver>().Set("isEnterMessageEnable", true).Set("itsTargetType", 1);
        // Prefab takes the cell template out of the scene once its components are on it. It is
        // never woken, updated or listed by Program.Field, and only the copies Instantiate makes
        // from GameFieldManager's itsGameCell enter the scene.
        Engine.Prefab(cell);

        var master = new GameObject("GameMaster");
        master.transform.position = new Vector3(0f, 1.5f, 1f);
        SupplementAccess supplement = master.AddComponent<SupplementAccess>();
        supplement.itsDirectoryName1 = FaceFolder;
        supplement.itsDirectoryName2 = PictureFolder;
        supplement.itsPrefsKey = "UserPrefs_Supplement";
        CellSpriteProvider sprites = master.AddComponent<CellSpriteProvider>()
            .Set("itsBuiltinFaces", new[] { Blank("BuiltinFace", 1024, 1024) })
            .Set("itsAlternativeFace", Blank("AlternativeFace", 512, 512))
            .Set("itsSpritesF", new[] { BlankSprite("FieldF0"), BlankSprite("FieldF1"), BlankSprite("FieldF2"), BlankSprite("FieldF3") });
        GameMasterController controller = master.AddComponent<GameMasterController>();
        GameFieldManager field = master.AddComponent<GameFieldManager>()
            .Set("itsGameCell", cell)
            .Set("itsDeleteSndClip", Silent("DeleteSound")).Set("itsDeleteSndVolume1", 0.5f).Set("itsDeleteSndVolume2", 1f)
            .Set("itsTouchSndClip", Silent("TouchSound")).Set("itsTouchSndVolume1", 0.2f).Set("itsTouchSndVolume2", 0.6f)
            .Set("itsClearSndClip", Silent("ClearSound")).Set("itsClearSndVolume", 1f)
            .Set("itsDeadendSndClip", Silent("DeadendSound")).Set("itsDeadendSndVolume", 1f);
        master.AddComponent<GameClusterManager>();
        GameScoreManager score = master.AddComponent<GameScoreManager>();
        master.AddComponent<UserDataManager>().Set("itsFolderName", "ChainShotEX").Set("itsFileName", "UserData.dat");
        master.AddComponent<MouseClickDispatcher>().Set("itsCamera2D", new[] { camera }).Set("itsCamera3D", new Camera[0]);
        Texture2D[] cursors = { Blank("CursorArrow", 32, 32), Blank("CursorCell", 32, 32), Blank("CursorButton", 32, 32) };
        // The hotspots are listed in the same order as the textures. (16, 16) is the centre of the
        // 32×32 cell cursor, and (8, 0) lies on the top edge of the button cursor.
        master.AddComponent<MouseCursorManager>()
            .Set("itsCursorM", cursors).Set("itsCursorW", cursors)
            .Set("itsHotspot", new[] { new Vector2(0f, 0f), new Vector2(16f, 16f), new Vector2(8f, 0f) });
        master.AddComponent<AudioVolumeManager>().Set("itsPrefsKey", "UserPrefs_Volume").Set("itsDefaultPosition", 800);
        master.AddComponent<LogHandler>();
        master.AddComponent<SpriteRenderer>();
        master.AddComponent<AudioSource>();
        // FieldGuard's 20×12 box around (0, 1.5) spans x from -10 to 10 and y from -4.5 to 7.5.
        // This is exactly the outline of the 20 by 12 unit cells that Program.Field reads at x = c
        // - 9.5 and y = r - 4.
        GameObject guard = Child(master, "FieldGuard", 0f, 1.5f, -1f);
        guard.AddComponent<BoxCollider2D>().size = new Vector2(20f, 12f);
        Child(master, "CongratsDisplay", 0f, 1.5f, 0.5f).AddComponent<SpriteRenderer>();

        // The switches are collected in the order of buttons, so switches[0] to switches[3] below
        // are Quit, Restart, Setting and Help. Reordering the names changes which switch each
        // controller field gets.
        var switches = new List<UiButtonSwitcher>();
        string[] buttons = { "Quit", "Restart", "Setting", "Help" };
        for (int i = 0; i < buttons.Length; i++)
        {
            var button = new GameObject(buttons[i]);
            button.transform.position = new Vector3(10.5f, 7f - i, 0f);
            // Each click calls the controller method named after the button: GameQuit,
            // GameRestart, GameSetting or GameHelp. Program's ui command finds these buttons by
            // the same names.
            button.AddComponent<Button>().onClick.AddPersistentListener(controller, "Game" + buttons[i]);
            switches.Add(button.AddComponent<UiButtonSwitcher>().Set("itsOnCursor", 2).Set("itsOffCursor", 0));
            button.AddComponent<MouseClickReceiver>();
            button.AddComponent<BoxCollider2D>();
        }

        var message = new GameObject("Message");
        var panel = new GameObject("ScorePanel");
        score.Set("itsScorePanel", panel).Set("itsGameTypeText", Label(panel, "GameType")).Set("itsGameRemainText", Label(panel, "GameRemain"))
            .Set("itsGameScoreText", Label(panel, "GameScore")).Set("itsRecordRemainText", Label(panel, "RecordRemain"))
            .Set("itsRecordScoreText", Label(panel, "RecordScore"));

        var info = new GameObject("InfoDisplay");
        GameObject infoPanel = Child(info, "InfoPanel", 0f, 0f, 0f);
        // Face i and Count i share an index, so the two arrays GameInfoDisplay gets line up entry
        // by entry.
        var faces = new Image[5];
        var counts = new Text[5];
        for (int i = 0; i < 5; i++)
        {
            faces[i] = Child(infoPanel, "Face" + i, 0f, 0f, 0f).AddComponent<Image>();
            counts[i] = Label(infoPanel, "Count" + i);
        }
        GameInfoDisplay display = info.AddComponent<GameInfoDisplay>()
            .Set("itsGameField", field).Set("itsSpriteProvider", sprites).Set("itsFaceImage", faces).Set("itsFaceValue", counts);

        // The controller is wired last, once the display and switches exist. SettingPlane() and
        // HelpPlane() build prefabs that stay outside the scene, so only their Instantiate copies
        // ever wake.
        controller.Set("itsInfoDisplay", display).Set("itsMessageText", message.AddComponent<Text>())
            .Set("itsQuitButtonSwitch", switches[0]).Set("itsRestartButtonSwitch", switches[1])
            .Set("itsSettingButtonSwitch", switches[2]).Set("itsHelpButtonSwitch", switches[3])
            .Set("itsSettingPlane", SettingPlane()).Set("itsHelpPlane", HelpPlane());
    }

    static GameObject SettingPlane()
    {
        var plane = new GameObject("SettingPlane");
        ScreenSizeSelectorDd selector = plane.AddComponent<ScreenSizeSelectorDd>();
        GameObject windowSize = Child(plane, "WindowSize", 0f, 0f, 0f);
        Dropdown dropdown = windowSize.AddComponent<Dropdown>();
        // Five entries, index 0 to 4. Engine.Click picks an entry by index, so "ui WindowSize 1"
        // chooses 1600×900 once a copy of the plane is in the scene.
        dropdown.AddOptions(new List<string> { "1280×720", "1600×900", "1920×1080", "960×540", "フルスクリーン" });
        dropdown.onValueChanged.AddPersistentListener(selector, "ResizeWindow");
        windowSize.AddComponent<UiDropdownSwitcher>();
        Button fit = Child(plane, "FitWindow", 0f, 0f, 0f).AddComponent<Button>();
        fit.onClick.AddPersistentListener(selector, "FitWindow");
        Child(plane, "ResetWindow", 0f, 0f, 0f).AddComponent<Button>().onClick.AddPersistentListener(selector, "ResetWindow");
        selector.itsWindowSizeDropdown = dropdown;
        selector.itsFitWindowButton = fit;
        selector.isSelfAvail = true;
        // Prefab is called last because it removes only the children present at that moment. A
        // child added afterwards would stay in the scene on its own.
        Engine.Prefab(plane);
        return plane;
    }

    static GameObject HelpPlane()
    {
        var plane = new GameObject("HelpPlane");
        plane.AddComponent<Image>();
        plane.AddComponent<PlaneSpriteSetupImage>();
        for (int i = 0; i < 2; i++)
        {
            GameObject dummy = Child(plane, "DummyCellImage" + i, 0f, 0f, 0f);
            dummy.AddComponent<Image>();
            dummy.AddComponent<DummyCellImageSetup>().Set("itsIndex", i);
        }
        GameObject planeObject = Child(plane, "PlaneObject", 0f, 0f, 0f);
        planeObject.AddComponent<SpriteRenderer>().size = new Vector2(8f, 6f);
        planeObject.AddComponent<PlaneSpriteSetupObject>();
        GameObject dummyObject = Child(plane, "DummyCellObject", 0f, 0f, 0f);
        dummyObject.AddComponent<SpriteRenderer>().size = new Vector2(2f, 2f);
        dummyObject.AddComponent<DummyCellObjectSetup>().Set("itsIndex", 1);
        Engine.Prefab(plane);
        return plane;
    }

    static GameObject Child(GameObject parent, string name, float x, float y, float z)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.position = new Vector3(x, y, z);
        return child;
    }

    static Text Label(GameObject parent, string name) => Child(parent, name, 0f, 0f, 0f).AddComponent<Text>();

    static Texture2D Blank(string name, int width, int height) => new Texture2D(width, height, TextureFormat.ARGB32, false) { name = name };

    static Sprite BlankSprite(string name)
    {
        // A 32×32 texture at 32 pixels per unit gives a sprite one world unit square, pivoted at
        // its centre, which is the spacing of the field cells.
        Sprite sprite = Sprite.Create(Blank(name, 32, 32), new Rect(0f, 0f, 32f, 32f), new Vector2(0.5f, 0.5f), 32f, 0, SpriteMeshType.FullRect);
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// 22050 mono samples at 44100 Hz make half a second of a clip with no sound data.
    /// </summary>
    static AudioClip Silent(string name) => AudioClip.Create(name, 22050, 1, 44100, false);
}
