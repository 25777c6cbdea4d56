/*
 * Runs the bottom panel's spin button and chat input. Update watches chatInput's selection,
 * starting _OpenChatLayout when the input gains focus and _CloseChatLayout when it loses focus.
 * Opening slides the camera and this panel, enlarges the chat clip area and hides the listed
 * menus. Closing returns everything to the positions recorded in Start. OnClick_OpenKeyboard and
 * OnHideKeyboard only change the selection, and Update carries out the layout change.
 */
using UnityEngine;
using System.Collections;
using System;
using Holoville.HOTween;
using System.Text.RegularExpressions;


public class IngameBottomPanelController : GameBehaviour
{
    // prefabs
    public Transform playerFrame = null;
    public Transform chatFrame = null;

    public UISprite backgroundOpened = null;
    public UIInput chatInput = null;

    public UIButton spinButton;

    public UIPanel chatClosePanelButton;

    public Transform[] menuForHide;

    private Vector3[] posMenuForHide = null;

    bool isKeyboardOpen = false;

    public void OnClick_Spin()
    {
        // Spin is ignored unless the auto button exists and is idle.
        if (AutoButtonController.Inst == null)
            return;

        if (AutoButtonController.Inst.AutoButtonState != AutoButtonController.BUTTON_STATE.IDLE)
            return;


        SpinController controller = AutoButtonController.Inst.getSpinController();

        if (controller != null)
        {
            controller.ClickingButton();
        }
    }

    tk2dCamera tkCamera;

    Vector3 posChat;
    Vector3 posCam;

    UIPanel chatPanel;
	// Use this for initialization
	void Start ()
    {
        // Rest positions of this panel and the tk2d camera; both coroutines tween back to these.
        posChat = this.gameObject.transform.localPosition;

        tkCamera = FindObjectOfType<tk2dCamera>();
        posCam = tkCamera.gameObject.transform.localPosition;

        chatPanel = chatFrame.FindChild("Layout/Scroll View").GetComponent<UIPanel>();

        chatInput.label.multiLine = false;
    }

    bool isSelected = false;

    void Update()
    {
        // isSelected holds the last focus state seen, so each coroutine starts once per change
        // rather than every frame.
        if (!isSelected && chatInput.isSelected)
        {
            Debug.Log("### Input Selected");
            isSelected = true;

            StartCoroutine(_OpenChatLayout());
        }
        else if (isSelected && !chatInput.isSelected)
        {
            Debug.Log("### Input Not Selected");
            isSelected = false;            

            StartCoroutine(_CloseChatLayout());
        }
    }

    public void OnSubmit_Input()
    {
        // \p{Cs} matches UTF-16 surrogate halves, so characters outside the Basic Multilingual
        // Plane are stripped before trimming. The result is cut to 50 characters, and nothing is
        // sent if it ends up empty, though the field is cleared either way.
        string value = chatInput.value;

        Debug.Log("### OnSubmit_Input: " + value);

        // 이모티콘 입력 막기
        value = Regex.Replace(value, @"\p{Cs}", string.Empty).Trim();

        if (value.Length > 50) value = value.Substring(0, 50);

        if (string.IsNullOrEmpty(value) == false)
        {
            NetSender.Inst.Request_ChatMessage(Main.Inst.gameManager.tableID, Main.Inst.gameManager.UserMgr.User.name, value);
        }

        chatInput.value = string.Empty;
    }

    public override void OnHideKeyboard(GameBehaviour.Param param)
    {
        chatInput.isSelected = false;
        chatInput.value = string.Empty;
    }

    public void OnClick_OpenKeyboard()
    {
        Debug.Log("### OnClick_OpenKeyboard");

        chatInput.isSelected = !chatInput.isSelected;
        chatInput.value = string.Empty;
    }

    
    IEnumerator _OpenChatLayout()
    {
        yield return null;

        Transform trChat = this.gameObject.transform;
        Transform trCam = tkCamera.transform;

        float sec = 0.5f;

        // The camera's target y is offset_y - 34, so a slot controller at local y 100 puts the
        // camera at 66, while the panel rises 1222 units.
        float offset_y = Main.Inst.slotManager.GetSlotController().gameObject.transform.localPosition.y;

        var parms_move1 = new TweenParms().Prop("localPosition", new Vector3(posCam.x, -(34 - offset_y), posCam.z), false);
        HOTween.To(trCam, sec, parms_move1);

        var parms_move2 = new TweenParms().Prop("localPosition", new Vector3(posChat.x, posChat.y + 1222, posChat.z), false);
        HOTween.To(trChat, sec, parms_move2);

        // NGUI clip regions are given as center and size. This raises the height from 108 to 220
        // and the center from -12 to 44, so the bottom edge stays at -66 while the top rises from
        // 42 to 154.
        chatPanel.baseClipRegion = new Vector4(-72, 44, 976, 220);

        backgroundOpened.gameObject.SetActive(true);


        HideComponents();
    }

    IEnumerator _CloseChatLayout()
    {
        Debug.Log("### _HideKeyboard()");

        // The short wait and recheck stop a quick reselect from closing the layout it would
        // reopen.
        yield return new WaitForSeconds(0.1f);

        if (isSelected)
            yield break;

        Transform trChat = this.gameObject.transform;
        Transform trCam = tkCamera.transform;

        float sec = 0.5f;

        var parms_move1 = new TweenParms().Prop("localPosition", new Vector3(posCam.x, posCam.y, posCam.z), false);
        HOTween.To(trCam, sec, parms_move1);

        var parms_move2 = new TweenParms().Prop("localPosition", new Vector3(posChat.x, posChat.y, posChat.z), false);
        HOTween.To(trChat, sec, parms_move2);

        chatPanel.baseClipRegion = new Vector4(-72, -12, 976, 108);

        backgroundOpened.gameObject.SetActive(false);

        isKeyboardOpen = false;

        // Menus come back only after the 0.5 s tween, and not at all if the input was selected
        // again in the meantime.
        Util.DelayAction(this, sec, () =>
        {
            if (isSelected)
                return;
            Debug.Log("### _HideKeyboard() - restore");
            playerFrame.gameObject.SetActive(true);
            RestoreComponents();
        });

    }

	void HideComponents()
	{
		if (menuForHide == null)
			return;

		int nSize = menuForHide.Length;

		// Original positions are saved only on the first hide, so later hides never record the
		// off-screen -10000 position as the original.
		if (posMenuForHide == null)
		{
			posMenuForHide = new Vector3[nSize];
			for (int i = 0; i < nSize; i++)
			{
				posMenuForHide[i] = menuForHide[i].localPosition;
			}
		}

		for (int i = 0; i < nSize; i++)
		{
			menuForHide[i].localPosition = new Vector3(0, -10000, 0);
		}
	}

	void RestoreComponents()
	{
		if (menuForHide == null) return;

		// There is nothing to restore if the menus were never hidden.
		if (posMenuForHide == null)
			return;

		int nSize = menuForHide.Length;

		for (int i = 0; i < nSize; i++)
		{
			menuForHide[i].localPosition = posMenuForHide[i];
		}
	}
}
