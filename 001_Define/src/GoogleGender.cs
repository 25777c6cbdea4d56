/*
 * Gender values with Unknown first, so a default value reads as Unknown.
 */
using UnityEngine;

public enum GoogleGender 
{
	Unknown,
	Male,
	Female
}
