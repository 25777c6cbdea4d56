// The engine host: registers the scene table, loads the first scene and runs the frame loop in real time;
// each line typed on standard input names a click handler ("SceneLogin.OnClick_GuestLogin", optional
// arguments after spaces), called between two frames.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Scenes.Register();
		var clicks = new ConcurrentQueue<string>();
		var input = new Thread(() => { string line; while ((line = Console.ReadLine()) != null) clicks.Enqueue(line.Trim()); }) { IsBackground = true };
		input.Start();
		EngineHost.LoadScene(Scenes.First);
		while (!EngineHost.QuitRequested)
		{
			EngineHost.Frame();
			while (clicks.TryDequeue(out var line))
			{
				if (line.Length == 0)
					continue;
				var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				try
				{
					if (!Scenes.Click(words[0], words.Skip(1).ToArray<object>()))
						Debug.Log("[host] nothing active takes " + words[0] + " (none holds it, or its button is switched off)");
				}
				catch (Exception e)
				{
					Debug.LogException(e.InnerException ?? e);
				}
			}
			Thread.Sleep(16);
		}
		return 0;
	}
}
