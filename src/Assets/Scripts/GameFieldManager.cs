/*
 * Runs the play field for a game in which clusters of same-coloured cells are removed. It creates
 * 240 cell objects once and records which cell and colour sits in each slot of a 20-column by
 * 12-row table, indexed y*20+x. Each game is driven as a phase machine. Cells report back through
 * CellEnterField, CellExitField and the mouse callbacks. A click on a cluster of two or more
 * deletes it and starts GameMoveSequence, which lets columns fall toward row 0, slides columns
 * left and then re-analyses the field. The colour, link and cluster-flag arrays are shared with
 * GameClusterManager. Scores go to GameScoreManager.
 */
using UnityEngine;
using System.Collections;

public class GameFieldManager : MonoBehaviour
{
    [SerializeField]
    private GameObject itsGameCell;

    [SerializeField]
    private AudioClip itsDeleteSndClip;
    [SerializeField]
    private float itsDeleteSndVolume1;
    [SerializeField]
    private float itsDeleteSndVolume2;

    [SerializeField]
    private AudioClip itsTouchSndClip;
    [SerializeField]
    private float itsTouchSndVolume1;
    [SerializeField]
    private float itsTouchSndVolume2;

    [SerializeField]
    private AudioClip itsClearSndClip;
    [SerializeField]
    private float itsClearSndVolume;

    [SerializeField]
    private AudioClip itsDeadendSndClip;
    [SerializeField]
    private float itsDeadendSndVolume;

    // フィールド座標セル参照テーブル
    private GameCellController[] itsCellInstance = new GameCellController[240];

    // フィールド状態セル参照テーブル
    private GameCellController[] itsFieldTable = new GameCellController[240];

    // フィールド状態色テーブル
    private int[] itsFieldColor = new int[240];

    // フィールドリンク状態テーブル
    private int[] itsLinkIndex = new int[240];

    // フィールドクラスタテーブル
    private bool[] itsClusterFlag = new bool[240];

    /// <summary>
    /// Sprite source handed to every cell in Start; also asked for the field sprite and the
    /// congrats sprite.
    /// </summary>
    private CellSpriteProvider itsSpriteProvider;
    private SpriteRenderer itsRenderer;
    private SpriteRenderer itsCongratsRenderer;

    private AudioSource itsAudio;
    private GameClusterManager itsClusterManager;
    private GameScoreManager itsScoreManager;

    /// <summary>
    /// Child object named FieldGuard. It is activated when a deleting click or an abort from WAIT
    /// leaves the WAIT phase. It is deactivated only when a start or move sequence ends with play
    /// still possible.
    /// </summary>
    private GameObject itsFieldGuard;

    private enum enumFieldPhase
    {
        INIT,       // 初期化済
        STANDBY,    // 操作待機中
        START,      // ゲームスタートシーケンス中
        WAIT,       // プレイヤー操作待機中
        MOVE,       // ピースの移動シーケンス中
        FALL,       // ピースの落下シーケンス中
        SKID,       // ピースのスキッドシーケンス中
        QUIT,       // ゲーム終了シーケンス中
    }
    /// <summary>
    /// RefBusy reports busy for every phase except STANDBY. GameStart acts only in STANDBY, and
    /// GameAbort acts only in WAIT or a running sequence.
    /// </summary>
    private enumFieldPhase itsFieldPhase;

    private enum enumFieldStatus
    {
        NONE,       // 結果未到達
        DEADEND,    // 手詰まり終了
        CLEAR,      // クリア終了
    }
    /// <summary>
    /// Outcome of the last finished game, set by FieldTest. GameStart reads it to choose the
    /// sprite, then resets it to NONE.
    /// </summary>
    private enumFieldStatus itsFieldStatus;

    // フィールドエリア
    private int itsFieldWidth = 20;
    /// <summary>
    /// Only rows 0 to itsFieldHeight-1 of the 12-row tables are used.
    /// </summary>
    private int itsFieldHeight = 12;
    /// <summary>
    /// The tables stay 20 wide, so the active columns are centred. Width 16 gives itsFieldLeft 2
    /// and itsFieldRight 18, which means columns 2 to 17 are used.
    /// </summary>
    private int itsFieldLeft { get { return (20 - itsFieldWidth) / 2; } }
    private int itsFieldRight { get { return itsFieldLeft + itsFieldWidth; } }
    /// <summary>
    /// Colour count for the next game; GameStart keeps it between 3 and 5.
    /// </summary>
    private int itsColorSize = 5;

