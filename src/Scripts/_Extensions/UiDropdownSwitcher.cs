/*
 * Mirrors the button switcher for a Dropdown, keeping its interactable state and the
 * MouseClickReceiver cursor type in step. Components are looked up lazily, so SetInteractable may
 * run before Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiDropdownSwitcher : MonoBehaviour {

	public int itsOnCursor;
	public int itsOffCursor;
	private Dropdown itsDropdown;
	private MouseClickReceiver itsMouseClickReceiver;

	private void Awake() {
		// 未初期化の場合は、取りなおし
		if (!this.itsDropdown) {
			this.Setup();
			if (this.itsMouseClickReceiver) {
				this.itsMouseClickReceiver.SetTargetType(this.itsDropdown.interactable ? this.itsOnCursor : this.itsOffCursor);
			}
		}
	}

	public void SetInteractable(bool theValue) {
		if (!this.itsDropdown) {
			this.Setup();
		}
		// The receiver is optional; without one, only the dropdown's state changes.
		this.itsDropdown.interactable = theValue;
		if (this.itsMouseClickReceiver) {
			this.itsMouseClickReceiver.SetTargetType(theValue ? this.itsOnCursor : this.itsOffCursor);
		}
	}

	public void Setup() {
		this.itsDropdown = GetComponent<Dropdown>();
		this.itsMouseClickReceiver = GetComponent<MouseClickReceiver>();
	}
}
