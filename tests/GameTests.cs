/*
 * Plays the game through Program's commands on the full scene and checks what the scene shows: the
 * opening, game size from prefs, removing groups, records, hover blinking, quitting and
 * restarting, the colour counts, the setting and help planes, and the cursor. Program.Field
 * returns the board as rows of letters with '.' for an empty cell. Program.Show returns the whole
 * display as text. Shown reports a named object's text or letter, and null when that object shows
 * nothing.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game's jobs, played through MainScene and the example's commands.
public class GameTests : Play
{
    [Fact]
    public void StartShowsOpeningThenFullGame()
    {
        Program.Load();
        Assert.Equal("ChainShot EX ver." + Application.version, Shown("Message"));
        Program.Begin();
        Assert.Equal("［shift］キーで駒の残数を表示します。", Shown("Message"));
        // The default game is 20 by 12 with 5 colours, so 240 cells; both score and record start
        // at 0.
        Assert.Equal(new[] { "20×12×5", "240", "0", "240", "0" }, new[] { "GameType", "GameRemain", "GameScore", "RecordRemain", "RecordScore" }.Select(Shown));
        Assert.Contains("[Quit] on", Program.Show());
        Assert.Contains("[Restart] off", Program.Show());
        Assert.Contains("[Setting] on", Program.Show());
        Assert.Contains("[Help] on", Program.Show());
        Assert.DoesNotContain('.', string.Concat(Program.Field()));
    }

    [Fact]
    public void GameSizeFromPrefs()
    {
        UseOwnFace();
        // Size 8083 is expected to give an 8 by 8 game with 3 colours and 64 cells.
        PlayerPrefs.SetInt("UserPrefs_GameSize", 8083);
        Start();
        Assert.Equal("8×8×3", Shown("GameType"));
        Assert.Equal("64", Shown("GameRemain"));
        string[] field = Program.Field();
        Assert.All(field.Take(4), row => Assert.Equal(new string('.', 20), row));
        // In the 20 by 12 board the cells sit in the last eight rows, with six empty columns on
        // each side, since 20 − 8 = 12.
        Assert.All(field.Skip(4), row => Assert.Matches("^\\.{6}[^.]{8}\\.{6}$", row));
        Assert.Equal(3, string.Concat(field).Distinct().Count(c => c != '.'));
    }

    [Fact]
    public void ClickRemovesGroupAndCellsFallAndSlide()
    {
        UseOwnFace();
        Start();
        string[] field = Program.Field();
        (int c, int r) = Find(field, n => n >= 2).Value;
        int n = Group(field, c, r).Count;
        Program.Command($"click {c} {r}");
        Assert.Equal((240 - n).ToString(), Shown("GameRemain"));
        // A group of n cells scores (n − 1)², so five cells give 16.
        Assert.Equal(((n - 1) * (n - 1)).ToString(), Shown("GameScore"));
        field = Program.Field();
        Assert.Equal(240 - n, string.Concat(field).Count(x => x != '.'));
        for (int x = 0; x < 20; x++)
        {
            string column = new string(Enumerable.Range(0, 12).Select(y => At(field, x, y)).ToArray());
            // Read from row 0 upward, each column is filled cells followed only by gaps, so cells
            // have fallen toward row 0.
            Assert.Matches("^[^.]*\\.*$", column);
            // A column can be filled only if the column before it is, so columns have slid toward
            // column 0.
            Assert.True(x == 0 || At(field, x, 0) == '.' || At(field, x - 1, 0) != '.');
        }

        (c, r) = Find(field, size => size == 1).Value;
        Program.Command($"hover {c} {r}");
        field = Program.Field();
        // The field is read after hovering, so clicking a lone cell must leave even the hovered
        // state unchanged.
        Program.Command($"click {c} {r}");
        Assert.Equal(field, Program.Field());
        Assert.Equal((240 - n).ToString(), Shown("GameRemain"));
    }

    // Clicks the first group until none is left; seed 1 on 8×8×3 clears the field this way.
    static void PlayToEnd()
    {
        for (var group = Find(Program.Field(), n => n >= 2); group != null; group = Find(Program.Field(), n => n >= 2))
            Program.Command($"click {group.Value.c} {group.Value.r}");
    }

    [Fact]
    public void ClearedGameIsRecordedAndShownNextRun()
    {
        UseOwnFace((x, y) => Band[y < 480 ? y / 32 : x / 32]);
        PlayerPrefs.SetInt("UserPrefs_GameSize", 8083);
        Start();
        string field = Shown("GameMaster");
        Assert.Null(Shown("CongratsDisplay"));
        PlayToEnd();
        Assert.Equal("全部消えました。", Shown("Message"));
        Assert.NotEqual(field, Shown("GameMaster"));
        Assert.Matches("^[A-Z]$", Shown("CongratsDisplay"));
        Assert.Contains("[Restart] on", Program.Show());
        Assert.Equal(new[] { "0", Shown("GameScore") }, new[] { Shown("RecordRemain"), Shown("RecordScore") });
        // The record file's first 25 bits hold 240 × 100000 plus the score, so a score of 500 is
        // stored as 24000500.
        Assert.Equal(240 * 100000 + int.Parse(Shown("GameScore")), BitArrayUtil.GetInt(File.ReadAllBytes(RecordFile), 0, 25));

        string score = Shown("GameScore");
        Start();
        Assert.Equal(new[] { "0", score }, new[] { Shown("RecordRemain"), Shown("RecordScore") });
    }

    [Fact]
    public void RecordFromPrefsSeedsAndWorseResultChangesNothing()
    {
        UseOwnFace();
        PlayerPrefs.SetInt("UserPrefs_GameSize", 8083);
        PlayerPrefs.SetInt("UserPrefs_Score08083", 240 * 100000 + 99999);
        // Seed 2 is expected to leave the game stuck; the shown record and the file's bytes must
        // stay as they were, since this result is worse than the seeded one.
        UnityEngine.Random.InitState(2);
        Start();
        Assert.Equal(new[] { "0", "99999" }, new[] { Shown("RecordRemain"), Shown("RecordScore") });
        byte[] record = File.ReadAllBytes(RecordFile);
        PlayToEnd();
        Assert.Equal("手詰まりです。", Shown("Message"));
        Assert.Equal(new[] { "0", "99999" }, new[] { Shown("RecordRemain"), Shown("RecordScore") });
        Assert.Equal(record, File.ReadAllBytes(RecordFile));
    }

    [Fact]
    public void HoverBlinksGroupOnly()
    {
        UseOwnFace();
        Start();
        string[] field = Program.Field();
        (int c, int r) = Find(field, n => n >= 2).Value;
        var group = Group(field, c, r);
        Program.Command($"hover {c} {r}");
        string[] lit = Program.Field();
        Engine.Run(0.25f);
        string[] blink = Program.Field();
        for (int y = 0; y < 12; y++)
        {
            for (int x = 0; x < 20; x++)
            {
                bool inGroup = group.Contains((x, y));
                // Hovering changes exactly the group's cells, and 0.25 s later they change again
                // while every other cell stays put.
                Assert.Equal(inGroup, At(lit, x, y) != At(field, x, y));
                Assert.Equal(inGroup, At(blink, x, y) != At(lit, x, y));
            }
        }

        (c, r) = Find(field, n => n == 1).Value;
        Program.Command($"hover {c} {r}");
        Assert.Equal(field, Program.Field());
    }

    [Fact]
    public void QuitAbortsRestartStartsAgainQuitEnds()
    {
        Program.Load();
        GameObject.Find("GameMaster").GetComponent<GameMasterController>().GameEnergize();
        Engine.Run(0.5f);
        // Quit while the cells still fall in, then Restart as soon as it can be clicked: the new game's field is whole.
        Assert.True(Engine.Click("Quit"));
        // Tries Restart once per 60 Hz frame for up to 3 s, until the button accepts the click.
        for (int frame = 0; frame < 180 && !Engine.Click("Restart"); frame++) Engine.Frame(1f / 60f);
        Engine.Run(3f);
        Assert.Equal("0", Shown("GameScore"));
        Assert.DoesNotContain('.', string.Concat(Program.Field()));

        Program.Command("ui Quit");
        Assert.Equal("中断しました。", Shown("Message"));
        Assert.Equal("×××", Shown("GameScore"));
        Assert.Contains("[Restart] on", Program.Show());
        Program.Command("ui Restart");
        Assert.Equal(new[] { "240", "0" }, new[] { Shown("GameRemain"), Shown("GameScore") });
        Assert.Contains("[Restart] off", Program.Show());
        // The first Quit stops the game and the second ends the program: the game counts disappear
        // and Application.isQuitting is set.
        Program.Command("ui Quit");
        Program.Command("ui Quit");
        Assert.Equal("ー 終了 ー", Shown("Message"));
        Assert.Null(Shown("GameRemain"));
        Assert.True(Application.isQuitting);
    }

    [Fact]
    public void ShiftShowsCellsLeftOfEachColour()
    {
        UseOwnFace();
        Start();
        Program.Command("shift");
        int[] counts = Enumerable.Range(0, 5).Select(i => int.Parse(Shown("Count" + i))).ToArray();
        // The five counts must cover all 240 cells, each be at least 1, and match how often the
        // letter shown on each Face appears in the field.
        Assert.Equal(240, counts.Sum());
        Assert.All(counts, n => Assert.True(n > 0));
        string field = string.Concat(Program.Field());
        Assert.Equal(counts, Enumerable.Range(0, 5).Select(i => Shown("Face" + i)).Select(face => field.Count(letter => letter.ToString() == face)));
        Program.Command("unshift");
        Assert.Null(Shown("Count0"));
        Program.Command("shift");
        // Quitting twice hides the counts even while shift is held.
        Program.Command("ui Quit");
        Program.Command("ui Quit");
        Assert.Null(Shown("Count0"));
    }

    [Fact]
    public void SettingAndHelpOpenTheirPlanes()
    {
        Start();
        Program.Command("ui Setting");
        Assert.Contains("<WindowSize> 1280×720", Program.Show());
        Assert.Null(Shown("HelpPlane(Clone)"));
        Program.Command("ui Help");
        string[] help = new[] { "HelpPlane(Clone)", "PlaneObject", "DummyCellImage0", "DummyCellImage1", "DummyCellObject" }.Select(Shown).ToArray();
        Assert.All(help, letter => Assert.Matches("^[A-Z]$", letter));
        // The plane and its object show the same sprite, the two dummy images differ, and the
        // dummy object shows the second image's sprite.
        Assert.Equal(help[0], help[1]);
        Assert.NotEqual(help[2], help[3]);
        Assert.Equal(help[3], help[4]);
    }

    [Fact]
    public void CursorShowsTarget()
    {
        Start();
        string Cursor(string command)
        {
            Program.Command(command);
            // Takes the word after "cursor " in the display; column 20 lies just right of the
            // 20-column board, where row 11 holds a button and rows 10 and 0 show the arrow.
            return Program.Show().Split("cursor ")[1].Split(' ')[0];
        }
        Assert.Equal("CursorCell", Cursor("hover 5 5"));
        Assert.Equal("CursorButton", Cursor("hover 20 11"));
        Assert.Equal("CursorArrow", Cursor("hover 20 10"));
        Assert.Equal("CursorArrow", Cursor("hover 20 0"));
    }
}