    /// <summary>
    /// Volume step per extra cell or touch: one tenth of the range between the two serialized
    /// volumes, filled in Awake.
    /// </summary>
    private float itsDeleteSndVolumeD;
    private float itsTouchSndVolumeD;
    /// <summary>
    /// Number of successful CellEnterField calls since the last LateUpdate, which turns them into a
    /// single touch sound.
    /// </summary>
    private int itsTouchCount;

    /// <summary>
    /// Cluster ids entered and left by the mouse during this frame. The value -1 means no event,
    /// and LateUpdate resets both after use.
    /// </summary>
    private int itsClusterInId = -1;
    private int itsClusterOutId = -1;

    /// <summary>
    /// Caches the sibling components used below and derives the two volume steps from the inspector
    /// values.
    /// </summary>
    private void Awake()
    {
        itsSpriteProvider = GetComponent<CellSpriteProvider>();
        itsRenderer = GetComponent<SpriteRenderer>();
        itsAudio = GetComponent<AudioSource>();
        itsClusterManager = GetComponent<GameClusterManager>();
        itsScoreManager = GetComponent<GameScoreManager>();

        // With volumes 0.2 and 0.7 the step is 0.05, so clusters of 2 to 12 cells map evenly from
        // 0.2 to 0.7.
        itsDeleteSndVolumeD = (itsDeleteSndVolume2 - itsDeleteSndVolume1) * 0.1f;
        itsTouchSndVolumeD = (itsTouchSndVolume2 - itsTouchSndVolume1) * 0.1f;
    }

    /// <summary>
    /// All 240 cells are built once, including those outside the active area, so every later loop
    /// can index the full table. Each cell receives its slot number i.
    /// </summary>
    private void Start()
    {
        Transform theFieldParent = transform;
        // Transform.Find with a plain name searches direct children only.
        itsFieldGuard = theFieldParent.Find("FieldGuard").gameObject;

        // フィールドセルオブジェクトの生成
        GameObject theCellObject;
        GameCellController theCellController;
        int i;
        for (i = 0; i < 240; i++)
        {
            theCellObject = Instantiate(itsGameCell);
            theCellObject.name = "GameCell" + i.ToString("D3");
            theCellObject.transform.parent = theFieldParent;

            theCellController = theCellObject.GetComponent<GameCellController>();
            theCellController.Initialize(this, i, itsSpriteProvider);

            itsCellInstance[i] = theCellController;
            itsFieldTable[i] = null;
            itsFieldColor[i] = -1;
        }

        // The three arrays are passed as references, so the cluster manager works on the same
        // tables that this class reads and writes.
        itsClusterManager.Setup(itsFieldColor, itsLinkIndex, itsClusterFlag);

        itsCongratsRenderer = theFieldParent.Find("CongratsDisplay").GetComponent<SpriteRenderer>();
        itsCongratsRenderer.enabled = false;
        // The display stays hidden until a clear. The sprite may be null, a case that the clear
        // path and FaceChange both check.
        itsCongratsRenderer.sprite = itsSpriteProvider.GetCongratsSprite();

        // GameStart requires STANDBY, so games can only begin from this point on.
        itsFieldPhase = enumFieldPhase.STANDBY;
    }

