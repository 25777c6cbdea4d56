/*
 * A yes/no flag where Yes is 0 and No is 1, the reverse of the usual true-is-1 order.
 */
using UnityEngine;

public enum AN_Bool {
	Yes=0,
	No=1
}
