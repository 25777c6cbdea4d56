/*
 * Shows each splash texture in inspector order and then loads the Login level. Start queues and
 * hides them all. Each splash fades out and back in on a dark colour, stays 3 seconds, then calls
 * ShowSplash for the next one. An empty queue fades out for 0.2 seconds and loads Login.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class SceneInit : IBaseScene
{
    public UITexture[] splashTextures;

    Queue<UITexture> qTexture = new Queue<UITexture>();

    void Start()
    {
        foreach (var t in splashTextures)
        {
            qTexture.Enqueue(t);
            t.gameObject.SetActive(false);
        }

        ShowSplash();
    }

    private void ShowSplash()
    {
        UITexture t = qTexture.Count > 0 ? qTexture.Dequeue() : null;
        if (t == null)
        {
            StartCoroutine(EnterNextScene());
        }
        else
        {
            _ShowSplash(t);
        }
    }

    private void _ShowSplash(UITexture texture)
    {
        CameraFade.FadeOutIn(Helper.Util.Color(0, 0, 20), 1.0f, 1.0f, delegate ()
        {
            int cnt = splashTextures.Length;
            for (int i = 0; i < cnt; ++i)
            {
                // Inside the fade callback, only the dequeued texture is turned on and all others
                // off.
                splashTextures[i].gameObject.SetActive(splashTextures[i] == texture ? true : false);
            }

            Helper.Util.DelayAction(this, 3.0f, ShowSplash);
        });
    }

    IEnumerator EnterNextScene()
    {
        yield return null;

        CameraFade.FadeOut(Helper.Util.Color(0, 0, 20), 0.2f, true, delegate ()
        {
            UnityEngine.Application.LoadLevel("Login");
        });
    }
}
