// Stand-in for the Unity engine: the device's part that the host or a test plays besides frames: touch input runs
// within a frame (so a scene load it asks for comes at the frame's end, as in the engine), and the app goes to the
// background for a while and comes back (OnApplicationPause, with the real-time clock moved on meanwhile), and a tap
// on an immediate-mode (OnGUI) button: one GUI pass in which GUILayout.Button with that label answers true.
using System;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		public static void Input(Action handler) { Engine.Input(() => { handler(); return true; }); }

		public static void PressGuiButton(string label) { Input(() => Engine.PressGuiButton(label)); }

		public static void Background(float seconds)
		{
			Input(() => Engine.ApplicationPause(true));
			Time.s_Away += seconds;
			Input(() => Engine.ApplicationPause(false));
		}
	}

	public partial class GUILayout
	{
		internal static string s_Pressed;
	}

	internal static partial class Engine
	{
		internal static void PressGuiButton(string label)
		{
			GUILayout.s_Pressed = label;
			try
			{
				foreach (var mb in behaviours.ToArray())
					if (!mb.m_Destroyed && mb.m_IsEnabled && mb.gameObject.activeInHierarchy) Call(mb, "OnGUI");
			}
			finally { GUILayout.s_Pressed = null; }
		}

		internal static void ApplicationPause(bool paused)
		{
			foreach (var mb in behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_Awoken && mb.gameObject.activeInHierarchy)
				{
					var m = FindMethod(mb.GetType(), "OnApplicationPause", 1);
					if (m != null && m.GetParameters().Length == 1) Invoke(mb, m, paused);
				}
		}
	}

	public partial class Time
	{
		internal static float s_Away;
	}
}
