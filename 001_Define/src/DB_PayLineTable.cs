/*
 * Row with an id, a type, five slot_N integers and a color string.
 */
using UnityEngine;

public class DB_PayLineTable
{
	public int 		id;			
	public int 		type;
	public int 		slot_1;     
	public int 		slot_2;     
	public int 		slot_3;     
	public int 		slot_4;     
	public int 		slot_5;  
	public string	color;
}
