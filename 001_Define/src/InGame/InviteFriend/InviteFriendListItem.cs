/*
 * One row in the friend invite list. It shows a friend's name, levels and profile picture.
 * Checkbox changes are reported to the parent through the updateInviteBtn callback, which receives
 * this row so the caller can read Id and IsChecked.
 */
using InfoRule = Define.InfoRule;
using Holoville.HOTween;
using UnityEngine;
using System;
using DB2Struct;
using Define;

namespace InGame.InviteFriend
{
    public class InviteFriendListItem : MonoBehaviour
    {
        [SerializeField] private UILabel lblName;
        [SerializeField] private UILabel lblVipLevel;
        [SerializeField] private UILabel lblUserLevel;
        [SerializeField] private UIToggle chkBox;
        [SerializeField] private UserInfoUIController userInfoUIController;
        [SerializeField] private GameObject lockLayer;
        [SerializeField] private UILabel lockLabel;
        private int index;
        public bool IsChecked { get { return this.chkBox.value; } }

        private System.Action<InviteFriendListItem> updateInviteBtn;
        public long Id { get; private set; }

        public void Init(CharInfo charInfo, int index, System.Action<InviteFriendListItem> updateInviteBtn)
        {
            this.Id = charInfo.Id;
            this.index = index;
            this.lblVipLevel.text = "VIP " + charInfo.VipTier;
            this.lblName.text = charInfo.Name;
            this.lblUserLevel.text = "Lv " + charInfo.Level;
            this.userInfoUIController.SetProfile(charInfo.Thumb, charInfo.Id.ToString(), charInfo.VipTier);

            InfoRule.LobbyAllSlot slot = ISingleton<LobbyAllSlotManager>.Inst.Get(Main.Inst.gameManager.currentSlotID);
            int level = charInfo.Level;
            // Friends below the current slot's limitLevel get the lock layer with the required
            // level instead of a checkbox.
            this.chkBox.gameObject.SetActive(level >= slot.limitLevel);
            this.lockLayer.SetActive(level < slot.limitLevel);
            this.lockLabel.text = string.Format("Lv{0} Lock",slot.limitLevel);


            // Alternates row backgrounds by index: even rows use bg1 and odd rows use bg2.
            this.transform.Find("Background").GetComponent<UISprite>().spriteName="popup_sroll_contents_list_bg"+((index%2)+1);

            this.updateInviteBtn = updateInviteBtn;
        }

        /// <summary>
        /// Forwards the toggle to the parent; nothing happens if no callback was given.
        /// </summary>
        public void OnChangeCheckBoxState()
        {
            if (this.updateInviteBtn != null)
            {
                this.updateInviteBtn(this);
            }
        }
    }
}
