/*
 * Edits the local user's profile: fields are filled from the user manager, user edits set
 * per-field change flags, and Save sends one SetProfile request only when a flag is set. The user
 * object is edited in place before the request. A pre-save snapshot is restored if the reply
 * carries an errorCode. The photo path asks for storage permission, then picks an image through
 * either the UM_Camera plugin or the AndroidPicker. It scales the image down to at most 1024
 * pixels wide and opens the camera-edit prefab. A loading overlay is attached while a request or
 * picker is pending, and each completion path detaches it.
 */
using UnityEngine;
using InfoRule = Define.InfoRule;
using System;
using Define;
using Helper;

public class COM_ProfileEdit : GameBehaviour {
	private enum Field {
		Thumb,
		Name,
		Mesg,
		Age,
		Location,
		Sex
	}

	public UIInput 	inputUserName;
	public UILabel 	labelUserName_Empty;
	public UILabel	labelSex;
	public UILabel 	labelSex_Empty;
	public UIInput 	inputAge;
	public UILabel 	labelAge_Empty;
	public UIInput	inputLocation;
	public UILabel 	labelLocation_Empty;
	public UIInput	inputGreeting;
	public UILabel 	labelGreeting_Empty;

	public GameObject 	MenuCamera;
	public GameObject	MenuSex;

	private System.Action callback;
	private bool useUltimatePlugin = true;
	
	/// <summary>
	/// One flag per Field value, indexed by casting the enum, so the six entries must stay in step
	/// with the enum's order and size.
	/// </summary>
	private bool[] isChangedField = new bool[6];
	/// <summary>
	/// Snapshot taken by Save before the live user object is changed, used to roll those changes
	/// back on a server error.
	/// </summary>
	private InfoRule.UserInfo infoBeforeSave;

	// 초기값 None.
	private InfoRule.SEX_TYPE sexType = InfoRule.SEX_TYPE.None;

	void Start () {
		InfoRule.UserInfo info = Main.Inst.gameManager.UserMgr.Get ();

		inputUserName.label.multiLine = false;
		inputAge.label.multiLine = false;
		inputLocation.label.multiLine = false;
		
		inputUserName.value 	= info.name;
		// An age of zero or less leaves the input empty, so the age hint label stays visible.
		if (info.age > 0)
		{
			inputAge.value 		= info.age.ToString ();
		}
		inputLocation.value 	= info.location;
		inputGreeting.value 	= info.message;
		_update_sex (info.sexType);
		sexType = info.sexType;

		_update_field (inputUserName.value, 	labelUserName_Empty);
		_update_field (inputAge.value, 			labelAge_Empty);
		_update_field (inputLocation.value, 	labelLocation_Empty);
		_update_field (inputGreeting.value, 	labelGreeting_Empty);

		// Filling the inputs above is not a user edit, so all flags are cleared here and Save sees
		// no change until the user edits a field.
		for (int loop = 0, cnt = isChangedField.Length; loop < cnt; ++loop)
		{
			isChangedField [loop] = false;
		}
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();

		try
		{
			PickerEventListener.onImageLoad -= OnImageLoad;
			PickerEventListener.onError -= OnImagePickError;
			PickerEventListener.onCancel -= OnImagePickCancel;
		}
		catch(Exception e)
		{
			Debug.LogWarning(e.ToString());
		}
	}

