/*
 * Shows a panel with the number of remaining cells per colour while either Shift key is held, but
 * only after SetActive(true). The counts are read from GameFieldManager.GetColorCount when Shift
 * goes down and are not refreshed while it stays held.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameInfoDisplay : MonoBehaviour
{
    [SerializeField]
    private GameFieldManager itsGameField;

    [SerializeField]
    private CellSpriteProvider itsSpriteProvider;

    [SerializeField]
    private Image[] itsFaceImage = new Image[5];

    [SerializeField]
    private Text[] itsFaceValue = new Text[5];

    private GameObject itsPanel;
    private bool itsActiveFlag;
    private bool itsVisibleFlag;

    private void Awake()
    {
        // The panel starts hidden.
        itsPanel = transform.Find("InfoPanel").gameObject;
        itsPanel.SetActive(false);
    }

    private void Update()
    {
        if (itsActiveFlag)
        {
            bool theShiftDown = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

            if (itsVisibleFlag)
            {
                if (!theShiftDown)
                {
                    itsVisibleFlag = false;
                    itsPanel.SetActive(false);
                }
            }
            else
            {
                if (theShiftDown)
                {
                    int[] theColorCount = itsGameField.GetColorCount();
                    for (int i = 0; i < 5; i++)
                    {
                        itsFaceImage[i].sprite = itsSpriteProvider.GetCellSprite(i, 0, 0);
                        itsFaceValue[i].text = theColorCount[i].ToString();
                    }

                    itsVisibleFlag = true;
                    itsPanel.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Turning the display off also hides a visible panel. A call with the current value does
    /// nothing.
    /// </summary>
    public void SetActive(bool theValue)
    {
        if (theValue != itsActiveFlag)
        {
            itsActiveFlag = theValue;
            if (!theValue && itsVisibleFlag)
            {
                itsVisibleFlag = false;
                itsPanel.SetActive(false);
            }
        }
    }
}
