using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageWriteSharp;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays in its own HOME (with Documents and Pictures), prefs file and data path, with a fixed random seed.
public abstract class Play : IDisposable
{
    /// <summary>
    /// Created at construction, so each test starts in an empty folder; Dispose deletes it with
    /// everything in it.
    /// </summary>
    protected readonly string Home = Directory.CreateTempSubdirectory("chainshot").FullName;

    // A colour for each band of 32 rows from the top: the sprite rows of a 512×512 face (phase × 5 + colour).
    protected static readonly Color32[] Band = Enumerable.Range(0, 16).Select(i => new Color32((byte)(i * 16), (byte)(255 - i * 16), (byte)(i % 2 * 200), 255)).ToArray();

    protected Play()
    {
        Directory.CreateDirectory(Path.Combine(Home, "Documents"));
        Directory.CreateDirectory(Path.Combine(Home, "Pictures"));
        // HOME, the prefs path and the data path are process-wide, which is why the assembly runs
        // tests one at a time.
        Environment.SetEnvironmentVariable("HOME", Home);
        PlayerPrefs.path = Path.Combine(Home, "prefs");
        Application.dataPath = Path.Combine(Home, "Game_Data");
        Application.isEditor = false;
        // The same seed deals the same field on every run.
        UnityEngine.Random.InitState(1);
    }

    public void Dispose() => Directory.Delete(Home, true);

    // pixel(x, y), y from the top as the image file stores it
    protected static void WriteImage(string path, int width, int height, Func<int, int, Color32> pixel, bool jpeg = false)
    {
        // Four bytes per pixel, RGBA: a 512×512 face needs 1,048,576 bytes.
        var data = new byte[width * height * 4];
        for (int i = 0; i < width * height; i++)
        {
            Color32 c = pixel(i % width, i / width);
            (data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]) = (c.r, c.g, c.b, c.a);
        }
        // File.Create fails when the folder is missing.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using var file = File.Create(path);
        if (jpeg) new ImageWriter().WriteJpg(data, width, height, ColorComponents.RedGreenBlueAlpha, file, 100);
        else new ImageWriter().WritePng(data, width, height, ColorComponents.RedGreenBlueAlpha, file);
    }

    protected string FaceFolder => Path.Combine(Home, MainScene.FaceFolder);

    protected string RecordFile => Path.Combine(Home, "Documents", "fenrilix", "ChainShotEX", "UserData.dat");

    // A face of one's own in the supplement folder, chosen in prefs, so that colours show on the screen.
    protected void UseOwnFace(Func<int, int, Color32> pixel = null)
    {
        // Face index -1 makes the game use this file.
        PlayerPrefs.SetInt("UserPrefs_FaceIndex", -1);
        WriteImage(Path.Combine(FaceFolder, "face.png"), 512, 512, pixel ?? ((x, y) => Band[y / 32]));
    }

    protected static void Start()
    {
        Program.Load();
        Program.Begin();
    }

    /// <summary>
    /// Returns the text after "name: " on the first matching line, with CR stripped for CRLF
    /// output, or null when no line matches.
    /// </summary>
    protected static string Shown(string name) =>
        Program.Show().Split('\n').Select(l => l.TrimEnd('\r')).FirstOrDefault(l => l.StartsWith(name + ": "))?.Substring(name.Length + 2);

    /// <summary>
    /// Rows are stored from the top but r counts from the bottom, so r 0 is field[11].
    /// </summary>
    protected static char At(string[] field, int c, int r) => field[11 - r][c];

    /// <summary>
    /// Flood fill over the 20×12 field. The list is its own queue and grows until no neighbour of
    /// the same character is left out.
    /// </summary>
    protected static List<(int c, int r)> Group(string[] field, int c, int r)
    {
        var group = new List<(int, int)> { (c, r) };
        for (int i = 0; i < group.Count; i++)
        {
            (int x, int y) = group[i];
            foreach ((int nx, int ny) in new[] { (x + 1, y), (x - 1, y), (x, y + 1), (x, y - 1) })
                if (nx >= 0 && nx < 20 && ny >= 0 && ny < 12 && At(field, nx, ny) == At(field, c, r) && !group.Contains((nx, ny))) group.Add((nx, ny));
        }
        return group;
    }

    // Bottom row first, left to right: the first cell whose group has the size asked for.
    protected static (int c, int r)? Find(string[] field, Func<int, bool> size)
    {
        // Empty '.' cells are skipped because they would group the empty space.
        for (int r = 0; r < 12; r++)
            for (int c = 0; c < 20; c++)
                if (At(field, c, r) != '.' && size(Group(field, c, r).Count)) return (c, r);
        return null;
    }
}
