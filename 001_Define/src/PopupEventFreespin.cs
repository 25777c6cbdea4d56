/*
 * Event free-spin popup that shows a spin count. OPEN loads the prefab asynchronously and returns
 * true before it arrives. The load callback places the popup under UI Root and calls Init, which
 * fills the label and stores the finish callback. Exiting plays a closing animation, and Update
 * waits for it to end before calling the callback and destroying the object.
 */
using System;
using UnityEngine;

public class PopupEventFreespin : MonoBehaviour
{
    private UILabel _lbCount;
    public Animator anim;
    Action finish;

    void Start()
    {
        BackButtonController.Inst.Register(this, OnClick_Exit, true);
    }

    public void Init(int count, Action fin)
    {
        _lbCount = transform.Find("UI_FreeSpin/Emblem/Label_Number").GetComponent<UILabel>();
        _lbCount.text = count.ToString();

        if (anim == null)
            anim = transform.Find("UI_FreeSpin").GetComponent<Animator>();

        finish = fin;
    }

    /// <summary>
    /// Pauses the back button and returns unless the "popupeventfreespin" lock is granted, so only
    /// the first press sets the animation flag. OnDestroy releases the lock and resumes the back
    /// button.
    /// </summary>
    public void OnClick_Exit()
    {
        BackButtonController.Inst.Pause();

        if (!Helper.LockExecute.LOCK("popupeventfreespin", 3))
            return;

        anim.SetBool("IsClick", true);
    }

    void OnDestroy()
    {
        BackButtonController.Inst.Resume();
        BackButtonController.Inst.Unregister(this);

        Helper.LockExecute.UNLOCK("popupeventfreespin");
    }

    void Update()
    {
        // Only after the End state has played through once (normalized time 1.0 or more) does it
        // call finish and destroy the popup.
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.End"))
            if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                if (finish != null)
                    finish();

                Destroy(gameObject);
            }
    }

    static int COUNT = 0;
    /// <summary>
    /// Wraps count and callback so the popup can be opened through the object-parameter OPEN; any
    /// other argument type makes that cast throw.
    /// </summary>
    public class InitData
    {
        public int freespinCount;
        public Action fin;

        public InitData(int cnt, Action fin)
        {
            freespinCount = cnt;
            this.fin = fin;
        }
    }
    public static bool OPEN(object param)
    {
        InitData data = (InitData)param;
        AssetBundleManager.getAssetAsync<GameObject>(Main.Inst, "AssetBundles/InGame_Common/UI/Popup_EventFreeSpin", "Popup_EventFreeSpin", "InGame_Common", (GameObject prefab) =>
        {
            GameObject popup = GameObject.Instantiate(prefab) as GameObject;
            popup.SetActive(true);

            popup.name = "Popup_EventFreeSpin";
            popup.transform.parent = GameObject.Find("UI Root").transform;
            popup.transform.localPosition = Vector3.zero;
            popup.transform.localScale = Vector3.one;

            PopupEventFreespin instance = popup.GetComponent<PopupEventFreespin>();
            instance.Init(data.freespinCount, data.fin);
        }, true);
        return true;
    }

    public static bool OPEN(int count,Action p)
    {
        AssetBundleManager.getAssetAsync<GameObject>(Main.Inst, "AssetBundles/InGame_Common/UI/Popup_EventFreeSpin", "Popup_EventFreeSpin", "InGame_Common", (GameObject prefab) =>
        {
            GameObject popup = GameObject.Instantiate(prefab) as GameObject;
            popup.SetActive(true);

            popup.name = "Popup_EventFreeSpin";
            popup.transform.parent = GameObject.Find("UI Root").transform;
            popup.transform.localPosition = Vector3.zero;
            popup.transform.localScale = Vector3.one;

            PopupEventFreespin instance = popup.GetComponent<PopupEventFreespin>();
            instance.Init(count, p);
        }, true);
        return true;
    }
}
