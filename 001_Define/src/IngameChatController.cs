/*
 * Keeps a rolling list of the last ten chat lines as NGUI color-markup strings and renders them
 * into one label. Network replies keyed "slottableinfo" or "slotaddreel" feed ParseNetworkChat,
 * which routes each entry by type to player, notice or win formatting. Adding a line never redraws
 * the label, so callers finish with UpdateChat. A win by the local user is held in a coroutine
 * that polls wait_AddChatWin until OnSlotState sees "READY" and clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class IngameChatController : GameBehaviour
{
	/// <summary>
	/// Cap on kept lines: when an enqueue brings the count to 11, the oldest line is dequeued.
	/// </summary>
	private const int MaxQueueSize = 10;
	public UIScrollView scrollView;
	public UILabel labelChatContents;

	private Queue<string> chatList = new Queue<string> ();
	/// <summary>
	/// Shared by every pending Wait_AddChat_Win coroutine, so one "READY" state releases all of
	/// them at their next 0.1 s poll.
	/// </summary>
	private bool wait_AddChatWin = false;
	void Start ()
	{
		AddChat_System(LanguageTable.Inst.Get("ingame:chat01"));
		AddChat_System(LanguageTable.Inst.Get("ingame:chat02"));

		// The two system lines are only queued by AddChat_System, so the label is drawn once here.
		UpdateChat();
	}

	void AddChat_System(string contents)
	{
		string name = LanguageTable.Inst.Get ("ingame:chat_sys");

		if (string.IsNullOrEmpty (name))
			name = "System";

		_AddChat ("FFAE00", "FFAE00", name, contents);
	}

	void AddChat_Win(string charId, string charName, string winType, int chip, int slotId)
	{
		// "B" uses the big-win text with name and chips; any other type is formatted as a jackpot
		// that also names the slot.
		if (winType == "B")
		{
			string contents = string.Format (LanguageTable.Inst.Get ("ingame:chat_bigwin"), charName, chip);
			string name = LanguageTable.Inst.Get ("ingame:chat_sys");
			if (string.IsNullOrEmpty (name))
				name = "System";
			_AddChat ("73E000", "73E000", name, contents);
		}
		else
		{
			// The slot id is zero-padded to four digits, e.g. 7 gives the key "slot:title_0007".
			string slotName = LanguageTable.Inst.Get (string.Format("slot:title_{0:0000}", slotId));
			if (string.IsNullOrEmpty (slotName))
				slotName = "Uknown";

			string contents = string.Format (LanguageTable.Inst.Get ("ingame:chat_jackpot"), charName, chip, slotName);
			string name = LanguageTable.Inst.Get ("ingame:chat_sys");
			if (string.IsNullOrEmpty (name))
				name = "System";
			_AddChat ("73E000", "73E000", name, contents);
		}
	}

	void AddChat_User(string characterId, string name, string contents)
	{
		// The local user's lines get their own name and message colors, which sets them apart from
		// other players.
		if (Main.Inst.gameManager.UserMgr.User.characterId == characterId)			
			_AddChat ("79EEFF", "FFFFFF", name, contents);
		else
			_AddChat ("3D9CD9", "BBBBBB", name, contents);
	}

	void _AddChat(string colorName, string colorChat, string name, string contents)
	{
		// Name and message carry separate [RRGGBB]...[-] color tags, e.g. name "P1" and message
		// "hi" give "[79EEFF]P1 : [-][FFFFFF]hi[-]".
		chatList.Enqueue(string.Format("[{0}]{1} : [-][{2}]{3}[-]", colorName, name, colorChat, contents));
		if (chatList.Count > MaxQueueSize)
		{
			chatList.Dequeue();
		}
	}

	void UpdateChat()
	{
		// The whole label is rebuilt from the queue each time, oldest line first.
		labelChatContents.text = string.Join("\n", chatList.ToArray());

		//exceptional scroll
		Util.DelayAction (this, 0, () => {
			scrollView.ResetPosition ();
			scrollView.UpdatePosition ();
		});
	}

	void ParseNetworkChat(JSONArray NN)
	{
		int count = NN.Count;
		// Only types "P", "N" and "W" produce lines; any other type is skipped.
		for (int i = 0; i < count; ++i) {

			JSONNode Node = NN [i];
			string msgType = Node ["type"].Value;

			if (msgType == "P") {
				AddChat_User(Node ["characterID"].Value, Node ["characterName"].Value, Node ["message"].Value);
			} else if (msgType == "N") {  // Notice
				string noticeLocation = Node ["characterLocation"].Value;
				// Only notices addressed to "all" are shown; any other location is just logged.
				if (noticeLocation == "all") {
					AddChat_System(Node ["message"].Value);
				} else {
					Debug.Log("각 언어에 맞는 내용만 보여줘야함");
				}
			} else if(msgType == "W") // System (=Win)
			{
				// The local user's own win waits for the slot to reach "READY"; anyone else's win
				// is queued at once and drawn by the UpdateChat below.
				if(Node ["characterID"].Value == Main.Inst.gameManager.UserMgr.Get().characterId)
				{
					StartCoroutine(Wait_AddChat_Win(Node ["characterID"].Value, Node ["characterName"].Value, Node ["info"]["type"].Value, Node ["info"]["chips"].AsInt, Node ["info"]["slotId"].AsInt));
				}
				else
					AddChat_Win(Node ["characterID"].Value, Node ["characterName"].Value, Node ["info"]["type"].Value, Node ["info"]["chips"].AsInt, Node ["info"]["slotId"].AsInt);
			}
		}

		// An empty array leaves the label untouched; deferred wins redraw it themselves in
		// Wait_AddChat_Win.
		if (count > 0)
			UpdateChat ();
	}

	IEnumerator Wait_AddChat_Win(string charId, string charName, string winType, int chip, int slotId)
	{
		wait_AddChatWin = true;
		while(wait_AddChatWin)
			yield return new WaitForSeconds (0.1f);

		Debug.LogWarning ("Wait_AddChat_Win");
		AddChat_Win (charId, charName, winType, chip, slotId);
		UpdateChat ();
	}

	public override void OnSlotState (Param param)
	{
		if (param.sVal == "READY") {
			wait_AddChatWin = false;
		}
	}
	public override void OnReceiveNetwork (Param param)
	{
		JSONNode N = param.netData.N;
		if(param != null && param.netData.key == "slottableinfo") 
		{
			ParseNetworkChat( N["tableInfo"]["chat"].AsArray );
		}
		else if(param != null && param.netData.key == "slotaddreel")
		{
			ParseNetworkChat( N["tableInfo"]["chat"].AsArray );
		}
	}
}
