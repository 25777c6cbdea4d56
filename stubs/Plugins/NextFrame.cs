// Helper of the plug-in stand-ins (not a plug-in itself): runs actions on the next Update of a hidden object kept across scenes,
// where the real plug-ins answer later than the call (native callbacks, tween completion).
using System;
using System.Collections.Generic;
using UnityEngine;

internal class NextFrame : MonoBehaviour
{
	static NextFrame runner;
	static List<Action> queue = new List<Action>();

	internal static void Run(Action action)
	{
		if (runner == null)
		{
			// A new runner means a fresh engine: what was queued for the old one is dropped.
			queue.Clear();
			GameObject go = new GameObject("PluginStandInFrames");
			DontDestroyOnLoad(go);
			runner = go.AddComponent<NextFrame>();
		}
		queue.Add(action);
	}

	void Update()
	{
		Action[] now = queue.ToArray();
		queue.Clear();
		foreach (Action action in now) action();
	}
}
