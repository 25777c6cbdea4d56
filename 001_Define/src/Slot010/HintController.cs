/*
 * Slot010 hint effect. It hides the listed objects before the base animation plays and re-enables
 * them right after the base StopEffect.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Slot010
{
    public class HintController : DefaultHintController
    {
        [SerializeField]
        private List<GameObject> disableObjectsWhenPlay = new List<GameObject>();

        protected override void StopEffect()
        {
            base.StopEffect();
            // Restores the objects with a direct call after base.StopEffect, with no delayed
            // action.
            WhenAnimatorFinished();
        }

        protected override void PlayAnimation()
        {
            foreach (var cur in disableObjectsWhenPlay)
                cur.SetActive(false);

            base.PlayAnimation();
        }

        public void WhenAnimatorFinished()
        {
            foreach (var cur in disableObjectsWhenPlay)
                cur.SetActive(true);
        }
    }
}
