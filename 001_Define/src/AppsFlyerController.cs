using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// AppsFlyer 플러그인 래퍼. 이 빌드에는 AppsFlyer SDK 가 없으므로 이벤트는 로그로만 남긴다.
/// </summary>
public class AppsFlyerController : MonoBehaviour
{
	static AppsFlyerController _inst = null;
	public static AppsFlyerController Inst
	{
		get
		{
			if (_inst == null)
			{
				GameObject go = new GameObject();
				go.name = "AppsFlyerController";
				DontDestroyOnLoad(go);
				_inst = go.AddComponent<AppsFlyerController>();
			}
			return _inst;
		}
	}

	bool isInit = false;
	string userId = string.Empty;

	void OnDestroy()
	{
		if (_inst == this)
			_inst = null;
	}

	public void Init()
	{
		if (isInit)
			return;

		isInit = true;
		Debug.Log("[AppsFlyer] Init");
	}

	public void SetUserId(string id)
	{
		userId = id;
		Debug.Log("[AppsFlyer] SetUserId : " + id);
	}

	public void TrackEvent(string eventName, string value)
	{
		Debug.Log("[AppsFlyer] TrackEvent : " + eventName + " (" + userId + ") " + value);
	}

	public void TrackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		if (eventValues != null)
		{
			foreach (KeyValuePair<string, string> pair in eventValues)
			{
				sb.Append(pair.Key).Append('=').Append(pair.Value).Append(' ');
			}
		}
		Debug.Log("[AppsFlyer] TrackRichEvent : " + eventName + " (" + userId + ") " + sb.ToString());
	}
}
