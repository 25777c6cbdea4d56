/*
 * Plays a fixed table of sound effects and jingles, each AUDIO_ID mapped to a clip under Resources
 * "Audio/", through a lazily created singleton that survives scene loads. Init fills the table and
 * reads the saved SFX volume. PlayAudio takes the first idle AudioSource from a pool that grows
 * when all are busy, and records the source on the id's entry so StopAudio and IsPlayingWinMusic
 * can find it. Focus playback mutes AudioListener.volume while the focused source ignores listener
 * volume; focusState tracks active focus ids so listener volume returns to 1 when the last one
 * ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioCommonManager : GameBehaviour {
	class AudioData
	{
		public string		filename;
		public AudioClip	clip;
		public AudioSource	audioSource = null;
	};

	private Dictionary<AUDIO_ID, AudioData> audioData = new Dictionary<AUDIO_ID, AudioData>();
	private List<AudioSource> audioSourceList = new List<AudioSource>();

	private float volume = 1.0f;

	private static AudioCommonManager _inst = null;
	/// <summary>
	/// AddComponent runs Awake, which adds the default source, before Init fills the table.
	/// </summary>
	public static AudioCommonManager Inst
	{
		get
		{
			if (_inst == null)
			{
				GameObject go = new GameObject();
				go.name = "AudioCommonManager";

				_inst = go.AddComponent<AudioCommonManager>();
				DontDestroyOnLoad(go);
				_inst.Init();
			}
			return _inst;
		}
	}

	protected override void Awake ()
	{
		base.Awake ();

		// 일단 Default AudioSource 생성
		var defaultAudioSource = gameObject.AddComponent<AudioSource>();
		defaultAudioSource.playOnAwake = false;
		defaultAudioSource.loop = false;
		audioSourceList.Add (defaultAudioSource);
	}

	public void Init()
	{
		// Defaults to 0.5 when no SFX volume was saved.
		volume = EncryptedPlayerPrefs.GetFloat("SFXVol", 0.5f);

		// 레벨업
		AddAudio(AUDIO_ID.LEVELUP		, "bgm_pop_levelup");

		// 미션 완료
		AddAudio(AUDIO_ID.MISSIONCOMPLETE, "bgm_mission_complete");

		// 승리 기준
		AddAudio(AUDIO_ID.WIN_BASE		, "bgm_ingame_win01");
		AddAudio(AUDIO_ID.WIN_NORMAL	, "bgm_ingame_win100");
		AddAudio(AUDIO_ID.WIN_BIG		, "bgm_ingame_win101");
		AddAudio(AUDIO_ID.WIN_JACKPOT	, "bgm_ingame_win102");
		AddAudio(AUDIO_ID.WIN_EVENT		, "sfx_ingame_event100");

		// 경험치 획득
		AddAudio(AUDIO_ID.GET_EXP		, "sfx_ingame_exp");

		// 이벤트 심볼
		AddAudio(AUDIO_ID.EVENTSYMBOL_SPIN	, "sfx_ingame_event101");
		AddAudio(AUDIO_ID.EVENTSYMBOL_1		, "sfx_ingame_event02");
		AddAudio(AUDIO_ID.EVENTSYMBOL_2		, "sfx_ingame_event03");
		AddAudio(AUDIO_ID.EVENTSYMBOL_3		, "sfx_ingame_event04");
		AddAudio(AUDIO_ID.EVENTSYMBOL_4		, "sfx_ingame_event05");

		// 유저상태
		AddAudio(AUDIO_ID.USERSTATUS_1		, "sfx_user_social");
		AddAudio(AUDIO_ID.USERSTATUS_2		, "sfx_user_jackpot");
		AddAudio(AUDIO_ID.USERSTATUS_3		, "sfx_user_normal");

		// 소셜칩 획득
		AddAudio(AUDIO_ID.SOCIALCHIP_2		, "sfx_social_gage");
		AddAudio(AUDIO_ID.SOCIALCHIP_3		, "sfx_social_complete");

		// 소셜 암시
		AddAudio(AUDIO_ID.HINT_READY		, "sfx_ingame_hint");

		// 럭키슬롯
		AddAudio(AUDIO_ID.LUCKYSLOT_SPIN	, "sfx_ingame_spin");
		AddAudio(AUDIO_ID.LUCKYSLOT_ROLLING	, "sfx_care_reelspin");
		AddAudio(AUDIO_ID.LUCKYSLOT_STOP1	, "sfx_care_reelstop");
		// The three stop ids share one clip file but remain separate entries, each recording its
		// own source.
		AddAudio(AUDIO_ID.LUCKYSLOT_STOP2	, "sfx_care_reelstop");
		AddAudio(AUDIO_ID.LUCKYSLOT_STOP3	, "sfx_care_reelstop");
		AddAudio(AUDIO_ID.LUCKYSLOT_WIN		, "sfx_ui_freechip");

		// 스캐터
		AddAudio(AUDIO_ID.SCATTER_POPUP		, "bgm_ingame_scatterresult");

		// 프리스핀 결과
		AddAudio(AUDIO_ID.FREESPIN_RESULT_POPUP, "bgm_ingame_freespinresult");

		// 데일리스핀 결과
		AddAudio(AUDIO_ID.DAILYSPIN_WIN		, "sfx_dailyspin_win");

		// 베이스 칩 획득
		AddAudio(AUDIO_ID.CHIP_BASE			, "sfx_ingame_win01");
		AddAudio(AUDIO_ID.CHIP_WIN			, "sfx_ingame_win02");
		AddAudio(AUDIO_ID.CHIP_BIGWIN		, "sfx_ingame_win03");
		AddAudio(AUDIO_ID.CHIP_JACKPOT		, "sfx_ingame_win04");

		// 럭키박스 오픈
		AddAudio(AUDIO_ID.LUCKYBOX_OPEN		, "sfx_ui_luckybox");

		// VIP 상태
		AddAudio(AUDIO_ID.VIP_INVITE		, "sfx_ui_invitation");
		AddAudio(AUDIO_ID.VIP_LVUP			, "sfx_pop_tierup");

		// 프리스핀 등장
		AddAudio(AUDIO_ID.FREESPIN_READY	, "sfx_ingame_freespin_start");
		AddAudio(AUDIO_ID.FREESPIN_3		, "sfx_ingame_freespin_3");
		AddAudio(AUDIO_ID.FREESPIN_2		, "sfx_ingame_freespin_2");
		AddAudio(AUDIO_ID.FREESPIN_1		, "sfx_ingame_freespin_1");
	}

	/// <summary>
	/// Clears focus for the id even when nothing is playing, then stops and forgets the source
	/// recorded by the last PlayAudio of this id.
	/// </summary>
	public void StopAudio(AUDIO_ID id)
	{
		AudioData info = null;
		if (audioData.TryGetValue (id, out info))
		{
			_StopFocus(id);
			if (info.clip != null && info.audioSource != null)
			{
				info.audioSource.Stop();
				info.audioSource.ignoreListenerVolume = false;
				info.audioSource = null;
			}
		}
	}

	/// <summary>
	/// Retries Resources.Load when the clip failed at Init; returns null for an unknown id or an
	/// unloadable clip.
	/// </summary>
	public AudioSource PlayAudio(AUDIO_ID id, bool isLoop = false, bool isFocusAudio = false)
	{
		AudioData info = null;
		if (audioData.TryGetValue (id, out info))
		{
			if (info.clip == null)
			{
				info.clip = Resources.Load<AudioClip> ("Audio/" + info.filename);
			}

			if (info.clip != null)
			{
				AudioSource audioSource = GetAudioSource ();
				info.audioSource = audioSource;
				audioSource.clip = info.clip;
				audioSource.loop = isLoop;
				audioSource.volume = volume;
				audioSource.Play ();
				audioSource.ignoreListenerVolume = isFocusAudio;
				if (isFocusAudio)
				{
					// Mutes the listener; the focused source stays audible because
					// ignoreListenerVolume was set just above. A looping focus keeps the listener
					// muted until StopAudio or StopAllAudio.
					AudioListener.volume = 0;
					if (!focusState.ContainsKey(id))
						focusState.Add(id, true);

					// loop 사운드의경우 stoponFinish가 불가능함.
					if (!isLoop)
						StartCoroutine(WaitStopFocus(id, audioSource));
				}
				return audioSource;
			}
		}
		return null;
	}

	/// <summary>
	/// If nothing plays, the callback runs at once inside StartCoroutine; otherwise it runs after
	/// the clip length.
	/// </summary>
	public void PlayAudio(AUDIO_ID id, System.Action callbackWhenFinishPlaying)
	{
		var audioSource = PlayAudio(id);
		StartCoroutine(WaitStopSound(audioSource, callbackWhenFinishPlaying));
	}

	private IEnumerator WaitStopSound(AudioSource audioSource, System.Action callbackFunc)
	{
		if (audioSource != null)
			yield return new WaitForSeconds(audioSource.clip.length);
		if (callbackFunc != null)
			callbackFunc();
	}

	/// <summary>
	/// Ids currently holding focus; the bool value is unused.
	/// </summary>
	private Dictionary<AUDIO_ID, bool> focusState = new Dictionary<AUDIO_ID, bool> ();

	private IEnumerator WaitStopFocus(AUDIO_ID id, AudioSource audioSource)
	{
		yield return new WaitForSeconds(audioSource.clip.length);
		_StopFocus(id);
	}

	/// <summary>
	/// Listener volume goes back to 1 only when no focus id remains.
	/// </summary>
	private void _StopFocus(AUDIO_ID id)
	{
		focusState.Remove(id);
		if (focusState.Count == 0)
			AudioListener.volume = 1;
	}

	private void AddAudio(AUDIO_ID id, string filename)
	{
		AudioData info = new AudioData();
		info.filename = filename;
		info.clip = Resources.Load<AudioClip>("Audio/" + info.filename);
		audioData.Add (id, info);
	}
	
	/// <summary>
	/// Returns the first source that is not playing; a new source gets the current volume before it
	/// joins the pool.
	/// </summary>
	private AudioSource GetAudioSource ()
	{
		var cnt = audioSourceList.Count;
		for (var i = 0; i < cnt; i++)
		{
			if (audioSourceList[i].isPlaying == false)
			{
				return audioSourceList[i];
			}
		}
		
		var addAudioSource = gameObject.AddComponent<AudioSource>();
		addAudioSource.playOnAwake = false;
		addAudioSource.loop = false;
		addAudioSource.volume = volume;
		audioSourceList.Add (addAudioSource);
		
		return addAudioSource;
	}

	/// <summary>
	/// A plain WIN plays the short chip sound without focus; higher grades play a looping focused
	/// track; any other grade plays nothing.
	/// </summary>
	public void OnSlotWin(Define.GameRule.NEW_WINGRADE param)
	{
		switch (param)
		{
		case Define.GameRule.NEW_WINGRADE.WIN:
				PlayAudio (AUDIO_ID.CHIP_BASE, false, false);
				break;
		case Define.GameRule.NEW_WINGRADE.BIGWIN:
		case Define.GameRule.NEW_WINGRADE.SUPER_BIGWIN:
				PlayAudio (AUDIO_ID.WIN_NORMAL, true, true);
				break;

		case Define.GameRule.NEW_WINGRADE.MEGA_WIN:
		case Define.GameRule.NEW_WINGRADE.SUPER_MEGAWIN:
		case Define.GameRule.NEW_WINGRADE.EPIC_WIN:
				PlayAudio (AUDIO_ID.WIN_BIG, true, true);
				break;

		case Define.GameRule.NEW_WINGRADE.MINI_JACKPOT:
		case Define.GameRule.NEW_WINGRADE.MINOR_JACKPOT:
		case Define.GameRule.NEW_WINGRADE.MAJOR_JACKPOT:
		case Define.GameRule.NEW_WINGRADE.MEGA_JACKPOT:
				PlayAudio (AUDIO_ID.WIN_JACKPOT, true, true);
				break;
				
		default:
				break;
		}
	}

	/// <summary>
	/// Stops all three win tracks regardless of param.
	/// </summary>
	public void OnStopSlotWin(Define.GameRule.NEW_WINGRADE param)
	{
		StopAudio (AUDIO_ID.WIN_BIG);
		StopAudio (AUDIO_ID.WIN_NORMAL);
		StopAudio (AUDIO_ID.WIN_JACKPOT);
	}

	/// <summary>
	/// Only non-BGM changes apply; every pooled source is updated, and the value is not saved here.
	/// </summary>
	public override void OnChangeVolume (Param param)
	{
		if (param.volume.isBGM == false)
		{
			volume = param.volume.volume;
			var cnt = audioSourceList.Count;
			for (var i = 0; i < cnt; i++)
			{
				audioSourceList[i].volume = volume;
			}
		}
	}

    public override void OnAllAudioStop(Param param)
    {
        StopAllAudio();
    }

	/// <summary>
	/// Does nothing if the singleton was never created. Stops every pooled source, then calls
	/// StopAudio for each id to clear recorded sources and focus, which sets listener volume back
	/// to 1 once focusState is empty.
	/// </summary>
	public static void StopAllAudio()
	{
		if (_inst == null)
			return;

		var cnt = _inst.audioSourceList.Count;
		for (var i = 0; i < cnt; i++)
		{
			_inst.audioSourceList[i].Stop();
		}

		foreach (var info in _inst.audioData)
		{
			_inst.StopAudio(info.Key);
		}
	}

	/// <summary>
	/// True only when a win track's recorded source is still playing.
	/// </summary>
	public bool IsPlayingWinMusic()
	{
		AUDIO_ID[] idList = new AUDIO_ID[]{ 
			AUDIO_ID.WIN_NORMAL 
			, AUDIO_ID.WIN_BIG
			, AUDIO_ID.WIN_JACKPOT
		};

		AudioData info = null;
		for (int i = 0, max = idList.Length; i < max; i++)
		{
			if (audioData.TryGetValue (idList[i], out info))
			{
				if (info.clip != null && info.audioSource != null && info.audioSource.isPlaying)
				{
					return true;
				}
			}
		}

		return false;
	}
}
