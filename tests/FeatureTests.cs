using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Faces, supplement folders, window, volume, loop audio, sprite helpers and the log.
public class FeatureTests : Play
{
    /// <summary>
    /// Red carries the block's column and green its row, 16 apart, so every block of a grid up to
    /// 16 by 16 gets its own colour; Block(5, 7) is (80, 112, 77, 255), and the largest, Block(15,
    /// 15), still fits a byte at 240.
    /// </summary>
    static Color32 Block(int column, int row) => new Color32((byte)(column * 16), (byte)(row * 16), 77, 255);

    /// <summary>
    /// Looked up on each use, so it finds the GameMaster of whichever scene was loaded last.
    /// </summary>
    static GameObject Master => GameObject.Find("GameMaster");

    [Fact]
    public void OwnFaceIsTakenBySizeElseAlternative()
    {
        UseOwnFace();
        Program.Load();
        var faces = Master.GetComponent<CellSpriteProvider>();
        string file = Path.Combine(FaceFolder, "face.png");
        // Writes the face sheet with 64-pixel blocks at width 1024 and 32-pixel blocks otherwise,
        // so the expected colour depends only on the block grid, then reports whether the provider
        // accepted the sheet.
        bool Take(int width, int height)
        {
            int size = width == 1024 ? 64 : 32;
            WriteImage(file, width, height, (x, y) => Block(x / size, y / size));
            return faces.SetTexture();
        }

        // A 1024 by 1024 sheet is 16 by 16 blocks of 64; cell (2, 5, 1) is expected from block (5,
        // 7), the field sprites from row 15, columns 1 and 0, congrats from column 4 and info from
        // column 11.
        Assert.True(Take(1024, 1024));
        Assert.Equal(Block(5, 7), Program.Centre(faces.GetCellSprite(2, 5, 1)));
        Assert.Equal(Block(1, 15), Program.Centre(faces.GetFieldSprite(true)));
        Assert.Equal(Block(4, 15), Program.Centre(faces.GetCongratsSprite()));
        Assert.Equal(Block(11, 15), Program.Centre(faces.GetInfoSprite()));
        // At 512 pixels the blocks are 32 wide, which gives the same 16 by 16 grid, so the cell
        // sprite samples the same block as before.
        Assert.True(Take(512, 512));
        Assert.Equal(Block(5, 7), Program.Centre(faces.GetCellSprite(2, 5, 1)));
        Assert.Equal(Block(0, 15), Program.Centre(faces.GetFieldSprite(false)));
        // 160 by 64 is 5 by 2 blocks; at this size the field sprite is named FieldF1 and there is
        // no congrats sprite.
        Assert.True(Take(160, 64));
        Assert.Equal(new[] { Block(3, 1), Block(3, 0) }, new[] { faces.GetCellSprite(3, 1, 1), faces.GetCellSprite(3, 0, 1) }.Select(Program.Centre));
        Assert.Equal("FieldF1", faces.GetFieldSprite(false).name);
        Assert.Null(faces.GetCongratsSprite());
        // 192 by 64 is 6 by 2 blocks; the field sprites come from column 0, row 0 for false and
        // row 1 for true.
        Assert.True(Take(192, 64));
        Assert.Equal(new[] { Block(3, 1), Block(0, 0), Block(0, 1) }, new[] { faces.GetCellSprite(2, 1, 2), faces.GetFieldSprite(false), faces.GetFieldSprite(true) }.Select(Program.Centre));
        // 256 by 320 is 8 by 10 blocks; cell (4, 9, 0) is expected from block (1, 9).
        Assert.True(Take(256, 320));
        Assert.Equal(Block(1, 9), Program.Centre(faces.GetCellSprite(4, 9, 0)));

        // A 100 by 100 sheet is refused; cell sprites then come from a 512-wide texture whose
        // centre reads as transparent black.
        Assert.False(Take(100, 100));
        Assert.Equal(new Color32(), Program.Centre(faces.GetCellSprite(2, 5, 1)));
        Assert.Equal(512, faces.GetCellSprite(2, 5, 1).texture.width);
        File.Delete(file);
        Assert.False(faces.SetTexture());
    }