	public void Save(System.Action callback)
	{
		this.callback = callback;
		bool bChange = false;
		// Checks every flag and clears each one it finds set, so a second Save without new edits
		// sends nothing.
		for (int loop = 0, cnt = isChangedField.Length; loop < cnt; ++loop)
		{
			if (true == isChangedField[loop])
			{
				bChange = true;
				isChangedField [loop] = false;
			}
		}

		if (true == bChange)
		{
			InfoRule.UserInfo myInfo = new InfoRule.UserInfo ();
			myInfo = Main.Inst.gameManager.UserMgr.User;
			// The live user object is edited directly below; this clone keeps the old values for
			// OnReceiveNetwork to restore.
			infoBeforeSave = Util.CloneObject<InfoRule.UserInfo>(myInfo);
			myInfo.name = inputUserName.value;
			myInfo.message = inputGreeting.value;
			myInfo.location = inputLocation.value;
			myInfo.sexType = sexType;
			int val = 0;
			// An empty or non-numeric age fails to parse and leaves val at 0, so the saved age
			// becomes 0; "abc" gives 0, "27" gives 27.
			int.TryParse (inputAge.value, out val);
			myInfo.age = val;

			LoadingAttacher.ATTACH(gameObject);
			// The callback is not called here; it waits for a successful "setuserprofile" reply in
			// OnReceiveNetwork.
			NetSender.Inst.Request_SetProfile (myInfo);
		}
		else
		{
			// With nothing changed, the callback runs at once without any network request.
			if (null != callback)
				callback ();
		}
	}

	public override void OnReceiveNetwork(Param param)
	{
		if (param.netData.key == "setuserprofile")
		{
			// An errorCode in the reply restores the snapshot and skips the callback, so the
			// caller stays on the edit screen.
			if (param.netData.N != null && !string.IsNullOrEmpty (param.netData.N["errorCode"].Value))
			{
				Util.CloneObject<InfoRule.UserInfo>(infoBeforeSave, Main.Inst.gameManager.UserMgr.User);
				Main.Inst.errorHandler.ErrorHandling(param.netData.N["errorCode"].Value);
			}
			else if (param.netData.N != null)
			{
				// On success the server's characterInfo replaces the local user data, and other
				// listeners are told through the OnUpdatedUserInfo trigger.
				Main.GetInstance().gameManager.UserMgr.UpdateUserInfo (param.netData.N["characterInfo"], false);
				Trigger("OnUpdatedUserInfo");
				if (null != callback)
					callback ();
			}

			// The overlay is detached whatever the reply holds, including when N is null and
			// neither branch ran.
			LoadingAttacher.DEATTACH(gameObject);
		}
	}

	public void OnClick_Camera()
	{
		MenuCamera.SetActive (true);
	}

	public void OnClick_SelectCamera()
	{
		// If permission is denied, the picker never opens; the menu is closed and the overlay
		// detached.
		ValrinorPlatformController.Inst.RequestAndroidPermission ("android.permission.READ_EXTERNAL_STORAGE", success=>{
			if(success) {
				_OnClick_SelectCamera();

			} else {
				MenuCamera.SetActive (false);
				LoadingAttacher.DEATTACH(gameObject);
			}
		});
	}

	public void _OnClick_SelectCamera()
	{
		// Once a device model turns the flag off, it stays off for the life of this component.
		if (ValrinorPlatformController.Inst.IsSecondAlbumEngineModel (SystemInfo.deviceModel))
		{
			useUltimatePlugin = false;
		}

		if (useUltimatePlugin)
		{
			SA_Singleton<UM_Camera>.instance.OnImagePicked += OnCameraImage;
			SA_Singleton<UM_Camera>.instance.GetImageFromGallery();
		}
		else
		{
			// The handlers are removed before being added, so repeated picks do not subscribe them
			// twice.
			try
			{
				PickerEventListener.onImageLoad -= OnImageLoad;
				PickerEventListener.onError -= OnImagePickError;
				PickerEventListener.onCancel -= OnImagePickCancel;
			}
			catch(Exception e)
			{
				Debug.LogWarning(e.ToString());
			}

			PickerEventListener.onImageLoad += OnImageLoad;
			PickerEventListener.onError += OnImagePickError;
			PickerEventListener.onCancel += OnImagePickCancel;

			
			ImageVideoContactPicker.AndroidPicker.BrowseImage ();
		}
		
		// The overlay stays attached until a pick, error or cancel handler detaches it.
		MenuCamera.SetActive (false);
		LoadingAttacher.ATTACH(gameObject);
	}
	
