/*
 * Shows a friend's table invitation. Show loads the prefab asynchronously, and Init copies the
 * friend, slot and table ids and the profile from the JSON. Accept or decline sends one response
 * with those ids and calls Close, which frees the popup scheduler at once and destroys the object
 * after the reverse tween. The closing flag keeps a second tap from sending another response.
 */
using System;
using Helper;
using UnityEngine;

using SimpleJSON;
using Define;


public class PopupInvitation : MonoBehaviour
{
    public int slotId { get; private set; }
    public string tableId { get; private set; }
    public long friendId { get; private set; }

    [SerializeField]
    private UserInfoUIController userInfoUIController;
    [SerializeField]
    private UILabel nameLabel;
    [SerializeField]
    private TweenScale tween;

    private EventDelegate onFinished;
    private bool closing;

    static public bool Show(object param)
    {
        JSONNode node = (JSONNode)param;

        // A null node returns false; otherwise true is returned before the asset has loaded.
        if (node == null)
            return false;

        AssetBundleManager.getAssetAsync<GameObject>(Main.Inst, Define.AssetBundle.PopupInvitation, (obj) =>
        {
            var go = Util.Instantiate(obj, FindObjectOfType<UIRoot>().gameObject);
            PopupInvitation popup = go.GetComponent<PopupInvitation>();
            popup.Init(node);
            popup.gameObject.SetActive(true);
        });

        return true;
    }
    
    void Start()
    {
        // Kept in a field so the same delegate can be removed in OnFinished.
        onFinished = new EventDelegate(this, "OnFinished");
    }

    public void Init(JSONNode node)
    {
        // Convert.ToInt64 throws when the id is not numeric.
        this.friendId = Convert.ToInt64(node["friendCharacterID"].Value);
        this.slotId = node["slotId"].AsInt;
        this.tableId = node["tableId"].Value;

        // 닉네임, 레벨 이미지 업데이트
        JSONNode userNode = node["characterInfo"];
        string name = userNode["characterName"].Value; 
        userInfoUIController.SetName(name);
        userInfoUIController.SetLevel(userNode["characterLevel"].AsInt);
        userInfoUIController.SetProfile(userNode["characterThumb"].Value, userNode["characterID"].Value, userNode["characterVipTier"].AsInt);
        nameLabel.text = name;
    }

    void OnEnable()
    {
        // Pressing back counts as declining.
        BackButtonController.Inst.Register(this, OnClickDecline);
        tween.Play(true);
    }
    
    public void OnClickAccept()
    {
        if (closing)
            return;
        NetSender.Inst.Request_InviteTableAcceptNDecline(friendId, slotId, tableId, true);
        Close();
    }
    
    public void OnClickDecline()
    {
        if (closing)
            return;
        NetSender.Inst.Request_InviteTableAcceptNDecline(friendId, slotId, tableId, false);
        Close();
    }
    
    private void Close()
    {
        closing = true;
        // The scheduler moves on as soon as the closing tween starts, not after the object is
        // destroyed.
        Main.Inst.popupScheduler.ShowNext();

        tween.Play(false);
        // The tween plays in reverse, and OnFinished unregisters the back handler and destroys the
        // object when it ends.
        tween.AddOnFinished(onFinished);
    }
    
    private void OnFinished()
    {
        BackButtonController.Inst.Unregister(this);
        tween.RemoveOnFinished(onFinished);
        Destroy(gameObject);
    }
}
