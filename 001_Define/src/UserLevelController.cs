/*
 * Shows the user's name, level, photo and an animated experience bar, and toggles a popup menu on
 * touch. Start fills the widgets and applies any current gift item, and OnUpdatedUserInfo
 * refreshes them later. On an experience change, CalcExp tweens the bar from the last known
 * percent to the new one through iTween, which calls ChangeValue on each step and CompletedValue
 * at the end. A drop in percent is treated as a level crossed: the bar first fills to 100, resets
 * to zero, and tweens again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Define;

public class UserLevelController : GameBehaviour 
{
	private UISprite					spExp;
	private UILabel						lbLevel;
	private int							nLevel;
	private UILabel						lbName;
	private UITexture					photo;
	private UserPopupMenu				popupMenu;
	private float						curExpPercent;
	/// <summary>
	/// Full bar width in pixels. The shown width is this times a 0..1 percent, e.g. 0.5 gives 141.
	/// </summary>
	private float						widthSpriteExp = 282f;
	void Start()
	{
		spExp = transform.Find("Level/Exp/Bar").GetComponent<UISprite>();
		lbLevel = transform.Find("Level/Label").GetComponent<UILabel>();
		photo = transform.Find("Profile/Picture").GetComponent<UITexture>();
		lbName = transform.Find("Name").GetComponent<UILabel>();

		lbName.text = Main.Inst.gameManager.UserMgr.Get().name;
		curExpPercent = Main.Inst.gameManager.UserMgr.GetCurrentExpPercent();

		spExp.width = (int)(widthSpriteExp * curExpPercent);
		// A zero percent hides the bar instead of showing a zero-width sprite.
		spExp.gameObject.SetActive(curExpPercent == 0 ? false : true);
		
		lbLevel.text = Main.Inst.gameManager.UserMgr.Get().level.ToString();

		ColliderCheckerForNGUI checker = GetComponent<ColliderCheckerForNGUI>();
		checker.FuncOnTouch = OnPopupMenu;

		popupMenu = transform.Find("PopupMenu").GetComponent<UserPopupMenu>();
		popupMenu.SetTargetID(Main.Inst.gameManager.UserMgr.Get().characterId);
		popupMenu.gameObject.SetActive(false);

		TextureCacheManager.Inst.Attach(photo, Main.Inst.gameManager.UserMgr.Get().photo, 280, 280);

		SetUserItem();
	}

	void SetUserItem()
	{
		Define.InfoRule.UserInfo uinfo = Main.Inst.gameManager.UserMgr.Get();
		// An item id of 0 means no current item. Otherwise the item is sent again with the user's
		// own character as the sole recipient.
		if(uinfo.currentItemId == 0)
		{
			return;
		}

		string characterID = Main.Inst.gameManager.UserMgr.Get().characterId;

		List<string> listID = new List<string>();
		listID.Add(characterID);

		Main.Inst.uiManager.SendGiftItem(uinfo.currentItemId, characterID, listID, uinfo.currentItemStartTime, false);
	}
	public override void OnLevelUp(Param param) 
	{
		nLevel = param.iVal;
	}

	public override void OnEarnExp(Param param) 
	{
	}

	private void CalcExp()
	{
		float delay = 1f;
		bool bCalcMore = false;

		float percent = Main.Inst.gameManager.UserMgr.GetCurrentExpPercent();
		Debug.Log(string.Format("### {0}/{1}", curExpPercent, percent));

		// The bar is hidden only when both the old and the new percent are zero.
		if (curExpPercent == percent && percent == 0f)
		{
			spExp.gameObject.SetActive(false);
		}
		else
		{
			spExp.gameObject.SetActive(true);
		}

		// A new percent lower than the cached one is read as a level crossed. Example: 0.8 to 0.2
		// tweens 80 to 100 first, then CompletedValue(true) resets and tweens 0 to 20.
		if (curExpPercent > percent)
		{
			percent = 1f;
			bCalcMore = true;
		}


        // Values are whole percentages, and iTween finds the callbacks by name on this GameObject,
        // so renaming ChangeValue or CompletedValue breaks the animation.
        iTween.ValueTo(gameObject, new System.Collections.Hashtable() {
		        							 { "from", Mathf.RoundToInt(curExpPercent * 100f) }, 
		                                     { "to", Mathf.RoundToInt(percent * 100f) }, 
		                                     { "time", delay }, 
		                                     { "onupdate", "ChangeValue" }, 
		                                     { "oncomplete", "CompletedValue" }, 
		                                     { "oncompleteparams", bCalcMore }
            });
	}

	public override void OnUpdatedUserInfo(Param param)
	{
		if (param.iVal == (int)Define.UpdateEvent.ExpChanged)
		{
			CalcExp();
		}
		else if(param.iVal == (int)Define.UpdateEvent.BasicInfo)
		{
			lbName.text = Main.Inst.gameManager.UserMgr.Get().name;
			lbLevel.text = Main.Inst.gameManager.UserMgr.Get().level.ToString();
			TextureCacheManager.Inst.Attach(photo, Main.Inst.gameManager.UserMgr.Get().photo, 280, 280);
		}
	}
	
	private void ChangeValue(int newValue)
	{
		// newValue is a whole percent, e.g. 50 gives 282 * 0.5 = 141.
		spExp.width = (int)(widthSpriteExp * (newValue * 0.01f));
	}
	
	private void CompletedValue(bool tryAgain)
	{
		if (!tryAgain)
		{
			// The final width is read again from the user manager, not from the tween's last
			// value.
			curExpPercent = Main.Inst.gameManager.UserMgr.GetCurrentExpPercent();
			spExp.width = (int)(widthSpriteExp * curExpPercent);
		}
		else
		{
			spExp.width = 0;
			curExpPercent = 0f;
			CalcExp();
		}
	}

	public void OnPopupMenu()
	{
		// A touch while the menu is showing closes it, so the same touch toggles the menu.
		if (popupMenu.gameObject.activeInHierarchy)
		{
			OffPopupMenu();
			return;
		}

		popupMenu.gameObject.SetActive(true);
	}

	public void OffPopupMenu()
	{
		popupMenu.gameObject.SetActive(false);
	}
}
