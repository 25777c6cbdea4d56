/*
 * Base of the profile popups: a window with a title that the back button or its exit button
 * closes. OnTrigger_Click_Exit is the exit request (subclasses may first finish work, e.g. save);
 * OnClick_Exit does the closing, by default destroying the popup.
 */
using UnityEngine;

public class COM_PopupWindow : GameBehaviour
{
	public UILabel lblTitle;

	protected override void Awake()
	{
		base.Awake();
		BackButtonController.Inst.Register(this, OnTrigger_Click_Exit);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		BackButtonController.Inst.Unregister(this);
	}

	public void SetTitle(string title)
	{
		lblTitle.text = title;
	}

	public virtual void OnTrigger_Click_Exit()
	{
		OnClick_Exit();
	}

	protected virtual void OnClick_Exit()
	{
		Destroy(gameObject);
	}
}
