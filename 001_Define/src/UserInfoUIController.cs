/*
 * Fills the parts of a user summary widget: an experience gauge, a level, a profile picture and a
 * name. Each setter reveals its section only when that section's root object is assigned.
 * SetProfile stores the character id that OnClickPicture later passes to the profile screen, and
 * ResetProfile clears it.
 */
using System;
using InfoRule = Define.InfoRule;
using Define;
using Helper;
using UnityEngine;

public class UserInfoUIController : MonoBehaviour
{
	[SerializeField]	private GameObject Exp;
	[SerializeField]	private GameObject Level;
	[SerializeField]	private GameObject Profile;
	[SerializeField]	private GameObject Name;
	[SerializeField]	private UISprite expGauge;
	[SerializeField]	private UILabel levelLabel;
	[SerializeField]	private UILabel nameLabel;
	[SerializeField]	private UISprite vipRing;
	[SerializeField]	private UITexture picture;
				
	private string lastPicPath;
	private string characterId;
	public bool popupWithOther;

	public void SetExp(float percentage)
	{
		if (Exp == null)
			return;
			
		Exp.SetActive(true);
		// fillAmount is a 0-to-1 fraction, so 0.75 fills three quarters of the gauge.
		expGauge.fillAmount = percentage;
	}

	public void SetLevel(int level)
	{
		if (Level == null)
			return;
			
		Level.SetActive(true);
		levelLabel.text = level.ToString();
	}

	public void SetProfile(string picPath, string id, int vipTier = -1)
	{
		if (Profile == null)
			return;
		
		Profile.SetActive(true);
		
		characterId = id;
		// The picture path is resolved through the others manager, always with SEX_TYPE.Other, and
		// the VIP ring is always hidden.
		string picture = Main.Inst.gameManager.OthersMgr.GetProfilePicture(characterId, picPath, InfoRule.SEX_TYPE.Other);
		TextureCacheManager.Inst.Attach(this.picture, picture, 280, 280, FilterMode.Bilinear);
		lastPicPath = picture;
		vipRing.gameObject.SetActive(false);
	}

	public void ResetProfile()
	{
		characterId = string.Empty;
	}

	public void SetName(string name)
	{
		if (Name == null)
			return;
			
		Name.SetActive(true);
		nameLabel.text = name;
	}
	
	public void OnClickPicture()
	{
		// After ResetProfile, or before any SetProfile call, this opens the profile with an empty
		// or null id.
		ProfileController.SHOW(ProfileController.Type.OtherInfo, characterId, popupWithOther);
	}
	
	void OnDisable()
	{
	}
}
