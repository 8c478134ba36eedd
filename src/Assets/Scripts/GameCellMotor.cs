/*
 * Moves a cell's transform between world positions derived from grid slots, one axis at a time.
 * CellFall and CellSkid set a target and a phase. Update then steps the transform at 12.5 units
 * per second toward a smaller y or a smaller x, and snaps it onto the target once it gets there.
 * SetInitialPosition must run before CellStandby, because the standby point is computed from the
 * initial slot.
 */
using UnityEngine;

// セルオブジェクトが持つモーター
public class GameCellMotor : MonoBehaviour
{
  /// <summary>
  /// Grid slot (0, 0) maps to world (-9.5, -4) and slot (19, 11) to (9.5, 7), so each slot is one
  /// unit wide.
  /// </summary>
  private static readonly Vector2 itsPositionOffset = new Vector2(-9.5f, -4.0f);

  private Transform itsTransform;
  private Vector3 itsCurrentPosition;

  private Vector2 itsStandbyPosition;
  private Vector2 itsInitialPosition;
  private Vector2 itsTargetPosition;
  private float itsMoveTarget;
  private float itsMovePosition;

  private enum enumMotorPhase {INIT, STOP, FALL, SKID};
  private enumMotorPhase itsMotorPhase = enumMotorPhase.INIT;

	//-------------------------------------------------
  private void Awake()
  {
    itsTransform = transform;
    itsCurrentPosition = itsTransform.position;
	}

  //-------------------------------------------------
  private void Update()
  {
    switch (itsMotorPhase)
    {
    case enumMotorPhase.FALL:
      // The position only decreases. Once it reaches or passes the target, the whole target, x
      // included, is set and the phase ends; a target at or above the start is reached on the
      // first frame.
      itsMovePosition -= Time.deltaTime * 12.5f;
     
      if (itsMoveTarget < itsMovePosition)
      {
        itsCurrentPosition.y = itsMovePosition;
      }
      else
      {
        // Assigning the Vector2 target to this Vector3 sets z to 0.
        itsCurrentPosition = itsTargetPosition;
        itsMotorPhase = enumMotorPhase.STOP;
      }

      itsTransform.position = itsCurrentPosition;
      break;

    case enumMotorPhase.SKID:
      itsMovePosition -= Time.deltaTime * 12.5f;

      if (itsMoveTarget < itsMovePosition)
      {
        itsCurrentPosition.x = itsMovePosition;
      }
      else
      {
        itsCurrentPosition = itsTargetPosition;
        itsMotorPhase = enumMotorPhase.STOP;
      }

      itsTransform.position = itsCurrentPosition;
      break;
    }
  }

  //-------------------------------------------------
  // 待機状態になる
  public void CellStandby()
  {
    itsTargetPosition = itsStandbyPosition;
    itsCurrentPosition = itsTargetPosition;
    itsTransform.position = itsCurrentPosition;
    itsMotorPhase = enumMotorPhase.STOP;
  }

  //-------------------------------------------------
  // 落下開始
  // theTargetPosition 落下停止座標
  public void CellFall(Vector2Int theTargetPosition)
  {
    // Ignored while a move is running or before the first CellStandby, because the phase is not
    // STOP then.
    if(itsMotorPhase == enumMotorPhase.STOP)
    {
      itsTargetPosition = theTargetPosition + itsPositionOffset;
      itsMoveTarget = itsTargetPosition.y;
      itsMovePosition = itsTransform.position.y;
      itsMotorPhase = enumMotorPhase.FALL;
    }
  }

  //-------------------------------------------------
  // スライド開始
  // theTargetPosition スライド停止座標
  public void CellSkid(Vector2Int theTargetPosition)
  {
    if (itsMotorPhase == enumMotorPhase.STOP)
    {
      itsTargetPosition = theTargetPosition + itsPositionOffset;
      itsMoveTarget = itsTargetPosition.x;
      itsMovePosition = itsTransform.position.x;
      itsMotorPhase = enumMotorPhase.SKID;
    }
  }

  //-------------------------------------------------
  // 初期位置を代入
  public void SetInitialPosition(Vector2Int theValue)
  {
    itsInitialPosition = theValue + itsPositionOffset;
    // The standby point is 12.5 units above the slot plus a tenth of the slot's world y. For
    // example, slot (5, 2) has world y -2, so its standby y is -2 + 12.5 - 0.2 = 10.3.
    itsStandbyPosition =
      itsInitialPosition + new Vector2(0, 12.5f + (itsInitialPosition.y * 0.1f));
  }

  //-------------------------------------------------
  //  移動中
  public bool RefBusy()
  {
    // INIT also counts as busy, so a motor that was never put on standby reports itself busy.
    return (itsMotorPhase != enumMotorPhase.STOP);
  }
}
