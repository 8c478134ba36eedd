/*
 * Checks three rules through the game's own classes: how GameClusterManager groups a 20×12 colour
 * grid and marks links between cells, how BitArrayUtil packs values into bits, and how
 * GameScoreManager picks which finished game becomes the saved record. Each test builds its input
 * directly, calls the component and compares the outputs, and the record test also reads the file
 * written under Documents.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules the jobs rest on: groups and their links, the record file's bits, the record order.
public class RuleTests : Play
{
    [Fact]
    public void ClusterTableGivesSizesIdsAndLinks()
    {
        GameClusterManager clusters = null;
        // Cells are indexed r * 20 + c, so going up one row adds 20.
        Engine.LoadScene(() => clusters = new GameObject("Field").AddComponent<GameClusterManager>());
        int[] color = Enumerable.Repeat(-1, 240).ToArray();
        var link = new int[240];
        var flag = new bool[240];
        // row 0: 0 0 1 . . 2 2 . 3    row 1: 0 1 1 . . 2 2    and two cells of colour 4 in the top right corner
        foreach ((int c, int r, int v) in new[] { (0, 0, 0), (1, 0, 0), (2, 0, 1), (0, 1, 0), (1, 1, 1), (2, 1, 1),
            (5, 0, 2), (6, 0, 2), (5, 1, 2), (6, 1, 2), (8, 0, 3), (19, 10, 4), (19, 11, 4) })
            color[r * 20 + c] = v;
        clusters.Setup(color, link, flag);

        // Only groups of two or more cells count, so four here; the lone cell 8 is left out.
        Assert.Equal(4, clusters.MakeClusterTable());
        Assert.Equal(3, clusters.GetCluster(20));
        Assert.Equal(new[] { 0, 1, 20 }, Enumerable.Range(0, 240).Where(i => flag[i]));
        // A group's id is its lowest index (0, 2, 5, 219), and a single cell is its own id.
        Assert.Equal(new[] { 0, 0, 2, 2, 2, 5, 8, 219 }, new[] { 20, 1, 21, 22, 2, 26, 8, 239 }.Select(clusters.RefClusterId));
        Assert.Equal(4, clusters.GetClusterById(5));
        Assert.Equal(1, clusters.GetCluster(8));
        // up 1, right 2, down 4, left 8
        Assert.Equal(new[] { 3, 8, 4, 1, 2, 12 }, new[] { 0, 1, 20, 2, 21, 22 }.Select(i => link[i]));
        Assert.Equal(new[] { 3, 9, 6, 12, 0, 1, 4 }, new[] { 5, 6, 25, 26, 8, 219, 239 }.Select(i => link[i]));

        // Emptying cell 1 shrinks the first group to cells 0 and 20, which still makes four
        // groups.
        color[1] = -1;
        Assert.Equal(4, clusters.MakeClusterTable());
        Assert.Equal(new[] { 1, 0, 4 }, new[] { 0, 1, 20 }.Select(i => link[i]));
        Assert.Equal(2, clusters.GetCluster(20));
    }

    [Fact]
    public void BitArrayRoundTripsAcrossBytesAndRefusesOutOfRange()
    {
        var bytes = new byte[4];
        BitArrayUtil.SetInt(bytes, 0, 8, 1);
        // Values go in most significant bit first, and positions fill each byte from its least
        // significant bit, so position 7 is byte bit 7, worth 128.
        Assert.Equal(128, bytes[0]);
        BitArrayUtil.SetInt(bytes, 5, 20, 0xABCDE);
        BitArrayUtil.SetInt(bytes, 25, 7, 0x7F);
        Assert.Equal(0xABCDE, BitArrayUtil.GetInt(bytes, 5, 20));
        Assert.Equal(0, BitArrayUtil.GetInt(bytes, 0, 5));
        Assert.Equal(0x7F, BitArrayUtil.GetInt(bytes, 25, 7));
        BitArrayUtil.SetBit(bytes, 5, false);
        Assert.False(BitArrayUtil.GetBit(bytes, 5));
        // Position 5 holds bit 19 of the 20-bit value, so clearing it takes 1 << 19 away.
        Assert.Equal(0xABCDE - (1 << 19), BitArrayUtil.GetInt(bytes, 5, 20));

        // Four bytes give positions 0 to 31; reading 13 bits from position 20 would need position
        // 32.
        Assert.Equal("Set position out of range.", Assert.Throws<IndexOutOfRangeException>(() => BitArrayUtil.SetBit(bytes, 32, true)).Message);
        Assert.Equal("Get position out of range.", Assert.Throws<IndexOutOfRangeException>(() => BitArrayUtil.GetInt(bytes, 20, 13)).Message);
    }

    [Fact]
    public void RecordTakesFewerCellsThenHigherScoreAndRefusesMismatch()
    {
        Start();
        var score = GameObject.Find("GameMaster").GetComponent<GameScoreManager>();
        void Game(int left, params int[] groups)
        {
            score.GameStart(8, 8, 3);
            foreach (int n in groups) score.CellDelete(n);
            score.GameEnd(left);
        }
        void Record(int left, int points)
        {
            Assert.Equal(new[] { left.ToString(), points.ToString() }, new[] { Shown("RecordRemain"), Shown("RecordScore") });
            // The first 25 bits rank records: (240 − 12) × 100000 + 2601 = 22802601, so fewer
            // cells left always outweighs a higher score.
            Assert.Equal((240 - left) * 100000 + points, BitArrayUtil.GetInt(File.ReadAllBytes(RecordFile), 0, 25));
        }

        // A group of n cells scores (n − 1)², so 49² = 2401.
        Game(14, 50);
        Record(14, 2401);
        Game(12, 26, 26);
        Record(12, 1250);
        Game(12, 52);
        Record(12, 2601);
        // This game scores 39² + 11² = 1642 with 12 left, which loses to 2601; the next has 14
        // left and loses outright; the game after that ends with 5 left after 64 cells and is not
        // kept either.
        Game(12, 40, 12);
        Game(14, 50);
        Record(12, 2601);
        Game(5, 64);
        Record(12, 2601);
        score.GameStart(20, 12, 5);
        Assert.Equal("240", Shown("RecordRemain"));
    }
}
