/*
 * Builds a two-sprite placeholder texture in code and lets objects pick one of its sprites at
 * start-up. Each of the two setup components assigns sprite 0 (index 0) or sprite 1 (index 1) to
 * the Image or SpriteRenderer on its own object, leaves it unchanged for any other index, and then
 * removes itself. DummyCellProvider keeps the texture and sprites in static fields, creates them
 * on the first request and shares them after that.
 */
using UnityEngine;

public class DummyCellImageSetup : MonoBehaviour
{
  [SerializeField] private int itsIndex = 0;

  private void Start()
  {
    switch (itsIndex)
    {
    case 0:
      GetComponent<UnityEngine.UI.Image>().sprite = DummyCellProvider.GetCellSprite();
      break;

    case 1:
      GetComponent<UnityEngine.UI.Image>().sprite = DummyCellProvider.GetBackSprite();
      break;
    }

    // Only this component is removed after the one-time assignment; the Image keeps its sprite.
    Destroy(this);
  }
}

public class DummyCellObjectSetup : MonoBehaviour
{
  [SerializeField] private int itsIndex = 0;

  private void Start()
  {
    var theSpriteRenderer = GetComponent<SpriteRenderer>();
    // The renderer's size is saved before the sprite swap and written back afterwards, so the
    // object keeps its configured dimensions.
    var theSpriteSize = theSpriteRenderer.size;

    switch (itsIndex)
    {
    case 0:
      theSpriteRenderer.sprite = DummyCellProvider.GetCellSprite();
      break;

    case 1:
      theSpriteRenderer.sprite = DummyCellProvider.GetBackSprite();
      break;
    }

    theSpriteRenderer.size = theSpriteSize;

    Destroy(this);
  }
}

public class DummyCellProvider : MonoBehaviour
{
  private static Texture2D itsDummyTexture;
  private static Sprite[] itsDummySprite;

  //-------------------------------------------------
  public static Sprite GetCellSprite()
  {
    if (itsDummySprite == null)
    {
      MakeSprite();
    }

    return itsDummySprite[0];
  }

  //-------------------------------------------------
  public static Sprite GetBackSprite()
  {
    if (itsDummySprite == null)
    {
      MakeSprite();
    }

    return itsDummySprite[1];
  }

  //-------------------------------------------------
  private static void MakeSprite()
  {
    // The texture is 32x16 pixels stored row by row, so a pixel's index is y * 32 + x. Each pass
    // writes the left 16-pixel half with the cell color and the same row's right half with the
    // back color; for y = 1 and x = 0 these are indices 32 and 48.
    Color32[] thePixels = new Color32[512];
    Color32 theCellColor = new Color32(0, 0, 255, 255);
    Color32 theBackColor = new Color32(136, 153, 136, 255);
    int i, x, y;

    for (y = 0; y < 16; y++)
    {
      for (x = 0; x < 16; x++)
      {
        i = (y * 32) + x;

        thePixels[i] = theCellColor;
        thePixels[i + 16] = theBackColor;
      }
    }

    itsDummyTexture = new Texture2D(32, 16, TextureFormat.ARGB32, false);
    itsDummyTexture.SetPixels32(thePixels);
    itsDummyTexture.Apply();

    Vector2 thePivot = new Vector2(0.5f, 0.5f);
    float theDpi = 14f;
    uint theExtrude = 0;
    SpriteMeshType theSpriteMeshType = SpriteMeshType.FullRect;

    itsDummySprite = new Sprite[2];
    // Each sprite is a 14x14 rect inset one pixel from its 16x16 half, and 14 pixels per unit
    // makes it one world unit square.
    itsDummySprite[0] = Sprite.Create(itsDummyTexture, new Rect(1f, 1f, 14f, 14f), thePivot, theDpi, theExtrude, theSpriteMeshType);
    itsDummySprite[0].name = "DummyCellSprite0";
    itsDummySprite[1] = Sprite.Create(itsDummyTexture, new Rect(17f, 1f, 14f, 14f), thePivot, theDpi, theExtrude, theSpriteMeshType);
    itsDummySprite[1].name = "DummyCellSprite1";
  }
}
