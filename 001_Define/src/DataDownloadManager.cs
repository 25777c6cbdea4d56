using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Helper;

public class DataDownloadManager : ISingleton<DataDownloadManager>
{
	private struct DOWNLOAD_INFO 
	{
		public int crc;
		public string url;
	}

	private DOWNLOAD_INFO downloadInfo = new DOWNLOAD_INFO();
	public int downloadCnt = 0;
	public int currentDownloadCnt = 0;
	int[] progress = new int[1];
	Action<bool> callbackComplete = null;

	int currentCRC;

	public void Init(int crc, string url)
	{
		currentCRC = PlayerPrefs.GetInt("_zip_table_crc", 0);
		Debug.Log("### current crc: " + currentCRC);
		downloadInfo.crc = crc;
		downloadInfo.url = url;
	}

	public void Download(MonoBehaviour com, Action<bool> callbackComplete)
	{
		if (currentCRC == downloadInfo.crc)
		{
			Debug.Log(string.Format("### Skipped Download ({0},{1})", currentCRC, downloadInfo.crc));
			callbackComplete(true);
		}
		else
		{
			this.callbackComplete = callbackComplete;
			currentDownloadCnt = 0;
			downloadCnt = 1;

			_Download(com, downloadInfo.url, CallbackDownloadOnce);
		}
	}
	
	public string GetTableAsset(string name)
	{
		var path = Path.Combine(GetTablePath(), name + ".xml");

		if (File.Exists(path) == false)
		{
			// Fail Rollback
			PlayerPrefs.SetInt("_zip_table_crc", 0);
			Debug.LogError(string.Format("[{0}] table is not exists (path: {1})", name, path));	
			return string.Empty;
		}

		return ReadFile(path);
	}

	private void CallbackDownloadOnce(bool result)
	{
		Debug.Log("### Download Once Result: " + result);

		currentDownloadCnt++;

		if(currentDownloadCnt == downloadCnt)
		{
			callbackComplete(result);
		}
	}

	private void _Download(MonoBehaviour com, string url, Action<bool> callbackComplete)
	{
		com.StartCoroutine(_DownloadFromWeb(url , GetTempFile("table.zip"), UnzipTableFile, callbackComplete));
	}

	private IEnumerator _DownloadFromWeb(string url, string filename, Action<string, byte[], Action<bool>> callbackUncompress, Action<bool> callbackComplete)
	{
		Debug.Log("### DataDownloadManager: " + url);
		WWW www = new WWW(url);

		yield return www;

        if (www.error == null)
        {
			callbackUncompress(filename, www.bytes, callbackComplete);		
			www.Dispose();
		}
		else
		{
			Debug.LogWarning(url);
            Debug.LogWarning(www.error);
			
			callbackComplete(false);
		}
	}

    private void UnzipTableFile(string filename, byte[] bytes, Action<bool> callbackComplete)
    {
		DeleteTablePath();
		CreateTablePath();
		
		Debug.Log(string.Format("### UnzipTableFile - {0} bytes", bytes.Length));

		string outDir = GetTablePath(); 
		
		SaveFile(filename, bytes);
		
		int decompress_File_res = lzip.decompress_File(filename, outDir, progress, null, null);
		
		Debug.Log(string.Format("### UnzipTableFile - decompress_File_res = {0}, {1}", decompress_File_res, progress[0]));
		
		if(decompress_File_res != 1)
		{
			Debug.Log("### UnzipTableFile - Failed");
			callbackComplete(false);
		
			return ;
		}

		PlayerPrefs.SetInt("_zip_table_crc", downloadInfo.crc);
		Debug.Log("### UnzipTableFile - Done");

		callbackComplete(true);
	}

    private void SaveFile(string filename, byte[] bytes)
    {
        if (Directory.Exists(filename))
        {
            File.Delete(filename);
        }

        FileStream fs = File.Open(filename, FileMode.Create);
		
        BinaryWriter bw = new BinaryWriter(fs);
        bw.Write(bytes);
        bw.Close();

        fs.Close();
    }

    private string ReadFile(string filename)
    {
        string file = Path.Combine(Application.persistentDataPath, filename);
		
        using (FileStream streamfile = File.OpenRead(file))
        {
            using (StreamReader data = new StreamReader(streamfile))
            {
                string content = data.ReadToEnd();
                return content;
            }
        }
    }

	private string GetDataRootPath()
	{
		string dataPath = Util.pathForDocumentsFile("_data");
		
		if (Directory.Exists(dataPath) == false)
		{
			Directory.CreateDirectory(dataPath);
		}

		return dataPath;
	}

	private string GetTempFile(string name)
	{
		return Path.Combine(BuildTempPath(), name);
	}

	private string BuildTempPath()
	{
		string newPath = Path.Combine(GetDataRootPath(), "_tmp");

		if (Directory.Exists(newPath) == false)
		{
			Directory.CreateDirectory(newPath);
		}

		return newPath;
	}

	private string GetTablePath()
	{
		return Path.Combine(GetDataRootPath(), "table");
	}

	private void CreateTablePath()
	{
		string newPath = GetTablePath();

		if (Directory.Exists(newPath) == false)
		{
			Directory.CreateDirectory(newPath);
		}
	}

	private void DeleteTablePath()
	{
		string path = GetTablePath();
		
		if (Directory.Exists(path))
		{
			Directory.Delete(path, true);
		}
	}
}
