/*
 * A yes/no or single-confirm dialog built from the PopupSelect prefab, configured by a
 * PopupSelectParam. The static OPEN overloads load the prefab asynchronously and hand it to an
 * _OPEN overload. _OPEN instantiates the prefab, parents it, fills the title and description
 * labels, shows the right buttons and queues the caller's callbacks on each button. Each button
 * chain ends in OnClick_Exit, which plays the window's scale tween in reverse. When the tween
 * finishes, OnFinished runs the after-close callback and destroys the object. OnDestroy then
 * releases the back-button registration and, if the scheduler flag is set, asks the popup
 * scheduler for the next popup.
 */
using UnityEngine;
using System;

public class PopupSelect : PopupBehaviour
{
    public class PopupSelectParam
    {
        public Define.UIRule.SELECT_TYPE type;
        public string strTitle = string.Empty;
        public string strDescription = string.Empty;
        public string strBtnConfirm = string.Empty;
        public string strBtnCancel = string.Empty;
        public EventDelegate.Callback callbackConfirm;
        public EventDelegate.Callback callbackCancel;
        public EventDelegate.Callback callbackAfterClose;
        public System.Action<GameObject> callbackOpen;
        public bool useScheduler;
        /// <summary>
        /// With onlySetType false, default button captions are looked up from the language table by
        /// type; passing true leaves them empty so the caller fills them. For example, YES_NO gets
        /// the "button:yes" and "button:no" texts, and CONFIRM only gets "button:confirm".
        /// </summary>
        public PopupSelectParam(Define.UIRule.SELECT_TYPE type, bool onlySetType = false, bool useScheduler = true)
        {
            this.type = type;
            this.useScheduler = useScheduler;
            if(!onlySetType)
            {
                switch(type)
                {
                    case Define.UIRule.SELECT_TYPE.YES_NO:
                    case Define.UIRule.SELECT_TYPE.YES_NO_IMPORTANT:
                    case Define.UIRule.SELECT_TYPE.YES_NO_REVERSE:
                    {
                        strBtnConfirm = ISingleton<LanguageTable>.Inst.Get("button:yes");
                        strBtnCancel = ISingleton<LanguageTable>.Inst.Get("button:no");
                    }
                    break;

                    case Define.UIRule.SELECT_TYPE.CONFIRM:
                    case Define.UIRule.SELECT_TYPE.CONFIRM_IMPORTANT:
                    {
                        strBtnConfirm = ISingleton<LanguageTable>.Inst.Get("button:confirm");
                    }
                    break;
                }
            }
        }
    };

    /// <summary>
    /// When true at destroy time, the popup scheduler's ShowNext is called. It is copied from the
    /// param's useScheduler and can also be forced on by OnClickNextSchedler.
    /// </summary>
    bool isUseScheduler = false;
    UIButton cancleBtn;
    UIButton confirmBtn;
    UIButton confirmWideBtn;
    /// <summary>
    /// Chooses which handler the back button invokes in Start. It is true for YES_NO_REVERSE and
    /// for both CONFIRM types, since those show no cancel button.
    /// </summary>
    bool bReverse = false;

    /// <summary>
    /// Start runs after _OPEN has already set bReverse on the new instance, so the back-button
    /// choice reflects the param type.
    /// </summary>
    void Start()
    {
        cancleBtn = transform.Find("Window/Frame/CancleButton").GetComponent<UIButton>();
        confirmBtn = transform.Find("Window/Frame/ConfirmButton").GetComponent<UIButton>();
        confirmWideBtn = transform.Find("Window/Frame/ConfirmWideButton").GetComponent<UIButton>();
        
        //폼에 따라서 뒤로가기 실행하는 버튼을 정함
        if (bReverse)           BackButtonController.Inst.Register(this, OnClickConfirm);
        else                    BackButtonController.Inst.Register(this, OnClickCancle);
    }