    /// <summary>
    /// Runs after every Update, so touch sounds and mouse enter/exit events from all cells in this
    /// frame are handled together.
    /// </summary>
    private void LateUpdate()
    {
        // SE再生
        if (0 < itsTouchCount)
        {
            // Volume rises one step per touch beyond the first. One touch gives
            // itsTouchSndVolume1; 11 or more give itsTouchSndVolume2.
            float theVolume = itsTouchSndVolume1 + itsTouchSndVolumeD * Mathf.Clamp(itsTouchCount - 1, 0, 10);
            itsAudio.PlayOneShot(itsTouchSndClip, theVolume);

            // カウンタークリア
            itsTouchCount = 0;
        }

        // クラスタハイライトの制御
        if (itsClusterInId != itsClusterOutId)
        {
            int i;
            // Only an entry happened this frame. A cluster query returning 1 or less means a lone
            // cell, which is not highlighted.
            if (itsClusterOutId < 0)
            {
                if (1 < itsClusterManager.GetClusterById(itsClusterInId))
                {
                    for (i = 0; i < 240; i++)
                    {
                        if (itsClusterFlag[i])
                        {
                            itsFieldTable[i].SetHilight(1);
                        }
                    }
                    StartHilight();
                }
            }
            else if (itsClusterInId < 0)
            {
                if (1 < itsClusterManager.GetClusterById(itsClusterOutId))
                {
                    StopHilight();
                    for (i = 0; i < 240; i++)
                    {
                        if (itsClusterFlag[i])
                        {
                            itsFieldTable[i].SetHilight(0);
                        }
                    }
                }
            }
            else
            {
                // The mouse moved from one cluster to another. The old cluster is stopped and
                // un-highlighted before the new cluster is queried, because both passes read the
                // one itsClusterFlag table.
                if (1 < itsClusterManager.GetClusterById(itsClusterOutId))
                {
                    StopHilight();
                    for (i = 0; i < 240; i++)
                    {
                        if (itsClusterFlag[i])
                        {
                            itsFieldTable[i].SetHilight(0);
                        }
                    }
                }
                if (1 < itsClusterManager.GetClusterById(itsClusterInId))
                {
                    for (i = 0; i < 240; i++)
                    {
                        if (itsClusterFlag[i])
                        {
                            itsFieldTable[i].SetHilight(1);
                        }
                    }
                    StartHilight();
                }
            }
        }

        // Both ids are reset every frame, so each event is acted on only once.
        itsClusterInId = -1;
        itsClusterOutId = -1;
    }

    // クラスタハイライト処理
    void StartHilight()
    {
        // A running blink is stopped before a new one starts, so two coroutines never toggle the
        // same cells.
        if (itsHilightCoroutine != null)
        {
            StopCoroutine(itsHilightCoroutine);
        }
        itsHilightCoroutine = StartCoroutine(HilightSequence());
    }
    void StopHilight()
    {
        if (itsHilightCoroutine != null)
        {
            StopCoroutine(itsHilightCoroutine);
        }
    }
    Coroutine itsHilightCoroutine = null;
    /// <summary>
    /// Blinks the flagged cells. After 0.1 s it sets highlight 2, then alternates between 1 and 2
    /// every 0.25 s until stopped. It rereads itsClusterFlag on each pass.
    /// </summary>
    IEnumerator HilightSequence()
    {
        int theHilightIndex = 1;
        yield return new WaitForSeconds(0.1f);
        while (true)
        {
            theHilightIndex = (theHilightIndex == 1) ? 2 : 1;
            for (int i = 0; i < 240; i++)
            {
                if (itsClusterFlag[i])
                {
                    itsFieldTable[i].SetHilight(theHilightIndex);
                }
            }
            yield return new WaitForSeconds(0.25f);
        }
    }

