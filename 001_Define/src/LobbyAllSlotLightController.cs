/*
 * Plays a staggered light animation. Awake caches the Animators on the children AllSlot_Light_01
 * to AllSlot_Light_58, and Start launches a coroutine that plays "play" on each one in order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LobbyAllSlotLightController : MonoBehaviour {

    Animator[] lightObjects = null;
    int lightCount = 58;

    void Awake()
    {
        Transform _light = this.gameObject.transform;
        lightObjects = new Animator[lightCount];
        for (int i = 0; i < lightCount; ++i)
        {
            lightObjects[i] = _light.FindChild(string.Format("AllSlot_Light_{0:00}", (i + 1))).gameObject.GetComponent<Animator>();
            lightObjects[i].gameObject.SetActive(true);
        }
    }

	void Start () {
        if (lightCount > 0)
            StartCoroutine(Init());
    }

    IEnumerator Init()
    {
        yield return null;

        // Spreads the starts over 1.5 seconds, so with 58 lights each step waits about 0.026
        // seconds.
        float tick = 1.5f / lightCount;
        for (int i = 0; i < lightCount; ++i)
        {
            lightObjects[i].Play("play");
            yield return new WaitForSeconds(tick);
        }
    }
}
