/*
 * Slot machine row: theme, name, level and VIP limits, minimum bet, line and symbol settings,
 * social score fields, user exp, and payout_id kept as a string.
 */
using UnityEngine;

public class DB_Slot
{
	public int 		id				;
	public int		theme_id		;
	public string	name			;
	public int		event_type		;
	public int		limit_level		;
	public int		vip_is			;
	public int		limit_vip		;
	public int		min_bet			;
	public int		line_type		;
	public int		max_line		;
	public int		symbol_group	;
	public int		wild_type		;
	public int		social_max_score;
	public int		social_reward_chip;
	public int		social_re_score;
	public int 		user_exp;
	public string	payout_id		;
}
