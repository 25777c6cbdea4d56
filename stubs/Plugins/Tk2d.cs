// Stand-in for 2D Toolkit (tk2d): sprites, sliced sprites, text meshes, animator, camera and UI mask hold their values; nothing is drawn.
// Its tk2dTileFlags enum is the first-commit file 001_Define/src/tk2dTileFlags.cs.
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
}

public class tk2dBaseSprite : MonoBehaviour
{
	tk2dSpriteDefinition mCurrent = new tk2dSpriteDefinition { name = "" };

	public Color color { get; set; } = Color.white;
	public Vector3 scale { get; set; } = Vector3.one;
	public tk2dSpriteDefinition CurrentSprite { get { return mCurrent; } }

	public void SetSprite(string spriteName) { mCurrent = new tk2dSpriteDefinition { name = spriteName }; }

	public Bounds GetUntrimmedBounds() { return new Bounds(); }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions { get; set; }
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text { get; set; } = "";
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	public float ClipFps { get; set; }
}

public class tk2dCameraSettings
{
	public float orthographicPixelsPerMeter = 20f;   // a camera has a scale (the slot's reels divide by it); 20: SlotController.pixelPerMeter's default
}

public class tk2dCamera : MonoBehaviour
{
	public tk2dCameraSettings CameraSettings { get; } = new tk2dCameraSettings();
}

public class tk2dUIMask : MonoBehaviour
{
	public Vector2 size;

	public void Build() { }
}