    protected override void OnDestroy()
    {
        BackButtonController.Inst.Unregister(this);
        
        //다음 팝업을 띄워주는 요소가 있다면 다음 팝업을 띄워준다.
        if (isUseScheduler && Main.Inst != null && Main.Inst.popupScheduler != null)
        {
            Main.Inst.popupScheduler.ShowNext();
        }
    }

    /// <summary>
    /// Replays every delegate queued on both confirm buttons, which lets a back press act like a
    /// click on whichever confirm button the type shows. The hidden button normally has an empty
    /// list, so it adds nothing.
    /// </summary>
    public void OnClickConfirm()
    {
        int iButtonNum = this.confirmBtn.onClick.Count;
        for(int iIndex = 0; iIndex < iButtonNum; ++iIndex)
        {
            this.confirmBtn.onClick[iIndex].Execute();
        }

        iButtonNum = this.confirmWideBtn.onClick.Count;
        for (int iIndex = 0; iIndex < iButtonNum; ++iIndex)
        {
            this.confirmWideBtn.onClick[iIndex].Execute();
        }
    }

    /// <summary>
    /// Replays the cancel button's queued delegates: optionally the scheduler flag and the cancel
    /// callback, then OnClick_Exit.
    /// </summary>
    public void OnClickCancle()
    {
        int iButtonNum = this.cancleBtn.onClick.Count;
        for (int iIndex = 0; iIndex < iButtonNum; ++iIndex)
        {
            this.cancleBtn.onClick[iIndex].Execute();
        }
    }

    /// <summary>
    /// Queued ahead of the cancel callback, so cancelling with a callback always lets the scheduler
    /// show its next popup after destruction, even when useScheduler was false.
    /// </summary>
    public void OnClickNextSchedler()
    {
        this.isUseScheduler = true;
    }

    /// <summary>
    /// onFinished is cleared first so repeated exits don't stack several OnFinished calls on the
    /// same tween.
    /// </summary>
    public void OnClick_Exit()
    {
        TweenScale scale = this.transform.Find("Window").gameObject.GetComponent<TweenScale>();
        scale.onFinished.Clear();
        scale.onFinished.Add(new EventDelegate(this, "OnFinished"));
        scale.PlayReverse();
    }

    /// <summary>
    /// Set by _OPEN and cleared after its single call in OnFinished, so the after-close callback
    /// fires at most once.
    /// </summary>
    EventDelegate.Callback callbackAfterCloseDelegate = null;
    public void OnFinished()
    {
        if(callbackAfterCloseDelegate != null)
        {
            callbackAfterCloseDelegate();
            callbackAfterCloseDelegate = null;
        }
        // Destroying the object triggers OnDestroy, which unregisters the back button and may show
        // the next scheduled popup.
        GameObject.Destroy(this.gameObject);
    }

    public static void OPEN(PopupSelectParam param)
    {
        Debug.Log("### PopupSelect.OPEN : " + param.strDescription);
        // Main.Inst serves as the MonoBehaviour host for the async load. Before Main exists, the
        // UI Root's UIPanel is used instead.
        MonoBehaviour mBehaviour = Main.Inst;
        if (mBehaviour == null)
        {
            mBehaviour = GameObject.Find("UI Root").GetComponent<UIPanel>();
        }
        // The param's type is passed along but is not used by that overload. The popup is always
        // parented under UI Root.
        Util.LoadResourceAsync<GameObject>(mBehaviour, "Prefab/PopupSelect", (GameObject prefab) =>
        {
            _OPEN(prefab, param.type, param);
        }, true);
    }

    /// <summary>
    /// Same loading path as the overload above, but the popup is attached under the given parent
    /// transform rather than UI Root.
    /// </summary>
    public static void OPEN(Transform parent, PopupSelectParam param)
    {
        MonoBehaviour mBehaviour = Main.Inst;
        if (mBehaviour == null)
        {
            mBehaviour = GameObject.Find("UI Root").GetComponent<UIPanel>();
        }
        Util.LoadResourceAsync<GameObject>(mBehaviour, "Prefab/PopupSelect", (GameObject prefab) =>
        {
            _OPEN(parent, prefab, param);
        }, true);
    }

