// The engine host's part for a missing prefab's animator controller and clips (the engine stand-in's Animator only
// holds the state played): once `param` is set the animator goes to `state` (the controller's transition), and once
// `state` plays, the clip's end event `method` is sent to the object and the animator steps on to `next` (the
// state's exit transition).
using UnityEngine;

public class AnimatorStandIn : MonoBehaviour
{
	public string param, state, method, next;
	bool sent;

	void Update()
	{
		var animator = GetComponentInChildren<Animator>(true);
		if (animator == null)
			return;
		bool inState = animator.GetCurrentAnimatorStateInfo(0).IsName(state);
		if (param != null && animator.GetBool(param) && !inState)
			animator.Play(state);
		if (method != null && inState && !sent)
		{
			sent = true;
			SendMessage(method);
		}
		if (next != null && inState)
			animator.Play(next);
	}
}
