/*
 * Displays one NPC dialogue window. Show fills the label, picks either a mission icon or a slot
 * banner, turns on the animator chosen by the NpcType value and plays "play" on it and on the
 * window. OnClose is called by a button, or by AutoClose after five seconds in auto mode. It plays
 * "disappear" on both animators, and OnFinishAnim then polls each frame until neither is still in
 * that state before it runs the callback and whenClose and deactivates everything. The npcType,
 * callbackFunc and whenClose fields carry state from Show to the closing coroutine, so Show must
 * run before OnClose.
 */
using System;
using System.Collections;
using UnityEngine;
using Define;
using Helper;

namespace GameCommon
{
    public class Npc : MonoBehaviour
    {
        /// <summary>
        /// Values index the animators array through an int cast, so the serialized array must
        /// follow this order: Female 0, Male 1, BunnyGirl 2.
        /// </summary>
        public enum NpcType
        {
            Female,
            Male,
            BunnyGirl
        }

        private const string playState = "play";
        private const string disappearState = "disappear";
        /// <summary>
        /// Minimum label height in pixels that Show pads the text up to.
        /// </summary>
        private const int minHeight = 200;

        [SerializeField]
        private UISprite npcWindowImage;
        /// <summary>
        /// Target size handed to TextureCacheManager when the banner image is attached.
        /// </summary>
        readonly Vector2 bannerSize = new Vector2(290, 390);
        
        [SerializeField]
        private UILabel npcText;
        [SerializeField]
        private UITexture bannerTexture;
        [SerializeField]
        private UITexture iconTexture;
        [SerializeField]
        private Animator[] animators;
        [SerializeField]
        private Animator npcWindowAnimator;

        private System.Action callbackFunc;
        private System.Action whenClose;
        private NpcType npcType;

        public void Show(NpcType type, System.Action whenClose, NpcManager.SituationType situationType, string text, System.Action callback = null, object param = null)
        {
            gameObject.SetActive(true);

            npcType = type;
            // ResizeHeight lets the label grow with its text, so the height check below reflects
            // the number of lines.
            npcText.overflowMethod = UILabel.Overflow.ResizeHeight;
            npcText.text = text;
            
            // At least one newline is always appended, even to text that is already tall enough,
            // and more are added until the height reaches 200, so short messages still fill the
            // window.
            do
            {
                npcText.text += '\n';
            }
            while (npcText.height < minHeight);
            
            string spriteName = GetSpriteName(situationType);

            // A param means a banner and takes precedence. The icon appears only when there is no
            // param and the situation maps to a sprite; with neither, both are hidden.
            bool useIcon = (param == null && spriteName != null);
            bool useBanner = (param != null);
            
            iconTexture.transform.parent.gameObject.SetActive(useIcon);
            bannerTexture.gameObject.SetActive(useBanner);
            
            if (useIcon)
            {
                iconTexture.mainTexture = Resources.Load<Texture2D>("Textures/MissionIcon/" + spriteName); 
                iconTexture.MakePixelPerfect();
            }
            else if (useBanner)
            {
                // Here param must be a boxed int slot id; the cast throws for any other type.
                Define.InfoRule.LobbyAllSlot slot = ISingleton<LobbyAllSlotManager>.Inst.Get((int) param);
                TextureCacheManager.Inst.Attach(bannerTexture, slot.image, bannerSize);
            }

            // Moves the window's top anchor to 230 instead of 100 when an icon or banner takes the
            // space above the text.
            npcWindowImage.topAnchor.absolute = (useIcon || useBanner) ? 230 : 100;
            int idx = (int) type;
            animators[idx].transform.parent.gameObject.SetActive(true);
            // Starting at normalized time 0 restarts the animation even when the state is already
            // current.
            animators[idx].Play(playState, -1, 0f);

            npcWindowAnimator.gameObject.SetActive(true);
            npcWindowAnimator.Play(playState, -1, 0f);

            // slotManager may be null; auto close starts only when it exists and reports auto
            // mode.
            if(Main.Inst.slotManager != null && Main.Inst.slotManager.IsAuto())
            {
                StartCoroutine("AutoClose");
            }

            // Stored for OnFinishAnim, which reads them once the closing animation ends.
            this.callbackFunc = callback;
            this.whenClose = whenClose;
        }

        public void OnClose()
        {
            // When LockExecute.LOCK returns false for the "npcButton" key, the close is skipped,
            // so a repeated tap or an auto close does not start a second closing sequence.
            if(LockExecute.LOCK("npcButton", 1f) == false)
                return;

            animators[(int) npcType].Play(disappearState, -1, 0f);
            npcWindowAnimator.Play(disappearState, -1, 0f);
            
            StartCoroutine("OnFinishAnim");
        }

        private IEnumerator AutoClose()
        {
            yield return new WaitForSeconds(5);
            OnClose();
        }
        
        /// <summary>
        /// Returns null for situations without a reward icon, which makes Show hide the icon
        /// holder.
        /// </summary>
        private string GetSpriteName(NpcManager.SituationType situationType)
        {
            switch (situationType)
            {
                case NpcManager.SituationType.NpcCareChip:
                    return "ingame_popup_mission_reward_chip";
                case NpcManager.SituationType.NpcCareCollection:
                    return "npccare_reward_luckybox";
                case NpcManager.SituationType.NpcCareFreeSpin:
                    return "ingame_popup_mission_reward_freespin";
                default:
                    return null;
            }
        }

        private IEnumerator OnFinishAnim()
        {
            while(true)
            {
                // Yielding before the check gives the animators a frame to enter the disappear
                // state requested in OnClose.
                yield return null;
                // Closing goes on only once both animators have left the disappear state, that is,
                // once the exit animations have finished.
                if(animators[(int)npcType].GetCurrentAnimatorStateInfo(0).IsName(disappearState))
                    continue;
                if(npcWindowAnimator.GetCurrentAnimatorStateInfo(0).IsName(disappearState))
                    continue;

                if (callbackFunc != null)
                {
                    callbackFunc();
                }

                // Cleared so that a later close without a new Show does not run the same callback
                // again.
                callbackFunc = null;
                
                // Stops a pending AutoClose so it cannot start another close after the window is
                // hidden.
                StopAllCoroutines();
                // whenClose is called without a null check, so Show needs a non-null close
                // handler; NpcManager passes OnCloseNpc here.
                whenClose();

                animators[(int)npcType].transform.parent.gameObject.SetActive(false);
                npcWindowAnimator.gameObject.SetActive(false);
                gameObject.SetActive(false);

                break;
            }
        }
    }
}
