/*
 * Edits the current user's profile. Start copies the stored name, message, age, location and sex
 * into the widgets, showing localized placeholders for empty text or an age of zero. The edit
 * callbacks set or clear one flag per Field in isChangedField. On exit, any set flag sends the
 * edited profile to the server behind a loading overlay, and the "setuserprofile" reply writes
 * only the flagged fields into UserManager before closing. A gallery picker can also open an
 * image-editing prefab.
 */
using UnityEngine;
using System;
using InfoRule = Define.InfoRule;

using Define;
using ExitGames.Client.Photon;
using Helper;

public class PopupProfileEditController: COM_PopupWindow {
	/// <summary>
	/// Holds one flag per Field value, indexed by its enum ordinal, so its length (Sex + 1 = 6)
	/// must grow if members are added after Sex.
	/// </summary>
	private bool[] isChangedField = new bool[(int)Field.Sex+1];
	public UIInput inputName;
	public UIInput inputMesg;
	public UIInput inputAge;
	public UIInput inputLocation;
	public UILabel labelSex;
	public GameObject SexSelector;
	public GameObject CameraObject;
	/// <summary>
	/// Starts as the stored sex type and changes only in OnClick_SexSelector; it is sent and saved
	/// as it stands.
	/// </summary>
	private InfoRule.SEX_TYPE ChangedSexType;

	/// <summary>
	/// Defaults to Exit; only OnClick_Back sets Back, which makes OnClick_Exit reopen the profile
	/// popup.
	/// </summary>
	private CloseAct Act;

	// Levent Function
	void Start() {
		Define.InfoRule.UserInfo mine = Main.Inst.gameManager.UserMgr.Get();
		inputName.GetComponent<UILabel>().text = mine.name == string.Empty ? ISingleton<LanguageTable>.Inst.Get("profile:username") : mine.name;
		inputMesg.GetComponent<UILabel>().text = mine.message == string.Empty ? ISingleton<LanguageTable>.Inst.Get("profile:message") : mine.message;
		inputAge.GetComponent<UILabel>().text = mine.age == 0 ? ISingleton<LanguageTable>.Inst.Get("profile:age") : mine.age.ToString();
		inputLocation.GetComponent<UILabel>().text = mine.location == string.Empty ? ISingleton<LanguageTable>.Inst.Get("profile:location") : mine.location;
		ChangedSexType = mine.sexType;
		if(mine.sexType == InfoRule.SEX_TYPE.Male) {
			labelSex.text = ISingleton<LanguageTable>.Inst.Get("profile:male");
		} else if(mine.sexType == InfoRule.SEX_TYPE.Female) {
			labelSex.text = ISingleton<LanguageTable>.Inst.Get("profile:female");
		} else {
			labelSex.text = "Other";
		}
		SexSelector.SetActive(false);
		CameraObject.SetActive(false);
	}

