// The engine host's part of the game: the scene table that the missing scenes would give (a placeholder
// "UI Root" with NGUI's UIRoot and the project's root scripts that the scene holds and nothing creates),
// the shipped Resources folders, and clicks on the touch screen's behalf.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	public const string First = "Init";

	// The folder that holds the parts (001_Define, 002_Valrinor, ...).
	public static string RepositoryRoot()
	{
		for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			if (Directory.Exists(Path.Combine(dir.FullName, "001_Define")))
				return dir.FullName;
		throw new DirectoryNotFoundException("001_Define not found above " + AppContext.BaseDirectory);
	}

	public static void Register()
	{
		var root = RepositoryRoot();
		foreach (var part in new[] { "001_Define", "002_Valrinor" })
		{
			var resources = Path.Combine(root, part, "Resources");
			if (!Application.resourceRoots.Contains(resources))
				Application.resourceRoots.Add(resources);
		}
		Scene(First, typeof(SceneInit));
		Scene("Login", typeof(SceneLogin), typeof(ValrinorPlatformController));
		Scene("LoadingLobby", typeof(SceneLoadingLogin));
		Scene("Lobby", typeof(SceneLobbyV2), typeof(COM_LobbyTop), typeof(COM_LobbyBottom), typeof(COM_LobbyContents), typeof(COM_LobbyFreechipsEffect));
		// the wheel's spin helper: x runs 0 -> 1 over the spin (RouletteRotator.GetCurrentSpinAngle), two tweens
		EngineHost.RegisterPrefab("Window_DailySpin", go =>
		{
			var helper = go.GetComponent<LobbyDailySpinController>().roulette.Roulette.prefabTweenSpinHelper;
			helper.localPosition = new Vector3(1f, 0f, 0f);
			helper.gameObject.AddComponent<TweenPosition>().enabled = false;
			helper.gameObject.AddComponent<TweenPosition>().enabled = false;
		});
		EngineHost.RegisterPrefab("Leaderboard", go => Parts(go.GetComponent<COM_Leaderboard>(), 0));
		EngineHost.RegisterPrefab("nPopup_Mission", go => Parts(go.GetComponent<COM_PopupMission>(), 0));
		EngineHost.RegisterPrefab("VipExperience", go => go.AddComponent<PopupVipExpInvite>());
		EngineHost.RegisterPrefab("VipExpPopupData", go => Parts(go.GetComponent<SimplePopupData>(), 0));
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
			var items = (GameObject)box.GetType().GetField("items", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
			for (int i = 0; i < 10; i++)
				Parts(items.transform.Find("Slot" + i).gameObject.AddComponent<Lobby.LuckyBox.InventorySlot>(), 0);
		});
		// one animated figure per NPC type
		EngineHost.RegisterPrefab("Npc", go => Parts(Sized(go.GetComponent<GameCommon.Npc>(), "animators", Enum.GetValues(typeof(GameCommon.Npc.NpcType)).Length), 0));
		Scene("SlotScene", typeof(SceneInGameLoader));
	}

	// The scene's root script sits on its "UI Root"; each other scene object gets a root of its own.
	static void Scene(string name, Type rootScript, params Type[] sceneObjects)
	{
		EngineHost.RegisterScene(name, () =>
		{
			Debug.Log("[host] scene " + name);
			var uiRoot = EngineHost.CreatePlaceholder("UI Root");
			uiRoot.AddComponent<UIRoot>();
			uiRoot.AddComponent(rootScript);
			foreach (var script in sceneObjects)
				EngineHost.CreatePlaceholder(script.Name).AddComponent(script);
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

	// Calls a click handler "Class.Method" on the active object that holds it (or the static one), as NGUI
	// would on a click. Returns false when nothing active holds it.
	public static bool Click(string handler, params object[] args)
	{
		int dot = handler.LastIndexOf('.');
		var type = typeof(SceneInit).Assembly.GetType(handler.Substring(0, dot));
		if (type == null)
			return false;
		var method = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
			.Where(m => m.Name == handler.Substring(dot + 1) && m.GetParameters().Length >= args.Length)
			.OrderBy(m => m.GetParameters().Length).FirstOrDefault();
		if (method == null)
			return false;
		var parameters = method.GetParameters();
		var values = parameters.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType)
			: p.HasDefaultValue ? p.DefaultValue : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
		if (method.IsStatic)
		{
			method.Invoke(null, values);
			return true;
		}
		var target = UnityEngine.Object.FindObjectsOfType(type).OfType<Component>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
		if (target == null)
			return false;
		method.Invoke(target, values);
		return true;
	}

	static object Convert(object value, Type type)
	{
		if (value == null || type.IsInstanceOfType(value))
			return value;
		return type.IsEnum ? Enum.Parse(type, value.ToString()) : System.Convert.ChangeType(value, type);
	}
}
