using System;
using UnityEngine;

namespace Lib
{
	/// <summary>
	/// Animator 의 한 상태(stateName)를 재생하고, 그 상태가 끝나면 onFinished 를 부른다.
	/// loop 이면 오브젝트가 켜질 때마다 다시 재생하고 끝날 때마다 다시 부른다.
	/// </summary>
	public class ExtendedAnimator : MonoBehaviour
	{
		Animator anim;
		string stateName;
		Action onFinished;
		bool loop;

		bool isPlaying = false;
		int playFrame = -1;    // Play 한 프레임에는 아직 이전 상태 정보가 남아 있다

		public void Init(Animator anim, string stateName, Action onFinished, bool loop = false)
		{
			this.anim = anim;
			this.stateName = stateName;
			this.onFinished = onFinished;
			this.loop = loop;
			isPlaying = false;
		}

		void OnEnable()
		{
			if (loop && anim != null)
			{
				Play();
			}
		}

		void OnDisable()
		{
			isPlaying = false;
		}

		public void Play()
		{
			if (anim == null)
				return;

			anim.gameObject.SetActive(true);
			anim.Play(stateName, 0, 0f);
			isPlaying = true;
			playFrame = Time.frameCount;
		}

		void Update()
		{
			if (!isPlaying || anim == null || Time.frameCount == playFrame)
				return;

			AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
			if (!info.IsName(stateName) || info.normalizedTime < 1.0f)
				return;

			isPlaying = false;
			if (onFinished != null)
			{
				onFinished();
			}
		}
	}
}