	// Override Function
	public override void OnTrigger_Click_Exit() {
		// 읽어와, 수정 체크한 항목은 다시 업데이트한다.
		bool isChanged = false;
		for(int i=0,len=isChangedField.Length;i<len;++i) {
			if(isChangedField[i]) {
				isChanged = true;
				break;
			}
		}
		
		// Every field is sent, not just the flagged ones, so unchanged values go out as read from
		// the widgets; the popup stays open until OnReceiveNetwork handles the reply.
		if(isChanged) {
			// 변경된 부분부터 적용한다.
			InfoRule.UserInfo info = new InfoRule.UserInfo();
			info.characterId = Main.GetInstance().gameManager.UserMgr.User.characterId;
			info.name = inputName.value;
			info.message = inputMesg.value;
			info.location = inputLocation.value;
			info.sexType = ChangedSexType;
			// An empty or non-numeric age becomes 0, e.g. "abc" gives 0 and "25" gives 25.
			info.age = ParseAge(inputAge.value);
			LoadingAttacher.ATTACH(this.gameObject);
			NetSender.Inst.Request_SetProfile(info);
		} else {
			base.OnTrigger_Click_Exit();
		}
	}
	public override void OnReceiveNetwork(Param param) {
		if(param.netData.key == "setuserprofile") {
			// 성공인 경우
			if(param.netData.N != null) {
				// 성공인 경우 기존 UserManager의 값을 변경해 준다.
				UserManager userManager = Main.GetInstance().gameManager.UserMgr;
				// Only flagged fields are written back locally, keyed by UserManager field names,
				// even though the request carried all of them.
				for(int i=0,len=isChangedField.Length;i<len;++i) {
					Field field = (Field)i;
					if(isChangedField[i]) {
						if(field == Field.Name) {
							userManager.Set("name", inputName.value);
						} else if(field == Field.Mesg) {
							userManager.Set("message", inputMesg.value);
						} else if(field == Field.Age) {
							userManager.Set("age", ParseAge(inputAge.value));
						} else if(field == Field.Location) {
							userManager.Set("location", inputLocation.value);
						} else if(field == Field.Sex) {
							userManager.Set("sexType", ChangedSexType);
						}
					}
				}
				GameBehaviour.Trigger("OnUpdatedUserInfo");
			}
			// Runs for success and failure alike, so the overlay is removed and the popup closes
			// even when N is null.
			LoadingAttacher.DEATTACH(this.gameObject);
			base.OnTrigger_Click_Exit();
		}
	}
	protected override void OnClick_Exit() {
		// Back reopens the profile popup under the same parent before this one is destroyed.
		if(Act == CloseAct.Back) {
			PopupProfileController.SHOW(this.transform.parent.gameObject);
		}
		UnityEngine.Object.Destroy(this.gameObject);
	}
	
	// Click Function
	public void OnClick_Back() {
		Act = CloseAct.Back;
		OnTrigger_Click_Exit();
	}
	public void OnClick_BtnInputCancel(UIInput obj) {
		obj.value = string.Empty;
	}
	public void OnClick_OpenCameraObject() {
		CameraObject.SetActive(true);
	}
	public void OnClick_CloseCameraObject() {
		CameraObject.SetActive(false);
	}
	public void OnClick_Camera_Take() {
		Debug.Log("OnClick_Camera_Take");
	}
	public void OnClick_SelectCamera() {
		// The handler subscribes just before the gallery opens, and OnCameraImage removes itself,
		// so each pick delivers one callback.
		SA_Singleton<UM_Camera>.instance.OnImagePicked += OnCameraImage;
		SA_Singleton<UM_Camera>.instance.GetImageFromGallery();
		CameraObject.SetActive(false);
		LoadingAttacher.ATTACH(this.gameObject);
	}
	
	void OnCameraImage(UM_ImagePickResult result) {
		Debug.Log("OnCameraImage");
		// On failure nothing opens, but the handler is still detached and the loading overlay
		// removed below.
		if (result.IsSucceeded) { 
			GameObject prefab = AssetBundleManager.getAsset<GameObject>("AssetBundles/Game_Common/Prefab/PrefabCameraEdit", "PrefabCameraEdit", "Game_Common");
			// The editor is parented to the UIRoot found in the scene, not to this popup's parent.
			CameraEditController controller = Util.Instantiate(prefab, UnityEngine.Object.FindObjectOfType<UIRoot>().gameObject).GetComponent<CameraEditController>();
			controller.Init(result.image);
			controller.gameObject.SetActive(true);
		}
		SA_Singleton<UM_Camera>.instance.OnImagePicked -= OnCameraImage;
		LoadingAttacher.DEATTACH(this.gameObject);
	}
	
