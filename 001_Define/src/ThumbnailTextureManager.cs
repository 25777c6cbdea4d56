/*
 * Caches thumbnail textures by URL with no expiry. On a miss, Attach shows a shared blank
 * placeholder with a loading indicator and stores the downloaded texture once it arrives.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThumbnailTextureManager
{
	Dictionary<string, Texture2D> List = new Dictionary<string, Texture2D>();

	public static ThumbnailTextureManager _Inst = null;
	public static ThumbnailTextureManager Inst
	{
		get
		{
			if( _Inst == null )
			{
				_Inst = new ThumbnailTextureManager();
			}
			return _Inst;
		}
	}

	public void Attach( UITexture com, string url, int width = 200, int height = 160 )
	{
		Texture2D temp = null;
		if( List.TryGetValue( url, out temp) )
		{
			com.mainTexture = temp;
			return;
		}

		// Nothing is cached until the download ends, so repeated misses for one URL each start
		// their own download.
		com.mainTexture = GetEmptyTexture(width, height);
		Helper.LoadingAttacher.ATTACH( com.gameObject );

		Util.LoadImageFromWeb(Main.GetInstance(), url, ( Texture2D _texture ) =>
		{
			if( _texture != null )
			{
				AddTextureCache(url, _texture);
			}
			// After a failed load the UITexture is set to null and nothing is cached, so the next
			// Attach tries again.
			com.mainTexture = _texture;
			Helper.LoadingAttacher.DEATTACH( com.gameObject );
		}, AppConfig.useHttpPro );
	}

	private Texture2D GetEmptyTexture(int width, int height)
	{
		Texture2D temp = null;
		string key = string.Format("_emptytexture_{0}x{1}",width,height);
		if( List.TryGetValue(key, out temp) )
		{
			return temp;
		}
		temp = new Texture2D( width , height , TextureFormat.ARGB32, false );
		List.Add(key, temp);
		return temp;
	}

	private void AddTextureCache( string url, Texture2D texture )
	{
		// A replaced texture is dropped from the cache but not destroyed.
		if( List.ContainsKey( url ) )
		{
			List[url] = null;
			List[url] = texture;
		}
		else
		{
			List.Add( url, texture );
		}
	}
}
