/*
 * Builds new uncompressed ARGB32 textures whose alpha comes from the red channel of a greyscale
 * mask, inverted so that red 0 is opaque and red 255 is transparent. One method pairs the mask
 * with plain white, the other keeps a base texture's colour.
 */
using UnityEngine;

public class AlphaTextureUtil {

	public static Texture2D MakeWhiteTexture(Texture2D theAlphaTexture) {
		Texture2D theTexture = new Texture2D(theAlphaTexture.width, theAlphaTexture.height, TextureFormat.ARGB32, false);
		Color32[] thePixels = theAlphaTexture.GetPixels32();
		int theCount = thePixels.Length;
		Color32 theWhite = new Color32(255, 255, 255, 255);
		for (int i = 0; i < theCount; i++) {
			// Red 0 gives alpha 255 and red 200 gives alpha 55; Color32 is a struct, so each store
			// copies the reused value.
			theWhite.a = (byte)(255 - thePixels[i].r);
			thePixels[i] = theWhite;
		}
		theTexture.SetPixels32(thePixels);
		theTexture.Apply();
		return theTexture;
	}

	public static Texture2D ApplyAlpha(Texture2D theBaseTexture, Texture2D theAlphaTexture) {
		Texture2D theTexture = new Texture2D(theBaseTexture.width, theBaseTexture.height, TextureFormat.ARGB32, false);
		Color32[] thePixelBase = theBaseTexture.GetPixels32();
		Color32[] thePixelAlpha = theAlphaTexture.GetPixels32();
		int thePixelCount = thePixelBase.Length;
		// Mismatched pixel counts return null; width and height are not compared, so a 4x8 mask
		// passes with an 8x4 base.
		if (thePixelAlpha.Length == thePixelCount) {
			for (int i = 0; i < thePixelCount; i++) {
				thePixelBase[i].a = (byte)(255 - thePixelAlpha[i].r);
			}
			theTexture.SetPixels32(thePixelBase);
			theTexture.Apply();
		} else {
			theTexture = null;
		}
		return theTexture;
	}

}
