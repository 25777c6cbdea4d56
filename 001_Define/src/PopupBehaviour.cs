/*
 * Counts open popups through a static list. Each popup adds itself when it wakes or is enabled,
 * and removes itself when it is disabled or destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupBehaviour : MonoBehaviour 
{
	public static List<GameObject> gameObjects = new List<GameObject>();
	static void _Add(GameObject obj)
	{
		// Removing first keeps one entry per object, because Awake and OnEnable both add on first
		// activation.
		gameObjects.Remove(obj);
		gameObjects.Add(obj);
	}
	static void _Remove(GameObject obj)
	{
		gameObjects.Remove(obj);
	}

	public static int GetPopupCount()
	{
		return gameObjects.Count;
	}
	public static bool IsPopuped()
	{
		return (GetPopupCount() > 0)?true:false;
	}

	protected virtual void Awake()
	{
		_Add(this.gameObject);
    }
	protected virtual void  OnDestroy()
	{
		_Remove(this.gameObject);
	}
	protected virtual void  OnEnable()
	{
		_Add(this.gameObject);
	}
	protected virtual void  OnDisable()
	{
		_Remove(this.gameObject);
	}
}