    [Fact]
    public void FortuneSheetRecoloursFourCopiesAndMakesTellerPlane()
    {
        UseOwnFace();
        Program.Load();
        // Eight distinct key colours: red steps by 30 and blue falls by 20, so key[3] is (90, 100,
        // 140, 255).
        Color32[] key = Enumerable.Range(0, 8).Select(i => new Color32((byte)(30 * i), 100, (byte)(200 - 20 * i), 255)).ToArray();
        // key row: A B C D E, then K to the end, the teller's T last; the face: A on the left, G on the right
        WriteImage(Path.Combine(FaceFolder, "face.png"), 256, 65, (x, y) => y == 0 ? (x < 5 ? key[x] : x == 255 ? key[7] : key[5]) : x < 128 ? key[0] : key[6]);
        var faces = Master.GetComponent<CellSpriteProvider>();

        Assert.True(faces.SetTexture());
        // The five cell colours come out in reverse key order, key[4] first; row 4 of every colour
        // takes the face's right-hand colour key[6], and the field sprite takes the teller's
        // key[7].
        Assert.Equal(new[] { key[4], key[3], key[2], key[1], key[0] }, Enumerable.Range(0, 5).Select(c => Program.Centre(faces.GetCellSprite(c, 0, 0))));
        Assert.All(Enumerable.Range(0, 5), c => Assert.Equal(key[6], Program.Centre(faces.GetCellSprite(c, 4, 0))));
        Assert.Equal(key[7], Program.Centre(faces.GetFieldSprite(false)));
    }

    [Fact]
    public void FaceChangeDuringPlayShowsTheNewFace()
    {
        UseOwnFace();
        Start();
        string[] before = Program.Field();
        // The new sheet is banded by row, with Band[15 - y / 32], so each 32-pixel band of rows
        // picks an entry counting down from 15.
        UseOwnFace((x, y) => Band[15 - y / 32]);
        Assert.True(Master.GetComponent<CellSpriteProvider>().SetTexture());
        Master.GetComponent<GameFieldManager>().FaceChange();
        string[] after = Program.Field();

        // Pairs each cell's letter before the change with its letter after; every pair must
        // change, and no two old letters may share a new one, so colours are remapped one to one.
        var pairs = string.Concat(before).Zip(string.Concat(after)).Distinct().ToArray();
        Assert.All(pairs, p => Assert.NotEqual(p.First, p.Second));
        Assert.Equal(pairs.Length, pairs.Select(p => p.Second).Distinct().Count());
        Assert.Equal(Band[0], Program.Centre(Master.GetComponent<SpriteRenderer>().sprite));
        Assert.Equal(Band[0], Program.Centre(GameObject.Find("CongratsDisplay").GetComponent<SpriteRenderer>().sprite));
        Program.Command("shift");
        Assert.Equal(Band[15], Program.Centre(GameObject.Find("Face0").GetComponent<Image>().sprite));
    }

    /// <summary>
    /// Builds a scene holding only a SupplementAccess wired to both folders and a prefs key; the
    /// PlayerPrefs.path reassignment drops cached prefs, so a choice saved by an earlier access is
    /// read back from the file.
    /// </summary>
    static SupplementAccess Access(bool isTexture, string key = "UserPrefs_Supplement")
    {
        SupplementAccess access = null;
        PlayerPrefs.path = PlayerPrefs.path;
        Engine.LoadScene(() =>
        {
            access = new GameObject("Supplement").AddComponent<SupplementAccess>();
            access.isTexture = isTexture;
            access.itsDirectoryName1 = MainScene.FaceFolder;
            access.itsDirectoryName2 = MainScene.PictureFolder;
            access.itsPrefsKey = key;
        });
        return access;
    }

    string PictureFolder => Path.Combine(Home, "Pictures", MainScene.PictureFolder);