    // ゲームスタート
    public void GameStart()
    {
        if (itsFieldPhase == enumFieldPhase.STANDBY)
        {
            // The preference packs width, height and colour count as W*1000 + H*10 + C. The
            // default 20125 gives 20, 12 and 5; the value 16104 would give 16, 10 and 4.
            int theGameSizeValue = PlayerPrefs.GetInt("UserPrefs_GameSize", 20125);

            // ゲームフィールドサイズ
            int theGameSizeW = Mathf.Clamp(theGameSizeValue / 1000, 8, 20);
            // Width is clamped to 8–20 and height to 8–12.
            int theGameSizeH = Mathf.Clamp(theGameSizeValue / 10 % 100, 8, 12);
            if (theGameSizeW != itsFieldWidth || theGameSizeH != itsFieldHeight)
            {
                itsFieldWidth = theGameSizeW;
                itsFieldHeight = theGameSizeH;
                // Only the field sprite's width follows the setting; its height stays 12.
                itsRenderer.size = new Vector2(itsFieldWidth, 12);
            }

            // ゲームカラーサイズ
            itsColorSize = Mathf.Clamp(theGameSizeValue % 10, 3, 5);

            // スコアマネージャスタート
            itsScoreManager.GameStart(itsFieldWidth, itsFieldHeight, itsColorSize);

            // スプライト更新
            if (itsFieldStatus != enumFieldStatus.DEADEND)
            {
                // After a clear the field shows the cleared sprite, so it is put back here. A dead
                // end never changes the sprite, so that case is skipped.
                itsRenderer.sprite = itsSpriteProvider.GetFieldSprite(false);
            }

            // フィールドフェーズ更新
            itsFieldPhase = enumFieldPhase.START;
            itsFieldStatus = enumFieldStatus.NONE;

            // The phase is already START when the coroutine begins, so an abort during the opening
            // is recorded as a request.
            StartCoroutine(GameStartSequence());
        }
    }
    /// <summary>
    /// Opening sequence: starts the active cells, waits until no cell is busy, then analyses the
    /// field.
    /// </summary>
    private IEnumerator GameStartSequence()
    {
        bool theBusyFlag = true;

        // A request left over from an earlier game is cleared before this game starts.
        itsAbortRequest = false;

        yield return new WaitForSeconds(0.1f);

        // オープニングアニメーションの開
        int i, j;
        for (j = 0; j < itsFieldHeight; j++)
        {
            for (i = itsFieldLeft; i < itsFieldRight; i++)
            {
                // Each cell receives the colour count. Cells outside the active area are not
                // started.
                itsCellInstance[j * 20 + i].CellStart(itsColorSize);
            }
        }
        yield return new WaitForSeconds(0.9f);

        // 全セルのシーケンス終了まで待機
        while (theBusyFlag)
        {
            // Polls all 240 cells every 0.1 s. The loop ends on the first poll that finds no cell
            // busy.
            theBusyFlag = false;
            foreach (GameCellController theCell in itsCellInstance)
            {
                if (theCell.RefBusy())
                {
                    theBusyFlag = true;
                    break;
                }
            }
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.1f);

        // If the dealt field has no cluster at all, FieldTest ends the game and the phase returns
        // to STANDBY.
        if (FieldTest())
        {
            // 中断リクエスト判定
            if (itsAbortRequest)
            {
                // The abort flag is consulted only when the game would otherwise continue. A field
                // that has ended on its own goes to the else branch instead.
                itsFieldPhase = enumFieldPhase.STANDBY;
                itsScoreManager.GameAbort();
            }
            else
            {
                // 操作可能状態
                itsFieldPhase = enumFieldPhase.WAIT;
                itsFieldGuard.SetActive(false);
            }
        }
        else
        {
            itsFieldPhase = enumFieldPhase.STANDBY;
        }
    }

    // 移動シーケンス
    IEnumerator GameMoveSequence()
    {
        // シーケンス間のガーベージコレクションを途中まで実行
        UnityEngine.Scripting.GarbageCollector.CollectIncremental(5000000UL);

        // Runs after a deleting click: cells fall, then columns skid, each step waited out, and
        // then the field is analysed. The garbage collection just before this wait is limited to
        // 5,000,000 ns, about 5 ms.
        yield return new WaitForSeconds(0.2f);

        bool theBusyFlag;

        // 落下テスト
        if (FallTest())
        {
            // The phase is FALL while cells are moving and returns to MOVE afterwards.
            itsFieldPhase = enumFieldPhase.FALL;
            theBusyFlag = true;
            // One frame passes before LinkUpdate rebuilds the cluster table.
            yield return null;

            // フィールドリンク状態テーブル更新
            LinkUpdate();

            // 全セルのシーケンス終了まで待機
            while (theBusyFlag)
            {
                theBusyFlag = false;
                foreach (GameCellController theCell in itsCellInstance)
                {
                    if (theCell.RefBusy())
                    {
                        theBusyFlag = true;
                        break;
                    }
                }
                yield return null;
            }

            itsFieldPhase = enumFieldPhase.MOVE;

            yield return new WaitForSeconds(0.1f);
        }

        // すべりテスト
        if (SkidTest())
        {
            // Skid must come after fall, because SkidTest treats a column as empty when its row 0
            // slot is empty. That only holds once cells have fallen.
            itsFieldPhase = enumFieldPhase.SKID;
            theBusyFlag = true;
            yield return null;

            // フィールドリンク状態テーブル更新
            LinkUpdate();

            // 全セルのシーケンス終了まで待機
            while (theBusyFlag)
            {
                theBusyFlag = false;
                foreach (GameCellController theCell in itsCellInstance)
                {
                    if (theCell.RefBusy())
                    {
                        theBusyFlag = true;
                        break;
                    }
                }
                yield return null;
            }

            itsFieldPhase = enumFieldPhase.MOVE;

            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.1f);

        // The end logic matches the opening sequence, except that a finished game also plays a
        // result sound and may show the congrats display.
        if (FieldTest())
        {
            // 中断リクエスト判定
            if (itsAbortRequest)
            {
                itsFieldPhase = enumFieldPhase.STANDBY;
                itsScoreManager.GameAbort();
            }
            else
            {
                // 操作可能状態
                itsFieldPhase = enumFieldPhase.WAIT;
                itsFieldGuard.SetActive(false);
            }
        }
        else
        {
            // 待機状態に移行
            itsFieldPhase = enumFieldPhase.STANDBY;

            // ゲームステータスによる効果音とスプライトテクスチャの切り替え
            if (itsFieldStatus == enumFieldStatus.CLEAR)
            {
                // 完了
                itsAudio.PlayOneShot(itsClearSndClip, itsClearSndVolume);
                // The cleared sprite stays until the next GameStart resets it. The congrats
                // display appears only if the provider supplied a sprite.
                itsRenderer.sprite = itsSpriteProvider.GetFieldSprite(true);
                if (itsCongratsRenderer.sprite)
                {
                    itsCongratsRenderer.enabled = true;
                }
            }
            else
            {
                // 手詰まり
                itsAudio.PlayOneShot(itsDeadendSndClip, itsDeadendSndVolume);
            }
        }
    }

