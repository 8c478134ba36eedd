/*
 * Labels connected groups of same-colored cells on a 20x12 grid and records, for each cell, which
 * of its four neighbors belong to its group. Setup hands in three caller-owned arrays of 240
 * entries: cell colors are only read, while link masks and group flags are written in place.
 * MakeClusterTable rebuilds labels and masks with a recursive depth-first search through
 * TestNeighbor. GetCluster and GetClusterById then mark the members of one group and return its
 * size.
 */
using UnityEngine;

public struct GameClusterCell
{
  /// <summary>
  /// Neighbor indices in direction order 0: y + 1, 1: x + 1, 2: y - 1, 3: x - 1, with -1 at the
  /// grid edge.
  /// </summary>
  public int[] neighbor;
  /// <summary>
  /// Holds the index of the cell where the group's search started, or -1 while unlabeled; size is
  /// stored only on that starting cell.
  /// </summary>
  public int id;
  public int size;

  public void Setup(int theIndex)
  {
    int x = theIndex % 20;
    int y = theIndex / 20;

    neighbor = new int[4];
    neighbor[0] = (y < 11) ? (theIndex + 20) : -1;
    neighbor[1] = (x < 19) ? (theIndex + 1) : -1;
    neighbor[2] = (0 < y) ? (theIndex - 20) : -1;
    neighbor[3] = (0 < x) ? (theIndex - 1) : -1;

    id = -1;
    size = 0;
  }

  public void Reset()
  {
    id = -1;
    size = 0;
  }
}

public class GameClusterManager : MonoBehaviour
{
  private GameClusterCell[] itsClusterTable = new GameClusterCell[240];
  /// <summary>
  /// Link bits by direction, so a mask from 0 to 15 says which neighbors are joined. itsLinkR gives
  /// the bit for the opposite direction; for example, its entry 0 is 4, the bit of direction 2.
  /// </summary>
  private static readonly int[] itsLinkN = new int[] {1, 2, 4, 8};
  private static readonly int[] itsLinkR = new int[] {4, 8, 1, 2};
  private int[] itsFieldColor;

  private int[] itsLinkIndex;
  private bool[] itsClusterFlag;

  //-------------------------------------------------
  private void Awake()
  {
    for (int i = 0; i < 240; i++)
    {
      itsClusterTable[i].Setup(i);
    }
	}

  //-------------------------------------------------
  public void Setup(
    int[] theFieldColor, int[] theLinkIndex, bool[] theClusterFlag)
  {
    itsFieldColor = theFieldColor;
    itsLinkIndex = theLinkIndex;
    itsClusterFlag = theClusterFlag;
  }

  //-------------------------------------------------
  // クラスタ情報を作成してクラスタ数を返す
  public int MakeClusterTable()
  {
    int theClusterCount = 0;
    int theNeighborSize, theClusterSize;
    int theNeighbor;

    // セル情報とリンク情報をクリアしておく
    for(int i = 0; i < 240; i++)
    {
      itsClusterTable[i].Reset();
      itsLinkIndex[i] = 0;
    }

    for(int i = 0; i < 240; i++)
    {
      // A negative color marks an empty slot. Each unlabeled colored cell starts a new group whose
      // id is its own index.
      if (0 <= itsFieldColor[i] && itsClusterTable[i].id < 0)
      {
        itsClusterTable[i].id = i;
        theClusterSize = 1;

        for(int j = 0; j < 4; j++)
        {
          theNeighbor = itsClusterTable[i].neighbor[j];

          if (0 <= theNeighbor)
          {
            theNeighborSize = TestNeighbor(theNeighbor, i, itsFieldColor[i], j);

            if (0 < theNeighborSize)
            {
              theClusterSize += theNeighborSize;
              // The bit for direction j is set only when the neighbor added new cells; a neighbor
              // returning -1 was already in this group.
              itsLinkIndex[i] += itsLinkN[j];
            }
          }
        }

        itsClusterTable[i].size = theClusterSize;

        // Single cells keep size 1 but are not counted as groups.
        if (1 < theClusterSize)
        {
          theClusterCount++;
        }
      }
    }

    return theClusterCount; // クラスタ数を返す
  }

  //-------------------------------------------------
  // 近傍点の状態を再帰的に調べる
  private int TestNeighbor(int theTestCell, int theClusterId, int theColor, int theDirection)
  {
    int theCellCount = 0;

    // Returns the number of cells newly added through this neighbor. It returns 0 for an empty,
    // other-colored or other-group cell, and -1 for a cell already in this group.
    if (itsClusterTable[theTestCell].id < 0)
    {
      if (itsFieldColor[theTestCell] == theColor)
      {
        itsClusterTable[theTestCell].id = theClusterId;
        int theNeighborSize;
        int theNeighbor;
        theCellCount = 1;

        for(int i = 0; i < 4; i++)
        {
          // The direction leading back to the caller is not searched; it only sets the bit
          // pointing back, which matches the bit the caller sets for this cell. For example, a
          // cell entered via direction 0 skips i = 2 and adds bit itsLinkR[0] = 4.
          if ((i + 2) % 4 != theDirection)
          {
            theNeighbor = itsClusterTable[theTestCell].neighbor[i];

            if(0 <= theNeighbor)
            {
              theNeighborSize = TestNeighbor(theNeighbor, theClusterId, theColor, i);

              if(0 < theNeighborSize)
              {
                theCellCount += theNeighborSize;
                itsLinkIndex[theTestCell] += itsLinkN[i];
              }
            }
          }
          else
          {
            // パケットを戻してきた場合
            itsLinkIndex[theTestCell] += itsLinkR[theDirection];
          }
        }
      }
    }
    else if (itsClusterTable[theTestCell].id == theClusterId)
    {
      // 同時判定してきた
      itsLinkIndex[theTestCell] += itsLinkR[theDirection];
      // The -1 keeps the caller from counting this cell again and from setting its own bit toward
      // it.
      theCellCount = -1;
    }

    return theCellCount;
  }

  //-------------------------------------------------
  // テスト対象セルのクラスタフラグを調べてセル数を返す
  public int GetCluster(int theFieldIndex)
  {
    // An empty cell has id -1, so this expects an occupied cell.
    return GetClusterById(itsClusterTable[theFieldIndex].id);
  }

  //-------------------------------------------------
  // テスト対象セルのクラスタフラグを調べてセル数を返す
  public int GetClusterById(int theClusterId)
  {
    for(int i = 0; i < 240; i++)
    {
      // Every cell's flag is rewritten, so the flag array only ever describes the one group asked
      // for.
      itsClusterFlag[i] = (itsClusterTable[i].id == theClusterId);
    }

    // The id is the index of the group's first cell, which is where MakeClusterTable stored the
    // size.
    return itsClusterTable[theClusterId].size;
  }

  //-------------------------------------------------
  // クラスタIDを返す
  public int RefClusterId(int theFieldIndex)
  {
    return itsClusterTable[theFieldIndex].id;
  }
}
