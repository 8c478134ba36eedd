using UnityEngine;

public class DummyCellImageSetup : MonoBehaviour
{
  [SerializeField] private int itsIndex = 0;

  private void Start()
  {
    var rrr = GetComponent<UnityEngine.UI.Image>();

    switch (itsIndex)
    {
    case 0:
      GetComponent<UnityEngine.UI.Image>().sprite = DummyCellProvider.GetCellSprite();
      break;

    case 1:
      GetComponent<UnityEngine.UI.Image>().sprite = DummyCellProvider.GetBackSprite();
      break;
    }

    Destroy(this);
  }
}

public class DummyCellObjectSetup : MonoBehaviour
{
  [SerializeField] private int itsIndex = 0;

  private void Start()
  {
    var rrr = GetComponent<SpriteRenderer>();
    var vvv = rrr.size;

    switch (itsIndex)
    {
    case 0:
      rrr.sprite = DummyCellProvider.GetCellSprite();
      break;

    case 1:
      rrr.sprite = DummyCellProvider.GetBackSprite();
      break;
    }

    rrr.size = vvv;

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
    Color32[] p = new Color32[512];
    Color32 col0 = new Color32(0, 0, 255, 255);
    Color32 col1 = new Color32(136, 153, 136, 255);
    int i, x, y;

    for (x = 0; x < 16; x++)
    {
      for (y = 0; y < 16; y++)
      {
        i = (x * 32) + y;

        p[i] = col0;
        p[i + 16] = col1;
      }
    }

    itsDummyTexture = new Texture2D(32, 16, TextureFormat.ARGB32, false);
    itsDummyTexture.SetPixels32(p);
    itsDummyTexture.Apply();

    Vector2 p0 = new Vector2(0.5f, 0.5f);
    float p1 = 14f;
    uint p2 = 0;
    SpriteMeshType p3 = SpriteMeshType.FullRect;

    itsDummySprite = new Sprite[2];
    itsDummySprite[0] = Sprite.Create(itsDummyTexture, new Rect(1f, 1f, 14f, 14f), p0, p1, p2, p3);
    itsDummySprite[0].name = "DummyCellSprite0";
    itsDummySprite[1] = Sprite.Create(itsDummyTexture, new Rect(17f, 1f, 14f, 14f), p0, p1, p2, p3);
    itsDummySprite[1].name = "DummyCellSprite1";
  }
}
