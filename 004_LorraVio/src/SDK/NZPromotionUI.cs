/*
 * Displays promotion popups built with Unity's immediate-mode GUI: a start sequence that steps
 * through the loaded promotions one at a time, and a quit prompt that can show an ending promotion
 * image. The static entry points load promotions, create a GameObject hosting the matching
 * component, and wrap the caller's callback so it receives code 200 and an empty deep-link string.
 * Images are fetched by coroutines, and a popup grows to make room once a texture arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GalraLin.Common;
using GalraLin.SDK;

namespace LorraVio.SDK
{
	public partial class NZPromotionUI
	{
		class StartingPromotionsUI : MonoBehaviour
		{	
			public Action callback { get; set; }
			Vector2 scroll { get; set; } 
			public List<NZPromotion> promotions { get; set; }

			Texture2D image { get; set; }
			/// <summary>
			/// Holds the index of the shown promotion; LoadNext reads it, so it must be below
			/// promotions.Count whenever LoadNext runs.
			/// </summary>
			int cursor { get; set; }

			public StartingPromotionsUI()
			{
				cursor = 0;
			}

			void Start()
			{				
				LoadNext();
			}

			void LoadNext()
			{
				image = null;

				var promotion = promotions[cursor];

				StartCoroutine(LoadImage(promotion.landscapeImageUrl));

				// Show-type promotions are applied as soon as they are displayed, and the apply
				// result is ignored.
				if(promotion.applyType == NZPromotion.NZPromotionApplyType.Show)
				{
					promotion.Apply(delegate(NZResult _) { });				
				}
			}

			void Close()
			{
				callback();
				GameObject.Destroy(gameObject);
			}

			IEnumerator LoadImage(string url)
			{
				// Captures the cursor at request time, so a download that finishes after OK has
				// advanced the cursor does not overwrite the newer image.
				var index = cursor;
				var www = new WWW(url);
				yield return www;
				if(www.error == null && index == cursor)
				{
					image = www.texture;
				}
			}

			void OnGUI()
			{				
				const int height = 50;
				const int imageHeight = 180 + height;
				// The panel is 50 px high without an image and 230 px with one. For example,
				// Screen.height 800 with an image gives y = 400 - 115 = 285.
				var h = image == null ? height : imageHeight;
				var y = Screen.height / 2 - h / 2;

				GUI.Box(new Rect(10,y,Screen.width-20,h), "");

				GUILayout.BeginArea(new Rect(20,y,Screen.width-40,h));


				if(image != null)
				{
					GUI.DrawTexture(new Rect(0,10,Screen.width-30, 180), image);
					GUILayout.Space(200);
				}

				GUILayout.BeginHorizontal();
				if(GUILayout.Button("OK"))
				{				
					++cursor;

					// After the last promotion the cursor equals Count. With 3 promotions, the
					// third OK closes the popup instead of indexing past the list.
					if(promotions.Count == cursor)
					{
						Close();
					}
					else
					{
						LoadNext();
					}
				}			
				GUILayout.EndHorizontal();

				GUILayout.EndArea();
			}
		}

		class EndingPromotionsUI : MonoBehaviour
		{	
			public Action callback { get; set; }
			Vector2 scroll { get; set; }
			Texture2D image { get; set; }

			public void SetPromotion(NZPromotion promotion)
			{
				StartCoroutine(LoadImage(promotion.landscapeImageUrl));
			}

			IEnumerator LoadImage(string url)
			{
				var www = new WWW(url);
				yield return www;
				if(www.error == null)
				{
					image = www.texture;
				}
			}

			void OnGUI()
			{		
				const int height = 50;
				const int imageHeight = 200 + height;
				var h = image == null ? height : imageHeight;
				var y = Screen.height / 2 - h / 2;



				GUI.Box(new Rect(10,y,Screen.width-20,h), "");

				GUILayout.BeginArea(new Rect(20,y,Screen.width-40,h));

				GUILayout.Label("Do you want to quit the game?");

				if(image != null)
				{
					GUI.DrawTexture(new Rect(0,30,Screen.width-30, 180), image);
					GUILayout.Space(200);
				}


				GUILayout.BeginHorizontal();
				if(GUILayout.Button("OK"))
				{				
					callback();
					GameObject.Destroy(gameObject);					

					// In the editor, Debug.Break pauses play mode, because Application.Quit has no
					// effect there.
					if(Application.isEditor)
					{
						Debug.Break();
					}
					else
					{
						Application.Quit(); 
					}
				}			

				if(GUILayout.Button("Cancel"))
				{
					callback();					
					GameObject.Destroy(gameObject);
				}
				GUILayout.EndHorizontal();

				GUILayout.EndArea();



			}
		}
	}

 
	public partial class NZPromotionUI
	{		
		[ResponseId("deepLinkUrl")]
		public static void ShowStartingPromotionPopups(Action<NZResult, string> callback)
		{			
			NZPromotion.LoadPromotions(NZPromotion.NZPromotionType.Starting, delegate(NZResult result, List<NZPromotion> promotions) 
			{	
				// When there are no promotions, no UI is created and the caller is answered at
				// once.
				if(result.isSuccess && promotions.Count > 0)
				{
					var gameObject = new GameObject("UI");
					var ui = gameObject.AddComponent<StartingPromotionsUI>();
					ui.promotions = promotions;
					ui.callback = delegate
					{
						callback(new NZResult(200), "");
					};
				}
				else
				{				
					callback(new NZResult(200), "");
				}
			});	
		}


		[ResponseId("deepLinkUrl")]
		public static void ShowEndingPromotionPopup(Action<NZResult, string> callback)
		{					
			var gameObject = new GameObject("UI");
			var ui = gameObject.AddComponent<EndingPromotionsUI>();

			ui.callback = delegate
			{
				callback(new NZResult(200), "");
			};

			// The popup exists before loading finishes, so on failure it still asks about
			// quitting, just without an image.
			NZPromotion.LoadEndingPromotion(delegate(NZResult result, NZPromotion promotion)
			{
				if(result.isSuccess && promotion != null)
				{
					ui.SetPromotion(promotion);
				}
				else
				{
					NZDebug.Verbose("Canoot show ending promotion image.");
				}
			});
		}

	}
}
