/*
 * Spawns a touch effect where the pointer goes down, then again every 0.2 seconds while it is
 * held. A spawn is skipped when it would land within 0.05 units of the previous one. Each effect
 * is an active clone of TouchPoint, and OnPointFinished destroys whatever object it is passed.
 * INIT loads the effect prefab as a child of the UI Root.
 */
using UnityEngine;

public class TouchPointer : MonoBehaviour {

	public GameObject	TouchPoint;
	
	private bool        bTouched    = false;
	private float		touchTime		= 0f;		// 터치 되고 지난 시간
	private float       replayPlaytime= 0.2f;	// 1초에 5번 재생
	private Vector3      lastTouchPoint = Vector3.zero;
	
	
	// Use this for initialization
	void Start()
	{
		TouchPoint.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update()
	{
				
		if(!bTouched)
		{
			if( Input.GetMouseButtonDown(0) == true)
			{
				bTouched = true;
				Play();
			}
		}
		else
		{
			if( Input.GetMouseButtonUp(0) == true)
			{
				bTouched = false;
				touchTime = 0.0f;
				lastTouchPoint   = Vector3.zero;
			}
			else
			{
				touchTime += Time.deltaTime;
				if(touchTime >= replayPlaytime )
				{
					// Subtracting instead of resetting keeps the 0.2 s rhythm when a frame
					// overshoots: a total of 0.23 s leaves 0.03 s toward the next spawn.
					touchTime -= replayPlaytime;
					Play();
				}
			}
		}		
	}
	
	
	// Sprite 재생
	private void Play()
	{	
		Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.lastEventPosition);
		// z is set to 0 here, and lastTouchPoint is either zero or an earlier point made the same
		// way, so the distance test compares only x and y.
		Vector3 inputPoint = new Vector3( ray.origin.x,ray.origin.y, 0f );
		
		// 이전 위치와 0.05f 초과 차이일 경우만 재생
		if( Vector3.Distance(inputPoint, lastTouchPoint) <= 0.05f )
		{
			return;
		}
		
		GameObject clone = Util.Instantiate(TouchPoint, null) as GameObject;
		clone.transform.position = inputPoint;
		clone.SetActive(true);
		
		lastTouchPoint   = inputPoint; 
	}
	
	// Sprite 애니메이션 재생 완료 시 제거
	public void OnPointFinished(GameObject obj)
	{
		Destroy(obj);
	}
	
	public static void INIT()
	{
		GameObject root = GameObject.Find("UI Root");
		GameObject TouchPointer = Instantiate(Resources.Load("Prefab/Effect_TouchPoint")) as GameObject;
		TouchPointer.transform.parent = root.transform;
		TouchPointer.transform.position = Vector3.zero;
		TouchPointer.transform.localScale = Vector3.one;
	}
}
