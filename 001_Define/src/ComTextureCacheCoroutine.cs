/*
 * Records, on a UITexture's GameObject, the coroutine loading its image and the URL being loaded,
 * so that a newer request can stop the older load. AddCoroutine creates or reuses this component
 * and stops any coroutine it already held. Destroying the component stops the recorded coroutine
 * in OnDestroy, unless RemoveCoroutine cleared the record first.
 */
using UnityEngine;

public class ComTextureCacheCoroutine : MonoBehaviour
{
	public Coroutine coroutine;
	private UITexture texture;
	private string url;
	void Awake()
	{
		texture = GetComponent<UITexture>();
	}

	public void Init(Coroutine coroutine, string url)
	{
		if( this.coroutine != null )
		{
			texture.StopCoroutine(this.coroutine);
		}
		this.coroutine = coroutine;
		this.url = url;
	}

	void OnDestroy()
	{
		if( texture != null && coroutine != null )
		{
			try
			{
				texture.StopCoroutine(coroutine);
			}
			catch (System.Exception ex)
			{
				Debug.LogWarning(ex.ToString());
			}
			coroutine = null;
		}
	}

	public static void AddCoroutine(UITexture com, Coroutine coroutine, string url )
	{
		ComTextureCacheCoroutine _com = com.gameObject.GetComponent<ComTextureCacheCoroutine>();
		if( _com == null )
		{
			_com = com.gameObject.AddComponent<ComTextureCacheCoroutine>();
		}
		_com.Init(coroutine, url);
	}

	public static void StopCoroutine(UITexture com )
	{
		ComTextureCacheCoroutine _com = com.gameObject.GetComponent<ComTextureCacheCoroutine>();
		if( _com != null )
		{
			GameObject.Destroy(_com);
		}
	}

	public static void RemoveCoroutine(UITexture com )
	{
		ComTextureCacheCoroutine _com = com.gameObject.GetComponent<ComTextureCacheCoroutine>();
		if( _com != null )
		{
			// The record is cleared before Destroy so that OnDestroy leaves the coroutine running.
			_com.coroutine = null;
			GameObject.Destroy(_com);
		}
	}

	public static string GetUrl(UITexture com )
	{
		ComTextureCacheCoroutine _com = com.gameObject.GetComponent<ComTextureCacheCoroutine>();
		if( _com != null )
		{
			return _com.url;
		}
		// Returns null when no component is attached to this UITexture.
		return null;
	}
	
}
