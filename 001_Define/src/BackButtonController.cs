/*
 * Android back button (Escape) handling. Screens and popups register a handler with their owner;
 * a press takes off and runs the handler on top: the newest one registered with onFirst, else the
 * newest one.
 * Handlers whose owner is gone are dropped. While paused (loading, scene changes, effects) a press
 * does nothing. Pause and Resume are a switch, not a count: callers resume without a matching pause.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BackButtonController : MonoBehaviour
{
	private class Entry
	{
		public MonoBehaviour owner;
		public Action onBack;
		public bool onFirst;
	}

	private static BackButtonController inst = null;
	public static BackButtonController Inst
	{
		get
		{
			if (inst == null)
			{
				GameObject obj = new GameObject("BackButtonController");
				DontDestroyOnLoad(obj);
				inst = obj.AddComponent<BackButtonController>();
			}
			return inst;
		}
	}

	private List<Entry> entries = new List<Entry>();
	private bool paused = false;

	public void Register(MonoBehaviour owner, Action onBack, bool onFirst = false)
	{
		Unregister(owner, onBack);
		entries.Add(new Entry() { owner = owner, onBack = onBack, onFirst = onFirst });
	}

	/// <summary>With no handler given, every handler of the owner goes.</summary>
	public void Unregister(MonoBehaviour owner, Action onBack = null)
	{
		entries.RemoveAll(e => e.owner == owner && (onBack == null || e.onBack == onBack));
	}

	public void Pause()
	{
		paused = true;
	}

	public void Resume()
	{
		paused = false;
	}

	void Update()
	{
		if (Input.GetKeyDown("escape"))
			OnBack();
	}

	private void OnBack()
	{
		entries.RemoveAll(e => e.owner == null);
		if (paused || entries.Count == 0)
			return;

		// A handler runs once: the owner registers again to stay (e.g. when the player cancels an exit).
		Entry top = entries.FindLast(e => e.onFirst) ?? entries[entries.Count - 1];
		entries.Remove(top);
		top.onBack();
	}
}
