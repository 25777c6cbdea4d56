/*
 * Shows an in-game popup for inviting friends to the current table. Each enable plays the open
 * tween, requests the friend list behind a loading overlay, disables the invite button and resets
 * the checked count. The getfriends reply builds one list item for each friend that qualifies, and
 * each item's toggle calls back so the invite button stays enabled only while at least one item is
 * checked. Inviting sends the checked ids with the current slot and table ids and then closes;
 * closing reverses the tween and destroys the object when it finishes.
 */
using System.Collections.Generic;
using DB2Struct;
using SimpleJSON;
using UnityEngine;

namespace InGame.InviteFriend
{
    public class PopupInvite : GameBehaviour
    {
        [SerializeField] private UIButton btnInvite;
        [SerializeField] private UIGrid grid;
        [SerializeField] private TweenScale tween;

        private readonly List<InviteFriendListItem> items = new List<InviteFriendListItem>();
        private readonly List<CharInfo> friendList = new List<CharInfo>();
        private GameObject inviteePrefab;
        /// <summary>
        /// Running count of checked items, kept by UpdateInviteButton and reset on enable and on
        /// close.
        /// </summary>
        private int checkedItemCount;

        /// <summary>
        /// Built once in Start so the same delegate can be added to the tween in WhenClosing and
        /// removed again in OnFinished.
        /// </summary>
        private EventDelegate whenFinished;

        private void Start()
        {
            inviteePrefab = AssetBundleManager.getAsset<GameObject>(Define.AssetBundle.InviteeFriendListItem);
            whenFinished = new EventDelegate(this, "OnFinished");
        }

        private void OnEnable()
        {
            tween.Play(true);
            grid.GetComponentInParent<UIScrollView>().ResetPosition();

            Helper.LoadingAttacher.ATTACH(gameObject);
            NetSender.Inst.Request_FriendList();

            btnInvite.isEnabled = false;
            checkedItemCount = 0;
            BackButtonController.Inst.Register(this, Close);
        }

        private void InitList(SimpleJSON.JSONNode node)
        {
            var array = node["characterFriends"].AsArray;
            friendList.Clear();

            for (var i = 0; i < array.Count; i++)
            {
                // A FindUser index of 0 or more means OthersMgr already tracks that character, so
                // it is left out of the list.
                if (Main.Inst.gameManager.OthersMgr.FindUser(array[i]["characterID"].Value) > -1)
                {
                    continue;
                }

                friendList.Add(new CharInfo(array[i]));
            }

            // Orders by VIP tier descending, then level descending, then name ascending; e.g. two
            // tier-3 friends at levels 10 and 12 put the level-12 one first.
            friendList.Sort((a, b) =>
            {
                if (a.VipTier > b.VipTier)
                {
                    return -1;
                }

                if (a.VipTier < b.VipTier)
                {
                    return 1;
                }

                if (a.Level > b.Level)
                {
                    return -1;
                }

                if (a.Level < b.Level)
                {
                    return 1;
                }

                return string.Compare(a.Name, b.Name);
            });

            for (var i = 0; i < friendList.Count; i++)
            {
                // Friends with ActivityTime 0 or below stay in friendList but get no item, so the
                // index passed to Init is the position in the sorted list and can skip numbers.
                if (friendList[i].ActivityTime <= 0)
                {
                    continue;
                }

                var item = Util.Instantiate(inviteePrefab, grid.gameObject);
                var inviteFriendListItem = item.GetComponent<InviteFriendListItem>();
                items.Add(inviteFriendListItem);
                inviteFriendListItem.Init(friendList[i], i, UpdateInviteButton);
                inviteFriendListItem.gameObject.SetActive(true);
            }

            grid.Reposition();
        }

        //--------------------------------------------------- 버튼 이벤트 ----------------------------------------------------------

        public void OnClickClose()
        {
            Close();
        }

        /// <summary>
        /// Collects the ids of checked items in list order and sends them together with the current
        /// slot id and table id.
        /// </summary>
        public void OnClickInvite()
        {
            var invited = new List<long>();

            for (var i = 0; i < items.Count; i++)
            {
                if (items[i].IsChecked)
                {
                    invited.Add(items[i].Id);
                }
            }

            NetSender.Inst.Request_InviteTable(invited.ToArray(), Main.Inst.gameManager.currentSlotID, Main.Inst.gameManager.tableID);
            Close();
        }

        //--------------------------------------------------- 버튼 이벤트 ----------------------------------------------------------

        public void Close()
        {
            checkedItemCount = 0;
            WhenClosing();
            BackButtonController.Inst.Unregister(this);
        }

        public override void OnReceiveNetwork(Param param)
        {
            if (param.netData.key == "getfriends")
            {
                Helper.LoadingAttacher.DEATTACH(gameObject);
                InitList(param.netData.N);
            }
        }

        /// <summary>
        /// Each toggle moves the count by one; the clamp keeps it from going below zero, e.g. an
        /// uncheck reported at 0 leaves it at 0 rather than -1.
        /// </summary>
        private void UpdateInviteButton(InviteFriendListItem item)
        {
            if (item.IsChecked)
            {
                checkedItemCount++;
            }
            else
            {
                checkedItemCount--;
            }

            checkedItemCount = Mathf.Clamp(checkedItemCount, 0, int.MaxValue);
            btnInvite.isEnabled = checkedItemCount > 0;
        }

        /// <summary>
        /// Reverses the tween and waits for it to finish; the destroy itself happens in OnFinished.
        /// </summary>
        private void WhenClosing()
        {
            tween.Play(false);
            tween.AddOnFinished(whenFinished);
        }

        private void OnFinished()
        {
            // The finish handler is removed before the destroy so it is not left attached to the
            // tween.
            tween.RemoveOnFinished(whenFinished);
            Destroy(gameObject);
        }
    }
}
