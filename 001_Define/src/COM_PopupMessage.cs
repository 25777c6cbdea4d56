/*
 * Shows the mailbox popup and lets the user claim all claimable rewards at once. When the popup is
 * enabled it asks the platform controller for mailbox items. When the JSON list arrives in
 * OnReceiveNetwork, it rebuilds the MessageItem rows from it. A "getmessage" reply stores the
 * array and rebuilds the rows. A "receivemessages" reply also updates user info, rebuilds the
 * rows, and compares the previous array with the new one so that each message that disappeared is
 * logged as a chip or ticket acquisition. Hide plays the tween in reverse and destroys the popup
 * when the tween finishes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Lobby.UpperMenuBar.Message;
using System.Collections;
using SimpleJSON;

public class COM_PopupMessage : GameBehaviour
{
    private UIGrid grid;
    private UIScrollView scrollView;
    /// <summary>
    /// These are the rows currently shown, in the order the rebuild added them. OnClickAcceptAll
    /// reads this list and HideExpiredItem removes entries from it.
    /// </summary>
    private List<MessageItem> items;
    private GameObject messageItemPrefab;
    private GameObject noMessageLabel;
    private GameObject btnAcceptAll;
    private AcceptResult acceptResult;
    private EventDelegate onFinished;
	/// <summary>
	/// Holds the last message array received. On a receivemessages reply it is compared with the
	/// new array and then replaced by it.
	/// </summary>
	private SimpleJSON.JSONArray oldNAMsgList;	// trackLog

	[SerializeField]
	private TweenScale tween;

    void Start()
    {
        items = new List<MessageItem>();
        acceptResult = transform.Find("ForegroundPanel/AcceptResult").GetComponent<AcceptResult>();
        noMessageLabel = transform.Find("Background/Contents/NoMessageLabel").gameObject;
        btnAcceptAll = transform.Find("Background/BtnAcceptAll").gameObject;

        scrollView = transform.Find("Background/Contents/ScrollView").GetComponent<UIScrollView>();
        grid = transform.Find("Background/Contents/ScrollView/Grid").GetComponent<UIGrid>();
        messageItemPrefab = AssetBundleManager.getAsset<GameObject>("AssetBundles/Lobby_Common/UI/Popup/MessageItem", "MessageItem", "Lobby_Common");
        // A single instance is kept so that Hide can add it to the tween and OnFinished can remove
        // the same delegate.
        onFinished = new EventDelegate(this, "OnFinished");

		// Hidden at start; UpdateList shows it only when at least one message is present.
		btnAcceptAll.SetActive(false);

		ValrinorPlatformController.Inst.SendLogBucket(Define.InfoRule.ZINNYLOG_MODECODE.mail_mode);
    }

    public void OnClickAcceptAll()
    {
        // When Helper.LockExecute.LOCK returns false, the click does nothing.
        if (!Helper.LockExecute.LOCK("OnClickAcceptAll", 2f))
            return;
        List<long> newRequest = new List<long>();
        // This is the room left for each currency below 999999999999. For example, a chip balance
        // of 999999999000 leaves 999, so a 1000-chip reward makes 999 - 1000 = -1 and stops the
        // loop.
        long addChip = 999999999999L - Main.Inst.gameManager.UserMgr.Get().chip;
        long addTicket = 999999999999L - Main.Inst.gameManager.UserMgr.Get().ticket;

		// Rows are checked in list order. Free spin rows are skipped. An expired row aborts the
		// whole claim before anything is sent. Chip and ticket rows must fit the remaining room.
		// All other rows are collected into newRequest.
		for (int indexAccept = 0; indexAccept < items.Count; indexAccept++)
        {
            //FreeSpinは除外        
            if (items[indexAccept].reward.Type == Define.Common.RewardType.FreeSpin)
                continue;
            //시간 우선 체크
            if (items[indexAccept].fLabelTimer - Time.realtimeSinceStartup <= 0)
            {
                // The confirm callback rebuilds the list by unregistering the back button and
                // running OnEnable again.
                PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM, false, true)
                {
                    strTitle = ISingleton<LanguageTable>.Inst.Get("popup:title_confirm"),
                    strDescription = ISingleton<LanguageTable>.Inst.Get("message:err_expire"),
                    callbackConfirm = new EventDelegate.Callback(() => { UpdateList(); })
                });
                return;
            }
            //잔고 체크
            if (items[indexAccept].reward.Type == Define.Common.RewardType.Chip || items[indexAccept].reward.Type == Define.Common.RewardType.Ticket)
            {
                //밸런스 체크
                bool isChip = items[indexAccept].reward.Type == Define.Common.RewardType.Chip;
                long balance = isChip ? addChip : addTicket;
                if (balance - items[indexAccept].reward.Value < 0)
                {
                    //여태 것을 물었는데에, 더 이상 받는 것이 불가능해서 여태까지 받는 것만 물고(받음), 종료.
                    NetSender.Inst.Request_ReceiveMessage(newRequest.ToArray());
                    string type = ISingleton<LanguageTable>.Inst.Get(isChip ? "common:chip" : "common:ticket");
                    PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM, false, true)
                    {
                        strTitle = ISingleton<LanguageTable>.Inst.Get("popup:title_confirm"),
                        strDescription = string.Format(ISingleton<LanguageTable>.Inst.Get("popup:err_limit_inven"), type)
                    });
                    return;
                }
				if(isChip)
				{
                    // Lowers the remaining room so that later rewards of the same type are checked
                    // against what this claim already adds.
                    addChip -= items[indexAccept].reward.Value;
				} else {
					addTicket -= items[indexAccept].reward.Value;
				}
                newRequest.Add(items[indexAccept].Id);
            }
            else
            {
                // Rewards other than chips and tickets are added without any balance check.
                newRequest.Add(items[indexAccept].Id);
            }
        }

        // When every row was skipped, or the list is empty, no request is sent.
        if (newRequest.Count != 0)
        {
            NetSender.Inst.Request_ReceiveMessage(newRequest.ToArray());
        }
    }

    void OnEnable()
    {
        // Each enable requests a fresh list. The loading indicator attached here is removed near
        // the end of the UpdateList coroutine.
        RequestMessageList();
        BackButtonController.Inst.Register(this, Hide, true);
		Helper.LoadingAttacher.ATTACH (gameObject);
    }

    /// <summary>
    /// Calls OnEnable directly to request the list again. The back-button entry is removed first
    /// because OnEnable registers Hide again.
    /// </summary>
    void UpdateList()
    {
        BackButtonController.Inst.Unregister(this);
        OnEnable();
    }

    void RequestMessageList()
    {
        ValrinorPlatformController.Inst.RequestMailboxItems();
    }


    public void Hide()
    {

        if (tween != null)
        {
            tween.PlayReverse();
            // The handler is added after PlayReverse, so OnFinished destroys the popup when the
            // reverse play ends. Without a tween, only the back-button entry is removed.
            tween.AddOnFinished(onFinished);
        }
        BackButtonController.Inst.Unregister(this);
    }

    protected void OnFinished()
    {
        if (tween != null)
        {
            tween.RemoveOnFinished(onFinished);
        }
        Destroy(gameObject);
    }

    public override void OnReceiveNetwork(Param param)
    {
        // Replies that arrive while the popup is inactive, or that have no parsed body N, are
        // ignored.
        if (!gameObject.activeSelf)
            return;

        if (param.netData.N == null)
            return;

        switch (param.netData.key)
        {
            case "getmessage":
                // The array is kept so that a later receivemessages reply can be compared against
                // it.
                oldNAMsgList = param.netData.N["characterInfo"]["characterMessageBox"].AsArray;
                StartCoroutine(UpdateList(oldNAMsgList));
                break;
            case "receivemessages":
                SimpleJSON.JSONNode tempData = param.netData.N["characterInfo"];
                // Refreshes stored user info from the same characterInfo node whose
                // characterMessageBox holds the remaining messages.
                Main.Inst.gameManager.UserMgr.UpdateUserInfo(tempData, true);
                SimpleJSON.JSONArray newNAMsgList = tempData["characterMessageBox"].AsArray;
                StartCoroutine(UpdateList(newNAMsgList));

				// Must run before oldNAMsgList is replaced, because it needs the array from before
				// the claim.
				CheckTrackLogData(oldNAMsgList, newNAMsgList);
                oldNAMsgList = newNAMsgList;
                break;
        }
    }

    /// <summary>
    /// Compares messages by msgId with a nested loop. Each old message missing from the new array
    /// is logged with its count, msgType and sender id. For example, old ids {1,2,3} and new ids
    /// {3} log messages 1 and 2. Reward types other than "chip" and "ticket" are not logged.
    /// </summary>
    private void CheckTrackLogData(SimpleJSON.JSONArray oldNAMsgList, SimpleJSON.JSONArray newNAMsgList)
    {
        int oldJsonCnt = oldNAMsgList.Count;
        int newJsonCnt = newNAMsgList.Count;
        for(int i=0; i<oldJsonCnt; i++)
        {
            bool isExist = false;
            for(int j=0; j<newJsonCnt; j++)
            {
                if(oldNAMsgList[i]["msgId"].Value == newNAMsgList[j]["msgId"].Value)
                {
                    isExist = true;
                    break;
                }
            }

            if(!isExist)
            {
                string itemType = oldNAMsgList[i]["rewardItemType"].Value;
                if(string.Equals(itemType, "chip"))
                {
                    ISingleton<TrackLogManager>.Inst.ChipAcq(
                        oldNAMsgList[i]["rewardItemCnt"].Value,
                        oldNAMsgList[i]["msgType"].Value,
                        oldNAMsgList[i]["fromCharacterID"].Value
                    );
                } else if(string.Equals(itemType, "ticket"))
                {
                    ISingleton<TrackLogManager>.Inst.TicketAcq(
                        oldNAMsgList[i]["rewardItemCnt"].Value,
						oldNAMsgList[i]["msgType"].Value,
						oldNAMsgList[i]["fromCharacterID"].Value
					);
				}
			}
        }
    }

    /// <summary>
    /// Rows are built from the last array entry to the first, so items ends up in reverse array
    /// order. For example, with existing rows 5 and 6 and messages [6,7], id 7 gets a new row and
    /// row 6 is reused, giving items [7,6]; row 5 is then destroyed.
    /// </summary>
    private IEnumerator UpdateList(JSONArray messages)
    {
        List<MessageItem> tempList = new List<MessageItem>();
        // Takes a snapshot of the current rows so items can be cleared and refilled in the new
        // order while reused rows are found in tempList.
        tempList.InsertRange(0, items);
        items.Clear();

        noMessageLabel.gameObject.SetActive(messages.Count > 0 ? false : true);
        btnAcceptAll.gameObject.SetActive(messages.Count > 0 ? true : false);
        scrollView.ResetPosition();

        for (int i = messages.Count - 1; i >= 0; i--)
        {
            MessageItem target = null;
            if (tempList.Count != 0)
            {
                target = tempList.Find(item => item.Id == Convert.ToInt64(messages[i]["msgId"].Value));
            }
            if (target == null)
            {
                GameObject newObject = Util.Instantiate(messageItemPrefab, grid.gameObject);
                target = newObject.GetComponent<MessageItem>();
                // The index passed is the position in the message array. HideExpiredItem is passed
                // as the callback that removes a row.
                target.Init(gameObject, messages[i], i, HideExpiredItem);
            }
            else
            {
                tempList.Remove(target);
            }
            items.Add(target);
        }

        for (int i = 0; i < tempList.Count;i++ )
        {
            // Rows are deactivated and detached before Destroy, which in Unity takes effect only
            // at the end of the frame, so the grid no longer sees them as children.
            tempList[i].gameObject.SetActive(false);
            tempList[i].transform.parent = null;
            GameObject.Destroy(tempList[i].gameObject);
        }

		Helper.LoadingAttacher.DEATTACH (gameObject);
        // Waits one frame before the grid lays out its children.
        yield return null;

        grid.Reposition();
    }


    /// <summary>
    /// Removes a single row without a full rebuild. repositionNow asks the grid to lay out its
    /// children again.
    /// </summary>
    private void HideExpiredItem(MessageItem item)
    {
        item.gameObject.SetActive(false);
        item.transform.parent = null;
        items.Remove(item);
        grid.repositionNow = true;
        scrollView.ResetPosition();
        GameObject.Destroy(item.gameObject);
    }
}
