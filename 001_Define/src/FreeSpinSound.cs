/*
 * Public entry points that each play one free-spin audio clip through AudioCommonManager: the
 * ready cue or a three, two or one count.
 */
using UnityEngine;

public class FreeSpinSound : MonoBehaviour
{
    public void FreespinReady()
    {
        AudioCommonManager.Inst.PlayAudio(AUDIO_ID.FREESPIN_READY);
    }

    public void FreespinThree()
    {
        AudioCommonManager.Inst.PlayAudio(AUDIO_ID.FREESPIN_3);
    }

    public void FreespinTwo()
    {
        AudioCommonManager.Inst.PlayAudio(AUDIO_ID.FREESPIN_2);
    }

    public void FreespinOne()
    {
        AudioCommonManager.Inst.PlayAudio(AUDIO_ID.FREESPIN_1);
    }
}
