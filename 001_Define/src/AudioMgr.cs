/*
 * Identifiers for sound cues. AUDIO_ID names specific game events such as wins, chip payouts,
 * lucky slot steps and the free spin countdown. AUDIO_TYPE names broader sound categories and ends
 * in a MAX member. Both are valued by declaration order, so inserting a member shifts every later
 * value.
 */
using UnityEngine;

public enum AUDIO_ID
{
	LEVELUP,
	MISSIONCOMPLETE,
	WIN_BASE,
	WIN_NORMAL,
	WIN_BIG,
	WIN_JACKPOT,
	WIN_EVENT,
	CHIP_BASE,
	CHIP_WIN,
	CHIP_BIGWIN,
	CHIP_JACKPOT,
	GET_EXP,
	EVENTSYMBOL_SPIN,
	EVENTSYMBOL_1,
	EVENTSYMBOL_2,
	EVENTSYMBOL_3,
	EVENTSYMBOL_4,
	USERSTATUS_1,
	USERSTATUS_2,
	USERSTATUS_3,
	SOCIALCHIP_1,
	SOCIALCHIP_2,
	SOCIALCHIP_3,
	HINT_READY,

	LUCKYSLOT_SPIN,
	LUCKYSLOT_ROLLING,
	LUCKYSLOT_STOP1,
	LUCKYSLOT_STOP2,
	LUCKYSLOT_STOP3,
	LUCKYSLOT_WIN,

	SCATTER_POPUP,
	FREESPIN_RESULT_POPUP,
	DAILYSPIN_WIN,
	LUCKYBOX_OPEN,
	VIP_INVITE,
	VIP_LVUP,
	FREESPIN_READY,
	FREESPIN_3,
	FREESPIN_2,
	FREESPIN_1
}

#region AUDIO_TYPE
public enum AUDIO_TYPE
{
	BTN,
	CLOSE_POPUP,
	BGM,
	BGM_ENV,
	BTN_SPIN,
	EARN_EXP,
	LEVELUP,
	REEL_STOP,
	REEL_MATCH,
	REEL_SPIN,
	HINT1,
	HINT2,
	HINT3,
	EVENT,
	MATCH_WIN,		
	MATCH_BIGWIN,
	MATCH_JOCKPOT,
	WIN_SMALL,
	WIN_LARGE,
	POPUP_MISSION,
	OPEN_POPUP,
	GET_FREECHIP,
	/// <summary>
	/// MAX is declared last, so its value equals the number of categories before it, which is 22.
	/// </summary>
	MAX
}

#endregion
