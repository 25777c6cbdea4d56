#if !BLADE_PUZZAH
using UnityEngine;

using Valrinor;

public class PopupOption : GameBehaviour {

	[SerializeField]
	private UILabel facebookLabel = null;

    [SerializeField]
    private UIButton facebookButton = null;

	[SerializeField]
	private UILabel googleLabel = null;

	[SerializeField]
	private UILabel noticeLabel = null;

    [SerializeField]
    private UIInput inputCoupon;

	private GameObject languagesWindow;
	private GameObject optionWindow;
	private TweenScale languagesTween;
	private TweenScale optionTween;

	private UISlider musicVolSlider;
	private UISlider sfxVolSlider;

	private GameObject currentObject;

	private Lobby.UpperMenuBar.Mission.ToggleButton toggleButton;

	void Start () {
		languagesWindow = transform.Find("PopupLanguages/Window").gameObject;
		optionWindow = transform.Find("Window").gameObject;

		languagesTween = languagesWindow.GetComponent<TweenScale>();
		optionTween = optionWindow.GetComponent<TweenScale>();

		toggleButton = transform.Find("Window/Platform/BtnFacebook").GetComponent<Lobby.UpperMenuBar.Mission.ToggleButton>();

		musicVolSlider = transform.Find("Window/Sounds/Music/Control - Colored Slider").GetComponent<UISlider>();
		sfxVolSlider = transform.Find("Window/Sounds/SFX/Control - Colored Slider").GetComponent<UISlider>();

		musicVolSlider.value = EncryptedPlayerPrefs.GetFloat("MusicVol", 0.5f);
		sfxVolSlider.value = EncryptedPlayerPrefs.GetFloat("SFXVol", 0.5f);

		currentObject = optionWindow;

		SetFacebookLabel();

        inputCoupon.label.multiLine = false;

		EventDelegate.Add(musicVolSlider.onChange, OnChangeMusicSlider);
		EventDelegate.Add(sfxVolSlider.onChange, OnChangeSfxSlider);

		BackButtonController.Inst.Register(this, OnClick_Exit);
	}

	private void OnChangeMusicSlider() {
		Trigger("OnChangeVolume", new VolumeParam(true, musicVolSlider.value));
	}

	private void OnChangeSfxSlider() {
		Trigger("OnChangeVolume", new VolumeParam(false, sfxVolSlider.value));
	}

	protected override void OnDestroy() {
		base.OnDestroy();

		BackButtonController.Inst.Unregister(this);
	}

	public void OnClick_Exit() {
		if (currentObject == optionWindow) {
			var tween = currentObject.GetComponent<TweenScale>();
			tween.onFinished.Add(new EventDelegate(this, "OnFinished"));
			tween.PlayReverse();
		} else if (currentObject == languagesWindow) {
			OnClickBackButton();
		}
	}

	void OnApplicationPause(bool pauseStatus) {
		if (!pauseStatus) {
			Helper.LockExecute.UNLOCK("facebookbutton");
		}
	}

