/*
 * Runs the lobby scene. Awake shows the loading panel and sets the static Inst. Start either
 * downloads the common asset bundle or goes straight to CallbackInit, which attaches shared
 * services and sets isLoadDone. Server replies arrive through OnReceiveNetwork, OnLobbyReady
 * removes the loading panel, and static helpers let other code toggle lobby panels. Resuming after
 * a pause of more than five minutes sends the player back to the Login scene.
 */
using UnityEngine;

public class SceneLobby : IBaseScene
{
	/// <summary>
	/// Static, so it outlives this scene; set true at the end of CallbackInit and reset to false by
	/// the network error handlers of SceneLobbyV2 and SceneLogin before they load Login directly.
	/// </summary>
	public static bool	  isLoadDone;
	public UIPanel		LoadingPanel;
	public UIPanel		LobbyMain;
	public GameObject   BaseBackground;
	public GameObject   SubBackground;

	/// <summary>
	/// Zero until the first pause is recorded, which lets OnApplicationPause skip the timeout check
	/// on a resume with no recorded pause.
	/// </summary>
	private float startPauseTime;

	public static SceneLobby Inst = null;
	
	protected override void Awake()
	{
		base.Awake ();
		Inst = this;
		LoadingPanel.gameObject.SetActive (true);

        WinChipEffectController.INIT(CameraClearFlags.SolidColor, true);
	}

	// Use this for initialization
	void Start ()
	{
		COM_LobbyAudio.ATTACH();

		if (AppConfig.useAssetBundle == true)
		{
			this.Init();
		}
		else
		{
			CallbackInit();
		}
		Application.targetFrameRate = 45;
	}

	private void Init()
	{
		AssetBundleManager.DOWNLOAD_DATA[] datas = new AssetBundleManager.DOWNLOAD_DATA[1];
		datas[0] = PatchDataManager.Inst.BuildDownloadData("Game_Common");
		// CallbackInit is passed as the completion callback, so service setup waits for the
		// Game_Common bundle.
		AssetBundleManager.downloadAssetBundles(this, datas, true, CallbackInit);
	}

	
	private void CallbackInit()
    {
        Main.Attach();

        TouchPointer.INIT();
        PreloadResourceManager.SceneLobby();
        gameObject.AddComponent<Lobby.NoticeAndEventController>();

        isLoadDone = true;

        Trigger("OnLoadScene", "SceneLobby");
        
    }

	private void CallbackProgress(string bundleName, float progress, float totalProgress)
	{
	}

	private void _ShowMainLobby (bool bShow)
	{
		this.LobbyMain.gameObject.SetActive(bShow);
	}

    

	private void _ShowTopBackground (bool isMain)
	{
        this.BaseBackground.SetActive(isMain);
        this.SubBackground.SetActive(!isMain);
    }

	/// <summary>
	/// Looks the scene up with FindObjectOfType rather than Inst, and does nothing when no lobby is
	/// loaded.
	/// </summary>
	public static void ShowMainLobby (bool bShow)
	{
		SceneLobby inst = GameObject.FindObjectOfType<SceneLobby> ();
		if (null != inst)
		{
			inst._ShowMainLobby (bShow);
		}
	}

	public static void ShowTopBackground (bool isMain)
	{
		SceneLobby inst = GameObject.FindObjectOfType<SceneLobby> ();
		if (null != inst)
		{
			inst._ShowTopBackground (isMain);
		}
	}

	public override void OnLobbyReady(Param param)
	{
		// Destroying the panel and registering the back button are handed to Util.DelayAction with
		// no delay instead of running inside the event handler.
		Util.DelayAction (this, 0.0f, () =>
		                  {
			Destroy (this.LoadingPanel.gameObject);
			this.LoadingPanel = null;

			BackButtonController.Inst.Register (this, CallbackBackButton, true);

		});

	}

	public override void OnReceiveNetwork(Param param)
	{
        
        if (param.netData.key == "lobbyentrance")
        {
            if (param.netData.N != null)
            {
                SimpleJSON.JSONNode node = param.netData.N["dailyFreespin"];

                // An isPopup of 1 turns the daily free-spin popup on; any other value, including a
                // missing field read as 0, turns it off.
                bool getInfoPopup = (node["isPopup"].AsInt == 1) ? true : false;
                Main.Inst.gameManager.SetFreespinPopup(getInfoPopup, node["freespinSlotId"].AsInt, node["freespinCount"].AsInt);

                // The lucky slot window is queued at the lowest popup priority only when
                // care.display is "Y" and care.type is "S".
                if(param.netData.N["care"]["display"].Value == "Y" && param.netData.N["care"]["type"].Value == "S")
                {
                    Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.LowestPriority, new PopupScheduler.InitData(LobbyWindowController.OPEN, LOBBY_WINDOW.LuckySlot));
                }
            }
        }

		if (param.netData.key == "version")
		{
            // If either stored credential is empty the client asks for a guest key; if both are
            // present it logs in directly.
            if (NetComponent.Inst.accessId == string.Empty || NetComponent.Inst.accessToken == string.Empty)
            {
                NetSender.Inst.Request_Guestkey();
            }
            else
            {
                NetSender.Inst.Request_Login();
            }
        }
	}

	public override void OnLevelUp(Param param)
	{
		Debug.Log ("OnLevelUp");
	}

	public override void OnEnableLobby(Param param)
	{
	}

	public override void OnDisableLobby(Param param)
	{
		
	}

	public void OnClick_Button(GameObject obj)
	{
		if (obj.name == "BtnStage001")
		{
			Main.Inst.LoadScene("SlotScene001");
		}
		else if (obj.name == "BtnStage002")
		{
			Main.Inst.LoadScene("SlotScene002");
		}
	}

	public void CallbackBackButton()
	{
		MonoBehaviour _this = this;
		// Cancel registers this handler again so a later back press reopens the exit prompt;
		// confirm quits the application.
		PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.YES_NO, false, true)
		{
			strTitle = ISingleton<LanguageTable>.Inst.Get("app:exit_title"),
			strDescription =  ISingleton<LanguageTable>.Inst.Get("app:exit_mesg"),
			callbackConfirm = new EventDelegate.Callback( ()=>
			{
				Application.Quit();
			}),
			callbackCancel = new EventDelegate.Callback(()=>
			{
				BackButtonController.Inst.Register (_this, CallbackBackButton, true);
			})
		});
	}

	public override void OnButtonClickSound(Param param)
	{
		GameBehaviour.Trigger("OnPlayAudio", AUDIO_TYPE.BTN);
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus == true)
		{
			startPauseTime = Time.realtimeSinceStartup;
		}
		else if (startPauseTime <= 0)
		{
			//  Nothing
		}
		else if (Time.realtimeSinceStartup - startPauseTime > 300) //  5Minutes
		{
			Util.DelayAction (this, 0.0f, () => {
				Main.Inst.LoadScene("Login");
			});
		}
	}
}
