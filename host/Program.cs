// The engine host: registers the scene table, loads the first scene and runs the frame loop in real time;
// each line typed on standard input names a click handler ("SceneLogin.OnClick_GuestLogin", optional
// arguments after spaces), called between two frames. "--prefs DIR" keeps this run's prefs in a folder of its own,
// "--device-key KEY" names its device through the SDK's own setting (editorSDKConfiguration), so that a second
// host is a second player.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Scenes.Register();
		int prefs = Array.IndexOf(args, "--prefs"), key = Array.IndexOf(args, "--device-key");
		if (prefs >= 0)
			Application.persistentDataPath = args[prefs + 1];
		if (key >= 0)
		{
			// a copy of the SDK's settings file, first among the Resources folders, with the device key set
			var settings = JObject.Parse(File.ReadAllText(Path.Combine(Scenes.RepositoryRoot(), "002_Valrinor/Resources/Valrinor/ValrinorSharedData.json")));
			settings["editorSDKConfiguration"] = new JObject { ["useCustomDeviceKey"] = true, ["deviceKey"] = args[key + 1] };
			var dir = Path.Combine(Application.persistentDataPath, "Resources");
			Directory.CreateDirectory(Path.Combine(dir, "Valrinor"));
			File.WriteAllText(Path.Combine(dir, "Valrinor", "ValrinorSharedData.json"), settings.ToString());
			Application.resourceRoots.Insert(0, dir);
		}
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
