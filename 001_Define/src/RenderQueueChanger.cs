/*
 * Sets the render queue on the renderer's shared material, which affects every renderer using that
 * material.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RenderQueueChanger : MonoBehaviour {
	public int renderQ = 3000;

	int lastRenderQ = -1;

	// Use this for initialization
    void Awake ()
    {
		// Resetting to -1 forces the queue to be written on every Awake, in edit mode too.
		lastRenderQ = -1;
		UpdateRenderQ();
    }
	
	void Update () {
		UpdateRenderQ();
	}

	void UpdateRenderQ()
	{
		if(lastRenderQ != renderQ)
		{
			lastRenderQ = renderQ;
		gameObject.GetComponent<Renderer>().sharedMaterial.renderQueue = renderQ;
	}
	}
}