    [Fact]
    public void SupplementListsBothFoldersAndRemembersTheChoice()
    {
        // Two images with different widths, one with an upper-case JPG extension, and a text file
        // go into the face folder; a single 32-pixel image goes into the picture folder.
        WriteImage(Path.Combine(FaceFolder, "a.png"), 160, 64, (x, y) => Band[0]);
        WriteImage(Path.Combine(FaceFolder, "b.JPG"), 192, 64, (x, y) => Band[1], jpeg: true);
        File.WriteAllText(Path.Combine(FaceFolder, "note.txt"), "text one");
        WriteImage(Path.Combine(PictureFolder, "c.png"), 32, 16, (x, y) => Band[2]);
        SupplementAccess access = Access(true);
        string[] names = access.RefDomain1Display();
        // The order of names is not fixed, so widths identify which image was loaded.
        int Width(string name) => name == "a" ? 160 : 192;

        Assert.Equal(new[] { "a", "b" }, names.OrderBy(n => n));
        Assert.Equal(new[] { "c" }, access.RefDomain2Display());
        Assert.Equal(0, access.RefDomain1Select());
        Assert.Equal(Width(names[0]), access.GetTexture().width);
        // Selecting member 1 of domain 1 is saved; the fresh access built next must start on that
        // choice.
        Assert.True(access.SelectMember(1, 1));
        access = Access(true);
        Assert.Equal(1, access.RefDomain1Select());
        Assert.Equal(Width(names[1]), access.GetTexture().width);
        Assert.True(access.SelectMember(2, 0));
        access = Access(true);
        Assert.Equal(2, access.RefCurrentDomain());
        Assert.Equal(32, access.GetTexture().width);
        // Domain 2 holds only one picture, so index 1 is refused.
        Assert.False(access.SelectMember(2, 1));
        // Overwriting the picture with text leaves a selection that no longer decodes, and
        // GetTexture returns null.
        File.WriteAllText(Path.Combine(PictureFolder, "c.png"), "no image");
        Assert.Null(access.GetTexture());

        // In text mode only the .txt file is listed, without its extension, and its contents come
        // back as the string.
        access = Access(false, "UserPrefs_Text");
        Assert.Equal(new[] { "note" }, access.RefDomain1Display());
        Assert.Equal("text one", access.GetString());
        Assert.Null(access.GetTexture());
    }

    [Fact]
    public void MakeDomainMakesMissingFolderElseSaysWhy()
    {
        SupplementAccess access = Access(true);
        // No folder exists yet, so domain 1 is not ready; making it returns an empty message and
        // creates the folder.
        Assert.False(access.RefDomain1Ready());
        Assert.Equal("", access.MakeDomain1());
        Assert.True(Directory.Exists(FaceFolder));
        // A file in the picture folder's place makes creation fail with the disk error message;
        // making a folder that already exists gives the other message.
        File.WriteAllText(PictureFolder, "a file where the folder should be");
        Assert.Equal("disk access error", access.MakeDomain2());
        Assert.Equal("wrong operation", Access(true).MakeDomain1());
    }

    [Fact]
    public void WindowKeepsAspectAndSettingPlaneResizes()
    {
        Start();
        string Screen() => Program.Show();
        Program.Command("ui Setting");
        Program.Command("ui WindowSize 1");
        Assert.Contains("window 1600x900 windowed", Screen());
        Assert.Contains("<WindowSize> 1600×900", Screen());
        Program.Command("window 1280 900");
        // A 1280 by 900 window is taller than 16:9; the 16:9 area is 1280 by 720, so the rect is
        // 720/900 = 0.8 high and starts at 0.1.
        Assert.Contains("camera rect (0, 0.1, 1, 0.8)", Screen());
        Program.Command("window 1700 900");
        // At 1700 by 900 the 16:9 area is 1600 wide, so the rect is 1600/1700 ≈ 0.941 wide and
        // starts at 50/1700 ≈ 0.029; the size is then shown with an asterisk, and FitWindow is
        // enabled.
        Assert.Contains("camera rect (0.029, 0, 0.941, 1)", Screen());
        Assert.Contains("<WindowSize> 1700×900*", Screen());
        Assert.Contains("[FitWindow] on", Screen());
        Program.Command("ui FitWindow");
        Assert.Contains("window 1600x900 windowed", Screen());
        Assert.Contains("camera rect (0, 0, 1, 1)", Screen());
        Program.Command("ui WindowSize 4");
        Assert.Contains("window 1920x1080 full screen", Screen());
        Assert.Contains("<WindowSize> フルスクリーン", Screen());
        // The host resizes to 1280 by 720 while in full screen; half a second later the window is
        // expected back at the monitor's 1920 by 1080.
        Program.Command("window 1280 720");
        UnityEngine.Screen.SetResolution(1280, 720, true);
        Program.Command("wait 0.5");
        Assert.Contains("window 1920x1080 full screen", Screen());
        Program.Command("ui ResetWindow");
        Assert.Contains("window 1280x720 windowed", Screen());
        Assert.Contains("<WindowSize> 1280×720", Screen());
    }

