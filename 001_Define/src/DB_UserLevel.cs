/*
 * Level row pairing an id with an exp value and a ticket reward.
 */
using UnityEngine;

public class DB_UserLevel
{
	public int 		id;
	public int 		exp;
	public int 		reward_ticket;
}
