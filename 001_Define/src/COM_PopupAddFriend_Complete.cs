/*
 * Spawns the add-friend completion popup from the Lobby_Common bundle, using the object named UI
 * Root as parent when none is given.
 */
using UnityEngine;

public class COM_PopupAddFriend_Complete : COM_PopupWindow {

    public static void SHOW(GameObject parent = null)
    {
        if (parent == null)
        {
            parent = GameObject.Find("UI Root");
        }
        GameObject item = Util.Instantiate(AssetBundleManager.getAsset<GameObject>("AssetBundles/Lobby_Common/Prefab/Popup_AddFriend_Complete", "Popup_AddFriend_Complete", "Lobby_Common"), parent);
        item.SetActive(true);
    }
}
