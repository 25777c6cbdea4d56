/*
 * Shows a loading screen while the common and theme-specific in-game bundles are downloaded if not
 * cached, then loaded and instantiated. Init builds the download list, picks the gauge weights and
 * starts the download. CallbackProgress and CallbackInit feed sceneProgress, which UpdateDownload
 * blends with the asset requests into the gauge. _LoadAssets creates each bundleRequests entry,
 * destroys the loader and starts the slot machine. ShowTip switches its text as status moves
 * through Downloading or Loading and then Entering. Cancelling marks SceneInGame.isCanceledScene
 * and asks the server to leave the room.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SceneInGameLoader : IBaseScene
{
    /// <summary>
    /// Set from outside; when not 0 it overrides the inspector's Slot in Init.
    /// </summary>
    public static int SLOT = 0;
    private static float progress = 0;

    public UIRoot uiRoot;
    public UISprite sprGage;
    public UILabel labelExplain;
    public int Slot = 0;

    private bool isLoadDone = false;

    private Status status = Status.Unknown;
    /// <summary>
    /// The two weights always sum to 1 and are reset in Init: 0.9/0.1 when something must be
    /// downloaded, 0/1 when everything is cached.
    /// </summary>
    private float progressDownload = 0.6f;
    private float progressAsset = 0.4f;

    /// <summary>
    /// Loaded in this order by _LoadAssets. Each object is instantiated under its name, with the
    /// active state given by the third value, so both Effect_EventMatching objects start inactive.
    /// </summary>
    private _BuildleRequest[] bundleRequests =
    {
        new _BuildleRequest("InGame_Common", "UI Root", true),
        new _BuildleRequest("InGame_Common", "Effect_EventMatching", false),
        new _BuildleRequest("InGame_Common", "Effect_EventMatching_Symbol", false),
        new _BuildleRequest("InGame_Common", "FreeSpin_Particle", true),
        new _BuildleRequest("InGame_Slot", "InGame_Slot", true),
    };

    /// <summary>
    /// Download progress from 0 to 1 for each bundle that was not cached; empty when everything is
    /// cached.
    /// </summary>
    Dictionary<string, float> sceneProgress = new Dictionary<string, float>();
    private TweenAlpha tweenAlpha;
    LinkedList<ExplainData> listExplain = new LinkedList<ExplainData>();
    /// <summary>
    /// Shuffled in Awake, so the five tip keys appear in random order during download.
    /// </summary>
    int[] tipIndex = { 1, 2, 3, 4, 5 };

    protected override void Awake()
    {
        base.Awake();

        progress = 0.0f;
        sprGage.fillAmount = 0;

        Util.ShuffleArray(tipIndex);
    }
    void Start()
    {
        Main.Attach();

        StartCoroutine(ShowTip());

        Init();
    }

    IEnumerator UpdateDownload()
    {
        while (sprGage == null)
        {
            yield return new WaitForEndOfFrame();
        }

        // Until the load is done, the gauge is each download's progress weighted by
        // progressDownload / download count plus each asset request's progress weighted by
        // progressAsset / 5. Example: two downloads both at 0.5 give 0.9 × 0.5 = 0.45. With
        // nothing to download, three loaded assets and a fourth at half give (1+1+1+0.5)/5 = 0.7.
        while (true)
        {
            if (isLoadDone == false)
            {
                float _downloadProgress = 0;

                // 다운로드 진행%
                int cnt = sceneProgress.Count;
                // When sceneProgress is empty the loop body never runs, so its count of 0 is never
                // divided by.
                foreach (var p in sceneProgress.Values)
                {
                    _downloadProgress += progressDownload * (p / cnt);
                }

                // 로딩 진행%
                float _assetProgress = 0;

                cnt = bundleRequests.Length;
                for (int i = 0; i < cnt; ++i)
                {
                    float _p = bundleRequests[i].request == null ? 0.0f : bundleRequests[i].request.progress;
                    _assetProgress += progressAsset * (_p / cnt);                    
                }

                // 합해서 표시
                sprGage.fillAmount = _downloadProgress + _assetProgress;

                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                sprGage.fillAmount = 1;
                break;
            }
        }
    }

    void Init()
    {
        if (SceneInGameLoader.SLOT != 0)
        {
            Slot = SceneInGameLoader.SLOT;
        }

        // The slot table row for Slot gives the theme id that picks the InGame_Slot bundle.
        int themeID = ISingleton<DBManager>.Inst.GetTable("slot").Get<int>(Slot, "theme_id");

        AssetBundleManager.DOWNLOAD_DATA[] Data =
        {
            PatchDataManager.Inst.BuildDownloadData("InGame_Common"),
            PatchDataManager.Inst.BuildDownloadData("InGame_Slot", themeID),
        };

        List<AssetBundleManager.DOWNLOAD_DATA> needDownload = new List<AssetBundleManager.DOWNLOAD_DATA>();
        foreach (var d in Data)
        {
            // A bundle whose URL and CRC are not cached gets a sceneProgress entry at 0, so the
            // gauge tracks it.
            if (AssetBundleManager.IsCachedUrl(d.url, d.crc) == false)
            {
                Debug.Log("download bundle: " + d.bundleName);
                sceneProgress.Add(d.bundleName, 0);
                needDownload.Add(d);
            }
        }

        if (sceneProgress.Count > 0)
        {
            progressAsset = 0.1f;
            progressDownload = 1.0f - progressAsset;

            status = Status.Downloading;
        }
        else
        {
            progressAsset = 1.0f;
            progressDownload = 0.0f;

            status = Status.Loading;
        }

        StartCoroutine(UpdateDownload());

        // The full Data array is passed whether cached or not. CallbackInit runs when the call
        // completes and CallbackProgress reports each bundle.
        AssetBundleManager.downloadAssetBundles(this, Data, true, CallbackInit, CallbackProgress);
    }

    IEnumerator ShowTip()
    {
        int idx = 0;

        yield return null;

        tweenAlpha = labelExplain.GetComponent<TweenAlpha>();
        tweenAlpha.enabled = false;

        // Waits for Init to set the status; during download it alternates the download text and
        // the next tip. Each fade in and out takes 2 seconds, so one cycle takes 4.
        while (status == Status.Unknown)
        {
            yield return new WaitForEndOfFrame();
        }

        // 다운로드중에는 다운로드 텍스트 출력
        while (status == Status.Downloading)
        {
            if (status != Status.Downloading)
                break;

            labelExplain.text = ISingleton<LanguageTable>.Inst.Get("loading:download", "[Default] 다운로드 중입니다.");
            tweenAlpha.enabled = true;
            tweenAlpha.PlayForward();
            yield return new WaitForSeconds(1.0f);
            tweenAlpha.PlayReverse();
            yield return new WaitForSeconds(1.0f);

            if (status != Status.Downloading)
                break;

            // Formats the tip number to four digits. Example: 3 gives "loading:text_0003".
            labelExplain.text = ISingleton<LanguageTable>.Inst.Get(string.Format("loading:text_{0:0000}", tipIndex[idx]));
            tweenAlpha.PlayForward();
            yield return new WaitForSeconds(1.0f);
            tweenAlpha.PlayReverse();
            yield return new WaitForSeconds(1.0f);

            // Wraps over the five entries of tipIndex.
            idx = (idx + 1) % 5;
        }

        // 로딩중에는 로드 텍스트
        while (true)
        {
            labelExplain.text = ISingleton<LanguageTable>.Inst.Get("loading:load", "[Default] 로딩 중입니다.");
            tweenAlpha.enabled = true;
            tweenAlpha.PlayForward();
            yield return new WaitForSeconds(1.0f);
            tweenAlpha.PlayReverse();
            yield return new WaitForSeconds(1.0f);
        }
    }

    void CallbackInit()
    {
        if (sceneProgress.Count > 0)
        {
            int cnt = sceneProgress.Count;
            string[] keys = new string[cnt];
            // The keys are copied first so the values can be overwritten without changing the
            // dictionary while it is being enumerated.
            sceneProgress.Keys.CopyTo(keys, 0);
            foreach (var key in keys)
            {
                sceneProgress[key] = 1.0f;
            }
        }

        StartCoroutine(_LoadAssets());
    }

    void CallbackProgress(string bundleName, float progress, float totalProgress)
    {
        if (sceneProgress.ContainsKey(bundleName))
        {
            sceneProgress[bundleName] = progress;
        }
    }

    IEnumerator _LoadAssets()
    {
        yield return null;

        int cnt = bundleRequests.Length;

        // Entering ends the download text loop in ShowTip.
        status = Status.Entering;


        yield return new WaitForEndOfFrame();

        PreloadResourceManager.SceneInGame();

        for (int i = 0; i < cnt; ++i)
        {
            bundleRequests[i].request = AssetBundleManager.loadAssetAsync<GameObject>(bundleRequests[i].name, bundleRequests[i].bundleName);
            // Yielding each request loads the assets one after another, in array order.
            yield return bundleRequests[i].request;
        }


        // 연출 종료
        labelExplain.GetComponent<TweenAlpha>().enabled = false;
        labelExplain.color = Helper.Util.Color(168, 194, 234);

        yield return new WaitForEndOfFrame();

        // Makes UpdateDownload fill the gauge and stop.
        isLoadDone = true;

        uiRoot.transform.FindChild("Camera").GetComponent<AudioListener>().enabled = false;

        for (int i = 0; i < cnt; ++i)
        {
            // Each object takes its request name, which is how SceneInGame later finds "UI Root".
            _AttachToScene(bundleRequests[i].name, bundleRequests[i].request.asset, bundleRequests[i].bEnable);
            bundleRequests[i].request = null;
        }

        sprGage = null;
        labelExplain = null;
        Destroy(uiRoot.gameObject);
        // Unity destroys objects only after the current frame's update, so the lines below still
        // run in this coroutine.
        Destroy(gameObject);


        // 슬롯머신 매니저 컴포넌트 추가
        Main.Inst.InitSlotMachine();

        GameBehaviour.Trigger("OnResetPopupScheduler", "SceneInGame");
        GameBehaviour.Trigger("OnLoadScene", "SceneInGame");

        Main.Inst.npcManager.EnterToSlot();

        Main.Inst.popupScheduler.RequestShow();
    }

    void _AttachToScene(string name, Object asset, bool bEnable = true)
    {
        GameObject nGameObject = Instantiate(asset) as GameObject;
        nGameObject.name = name;
        nGameObject.SetActive(bEnable);
    }

    void GoToLobby()
    {
        NetSender.Inst.Request_LeaveRoom();
    }

    /// <summary>
    /// 취소
    /// </summary>
    /// <param name="btn"></param>
    public void OnClick_Cancel(UIButton btn)
    {
        // The lock makes repeated taps do nothing until SceneInGame.Awake clears the locks.
        if (Helper.LockExecute.LOCK("cancel_loading") == false)
        {
            return;
        }

        Helper.LoadingAttacher.ATTACH(uiRoot.gameObject);

        Transform trans = btn.transform;
        // Greys the button's label and icon to show that the tap was taken.
        trans.FindChild("Label").gameObject.GetComponent<UILabel>().color = Helper.Util.Color(97, 105, 116);
        trans.FindChild("Label/Button").gameObject.GetComponent<UISprite>().color = Helper.Util.Color(169, 169, 169);

        SceneInGame.isCanceledScene = true;	// 로비로 나갈때 사용

        Helper.Util.DelayAction(this, 0.0f, GoToLobby);
    }

    public override void OnButtonClickSound(Param param)
    {
        GameBehaviour.Trigger("OnPlayAudio", AUDIO_TYPE.BTN);
    }

    // --------------------------------------------------- //
    // Network Return
    // --------------------------------------------------- //
    private bool isNetworkError = false;
    public override void OnNetworkError(Param param)
    {
        if (this.isNetworkError == true)
        {
            return;
        }
        this.isNetworkError = true;

        // The popup is opened under the loader's own UIRoot, since the in-game UI Root does not
        // exist yet. It shows at most once per loader.
        PopupSelect.OPEN(this.uiRoot.transform, new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM_IMPORTANT, false, true)
        {
            strTitle = ISingleton<LanguageTable>.Inst.Get("popup:error_title", "Network Error"),
            strDescription = ISingleton<LanguageTable>.Inst.Get("popup:err_network_error", "Network it not reachable."),
            strBtnConfirm = ISingleton<LanguageTable>.Inst.Get("button:confirm", "Confirm"),
            callbackConfirm = delegate
            {
                if (Main.Inst != null)
                {
                    Main.Inst.LoadScene("Login");
                }
                else
                {
                    SceneLobby.isLoadDone = false;
                    Application.LoadLevel("Login");
                }
            }
        });
    }

    /// <summary>
    /// Unknown holds until Init picks Downloading or Loading; _LoadAssets sets Entering.
    /// </summary>
    enum Status
    {
        Downloading,    // 다운로드
        Loading, // 로딩
        Entering,   // 진입 시작
        Unknown,
    }

    class _BuildleRequest
    {
        public string bundleName;
        public string name;
        public bool bEnable;
        public AssetBundleRequest request;

        public _BuildleRequest(string bundleName, string name, bool bEnable)
        {
            this.bundleName = bundleName;
            this.name = name;
            this.bEnable = bEnable;
        }
    }

    class ExplainData
    {
        public float per;
        public string mesg;

        public ExplainData(float per, string mesg)
        {
            this.per = per;
            this.mesg = mesg;
        }
    }
}