    // 落下テスト
    bool FallTest()
    {
        // Compacts each column toward row 0, with k as the next free row. In a column with cells
        // in rows 0, 2 and 3, row 0 stays, row 2 moves to 1 and row 3 moves to 2. Returns true if
        // any cell was told to move.
        bool theActionFlag = false;

        int i, j, k;
        for (i = itsFieldLeft; i < itsFieldRight; i++)
        {
            k = 0;
            for (j = 0; j < itsFieldHeight; j++)
            {
                int n = j * 20 + i;

                if (itsFieldTable[n])
                {
                    // セルが残っていたら再配置
                    if (j != k)
                    {
                        // 該当要素のリンク状態をリセットして移動
                        itsFieldTable[n].SetLink(0);
                        // The link display is cleared before the move; LinkUpdate sets it again
                        // afterwards.
                        itsFieldTable[n].CellMove(new Vector2Int(i, k));
                        theActionFlag = true;
                    }
                    k++;
                }
            }
        }

        return theActionFlag;
    }

    // すべりテスト
    bool SkidTest()
    {
        // Compacts columns to the left, with iSet as the next free column counted from
        // itsFieldLeft. If the left edge is 0 and only columns 0 and 2 hold cells, column 2 moves
        // to column 1.
        bool theActionFlag = false;

        int i, j;
        int iSet = itsFieldLeft;
        for (i = itsFieldLeft; i < itsFieldRight; i++)
        {
            // A column counts as filled when its row 0 slot holds a cell.
            if (itsFieldTable[i])
            {
                // セルが残っていたら再配置
                if (i != iSet)
                {
                    // 要素中にブランクがなければすべり移動
                    for (j = 0; j < itsFieldHeight; j++)
                    {
                        int n = j * 20 + i;

                        // A column is moved only up to its first empty slot. After falling, there
                        // are no gaps below the top cell.
                        if (!itsFieldTable[n])
                        {
                            break;
                        }

                        // 該当要素のリンク状態をリセットして移動
                        itsFieldTable[n].SetLink(0);
                        itsFieldTable[n].CellMove(new Vector2Int(iSet, j));
                    }

                    theActionFlag = true;
                }
                iSet++;
            }
        }

        return theActionFlag;
    }

