/*
 * Skins standard UI controls by assigning sprites from an array. It relies on the default child
 * names of those controls, and a missing child makes Find return null, which throws on the next
 * call.
 */
using UnityEngine;

public class UiSpriteUtil {

	/// <summary>
	/// Uses four sprites from theOffset in this order: normal and selected, highlighted, pressed,
	/// disabled. An offset of 4 reads sprites 4 to 7.
	/// </summary>
	public static void SetupButtonS(Transform theButton, Sprite[] theSprites, int theOffset = 0) {
		theButton.GetComponent<UnityEngine.UI.Image>().sprite = theSprites[0 + theOffset];
		UnityEngine.UI.SpriteState tmpSpriteState = new UnityEngine.UI.SpriteState(){
			selectedSprite = theSprites[0 + theOffset],
			highlightedSprite = theSprites[1 + theOffset],
			pressedSprite = theSprites[2 + theOffset],
			disabledSprite = theSprites[3 + theOffset],
		};
		theButton.GetComponent<UnityEngine.UI.Button>().spriteState = tmpSpriteState;
	}

	/// <summary>
	/// Sprite 0 is the track, 1 is the fill and 2 is the handle.
	/// </summary>
	public static void SetupSliderT(Transform theSlider, Sprite[] theSprites) {
		theSlider.Find("Background").GetComponent<UnityEngine.UI.Image>().sprite = theSprites[0];
		theSlider.Find("Fill Area").Find("Fill").GetComponent<UnityEngine.UI.Image>().sprite = theSprites[1];
		theSlider.Find("Handle Slide Area").Find("Handle").GetComponent<UnityEngine.UI.Image>().sprite = theSprites[2];
	}

	public static void SetupTogglesT(Transform theGroup, Sprite[] theSprites) {
		// Inactive toggles are included, so hidden panels are skinned as well.
		UnityEngine.UI.Toggle[] tmpToggle = theGroup.GetComponentsInChildren<UnityEngine.UI.Toggle>(true);
		foreach (UnityEngine.UI.Toggle itmToggle in tmpToggle) {
			SetupToggleT(itmToggle.transform, theSprites);
		}
	}

	/// <summary>
	/// Sprite 0 is the box and sprite 1 is the checkmark inside it.
	/// </summary>
	public static void SetupToggleT(Transform theToggle, Sprite[] theSprites) {
		Transform tmpBackground;
		tmpBackground = theToggle.Find("Background");
		tmpBackground.GetComponent<UnityEngine.UI.Image>().sprite = theSprites[0];
		tmpBackground.Find("Checkmark").GetComponent<UnityEngine.UI.Image>().sprite = theSprites[1];
	}
}
