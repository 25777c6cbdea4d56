/*
 * Shows one seat for another player: name, VIP ring, photo, gift item and win effect, or an empty
 * Invite seat. Init caches the child widgets and must run first, ending in the empty state;
 * SetPlayerData fills the seat and Remove empties it again. SetId supplies the seat number that
 * keys both the win-effect lock and the user lookup behind the photo's popup menu, and the invite
 * popup is shared by every seat.
 */
using UnityEngine;
using InGame.InviteFriend;

public class OtherPlayer : MonoBehaviour
{
    GameObject root;
    UILabel lbName;
    UISprite spVipTier;
    UITexture photo;
    UISprite invite;

    UserPopupMenu popupMenu;

    GameObject item;
    Transform itemIcon;

    /// <summary>
    /// Static, so the prefab and its single popup instance are shared by all seats and created at
    /// most once.
    /// </summary>
    private static GameObject popupInvitePrefab = null;
    private static InGame.InviteFriend.PopupInvite popupInvite = null;

    private string resourceName = string.Empty;
    /// <summary>
    /// True while the seat is empty, forcing the next SetPlayerData to load the photo even if the
    /// resource name is unchanged.
    /// </summary>
    bool first = true;

    int level = 0;
    int uiID = 0;   //UI 순서

    int currentEffectType = -1;
    OtherWinTitleController winTitleCont;

    public void Init()
    {
        lbName = transform.Find("Name").GetComponent<UILabel>();
        spVipTier = transform.Find("Photo/VipTier").GetComponent<UISprite>();
        photo = transform.Find("Photo").GetComponent<UITexture>();
        item = transform.Find("Item").gameObject;
        itemIcon = item.transform.Find("ItemIcon");

        popupMenu = transform.Find("PopupMenu").GetComponent<UserPopupMenu>();

        invite = transform.Find("Invite").GetComponent<UISprite>();
        ColliderCheckerForNGUI cc = invite.GetComponent<ColliderCheckerForNGUI>();
        cc.FuncOnTouch = OnTouchInvite;

        cc = photo.GetComponent<ColliderCheckerForNGUI>();
        cc.FuncOnTouch = OnPopupMenu;

        // 유저의 Win 표시 컨트롤 불러오기
        winTitleCont = transform.Find("WinTitleEffect").GetComponent<OtherWinTitleController>();

        if (popupInvitePrefab == null)
        {
            popupInvitePrefab = AssetBundleManager.getAsset<GameObject>(Define.AssetBundle.PopupInvite);
        }

        Remove();
    }
    public void SetPlayerData(int Level, int vipLevel, string name, string resourceName)
    {
        level = Level;
        spVipTier.spriteName = Define.UIRule.ColorUtil.GetVipRingColor(vipLevel);
        lbName.text = name;

        // The photo texture is attached only when the seat was just emptied or the resource name
        // changed, so refilling with the same picture skips the reload.
        if (first || this.resourceName != resourceName)
        {
            first = false;
            this.resourceName = resourceName;
            photo.gameObject.SetActive(true);

            TextureCacheManager.Inst.Attach(photo, resourceName, 280, 280, FilterMode.Bilinear);
        }
        item.gameObject.SetActive(true);
    }

    public string GetSpriteName(int level)
    {
        // Level 5 gives user_frame_vip_05, but 10 gives user_frame_vip_010 because the 0 is fixed
        // text.
        return "user_frame_vip_0" + level.ToString();
    }

    /// <summary>
    /// 캬~ 당첨!
    /// </summary>
    /// <param name="type">0~4 / 0 = Win ~ 4 = JACKPOT</param>
    public void PlayEffect(int type)
    {
        // The lock key includes uiID, so each seat is throttled on its own; when LOCK returns
        // false the effect is skipped.
        if (!Helper.LockExecute.LOCK("playeffect" + uiID.ToString(), 5)) return;

        if (winTitleCont == null) return;
        winTitleCont.PlayWinTitle(type);


    }

    public void Remove()
    {
        lbName.text = "Invite";
        photo.gameObject.SetActive(false);
        item.SetActive(false);
        resourceName = string.Empty;
        first = true;
        OffPopupMenu();
        // Every GiftItemTimer under the item icon is destroyed so the emptied seat carries none
        // over.
        GiftItemTimer[] objs = itemIcon.GetComponentsInChildren<GiftItemTimer>();
        foreach (GiftItemTimer obj in objs)
        {
            Destroy(obj.gameObject);
        }
    }

    public void OnPopupMenu()
    {
        if (popupMenu == null) return;
        if (popupMenu.gameObject.activeInHierarchy)
        {
            OffPopupMenu();
            return;
        }
        popupMenu.gameObject.SetActive(true);

        Define.InfoRule.UserProfile targetInfo = Main.Inst.gameManager.OthersMgr.GetUserInfo(uiID);
        // The popup stays open even when no user data is found, only without a target id.
        if (targetInfo == null)
        {
            Debug.LogError("Can't found user data! :" + uiID);
            return;
        }

        popupMenu.SetTargetID(targetInfo.characterId);
    }

    public void OffPopupMenu()
    {
        if (popupMenu == null) return;
        popupMenu.gameObject.SetActive(false);
    }

    public void OnTouchInvite()     //초대 버튼 클릭
    {
        if (popupInvite == null)
        {
            // Created lazily under the scene's UIRoot on the first touch, then reused by all
            // seats.
            popupInvite = Util.Instantiate(popupInvitePrefab, UnityEngine.Object.FindObjectOfType<UIRoot>().gameObject).GetComponent<InGame.InviteFriend.PopupInvite>();
        }
        popupInvite.gameObject.SetActive(true);
    }

    public void SetId(int i)
    {
        uiID = i;
    }

    public Transform GetItemTransform()
    {
        return itemIcon;
    }
}
