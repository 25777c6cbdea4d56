/*
 * Fills a friend card from a user profile (photo through the texture cache at 280x280, name and
 * VIP ring sprite) and, when clicked, passes its character id to the callback given to Load.
 */
using UnityEngine;

public class COM_FriendSlot : MonoBehaviour
{
    public UITexture texPhoto;
    public UILabel labelName;
    public UISprite sprVipTier;
    public UISprite sprFrame;

    public string characterId;

	System.Action<string> callbackClick;

	void Start () 
    {
	}
	
	public void Load(Define.InfoRule.UserProfile fr, System.Action<string> callbackClick = null)
    {
        characterId = fr.characterId;

		this.callbackClick = callbackClick;

        TextureCacheManager.Inst.Attach(this.texPhoto, fr.photo, 280, 280, FilterMode.Bilinear);

        labelName.text = fr.name;
        int vipTier = fr.vip;
        // A positive vipExperienceLevel replaces the real vip tier for the ring colour, e.g. vip 2
        // with experience level 5 shows the tier-5 ring.
        if (fr.vipExperienceLevel > 0)
            vipTier = fr.vipExperienceLevel;
        sprVipTier.spriteName = Define.UIRule.ColorUtil.GetVipRingColor(vipTier);

		if (null == callbackClick)
		{
			sprFrame.GetComponent<UIButton>().enabled = false;
		}
	}

    public void OnClick_Slot()
	{
		if (null != this.callbackClick)
		{
			this.callbackClick (characterId);
		}
    }
}
