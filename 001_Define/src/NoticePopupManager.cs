/*
 * Queues notice requests and shows them one at a time through the NoticePopup found under the
 * scene's UIRoot. Request only enqueues. A coroutine started in Awake checks every half second,
 * finds the popup lazily, and dequeues the next item only while nothing is showing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NoticePopupManager : GameBehaviour
{
	private NoticePopup noticePopup;
	private Queue<Data> waitingList; 
	
	protected override void Awake()
	{
		base.Awake();
		waitingList = new Queue<Data>(); 
		StartCoroutine(ProcessList());
	}
	
	
	/// <summary>
	/// One instance is reused for every tick instead of allocating a new wait each loop.
	/// </summary>
	private WaitForSeconds waitForSec = new WaitForSeconds(0.5f);
	
	public void Request(Type type, object param)
	{
		waitingList.Enqueue(new Data(type, param));
	}
	
	private IEnumerator ProcessList()
	{
		while(true)
		{
			yield return waitForSec;
			
			if( noticePopup == null )
			{
				noticePopup = GetNoticePopup();
				continue;
			}
			
			if(waitingList.Count == 0 || noticePopup.IsShowing)
			{
				continue;
			}
			
			Data data = waitingList.Dequeue();			
			noticePopup.Set(data);
			noticePopup.Show();
		}
	}
	
	private NoticePopup GetNoticePopup()
	{
		UIRoot uiroot = FindObjectOfType<UIRoot>();
		
		if( uiroot == null )
			return null;
		
		return uiroot.GetComponentInChildren<NoticePopup>();
	}
	
	public enum Type
	{
		MissionAndAchievement,
	}
	
	public class Data
	{
		public Type type;
		public object param;
		
		public Data(Type type, object param)
		{
			this.type = type;
			this.param = param;
		}
	}
}
