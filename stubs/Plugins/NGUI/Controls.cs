// Stand-in for NGUI's controls (buttons, toggles, progress bars and sliders, inputs, event listeners): their state and event lists work for real; a touch reaches them as the OnClick message.
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIButtonColor : UIWidgetContainer
{
	public enum State { Normal, Pressed, Disabled }

	public GameObject tweenTarget;
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	State mState = State.Normal;
	public State state { get { return mState; } }
	public Color defaultColor { get; set; } = Color.white;

	bool mIsEnabled = true;
	public virtual bool isEnabled { get { return enabled && mIsEnabled; } set { mIsEnabled = value; } }

	public virtual void SetState(State state, bool immediate) { mState = state; }

	protected virtual void OnHover(bool isOver) { }
}

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	public string normalSprite { get; set; }

	public override bool isEnabled
	{
		get { return base.isEnabled; }
		set { base.isEnabled = value; SetState(value ? State.Normal : State.Disabled, false); }
	}

	// NGUI's UICamera sends OnClick to the touched object; an enabled button then runs its onClick list.
	protected void OnClick()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}

public class UIToggle : UIWidgetContainer
{
	// The toggle whose onChange list is running.
	public static UIToggle current;

	public UIWidget activeSprite;
	public bool startsActive;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive;
	bool mStarted;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set { Set(value); }
	}

	protected void Start()
	{
		if (mStarted) return;
		mStarted = true;
		mIsActive = startsActive;
		if (activeSprite != null) activeSprite.alpha = mIsActive ? 1f : 0f;
	}

	// Before Start the new state only becomes the starting state; afterwards a change runs onChange with current set to this toggle.
	public void Set(bool state)
	{
		if (!mStarted)
		{
			startsActive = state;
			return;
		}
		if (mIsActive == state) return;
		mIsActive = state;
		if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
		UIToggle prev = current;
		current = this;
		EventDelegate.Execute(onChange);
		current = prev;
	}

	// A touch on a toggle turns it over.
	protected void OnClick()
	{
		if (enabled) value = !value;
	}
}

public class UIProgressBar : UIWidgetContainer
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UISlider : UIProgressBar
{
}

public class UIInput : MonoBehaviour
{
	public UILabel label;

	string mValue = "";

	// The typed text; the label shows it as NGUI's input does.
	public string value
	{
		get { return mValue; }
		set
		{
			mValue = value ?? "";
			if (label != null) label.text = mValue;
		}
	}

	public bool isSelected { get; set; }
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);

	public VoidDelegate onClick;

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}

	protected void OnClick()
	{
		if (onClick != null) onClick(gameObject);
	}
}
