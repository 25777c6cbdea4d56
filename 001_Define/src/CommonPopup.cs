/*
 * Base of the lobby menu popups (leaderboard, missions). While enabled, the back button closes it;
 * OnClose closes it and OnFinished ends the close (no close animation here), destroying the popup.
 */
using UnityEngine;

public class CommonPopup : GameBehaviour
{
	[SerializeField]
	protected UILabel lblTitle;

	protected virtual void Start()
	{
	}

	protected virtual void OnEnable()
	{
		BackButtonController.Inst.Register(this, OnClose);
	}

	public virtual void OnClose()
	{
		BackButtonController.Inst.Unregister(this);
		OnFinished();
	}

	protected virtual void OnFinished()
	{
		Destroy(gameObject);
	}
}
