// Stand-in for the lzip native zip plug-in: decompress_File extracts a zip archive for real over System.IO.Compression.
// It answers 1 on success and -1 on failure, and leaves the archive's entry count in progress[0].
using System;
using System.IO.Compression;

#pragma warning disable CS8981 // the plug-in's own lower-case class name
public class lzip
{
	public static int decompress_File(string zipArchive, string outPath, int[] progress, byte[] FileBuffer = null, int[] proc = null)
	{
		try
		{
			ZipFile.ExtractToDirectory(zipArchive, outPath, true);
			using (ZipArchive zip = ZipFile.OpenRead(zipArchive))
				if (progress != null && progress.Length > 0) progress[0] = zip.Entries.Count;
			return 1;
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogWarning("lzip: " + e.Message);
			return -1;
		}
	}
}
