/*
 * Copies a chosen face image into one of several lazily built atlas textures, slices each atlas
 * into sprites once, and answers sprite lookups for cells, the field and two strips according to
 * the layout that was loaded. SetTexture picks the source from the saved face index: a built-in
 * face when the index is zero or more, otherwise a texture from SupplementAccess whose exact width
 * and height select the layout. Each layout has its own texture and sprite array, and the getter
 * for it creates both on first use. itsFaceType records which array the public lookups read.
 * SetTexture runs from Start, and until it has run the sprite arrays hold no sprites, so lookups
 * return null.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class CellSpriteProvider : MonoBehaviour
{
  [SerializeField] private Texture2D[] itsBuiltinFaces;
  [SerializeField] private Texture2D itsAlternativeFace;
  /// <summary>
  /// Inspector sprites used when a layout has no sprite of its own: index 1 serves field lookups
  /// and index 3 cell lookups.
  /// </summary>
  [SerializeField] private Sprite[] itsSpritesF = new Sprite[4];
  enum enumFaceType:int{ NL = 0, NS, R1, R2, R3, R4 }

  private SupplementAccess itsSupplementAccess;

  /// <summary>
  /// Sprites 0 to 239 are cells addressed as phase * 80 + color * 16 + link. Sprites 240 to 243 are
  /// the field, the field for the congrats flag, the congrats strip and the info strip, all cut
  /// from the bottom row of the atlas.
  /// </summary>
  private Sprite[] itsSprites0n = new Sprite[244];
  private Sprite[] itsSprites0s = new Sprite[244];
  private Sprite[] itsSprites1 = new Sprite[10];
  private Sprite[] itsSprites2 = new Sprite[12];
  /// <summary>
  /// Eighty cell sprites for the 256x320 atlas, in five 64-pixel bands of sixteen sprites, one band
  /// per color.
  /// </summary>
  private Sprite[] itsSprites4 = new Sprite[80];
  private Texture2D itsTexture0n = null;
  private Texture2D itsTexture0s = null;
  private Texture2D itsTexture1 = null;
  private Texture2D itsTexture2 = null;
  private Texture2D itsTexture4 = null;
  private Texture2D itsTextureF = null;
  private Sprite itsSpriteF = null;
  private readonly Vector2 itsSpritePivot = new Vector2(0.5f, 0.5f);
  private enumFaceType itsFaceType = enumFaceType.NL;

  /// <summary>
  /// Every sprite rect is inset by this amount on each side, so a 64-pixel cell becomes 63.5
  /// pixels. Because the inset size is also the pixels-per-unit value, each cell sprite is exactly
  /// one world unit wide.
  /// </summary>
  private const float itsSpriteOffset = 0.25f; // offset pixel
  private const float itsSpriteSizeN = 64f - itsSpriteOffset * 2f;
  private const float itsSpriteSizeS = 32f - itsSpriteOffset * 2f;
  private const SpriteMeshType itsSpriteType = SpriteMeshType.FullRect;

  private void Awake()
  {
    // SetTexture uses this to fetch a supplied texture when the face index is negative.
    itsSupplementAccess = GetComponent<SupplementAccess>();
  }

  //-------------------------------------------------
  private void Start()
  {
    SetTexture();
  }

  //-------------------------------------------------
  public bool SetTexture()
  {
    bool flag = false;
    // Zero or more selects a built-in face and a negative value asks for a supplied texture. An
    // index past the built-in list leaves flag false and falls through to the alternative face.
    int faceIndex = PlayerPrefs.GetInt("UserPrefs_FaceIndex", 0);
    Color[] pixels;

    if (0 <= faceIndex)
    {
      if (faceIndex < itsBuiltinFaces.Length)
      {
        itsFaceType = enumFaceType.NL;
        // The whole pixel array is copied, so it fills the atlas only when the built-in face is
        // 1024x1024.
        pixels = itsBuiltinFaces[faceIndex].GetPixels();
        GetTexture0n().SetPixels(pixels);
        // Apply uploads the changed pixels; the sprites already cut from this atlas show the new
        // face only after this call.
        itsTexture0n.Apply();
        flag = true;
      }
    }
    else
    {
      Texture2D texture = itsSupplementAccess.GetTexture();
      if (texture)
      {
        int w = texture.width;
        int h = texture.height;

        // The exact size of the supplied texture picks the layout. Any other size leaves flag
        // false, so the alternative face is used.
        if (w == 1024 && h == 1024)
        {
          itsFaceType = enumFaceType.NL;
          pixels = texture.GetPixels();
          GetTexture0n().SetPixels(pixels);
          itsTexture0n.Apply();
          flag = true;
        }
        else if (w == 512 && h == 512)
        {
          itsFaceType = enumFaceType.NS;
          pixels = texture.GetPixels();
          GetTexture0s().SetPixels(pixels);
          itsTexture0s.Apply();
          flag = true;
        }
        else if (w == 160 && h == 64)
        {
          itsFaceType = enumFaceType.R1;
          pixels = texture.GetPixels();
          GetTexture1().SetPixels(pixels);
          itsTexture1.Apply();
          flag = true;
        }
        else if (w == 192 && h == 64)
        {
          itsFaceType = enumFaceType.R2;
          pixels = texture.GetPixels();
          GetTexture2().SetPixels(pixels);
          itsTexture2.Apply();
          flag = true;
        }
        else if (w == 256 && h == 320)
        {
          itsFaceType = enumFaceType.R4;
          pixels = texture.GetPixels();
          GetTexture4().SetPixels(pixels);
          itsTexture4.Apply();
          flag = true;
        }
        else if (w == 256 && h == 65)
        {
          Color[] palette = new Color[5]; // 占いの画像作成に使う一時領域

          // A 256x65 source holds a 256x64 face sheet plus one extra top row of palette data. The
          // sheet is stamped into all five 64-row bands of the 256x320 atlas, and then the upper
          // four bands are recolored palette group by palette group.
          itsFaceType = enumFaceType.R3;
          pixels = texture.GetPixels(0, 0, 256, 64);
          GetTexture4().SetPixels(0, 0, 256, 64, pixels);
          itsTexture4.SetPixels(0, 64, 256, 64, pixels);
          itsTexture4.SetPixels(0, 128, 256, 64, pixels);
          itsTexture4.SetPixels(0, 192, 256, 64, pixels);
          itsTexture4.SetPixels(0, 256, 256, 64, pixels);

          // Row 64 is read in groups of five pixels starting at x = 0, 5, ..., 250, which makes 51
          // groups. In each group the first pixel is a color to find in the sheet, and the next
          // four are its replacements in the bands at y 64, 128, 192 and 256. A group whose five
          // pixels are all equal is skipped, leaving those bands as copied. Matching always uses
          // the unmodified source, so when two groups share a first color the later group's
          // replacements win.
          for (int j = 0; j < 255; j += 5)
          {
            palette[0] = texture.GetPixel(j, 64);
            palette[1] = texture.GetPixel(j + 1, 64);
            palette[2] = texture.GetPixel(j + 2, 64);
            palette[3] = texture.GetPixel(j + 3, 64);
            palette[4] = texture.GetPixel(j + 4, 64);

            if (palette[1] != palette[0] ||
              palette[2] != palette[0] ||
              palette[3] != palette[0] ||
              palette[4] != palette[0])
            {
              for (int x = 0; x < 256; x++)
              {
                for (int y = 0; y < 64; y++)
                {
                  if (texture.GetPixel(x, y) == palette[0])
                  {
                    itsTexture4.SetPixel(x, y + 64, palette[1]);
                    itsTexture4.SetPixel(x, y + 128, palette[2]);
                    itsTexture4.SetPixel(x, y + 192, palette[3]);
                    itsTexture4.SetPixel(x, y + 256, palette[4]);
                  }
                }
              }
            }
          }

          itsTexture4.Apply();

          pixels = new Color[32 * 32]; // 占い師の画像作成に使う一時領域
          // Pixel 255 of the palette row, which no group reads, fills the whole 32x32 field
          // texture.
          pixels[0] = texture.GetPixel(255, 64);
          for (int j = 1; j < 1024; j++)
          {
            pixels[j] = pixels[0];
          }
          GetTextureF().SetPixels(0, 0, 32, 32, pixels);
          itsTextureF.Apply();

          flag = true;
        }

        // The supplied texture is destroyed after its pixels are copied, so each call uses up the
        // texture that SupplementAccess returned.
        Destroy(texture);
      }
    }

    // Reached for an out-of-range built-in index, a missing supplied texture or an unrecognized
    // size. The half-size atlas gets the alternative face, and the method still returns false.
    if (!flag)
    {
      itsFaceType = enumFaceType.NS;
      pixels = itsAlternativeFace.GetPixels();
      GetTexture0s().SetPixels(pixels);
      itsTexture0s.Apply();
    }

    return flag;
  }

  //-------------------------------------------------
  private Texture2D GetTexture0n()
  {
    // Unity's bool conversion treats a destroyed texture like null, so the atlas and its sprites
    // are built only in that case. Later calls reuse both, and only the pixels change.
    if (!itsTexture0n)
    {
      itsTexture0n = new Texture2D(1024, 1024, TextureFormat.ARGB32, false);
      Rect rect;

      // Cells fill 15 rows of 16 from the top down, because texture y grows upward. For example, i
      // = 117 gives column 5 and row 7, so x = 320.25 and y = (15 - 7) * 64 + 0.25 = 512.25.
      for (int i = 0; i < 240; i++)
      {
        rect = new Rect(
          ((i % 16) * 64f) + itsSpriteOffset,
          ((15 - (i / 16)) * 64f) + itsSpriteOffset,
          itsSpriteSizeN, itsSpriteSizeN);
        itsSprites0n[i] = Sprite.Create(
          itsTexture0n, rect, itsSpritePivot,
          itsSpriteSizeN, 0, itsSpriteType);
      }

      // The bottom 64-pixel row holds the four non-cell sprites: the field at x 0, the
      // congrats-flag field at x 64, a 256-wide strip at x 128 and a 640-wide strip at x 384.
      // Together they span the full 1024 pixels.
      rect = new Rect(itsSpriteOffset, itsSpriteOffset, itsSpriteSizeN, itsSpriteSizeN);
      itsSprites0n[240] = Sprite.Create(
        itsTexture0n, rect, itsSpritePivot,
        itsSpriteSizeN, 0, itsSpriteType);

      rect = new Rect(64f + itsSpriteOffset, itsSpriteOffset, itsSpriteSizeN, itsSpriteSizeN);
      itsSprites0n[241] = Sprite.Create(
        itsTexture0n, rect, itsSpritePivot,
        itsSpriteSizeN, 0, itsSpriteType);

      rect = new Rect(128f + itsSpriteOffset, itsSpriteOffset, 256f - itsSpriteOffset * 2, itsSpriteSizeN);
      itsSprites0n[242] = Sprite.Create(
        itsTexture0n, rect, itsSpritePivot,
        itsSpriteSizeN, 0, itsSpriteType);

      rect = new Rect(384f + itsSpriteOffset, itsSpriteOffset, 640f - itsSpriteOffset * 2, itsSpriteSizeN);
      itsSprites0n[243] = Sprite.Create(
        itsTexture0n, rect, itsSpritePivot,
        itsSpriteSizeN, 0, itsSpriteType);
    }

    return itsTexture0n;
  }

  //-------------------------------------------------
  private Texture2D GetTexture0s()
  {
    if (!itsTexture0s)
    {
      itsTexture0s = new Texture2D(512, 512, TextureFormat.ARGB32, false);
      Rect rect;

      // This is the same grid as the 1024 atlas at half scale, with 32-pixel cells and sprites 240
      // to 243 on the bottom row.
      for (int i = 0; i < 240; i++)
      {
        rect = new Rect(
          ((i % 16) * 32f) + itsSpriteOffset,
          ((15 - (i / 16)) * 32f) + itsSpriteOffset,
          itsSpriteSizeS, itsSpriteSizeS);
        itsSprites0s[i] = Sprite.Create(
          itsTexture0s, rect, itsSpritePivot,
          itsSpriteSizeS, 0, itsSpriteType);
      }

      rect = new Rect(itsSpriteOffset, itsSpriteOffset, itsSpriteSizeS, itsSpriteSizeS);
      itsSprites0s[240] = Sprite.Create(
        itsTexture0s, rect, itsSpritePivot,
        itsSpriteSizeS, 0, itsSpriteType);

      rect = new Rect(32f + itsSpriteOffset, itsSpriteOffset, itsSpriteSizeS, itsSpriteSizeS);
      itsSprites0s[241] = Sprite.Create(
        itsTexture0s, rect, itsSpritePivot,
        itsSpriteSizeS, 0, itsSpriteType);

      rect = new Rect(64f + itsSpriteOffset, itsSpriteOffset, 128f - itsSpriteOffset * 2, itsSpriteSizeS);
      itsSprites0s[242] = Sprite.Create(
        itsTexture0s, rect, itsSpritePivot,
        itsSpriteSizeS, 0, itsSpriteType);

      rect = new Rect(192f + itsSpriteOffset, itsSpriteOffset, 320f - itsSpriteOffset * 2, itsSpriteSizeS);
      itsSprites0s[243] = Sprite.Create(
        itsTexture0s, rect, itsSpritePivot,
        itsSpriteSizeS, 0, itsSpriteType);
    }

    return itsTexture0s;
  }

  //-------------------------------------------------
  private Texture2D GetTexture1()
  {
    if (!itsTexture1)
    {
      itsTexture1 = new Texture2D(160, 64, TextureFormat.ARGB32, false);

      // Two rows of five: indices 0 to 4 sit on the top row at y 32 and indices 5 to 9 on the
      // bottom row. This matches the offset of 5 that GetCellSprite adds for the alternate look.
      for (int i = 0; i < 10; i++)
      {
        Rect rect = new Rect(
          ((i % 5) * 32f) + itsSpriteOffset,
          ((1 - (i / 5)) * 32f) + itsSpriteOffset,
          itsSpriteSizeS, itsSpriteSizeS);
        itsSprites1[i] = Sprite.Create(
          itsTexture1, rect, itsSpritePivot,
          itsSpriteSizeS, 0, itsSpriteType);
      }
    }

    return itsTexture1;
  }

  //-------------------------------------------------
  private Texture2D GetTexture2()
  {
    if (!itsTexture2)
    {
      itsTexture2 = new Texture2D(192, 64, TextureFormat.ARGB32, false);

      // Two rows of six. Column 0 of each row is a field sprite (indices 0 and 6), so cell colors
      // start at index 1 or 7.
      for (int i = 0; i < 12; i++)
      {
        Rect rect = new Rect(
          ((i % 6) * 32f) + itsSpriteOffset,
          ((1 - (i / 6)) * 32f) + itsSpriteOffset,
          itsSpriteSizeS, itsSpriteSizeS);
        itsSprites2[i] = Sprite.Create(
          itsTexture2, rect, itsSpritePivot,
          itsSpriteSizeS, 0, itsSpriteType);
      }
    }

    return itsTexture2;
  }

  //-------------------------------------------------
  private Texture2D GetTexture4()
  {
    if (!itsTexture4)
    {
      itsTexture4 = new Texture2D(256, 320, TextureFormat.ARGB32, false);

      // Eight sprites per row and ten rows, top row first. The sixteen sprites of one color fill
      // two rows, which is one 64-pixel band. Color 0 (indices 0 to 15) lands at y 288 and 256,
      // the band recolored with each group's last replacement. Color 4 (indices 64 to 79) lands at
      // y 32 and 0, the unrecolored sheet.
      for (int i = 0; i < 80; i++)
      {
        Rect rect = new Rect(
          ((i % 8) * 32f) + itsSpriteOffset,
          ((9 - (i / 8)) * 32f) + itsSpriteOffset,
          itsSpriteSizeS, itsSpriteSizeS);
        itsSprites4[i] = Sprite.Create(
          itsTexture4, rect, itsSpritePivot,
          itsSpriteSizeS, 0, itsSpriteType);
      }
    }

    return itsTexture4;
  }

  //-------------------------------------------------
  private Texture2D GetTextureF()
  {
    if (!itsTextureF)
    {
      itsTextureF = new Texture2D(32, 32, TextureFormat.ARGB32, false);

      Rect rect = new Rect(
        itsSpriteOffset, itsSpriteOffset, itsSpriteSizeS, itsSpriteSizeS);
      // This single sprite is what GetFieldSprite returns for the 256x65 layout.
      itsSpriteF = Sprite.Create(
        itsTextureF, rect, itsSpritePivot,
        itsSpriteSizeS, 0, itsSpriteType);
    }

    return itsTextureF;
  }

  //-------------------------------------------------
  public Sprite GetCellSprite(int theColor, int theLink, int thePhase)
  {
    // thePhase carries the highlight state of the calling cell. For the two full atlases, phase 0
    // to 2, color 0 to 4 and link 0 to 15 cover exactly sprites 0 to 239. For example, phase 2,
    // color 4, link 15 gives 160 + 64 + 15 = 239.
    switch (itsFaceType)
    {
    case enumFaceType.NL:
      return itsSprites0n[thePhase * 80 + theColor * 16 + theLink];

    case enumFaceType.NS:
      return itsSprites0s[thePhase * 80 + theColor * 16 + theLink];

    case enumFaceType.R1:
      // The small sheets keep a single alternate look, used when both phase and link are above
      // zero. Otherwise the lookup returns the color's base sprite.
      return itsSprites1[0 < thePhase && 0 < theLink ? 5 + theColor : theColor];

    case enumFaceType.R2:
      return itsSprites2[0 < thePhase && 0 < theLink ? 7 + theColor : 1 + theColor];

    case enumFaceType.R3:
    case enumFaceType.R4:
      // These two layouts ignore phase and both read the 256x320 atlas, which the 256x65 source
      // also fills.
      return itsSprites4[theColor * 16 + theLink];

    default:
      return itsSpritesF[3];
    }
  }

  //-------------------------------------------------
  public Sprite GetFieldSprite(bool theCongratsFlag)
  {
    // The 160x64 and 256x320 layouts fall back to itsSpritesF[1]. The 256x65 layout returns its
    // single field sprite whatever the flag is.
    switch (itsFaceType)
    {
    case enumFaceType.NL:
      return itsSprites0n[theCongratsFlag ? 241 : 240];

    case enumFaceType.NS:
      return itsSprites0s[theCongratsFlag ? 241 : 240];

    case enumFaceType.R2:
      return itsSprites2[theCongratsFlag ? 6 : 0];

    case enumFaceType.R3:
      return itsSpriteF;

    default:
      return itsSpritesF[1];
    }
  }

  //-------------------------------------------------
  public Sprite GetCongratsSprite()
  {
    // Only the two full atlases carry this strip; every other layout returns null, which callers
    // have to handle.
    switch (itsFaceType)
    {
    case enumFaceType.NL:
      return itsSprites0n[242];
    case enumFaceType.NS:
      return itsSprites0s[242];

    default:
      return null;
    }
  }

  public Sprite GetInfoSprite()
  {
    // Works like GetCongratsSprite but returns the widest strip of the bottom row (640 pixels on
    // the full atlas, 320 on the half-size one).
    switch (itsFaceType)
    {
    case enumFaceType.NL:
      return itsSprites0n[243];
    case enumFaceType.NS:
      return itsSprites0s[243];

    default:
      return null;
    }
  }
}
