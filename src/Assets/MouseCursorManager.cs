/*
 * Swaps the hardware cursor by index, taking the Windows texture set in a Windows player and the
 * other set elsewhere, and copies the chosen set into a working array on the first SetCursor call.
 * A negative index restores the system cursor.
 */
using UnityEngine;

public class MouseCursorManager : MonoBehaviour {

	[SerializeField]
	private		Texture2D[]				itsCursorM;
	[SerializeField]
	private		Texture2D[]				itsCursorW;
	[SerializeField]
	private		Vector2[]				itsHotspot;
	private		Texture2D[]				itsCursor;
	private		int						itsCursorCount;
	private		int						itsCurrentCursor = -1;
	private readonly	Vector2				itsDefaultHotspot	= new Vector2(0f, 0f);
	private readonly	CursorMode			itsCursorMode		= CursorMode.Auto;

	public void SetCursor(int theCursorIndex) {
		// Setup keys on a count of zero, so an empty array repeats it on every call; itsCursorM's
		// length sets the valid indices, and hotspots are indexed in step.
		if (itsCursorCount == 0) {
			itsCursorCount = itsCursorM.Length;
			itsCursor = new Texture2D[itsCursorCount];
			for (int i = 0; i < itsCursorCount; i++) {
				if (Application.platform == RuntimePlatform.WindowsPlayer) {
					itsCursor[i] = itsCursorW[i];
				} else {
					itsCursor[i] = itsCursorM[i];
				}
			}
		}
		// Only a change of index reaches Cursor.SetCursor; the starting -1 makes a first call with
		// 0 take effect.
		if (theCursorIndex != itsCurrentCursor) {
			itsCurrentCursor = theCursorIndex;
			if (0 <= itsCurrentCursor) {
				Cursor.SetCursor(itsCursor[itsCurrentCursor], itsHotspot[itsCurrentCursor], itsCursorMode);
			} else {
				Cursor.SetCursor(null, itsDefaultHotspot, itsCursorMode);
			}
		}
	}
}
