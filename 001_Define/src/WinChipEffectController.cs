/*
 * Shows chips and gems dropping, falling or coming in from both sides by setting up Animator3D
 * spawners and running them. INIT creates the camera prefab from Resources. Awake on the new
 * object registers Inst and caches its Camera. Start moves the models onto this object's layer and
 * pre-spawns each animator. Play(level) runs one burst whose speed, duration and count come from
 * tables indexed by level minus one, then plays a matching sound. Loop_Play instead starts
 * coroutines that re-run a 10-second burst until Loop_Stop or CLOSE.
 */
using UnityEngine;
using System.Collections;
using Define;
using UIRule = Define.UIRule;
using Assets.Plugins.Drop3DEffects.Scripts;

public class WinChipEffectController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; CLOSE goes through it, so a second instance would
	/// overwrite the first.
	/// </summary>
	public static WinChipEffectController Inst = null;

	/// <summary>
	/// Picks the chip animators with the single chip model, or the gem animators with the whole gem
	/// model array.
	/// </summary>
	private enum ChipType
	{
		chip,
		gem
	}

	/// <summary>
	/// The drop and fall chip animators are shared by the one-shot Play path and the loop path, and
	/// each run reassigns their settings.
	/// </summary>
	public Animator3D animatorDropChip;
	public Animator3D animatorFallChip;
	public Animator3D animatorSideLeftChip;
	public Animator3D animatorSideRightChip;

	public Animator3D animatorDropGem;
	public Animator3D animatorFallGem;
	public Animator3D animatorSideLeftGem;
	public Animator3D animatorSideRightGem;

	public Transform modelChip;
	/// <summary>
	/// Gem animators always get this whole array as their prefabs, while chip animators get
	/// modelChip wrapped in a one-element array.
	/// </summary>
	public Transform[] modelGem;

	/// <summary>
	/// Used only by the loop path; one-shot bursts take their speed from va_Speeds instead.
	/// </summary>
	public float dropSpeed = 1.25f;
	public float fallSpeed = 0.75f;
	public float sideSpeed = 0.9f;
	private Camera cam;
	/// <summary>
	/// Indexed by level minus one. Level 4 gives index 3: speed 0.75, duration 2, count 100 on the
	/// fall animator. Level 5 uses the same speed and count but a duration of 20.
	/// </summary>
	float[] va_Speeds = new float[5]{ 1.25f, 1.25f, 1.25f, 0.75f, 0.75f};
	float[] va_Durations = new float[5] { 1f, 1f, 1f, 2f, 20f };
	int[] va_Counts = new int[5] { 10, 20, 40, 100, 100 };

	void Awake()
	{
		Inst = this;

		// Loop_Play later reads cam.targetTexture, so this component must share its GameObject
		// with a Camera; otherwise only an error is logged.
		cam = GetComponent<Camera>();
		if (cam == null) {
			Debug.LogError("Can't found Camera : CameraWinChip prefab.");
			return;
		}
	}

	void Start()
	{
		// Models take this object's layer before the PreSpawn calls below receive them.
		modelChip.gameObject.layer = gameObject.layer;

		foreach (Transform item in modelGem) {
			item.gameObject.layer = gameObject.layer;
		}

		// Each animator gets a pre-spawn count and its model set; the side pairs get equal counts.
		animatorDropChip.PreSpawn (30, new Transform[]{modelChip});
		animatorDropGem.PreSpawn (10, modelGem);

		animatorFallChip.PreSpawn (50, new Transform[]{modelChip});
		animatorFallGem.PreSpawn (15, modelGem);

		animatorSideLeftChip.PreSpawn (35, new Transform[]{modelChip});
		animatorSideRightChip.PreSpawn (35, new Transform[]{modelChip});
		animatorSideLeftGem.PreSpawn (15, modelGem);
		animatorSideRightGem.PreSpawn (15, modelGem);
	}

	void DoDestroy()
	{
		GameObject.Destroy(gameObject);
	}

	void OnDestroy()
	{
		Inst = null;
	}

	/// <summary>
	/// Level 0 does nothing, levels 1 to 3 drop and 4 to 5 fall. For level 7, Play_FallChip rejects
	/// index 6 and PlaySound has no case, so nothing happens.
	/// </summary>
	public void Play(int level) // level : chip drop intervals
	{
		if (level == 0) return;

		if (level <= 3)	Play_DropChip(level);
		else Play_FallChip(level);

		PlaySound (level);
	}

	/// <summary>
	/// Levels 1 and 2 share the same base sound; any other level plays nothing.
	/// </summary>
	void PlaySound( int level )
	{
		switch(level)
		{
		case 1 : AudioCommonManager.Inst.PlayAudio (AUDIO_ID.CHIP_BASE, false, false);	break;
		case 2 : AudioCommonManager.Inst.PlayAudio (AUDIO_ID.CHIP_BASE, false, false);	break;
		case 3 : AudioCommonManager.Inst.PlayAudio (AUDIO_ID.CHIP_WIN, false, false);	break;
		case 4 : AudioCommonManager.Inst.PlayAudio (AUDIO_ID.CHIP_BIGWIN, false, false);break;
		case 5 : AudioCommonManager.Inst.PlayAudio (AUDIO_ID.CHIP_JACKPOT, false, false);break;
		}
	}

	void Play_DropChip(int level)
	{
		int idx = level - 1;
		// Guards the five-entry tables against an out-of-range level.
		if (idx < 0 || idx >= 5)
			return;

		float speed = va_Speeds[idx];
		float duration = va_Durations[idx];
		int count = va_Counts[idx];

		Animator3D ani = animatorDropChip;

		// All four settings are assigned before Run, so a burst never keeps values left over from
		// an earlier loop run.
		ani.ObjectPrefab = new Transform[]{modelChip};
		ani.StartSpeed = speed;
		ani.Duration = duration;
		ani.Count = count;
		
		ani.Run();
	}

	void Play_FallChip(int level)
	{
		int idx = level - 1;
		if (idx < 0 || idx >= 5)
			return;

		float speed = va_Speeds[idx];
		float duration = va_Durations[idx];
		int count = va_Counts[idx];
		
		Animator3D ani = animatorFallChip;

		ani.ObjectPrefab = new Transform[]{modelChip};
		ani.StartSpeed = speed;
		ani.Duration = duration;
		ani.Count = count;
		
		ani.Run();
	}

	/// <summary>
	/// First gives this camera's target texture to the title controller if one exists. The CHIPGEM
	/// types start two independent coroutines; countPerSecGem defaults to 0, which makes gem bursts
	/// with a count of 0.
	/// </summary>
	public	void	Loop_Play(UIRule.CHIP_DROPTYPE type, int countPerSecChip, int countPerSecGem = 0)
	{
		if (WinTitleController.Inst != null) {
			WinTitleController.Inst.SetRenderTargetTexture(cam.targetTexture);
		}

		switch(type)
		{
		case UIRule.CHIP_DROPTYPE.POINT_DROP_CHIP :
			StartCoroutine(PlayLoopDrop( ChipType.chip, countPerSecChip));
			break;
		case UIRule.CHIP_DROPTYPE.POINT_DROP_CHIPGEM:
			StartCoroutine(PlayLoopDrop( ChipType.chip, countPerSecChip));
			StartCoroutine(PlayLoopDrop( ChipType.gem, countPerSecGem));
			break;

		case UIRule.CHIP_DROPTYPE.FALL_DOWN_CHIP :
			StartCoroutine(PlayLoopFall( ChipType.chip, countPerSecChip));
			break;
		case UIRule.CHIP_DROPTYPE.FALL_DOWN_CHIPGEM:
			StartCoroutine(PlayLoopFall( ChipType.chip, countPerSecChip));
			StartCoroutine(PlayLoopFall( ChipType.gem, countPerSecGem));
			break;

		case UIRule.CHIP_DROPTYPE.SIDE_DROP_CHIP :
			StartCoroutine(PlayLoopSide( ChipType.chip, countPerSecChip));
			break;
		case UIRule.CHIP_DROPTYPE.SIDE_DROP_CHIPGEM:
			StartCoroutine(PlayLoopSide( ChipType.chip, countPerSecChip));
			StartCoroutine(PlayLoopSide( ChipType.gem, countPerSecGem));
			break;
		}
	}

	public	void Loop_Stop()
	{
		// This ends every loop coroutine on this component, but not a burst already running, so
		// each animator that is still playing is stopped below.
		StopAllCoroutines ();

		if (animatorDropChip.IsPlaying()) { animatorDropChip.Stop(); }
		if (animatorDropGem.IsPlaying()) { animatorDropGem.Stop(); }
		if (animatorFallChip.IsPlaying()) { animatorFallChip.Stop(); }
		if (animatorFallGem.IsPlaying()) { animatorFallGem.Stop(); }
		
		if (animatorSideLeftChip.IsPlaying()) { animatorSideLeftChip.Stop(); }
		if (animatorSideRightChip.IsPlaying()) { animatorSideRightChip.Stop(); }
		if (animatorSideLeftGem.IsPlaying()) { animatorSideLeftGem.Stop(); }
		if (animatorSideRightGem.IsPlaying()) { animatorSideRightGem.Stop(); }
	}

	/// <summary>
	/// The burst lasts 10 seconds and the wait is 10 seconds, so bursts follow each other back to
	/// back until the coroutine is stopped.
	/// </summary>
	IEnumerator PlayLoopDrop(ChipType type, int countPerSec)
	{
		float duration = 10f;
		while (true)
		{
			DropChip(type, countPerSec, duration);

			yield return new WaitForSeconds(duration);
		}
	}

	IEnumerator PlayLoopFall(ChipType type, int countPerSec)
	{
		float duration = 10f;
		while (true)
		{
			FallChip(type, countPerSec, duration);
			
			yield return new WaitForSeconds(duration);
		}
	}

	IEnumerator PlayLoopSide(ChipType type, int countPerSec)
	{
		float duration = 10f;
		while (true)
		{
			SideChip(type, countPerSec, duration);

			yield return new WaitForSeconds(duration);
		}
	}

	void DropChip(ChipType type, int countperSec, float duration)
	{
		float speed = dropSpeed;
		// The count is truncated to int: 10 seconds at 3 per second gives 30.
		int count = (int)(duration * countperSec);
		
		Animator3D ani	= (type == ChipType.chip)? animatorDropChip : animatorDropGem;

		ani.ObjectPrefab = type == ChipType.chip? new Transform[]{modelChip} : modelGem;
		ani.StartSpeed = speed;
		ani.Duration = duration;
		ani.Count = count;
		
		ani.Run();
	}

	void FallChip(ChipType type, int countperSec, float duration)
	{
		float speed = fallSpeed;
		int count = (int)(duration * countperSec);
		
		Animator3D ani	= (type == ChipType.chip)? animatorFallChip : animatorFallGem;
		
		ani.ObjectPrefab = type == ChipType.chip? new Transform[]{modelChip} : modelGem;
		ani.StartSpeed = speed;
		ani.Duration = duration;
		ani.Count = count;
		
		ani.Run();
	}

	/// <summary>
	/// The left and right animators each get the full count, so 5 per second makes 50 per side and
	/// 100 in total.
	/// </summary>
	void SideChip(ChipType type, int countperSec, float duration)
	{
		float speed = sideSpeed;
		int count = (int)(duration * countperSec);
		
		Animator3D sani, ani;

		ani				= (type == ChipType.chip)? animatorSideLeftChip : animatorSideLeftGem;
		ani.ObjectPrefab = type == ChipType.chip ? new Transform[]{modelChip} : modelGem;
		ani.StartSpeed = speed;
		ani.Duration = duration;
		ani.Count = count;
		ani.Run();

		sani			= (type == ChipType.chip)? animatorSideRightChip : animatorSideRightGem;
		sani.ObjectPrefab = type == ChipType.chip ? new Transform[]{modelChip} : modelGem;
		sani.StartSpeed = speed;
		sani.Duration = duration;
		sani.Count = count;
		sani.Run();
	}


	/// <summary>
	/// Instantiating runs Awake on the new object, which sets Inst. With useTargetTexture false the
	/// camera's target texture is cleared, so it renders without one.
	/// </summary>
	public	static	void	INIT(CameraClearFlags flag = CameraClearFlags.SolidColor, bool useTargetTexture = true)
	{
		GameObject obj = Instantiate(Resources.Load("Prefab/WinEffect/CameraWinChip")) as GameObject;
		obj.name = "CameraWinChip";
		obj.GetComponent<Camera>().clearFlags = flag;
		
		if (!useTargetTexture)
			obj.GetComponent<Camera>().targetTexture = null;
	}
	
	/// <summary>
	/// Destroying the object triggers OnDestroy, which clears Inst; this does nothing when no
	/// instance exists.
	/// </summary>
	public	static	void	CLOSE()
	{
		if (Inst != null)
		{
			Inst.DoDestroy();
		}
	}
}
