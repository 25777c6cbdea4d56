/*
 * Symbol row: group, name, type, number and a resource name.
 */
using UnityEngine;

public class DB_SymbolTable
{
	public int		id;
	public int		symbol_group;
	public string	symbol_name; 	
	public int		symbol_type;	
	public int		symbol_num;
	public string	resource;
}
