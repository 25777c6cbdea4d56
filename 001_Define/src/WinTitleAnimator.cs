/*
 * Plays a win title animation and lets a mouse release skip it once the Loop state has played
 * through. When the End state finishes, it turns off the particles, asks the slot manager to check
 * free spins and deactivates itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class WinTitleAnimator : MonoBehaviour {

    public Animator anim;
    public ParticleSystem particle;

    bool isPlaying = false;
	int animCount = 0;
	List<string> aniClipName = null;

    public bool IsPlaying
    {
        get { return isPlaying; }
        set { isPlaying = value; }
    }


    // Use this for initialization
    void Start ()
    {
        // The Animator on this object replaces any one assigned in the inspector; without one,
        // Start logs an error and returns with anim unchanged.
        Animator panim = GetComponent<Animator>();

        if (panim == null)
        {
            Debug.LogError("Can't found animation datas : " + gameObject.name);
            return;
        }
		
        anim = panim;

        if (particle == null)
        {
            Transform temp = transform.Find("particle_star");
            if(temp != null)
            {
                particle = temp.GetComponent<ParticleSystem>();
            }
        }
    }
	
	// Update is called once per frame
	void Update ()
	{
        if(Main.Inst.AutoHacked)
        {
            anim.SetBool("IsTouch", true);
        }

        if (Input.GetMouseButtonUp(0))
        {
            // When uiManager reports true from CheckWinTitlePassUI, the release is ignored and the
            // rest of this frame's Update is skipped.
            if (Main.Inst.uiManager != null && Main.Inst.uiManager.CheckWinTitlePassUI() == true)
            {
                return;
            }

			if (anim.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Loop"))
			{
				// normalizedTime above 1 means the Loop state has finished at least one full
				// cycle, e.g. 1.3 is partway into its second pass.
				if (anim.GetCurrentAnimatorStateInfo (0).normalizedTime > 1.0f) {
					anim.SetBool ("IsTouch", true);
				}
			}
        }

		if(anim.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.End"))
		{	
			if (particle != null) {
				particle.enableEmission = false;
			}
			
			// Finishing the End state clears IsPlaying and deactivates the object, which stops
			// Update until it is activated again.
			if(anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f) {
                if(Main.Inst.slotManager != null)
                {
                    Main.Inst.slotManager.CheckFreeSpinForTitleAni();
                }
                IsPlaying = false;
                gameObject.SetActive(false);
            }
		}
	}

    public void Play()
    {
        IsPlaying = true;

        if (particle != null)
        {
            particle.enableEmission = true;
        }
    }

    public void SetTouch(bool bTouch)
    {
        anim.SetBool("IsTouch", bTouch);
    }
}
