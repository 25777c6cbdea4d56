/*
 * PlayerPrefs kept in an encrypted form: each key is stored under its SHA-256 hash and each value as
 * AES-256 (random IV in front) in Base64. A value that is missing or cannot be read gives the default.
 * The stored keys are listed (hashed) in one more entry, so DeleteAllKey removes only this class's
 * values and leaves other prefs (the SDK's account, the download caches) alone.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

public static class EncryptedPlayerPrefs
{
	static readonly byte[] cryptKey = SHA256.HashData(Encoding.UTF8.GetBytes("EncryptedPlayerPrefs"));
	const string keyList = "EPP_Keys";

	static string Hash(string key)
	{
		return "EPP_" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(key)));
	}

	public static void SetString(string key, string value)
	{
		string hashed = Hash(key);
		string keys = PlayerPrefs.GetString(keyList);
		if (keys.Contains(hashed) == false)
			PlayerPrefs.SetString(keyList, keys + hashed + " ");

		using (Aes aes = Aes.Create())
		{
			aes.Key = cryptKey;
			byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(value ?? ""), aes.IV);
			byte[] data = new byte[aes.IV.Length + cipher.Length];
			aes.IV.CopyTo(data, 0);
			cipher.CopyTo(data, aes.IV.Length);
			PlayerPrefs.SetString(hashed, Convert.ToBase64String(data));
		}
	}

	public static string GetString(string key, string defaultValue = "")
	{
		string stored = PlayerPrefs.GetString(Hash(key));
		if (string.IsNullOrEmpty(stored))
			return defaultValue;

		try
		{
			byte[] data = Convert.FromBase64String(stored);
			using (Aes aes = Aes.Create())
			{
				aes.Key = cryptKey;
				return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
			}
		}
		catch (Exception e)
		{
			Debug.LogWarning("EncryptedPlayerPrefs: unreadable value for " + key + ": " + e.Message);
			return defaultValue;
		}
	}

	public static void SetInt(string key, int value)
	{
		SetString(key, value.ToString(CultureInfo.InvariantCulture));
	}

	public static int GetInt(string key, int defaultValue = 0)
	{
		int value;
		return int.TryParse(GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public static void SetFloat(string key, float value)
	{
		SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
	}

	public static float GetFloat(string key, float defaultValue = 0f)
	{
		float value;
		return float.TryParse(GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public static void DeleteKey(string key)
	{
		string hashed = Hash(key);
		PlayerPrefs.DeleteKey(hashed);
		PlayerPrefs.SetString(keyList, PlayerPrefs.GetString(keyList).Replace(hashed + " ", ""));
	}

	public static void DeleteAllKey()
	{
		foreach (string hashed in PlayerPrefs.GetString(keyList).Split(' ', StringSplitOptions.RemoveEmptyEntries))
			PlayerPrefs.DeleteKey(hashed);
		PlayerPrefs.DeleteKey(keyList);
	}
}
