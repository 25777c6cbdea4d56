/*
 * Keeps child objects carrying COM_RuntimePrefab as inactive templates keyed by object name and
 * clones them on request, either through an instance or through static wrappers that use the last
 * awakened instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class RuntimePrefabManager : MonoBehaviour {

	Dictionary<string, GameObject> Datas = new Dictionary<string, GameObject>();

	private static RuntimePrefabManager Inst = null;

	void Awake() {
		Inst = this;
		// Passing true includes inactive children, and a repeated object name makes Dictionary.Add
		// throw.
		COM_RuntimePrefab[] Clones = gameObject.GetComponentsInChildren<COM_RuntimePrefab>( true );
		foreach(COM_RuntimePrefab i in Clones) {
			i.gameObject.SetActive( false );
			Datas.Add( i.gameObject.name, i.gameObject );
		}
	}

	void OnDestroy() {
		Inst = null;
	}

	public GameObject Build(string name, GameObject parent = null) {
		GameObject Obj = null;
		Datas.TryGetValue( name, out Obj );
		if(Obj == null) {
			return null;
		}

		return Util.Instantiate( Obj, parent );
	}

	public GameObject Attach(string name, GameObject parent = null) {
		GameObject NewObj = Build( name, parent );
		if(NewObj != null) {
			NewObj.SetActive( true );
		}
		return NewObj;
	}

    #region Static
	public static GameObject BUILD(string name, GameObject parent = null) {
		// Returns null when no manager is alive, such as before Awake or after OnDestroy.
		if (Inst == null)
			return null;
		return Inst.Build( name, parent );
	}

	public static GameObject ATTACH(string name, GameObject parent = null) {
		GameObject NewObj = BUILD( name, parent );
		if(NewObj != null) {
			NewObj.SetActive( true );
		}
		return NewObj;
	}
    #endregion
}
