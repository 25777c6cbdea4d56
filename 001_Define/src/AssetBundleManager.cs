/*
 * Keeps a static registry of downloaded AssetBundles keyed by bundle name and hands out assets
 * from them, falling back to Resources when bundles are disabled or for one named bundle. A batch
 * download through downloadAssetBundles first drops every non-static bundle and the preload cache.
 * It then starts one downloadAssetBundle coroutine per entry and waits on a shared counter. Each
 * download runs beside a downloadProgress coroutine that reports progress, watches for a stall and
 * sets WWWEx.isProgressDone on success. Assets stored by PreLoadAsset sit in a cache keyed
 * "bundle:asset" that getAsset and the async loader check first.
 */
using System.Collections;
using  System.Collections.Generic;
using UnityEngine;
using System;
using Helper;

public class AssetBundleManager
{
	/// <summary>
	/// Entries are added only when a download with isLoad finishes, and removed by Unload,
	/// UnloadAll or CancelDownload.
	/// </summary>
	static  Dictionary<string, AssetBundleRef> dictAssetBundleRefs = new Dictionary<string,AssetBundleRef>();
	/// <summary>
	/// Keyed "bundleName:asset"; checked before any bundle or Resources lookup and emptied by
	/// UnloadAll.
	/// </summary>
	static  Dictionary<string, UnityEngine.Object> preloadAssets = new Dictionary<string, UnityEngine.Object>();
	/// <summary>
	/// Only key membership matters; UnloadAll leaves these bundles loaded.
	/// </summary>
	static Dictionary<string, bool> staticBundleName = new Dictionary<string, bool>();
	/// <summary>
	/// Set when any download's progress stays unchanged for 10 seconds; it is shared by all
	/// downloads and reset only when _downloadAssetBundles starts, and downloadProgress treats it
	/// as failure after its loop ends.
	/// </summary>
	static bool timeoutDownloadProgress;
	
	/// <summary>
	/// Requests in flight by bundle name; a second concurrent download of the same name throws at
	/// Dictionary.Add.
	/// </summary>
	static Dictionary<string, WWWEx> downloadingList = new Dictionary<string, WWWEx>();
	
	/// <summary>
	/// Pairs a request with a flag that only downloadProgress's success path sets;
	/// downloadAssetBundle waits on that flag before registering the bundle.
	/// </summary>
	private class WWWEx
	{
		public WWW www;
		public bool isProgressDone;
		
		public WWWEx(WWW www)
		{
			this.www = www;
			this.isProgressDone = false;
		}
	}
	/// <summary>
	/// Registry entry; assetBundle is assigned after construction and set to null on unload.
	/// </summary>
	private class AssetBundleRef {
    	public AssetBundle assetBundle = null;
		public uint crc;
		public string url;
		public AssetBundleRef(String strUrlIn, uint crc) {
			url = strUrlIn;
			this.crc=crc;
		}
	};
	
	/// <summary>
	/// Returns null when the bundle is not registered; unlike getAsset there is no preload or
	/// Resources fallback.
	/// </summary>
	static public T loadAsset<T>(string asset, string bundleName) where T : UnityEngine.Object {
		AssetBundle assetBundle = getAssetBundle(bundleName);
		if (assetBundle == null)  return default(T);
		return assetBundle.LoadAsset(asset, typeof(T)) as T;
	}
	
	/// <summary>
	/// Returns null for an unregistered bundle, otherwise a request the caller must poll.
	/// </summary>
	static public AssetBundleRequest loadAssetAsync<T>(string asset, string bundleName) where T : UnityEngine.Object {
		AssetBundle assetBundle = getAssetBundle(bundleName);
		if (assetBundle == null)  return null;
		return assetBundle.LoadAssetAsync(asset, typeof(T));
	}
	
	/// <summary>
	/// Only the first result for a key is stored, even a null one, so a failed load keeps answering
	/// null until UnloadAll.
	/// </summary>
	static public void PreLoadAsset<T>(string resourcePath, string asset, string bundleName) where T : UnityEngine.Object
	{
		string key = bundleName + ":" + asset;
		
		if (!preloadAssets.ContainsKey(key))
			preloadAssets.Add (key, (UnityEngine.Object) getAsset<T>(resourcePath, asset, bundleName));
	}
	
