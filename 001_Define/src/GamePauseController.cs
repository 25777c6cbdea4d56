/*
 * Sends the player back to the Login scene after the app has been in the background for more than
 * a day, unless Lock is in effect.
 */
using UnityEngine;

public class GamePauseController : MonoBehaviour 
{
    static bool isLock = false;

    public static void Lock()
    {
        isLock = true;
    }

    public static void Unlock()
    {
        isLock = false;
    }

    enum MODE_PAUSE
    {
        NONE,
        PAUSE,
        NOPAUSE
    }

    private MODE_PAUSE lastPause;
    private float lastPauseSec;

    void OnApplicationPause(bool pauseStatus)
    {
        NetComponent.ResetRequestStartTime();

        MODE_PAUSE pause = pauseStatus ? MODE_PAUSE.PAUSE : MODE_PAUSE.NOPAUSE;

        // Repeated events of the same kind are ignored, and a resume that arrives before any pause
        // has been seen is dropped without being recorded.
        if (pause == lastPause)
            return;

        if(lastPause == MODE_PAUSE.NONE && pause == MODE_PAUSE.NOPAUSE)
        {
            return;
        }

        lastPause = pause;

        if (pause == MODE_PAUSE.PAUSE)
            lastPauseSec = Time.realtimeSinceStartup;

        else if (pause == MODE_PAUSE.NOPAUSE)
        {
            float now = Time.realtimeSinceStartup;
            float delta = now - lastPauseSec;

            if (!isLock)
            {
                // 86400 seconds is 24 hours; pausing at 100 s and resuming at 90000 s gives a
                // delta of 89900, which reloads Login.
                if (delta > 86400f)
                {
                    Main.Inst.LoadScene("Login");
                }
            }

            lastPauseSec = Time.realtimeSinceStartup;
        }
    }
}