	private void OnImagePickError(string errorMsg)
	{
		try {
			Debug.Log("### Error : " + errorMsg);
			LoadingAttacher.DEATTACH(gameObject);

		}
		catch(Exception e)
		{
			Debug.LogWarning(e.ToString());
		}

	}

	private void OnImagePickCancel()
	{
		Debug.Log("### Cancel by user");
		LoadingAttacher.DEATTACH(gameObject);
	}

	private void OnImageLoad(string imgPath, Texture2D tex)
	{
		Debug.Log ("### OnImageLoad");
		if (tex != null) {
			Debug.Log (string.Format ("### Loaded Texture: {0}x{1}", tex.width, tex.height));

			Texture2D newTex = null;

			if (tex.width > 1024)
			{
				int newWidth = 1024; 
				// The height keeps the aspect ratio at the new width of 1024; for example,
				// 2048x1536 becomes 1024x768.
				int newHeight = (int)((float)tex.height/(float)tex.width * 1024.0f); 
				
				newTex = Util.Texture2DExtensions.Resize (tex	, Util.Texture2DExtensions.ImageFilterMode.Biliner, newWidth, newHeight);
			}
			else
			{
				newTex = tex;
			}

			try {
				// These handlers are removed only once a texture has arrived; the error and cancel
				// handlers leave them subscribed.
				PickerEventListener.onImageLoad -= OnImageLoad;
				PickerEventListener.onError -= OnImagePickError;
				PickerEventListener.onCancel -= OnImagePickCancel;
			}
			catch(Exception e)
			{
				Debug.LogWarning(e.ToString());
			}
		
			var prefab = AssetBundleManager.getAsset <GameObject>("AssetBundles/Game_Common/Prefab/PrefabCameraEdit", "PrefabCameraEdit", "Game_Common");
			// The editor is parented under the scene's UIRoot, and Init receives the texture
			// before the object is shown.
			var go = Util.Instantiate (prefab, FindObjectOfType<UIRoot> ().gameObject);
						
			CameraEditController controller = go.GetComponent<CameraEditController>();

			controller.Init (newTex);
			go.SetActive (true);

			tex = null;
		}

		LoadingAttacher.DEATTACH(gameObject);
	}

	private void OnCameraImage(UM_ImagePickResult result)
	{	
		try {
			Debug.Log ("### OnCameraImage");
			if (result.IsSucceeded)
			{
				Debug.Log (string.Format ("### Loaded Texture: {0}x{1}", result.image.width, result.image.height));
				
				Texture2D newTex = null;
				
				if (result.image.width > 1024)
				{
					int newWidth = 1024; 
					int newHeight = (int)((float)result.image.height/(float)result.image.width * 1024.0f); 
					
					newTex = Util.Texture2DExtensions.Resize (result.image	, Util.Texture2DExtensions.ImageFilterMode.Biliner, newWidth, newHeight);
				}
				else
				{
					newTex = result.image;
				}
				
				
				var prefab = AssetBundleManager.getAsset <GameObject>("AssetBundles/Game_Common/Prefab/PrefabCameraEdit", "PrefabCameraEdit", "Game_Common");
				var go = Util.Instantiate (prefab, FindObjectOfType<UIRoot> ().gameObject);
				
				CameraEditController controller = go.GetComponent<CameraEditController>();

				controller.Init (newTex);
				go.SetActive (true);
			}
			
			LoadingAttacher.DEATTACH(gameObject);
		}
		catch(Exception e)
		{
			Debug.LogWarning(e.ToString());
		}
		
		// This sits outside the try block, so the handler is removed even when building the editor
		// throws.
		SA_Singleton<UM_Camera>.instance.OnImagePicked -= OnCameraImage;
	}

	public void OnClick_CloseCamera()
	{
		MenuCamera.SetActive (false);
	}



	public void OnClick_Sex()
	{
		MenuSex.SetActive (true);
	}

