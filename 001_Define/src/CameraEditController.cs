/*
 * Lets the user frame a photo behind a square guide by panning, pinch-zooming and rotating it,
 * then captures the screen pixels inside the guide and uploads them as the profile image. Init
 * sizes the photo, Start records that size as the zoom step base and scales the guide, and Update
 * moves or resizes both photo textures together. OnClick_Crop sets isLockEdit and starts the
 * capture coroutine, which stops touch input until OnReceiveNetwork handles the server reply. The
 * reply updates the stored photo path and destroys the editor. Cancel and the back button destroy
 * it without uploading.
 */
using UnityEngine;
using System.Collections;
using Helper;

public class CameraEditController : GameBehaviour
{
	public UIRoot uiRoot;
	public UITexture TexturePhoto;
	public UITexture TexturePhotoBack;
	public UISprite SprGuide;

	private Texture2D texResultPhoto = null;

	public int PhotoSize = 280;
	private Vector2 szPhoto = Vector2.one;

	private bool isLockEdit = false;

	/// <summary>
	/// Photos narrower than the virtual screen height are scaled to fill that height at their
	/// aspect ratio; larger ones keep their pixel size. Example: a 480x640 photo with activeHeight
	/// 720 gives rate 0.75, so it becomes 540x720.
	/// </summary>
	public void Init(Texture2D texturePhoto)
	{
		uiRoot = GameObject.FindObjectOfType<UIRoot>();
		gameObject.transform.parent = uiRoot.transform;

		float fScreenHeight = (float)uiRoot.activeHeight;
		if (texturePhoto.width < fScreenHeight)
		{
			float fTexRate = (float)texturePhoto.width / texturePhoto.height;
			TexturePhoto.height = (int)fScreenHeight;
			TexturePhoto.width = (int)(fScreenHeight * fTexRate);
		}
		else
		{
			TexturePhoto.width = texturePhoto.width;
			TexturePhoto.height = texturePhoto.height;
		}

		TexturePhotoBack.width = TexturePhoto.width;
		TexturePhotoBack.height = TexturePhoto.height;

		TexturePhoto.mainTexture = texturePhoto;
		TexturePhotoBack.mainTexture = texturePhoto;

		Debug.Log(string.Format("CameraEditController.Init: {0}x{1}", texturePhoto.width, texturePhoto.height));
	}

	void Start()
	{
		if (uiRoot == null)
		{
			uiRoot = GameObject.FindObjectOfType<UIRoot>();
		}
		// The starting size becomes the zoom step unit in Update, so each pinch changes the size
		// by a fraction of this size, not of the current one.
		szPhoto.x = TexturePhoto.width;
		szPhoto.y = TexturePhoto.height;

		// 가이드라인 비율을 프로그램의 비율에 맞게 변형한다.
		float fScreenHeight = (float)uiRoot.activeHeight;
		// Converts PhotoSize from screen pixels to virtual UI units, with a 1.3 margin. Example:
		// activeHeight 720, Screen.height 1440 and PhotoSize 280 give 0.5 * 280 * 1.3 = 182. The
		// guide can only grow here, never shrink.
		int nConvRate = Mathf.RoundToInt(fScreenHeight / UnityEngine.Screen.height * PhotoSize * 1.3f);
		if (SprGuide.width < nConvRate)
		{
			SprGuide.width = nConvRate;
			SprGuide.height = nConvRate;
		}

		// Every registration needs the Unregister in OnDestroy, or the back button controller
		// keeps a callback into a destroyed object.
		BackButtonController.Inst.Register(this, OnClick_Cancel, true);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		BackButtonController.Inst.Unregister(this);
	}

	void Update()
	{
		// Set while a crop upload is pending, so the framing can't change between capture and
		// server reply.
		if (isLockEdit == true)
			return;

		// 패닝.
		if (Input.touchCount == 1)
		{
			// 상호면적 안에 있는지 체크.
			Touch touch = Input.GetTouch(0);
			// The hit test uses UICamera's last event position, not this touch's position, so
			// panning only happens when the touch is over this object's own collider.
			if (IsHitEditArea(UICamera.lastEventPosition) == true)
			{
				Vector2 vDelta = touch.deltaPosition;
				Vector3 v = TexturePhoto.transform.localPosition;
				float fScreenHeight = (float)uiRoot.activeHeight;
				float fScreenWidth = fScreenHeight * ((float)UnityEngine.Screen.width / UnityEngine.Screen.height);

				// The finger delta is amplified by 4.4, then clamped so the photo centre stays
				// within one virtual screen width or height of the origin.
				float fX = v.x + vDelta.x * 4.4f;
				float fY = v.y + vDelta.y * 4.4f;

				fX = Mathf.Min(Mathf.Max(fX, -fScreenWidth), fScreenWidth);
				fY = Mathf.Min(Mathf.Max(fY, -fScreenHeight), fScreenHeight);

				TexturePhoto.transform.localPosition = new Vector3(fX, fY, v.z);
				TexturePhotoBack.transform.localPosition = new Vector3(fX, fY, v.z);
			}
		}
		// 줌 인아웃.
		else if (Input.touchCount == 2)
		{
			Touch t1 = Input.GetTouch(0);
			Touch t2 = Input.GetTouch(1);

			// 이전 위치.
			Vector2 prev1 = t1.position - t1.deltaPosition;
			Vector2 prev2 = t2.position - t2.deltaPosition;

			// 손가락 거리 차.
			float fPrevDist = (prev1 - prev2).magnitude;
			float fTouchDist = (t1.position - t2.position).magnitude;

			// Spreading the fingers makes fDelta positive (grow) and pinching makes it negative.
			// Example: a 10 px spread gives 0.1, so width grows by 10% of the starting width.
			float fDelta = fPrevDist - fTouchDist;
			fDelta = -fDelta * 0.01f;

			float fWidth = TexturePhoto.width + szPhoto.x * fDelta;
			float fHeight = TexturePhoto.height + szPhoto.y * fDelta;
			// A step is rejected whole if either side would fall below PhotoSize, so the photo can
			// always cover the crop output size.
			if (fWidth >= PhotoSize && fHeight >= PhotoSize)
			{
				TexturePhoto.width = (int)Mathf.Round(fWidth);
				TexturePhoto.height = (int)Mathf.Round(fHeight);
				TexturePhotoBack.width = TexturePhoto.width;
				TexturePhotoBack.height = TexturePhoto.height;
			}
		}

	}