    public static GameObject _OPEN(GameObject prefab, Define.UIRule.SELECT_TYPE type, PopupSelectParam param)
    {
        return _OPEN(GameObject.Find("UI Root").transform, prefab, param);
    }

    /// <summary>
    /// Takes an untyped object, which must be a PopupSelectParam or the cast throws. It returns
    /// true as soon as the load is requested, before the popup exists, and it uses Main.Inst
    /// directly with no UI Root fallback.
    /// </summary>
    public static bool OPEN(System.Object param)
    {
        PopupSelectParam data = (PopupSelectParam)param;

        Util.LoadResourceAsync<GameObject>( Main.Inst, "Prefab/PopupSelect", (GameObject prefab) =>
        {
            _OPEN(prefab, data);
        }, true);

        return true;
    }

    /// <summary>
    /// Returns false only when the prefab failed to load. Otherwise the popup is built under UI
    /// Root and true is returned.
    /// </summary>
    static bool _OPEN(GameObject prefab, PopupSelectParam data)
    {

        if (prefab == null)
        {
            Debug.LogError("AssetBundles/Game_Common/Prefab/PopupSelect.prefab is not exist");
            return false;
        }

        GameObject go = GameObject.Instantiate(prefab) as GameObject;
        PopupSelect popupSelect = go.GetComponent<PopupSelect>() as PopupSelect;
        popupSelect.isUseScheduler = data.useScheduler;

        Transform popUpSelectTr = go.transform;
        popupSelect.bReverse = false;
        if (data.type == Define.UIRule.SELECT_TYPE.YES_NO_REVERSE)
        {
            popupSelect.bReverse = true;
        }
        // Raising the panel depth by 10 draws IMPORTANT popups above panels of lower depth. For
        // example, a prefab depth of 50 becomes 60.
        if(data.type == Define.UIRule.SELECT_TYPE.CONFIRM_IMPORTANT || data.type == Define.UIRule.SELECT_TYPE.YES_NO_IMPORTANT)
        {
            UIPanel panel = go.GetComponent<UIPanel>();
            panel.depth = panel.depth + 10;
        }
        go.SetActive(true);
        popUpSelectTr.parent = GameObject.Find("UI Root").transform;
        popUpSelectTr.localPosition = Vector3.zero;
        popUpSelectTr.localScale = Vector3.one;

        UIButton canclelButton = popUpSelectTr.Find("Window/Frame/CancleButton").GetComponent<UIButton>();
        UIButton confirmButton = popUpSelectTr.Find("Window/Frame/ConfirmButton").GetComponent<UIButton>();
        UIButton confirmWideButton = popUpSelectTr.Find("Window/Frame/ConfirmWideButton").GetComponent<UIButton>();
        UILabel titleLabel = popUpSelectTr.Find("Window/Frame/TitleBg/Title").GetComponent<UILabel>();
        UILabel descriptionLabel = popUpSelectTr.Find("Window/DescLabel").GetComponent<UILabel>();

        titleLabel.text = data.strTitle;
        descriptionLabel.text = data.strDescription;

        // Reset first so a stale after-close callback can't survive. For a type matched by neither
        // branch below, it stays null, and labels, handlers and button visibility stay as the
        // prefab defines them.
        popupSelect.callbackAfterCloseDelegate = null;

        if (data.type == Define.UIRule.SELECT_TYPE.YES_NO || data.type == Define.UIRule.SELECT_TYPE.YES_NO_IMPORTANT || data.type == Define.UIRule.SELECT_TYPE.YES_NO_REVERSE)
        {
            confirmButton.transform.Find("Label").GetComponent<UILabel>().text = data.strBtnConfirm;
            canclelButton.transform.Find("Label").GetComponent<UILabel>().text = data.strBtnCancel;

            // The caller's callback is queued before OnClick_Exit, so it runs while the popup
            // still exists and before the close tween starts.
            if (data.callbackConfirm != null)
            {
                confirmButton.onClick.Add(new EventDelegate(data.callbackConfirm));
                confirmButton.onClick.Add(new EventDelegate(go.GetComponent<PopupSelect>().OnClick_Exit));
            }
            else
            {
                confirmButton.onClick.Add(new EventDelegate(go.GetComponent<PopupSelect>().OnClick_Exit));
            }

            if (data.callbackCancel != null)
            {
                canclelButton.onClick.Add(new EventDelegate(go.GetComponent<PopupSelect>().OnClickNextSchedler));
                canclelButton.onClick.Add(new EventDelegate(data.callbackCancel));
                canclelButton.onClick.Add(new EventDelegate(go.GetComponent<PopupSelect>().OnClick_Exit));
            }
            else
            {
                canclelButton.onClick.Add(new EventDelegate(go.GetComponent<PopupSelect>().OnClick_Exit));
            }

            if (data.callbackAfterClose != null)
            {
                popupSelect.callbackAfterCloseDelegate = data.callbackAfterClose;
            }


            canclelButton.gameObject.SetActive(true);
            confirmButton.gameObject.SetActive(true);
            confirmWideButton.gameObject.SetActive(false);

        }
        else if (data.type == Define.UIRule.SELECT_TYPE.CONFIRM || data.type == Define.UIRule.SELECT_TYPE.CONFIRM_IMPORTANT)
        {
            // There is no cancel button in this form, so the back button is bound to confirm.
            popupSelect.bReverse = true;
            confirmWideButton.transform.Find("Label").GetComponent<UILabel>().text = data.strBtnConfirm;
            // Assigned directly here, so a null callbackAfterClose simply leaves no after-close
            // action.
            popupSelect.callbackAfterCloseDelegate = data.callbackAfterClose;

            if (data.callbackConfirm != null)
            {
                confirmWideButton.onClick.Add(new EventDelegate(data.callbackConfirm));
                confirmWideButton.onClick.Add(new EventDelegate(go.GetComponent<PopupSelect>().OnClick_Exit));
            }
            else
            {
                confirmWideButton.onClick.Add(new EventDelegate(go.GetComponent<PopupSelect>().OnClick_Exit));
            }

            canclelButton.gameObject.SetActive(false);
            confirmButton.gameObject.SetActive(false);
            confirmWideButton.gameObject.SetActive(true);
        }

        // Runs synchronously after setup, so the caller receives the fully configured popup
        // object.
        if( data.callbackOpen != null )
        {
            data.callbackOpen(go);
        }

        return true;
    }

