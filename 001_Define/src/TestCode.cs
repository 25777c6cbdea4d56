/*
 * Test harness for win effects: Start gathers the ForecastController components on objects tagged
 * WinEffect, grouped by forecastId, plus a candle controller, and Effect plays them by number.
 * EffectLoop cycles numbers 1 to 5 every five seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestCode : MonoBehaviour {

    GameObject[] eventObjects;
    bool _testPlay = false;
    float _testTimer = 0.0f;


    // testForecast
    Dictionary<int, List<ForecastController>> forecasts;
    Slot006.CandleController candleCont;

    public long testValue=3000;

	// Use this for initialization
	void Start ()
    {
        // testForecast
        eventObjects = GameObject.FindGameObjectsWithTag("WinEffect");
        forecasts = new Dictionary<int,List<ForecastController>>();
        foreach (GameObject go in eventObjects)
        {
            var cs = go.GetComponents<ForecastController>();
            foreach(var c in cs)
            {
                // Controllers sharing a forecastId are gathered into one list so Effect can play
                // them together.
                if (!forecasts.ContainsKey(c.forecastId))
                {
                    forecasts.Add(c.forecastId, new List<ForecastController>(){c});
                }
                else
                {
                    forecasts[c.forecastId].Add(c);
                }
            }
            // 캔들만 따로 존재.
            if(go.GetComponent<Slot006.CandleController>()!=null)
            {
                // If several objects carry a CandleController, the last one found is kept.
                this.candleCont = go.GetComponent<Slot006.CandleController>();
            }
        }
	}

    void Update()
    {
    }

    IEnumerator EffectLoop()
    {
        int temp = 0;
        while (true)
        {
            yield return new WaitForSeconds(5);
            Effect(temp + 1);
            // temp runs 0 to 4, so Effect receives 1, 2, 3, 4, 5 and then starts over at 1.
            if (++temp >= 5) temp = 0;
        }
    }

    void Effect(int i)
    {
        // Numbers 1 to 3 play forecast groups, 4 and 5 play the candle as CANDLE and BIGWIN, and
        // any other number does nothing.
        if (i >= 1 && i <= 3)
        {
            if (forecasts.ContainsKey(i))
            {
                foreach (var c in forecasts[i])
                {
                    c.OnPlay.Invoke();
                }
            }
        }
        else if (this.candleCont != null)
        {
            if (i == 4)
            {
                this.candleCont.OnPlay(Define.GameRule.WIN_GRADE.CANDLE);
            }
            else if (i == 5)
            {
                this.candleCont.OnPlay(Define.GameRule.WIN_GRADE.BIGWIN);
            }
        }
    }

    void ReFoundForecasts()
    {
        // Reuses the eventObjects array from Start, so Start must have run; lists already in the
        // dictionary are appended to, not cleared, so rescanning the same objects adds each
        // controller again.
        if (forecasts == null) forecasts = new Dictionary<int, List<ForecastController>>();

        foreach (GameObject go in eventObjects)
        {
            var cs = go.GetComponents<ForecastController>();
            foreach (var c in cs)
            {
                if (!forecasts.ContainsKey(c.forecastId))
                {
                    forecasts.Add(c.forecastId, new List<ForecastController>() { c });
                }
                else
                {
                    forecasts[c.forecastId].Add(c);
                }
            }
            // 캔들만 따로 존재.
            if (go.GetComponent<Slot006.CandleController>() != null)
            {
                this.candleCont = go.GetComponent<Slot006.CandleController>();
            }
        }
    }
}
