// Stand-in for NGUI's NGUITools helpers and UICamera's event state (no input device: the touch values stay at their defaults).
using UnityEngine;

public static class NGUITools
{
	public static Vector2 screenSize { get { return new Vector2(Screen.width, Screen.height); } }

	public static bool GetActive(Behaviour mb) { return mb != null && mb.enabled && mb.gameObject.activeInHierarchy; }

	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

	public static Camera FindCameraForLayer(int layer) { return Object.FindObjectOfType<Camera>(); }

	// A copy of the prefab (or a new empty object) placed under the parent at its origin, on the parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = prefab != null ? (GameObject)Object.Instantiate(prefab) : new GameObject();
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}
}

public class UICamera : MonoBehaviour
{
	public enum ClickNotification { BasedOnDelta }

	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 totalDelta;
		public ClickNotification clickNotification;
	}

	public static MouseOrTouch currentTouch;
	public static int currentTouchID = -100;
	public static Camera currentCamera;
	public static RaycastHit lastHit;
	public static Vector2 lastEventPosition;
}
