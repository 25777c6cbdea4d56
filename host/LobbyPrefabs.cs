// The engine host's part for the lobby's missing prefabs: what their root scripts hold that the engine leaves blank.
using System;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	static void LobbyPrefabs()
	{
		// the wheel's spin helper: x runs 0 -> 1 over the spin (RouletteRotator.GetCurrentSpinAngle), two tweens
		EngineHost.RegisterPrefab("Window_DailySpin", go =>
		{
			var helper = go.GetComponent<LobbyDailySpinController>().roulette.Roulette.prefabTweenSpinHelper;
			helper.localPosition = new Vector3(1f, 0f, 0f);
			helper.gameObject.AddComponent<TweenPosition>().enabled = false;
			helper.gameObject.AddComponent<TweenPosition>().enabled = false;
		});
		// the jackpot and winning page has three tabs (today, yesterday, this week): each tab's button; the list pages
		// start switched off (RankChart.Show switches one on, so its tabs start after it has set their touch)
		EngineHost.RegisterPrefab("Leaderboard", go =>
		{
			var board = Parts(go.GetComponent<COM_Leaderboard>(), 0);
			var tabbed = (Component)Field(board, "listWithTabPage");
			foreach (var tab in new[] { "todayTab", "yesterdayTab", "thisWeekTab" })
				Parts(Field(tabbed, tab), 0, tabbed.transform.Find(tab));
			tabbed.gameObject.SetActive(false);
			((Component)Field(board, "listWithoutTabPage")).gameObject.SetActive(false);
		});
		// the mission panel fills its list once its opening tween has finished
		EngineHost.RegisterPrefab("nPopup_Mission", go =>
		{
			var panel = (Lobby.UpperMenuBar.Mission.MissionPanel)Field(Parts(go.GetComponent<COM_PopupMission>(), 0), "panel");
			((UITweener)Field(panel, "tween")).onFinished.Add(new EventDelegate(panel, "OnFinishTweenScale"));
		});
		// an achievement's list item shows one step reward per grade (MissionItem: five grades at most)
		EngineHost.RegisterPrefab("MissionItem", go => Parts(Sized((Component)Field(go.AddComponent<Lobby.UpperMenuBar.Mission.MissionItem>(), "stepReward"), "rewards", 5), 0));
		EngineHost.RegisterPrefab("VipExperience", go => go.AddComponent<PopupVipExpInvite>());
		EngineHost.RegisterPrefab("VipExpPopupData", go => Parts(go.GetComponent<SimplePopupData>(), 0));
		EngineHost.RegisterPrefab("PackagePopupData", go => Parts(go.AddComponent<PackagePopupData>(), 0));
		EngineHost.RegisterPrefab("RewardPopupData", go => Parts(go.AddComponent<RewardPopupData>(), 0));
		// the lucky slot: its reels' parts and five reward slots (LobbyLuckySlotController.DoReward reads five items)
		EngineHost.RegisterPrefab("Window_LuckySlot", go =>
		{
			var slot = go.GetComponent<LobbyLuckySlotController>();
			Parts(Sized(Sized(slot, "result1_SpriteItem", 5), "result1_LabelItem", 5), 0);
			Parts(go.GetComponent<LobbyLuckySlotPlayController>(), 0);
		});
		// the lucky box shows up to ten collection slots (LuckyBoxPopupData.Init)
		EngineHost.RegisterPrefab("LuckyBoxPopupData", go =>
		{
			var box = Parts(go.GetComponent<Lobby.LuckyBox.LuckyBoxPopupData>(), 0);
			var items = (GameObject)Field(box, "items");
			for (int i = 0; i < 10; i++)
				Parts(items.transform.Find("Slot" + i).gameObject.AddComponent<Lobby.LuckyBox.InventorySlot>(), 0);
		});
		// one animated figure per NPC type; the figures' and the window's "disappear" state steps out to the exit
		EngineHost.RegisterPrefab("Npc", go =>
		{
			Parts(Sized(go.GetComponent<GameCommon.Npc>(), "animators", Enum.GetValues(typeof(GameCommon.Npc.NpcType)).Length), 0);
			foreach (var animator in go.GetComponentsInChildren<Animator>(true))
				Animation(animator, null, "disappear", null, "Exit");
		});
	}

	// The parts a missing prefab's script holds in slots the engine leaves blank: each element of an array the code
	// sized itself and each part of an inspector struct gets a placeholder part (also inside the parts, a few levels),
	// and a serialized string is empty.
	static object Parts(object holder, int depth, Component at = null)
	{
		at = holder as Component ?? at;
		for (var t = holder.GetType(); t != null && t.Assembly == typeof(SceneInit).Assembly; t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
					continue;
				var value = f.GetValue(holder);
				var array = value as Array;
				if (f.FieldType == typeof(string))
					f.SetValue(holder, value ?? "");   // a serialized string is never null
				if (array != null)
					for (int i = 0; i < array.Length; i++)
						array.SetValue(Part(array.GetValue(i), f.FieldType.GetElementType(), at, f.Name + i, depth), i);
				else if (f.FieldType != typeof(string))
					f.SetValue(holder, Part(value, f.FieldType, at, f.Name, depth));
			}
		return holder;
	}

	static Component Sized(Component c, string field, int size)
	{
		var f = c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), size));
		return c;
	}

	static object Part(object value, Type type, Component at, string name, int depth)
	{
		bool isStruct = type.IsValueType && !type.IsPrimitive && !type.IsEnum && type.Assembly == typeof(SceneInit).Assembly;
		if (depth > 3 || at == null || !(isStruct || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
			return value;
		if (isStruct)
			return Parts(value, depth + 1, at.transform.Find(name));
		if (value as UnityEngine.Object == null)
		{
			var go = at.transform.Find(name).gameObject;
			value = type == typeof(GameObject) ? (object)go : go.GetComponent(type);
		}
		var part = value as Component;
		if (part != null && part.GetType().Assembly == typeof(SceneInit).Assembly)
			Parts(part, depth + 1);
		return value;
	}
}
