/*
 * Hit types for an analytics call, valued 0 to 7 by declaration order.
 */
using UnityEngine;

public enum GoogleAnalyticsHitType {
	PAGEVIEW,
	APPVIEW,
	EVENT,
	TRANSACTION,
	ITEM,
	SOCIAL,
	EXCEPTION,
	TIMING
}
