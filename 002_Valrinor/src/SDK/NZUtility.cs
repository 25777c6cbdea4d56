/*
 * Device helpers the game calls. Off the phone builds there is no native web view, so the page
 * opens in the engine's browser.
 */
using UnityEngine;

namespace Valrinor.SDK
{
	public static class NZUtility
	{
		public static void ShowInAppWebView(string url)
		{
			Application.OpenURL(url);
		}
	}
}