	public void OnClick_OpenSexSelector() {
		SexSelector.SetActive(true);
	}
	public void OnClick_CloseSexSelector() {
		SexSelector.SetActive(false);
	}
	public void OnClick_SexSelector(UIToggle input) {
		Debug.Log(input.name);
		// The choice is read from the toggle object's name; any name other than the two listed
		// maps to Other.
		if(input.name == "List_Female") {
			labelSex.text = "Female";
			ChangedSexType = InfoRule.SEX_TYPE.Female;
		} else if(input.name == "List_Male") {
			labelSex.text = "Male";
			ChangedSexType = InfoRule.SEX_TYPE.Male;
		} else {
			labelSex.text = "Other";
			ChangedSexType = InfoRule.SEX_TYPE.Other;
		}
		
		// Choosing the stored value again clears the Sex flag, so switching away and back counts
		// as no change.
		if(Main.GetInstance().gameManager.UserMgr.Get().sexType != ChangedSexType) {
			OnChange_Profile(labelSex.gameObject);
		} else {
			OnUnChange_Profile(labelSex.gameObject);
		}
		Util.DelayAction(this, 0.1f, ()=> {
			OnClick_CloseSexSelector();
		});
	}

	// Function
	public void OnChange_Profile(GameObject obj) {
		// The sender is matched by identity: each of the four inputs sets its own flag, any other
		// input is ignored, and a non-input object counts only when it is labelSex's object.
		UIInput input = obj.GetComponent<UIInput>();
		UILabel label = obj.GetComponent<UILabel>();
		if(input != null) {
			if(input == inputName) {
				isChangedField[(int)Field.Name] = true;
			} else if(input == inputMesg) {
				isChangedField[(int)Field.Mesg] = true;
			} else if(input == inputAge) {
				isChangedField[(int)Field.Age] = true;
			} else if(input == inputLocation) {
				isChangedField[(int)Field.Location] = true;
			} else {
				// Do Nothing
			}
		} else if(label != null && obj == labelSex.gameObject) {
			isChangedField[(int)Field.Sex] = true;
		}
	}
	public void OnUnChange_Profile(GameObject obj) {
		UIInput input = obj.GetComponent<UIInput>();
		UILabel label = obj.GetComponent<UILabel>();
		if(input != null) {
			if(input == inputName) {
				isChangedField[(int)Field.Name] = false;
			} else if(input == inputMesg) {
				isChangedField[(int)Field.Mesg] = false;
			} else if(input == inputAge) {
				isChangedField[(int)Field.Age] = false;
			} else if(input == inputLocation) {
				isChangedField[(int)Field.Location] = false;
			} else {
				// Do Nothing
			}
		} else if(label != null && obj == labelSex.gameObject) {
			isChangedField[(int)Field.Sex] = false;
		}
	}

	/// <summary>
	/// Returns 0 when the text does not parse, the same value Start treats as unset when it shows
	/// the age placeholder.
	/// </summary>
	private static int ParseAge(string value) {
		int age;
		return int.TryParse(value, out age) ? age : 0;
	}

	/// <summary>
	/// Unlike PopupProfileController.SHOW, it has no open-instance guard, so each call adds another
	/// popup.
	/// </summary>
	public static void SHOW(GameObject parent = null) {
		if(parent == null) {
			parent = GameObject.Find("UI Root");
		}
		
		GameObject obj = Util.Instantiate(AssetBundleManager.getAsset<GameObject>("AssetBundles/Game_Common/Prefab/Popup_ProfileEdit", "Popup_ProfileEdit", "Game_Common"), parent);
		obj.SetActive(true);
		
		COM_PopupWindow instance = obj.GetComponent<COM_PopupWindow>();
		instance.SetTitle(Main.Inst.gameManager.UserMgr.Get().name);
	}

	/// <summary>
	/// Ordinals index isChangedField; Thumb has a slot that nothing in this class sets.
	/// </summary>
	private enum Field {
		Thumb,
		Name,
		Mesg,
		Age,
		Location,
		Sex
	}
	private enum CloseAct {
		Exit,
		Back
	}
}
