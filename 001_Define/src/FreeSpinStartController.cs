/*
 * Shows the free-spin intro and runs a callback when it ends. Play loads the prefab from its asset
 * bundle, instantiates it and stores the callback. Update then waits until the animator's base
 * layer is in the Idle state, invokes the callback once and destroys the object.
 */
using UnityEngine;
using Holoville.HOTween;
using System;

public class FreeSpinStartController : MonoBehaviour
{
    private bool bFinish = false;
    private Action finish;

    public Animator aniamtor;

    void Start()
    {
        
    }

    void Update()
    {
        // This is checked from the first frame, so an animator that is already in Idle ends the
        // intro at once.
        if(aniamtor.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Idle"))
        {
            bFinish = true;
            if (null != finish)
            {
                finish();
            }
            Destroy(gameObject);
        }
    }

    public static void Play(Action p)
    {
        GameObject prefab = AssetBundleManager.getAsset<GameObject>("AssetBundles/InGame_Common/InGame/FreeSpin", "FreeSpin", "InGame_Common");
        if ( prefab == null)
        {
            Debug.LogError("AssetBundles/Game_Common/Prefab/Popup_FreeSpin.prefab is not exist");
            return;
        }

        GameObject freespin = GameObject.Instantiate(prefab) as GameObject;
        freespin.SetActive(true);
        freespin.transform.localScale = Vector3.one;
        FreeSpinStartController freeSpic = freespin.GetComponent<FreeSpinStartController>();
        freeSpic.finish = p;
    }
}
