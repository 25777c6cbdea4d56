/*
 * Row mapping a type and a score to a win type and a share type.
 */
using UnityEngine;

public class DB_ScoreCompare
{
	public int		type;
	public int		score;
	public int 		win_type;
	public int 		share_type;
}
