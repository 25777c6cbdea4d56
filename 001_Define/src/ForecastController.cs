/*
 * Starts the attached win effect as a forecast hint and plays a matching hint sound. Start finds
 * the WinEffectController on the same object and, unless another handler was assigned to OnPlay
 * first, points OnPlay at DefaultOnPlay.
 */
using UnityEngine;

public class ForecastController : MonoBehaviour 
{
    public int forecastId = 0;
    private WinEffectController winEffect = null;

    public System.Action OnPlay = null;

    // Use this for initialization
    void Start () 
    {
        winEffect = GetComponent<WinEffectController>();
        if (winEffect == null)
            Debug.Log("ERRORORORORORORO!");

        if(OnPlay == null)
        {
            OnPlay = DefaultOnPlay;
        }
    }

    public void DefaultOnPlay()
    {
        // An effect that is already running is not restarted and no sound plays; forecastId values
        // other than 1 to 3 play the effect without a sound.
        if (winEffect == null || winEffect.IsPlaying())
            return;

        winEffect.Play();

        switch(forecastId)
        {
            case 1:
                {
                    GameBehaviour.Trigger("OnPlayAudio", AUDIO_TYPE.HINT1);
                }
                break;

            case 2:
                {
                    GameBehaviour.Trigger("OnPlayAudio", AUDIO_TYPE.HINT2);
                }
                break;

            case 3:
                {
                    GameBehaviour.Trigger("OnPlayAudio", AUDIO_TYPE.HINT3);
                }
                break;
        }
    }
}
