/*
 * Runs the Slot010 hint forecasts and the candle effect. Awake adds forecasts 1 to 3, each playing
 * more hint animators than the one before, with matching audio. Candle and win grades play the
 * candle. Bigwin and jackpot play all three hints. Hint 3 cancels the candle and hides its own
 * object list until it ends. A coroutine started in Awake polls every frame while isPlay is true
 * and calls StopEffect once no hint and no candle is still playing.
 */
using Define;
using GameRule = Define.GameRule;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Slot010
{
    public class HintAndCandleController : WinEffectController
    {
        private const string playState = "play";

        [SerializeField] private Animator[] hint1Animator;
        [SerializeField] private Animator hint2Animator;
        [SerializeField] private Animator hint3Animator;
        [SerializeField] private Animator candleAnimator;

        [SerializeField]
        private GameObject[] disableObjsOnCandle;

        [SerializeField]
        private GameObject[] disableObjsOnHint3;

        private void Awake()
        {
            // Each forecast id gets its own ForecastController on this object, and each callback
            // plays hints and the hint audio for that id.
            var controller = gameObject.AddComponent<ForecastController>();
            controller.forecastId = 1;
            controller.OnPlay = () =>
            {
                PlayHint1();
                PlayAudio(1);
            };

            controller = gameObject.AddComponent<ForecastController>();
            controller.forecastId = 2;
            controller.OnPlay = () =>
            {
                PlayHint1();
                PlayHint2();
                PlayAudio(2);
            };

            controller = gameObject.AddComponent<ForecastController>();
            controller.forecastId = 3;
            controller.OnPlay = () =>
            {
                PlayAllHints();
                PlayAudio(3);
            };

            // Started by name and never stopped here. While isPlay is false it only yields.
            StartCoroutine("CheckAnimationFinish");
        }

        private IEnumerator CheckAnimationFinish()
        {
            while (true)
            {
                if (base.isPlay == false)
                {
                    yield return null;
                    continue;
                }

                // Stops the effect only when both hint1 animators at indexes 0 and 1, hint2, hint3
                // and the candle's level1 state have all finished. hint1Animator therefore needs
                // at least two entries.
                if (hint1Animator[0].GetCurrentAnimatorStateInfo(0).IsName(playState) == false)
                {
                    if (hint1Animator[1].GetCurrentAnimatorStateInfo(0).IsName(playState) == false)
                    {
                        if (hint2Animator.GetCurrentAnimatorStateInfo(0).IsName(playState) == false)
                        {
                            if (hint3Animator.GetCurrentAnimatorStateInfo(0).IsName(playState) == false)
                            {
                                if (candleAnimator.GetCurrentAnimatorStateInfo(0).IsName("level1") == false)
                                {
                                    StopEffect();
                                }
                            }
                        }
                    }
                }

                yield return null;
            }
        }

        public override void OnPlay(Define.GameRule.WIN_GRADE winGrade)
        {
            // While hint 3 is playing, grades at or below G3 are ignored, and higher grades go on
            // to the base class.
            if (hint3Animator.GetCurrentAnimatorStateInfo(0).IsName(playState))
            {
                if (winGrade <= GameRule.WIN_GRADE.G3)
                {
                    return;
                }
            }

            base.OnPlay(winGrade);
        }

        protected override void OnCandleEffect()
        {
            onPlayCandle();

            candleAnimator.Play("level1", -1, 0);
            // Started by name so that StopCandle can stop it with StopCoroutine.
            StartCoroutine("CheckCandleFinish");
        }

        void StopCandle()
        {
            StopCoroutine("CheckCandleFinish");

            // Resets the candle to idle, turns off all of its child objects and re-enables the
            // objects that onPlayCandle hid.
            candleAnimator.Play("idle", -1, 0);
            for (int i = 0; i < candleAnimator.transform.childCount; i++)
                candleAnimator.transform.GetChild(i).gameObject.SetActive(false);

            for (int i = 0; i < disableObjsOnCandle.Length; i++)
                disableObjsOnCandle[i].gameObject.SetActive(true);
        }

        private IEnumerator CheckCandleFinish()
        {
            // Skips one frame so the level1 Play has taken effect. Otherwise the previous state
            // could be read and the candle would end at once.
            yield return null;

            while (true)
            {
                if (candleAnimator.GetCurrentAnimatorStateInfo(0).IsName("level1") == false)
                {
                    StopCandle();
                    StopEffect();
                    break;
                }

                yield return null;
            }
        }

        protected override void OnWinEffect()
        {
            OnCandleEffect();
        }

        protected override void OnBigwinEffect()
        {
            PlayAllHints();
        }

        protected override void OnJackpotEffect()
        {
            PlayAllHints();
        }

        void onPlayCandle()
        {
            for (int i = 0; i < disableObjsOnCandle.Length; i++)
                disableObjsOnCandle[i].gameObject.SetActive(false);
        }

        void onPlayHint3()
        {
            // Cancelling the candle first re-enables disableObjsOnCandle before hint 3 hides its
            // own list.
            StopCandle();

            for (int i = 0; i < disableObjsOnHint3.Length; i++)
                disableObjsOnHint3[i].gameObject.SetActive(false);
        }

        private void PlayHint1()
        {
            // Sets isPlay itself, so the polling coroutine also watches hints started from
            // forecast callbacks.
            isPlay = true;

            for (int i = 0; i < hint1Animator.Length; i++)
                hint1Animator[i].Play(playState, -1, 0);
        }

        private void PlayHint2()
        {
            isPlay = true;

            hint2Animator.Play(playState, -1, 0);
        }

        private void PlayHint3()
        {
            isPlay = true;

            onPlayHint3();
            hint3Animator.Play(playState, -1, 0);

            StartCoroutine("CheckHint3Finish");
        }

        private IEnumerator CheckHint3Finish()
        {
            yield return null;

            while (true)
            {
                if (hint3Animator.GetCurrentAnimatorStateInfo(0).IsName(playState) == false)
                {
                    // Hint 3's hidden objects are restored only here, once its play state ends.
                    for (int i = 0; i < disableObjsOnHint3.Length; i++)
                        disableObjsOnHint3[i].gameObject.SetActive(true);
                    StopEffect();
                    break;
                }

                yield return null;
            }
        }

        private void PlayAllHints()
        {
            PlayHint1();
            PlayHint2();
            PlayHint3();
        }

        void PlayAudio(int forecastId)
        {
            // Maps the forecast id onto the audio enum, starting at HINT1. Id 1 gives HINT1, id 2
            // gives HINT1 + 1, and id 3 gives HINT1 + 2. Results outside HINT1..HINT3 trigger no
            // audio.
            var audioType = (AUDIO_TYPE)(forecastId + ((int)AUDIO_TYPE.HINT1 - 1));
            if (AUDIO_TYPE.HINT1 <= audioType && audioType <= AUDIO_TYPE.HINT3)
            {
                GameBehaviour.Trigger("OnPlayAudio", audioType);
            }
        }
    }
}
