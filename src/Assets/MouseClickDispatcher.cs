/*
 * Each frame while active, finds the MouseClickReceiver under the mouse, trying enabled 2D cameras
 * first and then 3D cameras, and drives it through enter, stay, click and hold calls. Clicks are
 * sent as button 0 or 1, plus 10 for a quick repeat at almost the same spot. The receiver's target
 * type goes through SetTargetType, which updates the cursor and the listener only on change.
 * Nothing is dispatched until SetActive(true).
 */
using UnityEngine;

public class MouseClickDispatcher : MonoBehaviour {

	[SerializeField]
	private		Camera[]				itsCamera2D;
	[SerializeField]
	private		Camera[]				itsCamera3D;
	[SerializeField]
	private		bool					isStayMessageEnable;		// MouseOverを伝えたいとき
	[SerializeField]
	private		bool					isHoldMessageEnable;		// Called something while the mouse was held down.
	[SerializeField]
	private		MouseCursorManager		itsMouseCursorManager;

	private		MouseClickReceiver		itsCurrentReceiver;
	private		float					itsMouseTime;
	private		MouseClickReceiver		itsHoldReceiver;
	private		int						itsCameraCount2D;
	private		int						itsCameraCount3D;
	/// <summary>
	/// -1 matches no real type, so the SetTargetType(0) in Start always reaches the cursor and
	/// listener once.
	/// </summary>
	private		int						itsTargetType		= -1;
	private		Vector3					itsMousePosition	= new Vector3(-1f, -1f, 0f);
	/// <summary>
	/// Set by a click on the current receiver and cleared whenever the receiver changes, so a
	/// repeat needs both clicks on the same receiver.
	/// </summary>
	private		bool					itsStayFlag;
	/// <summary>
	/// Code of the last click including any +10 offset, or -1 when no hold is tracked.
	/// </summary>
	private		int						itsHoldButton		= -1;
	private		bool					isActive;
	private readonly	Rect			itsUnitRect			= new Rect(0f, 0f, 1f, 1f);
	private readonly	Vector2			itsZeroVector		= Vector2.zero;
	private		System.Action<int>			itsTypeChangeSignal;

	// Use this for initialization
	void Awake() {
		if (itsMouseCursorManager is null) {
			itsMouseCursorManager = GetComponent<MouseCursorManager>();
		}
		// Starting with an empty handler lets SetTargetType call the listener without a null
		// check.
		itsTypeChangeSignal = DummyDelegate;
		itsCameraCount2D = itsCamera2D.Length;
		itsCameraCount3D = itsCamera3D.Length;
	}

	void Start() {
		SetTargetType(0);
	}

