/*
 * At Start, gives the sibling SpriteRenderer the shared white sprite, writing back the size read
 * before the swap.
 */
using UnityEngine;

public class PlaneSpriteSetupObject : MonoBehaviour {

	// Use this for initialization
	void Start () {
		SpriteRenderer	theSpriteRenderer	= GetComponent<SpriteRenderer>();
		Vector2			theSpriteSize		= theSpriteRenderer.size;
		theSpriteRenderer.sprite = PlaneSpriteProvider.GetPlaneSprite();
		theSpriteRenderer.size = theSpriteSize;
	}
}
