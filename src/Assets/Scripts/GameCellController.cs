/*
 * Drives one cell of a 20-column field through standby, movement and rest, keeping its grid
 * position and reporting it to the owning GameFieldManager. Commands from the owner start a fall
 * or a slide. The cell first leaves the field and hands the motion to its GameCellMotor, and a
 * coroutine registers it again with CellEnterField once the motor stops. Color, link and highlight
 * values are turned into a sprite by CellSpriteProvider whenever one of them changes. Initialize
 * must run after Awake and before any other method, because it supplies the owner, the sprite
 * provider and the motor positions.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Assertions;

public class GameCellController : MonoBehaviour
{
  private GameFieldManager itsOwner;

  private CellSpriteProvider itsSpriteProvider;
  private GameCellMotor itsMotor;
  private SpriteRenderer itsRenderer;

  private int itsCellIndex;

  private Vector2Int itsPosition;
  private Vector2Int itsInitialPosition;
  private Vector2Int itsStandbyPosition;
  private enum enumCellPhase {INIT, STANDBY, STOP, MOVE};
  /// <summary>
  /// The phase is INIT until Initialize and STANDBY while parked off the field. It is MOVE while
  /// the motor runs and STOP once the cell is registered on the field.
  /// </summary>
  private enumCellPhase itsCellPhase = enumCellPhase.INIT;

  private int itsColorIndex = 0;
  private int itsLinkIndex = 0;
  private int itsHilightState = 0;

	private void Awake()
  {
    itsMotor = GetComponent<GameCellMotor>();
    itsRenderer = GetComponent<SpriteRenderer>();
	}
	
  //-------------------------------------------------
  // セル消去状態
  // (セルの状態をリセットする)
  public void CellReset()
  {
    // This parks the cell without calling CellExitField; CellDelete notifies the owner before
    // calling it.
    itsPosition = itsStandbyPosition;
    itsMotor.CellStandby();
    itsCellPhase = enumCellPhase.STANDBY;
  }

  //-------------------------------------------------
  // セルの削除状態
  public void CellDelete()
  {
    itsOwner.CellExitField(this, itsPosition);
    CellReset();
  }

  //-------------------------------------------------
  // セル落下開始
  // 現在の状態が次の状態までおろす
  // 状態がstandby以外の時は開始できない
  public void CellStart(int theColorSize)
  {
    // Calls in any other phase are ignored, so a cell that is on the field or moving cannot be
    // restarted.
    if (itsCellPhase == enumCellPhase.STANDBY)
    {
      // Random.Range with int bounds excludes the upper bound, so colors run from 0 to
      // theColorSize - 1.
      itsColorIndex = Random.Range(0, theColorSize);
      itsLinkIndex = 0;
      itsHilightState = 0;

      FaceChange();

      // The cell falls from its standby height down to its own initial grid slot.
      itsPosition = itsInitialPosition;
      itsMotor.CellFall(itsPosition);
      itsCellPhase = enumCellPhase.MOVE;

      StartCoroutine(CellMoveSequence());
    }
  }

  //-------------------------------------------------
  //  セルの移動
  public void CellMove(Vector2Int theTargetPosition)
  {
    // 停止状態以外には何もしない
    if (itsCellPhase == enumCellPhase.STOP)
    {
      // Only two moves are accepted: straight to a smaller y in the same column, or to a smaller x
      // in the same row. Any other target, including the current position, is ignored, since the
      // motor only moves toward decreasing coordinates.
      int rtx = theTargetPosition.x;
      int rty = theTargetPosition.y;
      int ptx = itsPosition.x;
      int pty = itsPosition.y;

      // 上方向移動
      if(rtx == ptx && rty < pty)
      {
        // 落下開始
        itsOwner.CellExitField(this, itsPosition);
        // The old position is released from the field before the move, and the new slot is claimed
        // only when CellMoveSequence ends.
        itsPosition = new Vector2Int(ptx, rty);
        itsMotor.CellFall(itsPosition);
        itsCellPhase = enumCellPhase.MOVE;
        StartCoroutine(CellMoveSequence());
      }
      else
      // 左方向移動
      if (rty == pty && rtx < ptx)
      {
        // スライド開始
        itsOwner.CellExitField(this, itsPosition);
        itsPosition = new Vector2Int(rtx, pty);
        itsMotor.CellSkid(itsPosition);
        itsCellPhase = enumCellPhase.MOVE;
        StartCoroutine(CellMoveSequence());
      }
    }
  }

  //-------------------------------------------------
  // 移動停止のタイミングを待つ
  // (移動停止になったのでフィールドに登録)
  private IEnumerator CellMoveSequence()
  {
    // The cell stays in MOVE for at least 0.1 s and then polls the motor every 0.08 s. Only after
    // the motor reports STOP does the phase change and the owner receive the new position and
    // color.
    yield return new WaitForSeconds(0.1f);

    while(itsMotor.RefBusy())
    {
      yield return new WaitForSeconds(0.08f);
    }

    itsCellPhase = enumCellPhase.STOP;
    itsOwner.CellEnterField(this, itsPosition, itsColorIndex);
  }
	
  //-------------------------------------------------
  // 初期化
  public void Initialize(
    GameFieldManager theOwner, int theIndex,
    CellSpriteProvider theSpriteProvider)
  {
    itsOwner = theOwner;
    itsCellIndex = theIndex;
    itsSpriteProvider = theSpriteProvider;
    // Cells are numbered row by row, 20 per row; index 45 gives initial slot (5, 2) and standby
    // slot (5, 12).
    itsInitialPosition = new Vector2Int(theIndex % 20, theIndex / 20);
    itsStandbyPosition = new Vector2Int(theIndex % 20, 12);
    itsPosition = itsStandbyPosition;
    // The motor needs the initial slot before CellStandby, which moves the transform to the
    // standby point derived from that slot.
    itsMotor.SetInitialPosition(itsInitialPosition);
    itsMotor.CellStandby();
    itsCellPhase = enumCellPhase.STANDBY;
  }
	
  //-------------------------------------------------
  // 接続情報を記録
  public void SetLink(int theValue)
  {
    itsLinkIndex = theValue;
    FaceChange();
  }

  //-------------------------------------------------
  // 光らせる(状態値を代入)
  public void SetHilight(int theValue)
  {
    itsHilightState = theValue;
    FaceChange();
  }

  //-------------------------------------------------
  // 実行状態を返す
  public bool RefBusy()
  {
    return (itsCellPhase == enumCellPhase.MOVE);
  }

  //-------------------------------------------------
  // マウスが乗った
  public void MouseEnter()
  {
    itsOwner.CellMouseEnter(this, itsPosition);
  }

  //-------------------------------------------------
  // マウスが離れた
  public void MouseExit()
  {
    itsOwner.CellMouseExit(this, itsPosition);
  }

  //-------------------------------------------------
  // マウスでクリック
  public void MouseClick(int theButton)
  {
    // The button number is not passed on, so every button reports the same click.
    itsOwner.CellClickField(this, itsPosition);
  }

  //-------------------------------------------------
  // 見た目の変更
  // 色を変更する
  public void FaceChange()
  {
    // The highlight state is passed as the provider's phase argument.
    itsRenderer.sprite =
      itsSpriteProvider.GetCellSprite(itsColorIndex, itsLinkIndex, itsHilightState);
  }
}
