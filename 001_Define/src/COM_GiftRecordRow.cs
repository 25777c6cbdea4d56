/*
 * Fills one gift-history row from a GiftHistoryInfo record: the item's localized name, the
 * sender's name and a 280x280 photo. Clicking the profile closes any open profile and reopens it
 * for the sender 0.4 seconds later.
 */
using UnityEngine;
using InfoRule = Define.InfoRule;
using System;
using Helper;

public class COM_GiftRecordRow : MonoBehaviour {
	
	private static Action atb;
	
	public UISprite		sprItem;
	public UILabel		labelItemName;
	public UILabel		labelItemDesc;
	
	public UILabel		labelUserName;
	public UITexture	textureUser;
	
	public string characterId = string.Empty;
	public void SetData(InfoRule.GiftHistoryInfo info) {
		var itemInfo = ISingleton<DBManager>.Inst.GetTable("item").Mapping<DB_Item>(info.itemId);
		labelItemName.text = ISingleton<LanguageTable>.Inst.Get(string.Format("item:{0}", itemInfo.resource));
		labelUserName.text = info.name;

		characterId = info.charId;

		TextureCacheManager.Inst.Attach (textureUser, info.photo, 280, 280, FilterMode.Bilinear);
	}

	private static string _characterId = string.Empty;

	public void OnClick_Profile()
	{
		// The delayed callback reads this static copy, not the row's own field, so the last row
		// clicked within the delay decides which profile opens.
		_characterId = characterId;
		GameBehaviour.Trigger("OnCloseProfile");
		Util.DelayAction(Main.Inst, 0.4f, delegate()
		                 {
							ProfileController.SHOW(ProfileController.Type.OtherInfo, _characterId);							 
		                 });
	}
}
