/*
 * Receives the end events of UIScrollViewEx; subclasses override both methods, and the defaults
 * only log.
 */
using UnityEngine;

public class UIScrollViewEx_Event : MonoBehaviour {

    public virtual void OnMostBottom()
    {
        Debug.Log("OnMostBottom");
    }

    public virtual void OnMostTop()
    {
        Debug.Log("OnMostTop");
    }
}