    [Fact]
    public void VolumeFollowsPrefsOnLogCurve()
    {
        PlayerPrefs.SetInt("UserPrefs_Volume", 500);
        Program.Load();
        var volume = Master.GetComponent<AudioVolumeManager>();
        // Position 500 of 1000 is expected to give (√101 − 1)/100 ≈ 0.0905, and LinearToPosition
        // must map that back to 500.
        float half = (float)((Math.Sqrt(101) - 1) / 100);
        Assert.Equal(half, AudioListener.volume, 5);
        Assert.Equal(500, volume.LinearToPosition(half));
        Assert.Equal(1000, volume.LinearToPosition(1f));
        // 1500 lies past the top, and the volume stays at 1.
        volume.SetVolumePosition(1500);
        Assert.Equal(1f, AudioListener.volume, 5);
        volume.SetVolumePosition(0);
        Assert.Equal(0f, AudioListener.volume);
        volume.SavePrefs();
        // Rereads the prefs file, so the 0 must have been written by SavePrefs.
        PlayerPrefs.path = PlayerPrefs.path;
        Assert.Equal(0, PlayerPrefs.GetInt("UserPrefs_Volume", -1));
    }

    [Fact]
    public void LoopAudioFadesInCountsLoopsAndFadesOut()
    {
        AudioSource source = null;
        LoopAudio loop = null;
        Engine.LoadScene(() =>
        {
            var music = new GameObject("Music");
            source = music.AddComponent<AudioSource>();
            // 22050 samples at 44100 Hz make a half-second clip, so its play position wraps every
            // 0.5 s.
            source.clip = AudioClip.Create("Loop", 22050, 1, 44100, false);
            source.volume = 0.8f;
            loop = music.AddComponent<LoopAudio>();
        });
        Engine.Frame(1f / 60f);
        int loops = 0;
        loop.SetLoopSignal(n => loops = n);

        loop.PlayAudio(1f);
        Assert.True(source.isPlaying);
        Engine.Run(0.5f);
        // Half way through a one-second fade-in the volume should be near half of 0.8, inside 0.35
        // to 0.45.
        Assert.InRange(source.volume, 0.35f, 0.45f);
        Engine.Run(0.6f);
        Assert.Equal(0.8f, source.volume);
        // After 1.1 s the fade is done and the position has wrapped at 0.5 s and 1.0 s, giving two
        // loops.
        Assert.Equal(2, loops);
        loop.StopAudio(0.5f);
        // A quarter of the way through the half-second fade-out the volume is again near 0.4 and
        // the source still plays; after 0.6 s it has stopped at volume 0.
        Engine.Run(0.25f);
        Assert.InRange(source.volume, 0.35f, 0.45f);
        Assert.True(source.isPlaying);
        Engine.Run(0.35f);
        Assert.False(source.isPlaying);
        Assert.Equal(0f, source.volume);
    }

    [Fact]
    public void PlaneAndDummyCellSpritesSetUpTheHelpPlane()
    {
        Start();
        Program.Command("ui Help");
        Transform help = GameObject.Find("HelpPlane(Clone)").transform;
        Sprite plane = help.GetComponent<Image>().sprite;
        // The plane sprite is a 32-pixel square with a 10-pixel left border at 100 pixels per
        // unit; the PlaneObject renderer shares it, at 8 by 6 units.
        Assert.Equal((32f, 32f, 10f, 100f), (plane.rect.width, plane.rect.height, plane.border.x, plane.pixelsPerUnit));
        Assert.Equal(new Color32(255, 255, 255, 255), Program.Centre(plane));
        SpriteRenderer planeObject = help.Find("PlaneObject").GetComponent<SpriteRenderer>();
        Assert.Same(plane, planeObject.sprite);
        Assert.Equal(new Vector2(8f, 6f), planeObject.size);

        Assert.Equal(new Color32(0, 0, 255, 255), Program.Centre(help.Find("DummyCellImage0").GetComponent<Image>().sprite));
        Assert.Equal(new Color32(136, 153, 136, 255), Program.Centre(help.Find("DummyCellImage1").GetComponent<Image>().sprite));
        SpriteRenderer dummyObject = help.Find("DummyCellObject").GetComponent<SpriteRenderer>();
        Assert.Equal("DummyCellSprite1", dummyObject.sprite.name);
        Assert.Equal(new Vector2(2f, 2f), dummyObject.size);
        // Compared with == so that Unity's Object equality, which reports destroyed objects as
        // null, decides whether the setup components are gone.
        Assert.True(help.Find("DummyCellImage0").GetComponent<DummyCellImageSetup>() == null);
        Assert.True(dummyObject.GetComponent<DummyCellObjectSetup>() == null);
    }

    [Fact]
    public void UiSpriteUtilSkinsButtonSliderAndToggles()
    {
        Engine.LoadScene(() => { });
        Sprite[] sprites = Enumerable.Range(0, 5).Select(i => Sprite.Create(new Texture2D(4, 4, TextureFormat.ARGB32, false), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f), 4f, 0, SpriteMeshType.FullRect)).ToArray();
        Transform Part(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.parent = parent;
            go.AddComponent<Image>();
            return go.transform;
        }

