/*
 * Lets a UI click set a shared flag on Main.Inst; Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoHacker : MonoBehaviour
{
    public AutoHacker()
    {
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    public void OnClick()
    {
        // Stays true after one click; nothing here clears it.
        Main.Inst.AutoHacked = true;
    }
}