    // フィールド解析
    bool FieldTest()
    {
        // フィールドリンク状態テーブル更新
        int theRemainCell = 0;
        // The returned group count decides whether play continues. The link indexes found in
        // itsLinkIndex are passed to every occupied cell.
        int theGroupCount = itsClusterManager.MakeClusterTable();

        // フィールドリンク状態テーブルの更新
        for (int i = 0; i < 240; i++)
        {
            if (itsFieldTable[i])
            {
                itsFieldTable[i].SetLink(itsLinkIndex[i]);

                // 残りセル数カウント
                theRemainCell++;
            }
        }

        // クラスタが存在しているならゲーム続行
        if (0 < theGroupCount)
        {
            // At least one cluster remains, so play continues.
            return true;
        }

        // 消せるピースがなくなっているので、ゲーム終了処理を実施
        itsFieldStatus = (0 < theRemainCell) ? enumFieldStatus.DEADEND : enumFieldStatus.CLEAR;
        // The status is CLEAR only when no cell remains, otherwise DEADEND. The score manager
        // compares theRemainCell with its own count.
        itsScoreManager.GameEnd(theRemainCell);

        return false;
    }

    // フィールドリンク状態テーブルの更新
    void LinkUpdate()
    {
        // フィールドリンク状態テーブル更新
        itsClusterManager.MakeClusterTable();

        // フィールドリンク状態テーブルの更新
        for (int i = 0; i < 240; i++)
        {
            // Same update as in FieldTest, but without counting cells or ending the game; used
            // while cells are settling.
            if (itsFieldTable[i])
            {
                itsFieldTable[i].SetLink(itsLinkIndex[i]);
            }
        }
    }

    // フィールドリセット
    public void FieldReset()
    {
        // Empties every cell and table and hides the congrats display. itsFieldStatus is kept, so
        // GameStart still knows how the last game ended.
        for (int i = 0; i < 240; i++)
        {
            itsCellInstance[i].CellReset();
            itsFieldTable[i] = null;
            itsFieldColor[i] = -1;
        }

        if (itsCongratsRenderer.enabled)
        {
            itsCongratsRenderer.enabled = false;
        }

        itsFieldPhase = enumFieldPhase.STANDBY;
    }

    // ゲームの中断処理
    bool itsAbortRequest = false;
    /// <summary>
    /// From WAIT the abort takes effect at once. During a running sequence it is only flagged, and
    /// the sequence applies it if it ends in a playable state. INIT, STANDBY and QUIT ignore it.
    /// </summary>
    public void GameAbort()
    {
        switch (itsFieldPhase)
        {
            case enumFieldPhase.WAIT:
                itsFieldGuard.SetActive(true);
                itsFieldPhase = enumFieldPhase.STANDBY;
                itsScoreManager.GameAbort();
                break;
            case enumFieldPhase.START:
            case enumFieldPhase.MOVE:
            case enumFieldPhase.FALL:
            case enumFieldPhase.SKID:
                itsAbortRequest = true;
                break;
            default:
                break;
        }
    }

    // フィールド状態テーブル更新
    public void CellEnterField(GameCellController theCell, Vector2Int thePosition, int theColor)
    {
        // Slot index from the grid position at 20 slots per row, so (3, 2) gives 43.
        int i = thePosition.y * 20 + thePosition.x;

        // An occupied slot is left unchanged and the conflict is only logged, so the first cell to
        // enter keeps the slot.
        if (!itsFieldTable[i])
        {
            itsFieldTable[i] = theCell;
            itsFieldColor[i] = theColor;
            // Each successful entry adds to the count that LateUpdate turns into one sound per
            // frame.
            itsTouchCount++;
        }
        else
        {
            print("Field table conflict");
        }
    }

    // フィールド状態テーブル更新
    public void CellExitField(GameCellController theCell, Vector2Int thePosition)
    {
        int i = thePosition.y * 20 + thePosition.x;

        // Only the cell recorded in that slot can clear it.
        if (itsFieldTable[i] == theCell)
        {
            itsFieldTable[i] = null;
            itsFieldColor[i] = -1;
        }
        else
        {
            print("Field table corruption");
        }
    }

