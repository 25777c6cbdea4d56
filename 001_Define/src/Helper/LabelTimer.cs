/*
 * Runs a countdown on a UILabel that updates once per second. The GameBehaviour passed in stores
 * the deadline and the running coroutine, and its OnLabelTimerEnd is called when the time runs
 * out.
 */
using System.Collections;

using Define;

namespace Helper
{
    public class LabelTimer
    {
        public static void ATTACH( GameBehaviour com, UILabel label, float sec, Define.Common.TimeDisplayType displayType = Define.Common.TimeDisplayType.Format_Default, Define.Common.TimerType timerType = Define.Common.TimerType.DEFAULT_TYPE )
        {
            // Stopping the earlier coroutine keeps one timer per GameBehaviour; a new ATTACH
            // restarts it with the new duration.
            if (com.coroutineTimer != null)
            {
                com.StopCoroutine(com.coroutineTimer);
                com.coroutineTimer = null;
            }

            com.fLabelTimer = sec + UnityEngine.Time.realtimeSinceStartup;
            com.coroutineTimer = com.StartCoroutine(_Timer(com, label, sec, displayType, timerType));
        }

        private static IEnumerator _Timer( GameBehaviour com, UILabel label, float sec, Define.Common.TimeDisplayType displayType, Define.Common.TimerType timerType )
        {   
            com.fLabelTimer = sec + UnityEngine.Time.realtimeSinceStartup;
            float remainSec = 0.0f;

            while (true)
            {
                // The remaining time is recomputed from the stored realtime deadline on each pass,
                // so error from the waits never adds up.
                remainSec = com.fLabelTimer - UnityEngine.Time.realtimeSinceStartup;

                // Only DAY_TYPE and ONLY_HOUR write the label; other types leave the text alone
                // but still end and call OnLabelTimerEnd.
                switch( timerType )
                {
                    case Define.Common.TimerType.DAY_TYPE:
                        label.text = Util.SecToString_24H( (int)remainSec, displayType );
                        break;
					case Define.Common.TimerType.ONLY_HOUR:
						label.text = Util.SecToString_Hour( (int)remainSec, displayType );
						break;
                }
                yield return new UnityEngine.WaitForSeconds(1.0f);

				// The value checked is the one from before the wait: with 2.5 s the label shows 2,
				// 1, 0, then 0 again for -0.5, and the end callback fires one second later.
				if (remainSec < 0.0f)
				{
					com.coroutineTimer = null;
					com.OnLabelTimerEnd();
					break;
				}
			}
        }
    }
}