	static public void PreLoadAsset<T>(Define.AssetBundle.Data assetInfo) where T : UnityEngine.Object
	{
		PreLoadAsset<T>(assetInfo.resourcePath, assetInfo.asset, assetInfo.bundleName);
	}
	
	/// <summary>
	/// Lookup order is preload cache, then the bundle registry, then Resources.Load(resourcePath).
	/// The registry is skipped when bundles are off or for "Lobby_Common". The Resources branch
	/// ignores the asset name.
	/// </summary>
	static public T getAsset<T>(string resourcePath, string asset, string bundleName) where T : UnityEngine.Object
	{
		UnityEngine.Object preloadObj = null;
		if (preloadAssets.TryGetValue(bundleName + ":" + asset, out preloadObj))
			return preloadObj as T;
		
		//AB를 쓸 수 없는 특별한 케이스
		bool forceUseResource = false;
		// "Lobby_Common" is always read from Resources, even when bundles are enabled.
		if (bundleName == "Lobby_Common")
			forceUseResource = true;
		
		if (!forceUseResource && AppConfig.useAssetBundle) 
		{
			AssetBundle assetBundle = getAssetBundle(bundleName);
			if (assetBundle == null)  return default(T);
			return assetBundle.LoadAsset(asset, typeof(T)) as T;
		}
		else 
		{
			return Resources.Load (resourcePath) as T;
		}
	}
	
	static public T getAsset<T>(Define.AssetBundle.Data assetInfo) where T : UnityEngine.Object
	{
		return getAsset<T>(assetInfo.resourcePath, assetInfo.asset, assetInfo.bundleName);
	}
	
	/// <summary>
	/// The indicator is attached here and detached by the coroutine just before it calls the
	/// callback.
	/// </summary>
	static public void getAssetAsync<T>(MonoBehaviour com, string resourcePath, string asset, string bundleName, System.Action<T>callback, bool showIndicator = true) where T : UnityEngine.Object
	{
		if (showIndicator) LoadingAttacher.ATTACH(null);
		com.StartCoroutine(loadAssetAsync<T>(resourcePath, asset, bundleName, callback, showIndicator));
	}
	
	static public void getAssetAsync<T>(MonoBehaviour com, Define.AssetBundle.Data assetInfo, System.Action<T>callback, bool showIndicator = true) where T : UnityEngine.Object
	{
		getAssetAsync<T>(com, assetInfo.resourcePath, assetInfo.asset, assetInfo.bundleName, callback, showIndicator);
	}

	/// <summary>
	/// The first yield keeps the callback from ever running inside the getAssetAsync call; callback
	/// exceptions are logged as warnings and not rethrown.
	/// </summary>
	static IEnumerator loadAssetAsync<T>(string resourcePath, string asset, string bundleName, System.Action<T>callback, bool showIndicator) where T : UnityEngine.Object
	{
		yield return null;
		
		UnityEngine.Object preloadObj = null;
		if (preloadAssets.TryGetValue(bundleName + ":" + asset, out preloadObj))
		{
			if (showIndicator) LoadingAttacher.DEATTACH(null);
			try
			{
				callback(preloadObj as T);
			} 
			catch (System.Exception e )
			{
				Debug.LogWarning(e.ToString());
			}
			yield break;
		}

		bool forceUseResource = false;
		if (bundleName == "Lobby_Common")
			forceUseResource = true;
		if (!forceUseResource && AppConfig.useAssetBundle) 
		{
			AssetBundle assetBundle = null;
			// Polls every 0.1 s with no limit, so a request can be made before its bundle finishes
			// downloading; if the name is never registered, the coroutine never ends and the
			// indicator stays attached.
			while(assetBundle == null)
			{
				assetBundle = getAssetBundle(bundleName);
				
				if (assetBundle != null)
					break;
				
				yield return new WaitForSeconds(0.1f);
			}
			
			
			// The callback receives null when the asset is missing or is not a T.
			AssetBundleRequest assetRequest = assetBundle.LoadAssetAsync (asset, typeof(T));
			while (!assetRequest.isDone) {
				yield return new WaitForEndOfFrame ();
			}
			if (showIndicator) LoadingAttacher.DEATTACH(null);
			try
			{
				callback(assetRequest.asset as T);
			} 
			catch (System.Exception e )
			{
				Debug.LogWarning(e.ToString());
			}
		} else {
			ResourceRequest resourceRequest = Resources.LoadAsync (resourcePath);
			while (!resourceRequest.isDone) {
				yield return new WaitForEndOfFrame();
			}
			if (showIndicator) LoadingAttacher.DEATTACH(null);
			try
			{
				callback(resourceRequest.asset as T);
			} 
			catch (System.Exception e )
			{
				Debug.LogWarning(e.ToString());
			}
		}
	}
	
