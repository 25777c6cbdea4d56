/*
 * Arbitrates which win effects may play, based on their priority. It keeps one record per
 * controller holding its play and stop delegates. Each Add call registers or updates a record,
 * then asks IsPlayable whether to start now. A request that is blocked is dropped, not queued.
 * Records are never removed.
 */
using UnityEngine;
using System.Collections.Generic;
using Define;
using GameRule = Define.GameRule;

public class WinEffectControllerManager : MonoBehaviour
{
	/// <summary>
	/// Each constructor fills only one of the three play delegates, so the others stay null until a
	/// later Add of that kind.
	/// </summary>
	private class WinEffectControllerData
	{
		public WinEffectControllerData(WinEffectController controller, System.Action<GameRule.WIN_GRADE> funcWinGrade, System.Action stopFunc)
		{
			this.controller = controller;
			this.playFuncWithWinGrade = funcWinGrade;
			this.stopFunc = stopFunc;
		}
		public WinEffectControllerData(WinEffectController controller, System.Action<GameRule.NEW_WINGRADE> funcNewWinGrade, System.Action stopFunc)
		{
			this.controller = controller;
			this.playFuncWithWinNewGrade = funcNewWinGrade;
			this.stopFunc = stopFunc;
		}
		public WinEffectControllerData(WinEffectController controller, System.Action playFunc, System.Action stopFunc)
		{
			this.controller = controller;
			this.playFunc = playFunc;
			this.stopFunc = stopFunc;
		}
		public WinEffectController controller;
		public System.Action<GameRule.WIN_GRADE> playFuncWithWinGrade;
		public System.Action<GameRule.NEW_WINGRADE> playFuncWithWinNewGrade;
		public System.Action playFunc;
		public System.Action stopFunc;
	}

	private List<WinEffectControllerData> controllers = new List<WinEffectControllerData>();

	public	void	Add(WinEffectController controller, System.Action<GameRule.WIN_GRADE> playFunc, System.Action stopFunc, GameRule.WIN_GRADE grade)
	{
		WinEffectControllerData data = GetController(controller);
		if (data == null)
		{
			// The first Add stores the stop delegate; a later Add replaces only the play delegate
			// and keeps the stop delegate from the first call.
			controllers.Add(new WinEffectControllerData(controller, playFunc, stopFunc));
		}
		else
		{
			data.playFuncWithWinGrade = playFunc;
		}
		// IsPlayable may stop lower-priority effects as a side effect before this play starts.
		if (IsPlayable(controller.priority))
		{
			playFunc.Invoke(grade);
		}
	}

	public	void	Add(WinEffectController controller, System.Action<GameRule.NEW_WINGRADE> playFunc, System.Action stopFunc, GameRule.NEW_WINGRADE grade)
	{
		WinEffectControllerData data = GetController(controller);
		if (data == null)
		{
			controllers.Add(new WinEffectControllerData(controller, playFunc, stopFunc));
		}
		else
		{
			data.playFuncWithWinNewGrade = playFunc;
		}
		if (IsPlayable(controller.priority))
		{
			playFunc.Invoke(grade);
		}
	}

	public	void	Add(WinEffectController controller, System.Action playFunc, System.Action stopFunc)
	{
		WinEffectControllerData data = GetController(controller);
		if (data == null)
		{
			controllers.Add(new WinEffectControllerData(controller, playFunc, stopFunc));
		}
		else
		{
			data.playFunc = playFunc;
		}
		if (IsPlayable(controller.priority))
		{
			playFunc.Invoke();
		}
	}

	/// <summary>
	/// Controllers are matched by reference in a linear scan.
	/// </summary>
	private WinEffectControllerData GetController(WinEffectController controller)
	{
		for (int i = 0; i < controllers.Count; ++i)
		{
			if (controllers[i].controller == controller)
				return controllers[i];
		}
		return null;
	}

	/// <summary>
	/// Example: A at priority 1 is playing and B at 2 asks to play. Nothing higher is playing, so
	/// A's stop runs and B plays. If A had 3 and were playing, B would be refused. Equal
	/// priorities, including the caller's own record, neither block nor get stopped.
	/// </summary>
	private bool	IsPlayable(int priority)
	{
		if (priority < 0)
			return true;
	
		for (int i = 0; i < controllers.Count; ++i)
		{
			int p = controllers[i].controller.priority;
			// Only higher-priority controllers that are actually playing block the request.
			if (p >= 0 && p > priority && controllers[i].controller.IsPlaying())
				return false;
		}
		
		for (int i = 0; i < controllers.Count; ++i)
		{
			int p = controllers[i].controller.priority;
			// Lower-priority stop delegates run even for effects that are not currently playing.
			if (p >= 0 && p < priority)
				controllers[i].stopFunc();
		}

		return true;
	}
}
