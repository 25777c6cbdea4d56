/*
 * Shows a coupon-code entry popup and reports the outcome as an NZResult: a successful use maps to
 * code 200 and Cancel to 9001. The popup sends the typed code to GalraLin's coupon call, and only
 * a successful result fires the callback and closes the popup; a failed use leaves it open with
 * the field cleared.
 */
using System;
using UnityEngine;
using GalraLin.Common;
using GalraLin.SDK;

namespace LorraVio.SDK
{

	public sealed class NZCoupon
	{
		/// <summary>
		/// 코드입력 팝업을 염니다
		/// </summary>
		/// <param name="callback">결과 리턴</param>
		public static void ShowCouponPopup(Action<NZResult> callback)
		{
			var gameObject = new GameObject("UI");
			var ui = gameObject.AddComponent<CouponUI>();
			ui.callback = delegate(bool success)
			{
				var code = success ? 200 : 9001;
				callback(new NZResult(code));
			};			
		}
	
		class CouponUI : MonoBehaviour
		{
			public Action<bool> callback { get; set; }
			string code { get; set; }
			
			public CouponUI()
			{
				code = "";
			}

			void Close()
			{
				UnityEngine.Object.Destroy(gameObject);
			}

			void OnGUI()
			{				
				var h = 80;
				var y = Screen.height / 2 - h / 2;

				GUI.Box(new Rect(10,y,Screen.width-20,h), "");
				GUILayout.BeginArea(new Rect(20,y,Screen.width-40,h));

				GUILayout.Label("Coupon Code");

				code = GUILayout.TextField(code);

				GUILayout.BeginHorizontal();
				// The OK press is ignored while the field is empty, so no empty code is ever
				// submitted.
				if(GUILayout.Button("OK") && !string.IsNullOrEmpty(code))
				{				
					var currentCode = code;
					// The field is cleared before the asynchronous call, so the same code cannot
					// be sent again by a second OK press unless it is typed again.
					code = "";					

					GalraLin.SDK.NZCoupon.UseCoupon(currentCode, delegate(NZResult result)
					{
						if(result.isSuccess)
						{
							callback(true);
							Close();
						}					
					});										
				}
				if(GUILayout.Button("Cancel"))
				{
					callback(false);
					Close();
				}
				GUILayout.EndHorizontal();

				GUILayout.EndArea();
			}
		}
	}
}
