/*
 * Shows a shared popup window around a content prefab that is loaded from an asset bundle. Show
 * loads the content asynchronously and lets the caller initialize it. ShowPopup then creates the
 * window under UIRoot, attaches the content and applies an Option. Closing runs through
 * OnClickClose: a set onClose handler takes over, and otherwise Close plays the scale tween in
 * reverse. When the tween ends, OnFinished runs the after-close action, asks the popup scheduler
 * for the next popup if asked to, unregisters the back button and destroys the window.
 */
using HedgehogTeam.EasyTouch;
using Helper;
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Simple text popup.
/// </summary>
public class SimplePopup : GameBehaviour
{
	private static GameObject popupPrefab;
	/// <summary>
	/// Used whenever no Option is passed, so all such popups share this one object, and
	/// UseButtonImage writes into it.
	/// </summary>
	public static Option DefaultOption = new Option();
	
	[SerializeField] protected UILabel lblTitle;
	[SerializeField] protected TweenScale tween;
	[SerializeField] protected GameObject contentContainer;
	[SerializeField] protected UIButton btnClose;
	[SerializeField] protected GameObject button;
	[SerializeField] protected UISprite background;
	
	private Option option;
	private EventDelegate onFinished;
	private bool isHidden;
	private Action hideAfterClose;
	
	public class InitData
	{
		public Define.AssetBundle.Data data;
		public Action<GameObject, Option> initPopupData;
		public Option option;
		public InitData(Define.AssetBundle.Data data, Action<GameObject, Option> initPopupData, Option option)
		{
			this.data = data;
			this.initPopupData = initPopupData;
			this.option = option;
		}
	}
	
	public class Option
	{
		public static readonly Vector2 DefaultSize = new Vector2(1046, 1508);
		public Action onConfirm = null;
		public Action onAfterShow = null;
		public Action onAfterClose = null;
		public EventDelegate onClose = null;
		public Vector2 size = DefaultSize;
		public bool isCloseAfterConfirm;
		public bool isUseButtonImage = true;
		public float autoCloseTime = 0;
		public string title = null;
		public int yOffset = 0;
		
		public bool isManagedByPopupScheduler = false;
	}
	
	public bool closeButtonEnabled
	{
		get { return btnClose == null ? false : btnClose.gameObject.activeSelf; }
		set { if (btnClose != null) btnClose.gameObject.SetActive (value); }
	}

	
	void Start ()
	{
		onFinished = new EventDelegate (this, "OnFinished");
	}
	
	public void OnClickClose (bool forceClose = false)
	{
		// A set onClose replaces closing entirely, so that handler must close the popup itself,
		// for example by calling OnClickClose(true).
		if (forceClose == false && option.onClose != null)
		{
			option.onClose.Execute ();
		}
		else
		{
			Close ();
		}
	}

	public void OnClickConfirmButton()
	{
		// Without onConfirm, confirming just closes; with it, the popup closes only when
		// isCloseAfterConfirm is set.
		if(option.onConfirm != null)
		{
			option.onConfirm();
			if(option.isCloseAfterConfirm)
			{
				OnClickClose (false);
			}
		}
		else
		{
			OnClickClose (false);
		}
	}
	
	void UseButtonImage (bool isUseButtonImg)
	{
		option.isUseButtonImage = isUseButtonImg;
		if (isUseButtonImg == false)
		{
			// Only hiding is handled: passing true leaves the sprite as it is.
			button.GetComponentInChildren<UISprite> ().enabled = false;
		}
	}
	
	public void Hide (Action afterClose = null)
	{
		// Hide still goes through OnClickClose(false), so a set onClose handler intercepts it as
		// well.
		isHidden = true;
		hideAfterClose = afterClose;
		OnClickClose (false);
	}

	void OnEnable()
	{
		tween.PlayForward ();
	}
	
	void Close()
	{
		LockExecute.LOCK ("simplepopup_close", 1.0f);
		// Stopping the coroutines cancels a pending auto-close, so it cannot start a second close.
		StopAllCoroutines ();
		
		if (tween == null)
		{
			Debug.LogError ("Error SimplePopup.OnClose : tween is null");
			return;
		}

		tween.AddOnFinished (onFinished);
		tween.PlayReverse ();
	}
	
	/// <summary>
	/// Handle popup callback
	/// </summary>
	void OnFinished()
	{
		/// <summary>
		/// Call after close delegate if exist.
		/// </summary>
		Action afterClose = isHidden ? hideAfterClose : option.onAfterClose;
		// A popup closed through Hide runs its own afterClose, which may be null, instead of
		// option.onAfterClose.
		if (afterClose != null)
		{
			afterClose ();
		}
		
		/// <summary>
		/// Make sure to request next popup.
		/// </summary>
		if (option.isManagedByPopupScheduler)
		{
			Main.Inst.popupScheduler.ShowNext ();
		}

		tween.RemoveOnFinished (onFinished);
		
		/// <summary>
		/// Unregister back button.
		/// </summary>
		BackButtonController.Inst.Unregister (this);
		
		Destroy (gameObject);
	}
	
