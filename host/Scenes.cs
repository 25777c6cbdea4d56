// The engine host's part of the game: the scene table that the missing scenes would give (a placeholder
// "UI Root" with NGUI's UIRoot and the project's root scripts that the scene holds and nothing creates),
// the shipped Resources folders, and clicks on the touch screen's behalf.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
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
		// the platform controller keeps itself across scenes (DontDestroyOnLoad): it sits in the scene that loads once
		Scene(First, typeof(SceneInit), typeof(ValrinorPlatformController));
		Scene("Login", typeof(SceneLogin));
		Scene("LoadingLobby", typeof(SceneLoadingLogin));
		Scene("Lobby", typeof(SceneLobbyV2), LobbySlots, typeof(COM_LobbyTop), typeof(COM_LobbyBottom), typeof(COM_LobbyContents), typeof(COM_LobbyFreechipsEffect));
		LobbyPrefabs();
		// the loading screen's root has a name of its own: the in-game prefabs bring the "UI Root" that UIManager finds
		Scene("SlotScene", typeof(SceneInGameLoader), loader => loader.name = "Loading Root");
		// the win chips' camera (WinChipEffectController.INIT, lobby and slot)
		EngineHost.RegisterPrefab("CameraWinChip", go => go.AddComponent<WinChipEffectController>());
		// the in-game prefabs: the slot's root script, and the in-game UI root's bottom panel with the chat, menu, back button and bet list
		EngineHost.RegisterPrefab("InGame_Slot", go =>
		{
			go.AddComponent<SceneInGame>();
			var slot = Child(go, "Slot").AddComponent<SlotController>();
			// the spin stick: its slotCont is the SlotController above it
			Child(slot.gameObject, "SpinStick").AddComponent<SpinController>().spinContType = Define.UIRule.SPINCONTROLLER_TYPE.STICK;
		});
		// the level-up popup's closing clip ends in OnFinishCloseAnim; the free-spin popup's tap (IsClick) leads to End
		EngineHost.RegisterPrefab("Popup_LevelUp", go => Animation(go.AddComponent<PopupLevelUpController>(), null, "Popup_LevelUp3", "OnFinishCloseAnim"));
		EngineHost.RegisterPrefab("Popup_EventFreeSpin", go => Animation(go.AddComponent<PopupEventFreespin>(), "IsClick", "End", null));
		// the in-game invite popup: its friend grid sits in a scroll view, its invite button invites; a friend's row
		// counts its check box's changes
		EngineHost.RegisterPrefab("PopupInvite", go =>
		{
			var invite = go.AddComponent<InGame.InviteFriend.PopupInvite>();
			invite.GetComponentInChildren<UIGrid>().transform.parent.gameObject.AddComponent<UIScrollView>();
			((UIButton)Field(invite, "btnInvite")).onClick.Add(new EventDelegate(invite.OnClickInvite));
		});
		EngineHost.RegisterPrefab("InviteFriendListItem", go =>
		{
			var item = go.AddComponent<InGame.InviteFriend.InviteFriendListItem>();
			((UIToggle)Field(item, "chkBox")).onChange.Add(new EventDelegate(item.OnChangeCheckBoxState));
		});
		EngineHost.RegisterPrefab("UI Root", go =>
		{
			// the bottom panel's chat: its input's label, and the table chat list in its chat frame's scroll view
			var bottom = go.AddComponent<IngameBottomPanelController>();
			bottom.chatInput.label = Child(bottom.chatInput.gameObject, "Label").AddComponent<UILabel>();
			bottom.chatFrame.Find("Layout/Scroll View").gameObject.AddComponent<IngameChatController>();
			go.AddComponent<IngameMenuController>();
			// the paytable's pages are one view wide (its arrows move the scroll view by the view's width)
			go.transform.Find("MainGame/PopupPayout/Window/Scroll View/UIGrid").GetComponent<UIGrid>().cellWidth = Screen.width;
			go.AddComponent<ButtonManager>();
			var bet = Child(go, "BetButton");
			bet.AddComponent<UIButtonAdapter>().id = Define.UIRule.INGAME_BUTTON_TYPE.BET;
			bet.AddComponent<PopupListController>().uiType = Define.UIRule.INGAME_BUTTON_TYPE.BET;
		});
		// social popups whose root script nothing adds
		EngineHost.RegisterPrefab("Popup_Friend_AddFriend", go => go.AddComponent<COM_PopupAddFriend>());
		EngineHost.RegisterPrefab("Popup_Friend_Requests", go => go.AddComponent<COM_PopupFriendRequests>());
		EngineHost.RegisterPrefab("Popup_Message", go => go.AddComponent<COM_PopupMessage>());
		EngineHost.RegisterPrefab("Prefab_Profile", go =>
		{
			var other = Field(go.GetComponent<ProfileController>(), "ComOtherInfo") as COM_ProfileOtherInfo;
			Parts(Sized(Sized(Sized(other, "btnLike", 2), "btnJoin", 2), "btnFriend", 3), 0);
			// the gift history shows up to three gift effects, each a name and its time left
			var gifts = Field(go.GetComponent<ProfileController>(), "ComGiftHistory") as COM_ProfileGiftHistory;
			Parts(Sized(Sized(gifts, "labelEffectName", 3), "labelEffectExpires", 3), 0);
			// the edit window's text boxes show their values on their labels
			var edit = (COM_ProfileEdit)Field(go.GetComponent<ProfileController>(), "ComEdit");
			Labelled(edit.inputUserName, edit.inputAge, edit.inputLocation, edit.inputGreeting);
		});
		EngineHost.RegisterPrefab("Lobby_AudioBGM", go => go.AddComponent<COM_LobbyAudio>());
		// the options popup prefab: its root script, its coupon input's label, and the language list on its languages window
		EngineHost.RegisterPrefab("PopupOption", go =>
		{
			Labelled(go.AddComponent<PopupOption>().GetComponentInChildren<UIInput>(true));
			go.transform.Find("PopupLanguages/Window/Contents").gameObject.AddComponent<Lobby.UpperMenuBar.Option.ContentsController>();
		});
	}

	static void Labelled(params UIInput[] inputs)
	{
		foreach (var input in inputs)
			input.label = input.GetComponent<UILabel>();
	}

	static object Field(object holder, string name)
	{
		return holder.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(holder);
	}

	// The lobby's slot list (LobbyMainAllSlotController): its banner prefab of the normal size holds two banners
	// (AddSlot_Normal), and its table option panel three toggles, public, invite-only and friends-only (SetSlotOption);
	// and the lobby's free chips button.
	static void LobbySlots(Component lobby)
	{
		var slots = ((SceneLobbyV2)lobby).lobbyMainAllSlotController;
		slots.prefabBannerNormal.SetActive(false);   // a prefab, not a scene object: the code switches its copies on
		for (int i = 0; i < 2; i++)
			Child(slots.prefabBannerNormal, "Banner" + i).AddComponent<LobbyMainAllSlotBannerController>();
		// the free chips button collects through the lobby's contents
		UnityEngine.Object.FindObjectOfType<COM_LobbyFreechipsEffect>().GetComponent<UIButton>().onClick
			.Add(new EventDelegate(UnityEngine.Object.FindObjectOfType<COM_LobbyContents>().OnClick_FreeChips));
		slots.toggleSlot = new[] { "TogglePublic", "ToggleInvite", "ToggleFriend" }.Select(name =>
		{
			var toggle = Child(slots.panelSlotOption, name).AddComponent<UIToggle>();
			toggle.onChange.Add(new EventDelegate(slots.OnClick_SlotOption));
			return toggle;
		}).ToArray();
	}

	static void Animation(Component popup, string param, string state, string method, string next = null)
	{
		var animation = popup.gameObject.AddComponent<AnimatorStandIn>();
		animation.param = param;
		animation.state = state;
		animation.method = method;
		animation.next = next;
	}

	static GameObject Child(GameObject parent, string name)
	{
		var child = EngineHost.CreatePlaceholder(name);
		child.transform.parent = parent.transform;
		return child;
	}

	static void Scene(string name, Type rootScript, params Type[] sceneObjects) { Scene(name, rootScript, null, sceneObjects); }

	// The scene's root script sits on its "UI Root"; each other scene object gets a root of its own (then `fill` gives
	// them what their missing prefabs hold).
	static void Scene(string name, Type rootScript, Action<Component> fill, params Type[] sceneObjects)
	{
		EngineHost.RegisterScene(name, () =>
		{
			Debug.Log("[host] scene " + name);
			var uiRoot = EngineHost.CreatePlaceholder("UI Root");
			uiRoot.AddComponent<UIRoot>();
			var root = uiRoot.AddComponent(rootScript);
			foreach (var script in sceneObjects)
				EngineHost.CreatePlaceholder(script.Name).AddComponent(script);
			if (fill != null)
				fill(root);
		});
	}

	// Calls a click handler "Class.Method" on the active object that holds it (or the static one), as NGUI
	// would on a click (within the frame). Returns false when nothing active holds it or its button is switched off.
	public static bool Click(string handler, params object[] args)
	{
		return EngineHost.Input(() => ClickNow(handler, args));
	}

	// The class is the game's, a plug-in's or the engine's; a first argument "@Name" picks, of several active objects
	// holding it (and of the components the handler takes), the one so named; words past the handler's parameters
	// join its last (a typed text).
	static bool ClickNow(string handler, object[] args)
	{
		int dot = handler.LastIndexOf('.');
		string name = args.Length > 0 && args[0] is string word && word.StartsWith("@") ? word.Substring(1) : null;
		if (name != null)
			args = args.Skip(1).ToArray();
		var type = new[] { typeof(SceneInit), typeof(UIButton), typeof(GameObject) }.Select(t => t.Assembly)
			.SelectMany(a => new[] { a.GetType(handler.Substring(0, dot)), a.GetType("UnityEngine." + handler.Substring(0, dot)) })
			.FirstOrDefault(t => t != null);
		if (type == null)
			return false;
		var method = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
			.Where(m => m.Name == handler.Substring(dot + 1) && (m.GetParameters().Length >= args.Length || m.GetParameters().LastOrDefault()?.ParameterType == typeof(string)))
			.OrderBy(m => m.GetParameters().Length).FirstOrDefault();
		if (method == null)
			return false;
		var parameters = method.GetParameters();
		if (args.Length > parameters.Length)
			args = args.Take(parameters.Length - 1).Append(string.Join(" ", args.Skip(parameters.Length - 1))).ToArray();
		// a component that the button hands in (NGUI's EventDelegate parameter) is the active one that holds that script
		var values = parameters.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType)
			: p.HasDefaultValue ? p.DefaultValue : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType)
			: typeof(Component).IsAssignableFrom(p.ParameterType) ? Active(p.ParameterType, name) : null).ToArray();
		var target = method.IsStatic ? null : Active(type, name);
		if (!method.IsStatic && target == null)
			return false;
		if (method.ReturnType != typeof(void))
		{
			Debug.Log("[host] " + handler + " = " + method.Invoke(target, values));   // a value read, e.g. UISlider.get_value
			return true;
		}
		// a button that the game has switched off takes no touch: neither on its object nor through its onClick list
		if (target != null && UnityEngine.Object.FindObjectsOfType<UIButton>().Any(b => !b.isEnabled
			&& (b.gameObject == target.gameObject || b.onClick.Any(d => d.target == target && d.methodName == method.Name))))
			return false;
		method.Invoke(target, values);
		return true;
	}

	// Of the active holders, the one nearest to its name: its object's or a parent's name, or a label's text under it or a parent.
	static Component Active(Type type, string name)
	{
		return UnityEngine.Object.FindObjectsOfType(type).OfType<Component>().Where(c => c.gameObject.activeInHierarchy)
			.OrderBy(c => name == null ? 0 : Distance(c.transform, name)).FirstOrDefault();
	}

	static int Distance(Transform t, string name)
	{
		for (int d = 0; t != null; t = t.parent, d++)
			if (t.name == name || t.GetComponentsInChildren<UILabel>().Any(l => l.text == name))
				return d;
		return int.MaxValue;
	}

	static object Convert(object value, Type type)
	{
		if (value == null || type.IsInstanceOfType(value))
			return value;
		return type.IsEnum ? Enum.Parse(type, value.ToString()) : System.Convert.ChangeType(value, type);
	}
}
