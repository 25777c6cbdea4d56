/*
 * Shows star particles while the slot is in free-spin mode. Start finds the top and lower particle
 * systems among the children, turns off their emission and hides them. Update polls the slot
 * manager each frame and calls ShowParticle only when the free-spin flag differs from bShow.
 */
using UnityEngine;

public class FreeSpinParticleController : MonoBehaviour 
{
    UnityEngine.ParticleSystem particleTop;
    UnityEngine.ParticleSystem particleBottom;

    bool bShow = false;

	// Use this for initialization
	void Start ()
    {
        if(particleTop == null)
        {
            particleTop = transform.Find("Star_Particle_Top").GetComponent<UnityEngine.ParticleSystem>();
        }

        if (particleBottom == null)
        {
            particleBottom = transform.Find("Star_Particle_Lower").GetComponent<UnityEngine.ParticleSystem>();
        }

        particleTop.enableEmission = false;
        particleBottom.enableEmission = false;

        particleTop.gameObject.SetActive(false);
        particleBottom.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (Main.Inst.slotManager == null)
            return;

        if(Main.Inst.slotManager.IsFreeSpin() != bShow)
        {
            ShowParticle(Main.Inst.slotManager.IsFreeSpin());
        }
	}

    private void ShowParticle(bool isShow)
    {
        bShow = isShow;

	    if(bShow)
        {
            particleTop.gameObject.SetActive(true);
            particleBottom.gameObject.SetActive(true);
        }

        // Turning off only stops emission and leaves the objects active, so particles already
        // emitted are not removed at once.
        particleTop.enableEmission = bShow;
        particleBottom.enableEmission = bShow;

	}
}
