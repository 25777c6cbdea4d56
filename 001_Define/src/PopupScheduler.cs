/*
 * Queues popup requests by type and shows them one at a time, lower enum values first. Callers put
 * InitData entries into requestDic with Reserve. RequestShow (or SetReady, for every type) moves
 * them into waitingDic. Each frame Update shows the head entry of the lowest waiting type, but
 * only when the scheduler is unlocked and ready and no popup is open. Opened types are pushed onto
 * a stack by Update and ShowNow, and closing popups call ShowNext to pop them. Until the stack is
 * empty again, nothing else is shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupScheduler : GameBehaviour
{
	/// <summary>
	/// Scene Type
	/// </summary>
	public enum SceneType
	{
		Lobby,
		InGame,
		Etc
	}

	/// <summary>
	/// 우선 순위 따라서 정의해주세요
	/// </summary>
	public enum PopupType
	{
		None = -1,
		/// <summary>
		/// Order is priority: Update and CurrentOpenedType both take the smallest numeric value, so
		/// NoticeAndEvent wins over every later type.
		/// </summary>
		NoticeAndEvent,
		VipLevelUp,
		LevelUp,
		Npc,
		Invitation,
		Win,
		OtherPopup,
		Vip,
		FreeSpin,
        LowestPriority,
		TotalWin,
		MAX
	}

	public enum PopupStyle
	{
		CloseWhenOtherPopupShow
	}

	public bool IsOpenedSomePopup
	{
		get
		{
			return 0 < this.openingPopupTypes.Count;
		}
	}

	/// <summary>
	/// Scans the whole stack rather than its top, returning the smallest (highest-priority) open
	/// type. With Win and TotalWin open it returns Win; with nothing open it returns None (-1).
	/// </summary>
	public PopupScheduler.PopupType CurrentOpenedType
	{
		get
		{
			PopupScheduler.PopupType result = PopupScheduler.PopupType.None;
			Stack<PopupScheduler.PopupType>.Enumerator enumerator = this.openingPopupTypes.GetEnumerator();
			while (enumerator.MoveNext())
			{
				if ((int)enumerator.Current < (int)result || result == PopupScheduler.PopupType.None)
				{
					result = enumerator.Current;
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Static, so setting it pauses automatic showing in Update for every scheduler instance;
	/// ShowNow still works.
	/// </summary>
	public static bool LockScheduler = false;

	public PopupScheduler.SceneType SceneCategory;

	private bool isReady;

	/// <summary>
	/// Filled in the constructor with every type from NoticeAndEvent to TotalWin; used by
	/// RequestShow with no arguments outside InGame.
	/// </summary>
	private PopupScheduler.PopupType[] lobbyCheckTypes;

	/// <summary>
	/// Default set for RequestShow with no arguments while in InGame; reserved types not listed
	/// here stay in requestDic.
	/// </summary>
	private PopupScheduler.PopupType[] inGameCheckTypes = new PopupScheduler.PopupType[]
	{
		PopupScheduler.PopupType.LevelUp,
		PopupScheduler.PopupType.OtherPopup,
		PopupScheduler.PopupType.Npc,
		PopupScheduler.PopupType.VipLevelUp,
		PopupScheduler.PopupType.Win,
		PopupScheduler.PopupType.TotalWin
	};

	/// <summary>
	/// Each successful show pushes its type here and ShowNext pops one entry. Update shows nothing
	/// while it is non-empty.
	/// </summary>
	private Stack<PopupScheduler.PopupType> openingPopupTypes = new Stack<PopupScheduler.PopupType>();

	/// <summary>
	/// Reserved entries not yet released for display; Update never reads this dictionary.
	/// </summary>
	private Dictionary<PopupScheduler.PopupType, List<PopupScheduler.InitData>> requestDic = new Dictionary<PopupScheduler.PopupType, List<PopupScheduler.InitData>>();

	/// <summary>
	/// Released entries that Update consumes. Emptied lists stay as keys, so Update still checks
	/// each list's count.
	/// </summary>
	private Dictionary<PopupScheduler.PopupType, List<PopupScheduler.InitData>> waitingDic = new Dictionary<PopupScheduler.PopupType, List<PopupScheduler.InitData>>();

	public PopupScheduler()
	{
		this.Clear();
		// Eleven entries cast from 0 to 10, i.e. NoticeAndEvent through TotalWin, leaving out None
		// and MAX.
		this.lobbyCheckTypes = new PopupScheduler.PopupType[11];
		for (int i = 0; i < this.lobbyCheckTypes.Length; i++)
		{
			this.lobbyCheckTypes[i] = (PopupScheduler.PopupType)i;
		}
	}

	/// <summary>
	/// Forces the Lobby category and releases every reserved type before setting the ready flag, so
	/// the first Update after SetReady(true) can show anything queued.
	/// </summary>
	public void SetReady(bool ready)
	{
		this.SceneCategory = PopupScheduler.SceneType.Lobby;
		this.MoveAllToWaitingList();
		this.isReady = ready;
	}

	public void Clear()
	{
		this.isReady = false;
		this.openingPopupTypes.Clear();
		this.requestDic.Clear();
		this.waitingDic.Clear();
		this.SceneCategory = PopupScheduler.SceneType.Etc;
	}

	private PopupScheduler.SceneType GetSceneType(string type)
	{
		if (type == "SceneLobby")
		{
			return PopupScheduler.SceneType.Lobby;
		}
		if (type == "SceneInGame")
		{
			return PopupScheduler.SceneType.InGame;
		}
		return PopupScheduler.SceneType.Etc;
	}

	/// <summary>
	/// Does nothing when the scene category does not change. Otherwise it drops every reserved,
	/// waiting and open entry. InGame becomes ready at once, while Lobby and Etc wait for SetReady.
	/// </summary>
	public override void OnResetPopupScheduler(GameBehaviour.Param param)
	{
		PopupScheduler.SceneType sceneType = this.GetSceneType(param.sVal);
		if (sceneType == this.SceneCategory)
		{
			return;
		}
		this.Clear();
		if (param.sVal == "SceneLobby")
		{
			this.SceneCategory = PopupScheduler.SceneType.Lobby;
		}
		else if (param.sVal == "SceneInGame")
		{
			this.SceneCategory = PopupScheduler.SceneType.InGame;
		}
		else
		{
			this.SceneCategory = PopupScheduler.SceneType.Etc;
		}
		if (this.SceneCategory == PopupScheduler.SceneType.InGame)
		{
			this.isReady = true;
		}
	}

	/// <summary>
	/// Creates the list on first use; AddItem then decides whether the entry is appended or
	/// replaces the current one.
	/// </summary>
	public void Reserve(PopupScheduler.PopupType type, PopupScheduler.InitData data)
	{
		if (!this.requestDic.ContainsKey(type))
		{
			this.requestDic.Add(type, new List<PopupScheduler.InitData>());
		}
		this.AddItem(type, data);
	}

	public void Reserve(PopupScheduler.PopupType type, List<PopupScheduler.InitData> data)
	{
		if (!this.requestDic.ContainsKey(type))
		{
			this.requestDic.Add(type, new List<PopupScheduler.InitData>());
		}
		for (int i = 0; i < data.Count; i++)
		{
			this.AddItem(type, data[i]);
		}
	}

	/// <summary>
	/// Shows at once when nothing is open (None is -1) or when the open type's value is at or below
	/// the threshold. Example: with TotalWin (10) open and a threshold of OtherPopup (6), the entry
	/// is reserved instead. A null Show means ShowNow returns without showing or queuing anything.
	/// </summary>
	public void ReserveOrShowNowIfPossible(PopupScheduler.PopupType type, PopupScheduler.InitData data, PopupScheduler.PopupType ignoreMaxPriorityType)
	{
		if (type != PopupScheduler.PopupType.None && this.CurrentOpenedType <= ignoreMaxPriorityType)
		{
			this.ShowNow(type, data.Show, data.Param);
		}
		else
		{
			this.Reserve(type, data);
		}
	}

	/// <summary>
	/// Calls RequestShow once per type from 0 to MAX-1.
	/// </summary>
	private void MoveAllToWaitingList()
	{
		for (int i = 0; i < (int)PopupScheduler.PopupType.MAX; i++)
		{
			this.RequestShow(new PopupScheduler.PopupType[]
			{
				(PopupScheduler.PopupType)i
			});
		}
	}

	/// <summary>
	/// Appends each given type's reserved entries to its waiting list and removes them from
	/// requestDic. Types with nothing reserved are skipped.
	/// </summary>
	public void RequestShow(params PopupScheduler.PopupType[] types)
	{
		if (types.Length == 0)
		{
			if (this.SceneCategory == PopupScheduler.SceneType.InGame)
			{
				types = this.inGameCheckTypes;
			}
			else
			{
				types = this.lobbyCheckTypes;
			}
		}
		for (int i = 0; i < types.Length; i++)
		{
			if (this.requestDic.ContainsKey(types[i]) && this.requestDic[types[i]].Count > 0)
			{
				if (!this.waitingDic.ContainsKey(types[i]))
				{
					this.waitingDic.Add(types[i], new List<PopupScheduler.InitData>());
				}
				else if (this.waitingDic[types[i]] == null)
				{
					this.waitingDic[types[i]] = new List<PopupScheduler.InitData>();
				}
				if (this.requestDic.ContainsKey(types[i]))
				{
					this.waitingDic[types[i]].AddRange(this.requestDic[types[i]]);
					this.requestDic.Remove(types[i]);
				}
			}
		}
	}

	/// <summary>
	/// Bypasses the queues and the ready and lock checks. It pushes the type before calling Show,
	/// so a popup that closes itself inside Show can already pop it.
	/// </summary>
	public void ShowNow(PopupScheduler.PopupType popupType, PopupScheduler.ShowMethod showMethod, object param)
	{
		if (null == showMethod)
		{
			return;
		}
		this.openingPopupTypes.Push(popupType);
		showMethod(param);
	}

	/// <summary>
	/// Called by popups when they close. It pops one entry regardless of type, and on an empty
	/// stack it does nothing.
	/// </summary>
	public void ShowNext()
	{
		if (0 < this.openingPopupTypes.Count)
		{
			this.openingPopupTypes.Pop();
		}
	}

	/// <summary>
	/// Checks are ordered cheapest first. Any open popup blocks the queue, so showing stays one at
	/// a time.
	/// </summary>
	private void Update()
	{
		if (PopupScheduler.LockScheduler)
		{
			return;
		}
		if (this.openingPopupTypes.Count > 0)
		{
			return;
		}
		if (!this.isReady)
		{
			return;
		}
		if (this.waitingDic.Count == 0)
		{
			return;
		}
		// Ascending scan: the first type with a usable head entry is shown and the loop stops, so
		// at most one popup starts per frame.
		for (int i = 0; i < (int)PopupScheduler.PopupType.MAX; i++)
		{
			PopupScheduler.PopupType popupType = (PopupScheduler.PopupType)i;
			if (this.waitingDic.ContainsKey(popupType))
			{
				if (this.waitingDic[popupType].Count == 0)
				{
					continue;
				}
				// A null head is left in place, so that type is skipped on every frame while it
				// stays.
				if (this.waitingDic[popupType][0] == null)
				{
					continue;
				}
				PopupScheduler.InitData initData = this.waitingDic[popupType][0];
				// The entry is consumed before showing. If Show returns false it is dropped
				// without being pushed, and Update may try the next entry on the next frame.
				this.waitingDic[popupType].Remove(initData);
				if (initData.Show(initData.Param))
				{
					this.openingPopupTypes.Push(popupType);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Decides queue behaviour per type: listed multi-entry types and unlisted ones append, so
	/// every request is kept in order.
	/// </summary>
	private void AddItem(PopupScheduler.PopupType type, PopupScheduler.InitData data)
	{
		List<PopupScheduler.InitData> list = this.requestDic[type];
		switch (type)
		{
		case PopupScheduler.PopupType.NoticeAndEvent:
		case PopupScheduler.PopupType.OtherPopup:
			list.Add(data);
			return;
		case PopupScheduler.PopupType.Win:
			list.Add(data);
			return;
		case PopupScheduler.PopupType.TotalWin:
			list.Add(data);
			return;
		case PopupScheduler.PopupType.VipLevelUp:
		case PopupScheduler.PopupType.LevelUp:
		case PopupScheduler.PopupType.Invitation:
		case PopupScheduler.PopupType.Vip:
		case PopupScheduler.PopupType.FreeSpin:
		case PopupScheduler.PopupType.LowestPriority:
			// Single-slot types keep only the latest request: the list holds at most one entry,
			// overwritten each time.
			if (list.Count == 0)
			{
				list.Add(data);
			}
			list[0] = data;
			return;
		case PopupScheduler.PopupType.Npc:
			// An Npc request replaces the current one only when IsHigherPriority returns true for
			// its Param. Otherwise it is discarded.
			if (Main.Inst.npcManager.IsHigherPriority(data.Param))
			{
				if (list.Count == 0)
				{
					list.Add(data);
				}
				else
				{
					list[0] = data;
				}
			}
			return;
		default:
			list.Add(data);
			return;
		}
	}

	/// <summary>
	/// Pairs a show callback with the argument passed to it when the popup is shown.
	/// </summary>
	public class InitData
	{
		public PopupScheduler.ShowMethod Show;

		public object Param;

		public InitData(PopupScheduler.ShowMethod showMethod, object param = null)
		{
			this.Show = showMethod;
			this.Param = param;
		}
	}

	public delegate void CloseMethod();

	/// <summary>
	/// Returns whether a popup actually opened. Update pushes the type onto the open stack only on
	/// true.
	/// </summary>
	public delegate bool ShowMethod(object param);
}
