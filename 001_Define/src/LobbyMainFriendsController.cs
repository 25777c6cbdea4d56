/*
 * Friends strip of the main lobby screen. Each time it is shown it lists the friends the friend
 * manager holds, one friend slot each; a tap opens that friend's profile. UpdateUserProfile redraws
 * one friend's photo, e.g. after the player reports (bans) or unbans that user.
 */
using UnityEngine;
using System.Collections.Generic;
using Define.InfoRule;

public class LobbyMainFriendsController : GameBehaviour
{
	private List<COM_FriendSlot> slots = new List<COM_FriendSlot>();

	void OnEnable()
	{
		if (Main.Inst == null || Main.Inst.gameManager == null)
			return;

		foreach (COM_FriendSlot slot in slots)
		{
			if (slot != null)
				Destroy(slot.gameObject);
		}
		slots.Clear();

		GameObject prefab = AssetBundleManager.getAsset<GameObject>("AssetBundles/Lobby_Common/Prefab/Prefab_FriendSlot", "Prefab_FriendSlot", "Lobby_Common");
		foreach (UserProfile fr in Main.Inst.gameManager.FriendMgr.GetList())
		{
			COM_FriendSlot slot = Util.Instantiate(prefab, gameObject).GetComponent<COM_FriendSlot>();
			slot.gameObject.SetActive(true);
			slot.Load(fr, OnClick_FriendSlot);
			UpdatePhoto(slot, fr);
			slots.Add(slot);
		}
	}

	public void UpdateUserProfile(string characterId)
	{
		UserProfile fr = Main.Inst.gameManager.FriendMgr.Get(characterId);
		foreach (COM_FriendSlot slot in slots)
		{
			if (fr != null && slot != null && slot.characterId == characterId)
				UpdatePhoto(slot, fr);
		}
	}

	private void UpdatePhoto(COM_FriendSlot slot, UserProfile fr)
	{
		TextureCacheManager.Inst.Attach(slot.texPhoto, Main.Inst.gameManager.OthersMgr.GetProfilePicture(fr.characterId, fr.photo, fr.sexType), 280, 280, FilterMode.Bilinear);
	}

	private void OnClick_FriendSlot(string characterId)
	{
		ProfileController.SHOW(ProfileController.Type.OtherInfo, characterId);
	}
}
