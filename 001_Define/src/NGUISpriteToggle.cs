/*
 * Blinks a UISprite by swapping between two sprite names every sec seconds, starting from name1
 * whenever the object is enabled.
 */
using UnityEngine;
using System.Collections;

public class NGUISpriteToggle : MonoBehaviour
{
	public UISprite sprite;
	public string name1;
	public string name2;
	public float sec = 1.0f;

	// Use this for initialization
	void Start()
	{
		// Stopping first keeps a single Tick running when Start and OnEnable both fire on the
		// first activation.
		StopAllCoroutines();
		StartCoroutine(Tick());
	}
	
	void OnEnable()
	{
		StopAllCoroutines();
		StartCoroutine(Tick());
	}

	IEnumerator Tick()
	{
		bool bToggle = true;

		sprite.spriteName = name1;

		while (true)
		{
			yield return new WaitForSeconds(sec);

			bToggle = !bToggle;
			sprite.spriteName = (bToggle)? name1 : name2;
		}
	}
}