    /// <summary>
    /// Mirrors the bool-returning _OPEN but parents under parentPrefab and returns the new object,
    /// or null when the prefab is missing. Changes to the setup steps need to be made in both
    /// methods to keep them consistent.
    /// </summary>
    public static GameObject _OPEN(Transform parentPrefab, GameObject prefab, PopupSelectParam param)
    {
        if (prefab == null)
        {
            Debug.LogError("AssetBundles/Game_Common/Prefab/PopupSelect.prefab is not exist");
            return null;
        }

        GameObject go = GameObject.Instantiate(prefab) as GameObject;
        

        Transform popUpSelectTr = go.transform;
        PopupSelect popupSelect = go.GetComponent<PopupSelect>() as PopupSelect;

        popupSelect.bReverse = false;
        popupSelect.isUseScheduler = param.useScheduler;
        if (param.type == Define.UIRule.SELECT_TYPE.YES_NO_REVERSE)
        {
            popupSelect.bReverse = true;
        }
        if (param.type == Define.UIRule.SELECT_TYPE.CONFIRM_IMPORTANT || param.type == Define.UIRule.SELECT_TYPE.YES_NO_IMPORTANT)
        {
            UIPanel panel = go.GetComponent<UIPanel>();
            panel.depth = panel.depth + 10;
        }
        go.SetActive(true);
        // Local position and scale are reset after reparenting so the popup sits at the parent's
        // origin at unit scale, whatever the parent's transform is.
        popUpSelectTr.parent = parentPrefab;
        popUpSelectTr.localPosition = Vector3.zero;
        popUpSelectTr.localScale = Vector3.one;

        UIButton canclelButton = popUpSelectTr.Find("Window/Frame/CancleButton").GetComponent<UIButton>();
        UIButton confirmButton = popUpSelectTr.Find("Window/Frame/ConfirmButton").GetComponent<UIButton>();
        UIButton confirmWideButton = popUpSelectTr.Find("Window/Frame/ConfirmWideButton").GetComponent<UIButton>();
        UILabel titleLabel = popUpSelectTr.Find("Window/Frame/TitleBg/Title").GetComponent<UILabel>();
        UILabel descriptionLabel = popUpSelectTr.Find("Window/DescLabel").GetComponent<UILabel>();

        titleLabel.text = param.strTitle;
        descriptionLabel.text = param.strDescription;

        popupSelect.callbackAfterCloseDelegate = null;

        if (param.type == Define.UIRule.SELECT_TYPE.YES_NO || param.type == Define.UIRule.SELECT_TYPE.YES_NO_IMPORTANT || param.type == Define.UIRule.SELECT_TYPE.YES_NO_REVERSE)
        {
            confirmButton.transform.Find("Label").GetComponent<UILabel>().text = param.strBtnConfirm;
            canclelButton.transform.Find("Label").GetComponent<UILabel>().text = param.strBtnCancel;

            if (param.callbackConfirm != null)
            {
                confirmButton.onClick.Add(new EventDelegate(param.callbackConfirm));
                confirmButton.onClick.Add(new EventDelegate(go.GetComponent<PopupSelect>().OnClick_Exit));
            }
            else
            {
                confirmButton.onClick.Add(new EventDelegate(go.GetComponent<PopupSelect>().OnClick_Exit));
            }

            // The scheduler flag is queued first, so the next scheduled popup appears after this
            // one is destroyed.
            if (param.callbackCancel != null)
            {
                canclelButton.onClick.Add(new EventDelegate(go.GetComponent<PopupSelect>().OnClickNextSchedler));
                canclelButton.onClick.Add(new EventDelegate(param.callbackCancel));
                canclelButton.onClick.Add(new EventDelegate(go.GetComponent<PopupSelect>().OnClick_Exit));
            }
            else
            {
                canclelButton.onClick.Add(new EventDelegate(go.GetComponent<PopupSelect>().OnClick_Exit));
            }

            if (param.callbackAfterClose != null)
            {
                popupSelect.callbackAfterCloseDelegate = param.callbackAfterClose;
            }


            canclelButton.gameObject.SetActive(true);
            confirmButton.gameObject.SetActive(true);
            confirmWideButton.gameObject.SetActive(false);

        }
        else if (param.type == Define.UIRule.SELECT_TYPE.CONFIRM || param.type == Define.UIRule.SELECT_TYPE.CONFIRM_IMPORTANT)
        {
            // Forced to true for the confirm-only types, overriding the earlier assignment,
            // because the back button must trigger the wide confirm button.
            popupSelect.bReverse = true;
            confirmWideButton.transform.Find("Label").GetComponent<UILabel>().text = param.strBtnConfirm;
            popupSelect.callbackAfterCloseDelegate = param.callbackAfterClose;

            if (param.callbackConfirm != null)
            {
                confirmWideButton.onClick.Add(new EventDelegate(param.callbackConfirm));
                confirmWideButton.onClick.Add(new EventDelegate(go.GetComponent<PopupSelect>().OnClick_Exit));
            }
            else
            {
                confirmWideButton.onClick.Add(new EventDelegate(go.GetComponent<PopupSelect>().OnClick_Exit));
            }

            canclelButton.gameObject.SetActive(false);
            confirmButton.gameObject.SetActive(false);
            confirmWideButton.gameObject.SetActive(true);
        }

        if( param.callbackOpen != null )
        {
            param.callbackOpen(go);
        }

        return go;
    }

    /// <summary>
    /// Any click routed here closes the popup through the same reverse-tween path, without running
    /// the confirm or cancel callbacks.
    /// </summary>
    void OnClick(GameObject obj)
    {
        OnClick_Exit();
    }
}
