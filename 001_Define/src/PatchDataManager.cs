/*
 * Downloads and holds the patch version file that tells where asset bundles live and which CRC
 * each one should match. LoadFromServer fetches the file with either BestHTTP or WWW and retries
 * on failure. On success, Load replaces the header and the per-bundle table before the completion
 * callback runs. BuildDownloadData then turns a bundle name into a download URL and CRC. When the
 * new patch system is on, it picks the texture-compression variant from the GPU vendor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PatchDataManager
{
	/// <summary>
	/// Created on first access to Inst.
	/// </summary>
	private static PatchDataManager _inst = null;
    public static PatchDataManager Inst
    {
        get { if (_inst == null) { _inst = new PatchDataManager(); } return _inst; }
    }

    /// <summary>
    /// version fills [VERSION], and url is the template that BuildDownloadData fills.
    /// </summary>
    public class HEADER
    {
        public int version;
        public string url;
    }

    /// <summary>
    /// crc is used when the new patch system is off; the other fields belong to compression
    /// variants picked by GetBundleCRC.
    /// </summary>
    public class DATA
    {
        public string name;
        public uint crc;
		public uint crc_etc;
		public uint crc_dxt;
		public uint crc_atitc;
		public uint crc_pvrtc;
    }

    private HEADER header = new HEADER();
    private Dictionary<string, DATA> datas = new Dictionary<string, DATA>();

    /// <summary>
    /// Retries are chained by calling this again with retryCount + 1 from inside the finished
    /// coroutine.
    /// </summary>
    public void LoadFromServer(MonoBehaviour com, string url, System.Action callbackComplete, int retryCount = 0)
    {
        Debug.Log("### PatchDataManager: "+url);
        
        if (AppConfig.useHttpPro)
        {
			com.StartCoroutine(_WaitForRequest_HttpPro(com, url, callbackComplete, retryCount));
        }
        else
        {
            com.StartCoroutine(_WaitForRequest_WWW(com, url, callbackComplete, retryCount));
        }

            
    }

    IEnumerator _WaitForRequest_WWW(MonoBehaviour com, string url, System.Action callbackComplete, int retryCount)
    {
        WWW www = new WWW(url);
        yield return www;

        if (www.error != null || www.text.Length == 0)
        {
            Debug.LogWarning(string.Format("Retry: {0} ({1})w", url, retryCount));

            // Attempts run with retryCount 0 through 5, six requests in all, 0.8 seconds apart;
            // when the sixth fails, OnNetworkError fires with 2 and callbackComplete never runs.
            if (retryCount == 5)
            {
                GameBehaviour.Trigger("OnNetworkError", 2);
            }
            else
            {
                yield return new WaitForSeconds(0.8f);
                LoadFromServer(com, url, callbackComplete, retryCount+1);
            }
        }
        else
        {
            if (www.text.Length > 0)
            {
                Debug.Log(www.text);
                this.Load(www.text);
                callbackComplete();
            }
        }
    }

	IEnumerator _WaitForRequest_HttpPro(MonoBehaviour com, string url, System.Action callbackComplete, int retryCount)
    {
        BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(new System.Uri(url), BestHTTP.HTTPMethods.Get);
        request.Send();
        
        // An HTTPRequest can be yielded as a coroutine, which resumes once the request finishes.
        yield return com.StartCoroutine(request);

        BestHTTP.HTTPResponse response = request.Response;

        if (response == null || !response.IsSuccess || response.DataAsText.Length == 0)
        {
            Debug.LogWarning(string.Format("Retry: {0} ({1})p", request.Uri, retryCount));

            if (retryCount == 5)
            {
                GameBehaviour.Trigger("OnNetworkError", 2);
            }
            else
            {
                yield return new WaitForSeconds(0.8f);
                this.LoadFromServer(com, url, callbackComplete, retryCount + 1);
            }
        }
        else
        {
            if (response.DataAsText.Length > 0)
            {
                Debug.Log(response.DataAsText);
                this.Load(response.DataAsText);
                callbackComplete();
            }
        }
    }

    /// <summary>
    /// Replaces the whole table; Add throws if two entries share a name.
    /// </summary>
    public void Load(string jsontext)
    {
        SimpleJSON.JSONNode node = SimpleJSON.JSONNode.Parse(jsontext);
        SimpleJSON.JSONNode header = node["header"];
        SimpleJSON.JSONArray array = node["data"].AsArray;

        this.header.version = header["version"].AsInt;
        this.header.url = header["url"].Value;

        int size = array.Count;
        datas.Clear();
        for (int i = 0; i < size; ++i)
        {
            SimpleJSON.JSONNode node2 = array[i];
            DATA data = new DATA();
            data.name = node2["name"].Value;
            data.crc = Util.toUInt(node2["crc"].Value);
			data.crc_etc = Util.toUInt(node2["crc_etc"].Value);
			data.crc_dxt = Util.toUInt(node2["crc_dxt"].Value);
			data.crc_atitc = Util.toUInt(node2["crc_atitc"].Value);
			data.crc_pvrtc = Util.toUInt(node2["crc_pvrtc"].Value);
            datas.Add(data.name, data);
        }
    }

    /// <summary>
    /// Load must have run first, since header.url starts null. Example: bundleName Slot with slotId
    /// 7 gives slot07; with prefix etc_, [BUNDLENAME] becomes etc_slot07 and the CRC key is
    /// slot07.unity3d. A missing key logs an error and leaves crc 0. The returned data keeps the
    /// original bundleName.
    /// </summary>
    public AssetBundleManager.DOWNLOAD_DATA BuildDownloadData(string bundleName, int slotId = -1)
    {
        string name = bundleName.ToLower();

        if (slotId != -1)
            name = string.Format("{0}{1:00}", name, slotId);

        string url = this.header.url.Replace("[VERSION]", this.header.version.ToString()).Replace("[BUNDLENAME]", GetBundlePrefix()+name);
        uint crc = 0;

        DATA data;
        if (this.datas.TryGetValue(name + ".unity3d", out data))
        {
			crc = GetBundleCRC(data);
        }
        else
        {
            Debug.LogError(string.Format("{0} (slot id: {1}) could not find in version file, use version 1", name, slotId));
        }

        AssetBundleManager.DOWNLOAD_DATA downLoadData = new AssetBundleManager.DOWNLOAD_DATA(bundleName, url, crc);
        return downLoadData;
    }
	
	/// <summary>
	/// Unlisted platforms fall back to aos.
	/// </summary>
	public static string PlatformDirectory()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                return "aos";
            case RuntimePlatform.IPhonePlayer:
                return "ios";
			case RuntimePlatform.WebGLPlayer:
				return "webgl";
			case RuntimePlatform.SamsungTVPlayer:
				return "samsungtv";
            default:
                return "aos";
        }
    }

    /// <summary>
    /// Vendors are tested in this order, so a name with several matches takes the first;
    /// GetBundleCRC repeats the same order so prefix and CRC refer to the same variant.
    /// </summary>
    public static string GetBundlePrefix()
    {
        if (!AppConfig.useNewPatchSystem)
            return string.Empty;

        string deviceVendorLower = SystemInfo.graphicsDeviceVendor.ToLower();
		if (deviceVendorLower.IndexOf("mali") != -1)
            return "etc_";

		if (deviceVendorLower.IndexOf("adreno") != -1)
			return "atitc_";
		
		if (deviceVendorLower.IndexOf("tegra") != -1)
            return "dxt_";
		
		if (deviceVendorLower.IndexOf("powervr") != -1)
			return "pvrtc_";
		
        return "etc_";
    }

	/// <summary>
	/// Falls back to crc_etc for unknown vendors, matching the etc_ prefix.
	/// </summary>
	public static uint GetBundleCRC(DATA data)
	{
		if (!AppConfig.useNewPatchSystem)
			return data.crc;
		
		string deviceVendorLower = SystemInfo.graphicsDeviceVendor.ToLower();
		if (deviceVendorLower.IndexOf("mali") != -1)
			return data.crc_etc;
		
		if (deviceVendorLower.IndexOf("adreno") != -1)
			return data.crc_atitc;
		
		if (deviceVendorLower.IndexOf("tegra") != -1)
			return data.crc_dxt;
		
		if (deviceVendorLower.IndexOf("powervr") != -1)
			return data.crc_pvrtc;
		
		return data.crc_etc;
	}
}
