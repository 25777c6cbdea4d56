/*
 * Shows a single "coming soon" popup with a title under the UI Root. OPEN does nothing while one
 * is already open, and the back button closes it.
 */
using UnityEngine;

public class PopupComingSoonController : MonoBehaviour {
    /// <summary>
    /// Number of open popups, raised in OPEN and lowered once on close; IS_OPEN reports whether it
    /// is nonzero.
    /// </summary>
    static int COUNT = 0;

    private static PopupComingSoonController Inst;

    public UILabel lblTitle;

    // Use this for initialization
    void Start () {
        BackButtonController.Inst.Register(this, OnClick_Exit, true);
    }

    void OnDestroy() {
        BackButtonController.Inst.Unregister(this);
        if (Inst == this) {
            COUNT --;
            Inst = null;
        }
    }

    /// <summary>
    /// Inst is cleared right after Destroy, and Destroy takes effect later, so OnDestroy sees Inst
    /// != this and does not decrement COUNT a second time.
    /// </summary>
    public void OnClick_Exit() {
        COUNT --;

        Destroy (gameObject);
        Inst = null;
    }

    public static void OPEN(string title)  {
        if (Inst != null)
        {
            return;
        }

        GameObject popupPref = AssetBundleManager.getAsset<GameObject>("AssetBundles/Lobby_Common/UI/Popup_ComingSoon", "Popup_ComingSoon", "Lobby_Common");
        if (popupPref == null)
        {
            Debug.LogError("AssetBundles/Lobby_Common/UI/Popup_ComingSoon.prefab is not exist");
            return;
        }

        GameObject popup = (GameObject)GameObject.Instantiate(popupPref);
        popup.SetActive(true);

        popup.name = "POPUP";
        popup.transform.parent = GameObject.Find("UI Root").transform;
        popup.transform.localPosition = Vector3.zero;
        popup.transform.localScale = Vector3.one;

        Inst = popup.GetComponent<PopupComingSoonController>();

        Inst.lblTitle.text = title;
        COUNT ++;
    }

    public static bool IS_OPEN() {
        return COUNT == 0 ? false : true;
    }
}
