// The start: does the engine's part of playing ChainShot EX. Loads MainScene, runs frames of 1/60 s, ends the opening,
// then takes one command a line from standard input and prints the screen after 3 s of frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    const float Step = 1f / 60f;
    /// <summary>
    /// Letters are handed out in the order colours are first seen. They are kept for the whole run,
    /// so a colour prints as the same letter on every screen, and Load clears them.
    /// </summary>
    static readonly Dictionary<(byte, byte, byte, byte), char> letters = new Dictionary<(byte, byte, byte, byte), char>();

    public static void Main()
    {
        string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        // Setting path drops PlayerPrefs' cached values, so they are read from this file at first
        // use.
        PlayerPrefs.path = Path.Combine(home, ".config", "unity3d", "fenrilix", "ChainShotEX", "prefs");
        Application.dataPath = Path.Combine(Environment.CurrentDirectory, "ChainShotEX_Data");
        Load();
        Console.WriteLine(Show());
        Begin();
        Console.WriteLine(Show());
        for (string line; !Application.isQuitting && (line = Console.ReadLine()) != null;)
        {
            try
            {
                Command(line);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("commands: hover C R | click C R | shift | unshift | ui NAME [N] | window W H | wait S");
            }
            Console.WriteLine(Show());
        }
    }

    // The scene as Unity loads it, and its first second: the opening.
    public static void Load()
    {
        letters.Clear();
        Engine.LoadScene(MainScene.Build);
        Engine.Run(1f, Step);
    }

    // The opening is over: the game starts.
    public static void Begin()
    {
        GameObject.Find("GameMaster").GetComponent<GameMasterController>().GameEnergize();
        Engine.Run(3f, Step);
    }

    public static void Command(string line)
    {
        // Runs of spaces give no empty words. An empty line leaves word empty, so FirstOrDefault
        // gives null and the default case reports it.
        string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (word.FirstOrDefault())
        {
            case "hover":
            case "click":
                // Column c and row r become world (c - 9.5, r - 4), the inverse of Field's
                // mapping. "click 0 0" aims at (-9.5, -4) and "click 19 11" at (9.5, 7).
                Vector3 point = Camera.main.WorldToScreenPoint(new Vector3(int.Parse(word[1]) - 9.5f, int.Parse(word[2]) - 4f, 0f));
                Input.mousePosition = new Vector3(point.x, point.y, 0f);
                if (word[0] == "click")
                {
                    // The button is down for exactly one frame, then released. Hover only moves
                    // the pointer.
                    Input.SetMouseButton(0, true);
                    Engine.Frame(Step);
                    Input.SetMouseButton(0, false);
                }
                break;
            case "shift":
            case "unshift":
                Input.SetKey(KeyCode.LeftShift, word[0] == "shift");
                break;
            case "ui":
                Engine.Click(word[1], word.Length > 2 ? int.Parse(word[2]) : 0);
                break;
            case "window":
                Screen.SetResolution(int.Parse(word[1]), int.Parse(word[2]), false);
                break;
            case "wait":
                // Parsed with the invariant culture, so 0.5 means half a second. The 3 s below
                // follow, so "wait S" runs S + 3 seconds in all.
                Engine.Run(float.Parse(word[1], CultureInfo.InvariantCulture), Step);
                break;
            default:
                throw new FormatException(line);
        }
        // Every command is followed by 3 s of frames, so the next screen shows the game 3 s after
        // the command.
        Engine.Run(3f, Step);
    }

    /// <summary>
    /// Lists only components on active objects, since FindObjectsOfType is called without
    /// includeInactive. Cell sprites are left out here and printed as the grid from Field.
    /// </summary>
    public static string Show()
    {
        var screen = new StringBuilder();
        Rect view = Camera.main.rect;
        screen.AppendLine(string.Format(CultureInfo.InvariantCulture, "time {0:0.00}  window {1}x{2} {3}  cursor {4}  camera rect ({5:0.###}, {6:0.###}, {7:0.###}, {8:0.###})",
            Time.time, Screen.width, Screen.height, Screen.fullScreen ? "full screen" : "windowed",
            Cursor.current ? Cursor.current.name : "none", view.x, view.y, view.width, view.height));
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>()) screen.AppendLine(text.name + ": " + text.text);
        foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button>()) screen.AppendLine("[" + button.name + "] " + (button.interactable ? "on" : "off"));
        foreach (Dropdown dropdown in UnityEngine.Object.FindObjectsOfType<Dropdown>()) screen.AppendLine("<" + dropdown.name + "> " + dropdown.options[dropdown.value].text);
        foreach (Image image in UnityEngine.Object.FindObjectsOfType<Image>().Where(image => image.enabled)) screen.AppendLine(image.name + ": " + Letter(image.sprite));
        foreach (SpriteRenderer renderer in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Where(renderer => renderer.enabled && !renderer.GetComponent<GameCellController>()))
            screen.AppendLine(renderer.name + ": " + Letter(renderer.sprite));
        foreach (string row in Field()) screen.AppendLine(row);
        return screen.ToString();
    }

    // The field, top row first: a letter for each colour seen at the centre of a cell's sprite, '.' for none.
    public static string[] Field()
    {
        var field = new char[12, 20];
        foreach (GameCellController cell in UnityEngine.Object.FindObjectsOfType<GameCellController>())
        {
            SpriteRenderer renderer = cell.GetComponent<SpriteRenderer>();
            // Rounding inverts the mapping in Command: a cell at (-9.5, -4) lands in column 0, row
            // 0. Disabled cells and cells outside the 20×12 grid are skipped, and where two cells
            // share a place the later one wins.
            int c = (int)Math.Round(cell.transform.position.x + 9.5f), r = (int)Math.Round(cell.transform.position.y + 4f);
            if (renderer.enabled && c >= 0 && c < 20 && r >= 0 && r < 12) field[r, c] = Letter(renderer.sprite);
        }
        // Row 11 is printed first, since row numbers grow upward with y. A char never written is 0
        // and prints as '.'.
        return Enumerable.Range(0, 12).Select(r => new string(Enumerable.Range(0, 20).Select(c => field[11 - r, c] == 0 ? '.' : field[11 - r, c]).ToArray())).ToArray();
    }

    // The colour seen at the centre of a sprite.
    public static Color32 Centre(Sprite sprite) =>
        sprite.texture.GetAppliedPixel((int)(sprite.rect.x + sprite.rect.width / 2f), (int)(sprite.rect.y + sprite.rect.height / 2f));

    // The letter of the colour seen at the centre of a sprite, '.' for none.
    static char Letter(Sprite sprite)
    {
        if (!sprite) return '.';
        Color32 color = Centre(sprite);
        var key = (color.r, color.g, color.b, color.a);
        // The next letter is 'A' plus the number of colours seen so far. The first colour is A,
        // the third C, and a 27th would go past Z to '['.
        if (!letters.ContainsKey(key)) letters[key] = (char)('A' + letters.Count);
        return letters[key];
    }
}
