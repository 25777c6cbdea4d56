/*
 * Keeps the first instance across scene loads and destroys the GameObject of any later copy.
 */
using UnityEngine;

namespace Valrinor.SDK {
	[DisallowMultipleComponent]
	public sealed class NZRetain : MonoBehaviour
	{
		private void Awake() {
			DontDestroyOnLoad(gameObject);
			if (FindObjectsOfType(GetType()).Length > 1)
			{
				Destroy(gameObject);
			}
		}
	}
}
