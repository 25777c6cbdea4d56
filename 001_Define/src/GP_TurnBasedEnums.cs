/*
 * Turn-based match enums: the sort order for match lists, overall match status with explicit
 * values 0 to 4, and whose turn it is, valued by declaration order.
 */
using UnityEngine;

public enum GP_TBM_MatchesSortOrder {
		SORT_ORDER_MOST_RECENT_FIRST = 0,
		SORT_ORDER_SOCIAL_AGGREGATION = 1
}

public enum GP_TBM_MatchStatus {
		MATCH_STATUS_AUTO_MATCHING = 0,
		MATCH_STATUS_ACTIVE = 1,
		MATCH_STATUS_COMPLETE = 2,
		MATCH_STATUS_EXPIRED = 3,
		MATCH_STATUS_CANCELED = 4
}

public enum GP_TBM_MatchTurnStatus {
		MATCH_TURN_STATUS_INVITED,
		MATCH_TURN_STATUS_MY_TURN,
		MATCH_TURN_STATUS_THEIR_TURN,
		MATCH_TURN_STATUS_COMPLETE
}
