/*
 * Shows the scatter win popup for a slot. OPEN loads the prefab asynchronously, places it under
 * the UI Root, passes in the slot, thumbnail and amount through Init, plays a sound and turns off
 * auto spin. Start runs afterwards and reads those values. It builds the label and event icon from
 * the slot's theme_id and starts the amount count-up animation. Closing restores the chip display,
 * sets the slot back to READY and destroys the object. OnDestroy then runs the free-spin title
 * check, pops the popup scheduler and unregisters the back key.
 */
using Define;
using GameRule = Define.GameRule;
using System;
using UnityEngine;

public class PopupWinEventController : MonoBehaviour
{
	private int slotId;

	private int rewardType;

	private int eventThumb;

	private long won;

	private PriceAniController priceAni;

	private void Awake()
	{
	}

	private void Start()
	{
		// Paths are relative to the prefab. If a child is missing, the matching lookup fails here
		// and nothing else in Start runs.
		UILabel scatterLabel = this.transform.Find("Window/ScatterLabel").GetComponent<UILabel>();
		UITexture scatterIcon = this.transform.Find("Window/ScatterIcon").GetComponent<UITexture>();
		DB_Slot slot = ISingleton<DBManager>.Inst.GetTable("slot").Mapping<DB_Slot>(this.slotId);
		string iconName = string.Format("event_icon_{0}", this.eventThumb);
		// The key is the theme id followed by "10": theme_id 3 gives "scatter:complete_310".
		scatterLabel.text = ISingleton<LanguageTable>.Inst.Get(string.Format("scatter:complete_{0}10", slot.theme_id), null);
		// {0:00} pads the theme id to two digits, so theme 3 loads from
		// "AssetBundles/InGame_Slot03/EventIcons/event_icon_N".
		scatterIcon.mainTexture = AssetBundleManager.getAsset<Texture2D>(string.Format("AssetBundles/InGame_Slot{0:00}/EventIcons/{1}", slot.theme_id, iconName), iconName, "InGame_Slot");
		this.priceAni = this.transform.Find("Window/Price").GetComponent<PriceAniController>();
		this.priceAni.Init();
		this.priceAni.StartAni(this.won, null);
		BackButtonController.Inst.Register(this, new Action(this.OnClick_Exit), true);
	}

	/// <summary>
	/// Must run before Start, which reads these fields; OPEN calls it right after instantiation,
	/// before the first frame.
	/// </summary>
	private void Init(int slotId, int rewardType, int eventThumb, long won)
	{
		this.slotId = slotId;
		this.rewardType = rewardType;
		this.eventThumb = eventThumb;
		this.won = won;
	}

	/// <summary>
	/// Runs on every close path, so the scheduler is popped exactly once however the popup ends.
	/// </summary>
	private void OnDestroy()
	{
		if (Main.Inst.slotManager != null)
		{
			Main.Inst.slotManager.CheckFreeSpinForTitleAni();
		}
		Main.Inst.popupScheduler.ShowNext();
		BackButtonController.Inst.Unregister(this, null);
	}

	public void OnClick_Exit()
	{
		if (Main.Inst.uiManager != null)
		{
			Main.Inst.uiManager.SetChip(Main.Inst.gameManager.UserMgr.GetCurrentChip());
		}
		if (Main.Inst.slotManager != null)
		{
			Main.Inst.slotManager.SetState(GameRule.SLOT_STATE.READY);
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public void OnFinished()
	{
		Debug.Log("Onfinished");
		if (Main.Inst.uiManager != null)
		{
			Main.Inst.uiManager.SetChip(Main.Inst.gameManager.UserMgr.GetCurrentChip());
		}
		if (Main.Inst.slotManager != null)
		{
			Main.Inst.slotManager.SetState(GameRule.SLOT_STATE.READY);
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// Parameters are captured by the lambda and used only after the prefab loads. A missing prefab
	/// only logs, so auto spin stays on and nothing is pushed or popped.
	/// </summary>
	public static void OPEN(int slotId, int rewardType, int eventThumb, long won)
	{
		AssetBundleManager.getAssetAsync(Main.Inst, "AssetBundles/InGame_Common/UI/Popup_ScatterWin", "Popup_ScatterWin", "InGame_Common", delegate(GameObject prefab)
		{
			if (prefab == null)
			{
				Debug.LogError("AssetBundles/InGame_Common/InGame/Popup_ScatterWin.prefab is not exist");
				return;
			}
			GameObject gameObject = UnityEngine.Object.Instantiate(prefab) as GameObject;
			gameObject.name = "WinEvent";
			gameObject.transform.parent = GameObject.Find("UI Root").transform;
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localScale = Vector3.one;
			PopupWinEventController component = gameObject.GetComponent<PopupWinEventController>();
			component.Init(slotId, rewardType, eventThumb, won);
			AudioCommonManager.Inst.PlayAudio(AUDIO_ID.SCATTER_POPUP, false, false);
			Main.Inst.slotManager.SetAuto(false);
		}, true);
	}
}
