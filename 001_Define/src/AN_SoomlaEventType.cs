/*
 * Event phases with explicit values 1 to 4, so a default zero value matches no member.
 */
using UnityEngine;
//------------------------------------------
//			CONSTANTS
//----------------------------------------------
public enum AN_SoomlaEventType {
	SOOMLA_EVENT_STARTED  	= 1,
	SOOMLA_EVENT_FINISHED 	= 2,
	SOOMLA_EVENT_CNACELED 	= 3,
	SOOMLA_EVENT_FAILED   	= 4
}
