/*
 * Offers two static, parameterless per-scene entry points that do nothing when called.
 */
using UnityEngine;

public class PreloadResourceManager
{
	public static void SceneLobby()
	{
	}


	public static void SceneInGame()
	{
	}
	
}