	/// <summary>
	/// Also returns null for a registered entry whose assetBundle has not been assigned.
	/// </summary>
	static public AssetBundle getAssetBundle(string bundleName) 
	{
		AssetBundleRef aref;
		string strKey = bundleName;
		if (dictAssetBundleRefs.TryGetValue(strKey, out aref)) {
			
			return aref.assetBundle;
		}
		
		return null;
	}
	
	static public void AddStaticBundleName(string name)
	{
		if (!staticBundleName.ContainsKey(name))
			staticBundleName.Add(name, true);
	}
	
	static IEnumerator downloadProgress(string bundleName, WWWEx wwwex, System.Action<string, float, float> callbackProgress)
	{
		float currentProgress = 0f;
		float lastProgress = 0f;
		float initTime = Time.realtimeSinceStartup;
		WWW www = wwwex.www;
		while (true)
		{
			try
			{
				if (www.isDone)
				{
					Debug.Log("www.isdone == true");
					break;
				}
				if (www.error != null)
				{
					Debug.Log("www.error :" + www.error);
					break;
				}
				
				currentProgress = www.progress;
				if (callbackProgress != null)
					callbackProgress(bundleName, currentProgress, 0);
				
				// Exact float comparison: any change in reported progress, however small, restarts
				// the timer.
				if (lastProgress != currentProgress)
				{
					initTime = Time.realtimeSinceStartup;
					lastProgress = currentProgress;
				}
				
				if (Time.realtimeSinceStartup - initTime >= 10 && timeoutDownloadProgress == false)
				{
					timeoutDownloadProgress = true;
				}
			}
			catch (Exception ex)
			{
				// Any exception while reading the request clears the whole Caching store, not just
				// this bundle.
				Caching.CleanCache();
				GameBehaviour.Trigger("OnNetworkError");
				
				Debug.LogWarning (ex);
				break;
			}
			
			yield return null;
		}
		if (timeoutDownloadProgress == true)
		{
			Debug.Log ("### downloadProgress - fail1");
			downloadingList.Remove (bundleName);
			GameBehaviour.Trigger("OnNetworkError");
		}
		else if (www.error != null)
		{
			Debug.Log ("### downloadProgress - fail2");
			Debug.Log (www.error);
			downloadingList.Remove (bundleName);
			GameBehaviour.Trigger("OnNetworkError");
		}
		else if (www.isDone == true && www.progress != 1)
		{
			Debug.Log ("### downloadProgress - fail3");
			downloadingList.Remove (bundleName);
			GameBehaviour.Trigger("OnNetworkError");
		}
		else
		{
			Debug.Log ("### downloadProgress - done");
			if (callbackProgress != null && www.error == null)
				callbackProgress(bundleName, 1, 0);
			wwwex.isProgressDone = true;
		}
	}
	
	/// <summary>
	/// Stores the CRC as text under "ABCACHE_" + url in PlayerPrefs.
	/// </summary>
	public static void SetCachedUrl(string url, uint crc)
	{
		PlayerPrefs.SetString("ABCACHE_" + url, crc.ToString());
	}
	/// <summary>
	/// Compares the stored text, or "1" when nothing is stored, converted by Util.toUInt, with crc.
	/// </summary>
	public static bool IsCachedUrl(string url, uint crc)
	{
		return Util.toUInt(PlayerPrefs.GetString("ABCACHE_" + url, "1")) == crc ? true : false;
	}
	