	// Update is called once per frame
	void Update() {
		if (isActive) {
			MouseClickReceiver		theReceiver = null;
			Vector3					theMousePosition = Input.mousePosition;
			int						theMouseButton;
			if (0 < itsCameraCount2D) {
				for (int i = 0; i < itsCameraCount2D; i++) {
					if (itsCamera2D[i].enabled) {
						// The unit rect is the camera's viewport, so a 2D camera is only tested
						// where it draws; a hit whose collider has no receiver ends the 2D search
						// but still lets the 3D search run.
						if (itsUnitRect.Contains(itsCamera2D[i].ScreenToViewportPoint(theMousePosition))) {
							// A zero direction makes the 2D raycast a point test at the mouse's
							// world position.
							RaycastHit2D theHit = Physics2D.Raycast(itsCamera2D[i].ScreenToWorldPoint(Input.mousePosition), itsZeroVector);
							if (theHit.collider) {
								theReceiver = theHit.collider.GetComponent<MouseClickReceiver>();
								break;
							}
						}
					}
				}

			}
			if (theReceiver == null) {
				if (0 < itsCameraCount3D) {
					for (int i = 0; i < itsCameraCount3D; i++) {
						if (itsCamera3D[i].enabled) {
							RaycastHit theHit;
							// The ray starts at the mouse's world point at depth 0 and runs along
							// the camera's forward axis for at most 30 units.
							if (Physics.Raycast(itsCamera3D[i].ScreenToWorldPoint(Input.mousePosition), itsCamera3D[i].transform.forward, out theHit, 30f)) {
								if (theHit.collider) {
									theReceiver = theHit.collider.GetComponent<MouseClickReceiver>();
									break;
								}
							}
						}
					}

				}
			}
			if (theReceiver != null) {
				if (itsCurrentReceiver) {
					if (theReceiver != itsCurrentReceiver) {
						itsCurrentReceiver.MouseOut();
						itsCurrentReceiver = theReceiver;
						SetTargetType(itsCurrentReceiver.MouseIn());
						itsStayFlag = false;
					} else {
						if (isStayMessageEnable) {
							itsCurrentReceiver.MouseOver();
						}
					}
				} else {
					itsCurrentReceiver = theReceiver;
					SetTargetType(itsCurrentReceiver.MouseIn());
					itsStayFlag = false;
				}
				if (Input.GetMouseButtonDown(0)) {
					theMouseButton = 0;
				} else if (Input.GetMouseButtonDown(1)) {
					theMouseButton = 1;
				} else {
					theMouseButton = -1;
				}
				if (0 <= theMouseButton) {
					float theTime = Time.time;
					// Example: a left click 0.3 s after the last one and 2 pixels away becomes 10,
					// and a right click becomes 11.
					if (theTime < itsMouseTime + 0.5f && itsStayFlag) {			// つづきの入力
						if ((theMousePosition - itsMousePosition).magnitude < 3f) {		// あいまいな判定（300dpi相当）
							theMouseButton += 10;
						}
					}
					theReceiver.MouseButton(theMouseButton);
					itsMousePosition = theMousePosition;
					itsMouseTime = theTime;
					itsStayFlag = true;
					// The hold code keeps the offset, so % 10 recovers the physical button for
					// GetMouseButton while MouseHold still receives 10 or 11.
					itsHoldButton = theMouseButton;
					itsHoldReceiver = theReceiver;
				} else {
					if (0 <= itsHoldButton) {
						if (Input.GetMouseButton(itsHoldButton % 10)) {
							if (isHoldMessageEnable) {
								itsHoldReceiver.MouseHold(itsHoldButton);
							}
						} else {
							itsHoldButton = -1;
							itsHoldReceiver = null;
						}
					}
				}
				// Re-read every frame, so a receiver that changes its type while hovered updates
				// the cursor.
				SetTargetType(itsCurrentReceiver.RefTargetType());
			} else {
				if (itsCurrentReceiver) {
					itsCurrentReceiver.MouseOut();
					SetTargetType(0);
					itsCurrentReceiver = null;
					itsStayFlag = false;
				}
				// Holds keep reporting to the receiver where the click began, even after the mouse
				// has left every receiver.
				if (0 <= itsHoldButton) {
					if (Input.GetMouseButton(itsHoldButton % 10)) {
						if (isHoldMessageEnable) {
							itsHoldReceiver.MouseHold(itsHoldButton);
						}
					} else {
						itsHoldButton = -1;
						itsHoldReceiver = null;
					}
				}
			}
		} else {
			if (itsCurrentReceiver) {
				itsCurrentReceiver.MouseOut();
				SetTargetType(0);
				itsCurrentReceiver = null;
			}
		}
	}

	private void SetTargetType(int theType) {
		// Repeated calls with the same type are ignored.
		if (theType != itsTargetType) {
			itsTargetType = theType;
			itsMouseCursorManager?.SetCursor(itsTargetType);
			itsTypeChangeSignal(itsTargetType);
		}
	}

	public int RefTargetType() {
		return itsTargetType;
	}

	private void DummyDelegate(int theType) {}

	public void SetTypeChangeDelegate(System.Action<int> theDelegate) {
		itsTypeChangeSignal = theDelegate;
	}

	public void SetActive(bool theValue) {
		isActive = theValue;
	}
}
