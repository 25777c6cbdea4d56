/*
 * Gives a collider press, drag and click detection by casting the mouse through viewCamera,
 * without any UI event system. A left-button down that hits this collider, with nothing closer
 * along the ray, starts a coroutine. Each frame the coroutine reports world-space drag deltas, and
 * it stops on release. A release without a drag arms a one-shot flag; the next Update then shows
 * IsClickOnce and calls OnClick, which fires FuncOnTouch or FuncOnTouchList. viewCamera must be
 * assigned and a Collider attached before any input arrives.
 */
using UnityEngine;
using System.Collections;

public class ColliderChecker : MonoBehaviour
{
	private BoxCollider _collider;
	public Camera viewCamera;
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
	private bool _isClicking;
	private bool _isClickOnceCheck;
	private bool _isClickOnce;
	private bool _isDrag;
	
	public bool _isActivated;
	public DG_ON_TOUCH FuncOnTouch;
	public DG_ON_TOUCH_LIST FuncOnTouchList;
	public DG_ON_PRESS    FuncOnPress;
	public DG_ON_DRAG     FuncOnDrag;
	
	private bool buttonDown;
	public Vector3 currentMousePos;
	public Vector2 dragDelta;
    
    private string strKey = string.Empty;

	void Awake()
	{
		currentMousePos = Vector3.zero;
	}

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
	
	void Update()
	{
		if (_isEnabled == true)
		{
			if (_isClickOnceCheck == true)
			{
				_isClickOnce = true;
				_isClickOnceCheck = false;
                
                // The click callback fires here, one frame after the release, instead of being
                // delivered by an outside event.
                OnClick();
			}
			else
			{
				_isClickOnce = false;
			}
		}

		// buttonDown stops a second tracking coroutine from starting while one is still running.
		if( buttonDown == false && Input.GetMouseButtonDown( 0 ) )
		{
			Ray ray = viewCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if( GetComponent<Collider>().Raycast( ray, out hit, Mathf.Infinity ) )
			{
				// Occlusion test: a second ray stops 0.01 units short of this collider's hit
				// point, and it must hit nothing. For a hit at distance 5 the test ray is 4.99
				// long, so any collider in front blocks the press.
				if( Physics.Raycast( ray, hit.distance-0.01f ) == false )
				{
					buttonDown = true;
					OnPress( true );
					StartCoroutine( HandleButtonPress( -1 ) );
				}
			}
		}
	}

	IEnumerator HandleButtonPress( int fingerId )
	{
		while( true )
		{
			// The loop ends on button release or when SetRelease cleared buttonDown. In both cases
			// OnPress(false) runs first.
			if( buttonDown == false || Input.GetMouseButton( 0 ) == false )
			{
				bool released = buttonDown == false;
				OnPress( false );
				if( released )
					_isClickOnceCheck = false;
				buttonDown = false;
				break;
			}
			
			Vector3 mousePosition = viewCamera.ScreenToWorldPoint( Input.mousePosition );
			// The delta is the world-space movement since the last frame, or since the press,
			// because OnPress stored the start point. The Vector2 cast drops z. For example,
			// moving from (1,2,0) to (1.5,2,0) gives (0.5,0).
			if( currentMousePos != mousePosition )
			{
				dragDelta = (Vector2) (viewCamera.ScreenToWorldPoint( Input.mousePosition ) - currentMousePos);
				currentMousePos = mousePosition;
				
				OnDrag( dragDelta );
			}
			
			yield return null;
		}
	}
	
	void OnEnable()
	{
		_isEnabled = true;
	}
	
	void OnDisable()
	{
		_isEnabled = false;
		_isClicking = false;
		_isClickOnceCheck = false;
		_isClickOnce = false;
		_isDrag = false;

		dragDelta = Vector2.zero;
	}
	
	void OnPress(bool isPressed)
	{
		_isClicking = isPressed;
		// Recording the position at press gives the first drag delta its baseline.
		currentMousePos = viewCamera.ScreenToWorldPoint( Input.mousePosition );

		if( FuncOnPress != null )
		{
			FuncOnPress( isPressed );
		}
		
		if( isPressed == false )
		{
			if( _isDrag == false )
			{
				_isClickOnceCheck = true;
			}
			
			_isDrag = false;
			dragDelta = Vector2.zero;
		}
	}
	
	void OnClick()
	{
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
		
		if( FuncOnDrag != null )
		{
			FuncOnDrag( delta );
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
	public void SetColliderSize(Vector2 size)
	{
		if( GetCollider() != null )
			GetCollider().size = new Vector3(size.x, size.y, 0.0f);
	}

	public BoxCollider GetCollider()
	{
		if( _collider == null )
			_collider = GetComponent<BoxCollider>();
		return _collider;
	}
    public void SetKey(string key) { strKey = key; }

	/// <summary>
	/// Unlike OnDisable, this leaves _isEnabled set. Clearing buttonDown makes a running coroutine
	/// end on its next frame.
	/// </summary>
	public void SetRelease()
	{
		_isClicking = false;
		_isClickOnceCheck = false;
		_isClickOnce = false;
		buttonDown = false;
		_isDrag = false;
		
		dragDelta = Vector2.zero;
	}
}