	/// <summary>
	/// An already registered name skips the download and only reports completion. Otherwise the
	/// coroutine records the request, starts downloadProgress and waits for the request, then waits
	/// for isProgressDone. After that it saves the CRC and either registers the bundle (isLoad) or
	/// unloads it. Each path that reaches the end reports (1, 1) and calls callbackComplete, which
	/// _downloadAssetBundles counts.
	/// </summary>
	static public IEnumerator  downloadAssetBundle(MonoBehaviour CoroutineObj, string bundleName, string url, uint crc, bool isLoad, System.Action callbackComplete, System.Action<string, float, float> callbackProgress)
	{
		string keyName = bundleName;
		if (dictAssetBundleRefs.ContainsKey(keyName))
		{
			yield return null;
		}
		else
		{
			Debug.Log (string.Format ("### LoadFromCacheOrDownload: {0}, {1}", url, crc));
			
			Coroutine coProgress = null;
			// The version argument is fixed at 1; only url and crc vary per call.
			using (WWW www = WWW.LoadFromCacheOrDownload (url, 1, crc)) 
			{
				WWWEx wwwex = new WWWEx(www);
				downloadingList.Add(bundleName, wwwex);
				coProgress = CoroutineObj.StartCoroutine(downloadProgress(bundleName, wwwex, callbackProgress));
				Debug.Log (string.Format ("### LoadFromCacheOrDownload before yield: {0}, {1}", url, crc));
				yield return www;
				Debug.Log (string.Format ("### LoadFromCacheOrDownload after yield: {0}, {1}", url, crc));
				// On error the progress coroutine is stopped after one frame; the wait below still
				// depends on isProgressDone.
				if (www.error != null) {
					downloadingList.Remove(bundleName);
					
					Debug.Log("### downloadAssetBundle error : " + www.error.ToString());
					yield return null;
					
					if (coProgress != null) {
						Debug.Log("### downloadAssetBundle.StopCoroutine: " + url);
						CoroutineObj.StopCoroutine(coProgress);
						coProgress = null;
					}
				}
				while (wwwex.isProgressDone == false)
					yield return null;
				SetCachedUrl(url, crc);
				
				if (isLoad) {
					Debug.Log("### Load AssetBundle : " + url);
					AssetBundleRef abRef = new AssetBundleRef (url, crc);
					
					// The entry is added and its bundle assigned with no yield in between, so
					// pollers in loadAssetAsync never see it half set.
					dictAssetBundleRefs.Add (keyName, abRef);
					abRef.assetBundle = www.assetBundle;
				} else {
					// Without isLoad the bundle and its objects are unloaded at once, so only
					// Unity's cached copy remains.
					www.assetBundle.Unload (true);
				}
				downloadingList.Remove(bundleName);
				
				Debug.Log (string.Format ("### downloadAssetBundle: {0} {1}", bundleName, url));
			}
			
		}
		if (callbackProgress != null)
		{
			callbackProgress(bundleName, 1, 1);
		}
		callbackComplete();
	}
	
	/// <summary>
	/// For each in-flight request that already exposes a bundle, removes its registry entry and
	/// unloads it with its objects. Per-entry exceptions are logged and skipped, and
	/// Util.lockReportCrash is held true around the loop.
	/// </summary>
	static public void CancelDownload()
	{
		Util.lockReportCrash = true;
		foreach(var di in downloadingList)
		{
			try
			{
				if (di.Value.www != null)
				{
					AssetBundle assetBundle = di.Value.www.assetBundle;
					if (assetBundle != null)
					{
						dictAssetBundleRefs.Remove(di.Key);
						
						assetBundle.Unload(true);
						
						Debug.Log ("### CancelDownload cleared: " + di.Key);
					}
				}
			}
			catch (Exception ex)
			{
				Debug.Log ("### CancelDownload: " + ex.ToString ());
			}
		}
		downloadingList.Clear ();
		Util.lockReportCrash = false;
	}
	