	bool IsHitEditArea(Vector2 screenPos)
	{
		// Casts through every collider under the point from the camera that renders this layer. It
		// succeeds if any hit belongs to this game object, even when other objects lie in front.
		Camera cam = NGUITools.FindCameraForLayer(gameObject.layer);
		Ray ray = cam.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0));
		RaycastHit[] hits = Physics.RaycastAll(ray);

		if (hits != null && hits.Length > 0)
		{
			foreach (RaycastHit hit in hits)
			{
				if (hit.collider.gameObject == gameObject)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The guide and the dark overlay are hidden and the frame is allowed to finish, so ReadPixels
	/// captures only the photo. They are shown again right after the capture.
	/// </summary>
	private IEnumerator BuildCroppedTexture()
	{
		SprGuide.gameObject.SetActive(false);
		TexturePhotoBack.transform.parent.FindChild("SpriteDark").gameObject.SetActive(false);
		yield return new WaitForEndOfFrame();

		float fScreenHeight = (float)uiRoot.activeHeight;
		float fGuideHeight = (float)SprGuide.height;
		Debug.Log(NGUITools.screenSize);
		Debug.Log(string.Format("{0}x{1}", Screen.width, Screen.height));

		// Converts the guide's UI height to screen pixels. Example: screen height 1440,
		// activeHeight 720 and guide 364 give 728 px and rate 2. The square is centred
		// horizontally and moved vertically by the guide's local y times rate.
		float newGuideHeight = Mathf.Round(NGUITools.screenSize.y * fGuideHeight / fScreenHeight);
		float rate = newGuideHeight / fGuideHeight;
		float left = (Screen.width - newGuideHeight) / 2;
		float top = (Screen.height - newGuideHeight) / 2;
		Texture2D texOrigianl = new Texture2D((int)newGuideHeight, (int)newGuideHeight, TextureFormat.RGB24, false, true);

		texOrigianl.ReadPixels(new Rect(left, top + SprGuide.transform.localPosition.y * rate, newGuideHeight, newGuideHeight), 0, 0);
		texOrigianl.Apply();
		
		SprGuide.gameObject.SetActive(true);
		TexturePhotoBack.transform.parent.FindChild("SpriteDark").gameObject.SetActive(true);

		LoadingAttacher.ATTACH(gameObject);
		// The capture is resampled to a PhotoSize square before it is encoded. The "crop_photo"
		// lock stays held until the network reply releases it.
		texResultPhoto = texOrigianl.Resize(Texture2DExtensions.ImageFilterMode.Biliner, (int)PhotoSize, (int)PhotoSize);
		NetSender.Inst.Request_SetProfileImage( texResultPhoto.EncodeToPNG() );

		// 이미지를 있으면 파괴.

		Destroy(texOrigianl);
	}
	
	public void OnClick_Crop()
	{
		// A false result means another crop already holds the lock, so this tap is ignored.
		if (LockExecute.LOCK("crop_photo") == false)
			return;
		isLockEdit = true;

		StartCoroutine(BuildCroppedTexture());
	}

	public void OnClick_Rotate()
	{
		Vector3 v = TexturePhoto.transform.localEulerAngles;
		// Each tap rotates 90 degrees clockwise about z. The back texture gets the same angles so
		// the two layers stay aligned.
		v.z -= 90;

		TexturePhoto.transform.localEulerAngles = v;
		TexturePhotoBack.transform.localEulerAngles = v;
	}

	public void OnClick_Cancel()
	{
		if (TexturePhoto != null)
			Destroy(TexturePhoto);
		if (TexturePhotoBack != null)
			Destroy(TexturePhotoBack);

		Destroy(gameObject);
	}

	public override void OnReceiveNetwork(GameBehaviour.Param param)
	{
		// Replies with other keys are ignored. For this key the cleanup below runs even when the
		// reply carries no data, so the lock and the loading indicator are always released.
		if (param.netData.key == "setuserprofileimage")
		{
			if (param.netData.N != null)
			{
				// 이전 리소스 삭제.

				string prevResorucePath = Main.Inst.gameManager.UserMgr.Get().photo;
				// The old path is read before it is overwritten, so its cached texture can be
				// evicted and the new thumbnail is loaded fresh.
				string currResourcePath = (string)param.netData.N["characterInfo"]["characterThumb"];
				Main.Inst.gameManager.UserMgr.Get().photo = currResourcePath;

				//Remove previous texture from cache
				TextureCacheManager.Inst.RemoveCache(prevResorucePath);

				GameBehaviour.Trigger("OnUpdatedUserInfo");
			}
			LockExecute.UNLOCK("crop_photo");

			LoadingAttacher.DEATTACH(gameObject);

			if (TexturePhoto != null)
				Destroy(TexturePhoto);
			if (TexturePhotoBack != null)
				Destroy(TexturePhotoBack);

			Destroy(gameObject);

			isLockEdit = false;
		}

	}
}
