/*
 * Caches the tk2dTextMesh on this object and reads the game manager's current free-spin count
 * once, when it starts.
 */
using UnityEngine;
using Holoville.HOTween;

public class FreeSpinNumController : MonoBehaviour
{
    private int freeSpinNum;
    private tk2dTextMesh textMesh;

	// Use this for initialization
	void Start()
    {
	    textMesh = GetComponent< tk2dTextMesh >();

        if (textMesh == null)
        {
            Debug.LogError("Why?");
        }

        freeSpinNum = Main.Inst.gameManager.freespinNum;
	}
}
