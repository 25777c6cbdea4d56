/*
 * Row holding an id and fifteen integer values, line1 through line15, with no behavior of its own.
 */
using UnityEngine;

public class DB_LineSetting
{
	public int id;
	public int line1;
	public int line2;
	public int line3;
	public int line4;
	public int line5;
	public int line6;
	public int line7;
	public int line8;
	public int line9;
	public int line10;
	public int line11;
	public int line12;
	public int line13;
	public int line14;
	public int line15;
}