	public void OnClick_SelectSex_Male()
	{
		MenuSex.SetActive (false);
		// Choosing a sex always marks the field as changed, even when the same value is picked
		// again.
		isChangedField [(int)Field.Sex] = true;
		sexType = InfoRule.SEX_TYPE.Male;
		_update_sex (sexType);
	}

	public void OnClick_SelectSex_Female()
	{
		MenuSex.SetActive (false);
		isChangedField [(int)Field.Sex] = true;
		sexType = InfoRule.SEX_TYPE.Female;
		_update_sex (sexType);
	}

	public void OnClick_SelectSex_Other()
	{
		MenuSex.SetActive (false);
		isChangedField [(int)Field.Sex] = true;
		sexType = InfoRule.SEX_TYPE.Other;
		_update_sex (sexType);
	}

	public void OnClick_SelectSex_Close()
	{
		MenuSex.SetActive (false);
	}

	public void OnSubmit_Input(UIInput input)
	{	
		// Emoji are stripped before the value is saved. The field is flagged on every submit, even
		// when the text is unchanged.
		input.value = Util.TrimEmoji (input.value);

		if (input == inputUserName)
		{
			isChangedField [(int)Field.Name] = true;
			_update_field (input.value, labelUserName_Empty);
		}
		else if (input == inputAge)
		{
			isChangedField [(int)Field.Age] = true;
			_update_field (input.value, labelAge_Empty);
		}
		else if (input == inputLocation)
		{
			isChangedField [(int)Field.Location] = true;
			_update_field (input.value, labelLocation_Empty);
		}
		else if (input == inputGreeting)
		{
			isChangedField [(int)Field.Mesg] = true;
			_update_field (input.value, labelGreeting_Empty);
		}
	}

	public void OnClick_Cancel(UIInput input)
	{
		if (input == inputUserName)
		{
			isChangedField [(int)Field.Name] = true;
			// Clearing the name resets it to "NewUser" rather than to an empty string, so the name
			// hint never shows after a cancel.
			input.value = "NewUser";
			_update_field (input.value, labelUserName_Empty);
		}
		else if (input == inputAge)
		{
			isChangedField [(int)Field.Age] = true;
			input.value = string.Empty;
			_update_field (input.value, labelAge_Empty);
		}
		else if (input == inputLocation)
		{
			isChangedField [(int)Field.Location] = true;
			input.value = string.Empty;
			_update_field (input.value, labelLocation_Empty);
		}
		else if (input == inputGreeting)
		{
			isChangedField [(int)Field.Mesg] = true;
			input.value = string.Empty;
			_update_field (input.value, labelGreeting_Empty);
		}
	}

	private void _update_field(string value, UILabel label)
	{
		// The field's title is a sibling named "LabelTitle" under the hint label's parent. It is
		// shown when the value is filled, and the hint is shown when the value is empty.
		Transform objTitle = label.transform.parent.FindChild ("LabelTitle");

		if (string.IsNullOrEmpty (value))
		{
			label.gameObject.SetActive (true);
			if (objTitle != null)
			{
				objTitle.gameObject.SetActive (false);
			}
		}
		else
		{
			label.gameObject.SetActive (false);
			if (objTitle != null)
			{
				objTitle.gameObject.SetActive (true);
			}
		}
	}

	private void _update_sex(InfoRule.SEX_TYPE sexType)
	{
		// 성별은 Hint가 단순히 보여지는것이 아님.
		labelSex_Empty.gameObject.SetActive (false);

		if (InfoRule.SEX_TYPE.Male == sexType)
		{
			labelSex.text = ISingleton<LanguageTable>.Inst.Get ("profile:male");
		}
		else if (InfoRule.SEX_TYPE.Female == sexType)
		{
			labelSex.text = ISingleton<LanguageTable>.Inst.Get ("profile:female");
		}
		else if (InfoRule.SEX_TYPE.Other == sexType)
		{
			labelSex.text = ISingleton<LanguageTable>.Inst.Get ("profile:other");
		}
		else
		{
			labelSex.text = string.Empty;
			labelSex_Empty.gameObject.SetActive (true);
		}
	}
}
