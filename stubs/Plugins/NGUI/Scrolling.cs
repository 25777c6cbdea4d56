// Stand-in for NGUI's scrolling and arranging parts (UIScrollView with the virtuals and protected state UIScrollViewEx uses, UIDragScrollView, UICenterOnChild, SpringPanel, UIGrid, UIWrapContent): moves and item callbacks happen at once; bounds and clipping are not computed.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted }
	public enum DragEffect { MomentumAndSpring }
	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public bool restrictWithinPanel = true;
	public bool smoothDragStart = true;
	public bool iOSDragEmulation = true;
	public float momentumAmount = 35f;
	public Vector2 customMovement = new Vector2(1f, 0f);
	public OnDragNotification onDragFinished;
	public UICenterOnChild centerOnChild;

	protected Transform mTrans;
	protected UIPanel mPanel;
	protected Plane mPlane;
	protected Vector3 mLastPos;
	protected bool mPressed;
	protected Vector3 mMomentum;
	protected float mScroll;
	protected bool mCalculatedBounds;
	protected bool mShouldMove;
	protected int mDragID = -10;
	protected Vector2 mDragStartOffset;
	protected bool mDragStarted;

	public UIScrollView() { }

	protected void Awake()
	{
		mTrans = transform;
		mPanel = GetComponent<UIPanel>();
	}

	public UIPanel panel { get { return mPanel; } }
	public virtual Bounds bounds { get { return new Bounds(); } }
	public bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; } }
	public bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted; } }
	protected virtual bool shouldMove { get { return true; } }

	public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical) { return false; }
	public void DisableSpring() { }
	public void ResetPosition() { }
	public void UpdatePosition() { }
	public virtual void Press(bool pressed) { }
	public virtual void Drag() { }

	// The content moves by the offset and the panel's clip region follows it the other way, as a scroll does.
	public virtual void MoveRelative(Vector3 relative)
	{
		mTrans.localPosition += relative;
		if (mPanel == null) return;
		Vector2 co = mPanel.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		mPanel.clipOffset = co;
	}

	public void MoveAbsolute(Vector3 absolute)
	{
		MoveRelative(mTrans.InverseTransformDirection(absolute));
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

public class SpringPanel : MonoBehaviour
{
	// Moves the panel's object to the target position at once and shifts the clip offset with it.
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		Transform t = go.transform;
		Vector3 delta = pos - t.localPosition;
		t.localPosition = pos;
		UIPanel panel = go.GetComponent<UIPanel>();
		if (panel != null)
		{
			Vector2 co = panel.clipOffset;
			co.x -= delta.x;
			co.y -= delta.y;
			panel.clipOffset = co;
		}
		return sp;
	}
}

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public OnCenterCallback onCenter;

	void Start() { Recenter(); }

	// Picks the child nearest to the centre of the parent panel's view and reports it through onCenter; the scroll
	// view above it takes it as its centerOnChild.
	public void Recenter()
	{
		UIScrollView scrollView = GetComponentInParent<UIScrollView>();
		if (scrollView != null) scrollView.centerOnChild = this;
		Transform parent = transform.parent;
		UIPanel panel = parent != null ? parent.GetComponent<UIPanel>() : null;
		Vector2 center = Vector2.zero;
		if (panel != null) center = new Vector2(panel.baseClipRegion.x + panel.clipOffset.x, panel.baseClipRegion.y + panel.clipOffset.y);
		GameObject best = null;
		float bestDist = float.MaxValue;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (!child.gameObject.activeInHierarchy) continue;
			Vector3 p = transform.localPosition + child.localPosition;
			float d = (new Vector2(p.x, p.y) - center).sqrMagnitude;
			if (d < bestDist)
			{
				bestDist = d;
				best = child.gameObject;
			}
		}
		if (best != null && onCenter != null) onCenter(best);
	}
}

public class UIGrid : UIWidgetContainer
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	public bool repositionNow { set { } }

	// The rows the grid lays out: its active children (a switched-off template row stays out).
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++) if (transform.GetChild(i).gameObject.activeSelf) list.Add(transform.GetChild(i));
		return list;
	}

	public void AddChild(Transform trans)
	{
		if (trans != null) trans.parent = transform;
	}

	public bool RemoveChild(Transform t) { return t != null && t.parent == transform; }

	// Lays the rows side by side, one cell apart (NGUI's horizontal arrangement).
	public virtual void Reposition()
	{
		List<Transform> list = GetChildList();
		for (int i = 0; i < list.Count; i++) list[i].localPosition = new Vector3(i * cellWidth, 0f, 0f);
	}
}

public class UIWrapContent : MonoBehaviour
{
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

	public int itemSize = 100;
	public int minIndex;
	public int maxIndex;
	public OnInitializeItem onInitializeItem;

	public void SortBasedOnScrollMovement() { WrapContent(); }
	public void SortAlphabetically() { WrapContent(); }

	// Lines the children up one item apart and asks onInitializeItem to fill each one within [minIndex, maxIndex]
	// (no range when they are equal). Real indices run 0, 1, 2 along a row and 0, -1, -2 down a column, as in NGUI;
	// a negative minIndex marks the list as a column.
	public void WrapContent()
	{
		bool vertical = minIndex < 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			t.localPosition = vertical ? new Vector3(0f, -i * itemSize, 0f) : new Vector3(i * itemSize, 0f, 0f);
			int realIndex = vertical ? -i : i;
			if (onInitializeItem != null && (minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex)))
				onInitializeItem(t.gameObject, i, realIndex);
		}
	}
}
