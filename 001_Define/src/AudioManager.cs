/*
 * Plays, loops and stops game sounds grouped by AUDIO_TYPE, scaling each by a music or effects
 * master volume. LoadSounds reflects over public fields of type Sound or Sound[] whose names parse
 * as AUDIO_TYPE members and registers them in List. Play picks one variant at random, lazily
 * builds an AudioSource under this object at the listener's position, and finallyPlay starts it,
 * optionally delayed or faded in by a HOTween volume tween. Loops with a gap are restarted by a
 * coroutine that is dropped once Stop bumps a per-type counter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Define;
using GameRule = Define.GameRule;
using Holoville.HOTween;
using System;
using System.Reflection;
using Holoville.HOTween.Core;

public class AudioManager : GameBehaviour
{	
	 
	/// <summary>
	/// Transform of the scene's AudioListener, found on first use by getCameraPosition and cached.
	/// </summary>
	private Transform AudioListenerTransform;
	public Config config = new Config();

	/// <summary>
	/// Master multipliers, one for the BGM/BGM_ENV group and one for every other type; firstVolume
	/// = initVolume * the matching master.
	/// </summary>
	private float masterBgmVolume = 1.0f;
	private float masterEffectVolume = 1.0f;

	/// <summary>
	/// Inspector settings for one clip plus runtime state; the hidden fields are filled when the
	/// sound is registered or played.
	/// </summary>
	[Serializable]
	public class Sound
	{
		[HideInInspector]
		public AUDIO_TYPE type;

		public AudioClip audio;
		[Range(0, 1)]
		public float volume = 1f;

		/// <summary>
		/// delayStart is the wait in seconds before the source plays; smoothStart fades in from
		/// zero and smoothStop fades out, both over the 1.5 second tween.
		/// </summary>
		public float delayStart;
		public bool smoothStart;
		public bool smoothStop;

		/// <summary>
		/// For loop sounds, delayLoopStart and delayLoopEnd bound a random gap between repeats; a
		/// positive delayLoopEnd turns off AudioSource looping so a coroutine replays the clip
		/// instead.
		/// </summary>
		public bool loop;
		public bool forceNoDelayAtStart;
		public float delayLoopStart;
		public float delayLoopEnd;


		//HIDE VARS
		[HideInInspector]
		public AudioSource source;

		[HideInInspector]
		public bool isFirstPlay = true;

		/// <summary>
		/// firstVolume is the effective volume with the master applied; initVolume keeps the
		/// inspector value so a master change can recompute firstVolume.
		/// </summary>
		[HideInInspector]
		public float firstVolume = 1f;

		[HideInInspector]
		public float initVolume = 1f;

		/// <summary>
		/// Running volume tween, or null when no fade is active.
		/// </summary>
		[HideInInspector]
		public Tweener volumeTweenId;

		/// <summary>
		/// When set, each Play clones this Sound onto its own temporary source instead of reusing
		/// one.
		/// </summary>
		[HideInInspector]
		public bool isSpwan;
	}


	[Serializable]
	public class Config
	{
		/// <summary>
		/// Fraction of firstVolume that BGM_ENV sounds fade to while the slot state is not the
		/// enum's zero value.
		/// </summary>
		public float BgmEnvDecPercent = 0.5f;
	}

	/// <summary>
	/// One entry per type; AddSound uses Add, which throws if a type is registered twice.
	/// </summary>
	private Dictionary<AUDIO_TYPE, Sound[]> List = new Dictionary<AUDIO_TYPE, Sound[]>();

	/// <summary>
	/// Bumped by Stop for a type; a pending loop restart compares it with the count it captured to
	/// notice a stop in between.
	/// </summary>
	private Dictionary<AUDIO_TYPE, int> loopStopCount = new Dictionary<AUDIO_TYPE, int>();

	/// <summary>
	/// Returns 0 for types never stopped, since TryGetValue leaves count at its default.
	/// </summary>
	private int GetLoopStopCount(AUDIO_TYPE type)
	{
		int count;
		loopStopCount.TryGetValue(type, out count);
		return count;
	}

	protected static AudioManager Inst = null;

	protected virtual void Start()
	{
		// Applies the saved music and effects volumes, each defaulting to 0.5.
		SetMasterVolume(EncryptedPlayerPrefs.GetFloat("MusicVol", 0.5f), true);
		SetMasterVolume(EncryptedPlayerPrefs.GetFloat("SFXVol", 0.5f), false);
	}

	public override void OnChangeVolume(GameBehaviour.Param param)
	{
		SetMasterVolume(param.volume.volume, param.volume.isBGM);
	}

	/// <summary>
	/// Fields are matched by exact type and only public ones are seen; each matching field name
	/// must parse as an AUDIO_TYPE member or Enum.Parse throws.
	/// </summary>
	protected void LoadSounds()
	{
		Type t1 = typeof(Sound);
		Type t2 = typeof(Sound[]);

		var members = this.GetType().GetMembers();

		for (int i = 0, m = members.Length; i < m; i++)
		{
			if (members[i].MemberType != MemberTypes.Field)
				continue;

			var field = this.GetType().GetField(members[i].Name);
			if (field.FieldType == t1)
			{
				AddSound((AUDIO_TYPE)Enum.Parse(typeof(AUDIO_TYPE), members[i].Name), (Sound)field.GetValue(this));
			}
			else if (field.FieldType == t2)
			{
				AddSound((AUDIO_TYPE)Enum.Parse(typeof(AUDIO_TYPE), members[i].Name), (Sound[])field.GetValue(this));
			}
		}
	}

	/// <summary>
	/// Sounds without a clip skip setup but stay in the array. Example: volume 0.8 with an effects
	/// master of 0.5 gives firstVolume 0.4.
	/// </summary>
	private void AddSound(AUDIO_TYPE type, Sound[] sound)
	{
		float masterVolume;

		if (type == AUDIO_TYPE.BGM || type == AUDIO_TYPE.BGM_ENV)
		{
			masterVolume = masterBgmVolume;
		}
		else
		{
			masterVolume = masterEffectVolume;
		}

		foreach (var s in sound)
		{
			if (s.audio == null)
				continue;

			s.type = type;
			s.firstVolume = s.volume * masterVolume;
			s.initVolume = s.volume;
		}

		List.Add(type, sound);
	}

	private void AddSound(AUDIO_TYPE type, Sound sound)
	{
		AddSound(type, new Sound[] { sound });
	}

	/// <summary>
	/// Stores the new master, then recomputes firstVolume from initVolume for every loaded sound in
	/// the matching group and pushes it straight onto any existing source.
	/// </summary>
	private void SetMasterVolume(float masterVolume, bool isBGM)
	{
		if(isBGM)
			masterBgmVolume = masterVolume;
		else
			masterEffectVolume = masterVolume;

		Dictionary<AUDIO_TYPE, Sound[]>.Enumerator itor = List.GetEnumerator();

		while(itor.MoveNext())
		{
			if (isBGM)
			{
				if (itor.Current.Key != AUDIO_TYPE.BGM && itor.Current.Key != AUDIO_TYPE.BGM_ENV)
					continue;
			}
			else
			{
				if (itor.Current.Key == AUDIO_TYPE.BGM || itor.Current.Key == AUDIO_TYPE.BGM_ENV)
					continue;
			}

			Sound[] sounds = itor.Current.Value;
			for(int i = 0; i < sounds.Length; i++)
			{
				if (sounds[i].audio == null)
					continue;
				
				sounds[i].firstVolume = sounds[i].initVolume * masterVolume;

				if(sounds[i].source != null)
					sounds[i].source.volume = sounds[i].firstVolume;
			}
		}
	}

	/// <summary>
	/// Returns null when the type was never registered.
	/// </summary>
	private Sound[] Get(AUDIO_TYPE type)
	{
		Sound[] li = null;

		if (List.TryGetValue(type, out li))
		{
			return li;
		}

		return null;
	}

	/// <summary>
	/// Unregistered types do nothing; CLOSE_POPUP reuses the BTN sounds.
	/// </summary>
	public void Play(AUDIO_TYPE type)
	{
		Sound[] sounds = null;

		if(type == AUDIO_TYPE.CLOSE_POPUP)
			type = AUDIO_TYPE.BTN;

		if (List.TryGetValue(type, out sounds))
		{
			if (sounds == null || sounds.Length == 0)
				return;			

			// The int overload excludes the upper bound, so r runs from 0 to Length - 1.
			int r = UnityEngine.Random.Range(0, sounds.Length);

			try
			{
				bool isCreated = false;

				// The clone gets its own new source, destroyed after a fixed 2 seconds whatever
				// the clip length.
				if (sounds[r].isSpwan)
				{
					Sound _sound = Util.CloneObject<Sound>(sounds[r]);
					_sound.source = null;

					CreatePrefab(ref _sound, out isCreated);

					PlayPrefab(_sound, isCreated ? true : false);

					Util.DelayAction(this, 2f, () =>
					{
						Destroy(_sound.source.gameObject);
					});
				}
				else
				{
					// Non-spawned sounds create their source on first play and reuse it
					// afterwards.
					CreatePrefab(ref sounds[r], out isCreated);

					PlayPrefab(sounds[r], isCreated ? true : false);
				}
			}
			catch(Exception e)
			{
				// Any exception while playing is logged with the type and chosen index rather than
				// rethrown.
				print(e);
				Debug.LogError(string.Format("cannot found sound: {0}[{1}]", type.ToString(), r));
			}
		}
	}

	/// <summary>
	/// For gapped loops this schedules the next play after clip length plus a random gap, plus a
	/// fade-out one second before the clip ends when smoothStop is set; it plays at once only when
	/// forceNoDelayAtStart is set on a freshly created source, otherwise the first audible play
	/// comes from the scheduled coroutine.
	/// </summary>
	private void PlayPrefab(Sound sound, bool isFirstPlay)
	{
		AudioSource source = sound.source;

		if (sound.loop && (sound.forceNoDelayAtStart || sound.delayLoopEnd > 0f))
		{
			// The float overload is inclusive and the +1 widens it, e.g. start 2 and end 3 gives a
			// gap between 2 and 4 seconds.
			float delay = UnityEngine.Random.Range(sound.delayLoopStart, sound.delayLoopEnd + 1);

			StartCoroutine(DelayPlayAction(source.clip.length + delay, sound));
			
			if (sound.smoothStop)
			{
				StartCoroutine(DelayVolumeAction(source.clip.length - 1f, sound, 0f));
			}

			if (sound.forceNoDelayAtStart && isFirstPlay)
			{
				finallyPlay(sound);
			}
		}
		else
		{
			finallyPlay(sound);
		}
	}

	/// <summary>
	/// Returns the existing source with isCreated false, or builds a child object named after the
	/// type, placed at the listener, with the raw inspector volume until finallyPlay applies
	/// firstVolume.
	/// </summary>
	private AudioSource CreatePrefab(ref Sound sound, out bool isCreated)
	{
		AudioSource source = null;

		if (sound.source != null)
		{
			isCreated = false;

			return sound.source;
		}

		//create new Gameobject
		source = new GameObject()
		{
			name = sound.type.ToString(),
			transform =
			{
				parent = gameObject.transform,
				localScale = Vector3.one,
				position = getCameraPosition()
			}
		}.AddComponent<AudioSource>();

		source.clip = sound.audio;
		source.volume = sound.volume;
		
		// Gapped loops must end after each pass so DelayPlayAction can replay them after the gap.
		if (sound.loop && sound.delayLoopEnd > 0f)
		{
			source.loop = false;
		}
		else
		{
			source.loop = sound.loop;
		}

		sound.source = source;

		isCreated = true;

		return source;
	}

	/// <summary>
	/// The stop count is captured before waiting; if Stop ran meanwhile the counts differ and the
	/// loop ends. Otherwise this sound plays and Play runs again to pick a variant and schedule the
	/// following round.
	/// </summary>
	IEnumerator DelayPlayAction(float dTime, Sound sound)
	{
		int stopCount = GetLoopStopCount(sound.type);

		yield return new WaitForSeconds(dTime);

		if (stopCount != GetLoopStopCount(sound.type))
			yield break;

		finallyPlay(sound);

		Play(sound.type);
	}

	IEnumerator DelayVolumeAction(float dTime, Sound sound, float volume)
	{
		yield return new WaitForSeconds(dTime);

		Volume(sound, volume);
	}

	/// <summary>
	/// Cancels a running fade and stops the source, resets volume to firstVolume, then plays now or
	/// after delayStart, starting from zero and fading up when smoothStart is set.
	/// </summary>
	private void finallyPlay(Sound sound)
	{
		if (sound.volumeTweenId != null)
		{
			HOTween.Kill(sound.volumeTweenId);
			sound.volumeTweenId = null;
			sound.source.Stop();
		}

		// A fade-out or slot-state fade may have left the source at another volume.
		if (sound.source.volume != sound.firstVolume)
			sound.source.volume = sound.firstVolume;

		if (sound.delayStart > 0)
		{
			Util.DelayAction(this, sound.delayStart, () => 
			{
				if(sound.smoothStart)
				{
					sound.source.volume = 0f;
					
					Volume(sound, sound.firstVolume);
				}

				sound.source.Play();
			});
		}
		else
		{
			if(sound.smoothStart)
			{
				sound.source.volume = 0f;
				
				Volume(sound, sound.firstVolume);
			}

			sound.source.Play();
		}
	}

	private bool IsPlaying(Sound sound)
	{
		if(sound.source == null)
			return false;
		
		return sound.source.isPlaying;
	}

	
	private Vector3 getCameraPosition()
	{
		if (AudioListenerTransform != null)
			return AudioListenerTransform.position;
		
		var listener = FindObjectOfType(typeof(AudioListener)) as AudioListener;
		AudioListenerTransform = listener.transform;

		return AudioListenerTransform.position;
	}

	/// <summary>
	/// Replaces any running fade with a 1.5 second tween of the source's volume property; on
	/// completion the tween id clears itself before the callback runs.
	/// </summary>
	private void Volume(Sound sound, float volume, Action callback = null)
	{
		if (sound.volumeTweenId != null)
		{
			HOTween.Kill(sound.volumeTweenId);
			sound.volumeTweenId = null;
		}

		TweenParms parms = new TweenParms()
			.Prop("volume", volume, false)
			.OnComplete(() =>
			{
				sound.volumeTweenId = null;

				if(callback != null)
					callback();
			});

		sound.volumeTweenId = HOTween.To(sound.source, 1.5f, parms);
	}

	/// <summary>
	/// The stop count rises even when nothing is playing, so any pending loop restart for the type
	/// is dropped; with smoothStop the source stops only after the fade.
	/// </summary>
	private void Stop(Sound sound)
	{
		if(sound.source == null)
			return;

		loopStopCount[sound.type] = GetLoopStopCount(sound.type) + 1;

		if (sound.source.isPlaying)
		{
			if (sound.smoothStop)
			{
				Volume(sound, 0f, () => {
						{
							sound.source.Stop();
						}
				});
			}
			else
			{
				sound.source.Stop();
			}
		}
	}

	/// <summary>
	/// Stops every variant of the type; unregistered types are ignored.
	/// </summary>
	private void Stop(AUDIO_TYPE type)
	{
		Sound[] sounds = Get(type);
		if(sounds == null)
			return;

		foreach(Sound sound in sounds)
			Stop(sound);
	}

	/// <summary>
	/// param.sVal must name a SLOT_STATE member. BGM_ENV sources fade to full firstVolume in the
	/// zero state and to firstVolume * BgmEnvDecPercent otherwise, e.g. 0.4 * 0.5 = 0.2; the reel
	/// spin sound plays only while ROLLING.
	/// </summary>
	public override void OnSlotState(GameBehaviour.Param param)
	{
		var slotState = (Define.GameRule.SLOT_STATE)Enum.Parse(typeof(Define.GameRule.SLOT_STATE), param.sVal);
		
		var list = Get(AUDIO_TYPE.BGM_ENV);
		if (list != null)
		{
			foreach(var env in list)
			{
				if(env.source == null)
					continue;

				Volume(env, slotState == 0 ? env.firstVolume : (env.firstVolume * config.BgmEnvDecPercent));
			}
		}

		if (slotState == GameRule.SLOT_STATE.ROLLING)
		{
			Play (AUDIO_TYPE.REEL_SPIN);
		}
		else
		{
			Stop (AUDIO_TYPE.REEL_SPIN);
		}
	}

	public override void OnPlayAudio (Param param)
	{
		Play (param.audioType);
	}

	public override void OnStopAudio (Param param)
	{
		Stop (param.audioType);
	}

	public override void OnAllAudioStop (Param param)
	{
		StopAllAudio ();
	}

	/// <summary>
	/// Does nothing while Inst is null. Stops every source without fades and sets both masters to
	/// 0, which also zeroes firstVolume of all loaded sounds, so later plays stay silent until a
	/// master volume is set again.
	/// </summary>
	public static void StopAllAudio()
	{
		if (Inst == null)
			return;

		var itor = Inst.List.GetEnumerator ();
		while(itor.MoveNext())
		{
			Sound[] sounds = itor.Current.Value; 
			for (int i = 0; i < sounds.Length; i++)
			{
				if (sounds[i].source != null)
				{
					sounds[i].source.Stop();
				}
			}
		}

		Inst.SetMasterVolume(0, true);
		Inst.SetMasterVolume(0, false);
	}
}
