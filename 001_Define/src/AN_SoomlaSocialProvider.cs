/*
 * Four social providers with explicit values 1 to 4, leaving 0 without a named member.
 */
using UnityEngine;

//---------------------------------------
// 	ENUM
//---------------------------------------

public enum AN_SoomlaSocialProvider {
	FACEBOOK = 1,  
	TWITTER = 2,
	GOOGLE = 3,  
	INSTAGRAM = 4
}
