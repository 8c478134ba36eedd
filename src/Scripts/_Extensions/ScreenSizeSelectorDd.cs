/*
 * Drives a window-size dropdown whose options read "width×height", with one final option meaning
 * full screen. Awake parses the options into a size table. A Start coroutine then polls
 * ScreenManager's check count every frame and, whenever the count rises, re-selects the option
 * that matches the current window. Sizes that are not in the table get an extra marked option.
 * User picks go through ResizeWindow to ScreenManager, and the displayed value waits for the next
 * poll to change; in the editor the picks are only printed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenSizeSelectorDd : MonoBehaviour {

	public Dropdown itsWindowSizeDropdown;
	public Button itsFitWindowButton;
	public int itsFitScale = 1;
	public bool isSelfAvail;
	private UiButtonSwitcher itsFitWindowButtonSwitch;

	private int itsDropdownSize;
	private int itsDropdownValue = -1;
	private Vector2Int[] itsWindowSizeTable;
	private List<string> itsWindowSizeText;
	private bool isUnknownSize;
	private bool isOperationAvail;

	private void Awake() {
		// Both the multiplication sign and a plain x are accepted between the two numbers.
		char[] tmpSeparator = { '×', 'x' };

		// UIコンポーネントの取得
		this.itsFitWindowButtonSwitch = this.itsFitWindowButton?.GetComponent<UiButtonSwitcher>();

		// ウィンドウサイズの取得
		List<Dropdown.OptionData> tmpDropdown = this.itsWindowSizeDropdown.options;

		// ドロップダウンリスト関連の初期化
		this.itsDropdownSize = tmpDropdown.Count;
		// The table is one entry shorter than the options, because the last option is full screen
		// and has no size.
		this.itsWindowSizeTable = new Vector2Int[this.itsDropdownSize - 1];
		this.itsWindowSizeText = new List<string>(this.itsDropdownSize);

		// ウィンドウサイズのテーブルを初期化
		string tmpString;
		int tmpXSize, tmpYSize;
		// Each option text must split into two integers, or int.Parse throws; for example,
		// "1280×720" becomes (1280, 720).
		for (int tmpIndex = 0; tmpIndex < this.itsDropdownSize-1; tmpIndex++) {
			tmpString = tmpDropdown[tmpIndex].text;
			string[] tmpArray;
			tmpArray = tmpString.Split(tmpSeparator);
			tmpXSize = int.Parse(tmpArray[0]);
			tmpYSize = int.Parse(tmpArray[1]);
			this.itsWindowSizeTable[tmpIndex] = new Vector2Int(tmpXSize, tmpYSize);
			this.itsWindowSizeText.Add(tmpString);
		}
		// The full-screen label is kept too, so the original option list can be rebuilt after an
		// extra entry has been shown.
		this.itsWindowSizeText.Add(tmpDropdown[this.itsDropdownSize - 1].text);

		// オペレーション設定
		this.SetOperationAvail(this.isSelfAvail);
	}

	private IEnumerator Start() {
		int tmpCheckCount = -1;
		while (true) {
			int tmpRefCount = ScreenManager.RefCheckCount();
			// The counter starts at -1, so the first frame syncs as long as the reference count is
			// zero or more.
			if (tmpCheckCount < tmpRefCount) {
				this.SetDropdown();
				tmpCheckCount = tmpRefCount;
			}
			yield return null;
		}
	}

	public void SetOperationAvail(bool theValue) {
		this.isOperationAvail = theValue;
		this.itsWindowSizeDropdown.interactable = theValue;
		// The switcher is preferred, so the cursor type changes along with the button's
		// interactable state.
		if (this.itsFitWindowButtonSwitch) {
			this.itsFitWindowButtonSwitch.SetInteractable(theValue);
		}
		else if (this.itsFitWindowButton) {
			this.itsFitWindowButton.interactable = theValue;
		}
	}

	private void SetDropdown() {
		// 現在のサイズを取得
		Vector2Int tmpCurrent = ScreenManager.GetCurrentSize();

		// サイズをサーチ
		int tmpValue;
		if (ScreenManager.RefFullScreen()) {
			tmpValue = this.itsDropdownSize - 1;
		}
		else {
			// itsDropdownSize works as a "not found" marker: it is one past the last original
			// option, which is exactly where an extra option is appended.
			tmpValue = this.itsDropdownSize;
			for (int tmpIndex = 0; tmpIndex < this.itsDropdownSize - 1; tmpIndex++) {
				if (this.itsWindowSizeTable[tmpIndex] == tmpCurrent) {
					tmpValue = tmpIndex;
					break;
				}
			}
		}

		// ドロップダウンの選択値を設定
		if (tmpValue < this.itsDropdownSize) {
			// A previous unknown size left an extra option in the list, so the original list is
			// restored before selecting.
			if (this.isUnknownSize) {
				this.itsWindowSizeDropdown.ClearOptions();
				this.itsWindowSizeDropdown.AddOptions(this.itsWindowSizeText);
				this.isUnknownSize = false;
			}
			// Fitting is disabled when the window already has a listed size or is full screen.
			if (this.itsFitWindowButtonSwitch) {
				this.itsFitWindowButtonSwitch.SetInteractable(false);
			}
			else if (this.itsFitWindowButton) {
				this.itsFitWindowButton.interactable = false;
			}
		}
		else {
			// For an unmatched size such as 1000×700, the option "1000×700*" is appended at index
			// itsDropdownSize. Fitting stays available only while ScreenManager reports the window
			// as not yet fitted.
			this.itsWindowSizeDropdown.ClearOptions();
			this.itsWindowSizeDropdown.AddOptions(this.itsWindowSizeText);
			this.itsWindowSizeDropdown.AddOptions(new List<string> { tmpCurrent[0].ToString() + "×" + tmpCurrent[1].ToString() + "*" });
			this.isUnknownSize = true;
			if (this.itsFitWindowButtonSwitch) {
				this.itsFitWindowButtonSwitch.SetInteractable(!ScreenManager.GetFitState(this.itsFitScale));
			}
			else if (this.itsFitWindowButton) {
				this.itsFitWindowButton.interactable = !ScreenManager.GetFitState(this.itsFitScale);
			}
		}
		// Setting the value without notify keeps this sync from firing the dropdown's change
		// callback into ResizeWindow.
		this.itsWindowSizeDropdown.SetValueWithoutNotify(tmpValue);
		this.itsDropdownValue = tmpValue;
	}

	public void ResizeWindow(int theIndex) {
		// Re-picking the current option does nothing. Picking the appended "*" option matches
		// neither branch below, so no resize happens.
		if (this.isOperationAvail && theIndex != this.itsDropdownValue) {
			// The display snaps back to the current size; the new choice appears only after the
			// window changes and the poll re-syncs.
			this.itsWindowSizeDropdown.SetValueWithoutNotify(this.itsDropdownValue);
			if (Application.isEditor) {
				print("Resize Window " + theIndex.ToString());
			}
			else {
				if (theIndex < this.itsDropdownSize - 1) {
					ScreenManager.ResizeWindow(this.itsWindowSizeTable[theIndex]);
				}
				else if (theIndex == this.itsDropdownSize - 1) {
					ScreenManager.FullScreenWindow(this.itsFitScale);
				}
			}
		}
	}

	/// <summary>
	/// Asks ScreenManager to fit the window at itsFitScale; this is ignored while operations are
	/// disabled.
	/// </summary>
	public void FitWindow() {
		if (this.isOperationAvail) {
			if (Application.isEditor) {
				print("FitWindow");
			}
			else {
				ScreenManager.FitWindow(this.itsFitScale);
			}
		}
	}

	public void ResetWindow() {
		if (this.isOperationAvail) {
			if (Application.isEditor) {
				print("ResetWindow");
			}
			else {
				ScreenManager.ResetWindow();
			}
		}
	}

}
