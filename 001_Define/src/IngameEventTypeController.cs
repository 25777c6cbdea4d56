/*
 * Shows an event ribbon for the current slot event. Start registers the ribbon with uiManager,
 * hides it, then applies slotManager's current event type and amount. UpdateBanner shows the
 * object for any type other than "none", passes a banner multiplier to slotManager (the amount for
 * "bet", 1 for "exp" and "win") and fills the label from the language table. It hides the ribbon
 * when that text is empty.
 */
using UnityEngine;



public class IngameEventTypeController : MonoBehaviour 
{

	private UILabel label;

	// Use this for initialization
	void Start ()
	{
		if (Main.Inst.uiManager != null)
			Main.Inst.uiManager.SetEventRibbon (this);

		label = transform.Find ("Label").GetComponent<UILabel> ();
		this.gameObject.SetActive (false);

		if (Main.Inst.slotManager != null)
			UpdateBanner (Main.Inst.slotManager.slotEventType, Main.Inst.slotManager.slotEventAmount);
	}

	public void SetActiveBanner()
	{
		this.gameObject.SetActive (true);
	}

	public void UpdateBanner(string bannerEventType, int bannerEventAmount)
	{
		// A null or empty type leaves the ribbon and slotManager unchanged.
		if (string.IsNullOrEmpty (bannerEventType))
			return;

		if (!bannerEventType.Equals ("none"))
		{
			if(!this.gameObject.activeSelf)
				SetActiveBanner();
		}

		string strText = string.Empty;
		string tableKey = string.Empty;
		// Types without a case keep tableKey empty and skip SetBannerTimes, so only the looked-up
		// text decides whether the ribbon stays.
		switch (bannerEventType) 
		{
		case "bet":
			tableKey = "eventribbon:bet";
			Main.Inst.slotManager.SetBannerTimes (bannerEventAmount);
			break;

		case "exp":
			tableKey = "eventribbon:exp";
			Main.Inst.slotManager.SetBannerTimes (1);
			break;

		case "win":
			tableKey = "eventribbon:win";
			Main.Inst.slotManager.SetBannerTimes (1);
			break;

		default:
			break;
		}

		// The amount fills the {0} slot of the localized text.
		strText = string.Format(LanguageTable.Inst.Get(tableKey), bannerEventAmount);

		if (string.IsNullOrEmpty (strText)) {
			this.gameObject.SetActive (false);
			return;
		}

		label.text = strText;

	}
}
