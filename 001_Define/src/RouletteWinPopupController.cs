/*
 * Popup that shows a roulette win along with the user's ticket count and the ticket cost from the
 * reward_center row, and lets the user return to the lobby or spin again.
 */
using UnityEngine;

public class RouletteWinPopupController : MonoBehaviour {
	public UILabel LabelWin;
	public UILabel LabelMyTicket;
	public UILabel LabelUseTicket;

	RouletteController rouletteController;
	int tableId;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Open(RouletteController roulette, int tableId, int chip)
	{		
		this.rouletteController = roulette;
		this.tableId = tableId;

		var dbReward = ISingleton<DBManager>.Inst.GetTable("reward_center").Mapping<DB_RewardCenter>(tableId); 

		LabelWin.text = chip.ToString("#,0");
		LabelMyTicket.text = Main.Inst.gameManager.UserMgr.Get().ticket.ToString("#,0");
		LabelUseTicket.text = dbReward.req_ticket.ToString("#,0");

		gameObject.SetActive(true);

        GameBehaviour.Trigger("OnPlayAudio", AUDIO_TYPE.WIN_LARGE);
	}

	public void OnClick_Lobby()
	{
		Main.FadeCall(LobbyWindowController.CLOSE);
	}

	/// <summary>
	/// A replay needs a non-zero ticket cost and enough tickets. It reactivates the wheel and
	/// re-runs Init as a first spin, then hides the popup.
	/// </summary>
	public void OnClick_Replay()
	{
        int req_ticket = ISingleton<DBManager>.Inst.GetTable("reward_center").Get<int>(tableId, "req_ticket");
		if (req_ticket == 0 || Main.Inst.gameManager.UserMgr.Get().ticket < req_ticket)
			return;

		rouletteController.DailySpin.SetActive(true);
		rouletteController.Init();
		gameObject.SetActive(false);
	}
}
