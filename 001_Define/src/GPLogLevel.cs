/*
 * Log levels ordered from VERBOSE to ERROR, so comparing their numbers follows that order.
 */
using UnityEngine;

public enum GPLogLevel 
{
	VERBOSE,
	INFO,
	WARNING,
	ERROR
}
