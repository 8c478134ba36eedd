/*
 * Turns the dispatcher's mouse calls into delegate calls, or into SendMessage calls on its own
 * GameObject until SetDelegate has been called. Serialized flags gate enter/exit, stay,
 * right-button and hold messages. MouseIn, MouseOver and RefTargetType report the configured
 * target type back to the dispatcher for the cursor.
 */
using UnityEngine;

public class MouseClickReceiver : MonoBehaviour {
	[SerializeField]
	private	bool				isEnterMessageEnable;
	[SerializeField]
	private	bool				isStayMessageEnable;
	[SerializeField]
	private	bool				isRightClickEnable;
	[SerializeField]
	private	bool				isHoldMessageEnable;		// Called something while the mouse was held down.

	[SerializeField]
	private	int					itsTargetType;
	private	bool				isUseDelegate;

	private	System.Action<int>			itsMouseClickSignal;
	private	System.Action				itsMouseStaySignal;
	private	System.Action<bool>			itsMouseEnterSignal;
	private	System.Action<int>			itsMouseHoldSignal;

	/// <summary>
	/// A null click handler becomes a no-op, and any other null handler switches its message off. A
	/// non-null handler does not switch a message on, because the serialized flag still decides.
	/// After this call the receiver uses delegates for good.
	/// </summary>
	public void SetDelegate(System.Action<int> theMouseClickSignal, System.Action theMouseStaySignal,
		System.Action<bool> theMouseEnterSignal, System.Action<int> theMouseHoldSignal) {
		if (theMouseClickSignal == null) {
			itsMouseClickSignal = DummyAction;
		} else {
			itsMouseClickSignal = theMouseClickSignal;
		}
		if (theMouseStaySignal == null) {
			isStayMessageEnable = false;
		} else {
			itsMouseStaySignal = theMouseStaySignal;
		}
		if (theMouseEnterSignal == null) {
			isEnterMessageEnable = false;
		} else {
			itsMouseEnterSignal = theMouseEnterSignal;
		}
		if (theMouseHoldSignal == null) {
			isHoldMessageEnable = false;
		} else {
			itsMouseHoldSignal = theMouseHoldSignal;
		}
		isUseDelegate = true;
	}

	public void MouseButton(int theButton) {
		// Codes 0 and 10 (left click and quick left repeat) always pass; any other code, such as 1
		// or 11, is dropped unless right clicks are enabled.
		switch (theButton) {
		case 0:
		case 10:
			break;
		default:
			if (isRightClickEnable) {
				break;
			} else {
				return;
			}
		}
		if (isUseDelegate) {
			itsMouseClickSignal(theButton);
		} else {
			SendMessage("MouseClick", theButton, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// The dispatcher ignores this return value and reads the type through RefTargetType instead.
	/// </summary>
	public int MouseOver() {
		if (isStayMessageEnable) {
			if (isUseDelegate) {
				itsMouseStaySignal();
			} else {
				SendMessage("MouseStay", SendMessageOptions.DontRequireReceiver);
			}
		}
		return itsTargetType;
	}

	public int MouseIn() {
		if (isEnterMessageEnable) {
			if (isUseDelegate) {
				itsMouseEnterSignal(true);
			} else {
				SendMessage("MouseEnter", SendMessageOptions.DontRequireReceiver);
			}
		}
		return itsTargetType;
	}

	public void MouseOut() {
		if (isEnterMessageEnable) {
			if (isUseDelegate) {
				itsMouseEnterSignal(false);
			} else {
				SendMessage("MouseExit", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void MouseHold(int theButton) {
		if (isHoldMessageEnable) {
			if (isUseDelegate) {
				itsMouseHoldSignal(theButton);
			} else {
				SendMessage("MouseHold", theButton, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void SetTargetType(int theValue) {
		itsTargetType = theValue;
	}

	public int RefTargetType() {
		return itsTargetType;
	}

	private void DummyAction(int theValue) {}
}
