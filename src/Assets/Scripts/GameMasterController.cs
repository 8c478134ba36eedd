/*
 * Drives the whole session from the Start coroutine. It waits until GameEnergize leaves OPENING,
 * then enables mouse input and buttons. It then repeatedly starts a game, polls the field until it
 * is no longer busy or the player aborts, shows the result, and waits for GameRestart or GameQuit.
 * Button handlers only change itsGamePhase, and the coroutine acts on the change at its next poll.
 * After ENDING it shuts down input and the field, and outside the editor it quits the application.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GameMasterController : MonoBehaviour
{
    [SerializeField]
    private GameInfoDisplay itsInfoDisplay;

    [SerializeField]
    private UiButtonSwitcher itsQuitButtonSwitch;
    [SerializeField]
    private UiButtonSwitcher itsRestartButtonSwitch;
    [SerializeField]
    private UiButtonSwitcher itsSettingButtonSwitch;
    [SerializeField]
    private UiButtonSwitcher itsHelpButtonSwitch;

    [SerializeField]
    private Text itsMessageText;

    [SerializeField]
    private GameObject itsSettingPlane;
    [SerializeField]
    private GameObject itsHelpPlane;

    private GameFieldManager itsGameField;
    private MouseClickDispatcher itsMouseDispatcher;

    private enum enumGamePhase
    {
        OPENING,
        START,
        RUN,
        ABORT,
        RESULT,
        ENDING,
    }
    /// <summary>
    /// Written by the button handlers and read by the Start coroutine.
    /// </summary>
    enumGamePhase itsGamePhase = enumGamePhase.OPENING;

    private void Awake()
    {
        itsGameField = GetComponent<GameFieldManager>();
        itsMouseDispatcher = GetComponent<MouseClickDispatcher>();
    }
    private IEnumerator Start()
    {
        // Counts 0.1 s polls of the game loop, about 15 s in total, while the Shift hint is shown.
        // The hint reappears at each game start until the count runs out.
        int theGuideTime = 150;

        // ボタンの操作を禁止
        itsQuitButtonSwitch.SetInteractable(false);
        itsRestartButtonSwitch.SetInteractable(false);
        itsSettingButtonSwitch.SetInteractable(false);
        itsHelpButtonSwitch.SetInteractable(false);

        // 機能選択モードの準備
        itsMessageText.text = "ChainShot EX ver." + Application.version;

        // 機能選択モードの起動待ち
        yield return new WaitWhile(() => itsGamePhase == enumGamePhase.OPENING);
        yield return new WaitForSeconds(0.2f);

        // マウスクリックの参照開始
        itsMouseDispatcher.SetActive(true);

        itsMessageText.text = "";

        // ボタンの操作を解禁
        itsQuitButtonSwitch.SetInteractable(true);
        itsSettingButtonSwitch.SetInteractable(true);
        itsHelpButtonSwitch.SetInteractable(true);

        // 情報パネルの機能をスタート
        itsInfoDisplay.SetActive(true);

        // Each pass of this loop is one game. RESULT is left either to START through GameRestart,
        // which loops again, or to ENDING through GameQuit, which exits.
        while (itsGamePhase != enumGamePhase.ENDING)
        {
            // 通常動作の開始
            itsGamePhase = enumGamePhase.RUN;
            itsGameField.GameStart();
            yield return new WaitForSeconds(1.0f);

            // Polling starts after 1 s. If the dealt field has no cluster, RefBusy is already
            // false and the result is shown at once.
            if (0 < theGuideTime)
            {
                itsMessageText.text = "［shift］キーで駒の残数を表示します。";
            }

            while (itsGameField.RefBusy())
            {
                if (itsGamePhase == enumGamePhase.ABORT)
                {
                    break;
                }

                if (0 < theGuideTime)
                {
                    --theGuideTime;
                    if (theGuideTime == 0)
                    {
                        itsMessageText.text = "";
                    }
                }

                yield return new WaitForSeconds(0.1f);
            }

            // The field may still be inside a sequence, where GameAbort only sets a request, so
            // the loop waits until the field settles.
            if (itsGamePhase == enumGamePhase.ABORT)
            {
                itsGameField.GameAbort();
                itsMessageText.text = "中断しました。";

                // フィールドのシーケンス終了まで待機
                while (itsGameField.RefBusy())
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }
            else
            {
                if (itsGameField.RefClearStatus())
                {
                    itsMessageText.text = "全部消えました。";
                }
                else
                {
                    itsMessageText.text = "手詰まりです。";
                }
            }

            itsGamePhase = enumGamePhase.RESULT;
            itsRestartButtonSwitch.SetInteractable(true);

            // Only GameRestart or GameQuit move the phase out of RESULT.
            while (itsGamePhase == enumGamePhase.RESULT)
            {
                yield return new WaitForSeconds(0.1f);
            }

            itsMessageText.text = "";
            itsGameField.FieldReset();
            yield return new WaitForSeconds(0.1f);
        }

        itsInfoDisplay.SetActive(false);

        // マウスクリックの参照終了
        itsMouseDispatcher.SetActive(false);
        yield return new WaitForSeconds(0.1f);

        itsGameField.GameQuit();
        yield return new WaitForSeconds(0.1f);

        itsMessageText.text = "ー 終了 ー";

        if (!Application.isEditor)
        {
            yield return new WaitForSeconds(0.1f);

            Application.Quit();
        }
    }

    // 状態遷移コントロール
    public void GameEnergize()
    {
        itsGamePhase = enumGamePhase.START;
    }
    /// <summary>
    /// In RESULT it ends the session and locks every button. During RUN it requests an abort. Other
    /// phases ignore it.
    /// </summary>
    public void GameQuit()
    {
        if (itsGamePhase == enumGamePhase.RESULT)
        {
            itsQuitButtonSwitch.SetInteractable(false);
            itsRestartButtonSwitch.SetInteractable(false);
            itsSettingButtonSwitch.SetInteractable(false);
            itsHelpButtonSwitch.SetInteractable(false);
            itsGamePhase = enumGamePhase.ENDING;
        }
        else
        {
            if (itsGamePhase == enumGamePhase.RUN)
            {
                itsGamePhase = enumGamePhase.ABORT;
            }
        }
    }
    /// <summary>
    /// Works only from RESULT. The phase START makes the loop run another game.
    /// </summary>
    public void GameRestart()
    {
        if (itsGamePhase == enumGamePhase.RESULT)
        {
            itsRestartButtonSwitch.SetInteractable(false);
            itsGamePhase = enumGamePhase.START;
        }
    }
    /// <summary>
    /// Each call creates a new instance of the prefab.
    /// </summary>
    public void GameSetting()
    {
        Instantiate(itsSettingPlane);
    }
    public void GameHelp()
    {
        Instantiate(itsHelpPlane);
    }
}
