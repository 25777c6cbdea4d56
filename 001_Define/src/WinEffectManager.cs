/*
 * Collects every "WinEffect"-tagged object and indexes those with a ForecastController by
 * forecastId. InitWinEffects must run before IsAllWinAnimationStop.
 */
using System.Collections.Generic;
using UnityEngine;

public class WinEffectManager
{
	GameObject[] eventObjects;
	Dictionary<int, ForecastController> forecasts;

	public WinEffectManager()
	{
	}

	public void InitWinEffects()
	{
		eventObjects = GameObject.FindGameObjectsWithTag("WinEffect");

		forecasts = new Dictionary<int, ForecastController>();

		foreach( GameObject obj in eventObjects)
		{
			ForecastController forecast = obj.GetComponent<ForecastController>();
			if( forecast != null )
			{
				if(!forecasts.ContainsKey(forecast.forecastId))
				{
					// On a duplicate forecastId the first controller is kept and the later one is
					// only logged.
					forecasts.Add(forecast.forecastId, forecast);
				}else {
					Debug.LogError("Same forecastID : " + obj.name);
				}
			}
		}
	}
	
	public bool IsAllWinAnimationStop()
	{
		foreach( GameObject s in eventObjects)
		{
			WinEffectController ctrl = s.GetComponent<WinEffectController>();
			// Forecast objects are skipped, and every other tagged object must carry a
			// WinEffectController.
			if(s.GetComponent<ForecastController>() != null)//forcast
			{ continue; }
			if(ctrl.IsPlaying() == true)
			{ return false; }
		}
		
		return true;
	}
}
