/*
 * Caches UITexture images by URL and shares each download among every UITexture that asks for it.
 * On a hit, Attach shows the cached texture. On a miss, it shows a blank placeholder, marks the
 * entry WAIT, and starts a web load whose callback stores the result as IDLE. Other UITextures
 * that ask for a WAIT entry poll it through WaitLoadTexture. The first use of Inst starts Loop,
 * which calls Purge every second to drop WAIT entries older than five seconds; keys starting with
 * "_" hold the shared placeholders and are skipped by Purge.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TextureCacheManager
{
	/// <summary>
	/// One cache entry. SetTextureCache updates it in place, so a poller holding the object sees
	/// the new status.
	/// </summary>
	class TextureData
	{
		public Status_TextureData status = Status_TextureData.WAIT;
		public Texture2D texture;
		public string url;
		/// <summary>
		/// Used by Purge to measure how long an entry has been WAIT.
		/// </summary>
		public float lastUpdateTime;
	}

	public enum Status_TextureData
	{
        IDLE = 0,
		WAIT,
		CANCEL
	}

	/// <summary>
	/// Keys are URLs, profile resource names, or "_emptytexture_WxH" for placeholders.
	/// </summary>
	Dictionary<string, TextureData> listCache = new Dictionary<string, TextureData>();

	public static TextureCacheManager _Inst = null;
	public static TextureCacheManager Inst
	{
		get
		{
			if( _Inst == null )
			{
				_Inst = new TextureCacheManager();
				StaticComponent static_component = StaticComponent.Create("TextureCacheComponent");
				// Purging runs on the component created here rather than on any UITexture.
				static_component.StartCoroutine(_Inst.Loop());
			}
			return _Inst;
		}
	}

	public void Attach( UITexture com, string url, int width = 280, int height = 280, FilterMode filterMode = FilterMode.Bilinear )
	{
		Attach(null, com, url, width, height, filterMode );
	}
	public void Attach( MonoBehaviour cocom, UITexture com, string url, int width = 280, int height = 280, FilterMode filterMode = FilterMode.Bilinear )
	{
		bool bForceDefault = false;
		
		TextureData texture_data = null;

		// An inactive object gets nothing: no texture, no cache entry and no load.
		if( !com.gameObject.activeSelf )
		{
			Debug.Log("### Skipped Texture Cache : " + url);
			return;
		}

		if( string.IsNullOrEmpty(url) )
		{
			bForceDefault = true;
			// A null or empty URL falls back to this bundled profile image name.
			url = "default_profile_male";
		}
		else if( url == Define.Constant.DefaultFemaleProfilePic || url == Define.Constant.DefaultMaleProfilePic )
		{
			bForceDefault = true;
		}

		if( bForceDefault )
		{
			Helper.LoadingAttacher.DEATTACH( com.gameObject );
			ComTextureCacheCoroutine.RemoveCoroutine( com );

			Texture2D texture = Resources.Load<Texture2D>("Textures/Profile/" + url);
            // noDestroy stops any texture already stored under this key from being destroyed when
            // the entry is overwritten.
            SetTextureCache(url, texture, Status_TextureData.IDLE, true );
			com.mainTexture = texture;
		}
		else
		{
            if (listCache.TryGetValue(url, out texture_data))
            {
                com.mainTexture = texture_data.texture;
                if (texture_data.status == Status_TextureData.WAIT)
                {
                    if (com.isActiveAndEnabled)
                    {
                        Helper.LoadingAttacher.ATTACH(com.gameObject);
                        // Polls the shared entry instead of starting a second download for the
                        // same URL.
                        com.StartCoroutine(WaitLoadTexture(com, texture_data));
                    }
                    else
                    {
                        texture_data.status = Status_TextureData.WAIT;
                    }
                }
                else
                {
                    ComTextureCacheCoroutine.RemoveCoroutine(com);
                    // The cached image is final, so every coroutine on this UITexture is stopped,
                    // including an earlier WaitLoadTexture poll.
                    com.StopAllCoroutines();
                }
                return;
            }

			Texture2D icon = GetEmptyTexture(width, height);
			SetTextureCache( url, icon, Status_TextureData.WAIT, false );
			com.mainTexture = icon;
			Helper.LoadingAttacher.ATTACH( com.gameObject );

			// Destroying a tracking component left on this UITexture makes its OnDestroy stop the
			// load that component recorded.
			ComTextureCacheCoroutine.StopCoroutine( com );
            Coroutine coroutine =  Util.LoadImageFromWeb(cocom == null ? Main.Inst : cocom, url, ( Texture2D _texture ) =>
            {
                if( _texture != null )
                {
                    Debug.Log(string.Format("### TextureCache: {0}", url));
                    _texture.filterMode = FilterMode.Bilinear;
					com.mainTexture = _texture;
                    SetTextureCache(url, _texture, Status_TextureData.IDLE, false );
					// The requested filterMode is applied last, after the Bilinear default set
					// above.
					com.mainTexture.filterMode = filterMode;
                }
                else
                {
                    // On failure the entry stays WAIT with its placeholder, so Purge removes it
                    // after five seconds and a later Attach downloads the image again.
                    Debug.LogWarning("Texture is NULL");
                }
                Helper.LoadingAttacher.DEATTACH( com.gameObject );
				ComTextureCacheCoroutine.RemoveCoroutine( com );
            }, AppConfig.useHttpPro );
			ComTextureCacheCoroutine.AddCoroutine( com, coroutine, url);
		}
	}

	public void Attach( UITexture com, string url, Vector2 size, FilterMode filterMode = FilterMode.Bilinear )
	{
		// Sizes are truncated, so 120.9 by 80.5 gives a 120 by 80 placeholder.
		Attach( com, url, (int)size.x, (int)size.y , filterMode  );
	}

	IEnumerator WaitLoadTexture( UITexture com, TextureData textureData )
	{
		while( true )
		{
			yield return new WaitForSeconds(0.1f);
			TextureData current = null;
			// Stops if the entry was purged or replaced, which leaves the placeholder on screen.
			if( !listCache.TryGetValue( textureData.url, out current ) || current != textureData )
			{
				Helper.LoadingAttacher.DEATTACH( com.gameObject );
				break;
			}
			if( textureData.status == Status_TextureData.IDLE  )
			{
				try
				{
					com.mainTexture = textureData.texture;
				}
				catch( System.Exception e )
				{
					Debug.Log(e);
				}
				Helper.LoadingAttacher.DEATTACH( com.gameObject );
				break;
			}
		}
	}

	IEnumerator Loop()
	{
        // Delays the first Purge by one frame.
        yield return null;
        while(true)
		{
			Purge();
            yield return new WaitForSeconds(1.0f);
		}
	}

	private Texture2D GetEmptyTexture(int width, int height)
	{
		TextureData texture_data = null;
		// One blank texture per size is shared by every waiting UITexture; for 280 by 280 the key
		// is "_emptytexture_280x280".
		string key = string.Format("_emptytexture_{0}x{1}",width,height);
		if( listCache.TryGetValue(key, out texture_data) )
		{
			return texture_data.texture;
		}
		texture_data = new TextureData();
		texture_data.status = Status_TextureData.IDLE;
		texture_data.texture = new Texture2D( width , height , TextureFormat.ARGB32, false );
		listCache.Add(key, texture_data);
		return texture_data.texture;
	}

	public void SetTextureCache( string url, Texture2D texture, Status_TextureData status = Status_TextureData.IDLE, bool noDestroy = false )
	{
		if( listCache.ContainsKey( url ) )
		{
			TextureData texture_data = listCache[url];
			// Only IDLE textures are destroyed, and only after one second, because a WAIT entry
			// holds the shared placeholder.
			if( texture_data.status == Status_TextureData.IDLE && !noDestroy  )
			{
				if( texture_data.texture != null )
				{
					try
					{
						GameObject.Destroy( texture_data.texture, 1 );
					}
					catch( System.Exception ex )
					{
						Debug.LogWarning(ex.ToString());
					}
					texture_data.texture = null;
				}
			}

			texture_data.status = status;
			texture_data.texture = texture;
			texture_data.url = url;
			// Refreshing the time restarts the five-second WAIT window that Purge checks.
			texture_data.lastUpdateTime = Time.realtimeSinceStartup;
		}
		else
		{
			TextureData texture_data = new TextureData();
			texture_data.status = status;
			texture_data.texture = texture;
			texture_data.url = url;
			texture_data.lastUpdateTime = Time.realtimeSinceStartup;
			listCache.Add( url, texture_data );
		}
	}

    public void RemoveCache( string url, bool isDirect = false )
    {
        TextureData texture_data = null;
        if (listCache.TryGetValue(url, out texture_data))
        {
            // WAIT entries hold the shared placeholder, so only IDLE textures are destroyed;
            // isDirect skips the one-second delay. The entry is removed in every case.
            if (texture_data.status == Status_TextureData.IDLE)
            {
                // Destroy
                if (isDirect)
                {
                    GameObject.Destroy( texture_data.texture );
                }
                else
                {
                    GameObject.Destroy( texture_data.texture, 1 );
                }
            }
            listCache.Remove(url);
        }
    }

	public void Purge( bool bForce = false )
	{
		// The keys are copied first because removing from the dictionary while enumerating its
		// Keys throws.
		string[] listKey = new string[listCache.Count];
		listCache.Keys.CopyTo(listKey, 0);

		int iMax = listKey.Length;
		for( int i = 0; i < iMax; i++ )
		{
			string key = listKey[i];

			if( string.IsNullOrEmpty(key) ) continue;
			if( key.Substring(0,1) == "_" ) continue; // empty texture
			
			// bForce drops every WAIT entry; otherwise only entries older than five seconds go,
			// such as one set at 10.0 and checked at 15.5. IDLE entries are never removed here.
			if( listCache[key].status == Status_TextureData.WAIT && bForce )
			{
				listCache.Remove(key);
			}
			else if( listCache[key].status == Status_TextureData.WAIT && ( Time.realtimeSinceStartup - listCache[key].lastUpdateTime > 5.0f ) )
			{
				listCache.Remove(key);
			}
		}
	}

	public void PurgeSingle( string url )
	{
		TextureData texture_data;
		if( listCache.TryGetValue( url, out texture_data ) )
		{
			// Only WAIT entries are removed, and their texture is not destroyed.
			if( texture_data.status == Status_TextureData.WAIT )
			{
				texture_data.texture = null;
				listCache.Remove( url );
			}
		}
	}
      
    public void RemoveAssetBundleTexture()
    {
        // Collects the "_" placeholder keys first so that the dictionary is not changed during
        // enumeration; their textures are dropped, not destroyed.
        List<string> removeKeys = new List<string>();
        foreach (string key in listCache.Keys)
        {
            if (string.IsNullOrEmpty(key))
                continue;

			if( key.Substring(0,1) == "_" )
			{
				removeKeys.Add( key );
			}
        }

        foreach( string key in removeKeys )
		{
			listCache[key].texture = null;
			listCache.Remove(key);
		}
    }
}
