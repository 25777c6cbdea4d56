/*
 * Caches the scene's AudioListener in a static field before the base Awake runs.
 */
using UnityEngine;

public class IBaseScene : GameBehaviour
{
    public static AudioListener audioListener = null;

    // Use this for initialization
    protected override void Awake()
    {
        audioListener = FindObjectOfType<AudioListener>();
        base.Awake();
    }
}
