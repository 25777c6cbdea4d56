/*
 * Plays an experience-gain effect from a shared particle object. Awake stores the instance in a
 * static field, hides the object and finds its five jewel particle systems by child name. The xp
 * amount picks an emission level, the object is shown for two seconds, and the end marker bounces
 * three times with a sound. A second path clones the object per particle and waits until a shared
 * counter drops back to zero.
 */
using UnityEngine;
using System.Collections;

public class EarnXPController : MonoBehaviour {

	public Transform StartTransform;
	public Transform EndTransform;
	public GameObject XPObject;
	static EarnXPController Inst = null;

	private ParticleSystem jewel1;
	private ParticleSystem jewel2;
	private ParticleSystem jewel3;
	private ParticleSystem jewel4;
	private ParticleSystem jewelShiny;

	public float emiCnt1 = 5;
	public float emiCnt2 = 3;
	public float emiCnt3 = 3;
	public float emiCnt4 = 5;
	public float emiCntShiny = 15;

	void Awake()
	{
		Inst = this;

		XPObject.SetActive(false);
		jewel1 = XPObject.transform.Find("Jewel1").GetComponent<ParticleSystem>();
		jewel2 = XPObject.transform.Find("Jewel2").GetComponent<ParticleSystem>();
		jewel3 = XPObject.transform.Find("Jewel3").GetComponent<ParticleSystem>();
		jewel4 = XPObject.transform.Find("Jewel4").GetComponent<ParticleSystem>();
		jewelShiny = XPObject.transform.Find("JewelShiny").GetComponent<ParticleSystem>();
	}

	public static void Play(int id)
	{
		DB_Slot slot = ISingleton<DBManager>.Inst.GetTable("slot").Mapping<DB_Slot>(id);

	}

	private void Play_Effect_EarnXp(int xp)
	{
		float[] rates = { 3f, 2f, 2f, 3f, 3f*4 };
		float[] rates_max = { 22f, 12f, 12f, 22f, 110f };

		// Buckets xp into levels 0 to 7. The level over 7 interpolates each emitter from its base
		// rate to its max rate. Example: xp 12 gives level 5, about 0.714, so jewel1 emits 3 +
		// 0.714 * 19, about 16.6.
		int n = 0;
		if(xp <= 2)
		{
			n = 0;
		}
		else if(xp <= 4)
		{
			n = 1;
		}
		else if(xp <= 6)
		{
			n = 2;
		}
		else if(xp <= 8)
		{
			n = 3;
		}
		else if(xp <= 10)
		{
			n = 4;
		}
		else if(xp <= 15)
		{
			n = 5;
		}
		else if(xp <= 20)
		{
			n = 6;
		}
		else
		{
			n = 7;
		}

		float rate = (float)n / 7f;

		jewel1.emissionRate = rates[0] + rate * ( rates_max[0] - rates[0] );
		jewel2.emissionRate = rates[1] + rate * ( rates_max[1] - rates[1] );
		jewel3.emissionRate = rates[2] + rate * ( rates_max[2] - rates[2] );
		jewel4.emissionRate = rates[3] + rate * ( rates_max[3] - rates[3] );
		jewelShiny.emissionRate = rates[4] + rate * ( rates_max[4] - rates[4] );

		XPObject.SetActive(true);
		Helper.Util.DelayAction<MonoBehaviour>(this, 2f, () => {
			XPObject.SetActive(false);
			return;
		});

		StartCoroutine(PlayBounds());
	}

	void PlaySound()
	{
		AudioCommonManager.Inst.PlayAudio( AUDIO_ID.GET_EXP);
	}

	IEnumerator PlayBounds()
	{
		// The first bounce starts one second after the particles appear, then three bounces follow
		// 0.2 s apart, each with its own sound.
		yield return new WaitForSeconds( 1f );
		for(int i=0; i<3; i++)
		{
			COM_ScaleBound.Play(EndTransform.gameObject, 0.1f, 1.5f, 2, PlaySound);
			yield return new WaitForSeconds( 0.2f );
		}
	}

	IEnumerator _Play_Effect_EarnXp(int xp)
	{
		float[] sz = { 0.5f, 0.6f, 0.7f };
		Debug.Log("xp="+xp);
		// Spawns xp/3 groups, clamped to 1..100, each with three clones at 0.5, 0.6 and 0.7 size.
		// Example: xp 30 gives 10 groups and 30 clones.
		int cnt = Mathf.Min(100, Mathf.Max(1, xp/3));
		int cnt_sz = sz.Length;
		for(int n=0; n<cnt; n++)
		{
			for(int i=0; i<cnt_sz; i++)
			{
				GameObject obj = Instantiate(XPObject) as GameObject;
				obj.transform.parent = XPObject.transform.parent;
				obj.transform.localScale = Vector3.one;
				COM_EarnXP xpobj = obj.GetComponent<COM_EarnXP>();
				xpobj.Init(StartTransform.position, EndTransform.position, sz[i]);
				obj.SetActive(true);

				COM_EarnXP.COUNT++;
			}
		}

		// The coroutine ends only after every clone has lowered COM_EarnXP.COUNT back to zero,
		// checked every 0.1 s.
		while(COM_EarnXP.COUNT > 0)
		{
			yield return new WaitForSeconds(0.1f);
		}

	}
}
