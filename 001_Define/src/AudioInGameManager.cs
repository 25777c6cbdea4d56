/*
 * In-game scene sound set: each Sound field is assigned in the Inspector under its header. Awake
 * registers this component as AudioManager.Inst and calls LoadSounds before the base Awake. Start
 * triggers OnPlayAudio for BGM and then BGM_ENV after the base Start.
 */
using UnityEngine;

public class AudioInGameManager : AudioManager {

	[Header("(공통) 모든 버튼 (배너 포함) 터치 할 때")]
	public Sound BTN;
	[Header("(공통) 팝업창 닫칠 때")]
	public Sound CLOSE_POPUP;

	[Header("배경음")]
	public Sound BGM;
	[Header("배경 환경음")]
	public Sound[] BGM_ENV;

	[Header("(공통) 스핀 시작 할 때")]
	public Sound BTN_SPIN;
	[Header("(공통) 경험치의 별들이 썸네일에 들어갈 때")]
	public Sound EARN_EXP;
	[Header("(공통) 레벨업하여 팝업 뜰 때")]
	public Sound LEVELUP;

	[Header("(공통) 돌아가는 릴이 멈출 때마다")]
	public Sound REEL_STOP;
	[Header("(공통) 아무 등급의 심볼 당첨 되었을 때")]
	public Sound REEL_MATCH;

	[Header("릴스핀 (루프)")]
	public Sound REEL_SPIN;

	[Header("암시1")]
	public Sound HINT1;
	[Header("암시2")]
	public Sound HINT2;
	[Header("암시3")]
	public Sound HINT3;

	[Header("이벤트")]
	public Sound EVENT;

	[Header("3등급 심볼 당첨")]
	public Sound MATCH_WIN;
	[Header("4등급 심볼 당첨")]
	public Sound MATCH_BIGWIN;
	[Header("5등급 심볼 당첨")]
	public Sound MATCH_JOCKPOT;

	[Header("작은칩 등장")]
	public Sound WIN_SMALL;
	[Header("큰칩 등장")]
	public Sound WIN_LARGE;

	[Header("미션 팝업")]
	public Sound POPUP_MISSION;

	protected override void Awake()
	{
		AudioManager.Inst = this;
		LoadSounds();
		
		base.Awake();
	}

	protected override void Start ()
	{
		base.Start();
		GameBehaviour.Trigger("OnPlayAudio", AUDIO_TYPE.BGM);
		GameBehaviour.Trigger("OnPlayAudio", AUDIO_TYPE.BGM_ENV);
	}
}
