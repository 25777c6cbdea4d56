/*
 * Runs the line-count button of a slot machine. Start defers Init until Main.WaitAttach calls it.
 * Init finds the labels, shows the current line count, sets slotManager's line number to the slot
 * table's max_line, and disables the button with its checkmark shown when line_type is not 1.
 * OnPress records the press time; when the button is held over a second while the reels are not
 * rolling, Update sets the maximum line and flags a long press. That flag makes the following
 * OnClick do nothing, while a normal click sends the LINE button type.
 */
using UnityEngine;

using Valrinor;

public class LineButtonController : MonoBehaviour
{
    private UISprite background;
    private UILabel btnName;
    private UILabel btnLabel;
    private UISprite checkMark;

    private float _longClickDuration = 1.0f;
    /// <summary>
    /// Real-time stamp of the current press; -1 means not pressed, and Update then returns at once.
    /// </summary>
    private float _lastPress = -1.0f;
    /// <summary>
    /// Set by a long press so that the OnClick coming after release is ignored.
    /// </summary>
    private bool _longPressed = false;

    // Use this for initialization
    void Start()
    {
		Main.WaitAttach (this, Init);
    }

	void Init()
	{
		Transform t = null;

		t = transform.Find("Background");
		Transform child = t.Find("Label");
		btnLabel = child.GetComponent<UILabel>();

		child = t.Find("Name");
		btnName = child.GetComponent<UILabel>();

		checkMark = t.Find("Checkmark").GetComponent<UISprite>();
		checkMark.gameObject.SetActive(false);

		// The label is filled from GetLineCount before SetLineNum is applied below.
		SetValue(Main.GetInstance().slotManager.GetLineCount());

		var DB_Slot = ISingleton<DBManager>.Inst.GetTable("slot").Mapping<DB_Slot>(Main.Inst.gameManager.currentSlotID);
		Main.Inst.slotManager.SetLineNum(DB_Slot.max_line);
		// Only line_type 1 keeps the button usable; any other value disables it and shows the
		// checkmark.
		if (!CheckNineLine())
		{
			SetDisableBtn();
			checkMark.gameObject.SetActive(true);
		}	
	}


    void Update()
    {
        if (_lastPress < 0.0f)
            return;

        // realtimeSinceStartup is unaffected by time scale. A 1.2 s hold fires once, because
        // _lastPress is reset; while the reels roll the check simply repeats each frame.
        if (Time.realtimeSinceStartup - _lastPress > _longClickDuration)
        {
            if(Main.Inst.slotManager.slotState != Define.GameRule.SLOT_STATE.ROLLING)
            {
                Main.Inst.slotManager.SetMaxLine();
                _lastPress = -1.0f;
                _longPressed = true;
            }
        }

    }

    bool CheckNineLine()
    {
        var DB_Slot = ISingleton<DBManager>.Inst.GetTable("slot").Mapping<DB_Slot>(Main.Inst.gameManager.currentSlotID);
        if (DB_Slot.line_type == 1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    void SetDisableBtn()
    {
        UIButtonAdapter ad = GetComponent<UIButtonAdapter>();
        ad.SetEnableBtn(false);
    }

    public void SetValue(int value)
    {
        string strValue = value.ToString();
        btnLabel.text = strValue;
    }


    public void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            // Each new press clears any earlier long-press flag.
            _lastPress = Time.realtimeSinceStartup;
            _longPressed = false;
        }

        else
            _lastPress = -1.0f;
    }

    public void OnClick()
    {
        Debug.Log("OnClickBTN");
        if (_longPressed)
            return;
        // Clicks while the reels are ROLLING are ignored.
        if (Main.Inst.slotManager.slotState != Define.GameRule.SLOT_STATE.ROLLING)
		    Main.Inst.slotManager.ClickButton(Define.UIRule.INGAME_BUTTON_TYPE.LINE);
    }
}
