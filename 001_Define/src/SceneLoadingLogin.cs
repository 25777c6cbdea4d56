/*
 * Downloads the Game_Common bundle if it is not cached, shows its progress, reports the launch
 * result and then loads the Lobby level. Start checks the cache and shows the gauge and text only
 * when a download is needed. It then starts the gauge coroutine and the download. CallbackProgress
 * records progress per bundle. CallbackInit fills the gauge, reports "success" and loads Lobby.
 * Network errors and quitting report "failed" instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SceneLoadingLogin : IBaseScene
{
    public UISprite sprGage;
    public UILabel labelExplain;

    private static float progress = 0;

    Dictionary<string, float> sceneProgress = new Dictionary<string, float>();

    void Start()
    {
        COM_LobbyAudio.ATTACH();

        AssetBundleManager.DOWNLOAD_DATA[] Data =
        {
            PatchDataManager.Inst.BuildDownloadData("Game_Common")
        };

        List<AssetBundleManager.DOWNLOAD_DATA> needDownload = new List<AssetBundleManager.DOWNLOAD_DATA>();
        foreach (var d in Data)
        {
            if (AssetBundleManager.IsCachedUrl(d.url, d.crc) == false)
            {
                sceneProgress.Add(d.bundleName, 0);
                needDownload.Add(d);
            }
        }

        // When Game_Common is cached, the label and the gauge's parent stay hidden and only the
        // Lobby switch remains.
        if (sceneProgress.Count > 0)
        {
            labelExplain.gameObject.SetActive(true);
            sprGage.transform.parent.gameObject.SetActive(true);

            sprGage.fillAmount = 0;
        }
        else
        {
            labelExplain.gameObject.SetActive(false);
            sprGage.transform.parent.gameObject.SetActive(false);
        }

        StartCoroutine(UpdateDownload());

        AssetBundleManager.downloadAssetBundles(this, Data, false, CallbackInit, CallbackProgress);
    }

    /// <summary>
    /// Every 0.1 seconds the gauge shows the average download progress. Example: a single bundle at
    /// 0.4 gives 0.4; with no downloads it stays 0.
    /// </summary>
    IEnumerator UpdateDownload()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);

            float _progress = 0;

            int cnt = sceneProgress.Count;
            foreach (var p in sceneProgress.Values)
            {
                _progress += p / cnt;
            }

            sprGage.fillAmount = _progress;
        }
    }

    void CallbackInit()
    {
        sprGage.fillAmount = 1.0f;

        // 연출 종료
        labelExplain.GetComponent<TweenAlpha>().enabled = false;
        labelExplain.color = Helper.Util.Color(168, 194, 234);

        ISingleton<TrackLogManager>.Inst.LaunchResult("success");

        // The lobby's loaded flag is cleared before the Lobby level loads; the load is deferred
        // through DelayAction with a 0-second delay.
        SceneLobby.isLoadDone = false;
        Helper.Util.DelayAction(this, 0.0f, delegate ()
        {
            Application.LoadLevel("Lobby");
        });

    }

    void CallbackProgress(string bundleName, float progress, float totalProgress)
    {
        if (sceneProgress.ContainsKey(bundleName))
        {
            sceneProgress[bundleName] = progress;
        }
    }

    IEnumerator LoadingScene()
    {
        yield return null;

        // 임시로 프레임 제한 풀어둠
        Application.targetFrameRate = 60;

        // 로비 진입
        SceneLobby.isLoadDone = false;
        AsyncOperation async = Application.LoadLevelAsync("Lobby");

        while (!async.isDone)
        {
            Debug.Log(async.progress);
            yield return new WaitForSeconds(0.10f);
        }

        // 로비 진입 후 프레임 제한
        Application.targetFrameRate = 45;
    }

    private bool isNetworkError = false;
    public override void OnNetworkError(Param param)
    {
        if (this.isNetworkError == true)
        {
            return;
        }
        // Set once and never reset, so "failed" is reported and the popup opened only for the
        // first error.
        this.isNetworkError = true;

        ISingleton<TrackLogManager>.Inst.LaunchResult("failed");
        PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM_IMPORTANT, false, true)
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

    void OnApplicationQuit()
    {
        Debug.Log("### OnApplicationQuit");
        // Quitting before the lobby loads reports the launch as "failed".
        ISingleton<TrackLogManager>.Inst.LaunchResult("failed");
    }
}
