/*
 * Row tying a symbol_id and a match count to win type, hint type and score.
 */
using UnityEngine;

public class DB_PayoutTable
{
	public int 		id;			
	public int 		symbol_id;	
	public int 		match_num;	
	
	public int 		win_type; 	
	public int 		hint_type;	
	public int 		score;
}
