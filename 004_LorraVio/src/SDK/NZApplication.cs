/*
 * Draws a notice panel with Unity's immediate-mode GUI, listing each infodesk notice's message and
 * link in a scroll view; pressing OK invokes the callback and then destroys the hosting
 * GameObject.
 */
using System;
using UnityEngine;
using GalraLin.SDK;

namespace LorraVio.SDK
{
	public class NZApplication
	{
		public class StartUI : MonoBehaviour
		{
			public Action callback { get; set; }

			Vector2 scroll { get; set; }

			void OnGUI()
			{
				GUI.Box(new Rect(10,100,Screen.width-20,Screen.height - 200), "");

				GUILayout.BeginArea(new Rect(20,120,Screen.width-40,Screen.height - 240));

				var text = "";

				// The text is rebuilt from the current notices on every OnGUI pass.
				foreach (var notice in NZInfodesk.currentInfodesk.notices)
				{
					text += notice.message+"\r\n" + notice.link + "\r\n\r\n";
				}


				scroll = GUILayout.BeginScrollView(scroll, GUILayout.MaxHeight(Screen.height - 300));
				GUILayout.Label(text);
				GUILayout.EndScrollView();

				GUILayout.FlexibleSpace();

				if(GUILayout.Button("OK"))
				{
					callback();
					GameObject.Destroy(gameObject);
				}

				GUILayout.EndArea();
			}
		}
	}
}
