// Stand-in for the Unity engine: assets (Resources, TextAsset, textures, asset bundles, clips) and WWW/WWWForm over HttpClient.
// Missing art is a blank placeholder; a TextAsset comes only from a real file under Application.resourceRoots.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public partial class Resources
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		static readonly string[] s_ImageExt = { ".png", ".jpg", ".jpeg" };

		internal static void ClearCache() { lock (s_Cache) s_Cache.Clear(); }

		// path + any extension under one of the roots; names match ignoring case, as in the engine.
		static string FindFile(string path)
		{
			var parts = path.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) return null;
			foreach (var root in Application.resourceRoots)
			{
				string dir = root;
				for (int i = 0; i < parts.Length - 1 && dir != null; i++)
					dir = Directory.Exists(dir) ? Array.Find(Directory.GetDirectories(dir), d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) : null;
				if (dir == null || !Directory.Exists(dir)) continue;
				var f = Array.Find(Directory.GetFiles(dir), x => !x.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)
					&& string.Equals(Path.GetFileNameWithoutExtension(x), parts[parts.Length - 1], StringComparison.OrdinalIgnoreCase));
				if (f != null) return f;
			}
			return null;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.FullName + ":" + path;
			lock (s_Cache)
			{
				Object cached;
				if (s_Cache.TryGetValue(key, out cached) && cached != null) return cached;
				var o = LoadUncached(path, systemTypeInstance);
				if (o != null) s_Cache[key] = o;
				return o;
			}
		}

		static Object LoadUncached(string path, Type type)
		{
			string file = FindFile(path);
			string name = Path.GetFileName(path);
			if (file != null)
			{
				bool image = Array.IndexOf(s_ImageExt, Path.GetExtension(file).ToLowerInvariant()) >= 0;
				if (image && type.IsAssignableFrom(typeof(Texture2D)))
				{
					var tex = new Texture2D(2, 2) { name = name };
					tex.LoadImage(File.ReadAllBytes(file));
					return tex;
				}
				if (type.IsAssignableFrom(typeof(TextAsset)))
					return new TextAsset(File.ReadAllBytes(file)) { name = name };
			}
			return Placeholder(name, type);
		}

		// A blank object of the asked type (a placeholder prefab for GameObject/Object/components); never a TextAsset.
		internal static Object Placeholder(string name, Type type)
		{
			if (type == typeof(TextAsset)) return null;
			if (type == typeof(Object) || type == typeof(GameObject)) return Engine.NewPlaceholderAsset(name);
			if (typeof(Component).IsAssignableFrom(type)) return Engine.NewPlaceholderAsset(name).GetComponent(type);
			if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
			try { var o = (Object)Activator.CreateInstance(type, true); o.m_Name = name; return o; }
			catch (Exception) { return null; }
		}

		public static ResourceRequest LoadAsync(string path) { return new ResourceRequest { m_Asset = Load(path), m_Done = true }; }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest { m_Asset = Load<T>(path), m_Done = true }; }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_Done = true }; }
	}

	public partial class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;
		public Object asset { get { return m_Asset; } }
	}

	public partial class AssetBundleRequest : AsyncOperation
	{
		internal Object m_Asset;
		public Object asset { get { return m_Asset; } }
	}

	public partial class TextAsset : Object
	{
		byte[] m_Bytes;
		public TextAsset() : this(new byte[0]) { }
		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public byte[] bytes { get { return m_Bytes; } }
		public string text { get { return WWW.DecodeText(m_Bytes); } }
		public override string ToString() { return text; }
	}

	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public partial class Texture : Object
	{
		internal int m_Width, m_Height;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
	}

	// No renderer: a texture holds its size and, when loaded from an image, that image's bytes.
	public partial class Texture2D : Texture
	{
		byte[] m_Png;
		public Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height) { }

		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				m_Width = BigEndian(data, 16); m_Height = BigEndian(data, 20); m_Png = data;
				return true;
			}
			if (data[0] == 0xFF && data[1] == 0xD8)
			{
				for (int i = 2; i + 9 < data.Length;)
				{
					if (data[i] != 0xFF) { i++; continue; }
					byte marker = data[i + 1];
					int len = (data[i + 2] << 8) | data[i + 3];
					if (marker >= 0xC0 && marker <= 0xC3)
					{
						m_Height = (data[i + 5] << 8) | data[i + 6]; m_Width = (data[i + 7] << 8) | data[i + 8]; m_Png = null;
						return true;
					}
					i += 2 + len;
				}
			}
			return false;
		}
		static int BigEndian(byte[] d, int o) { return (d[o] << 24) | (d[o + 1] << 16) | (d[o + 2] << 8) | d[o + 3]; }

		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void ReadPixels(Rect source, int destX, int destY) { m_Png = null; }

		// The loaded PNG, or a blank (transparent) PNG of this size.
		public byte[] EncodeToPNG()
		{
			if (m_Png != null) return m_Png;
			int w = Math.Max(1, m_Width), h = Math.Max(1, m_Height);
			var raw = new byte[(w * 4 + 1) * h];
			var ms = new MemoryStream();
			ms.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
			var ihdr = new byte[13];
			Put(ihdr, 0, w); Put(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 6;
			Chunk(ms, "IHDR", ihdr);
			var z = new MemoryStream();
			using (var zs = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
			Chunk(ms, "IDAT", z.ToArray());
			Chunk(ms, "IEND", new byte[0]);
			return ms.ToArray();
		}
		static void Put(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data)
		{
			var len = new byte[4]; Put(len, 0, data.Length); s.Write(len, 0, 4);
			var td = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type).CopyTo(td, 0); data.CopyTo(td, 4);
			s.Write(td, 0, td.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in td) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1; }
			var c = new byte[4]; Put(c, 0, (int)~crc); s.Write(c, 0, 4);
		}
	}

	public partial class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; }
	}

	public partial class Material : Object
	{
		public int renderQueue { get; set; } = 2000;
	}

	public partial class AudioClip : Object
	{
		public float length { get { return 0f; } }
	}

	public partial class AnimationClip : Object
	{
		public float length { get { return 0f; } }
	}

	// Loads from a bundle hand out placeholders (the project ships no bundle content).
	public partial class AssetBundle : Object
	{
		readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public Object LoadAsset(string name, Type type)
		{
			string key = type.FullName + ":" + name;
			Object o;
			if (m_Loaded.TryGetValue(key, out o) && o != null) return o;
			o = Resources.Placeholder(name, type);
			if (o != null) m_Loaded[key] = o;
			return o;
		}
		public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
		public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
		public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest { m_Asset = LoadAsset(name, type), m_Done = true }; }
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (var o in m_Loaded.Values) Engine.DestroyNow(o);
			m_Loaded.Clear();
			m_Destroyed = true;
		}
	}

	public partial class Caching
	{
		public static bool CleanCache() { return true; }
	}

	public partial class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
		readonly List<Tuple<string, byte[], string, string>> m_Files = new List<Tuple<string, byte[], string, string>>();
		readonly string m_Boundary = "----UnityStandIn" + Guid.NewGuid().ToString("N");

		public WWWForm() { }
		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			m_Files.Add(Tuple.Create(fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
		}

		public Dictionary<string, string> headers
		{
			get
			{
				return new Dictionary<string, string> {
					{ "Content-Type", m_Files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=\"" + m_Boundary + "\"" } };
			}
		}

		public byte[] data
		{
			get
			{
				if (m_Files.Count == 0)
				{
					var sb = new StringBuilder();
					foreach (var f in m_Fields)
					{
						if (sb.Length > 0) sb.Append('&');
						sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
					}
					return Encoding.UTF8.GetBytes(sb.ToString());
				}
				var ms = new MemoryStream();
				Action<string> w = s => { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); };
				foreach (var f in m_Fields)
					w("--" + m_Boundary + "\r\nContent-Type: text/plain; charset=\"utf-8\"\r\nContent-disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
				foreach (var f in m_Files)
				{
					w("--" + m_Boundary + "\r\nContent-Type: " + f.Item4 + "\r\nContent-disposition: form-data; name=\"" + f.Item1 + "\"; filename=\"" + f.Item3 + "\"\r\n\r\n");
					ms.Write(f.Item2, 0, f.Item2.Length);
					w("\r\n");
				}
				w("--" + m_Boundary + "--\r\n");
				return ms.ToArray();
			}
		}
	}

	// A request that runs on HttpClient in the background; it is done when the whole response is in.
	public partial class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient();
		volatile bool m_Done;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		AssetBundle m_Bundle;

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Task.Run(() => Run(postData, headers));
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url); }

		async Task Run(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					m_Bytes = File.ReadAllBytes(new Uri(url).LocalPath);
					return;
				}
				var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null)
				{
					req.Content = new ByteArrayContent(postData);
					req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				if (headers != null)
					foreach (var h in headers)
					{
						if (req.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
						{
							req.Content.Headers.Remove(h.Key);
							req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
						else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				using (var resp = await s_Client.SendAsync(req).ConfigureAwait(false))
				{
					var hs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					hs["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
					foreach (var h in resp.Headers) hs[h.Key] = string.Join(", ", h.Value);
					foreach (var h in resp.Content.Headers) hs[h.Key] = string.Join(", ", h.Value);
					m_Headers = hs;
					m_Bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if ((int)resp.StatusCode >= 400) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_Error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			finally { m_Done = true; }
		}

		internal static string DecodeText(byte[] b)
		{
			if (b == null) return "";
			int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
			return Encoding.UTF8.GetString(b, skip, b.Length - skip);
		}

		public override bool keepWaiting { get { return !m_Done; } }
		public string url { get; private set; }
		public bool isDone { get { return m_Done; } }
		public float progress { get { return m_Done ? 1f : 0f; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public string text { get { return m_Done ? DecodeText(m_Bytes) : ""; } }
		public Dictionary<string, string> responseHeaders { get { return m_Done ? m_Headers : new Dictionary<string, string>(); } }
		public Texture2D texture { get { var t = new Texture2D(2, 2); if (m_Done) t.LoadImage(m_Bytes); return t; } }
		public AssetBundle assetBundle
		{
			get
			{
				if (!m_Done || m_Error != null) return null;
				if (m_Bundle == null) m_Bundle = new AssetBundle { name = Path.GetFileNameWithoutExtension(new Uri(url).AbsolutePath) };
				return m_Bundle;
			}
		}
		public void Dispose() { }
	}
}
