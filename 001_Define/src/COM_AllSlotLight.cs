/*
 * Pushes the public dotAlpha value onto the attached UITexture, writing it only in frames where it
 * differs from the value last written.
 */
using UnityEngine;

public class COM_AllSlotLight : MonoBehaviour
{
	public float dotAlpha = 0.0f;
	private float lastDotAlpha = 0.0f;
	UITexture textureDot;

	void Awake()
	{
		textureDot = this.GetComponent<UITexture> ();
	}

	void Start ()
	{
	}

	void LateUpdate ()
	{
		if (dotAlpha != lastDotAlpha) {
			lastDotAlpha = dotAlpha;
			textureDot.alpha = dotAlpha;
		}		
	}
}
