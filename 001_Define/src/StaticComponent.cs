/*
 * Creates a named, empty GameObject whose component keeps it alive across scene loads.
 */
using UnityEngine;


public class StaticComponent : MonoBehaviour {

	void Awake() {
		DontDestroyOnLoad(this);
	}

	public static StaticComponent Create(string name) 
	{
		GameObject obj = new GameObject();
		obj.name = name;
		var c = obj.AddComponent<StaticComponent>();    
		return c;
	}
}
