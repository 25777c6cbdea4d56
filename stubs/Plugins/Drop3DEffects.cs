// Stand-in for the Drop3DEffects asset's Animator3D: nothing is spawned or drawn; a run counts as playing for its Duration.
using UnityEngine;

namespace Assets.Plugins.Drop3DEffects.Scripts
{
	public class Animator3D : MonoBehaviour
	{
		public Transform[] ObjectPrefab;
		public float StartSpeed;
		public float Duration;
		public int Count;

		float mEndTime;

		public void PreSpawn(int count, Transform[] prefabs) { }
		public void Run() { mEndTime = Time.time + Duration; }
		public void Stop() { mEndTime = 0f; }
		public bool IsPlaying() { return Time.time < mEndTime; }
	}
}
