/*
 * Holds one integer and one string set per object for other scripts to read.
 */
using UnityEngine;

public class ComponentParams : MonoBehaviour
{
	public int    iParam;
	public string sParam;
}
