using HedgehogTeam.EasyTouch;
using Helper;
using UnityEngine;
using System;

/// <summary>
/// Simple popup data. extendable
/// </summary>
public class SimplePopupData : GameBehaviour
{
	[SerializeField] private string titleStringId;
	public bool isUseCloseButton = true;

	/// <summary>
	/// RO accessor for title id
	/// </summary>
	/// <value>The title identifier.</value>
	public string TitleId { get { return titleStringId; } }
	

	[HideInInspector] public SimplePopup.Option option;

	protected SimplePopup owner;

	public void SetOwner (SimplePopup popup)
	{
		this.owner = popup;
	}
	
	/// <summary>
	/// Convenience function to call popup's close function.
	/// </summary>
	protected virtual void Hide (Action afterClose = null)
	{
		if (owner != null)
			owner.Hide (afterClose);
	}
}