	public void OnClick_Facebook() {
		if (!Helper.LockExecute.LOCK("facebookbutton_sec", 3f)) {
			return;
		}

		if (!Helper.LockExecute.LOCK("facebookbutton", -1)) {
			return;
		}

		if (ValrinorPlatformController.Inst.IsFacebookLogin()) {
			Debug.Log("### OnClick_Facebook() : Logout");
			PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.YES_NO, false, true) {
				strTitle = ISingleton<LanguageTable>.Inst.Get("option:disconnect_fb_ask_title"),
				strDescription = ISingleton<LanguageTable>.Inst.Get("option:disconnect_fb_ask"),
				callbackConfirm = () => {
					ValrinorPlatformController.Inst.Logout(() => {
                        Helper.LockExecute.UNLOCK("facebookbutton");
                        Main.Inst.LoadScene("Login", false);   // reboot req.
					});
				},
				callbackCancel = () => {
					Debug.Log("### OnClick_Facebook() : Cancel Logout");
					Helper.LockExecute.UNLOCK("facebookbutton_sec");
					Helper.LockExecute.UNLOCK("facebookbutton");
				}
			});
		} else {
			Debug.Log("### OnClick_Facebook() : Login");
			Helper.LoadingAttacher.ATTACH(null);
			BackButtonController.Inst.Pause();
			ValrinorPlatformController.Inst.Connect_Facebook((isSuccess) => {
				Debug.Log("### OnClick_Facebook() : Login - Done");
                if (isSuccess)
                {
                    Helper.LoadingAttacher.ATTACH(null);
                    Main.Inst.LoadScene("Login", true);
                }
                else
                {
					Helper.LoadingAttacher.DEATTACH(null);
					Helper.LockExecute.UNLOCK("facebookbutton");
					BackButtonController.Inst.Resume();
                }
			});
		}
	}

	public void OnClick_Google() {
	}

	private void SetFacebookLabel() {
        bool inGame = Main.Inst.gameManager != null && Main.Inst.gameManager.currentSlotID > 0;

        facebookButton.gameObject.SetActive(!inGame);
        noticeLabel.gameObject.SetActive(inGame);

		facebookLabel.text = ValrinorPlatformController.Inst.IsFacebookLogin() ? 
				ISingleton<LanguageTable>.Inst.Get("option:disconnect_fb") : 
				ISingleton<LanguageTable>.Inst.Get("option:connect_fb");
	}

	public void OnFinished() {
		Destroy(this.gameObject);

		EncryptedPlayerPrefs.SetFloat("MusicVol", musicVolSlider.value);
		EncryptedPlayerPrefs.SetFloat("SFXVol", sfxVolSlider.value);

		BackButtonController.Inst.Unregister(this);
	}

    public void OnClickCoupon()
    {
        string code = inputCoupon.value;
        if (string.IsNullOrEmpty(code))
        {
            return;
        }

        Helper.LoadingAttacher.ATTACH(null);
        ValrinorPlatformController.Inst.UseCoupon(code);
    }

	public void OnClickLangauges() {
		languagesWindow.gameObject.SetActive(true);
		languagesTween.PlayForward();
		optionWindow.SetActive(false);
		optionTween.ResetToBeginning();

		currentObject = languagesWindow;

		BackButtonController.Inst.Register(this, OnClickBackButton);
	}

	public void OnClickSupport() {
        ZendeskController.Inst.ShowHelpCenter();
	}

	public void OnClickPrivacyPolicy() {
		if (!Helper.LockExecute.LOCK("terms", 1f)) {
			return;
		}

		ValrinorPlatformController.Inst.WebView("http://game.publisher.example/en/policy/privacy");
	}

	public void OnClickTermsOfService() {
		if (!Helper.LockExecute.LOCK("terms", 1f)) {
			return;
		}

		ValrinorPlatformController.Inst.WebView("http://game.publisher.example/en/policy/terms");
	}

	public void OnClickBackButton() {
		languagesWindow.gameObject.SetActive(false);
		languagesTween.ResetToBeginning();
		optionWindow.SetActive(true);
		optionTween.PlayForward();

		currentObject = optionWindow;

		BackButtonController.Inst.Unregister(this, OnClickBackButton);
	}

	public override void OnConnectedFacebook (Param param) {
		SetFacebookLabel();
	}

	public static void OPEN() {
		AssetBundleManager.getAssetAsync<GameObject>(Main.Inst, "AssetBundles/Game_Common/Prefab/PopupOption", "PopupOption", "Game_Common", prefab => {
			var newCoupon = Instantiate(prefab) as GameObject;
			newCoupon.SetActive(true);
			newCoupon.name = "Option";
			
			newCoupon.transform.parent = GameObject.Find("UI Root").transform;
			newCoupon.transform.localPosition = Vector3.zero;
			newCoupon.transform.localScale = Vector3.one;
		});
	}
}
#endif
