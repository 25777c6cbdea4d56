/*
 * Adds the splash prefab as a child, plays its animation, and loads the Login scene when the
 * animation's static end event fires.
 */
using UnityEngine;
using UnityEngine.UI;

public class SplashTest : MonoBehaviour
{
    public GameObject SplashPrefab ;

    public SceneLogin loginScene ;
    public UISprite sprBackground;

    void Start ()
    {
        var ins = NGUITools.AddChild(this.gameObject, SplashPrefab);
        if ( ins != null)
        {
            DRADAFEN_SplashAnmation anim = ins.GetComponent<DRADAFEN_SplashAnmation>();
            if ( anim != null)
            {
                // Subscribed before StartSplash so the end event cannot be missed.
                DRADAFEN_SplashAnmation.OnActionSplashEnd += ActionAnimationEnd;

                anim.StartSplash();
            }
        }
    }

    void    ActionAnimationEnd()
    {
        Debug.Log("스플래시 애니메이션 종료");
        Application.LoadLevel("Login");
    }
}
