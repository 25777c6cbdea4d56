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
		Scene("Lobby", typeof(SceneLobbyV2), typeof(COM_LobbyBottom));
		Scene("SlotScene", typeof(SceneInGameLoader));
		EngineHost.RegisterPrefab("Lobby_AudioBGM", go => go.AddComponent<COM_LobbyAudio>());
		// the options popup prefab: its root script, its coupon input's label, and the language list on its languages window
		EngineHost.RegisterPrefab("PopupOption", go =>
		{
			var input = go.AddComponent<PopupOption>().GetComponentInChildren<UIInput>(true);
			input.label = input.GetComponent<UILabel>();
			go.transform.Find("PopupLanguages/Window/Contents").gameObject.AddComponent<Lobby.UpperMenuBar.Option.ContentsController>();
		});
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

	// Calls a click handler "Class.Method" on the active object that holds it (or the static one), as NGUI
	// would on a click (within the frame). Returns false when nothing active holds it.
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
			EngineHost.Input(() => method.Invoke(null, values));
			return true;
		}
		var target = UnityEngine.Object.FindObjectsOfType(type).OfType<Component>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
		if (target == null)
			return false;
		EngineHost.Input(() => method.Invoke(target, values));
		return true;
	}

	static object Convert(object value, Type type)
	{
		if (value == null || type.IsInstanceOfType(value))
			return value;
		return type.IsEnum ? Enum.Parse(type, value.ToString()) : System.Convert.ChangeType(value, type);
	}
}
