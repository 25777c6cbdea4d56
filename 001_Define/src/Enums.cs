/*
 * Play Games service enums covering leaderboard time span and collection, achievement state and
 * type, connection state, cloud state status codes, quest states with their selectors and sort
 * order, game request types, and invitation types. Most members carry explicit values, so
 * reordering them leaves their numbers unchanged.
 */
using UnityEngine;



public enum GPBoardTimeSpan  
{
	TODAY      = 0,
	WEEK       = 1,
	ALL_TIME   = 2
}


/// <summary>
/// GLOBAL is 0 and FRIENDS is 1, the reverse of GK_CollectionType.
/// </summary>
public enum GPCollectionType  
{
	GLOBAL  = 0,
	FRIENDS = 1
}


public enum GPAchievementState 
{
	STATE_UNLOCKED = 0,
	STATE_REVEALED = 1,
	STATE_HIDDEN  = 2
}

public enum GPAchievementType 
{
	TYPE_STANDARD 		= 0,
	TYPE_INCREMENTAL 	= 1,
}


public enum GPConnectionState
{
	STATE_UNCONFIGURED,
	STATE_DISCONNECTED,
	STATE_CONNECTING,
	STATE_CONNECTED
}


public enum GP_AppStateStatusCodes
{
	STATUS_OK  							= 0,
	STATUS_INTERNAL_ERROR  				= 1,
	STATUS_CLIENT_RECONNECT_REQUIRED  	= 2,
	STATUS_NETWORK_ERROR_STALE_DATA  	= 3,
	STATUS_NETWORK_ERROR_NO_DATA  		= 4,
	STATUS_NETWORK_ERROR_OPERATION_DEFERRED  = 5,
	STATUS_NETWORK_ERROR_OPERATION_FAILED    = 6,
	STATUS_DEVELOPER_ERROR   = 7,
	STATUS_INTERRUPTED    = 14,
	STATUS_TIMEOUT        = 15,
	/// <summary>
	/// The write and key codes start at 2000, apart from the general status codes 0 to 15.
	/// </summary>
	STATUS_WRITE_OUT_OF_DATE_VERSION  = 2000,
	STATUS_WRITE_SIZE_EXCEEDED        = 2001,
	STATUS_STATE_KEY_NOT_FOUND        = 2002,
	STATUS_STATE_KEY_LIMIT_EXCEEDED   = 2003
}


public enum GP_QuestState  {
		STATE_UPCOMING  = 1,
		STATE_OPEN      = 2,
		STATE_ACCEPTED  = 3,
		STATE_COMPLETED = 4,
		STATE_EXPIRED   = 5,
		STATE_FAILED    = 6
	}
	
public enum GP_QuestsSelect {
	/// <summary>
	/// Each selector up to SELECT_FAILED takes its quest state's number, so casting a GP_QuestState
	/// value gives the matching selector.
	/// </summary>
	SELECT_UPCOMING = 	GP_QuestState.STATE_UPCOMING, //1,
	SELECT_OPEN = 		GP_QuestState.STATE_OPEN,  //2,
	SELECT_ACCEPTED =  	GP_QuestState.STATE_ACCEPTED,  //3,
	SELECT_COMPLETED = 	GP_QuestState.STATE_COMPLETED,  //4
	SELECT_EXPIRED = 	GP_QuestState.STATE_EXPIRED,  //5
	SELECT_FAILED =  	GP_QuestState.STATE_FAILED,  //6
	/// <summary>
	/// These two selectors use 101 and 102, outside the 1 to 6 state range, so they match no quest
	/// state.
	/// </summary>
	SELECT_COMPLETED_UNCLAIMED =  101,
	SELECT_ENDING_SOON =  102
}

public enum GP_QuestSortOrder {
	SORT_ORDER_RECENTLY_UPDATED_FIRST = 0,
	SORT_ORDER_ENDING_SOON_FIRST = 1	
}

public enum GPGameRequestType {
		TYPE_GIFT  = 1,
		TYPE_WISH  = 2
	}
	
	
public enum GP_InvitationType {
	INVITATION_TYPE_REAL_TIME = 0,
	INVITATION_TYPE_TURN_BASED = 1 
}
