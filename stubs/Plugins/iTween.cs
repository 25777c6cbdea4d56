// Stand-in for iTween: MoveTo/ScaleTo/ValueTo land on their end value on the next frame, then send the "onupdate" message
// (ValueTo, with the end value) and the "oncomplete" message (with "oncompleteparams") to "oncompletetarget", by default the
// tweened object. Stop cancels what has not landed yet. Times, delays and easing are not played out.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeOutElastic, easeInOutBack }

	enum Kind { Move, Scale, Value }

	Kind kind;
	Hashtable args;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value); }

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween.enabled = false;
			Destroy(tween);
		}
	}

	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = new Hashtable(args);
	}

	void Update()
	{
		Destroy(this);
		Transform t = transform;
		bool local = args.ContainsKey("islocal") && (bool)args["islocal"];
		if (kind == Kind.Move && args.ContainsKey("position"))
		{
			object p = args["position"];
			Vector3 pos = p is Transform ? ((Transform)p).position : (Vector3)p;
			if (local) t.localPosition = pos;
			else t.position = pos;
		}
		else if (kind == Kind.Scale && args.ContainsKey("scale"))
		{
			object s = args["scale"];
			t.localScale = s is Transform ? ((Transform)s).localScale : (Vector3)s;
		}
		else if (kind == Kind.Value && args.ContainsKey("onupdate"))
		{
			Send("onupdate", args["to"]);
		}
		if (args.ContainsKey("oncomplete")) Send("oncomplete", args.ContainsKey("oncompleteparams") ? args["oncompleteparams"] : null);
	}

	void Send(string callback, object value)
	{
		GameObject receiver = args.ContainsKey(callback + "target") ? (GameObject)args[callback + "target"] : gameObject;
		string method = (string)args[callback];
		if (value != null) receiver.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
		else receiver.SendMessage(method, SendMessageOptions.DontRequireReceiver);
	}
}
