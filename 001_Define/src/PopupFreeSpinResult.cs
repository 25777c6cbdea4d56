/*
 * Free-spin result popup showing chips won and free spins granted. OPEN loads it asynchronously,
 * turns auto-spin off, stores the values through Init and starts the result sound. Start runs
 * later and uses those values to fill the text and start the chip count animation. Closing returns
 * the slot to READY, stops the sound and runs the callback, and destruction moves the popup
 * scheduler on.
 */
using UnityEngine;
using System;

public class PopupFreeSpinResult : MonoBehaviour
{    
    private long chip;
    private int nTotalFreespinCnt;
    private Action func;

    private PriceAniController priceAni;        

    void Start()
    {
        Transform trans = transform;

        UILabel lbFreeSpin = trans.Find("Window/Label").GetComponent<UILabel>();
		// The count gets a plus sign, so 10 reads "+10" in the localized text.
		lbFreeSpin.text = string.Format(ISingleton<LanguageTable>.Inst.Get("freespin:desc"), "+"+nTotalFreespinCnt);

        priceAni = transform.Find("Window/Price").GetComponent<PriceAniController>();
        priceAni.Init();
        priceAni.StartAni(chip);

        BackButtonController.Inst.Register(this, OnClick_Exit, true);
    }

    private void Init(long chip, int nTotalFreespinCnt, Action func)
    {
        this.chip = chip;
        this.nTotalFreespinCnt = nTotalFreespinCnt;
        this.func = func; 
    }

    /// <summary>
    /// Runs on any destruction, not only through OnClick_Exit, so the scheduler advances either
    /// way.
    /// </summary>
    void OnDestroy()
    {
        Main.Inst.popupScheduler.ShowNext();
        BackButtonController.Inst.Unregister(this);
    }

    public void OnClick_Exit()
    {
        Main.Inst.slotManager.SetState(Define.GameRule.SLOT_STATE.READY);
        AudioCommonManager.Inst.StopAudio(AUDIO_ID.FREESPIN_RESULT_POPUP);

        if (func != null)
            func();

        Destroy(gameObject);
    }

    public static void OPEN(long getChips, int totalFreespin, Action callback = null)
    {
        AssetBundleManager.getAssetAsync<GameObject>(Main.Inst, "AssetBundles/InGame_Common/UI/Popup_FreeSpinResult", "Popup_FreeSpinResult", "InGame_Common", (GameObject prefab) => 
        {
            if(prefab == null)
            {
                Debug.LogError("Prefabs/UI/_TestPopupFreeSpin.prefab is not exist");
                return;
            }

            GameObject popup = (GameObject)GameObject.Instantiate(prefab);
            popup.SetActive(true);

            popup.name = "Popup_FreeSpinResult";
            popup.transform.parent = GameObject.Find("UI Root").transform;
            popup.transform.localPosition = Vector3.zero;
            popup.transform.localScale = Vector3.one;

            PopupFreeSpinResult instance = popup.GetComponent<PopupFreeSpinResult>();

            // Returns before Init when the slot manager or component is missing, leaving auto-spin
            // and sound unchanged.
            if (Main.Inst.slotManager == null || instance == null)
                return;
			
			Main.Inst.slotManager.SetAuto(false);
            instance.Init(getChips, totalFreespin, callback);
            AudioCommonManager.Inst.PlayAudio(AUDIO_ID.FREESPIN_RESULT_POPUP, false, true);
        }, true);
    }
}