	/// <summary>
	/// Removes bundle-sourced textures and all non-static bundles plus the preload cache before the
	/// batch starts.
	/// </summary>
	static public void downloadAssetBundles(MonoBehaviour CoroutineObj, DOWNLOAD_DATA[] datas, bool isLoad, System.Action callbackComplete, System.Action<string, float, float> callbackProgress = null)
	{
		TextureCacheManager.Inst.RemoveAssetBundleTexture();
		UnloadAll ();
		CoroutineObj.StartCoroutine (_downloadAssetBundles (CoroutineObj, datas, isLoad, callbackComplete, callbackProgress));
	}

	/// <summary>
	/// Starts every download at once, then polls every 0.1 s until the completion count equals the
	/// array length. The target frame rate is raised to 60 during the batch and set to 45 after. An
	/// empty array finishes at once and calls callbackComplete in the first step.
	/// </summary>
	static IEnumerator _downloadAssetBundles(MonoBehaviour CoroutineObj, DOWNLOAD_DATA[] datas, bool isLoad, System.Action callbackComplete, System.Action<string, float, float> callbackProgress)
	{	
		int cnt = 0;
		int max_cnt = datas.Length;
		Application.targetFrameRate = 60;
		timeoutDownloadProgress = false;

		foreach (DOWNLOAD_DATA d in datas)
		{
			// The delegate increments the cnt local captured by this coroutine; every download
			// shares that one counter.
			CoroutineObj.StartCoroutine (downloadAssetBundle (CoroutineObj, d.bundleName, d.url, d.crc, isLoad, delegate() {
				cnt ++;
			}, callbackProgress));
		}

		while(cnt != max_cnt)
		{
			yield return new WaitForSeconds(0.1f);
		}
		Application.targetFrameRate = 45;
		callbackComplete();
	}
	
	public class DOWNLOAD_DATA
	{
		public string bundleName;
		public string url;
		public uint crc;
		
		public DOWNLOAD_DATA()
		{
			
		}
		
		public DOWNLOAD_DATA(string bundleName, string url, uint crc)
		{
			this.bundleName = bundleName;
			this.url = url;
			this.crc = crc;
		}
		
		
	}
	
	/// <summary>
	/// Unloads only registered names; unknown names are ignored.
	/// </summary>
	static public void Unload(string bundleName, bool allObjects) 
	{
		string keyName = bundleName;
		AssetBundleRef aref;
		if (dictAssetBundleRefs.TryGetValue(keyName, out aref)) {
			aref.assetBundle.Unload (allObjects);
			aref.assetBundle = null;
			dictAssetBundleRefs.Remove (keyName);
		}
	}
	
	/// <summary>
	/// Keys are copied first because entries are removed inside the loop. Static names are skipped.
	/// An exception from Unload is logged, but the entry is still removed. Afterwards the preload
	/// cache is emptied.
	/// </summary>
	static public void UnloadAll() {
		int cnt = dictAssetBundleRefs.Count;
		string[] keys = new string[dictAssetBundleRefs.Count];
		dictAssetBundleRefs.Keys.CopyTo (keys, 0);
		for (int idx = 0; idx < cnt; idx ++)
		{
			if (staticBundleName.ContainsKey(keys[idx]))
			{
				Debug.Log(string.Format ("### {0} skipped unload bundle", keys[idx]));
			}
			else
			{
				try {
					dictAssetBundleRefs[keys[idx]].assetBundle.Unload (true);
				}
				catch (System.Exception ex){
					Debug.LogWarning ("### " + ex.ToString ());
				}
				dictAssetBundleRefs[keys[idx]].assetBundle = null;
				dictAssetBundleRefs.Remove (keys[idx]);
				Debug.Log(string.Format ("### {0} unload bundle", keys[idx]));
			}
		}
		
		if (preloadAssets.Count > 0)
		{
			keys = new string[preloadAssets.Count];
			preloadAssets.Keys.CopyTo (keys, 0);
			foreach (string key in keys)
			{
				preloadAssets.Remove(key);
			}
			preloadAssets.Clear();
		}
	}
}
