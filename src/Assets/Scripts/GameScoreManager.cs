/*
 * Tracks the score of the current game and the best record for each field size and colour count.
 * Records live in a 200-byte block from UserDataManager as 63 packed 25-bit values, one for each
 * combination of width 8–20, height 8–12 in steps of 2, and 3–5 colours. Missing or wrongly sized
 * data is rebuilt from PlayerPrefs scores or defaults. GameStart selects a record, CellDelete
 * updates the running score, and GameEnd compares the result with the record and writes it back
 * when beaten.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameScoreManager : MonoBehaviour
{
    [SerializeField]
    private GameObject itsScorePanel;

    [SerializeField]
    private Text itsGameTypeText;
    [SerializeField]
    private Text itsGameRemainText;
    [SerializeField]
    private Text itsGameScoreText;

    [SerializeField]
    private Text itsRecordRemainText;
    [SerializeField]
    private Text itsRecordScoreText;

    private UserDataManager itsUserData;

    private int itsFieldSizeW;
    private int itsFieldSizeH;
    private int itsColorSize;
    private string itsPrefsKey;

    /// <summary>
    /// Cells still on the field, counted down from W×H by CellDelete.
    /// </summary>
    private int itsCellCount;
    private int itsScore;
    /// <summary>
    /// Best record for the current setting: fewest cells left, and then the highest score at that
    /// count.
    /// </summary>
    private int itsHighCount;
    private int itsHighScore;

    private byte[] itsRecordData;
    private int itsRecordIndex;

    private bool isDisplayActive;

    private void Start()
    {
        // ユーザーデータの読み込み
        itsUserData = GetComponent<UserDataManager>();
        itsRecordData = itsUserData.ReadBytes();
        // Data is rebuilt unless it is exactly 200 bytes. 7 widths × 3 heights × 3 colours give 63
        // records of 25 bits, 1575 bits, and one more 25-bit field brings the total to 1600 bits,
        // which is 200 bytes.
        if (itsRecordData == null || itsRecordData.Length != 200)
        {
            LogHandler.DisplayLog("UserData is null");

            itsRecordData = new byte[200];
            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    for (int k = 0; k < 3; k++)
                    {
                        itsRecordIndex = (i * 9) + (j * 3) + k;

                        // Each record packs (240 - best remaining) * 100000 + best score. The
                        // default has remaining W×H and score 0: for an 8×8 field this is
                        // (240-64)*100000 = 17600000. The key uses the same W*1000+H*10+C form as
                        // five digits, for example 08083.
                        int theCellCount = (240 - (i + 4) * (j + 4) * 4) * 100000;
                        int theDefValue = PlayerPrefs.GetInt("UserPrefs_Score" + ((i + 4) * 2 * 1000 + (j + 4) * 2 * 10 + (k + 3)).ToString("D5"), theCellCount);

                        BitArrayUtil.SetInt(itsRecordData, itsRecordIndex * 25, 25, theDefValue);
                    }
                }
            }

            // The 25 bits after the last record are set to 0.
            BitArrayUtil.SetInt(itsRecordData, 1575, 25, 0x000000);

            itsUserData.WriteBytes(itsRecordData);

            LogHandler.DisplayLog("WriteInitialData");
        }

        itsScorePanel.SetActive(false);
    }

    public void GameStart(int theSizeW, int theSizeH, int theSizeC)
    {
        // The record is looked up only when the setting changes. The cached sizes start at 0, so
        // the first game always loads it.
        if (theSizeW != itsFieldSizeW || theSizeH != itsFieldSizeH || theSizeC != itsColorSize)
        {
            itsFieldSizeW = theSizeW;
            itsFieldSizeH = theSizeH;
            itsColorSize = theSizeC;

            // Record slot for the setting: 16×10×4 gives 4*9 + 1*3 + 1 = 40, read from bit 1000.
            itsRecordIndex = ((itsFieldSizeW - 8) / 2) * 9 + ((itsFieldSizeH - 8) / 2) * 3 + (itsColorSize - 3);
            int theHighRecord = BitArrayUtil.GetInt(itsRecordData, itsRecordIndex * 25, 25);

            itsPrefsKey = "UserPrefs_Score" + (theSizeW * 1000 + theSizeH * 10 + theSizeC).ToString("D5");
            // Unpacking 17600000 gives a high count of 240-176 = 64 and a score of 0.
            itsHighCount = 240 - theHighRecord / 100000;
            itsHighScore = theHighRecord % 100000;

            itsGameTypeText.text = theSizeW.ToString() + "×" + theSizeH.ToString() + "×" + theSizeC.ToString();
            itsRecordRemainText.text = itsHighCount.ToString();
            itsRecordScoreText.text = itsHighScore.ToString();
        }

        // スコアを初期化
        itsCellCount = theSizeW * theSizeH;
        itsScore = 0;

        itsGameRemainText.text = itsCellCount.ToString();
        itsGameScoreText.text = itsScore.ToString();

        if (!isDisplayActive)
        {
            itsScorePanel.SetActive(true);
            isDisplayActive = true;
        }
    }

    /// <summary>
    /// Removing n cells adds (n-1)², so a cluster of 2 scores 1 and a cluster of 5 scores 16.
    /// </summary>
    public void CellDelete(int theDeleteCount)
    {
        // カウントダウン
        itsCellCount -= theDeleteCount;

        // スコア加算
        itsScore += (theDeleteCount - 1) * (theDeleteCount - 1);

        // スコアボード更新
        itsGameRemainText.text = itsCellCount.ToString();
        itsGameScoreText.text = itsScore.ToString();
    }

    public void GameEnd(int theCellRemain)
    {
        // The field's remaining count must match this count. A mismatch is only logged and no
        // record is written.
        if (theCellRemain == itsCellCount)
        {
            // スコアテストと更新
            if (itsCellCount < itsHighCount)
            {
                // ハイカウントスコアを更新
                itsHighCount = itsCellCount;
                itsHighScore = itsScore;

                // Fewer cells left beats any score. The packing relies on the score staying below
                // 100000, so it does not carry into the count part.
                BitArrayUtil.SetInt(itsRecordData, itsRecordIndex * 25, 25, (240 - itsHighCount) * 100000 + itsHighScore);
                itsUserData.WriteBytes(itsRecordData);

                itsRecordRemainText.text = itsHighCount.ToString();
                itsRecordScoreText.text = itsHighScore.ToString();
            }
            else if (itsCellCount == itsHighCount && (itsHighScore < itsScore))
            {
                // ハイスコアを更新
                itsHighScore = itsScore;

                BitArrayUtil.SetInt(itsRecordData, itsRecordIndex * 25, 25, (240 - itsHighCount) * 100000 + itsHighScore);
                itsUserData.WriteBytes(itsRecordData);

                itsRecordScoreText.text = itsHighScore.ToString();
            }
        }
        else
        {
            LogHandler.DisplayLog("Score test error");
        }
    }

    /// <summary>
    /// Clears the score and shows ××× in its place. The stored record is left as it is.
    /// </summary>
    public void GameAbort()
    {
        // スコアを中止する
        itsScore = 0;
        itsGameScoreText.text = "×××";
    }

    /// <summary>
    /// Hides the panel; the next GameStart shows it again.
    /// </summary>
    public void GameQuit()
    {
        // スコアパネルを解除する
        itsScorePanel.SetActive(false);
        isDisplayActive = false;
    }
}