        Transform button = Part(null, "Button");
        button.gameObject.AddComponent<Button>();
        // From index 1 on, the image and selected state take sprites[1], and highlighted, pressed
        // and disabled take the next three.
        UiSpriteUtil.SetupButtonS(button, sprites, 1);
        SpriteState state = button.GetComponent<Button>().spriteState;
        Assert.Equal(new[] { sprites[1], sprites[1], sprites[2], sprites[3], sprites[4] },
            new[] { button.GetComponent<Image>().sprite, state.selectedSprite, state.highlightedSprite, state.pressedSprite, state.disabledSprite });

        Transform slider = Part(null, "Slider");
        Part(slider, "Background");
        Part(Part(slider, "Fill Area"), "Fill");
        Part(Part(slider, "Handle Slide Area"), "Handle");
        // Background, Fill and Handle are found by their child paths and take sprites 0, 1 and 2.
        UiSpriteUtil.SetupSliderT(slider, sprites);
        Assert.Equal(sprites.Take(3), new[] { slider.Find("Background"), slider.Find("Fill Area").Find("Fill"), slider.Find("Handle Slide Area").Find("Handle") }.Select(t => t.GetComponent<Image>().sprite));

        Transform group = Part(null, "Group");
        Transform[] toggles = { Part(group, "Toggle0"), Part(group, "Toggle1") };
        foreach (Transform toggle in toggles)
        {
            toggle.gameObject.AddComponent<Toggle>();
            Part(Part(toggle, "Background"), "Checkmark");
        }
        // The second toggle is inactive, but Assert.All still expects it skinned.
        toggles[1].gameObject.SetActive(false);
        UiSpriteUtil.SetupTogglesT(group, sprites);
        Assert.All(toggles, t => Assert.Equal(new[] { sprites[0], sprites[1] },
            new[] { t.Find("Background"), t.Find("Background").Find("Checkmark") }.Select(p => p.GetComponent<Image>().sprite)));
    }

    [Fact]
    public void AlphaTextureUtilMakesWhiteFromMaskAndAppliesAlpha()
    {
        Texture2D Pixels(params Color32[] colors)
        {
            var texture = new Texture2D(colors.Length, 1, TextureFormat.ARGB32, false);
            texture.SetPixels32(colors);
            return texture;
        }
        Texture2D mask = Pixels(new Color32(0, 0, 0, 255), new Color32(255, 255, 255, 255), new Color32(100, 0, 0, 255));
        Texture2D image = Pixels(new Color32(10, 20, 30, 255), new Color32(40, 50, 60, 255), new Color32(70, 80, 90, 255));

        // Alpha is 255 minus the mask's red, so a black mask pixel gives 255, a white one gives 0
        // and red 100 gives 155; MakeWhiteTexture paints white, and ApplyAlpha keeps the image's
        // colours.
        Assert.Equal(new[] { new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 0), new Color32(255, 255, 255, 155) },
            AlphaTextureUtil.MakeWhiteTexture(mask).GetPixels32());
        Assert.Equal(new[] { new Color32(10, 20, 30, 255), new Color32(40, 50, 60, 0), new Color32(70, 80, 90, 155) },
            AlphaTextureUtil.ApplyAlpha(image, mask).GetPixels32());
        // A one-pixel mask against the three-pixel image yields null.
        Assert.Null(AlphaTextureUtil.ApplyAlpha(image, Pixels(new Color32())));
    }

    [Fact]
    public void LogHandlerWritesOnlyWhenEnabledInEditor()
    {
        var log = new StringWriter();
        TextWriter error = Console.Error;
        // LogHandler's output is captured from standard error; the finally block puts the old
        // writer back even when a step throws.
        Console.SetError(log);
        try
        {
            // Of the three enable and editor pairs, only the last, both true, may write anything:
            // its start line naming the object and then the logged text.
            foreach ((bool enable, bool editor) in new[] { (true, false), (false, true), (true, true) })
            {
                Application.isEditor = editor;
                Engine.LoadScene(() => new GameObject("Logger").AddComponent<LogHandler>().Set("isEnable", enable));
                LogHandler.DisplayLog(enable + " " + editor);
            }
        }
        finally
        {
            Console.SetError(error);
        }
        Assert.Equal("LogHandler is enable. Logger\n<Log> True True\n", log.ToString());
    }
}
