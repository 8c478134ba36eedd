/*
 * Lazily builds and caches one 32x32 solid white sprite in static fields, so every caller gets the
 * same Sprite and texture.
 */
using UnityEngine;

public class PlaneSpriteProvider {

	private static Texture2D	itsPlaneTexture;
	private	static	Sprite		itsPlaneSprite;

	public static Sprite GetPlaneSprite() {
		if (itsPlaneSprite == null) {
			MakeSprite();
		}
		return itsPlaneSprite;
	}

	private static void MakeSprite() {
		Color32[]	thePixels = new Color32[32*32];
		Color32		theWhite = new Color32(255, 255, 255, 255);
		System.Array.Fill(thePixels, theWhite);
		itsPlaneTexture = new Texture2D(32, 32, TextureFormat.ARGB32, false);		// mipChain = false
		itsPlaneTexture.SetPixels32(thePixels);
		itsPlaneTexture.Apply();
		Rect		theRect = new Rect(0, 0, 32, 32);		//幅・高さ
		Vector2		thePivot = new Vector2(0.5f,0.5f);
		float		theDpi = 100f;
		uint		extrude = 0;
		SpriteMeshType		theSpriteMeshType = SpriteMeshType.FullRect;
		// A 10-pixel border on each side lets sliced drawing stretch only the middle 12x12 region;
		// at 100 pixels per unit the sprite is 0.32 units wide.
		Vector4		borderSizes = new Vector4(10f, 10f, 10f, 10f);
		itsPlaneSprite = Sprite.Create(itsPlaneTexture, theRect, thePivot, theDpi, extrude, theSpriteMeshType, borderSizes);
		itsPlaneSprite.name = "PlaneSprite";
	}
}
