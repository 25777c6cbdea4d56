/*
 * Lobby scene sound set with Inspector-assigned Sound fields; Awake registers it as
 * AudioManager.Inst and loads sounds before the base Awake.
 */
using UnityEngine;

public class AudioLobbyManager : AudioManager {

	[Header("모든 버튼 (배너 포함) 터치 할 때")]
	public Sound BTN;
	[Header("팝업창 열 때")]
	public Sound OPEN_POPUP;
	[Header("팝업창 닫칠 때")]
	public Sound CLOSE_POPUP;

	[Header("배경음")]
	public Sound BGM;

	public Sound WIN_SMALL;
	public Sound WIN_LARGE;
	public Sound GET_FREECHIP;

	protected override void Awake()
	{
		AudioManager.Inst = this;
		LoadSounds();
		
		base.Awake();
	}

	protected override void Start ()
	{
		base.Start();
	}
}
