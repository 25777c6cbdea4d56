/*
 * Game Center enums for player connection, photo size, leaderboard time span and scope, match type
 * and send mode, invite responses, and turn-based participant status, match status and outcome.
 */
using UnityEngine;

////////////////////////////
///GAME CENTER Enums description
////////////////////////////


public enum GK_PlayerConnectionState
{
	Unknown,
	Connected,
	Disconnected
}

public enum GK_PhotoSize  
{
	GKPhotoSizeSmall,
	GKPhotoSizeNormal
}

public enum GK_TimeSpan  
{
	TODAY      = 0,
	WEEK       = 1,
	ALL_TIME   = 2
}


/// <summary>
/// FRIENDS is 0 here, while GPCollectionType uses 0 for GLOBAL, so the two cannot be cast into each
/// other by value.
/// </summary>
public enum GK_CollectionType  
{
	FRIENDS     = 0,
	GLOBAL      = 1
}


public enum GK_MatchType {
	TurnBased,
	RealTime
}

public enum GK_MatchSendDataMode {
	RELIABLE,
	UNRELIABLE
}
						   

public enum GK_InviteRecipientResponse
{
	Accepted,
	Declined,
	Failed,
	Incompatible,
	UnableToConnect,
	NoAnswer
}



public enum GK_TurnBasedParticipantStatus
{
	Unknown,
	Invited,
	Declined,
	Matching,
	Active,
	Done
}


public enum GK_TurnBasedMatchStatus
{
	Unknown,
	Open,
	Ended,
	Matching
}



public enum GK_TurnBasedMatchOutcome
{
	None,
	Quit,
	Won,
	Lost,
	Tied,
	TimeExpired,
	/// <summary>
	/// The placing members follow TimeExpired and take values 6 to 9.
	/// </summary>
	First,
	Second,
	Third,
	Fourth
}
