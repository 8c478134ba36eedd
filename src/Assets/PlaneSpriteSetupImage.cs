/*
 * At Start, puts the shared white plane sprite on this GameObject's UI Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlaneSpriteSetupImage : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Image	theImage = GetComponent<Image>();
		theImage.sprite = PlaneSpriteProvider.GetPlaneSprite();
	}
}
