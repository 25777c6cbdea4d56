/*
 * Drives an animator through idle, level1 and level2 states by win grade. If the animator has a
 * "level" parameter, its value selects the state; otherwise states are played directly by name.
 * Update keeps isPlay in line with the animator, marking play on entering a level state and
 * stopping on returning to idle.
 */
using UnityEngine;

public class DefaultCandleController : WinEffectController
{
	/// <summary>
	/// Values other than None index stateNames; None only means no forced state.
	/// </summary>
	protected enum State
	{
		None = -1,
		Idle,
		Level1,
		Level2
	}

	[SerializeField]
	protected State forcedUsingState;

	protected const string animatorParamName = "level";
	protected bool isExistLevelParam = false;

	[SerializeField]
	protected Animator animator;

	protected readonly string[] stateNames = new string[]{"idle", "level1", "level2" };

	void Awake()
	{
		gameObject.tag = "WinEffect";
	}

	// Use this for initialization
	void Start () {
		if (animator == null)
		{
			animator = GetComponent<Animator>();
		}
		
		//animation
		if (animator != null)
		{
			animator.Play(stateNames[(int)State.Idle], -1, 0);
			AnimatorControllerParameter[] parameters = animator.parameters;
			foreach (AnimatorControllerParameter param in parameters)
			{
				if(param.name == animatorParamName)
				{
					isExistLevelParam = true;
				}
			}
		}
	}


	// Update is called once per frame
	void Update () {
		if (isPlay)
		{
			if (animator.GetCurrentAnimatorStateInfo(0).IsName(stateNames[(int)State.Idle]))
			{
				isPlay = false;
				StopEffect();
			}
		}
		else
		{
			// Catches level states the animator enters without a call here, so their end is still
			// detected.
			if (animator.GetCurrentAnimatorStateInfo(0).IsName(stateNames[(int)State.Level1]) || animator.GetCurrentAnimatorStateInfo(0).IsName(stateNames[(int)State.Level2]))
			{
				isPlay = true;
			}
		}
	}

	State GetState(State defaultState)
	{
		// A forced Level1 or Level2 overrides every grade. Example: with Level2 forced, a candle
		// win also plays level2. None and Idle leave the grade's own default in place.
		return (forcedUsingState == State.None || forcedUsingState == State.Idle) ? defaultState : forcedUsingState;
	}

	protected override void OnCandleEffect()
	{
		PlayAnimation(GetState(State.Level1));
	}

	protected override void OnWinEffect()
	{
		PlayAnimation(GetState(State.Level1));
	}
	
	protected override void OnBigwinEffect()
	{
		PlayAnimation(GetState(State.Level2));
	}
	
	protected override void OnJackpotEffect()
	{
		PlayAnimation(GetState(State.Level2));
	}

	protected override void StopEffect()
	{
		base.StopEffect();
		if(isExistLevelParam)
		{
			animator.SetInteger(animatorParamName, (int)State.Idle);
		}
		else
		{
			animator.Play(stateNames[(int)State.Idle], -1, 0);
		}
	}

	protected virtual void PlayAnimation(State state)
	{
		if (animator == null) return;
		if(isExistLevelParam)
		{
			animator.SetInteger(animatorParamName, (int)state);
		}
		
		// With the parameter, only idle is also played by name; level states are left to the
		// animator's transitions.
		if(state == State.Idle || !isExistLevelParam)
		{
			animator.Play(stateNames[(int)state], -1, 0);
		}
	}
}
