/*
 * Keeps a Button's interactable state and the cursor type of a MouseClickReceiver on the same
 * object in step, using the on-cursor value while interactable and the off-cursor value otherwise.
 * Lookup is lazy, so SetInteractable works even if called before this component's Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiButtonSwitcher : MonoBehaviour {

	[SerializeField]
	private int itsOnCursor;
	[SerializeField]
	private int itsOffCursor;
	private Button itsButton;
	private MouseClickReceiver itsMouseClickReceiver;

	private void Awake() {
		// 未初期化の場合は、取りなおし
		if (!this.itsButton) {
			this.Setup();
			if (this.itsMouseClickReceiver) {
				this.itsMouseClickReceiver.SetTargetType(this.itsButton.interactable ? this.itsOnCursor : this.itsOffCursor);
			}
		}
	}

	public void SetInteractable(bool theValue) {
		if (!this.itsButton) {
			this.Setup();
		}
		this.itsButton.interactable = theValue;
		if (this.itsMouseClickReceiver) {
			this.itsMouseClickReceiver.SetTargetType(theValue ? this.itsOnCursor : this.itsOffCursor);
		}
	}

	public void Setup() {
		this.itsButton = GetComponent<Button>();
		this.itsMouseClickReceiver = GetComponent<MouseClickReceiver>();
	}
}
