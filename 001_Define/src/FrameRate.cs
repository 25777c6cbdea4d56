/// <summary>
/// Start caches the label on this object once, and Update reads that cached reference every frame
/// afterwards.
/// </summary>
public class FrameRate : UnityEngine.MonoBehaviour {
    private UILabel label;
    private int lastFps;

    public FrameRate()  {
    }

    private void Start() {
        label = GetComponent<UILabel>();
    }

    private void Update() {
        if (label != null) {
            // The cast truncates, so a deltaTime of 0.016 seconds gives 62.5, shown as 62.
            int fps = (int)(1f / UnityEngine.Time.deltaTime);
            // lastFps starts at 0, so the first frame with a nonzero rate always writes the label.
            if (lastFps != fps) {
                lastFps = fps;
                label.text = "fps: " + fps.ToString();
            }
        }
    }
}