    // イベントハンドラ
    public void CellClickField(GameCellController theCell, Vector2Int thePosition)
    {
        int theClusterSize;

        int i = thePosition.y * 20 + thePosition.x;

        if (itsFieldTable[i] == theCell)
        {
            // クラスタの消去
            theClusterSize = itsClusterManager.GetCluster(i);
            // The size of the clicked cell's cluster is returned here, and its members are then
            // read from itsClusterFlag. A lone cell is ignored.
            if (1 < theClusterSize)
            {
                // The guard goes up and the phase leaves WAIT before cells are deleted. Pending
                // mouse events are discarded below so that LateUpdate does not highlight the
                // removed cluster again.
                itsFieldGuard.SetActive(true);

                StopHilight();

                itsFieldPhase = enumFieldPhase.MOVE;

                // セルのオブジェクトの探索・消去・フィールドテーブルの更新
                int j;
                for (j = 0; j < 240; j++)
                {
                    if (itsClusterFlag[j])
                    {
                        // 要素のオブジェクトを消去
                        itsFieldTable[j].CellDelete();
                    }
                }

                // 消去音を再生
                float theVolume = itsDeleteSndVolume1 + itsDeleteSndVolumeD * Mathf.Clamp(theClusterSize - 2, 0, 10);
                // Deleting 2 cells plays at itsDeleteSndVolume1. Each extra cell adds one step,
                // reaching itsDeleteSndVolume2 at 12 cells.
                itsAudio.PlayOneShot(itsDeleteSndClip, theVolume);

                // スコアの設定
                itsScoreManager.CellDelete(theClusterSize);

                // クラスタ移動判定を破棄
                itsClusterInId = -1;
                itsClusterOutId = -1;

                StartCoroutine(GameMoveSequence());
            }
        }
        else
        {
            print("Field table corruption");
        }
    }

    public void CellMouseEnter(GameCellController theCell, Vector2Int thePosition)
    {
        int i = thePosition.y * 20 + thePosition.x;

        // The id is looked up for this slot; LateUpdate decides whether that cluster gets
        // highlighted.
        if (itsFieldTable[i] == theCell)
        {
            // クラスタIDの記録：クリック可能クラスタに移動した
            itsClusterInId = itsClusterManager.RefClusterId(i);
        }
        else
        {
            print("Field table corruption");
        }

    }

    public void CellMouseExit(GameCellController theCell, Vector2Int thePosition)
    {
        int i = thePosition.y;
        // Rows above 11 fall outside the table and are ignored without a log. CellMouseEnter has
        // no such check.
        if (i <= 11)
        {
            int n = i * 20 + thePosition.x;

            if (itsFieldTable[n] == theCell)
            {
                // クラスタIDの記録：クリック可能クラスタを離れた
                itsClusterOutId = itsClusterManager.RefClusterId(n);
            }
            else
            {
                print("Field table corruption");
            }
        }
    }

    /// <summary>
    /// QUIT counts as busy for RefBusy, and both GameStart and GameAbort ignore it.
    /// </summary>
    public void GameQuit()
    {
        itsFieldPhase = enumFieldPhase.QUIT;
        itsRenderer.enabled = false;
        itsScoreManager.GameQuit();
    }

    /// <summary>
    /// Reloads the field and congrats sprites from the provider, keeping the cleared look if the
    /// last game was a clear. A missing congrats sprite also hides the display.
    /// </summary>
    public void FaceChange()
    {
        itsRenderer.sprite = itsSpriteProvider.GetFieldSprite(itsFieldStatus == enumFieldStatus.CLEAR);

        Sprite theCongratsSprite = itsSpriteProvider.GetCongratsSprite();

        itsCongratsRenderer.sprite = theCongratsSprite;
        if (!theCongratsSprite)
        {
            if (itsCongratsRenderer.enabled)
            {
                itsCongratsRenderer.enabled = false;
            }
        }
    }

    /// <summary>
    /// Counts the remaining cells of each colour. Empty slots hold -1 and are skipped, and colours
    /// must lie between 0 and 4.
    /// </summary>
    public int[] GetColorCount()
    {
        int[] theColorCount = new int[5];

        int i;
        for (i = 0; i < 240; i++)
        {
            if (0 <= itsFieldColor[i])
            {
                theColorCount[itsFieldColor[i]]++;
            }
        }

        return theColorCount;
    }

    public bool RefClearStatus() { return itsFieldStatus == enumFieldStatus.CLEAR; }
    /// <summary>
    /// Busy means any phase except STANDBY: a game in progress, a sequence still running, or QUIT.
    /// </summary>
    public bool RefBusy() { return itsFieldPhase != enumFieldPhase.STANDBY; }
}
