/*
 * Describes the popup shown when free spins end. The private constructor sets fixed options. Init
 * fills the labels from the language table, loads the reward texture and picks the auto-close
 * time.
 */
using Define;
using GameRule = Define.GameRule;
using UnityEngine;
using System;


namespace InGame
{
    internal class FreespinResultPopupData : SimplePopupData
    {
        public UITexture rewardImage;

        /// <summary>
        /// Confirm and after-close both set the slot back to READY, so either way of leaving the
        /// popup returns the slot to that state.
        /// </summary>
        static Action _ok = () =>
        {
            Main.Inst.slotManager.SetState(GameRule.SLOT_STATE.READY);
        };

        static Action _close = () =>
        {
            Main.Inst.slotManager.SetState(GameRule.SLOT_STATE.READY);
        };


        private FreespinResultPopupData()
        {
            option = new SimplePopup.Option()
            {
                title = "freespin:title",
                isCloseAfterConfirm = true,
                onConfirm = _ok,
                onAfterClose = _close,
                isManagedByPopupScheduler = true
            };
        }

        public void Init(string won, bool bAutoStateBeforeFreespin)
        {
            UILabel label = transform.Find("Content/Labels/Label").GetComponent<UILabel>();
            // The won amount is inserted into the freespin:chip text with string.Format.
            label.text = string.Format(ISingleton<LanguageTable>.Inst.Get("freespin:chip", null), won);

            UILabel congratulation = transform.Find("Content/Labels/Congratulation").GetComponent<UILabel>();
            congratulation.text = ISingleton<LanguageTable>.Inst.Get("freespin:complete_freespin", null);

            UILabel desc = transform.Find("Content/Labels/DescLabel").GetComponent<UILabel>();
            desc.text = ISingleton<LanguageTable>.Inst.Get("freespin:reward", null);

            rewardImage.mainTexture = Resources.Load<Texture2D>("Textures/MissionIcon/ingame_popup_mission_reward_freespin");
            rewardImage.MakePixelPerfect();
                
            // The auto-close time is 5 seconds when bAutoStateBeforeFreespin is true and 0
            // otherwise.
            option.autoCloseTime = bAutoStateBeforeFreespin ? 5.0f : 0.0f;
        }
    }
}
