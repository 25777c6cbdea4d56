/*
 * Starts the bored clip on the assigned Animation in Start; PlayAngry and PlayClap switch that
 * same Animation to the angry or clap clip instead.
 */
using UnityEngine;

public class CrewMemberController : MonoBehaviour
{
    public Animation Ani;

    private string keyAnimAngry = "Slot1Animation_CrewMember_angry";
    private string keyAnimClap = "Slot1Animation_CrewMember_clap";
    private string keyAnimBored = "Slot1Animation_CrewMember_bored";

    private void Start()
    {
        Ani.Play(keyAnimBored);
    }

    public void PlayAngry()
    {
        Ani.Play(keyAnimAngry);
    }

    public void PlayClap()
    {
        Ani.Play(keyAnimClap);
    }
}
