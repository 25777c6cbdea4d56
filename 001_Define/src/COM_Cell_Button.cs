/*
 * A lobby cell whose behaviour comes wholly from ICOM_Cell, since its Start is empty.
 */
using UnityEngine;

public class COM_Cell_Button : ICOM_Cell
{
	void Start()
	{
	}
}
