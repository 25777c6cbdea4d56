/*
 * Month names valued 0 to 11, and the choices a native dialog can return.
 */
using UnityEngine;

public enum AndroidMonth {
		JANUARY,
		FEBRUARY,
		MARCH,
		APRIL,
		MAY,
		JUNE,
		JULY,
		AUGUST,
		SEPTEMBER,
		OCTOBER,
		NOVEMBER,
		DECEMBER
}

public enum AndroidDialogResult {
		YES,
		NO,
		RATED,
		REMIND,
		DECLINED,
		CLOSED
}
