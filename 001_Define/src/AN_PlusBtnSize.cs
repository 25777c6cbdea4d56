/*
 * Four size options for a +1 button, valued 0 to 3 by declaration order.
 */
using UnityEngine;


public enum AN_PlusBtnSize {
	SIZE_SMALL,
	SIZE_MEDIUM,
	SIZE_TALL,
	SIZE_STANDARD
}
