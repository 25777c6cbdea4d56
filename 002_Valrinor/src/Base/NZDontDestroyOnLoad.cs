/*
 * Keeps its GameObject alive across scene loads, like NZRetain does for the SDK object.
 */
using UnityEngine;

namespace Valrinor.Base
{
	public class NZDontDestroyOnLoad : MonoBehaviour
	{
		void Awake() { DontDestroyOnLoad(gameObject); }
	}
}
