/*
 * Slot010 candle effect. It hides the listed objects before the base animation plays and shows
 * them again after StopEffect.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Slot010
{
    public class CandleController : DefaultCandleController
    {
        [SerializeField]
        private List<GameObject> disableObjectsWhenPlay = new List<GameObject>();

        protected override void StopEffect()
        {
            base.StopEffect();
            // The objects are restored through Util.DelayAction with a delay of 0, not by a direct
            // call.
            Util.DelayAction(this, 0, WhenAnimatorFinished);
        }

        protected override void PlayAnimation(State state)
        {
            foreach (var cur in disableObjectsWhenPlay)
                cur.SetActive(false);
            base.PlayAnimation(state);
        }

        public void WhenAnimatorFinished()
        {
            foreach (var cur in disableObjectsWhenPlay)
                cur.SetActive(true);
        }
    }
}
