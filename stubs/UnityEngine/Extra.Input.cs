// Stand-in for the Unity engine: input (a touch on a button) reaches its handler within a frame, so a scene load
// that the handler asks for comes after the handler has returned, as in the engine.
using System;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		/// <summary>Runs an input handler as within a frame; a scene load it asks for happens once it returns.</summary>
		public static T Input<T>(Func<T> handler) { return Engine.Input(handler); }
	}

	internal static partial class Engine
	{
		internal static T Input<T>(Func<T> handler)
		{
			if (inFrame) return handler();
			inFrame = true;
			try { return handler(); }
			finally
			{
				inFrame = false;
				string s = s_PendingScene;
				s_PendingScene = null;
				if (s != null) DoLoad(s);
			}
		}
	}
}
