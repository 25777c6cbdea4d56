/*
 * Opens one lobby window at a time by LOBBY_WINDOW. A window is made once from its prefab under the
 * UI Root and kept; closing only hides it, so the next OPEN reuses it until the scene goes. OPEN has
 * the PopupScheduler.ShowMethod shape (bool(object)) so that the scheduler can open windows too.
 */
using UnityEngine;
using System.Collections.Generic;

public static class LobbyWindowController
{
	private static Dictionary<LOBBY_WINDOW, ILobbyWindowController> windows = new Dictionary<LOBBY_WINDOW, ILobbyWindowController>();
	private static ILobbyWindowController current = null;

	public static bool OPEN(object param)
	{
		LOBBY_WINDOW type = (LOBBY_WINDOW)param;

		CLOSE();

		ILobbyWindowController window;
		if (windows.TryGetValue(type, out window) == false || window == null)
		{
			window = Create(type);
			if (window == null)
				return false;
			windows[type] = window;
		}

		window.gameObject.SetActive(true);
		window.Load();
		current = window;
		return true;
	}

	public static void CLOSE()
	{
		if (current != null)
			current.Close();
		current = null;
	}

	public static bool IS_OPEN()
	{
		return current != null && current.gameObject.activeSelf;
	}

	private static ILobbyWindowController Create(LOBBY_WINDOW type)
	{
		string name = "Window_" + type;
		GameObject prefab = AssetBundleManager.getAsset<GameObject>("AssetBundles/Lobby_Common/UI/" + name, name, "Lobby_Common");
		UIRoot root = GameObject.FindObjectOfType<UIRoot>();
		if (prefab == null || root == null)
			return null;

		GameObject obj = Util.Instantiate(prefab, root.gameObject);
		switch (type)
		{
			case LOBBY_WINDOW.FreeChip:		return obj.GetComponent<LobbyFreeChipController>();
			case LOBBY_WINDOW.Friends:		return obj.GetComponent<LobbyFriendsController>();
			case LOBBY_WINDOW.DailySpin:	return obj.GetComponent<LobbyDailySpinController>();
			default:						return obj.GetComponent<LobbyLuckySlotController>();
		}
	}
}
