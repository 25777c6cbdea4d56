/*
 * Full-screen invisible click catcher that waits for a tap and then makes sure the platform
 * session is authorized. SHOW builds it under the scene's UIRoot, and Awake adds a top-depth panel
 * with a huge button backed by a collider. Clicks are ignored for two seconds after Start. An
 * accepted click takes "platformlock", shows a spinner and runs _ClickPannel three seconds later.
 * If the session is authorized, or device login succeeds, the panel releases its locks, resumes
 * the back button and destroys itself; if login fails, it loads the Login scene.
 */
using UnityEngine;
using System.Collections;

public class PlatformLoginFramePanel : MonoBehaviour
{
	private bool enabledClick;
	private UIButton btn;

	private static PlatformLoginFramePanel _inst = null;
	void Awake()
	{
		UIPanel panel = gameObject.AddComponent<UIPanel>();
		// Depth 999 sorts this panel above lower-depth NGUI panels.
		panel.depth = 999;

		GameObject panelInGo = new GameObject();
		panelInGo.name = "PlatformLoginFramePanel_In";
		panelInGo.transform.parent = transform;
		panelInGo.transform.localPosition = Vector3.zero;
		panelInGo.transform.localScale = Vector3.one;
		panelInGo.AddComponent<BoxCollider>();
		UIWidget widget = panelInGo.AddComponent<UIWidget>();
		btn = panelInGo.AddComponent<UIButton>();
		// The 10000-unit widget with autoResizeBoxCollider sizes the BoxCollider to cover any
		// screen, so a tap anywhere reaches OnClick_Panel.
		widget.width = 10000;
		widget.height = 10000;
		widget.autoResizeBoxCollider = true;
		widget.ResizeCollider();

		btn.onClick.Add(new EventDelegate(OnClick_Panel));
	}

	void Start()
	{
		StartCoroutine(EnableClick());
	}

	IEnumerator EnableClick()
	{
		yield return new WaitForSeconds(2);
		enabledClick = true;
		Debug.Log ("### PlatformLoginFramePanel.EnableClick : true");
		Helper.LoadingAttacher.ShowSpinner(null, false);
	}

	void OnDestroy()
	{
		// SHOW reassigns _inst before the old panel's deferred Destroy runs. This check stops that
		// old panel from clearing the new reference.
		if (_inst == this)
			_inst = null;
	}

	public void OnClick_Panel()
	{
		if (enabledClick == false)
			return;

		// A false result from LOCK drops the click. Every branch of _ClickPannel releases
		// "platformlock" again.
		if (Helper.LockExecute.LOCK("platformlock") == false)
		{
			return;
		}

		Helper.LoadingAttacher.ShowSpinner(null, true);
		Debug.Log ("### Clicked PlatformLoginFramePanel.OnClick_Panel");
		Helper.LoadingAttacher.ATTACH(null);

		Util.DelayAction(this, 3.0f, _ClickPannel);
	}

	void _ClickPannel()
	{
		if (ValrinorPlatformController.Inst.IsAuthorized() == false)
		{
			Debug.Log ("### Clicked PlatformLoginFramePanel.OnClick_Panel - Login");
			ValrinorPlatformController.Inst.Login_Device((isSuccess) => 
			{
				Helper.LockExecute.UNLOCK("platformlock");
				if (isSuccess == true)
				{
					Helper.LoadingAttacher.DEATTACH(null);
					Helper.LockExecute.UNLOCK("buttons");
					Helper.LockExecute.UNLOCK("facebookbutton");		// 정책적으로 추가된 버튼
					BackButtonController.Inst.Resume();
					Destroy(gameObject);
				}
				else
				{
					Helper.LockExecute.UNLOCK("buttons");
					Helper.LockExecute.UNLOCK("facebookbutton");		// 정책적으로 추가된 버튼
					BackButtonController.Inst.Resume();
					Main.Inst.LoadScene("Login");
				}
			});
		}
		else
		{
			Debug.Log ("### Clicked PlatformLoginFramePanel.OnClick_Panel - Destroy");
			Helper.LockExecute.UNLOCK("platformlock");
			Helper.LockExecute.UNLOCK("buttons");
			Helper.LockExecute.UNLOCK("facebookbutton");		// 정책적으로 추가된 버튼
			BackButtonController.Inst.Resume();
			Helper.LoadingAttacher.DEATTACH(null);
			Destroy(gameObject);
		}
	}

	static public void SHOW()
	{
		Debug.Log ("### PlatformLoginFramePanel.SHOW()");

		if (_inst != null)
		{
            Destroy(_inst.gameObject);
        }

		UIRoot uiRoot = UnityEngine.Object.FindObjectOfType<UIRoot>();
		if (uiRoot != null)
		{
			GameObject platformPanel = new GameObject();
			platformPanel.layer = LayerMask.NameToLayer("UI");
			platformPanel.name = "PlatformLoginFramePanel";
			platformPanel.transform.parent = uiRoot.transform;
			platformPanel.transform.localPosition = Vector3.zero;
			platformPanel.transform.localScale = Vector3.one;
			_inst = platformPanel.AddComponent<PlatformLoginFramePanel>();
		}
	}

	static public void HIDE()
	{
		Debug.Log ("### PlatformLoginFramePanel.HIDE()");
		if (_inst != null)
		{
			Helper.LoadingAttacher.ShowSpinner(null, true);
			// Turning off clicks and clearing handlers stops taps during the rest of this frame,
			// because Unity applies Destroy only after the current update.
			_inst.enabledClick = false;
			if (_inst.btn != null)
				_inst.btn.onClick.Clear();
			Destroy(_inst.gameObject);
			_inst = null;
		}
	}
}
