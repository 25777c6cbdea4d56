// Stand-in for the Unity engine: engine members the game's own missing classes call (no device: no key is pressed).
namespace UnityEngine
{
	public partial class Input
	{
		public static bool GetKeyDown(string name) { return false; }
	}

	// No image decoder: a texture's pixels are those last set on it, else blank (transparent).
	public partial class Texture2D
	{
		Color[] m_Pixels;
		public Color[] GetPixels() { return m_Pixels != null ? (Color[])m_Pixels.Clone() : new Color[m_Width * m_Height]; }
		public void SetPixels(Color[] colors) { m_Pixels = (Color[])colors.Clone(); }
	}
}
