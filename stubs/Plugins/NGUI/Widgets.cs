// Stand-in for NGUI's widgets and panels (UIRect, UIWidget, sprites, textures, labels, UIPanel, UIRoot): they hold their values; layout and drawing do nothing.
using UnityEngine;

public class UIRect : MonoBehaviour
{
	public class AnchorPoint
	{
		public int absolute;
	}

	public AnchorPoint topAnchor = new AnchorPoint();

	float mAlpha = 1f;
	public virtual float alpha { get { return mAlpha; } set { mAlpha = value; } }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public bool autoResizeBoxCollider;

	Color mColor = Color.white;
	int mWidth = 100;
	int mHeight = 100;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int width { get { return mWidth; } set { mWidth = value; } }
	public int height { get { return mHeight; } set { mHeight = value; } }
	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }
	public Pivot pivot { get; set; } = Pivot.Center;
	public int depth { get; set; }
	public virtual Texture mainTexture { get; set; }

	public void SetDimensions(int w, int h) { mWidth = w; mHeight = h; }
	public void ResizeCollider() { }
	public virtual void MakePixelPerfect() { }
}

public class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Filled }

	public float fillAmount { get; set; } = 1f;
	public virtual Type type { get; set; }
}

public class UISprite : UIBasicSprite
{
	public string spriteName { get; set; }
	public override void MakePixelPerfect() { }
}

public class UITexture : UIBasicSprite
{
	public override Texture mainTexture { get; set; }
	public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
	public override void MakePixelPerfect() { }
}

public class UI2DSprite : UIBasicSprite
{
}

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ResizeHeight }

	string mText = "";

	// A label that resizes its height grows one font size per line (Npc.Show pads its text until it is tall enough).
	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; if (overflowMethod == Overflow.ResizeHeight) height = mText.Split('\n').Length * fontSize; }
	}
	public bool multiLine { get; set; } = true;
	public bool applyGradient { get; set; }
	public int fontSize { get; set; } = 16;
	public Overflow overflowMethod { get; set; }
}

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping { None, SoftClip }
}

public class UIPanel : UIRect
{
	public int depth { get; set; }
	public UIDrawCall.Clipping clipping { get; set; }
	public Vector4 baseClipRegion { get; set; }
	public Vector2 clipOffset { get; set; }

	// The clip region moved by the clip offset, as the panel's scrolling leaves it.
	public Vector4 finalClipRegion
	{
		get { Vector4 r = baseClipRegion; return new Vector4(r.x + clipOffset.x, r.y + clipOffset.y, r.z, r.w); }
	}

	public Vector2 GetViewSize()
	{
		return clipping != UIDrawCall.Clipping.None ? new Vector2(baseClipRegion.z, baseClipRegion.w) : NGUITools.screenSize;
	}

	public Vector2 GetWindowSize() { return NGUITools.screenSize; }

	// Nothing is laid out, so content never needs pulling back into the clip region.
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max) { return Vector3.zero; }
}

public class UIRoot : MonoBehaviour
{
	public int activeHeight { get { return Screen.height; } }
}
