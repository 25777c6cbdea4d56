/*
 * Hidden panel of the login screen. It registers itself while it exists (Inst is null otherwise) and
 * is switched on from outside, e.g. when the platform reports maintenance.
 */
using UnityEngine;

public class LoginHiddenController : MonoBehaviour
{
	public static LoginHiddenController Inst = null;

	void Awake()
	{
		Inst = this;
	}

	void OnDestroy()
	{
		if (Inst == this)
			Inst = null;
	}

	public void SetActivate(bool activate)
	{
		gameObject.SetActive(activate);
	}
}