	public static void Show (Define.AssetBundle.Data data, Action<GameObject, Option> initPopupData = null, Option option = null)
	{
		// Get cached prefab.
		if (popupPrefab == null)
			popupPrefab = AssetBundleManager.getAsset<GameObject> (Define.AssetBundle.SimplePopup);

		// The window prefab is cached statically and loaded synchronously on first use; the
		// content prefab is loaded asynchronously each time.
		AssetBundleManager.getAssetAsync<GameObject> (Main.Inst, data, (prefab)=>
		{
			GameObject content = Util.Instantiate (prefab);
			SimplePopupData popupData = content.GetComponent<SimplePopupData> ();
				
			if (initPopupData != null)
			{
				// The content prefab's own option replaces the passed one, but only when an init
				// callback is given.
				if(popupData.option != null)
					option = popupData.option;
				initPopupData (content, option);
			}
				
			// Show popup!
			ShowPopup (popupPrefab, popupData, option);
		}, showIndicator:true);
	}

	public static bool Show(object param)
	{
		// Get cached prefab.
		if (popupPrefab == null)
			popupPrefab = AssetBundleManager.getAsset<GameObject> (Define.AssetBundle.SimplePopup);

		// An object that is not an InitData throws an invalid cast here.
		var data = (InitData)param;
		AssetBundleManager.getAssetAsync<GameObject> (Main.Inst, data.data, (prefab)=>
		{
			GameObject content = Util.Instantiate (prefab);
			SimplePopupData popupData = content.GetComponent<SimplePopupData> ();
			
			if (data.initPopupData != null)
			{
				data.initPopupData (content, data.option);
			}
			
			// Show popup!
			ShowPopup (popupPrefab, popupData, data.option);
		}, showIndicator:true);

		// Returns true straight away, before the content has loaded; the content's own option is
		// ignored on this path.
		return true;
	}
	
	/// <summary>
	/// Show the given popup content
	/// </summary>
	/// <param name="popupPrefab">Popup prefab.</param>
	/// <param name="popupData">Popup data.</param>
	private static void ShowPopup(GameObject popupPrefab, SimplePopupData popupData, Option option)
	{
		// Substituting DefaultOption here means every later option access below has an object to
		// read.
		if (option == null)
			option = DefaultOption;

		GameObject windowObject = Util.Instantiate(popupPrefab, UnityEngine.Object.FindObjectOfType<UIRoot>().gameObject);
		SimplePopup popup = windowObject.GetComponent<SimplePopup>();
		popup.option = option;
		popup.AttachPopupData (popupData);
		
		// AttachPopupData has already set the title from the content's TitleId, so a non-empty
		// option.title replaces it.
		if (string.IsNullOrEmpty (option.title) == false)
			popup.lblTitle.text = ISingleton<LanguageTable>.Inst.Get (option.title);
		
		Vector2 size = option == null ? Option.DefaultSize : option.size;
		popup.background.SetDimensions ((int)size.x, (int)size.y);
		
		if (option.yOffset != 0)
		{
			Vector3 offset = popup.transform.localPosition;
			offset.y += option.yOffset;
			popup.transform.localPosition = offset;
		}

		popup.UseButtonImage(option.isUseButtonImage);

		popup.gameObject.SetActive(true);
		
		if (option.autoCloseTime > 0)
		{
			popup.AutoClose (option.autoCloseTime);
		}
			
		/// <summary>
		/// Register back button event.
		/// </summary>
		BackButtonController.Inst.Register (popup, delegate
		{
			popup.OnClickClose (false);
		});
		
		
		/// <summary>
		/// Call after show delegate if exist.
		/// </summary>
		if (option.onAfterShow != null)
		{
			// Runs as soon as the window is activated, while the opening tween is still playing.
			option.onAfterShow ();
		}
	}

	public void AttachPopupData (SimplePopupData popupData)
	{
		popupData.transform.parent = contentContainer.transform;
		popupData.transform.localScale = Vector3.one;
		popupData.transform.localPosition = Vector3.zero;
		lblTitle.text = ISingleton<LanguageTable>.Inst.Get (popupData.TitleId);

		// Determine wheter showing close button or not.
		if(btnClose != null)
		{
			btnClose.gameObject.SetActive (popupData.isUseCloseButton);
		}

		popupData.SetOwner (this);
	}

	public void AutoClose(float autoCloseTime)
	{
		StartCoroutine (AutoCloseWindow (autoCloseTime));
	}
	

	private IEnumerator AutoCloseWindow(float autoCloseTime)
	{
		yield return new WaitForSeconds (autoCloseTime);
		
		// Goes through OnClickClose(false), so a set onClose still decides what happens when the
		// timer expires.
		OnClickClose (false);
	}
}
