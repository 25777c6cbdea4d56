/*
 * Language row: id, code, display name and an integer unity_code.
 */
using UnityEngine;

public class DB_Language
{
	public int id;
	public string code;
	public string name;
	public int unity_code;
}
