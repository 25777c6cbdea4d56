/*
 * Turns NGUI's touch messages on this object (hover, press, click, drag) into flags that can be
 * polled and into delegate callbacks. Releasing a press without a drag arms a one-shot flag, and
 * Update turns it into IsClickOnce for a single frame. The public getters read false whenever
 * _isEnabled is cleared, which happens in OnDisable and in SetRelease; only OnEnable sets it
 * again.
 */
using UnityEngine;

public class ColliderCheckerForNGUI : MonoBehaviour
{
	private BoxCollider _collider;
	public bool IsClicking { get {
			return _isEnabled && _isClicking;
		} }
	public bool IsClickOnce { get {
			return _isEnabled && _isClickOnce;
		} }
	public bool IsDrag { get {
			return _isEnabled && _isDrag;
		} }

	private bool _isEnabled;
	private bool _isHover;
	private bool _isClicking;
	private bool _isClickOnceCheck;
	private bool _isClickOnce;
	private bool _isDrag;
	
	public bool _isActivated;
	public DG_ON_TOUCH FuncOnTouch;
	public DG_ON_TOUCH_LIST FuncOnTouchList;
	public DG_ON_PRESS    FuncOnPress;
	public DG_ON_DRAG     FuncOnDrag;
	
	public Vector2 dragDelta;
    
    private string strKey = string.Empty;

	public bool IsEnable
	{
		get
		{
			if( GetCollider() == null )
				return false;
			return GetCollider().enabled;
		}
		set
		{
			if( GetCollider() != null )
				GetCollider().enabled = value;
		}
	}
	
	/// <summary>
	/// The release arms _isClickOnceCheck. The next Update raises _isClickOnce and the Update after
	/// that lowers it, so pollers see IsClickOnce for exactly one frame.
	/// </summary>
	void Update()
	{
		if (_isEnabled == true)
		{
			if (_isClickOnceCheck == true)
			{
				_isClickOnce = true;
				_isClickOnceCheck = false;
			}
			else
			{
				_isClickOnce = false;
			}
		}
	}

	void OnEnable()
	{
		_isEnabled = true;
	}
	
	void OnDisable()
	{
		_isEnabled = false;
		_isHover = false;
		_isClicking = false;
		_isClickOnceCheck = false;
		_isClickOnce = false;
		_isDrag = false;
		
		dragDelta = Vector2.zero;
	}

	void OnHover(bool isOver)
	{
		if (isOver)
		{
			_isHover = true;
		}
		else
		{
			_isHover = false;
			// Moving off the collider cancels IsClicking even if the finger is still down.
			_isClicking = false;
		}
	}
	
	void OnPress(bool isPressed)
	{
        _isClicking = isPressed;

		if (FuncOnPress != null)
		{
			FuncOnPress(isPressed);
		}
		
		// A release counts as a click only if no OnDrag arrived during the press. The drag state
		// is reset either way.
		if (isPressed == false)
		{
			if (_isDrag == false)
			{
				_isClickOnceCheck = true;
			}
			
			_isDrag = false;
			dragDelta = Vector2.zero;
		}
	}
	
	void OnClick()
	{
        // Once SetKey has stored a non-empty key, clicks go to FuncOnTouchList with that key and
        // FuncOnTouch never fires.
        if (strKey != string.Empty)
        {
            if (FuncOnTouchList != null)
                FuncOnTouchList(strKey);
        }
        else
        {
            if (FuncOnTouch != null)
                FuncOnTouch();
        }
	}
	
	void OnDrag(Vector2 delta)
	{
		_isDrag = true;
		this.dragDelta = delta;
		
		if (FuncOnDrag != null)
		{
			FuncOnDrag(delta);
		}
	}

	public Vector3 GetColliderCenter()
	{
		if( GetCollider() != null )
			return GetCollider().center;
		return Vector3.zero;
	}
	public void SetColliderCenter(Vector3 center)
	{
		if( GetCollider() != null )
			GetCollider().center = center;
	}
	public Vector3 GetColliderSize()
	{
		if( GetCollider() != null )
			return GetCollider().size;
		return Vector3.zero;
	}
	/// <summary>
	/// Depth is forced to 0, so the collider is a flat rectangle.
	/// </summary>
	public void SetColliderSize(Vector2 size)
	{
		if( GetCollider() != null )
			GetCollider().size = new Vector3(size.x, size.y, 0.0f);
	}

    /// <summary>
    /// Looked up once and cached. It stays null when the object has no BoxCollider, and every
    /// accessor then falls back to a no-op or zero.
    /// </summary>
    public BoxCollider GetCollider()
	{
		if( _collider == null )
			_collider = GetComponent<BoxCollider>();
		return _collider;
	}
    public void SetKey(string key) { strKey = key; }
    
	public void SetRelease()
	{
		_isEnabled = false;
		_isHover = false;
		_isClicking = false;
		_isClickOnceCheck = false;
		_isClickOnce = false;
		_isDrag = false;
		
		dragDelta = Vector2.zero;
	}
}
