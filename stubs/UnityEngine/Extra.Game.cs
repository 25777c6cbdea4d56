// Stand-in for the Unity engine: engine members the game (001_Define) calls that the other stand-in files lack.
using System.Net;

namespace UnityEngine
{
	public partial class WWW
	{
		// Escapes a string for a URL; a space becomes '+', as in the engine.
		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}
}
