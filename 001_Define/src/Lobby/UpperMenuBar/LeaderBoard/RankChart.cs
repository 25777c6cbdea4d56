/*
 * Shows one leaderboard from a JSON payload as a recycled NGUI wrap-content list, plus a row for
 * the local player. Show picks the array for the requested board type, trims it to 100 entries,
 * and then either wires the Today, Yesterday and This Week tabs or lays out directly. ChangeTab
 * and UpdateData rebuild the pooled rows through SetWrapContent, and the wrap content calls
 * SetItemData as rows scroll, reading currentData by negated index. currentData and itemType must
 * therefore be set before any layout. The row prefab is loaded once into a static field shared by
 * every instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using Define.Extension;

namespace Lobby.UpperMenuBar.LeaderBoard
{
    public class RankChart : MonoBehaviour
    {
        /// <summary>
        /// Size of the row pool: at most this many prefab instances exist and the wrap content
        /// recycles them for longer lists, so 40 entries still create 12 rows.
        /// </summary>
        private const int maxItemCount = 12;
        
        private Type currentType;
        private LeaderboardItem.Type itemType;
        private SimpleJSON.JSONNode originalData;
        private SimpleJSON.JSONArray currentData;
        
        private List<LeaderboardItem> items = new List<LeaderboardItem>();
        /// <summary>
        /// Static so the asset-bundle load in OnEnable happens once and is reused by every
        /// RankChart.
        /// </summary>
        private static GameObject leaderboardItemPrefab;
        
        [System.Serializable]
        private class TabInfo
        {
            public TabController button;
            
            public DG_ON_TOUCH OnClick { get { return button.funcTouch; } set { button.funcTouch = value; } }
            
            public bool Enabled
            {
                get { return button.selected; }
                // The setter tolerates a missing button but the getter does not, so reading
                // Enabled with no button assigned throws.
                set
                {
                    if (button != null)
                        button.SetSelect(value);
                }
            }
        }
        
        [SerializeField] private TabInfo todayTab;
        [SerializeField] private TabInfo yesterdayTab;
        [SerializeField] private TabInfo thisWeekTab;
        
        private enum TabCateogory
        {
            None = -1,
            Today = 0,
            Yesterday = 1,
            ThisWeek = 2,
        }
        
        /// <summary>
        /// Stays None when Show finds a tab button unassigned; the lone-row height, the scroll
        /// offset and the player-row table index all branch on it.
        /// </summary>
        private TabCateogory currentTab = TabCateogory.None;
        public bool IsOpened { get; private set; }
        
        [SerializeField] private UIWrapContent wrapContent;
        [SerializeField] private UIScrollView scrollView;
        
        [SerializeField] private LeaderboardItem myInfo;
        
        public enum Type
        {
            Friends = 0,
            ChipLeaders,
            Popularity,
            Jackpot,
            Win
        }

        /// <summary>
        /// Selects one tab, swaps currentData to that tab's array and rebuilds the list, so the old
        /// rows must be destroyed before UpdateData creates the new pool.
        /// </summary>
        private void ChangeTab(TabCateogory category)
        {
            currentTab = category;
            
            switch (category)
            {
                case TabCateogory.Today:
                    todayTab.Enabled = true;
                    yesterdayTab.Enabled = false;
                    thisWeekTab.Enabled = false;
                    break;
                    
                case TabCateogory.Yesterday:
                    todayTab.Enabled = false;
                    yesterdayTab.Enabled = true;
                    thisWeekTab.Enabled = false;
                    break;
                    
                case TabCateogory.ThisWeek:
                    todayTab.Enabled = false;
                    yesterdayTab.Enabled = false;
                    thisWeekTab.Enabled = true;
                    break;
            }
            
            // Fetched through the lowercase type name plus the tab suffix, e.g. Jackpot with
            // Yesterday reads "jackpotYesterday".
            currentData = GetData(category);
            
            scrollView.Press(true);
            
            RemoveAllItems();
            UpdateData();
        }

        private void OnClickToday()
        {
            ChangeTab(TabCateogory.Today);
        }

        private void OnClickYesterday()
        {
            ChangeTab(TabCateogory.Yesterday);
        }

        private void OnClickThisWeek()
        {
            ChangeTab(TabCateogory.ThisWeek);
        }

		private void UpdateData()
        {
            // Without tabs the player row is looked up as the Today table, index 0.
            int tabIndex = currentTab != TabCateogory.None ? (int)currentTab : (int)TabCateogory.Today;

            UpdateMyInfo(tabIndex);

            SetWrapContent();
        }

         /// <summary>
         /// Subscribes SetItemData so that rows created later by SetWrapContent are filled as the
         /// wrap content positions them.
         /// </summary>
         void OnEnable()
         {
             IsOpened = true;
             
             if (leaderboardItemPrefab == null)
                leaderboardItemPrefab = AssetBundleManager.getAsset<GameObject>(Define.AssetBundle.LeaderboardItem);
            
			wrapContent.onInitializeItem += SetItemData;
		}

		private void OnDisable()
		{
			// Unsubscribing here keeps repeated enable and disable cycles from stacking duplicate
			// handlers.
			wrapContent.onInitializeItem -= SetItemData;
            wrapContent.SortBasedOnScrollMovement();
			IsOpened = false;
		}

		/// <summary>
		/// Activates the panel first, which runs OnEnable, then stores the type and payload;
		/// Popularity rows show likes and every other type shows chips.
		/// </summary>
		public void Show(Type type, SimpleJSON.JSONNode data)
        {
            gameObject.SetActive(true);

            currentType = type;
            originalData = data;
            itemType = (LeaderboardItem.Type)(type == Type.Popularity ? LeaderboardItem.Type.Like : LeaderboardItem.Type.Chip);
            
			// Jackpot and Win are tabbed boards, so their first array is the Today one; the other
			// three types read a fixed key.
			currentData = (type == Type.Jackpot || type == Type.Win) ? GetData(TabCateogory.Today) : GetData(type);
            // Removes entries from the end backwards so each Remove leaves lower indices in place;
            // e.g. 130 entries lose indices 129 down to 100.
            if (currentData.Count > 100)
            {
                for (int i = currentData.Count - 1; i >= 100; i--)
                {
                    currentData.Remove(i);
                }
            }

			scrollView.ResetPosition();

            // Tabs are used only when all three buttons are assigned; otherwise currentTab stays
            // None and the list is laid out once without tabs.
            if (todayTab.button != null && yesterdayTab.button != null && thisWeekTab.button != null)
            {
                todayTab.OnClick = OnClickToday;
                yesterdayTab.OnClick = OnClickYesterday;
                thisWeekTab.OnClick = OnClickThisWeek;
                
                ChangeTab(TabCateogory.Today);
            }
            else
            {
				UpdateData();
			}
        }

        public void Hide()
        {
            RemoveAllItems();

            scrollView.Press(true);
            
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Every live row with that character id refreshes, so duplicate entries all update.
        /// </summary>
        public void UpdateProfilePicture(string charId)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].characterId == charId)
                {
                    items[i].UpdateProfilePicture(charId);
                }
            }
        }

        private void RemoveAllItems()
        {
            for (int i = 0; i < items.Count; i++)
            {
                // Rows are detached and deactivated before Destroy because Destroy takes effect
                // only at the end of the frame, and the list is rebuilt in the same frame.
                items[i].transform.parent = null;
                items[i].gameObject.SetActive(false);
                Destroy(items[i].gameObject);
            }

            items.Clear();
        }

        /// <summary>
        /// With two or more entries the rows go under the wrap content, which fills them through
        /// SetItemData. With one entry the wrap content is hidden, and the single row sits under
        /// its parent and is filled here. With zero entries no row is made.
        /// </summary>
        private void SetWrapContent()
        {
            TextureCacheManager.Inst.Purge(true);

            scrollView.ResetPosition();

            GameObject obj = currentData.Count > 1 ? wrapContent.gameObject : wrapContent.transform.parent.gameObject;
            
            wrapContent.gameObject.SetActive(currentData.Count > 1);
            
            int itemCnt = Math.Min(maxItemCount, currentData.Count);
            
            if (itemCnt > 1 && wrapContent.gameObject.activeSelf)
                wrapContent.minIndex = -currentData.Count + 1;

            for (int i = 0; i < itemCnt; i++)
            {
                GameObject newObj = Util.Instantiate(leaderboardItemPrefab, obj);
                newObj.SetActive(true);
                var item = newObj.GetComponent<LeaderboardItem>();
                items.Add(item);
            }

            if (itemCnt == 1)
            {
                Vector3 pos = items[0].transform.localPosition;
                pos.y = currentTab != TabCateogory.None ? 552 : 628;
                items[0].transform.localPosition = pos;
                items[0].SetData(itemType, currentData[0], 0);   // no wrap content fills a lone item
            }

            // The tabbed layout is offset by -270 on Y, and only vertical wrapping is used.
            scrollView.ResetPositionForWrapContent(Vector2.zero, new Vector2(0, currentTab != TabCateogory.None ? -270 : 0), Define.Extension.NGUIExtension.WrappingOption.OnlyY);

            if (wrapContent.gameObject.activeSelf)
                wrapContent.SortBasedOnScrollMovement();
        }

        private void ResetScrollView(bool Redraw = true)
        {
            scrollView.Press(true);

            if (Redraw && wrapContent.isActiveAndEnabled)
            {
                Util.DelayAction(this, 0, wrapContent.WrapContent);
            }
        }

        /// <summary>
        /// If the local character appears in currentData, its entry and position fill the player
        /// row. If the search runs off the end, the row comes from the separate table in
        /// originalData named by GetTableName.
        /// </summary>
        private void UpdateMyInfo(int tabIndex = 0)
        {
            string charId = Main.Inst.gameManager.UserMgr.User.characterId;

            int index = 0;
			
			for (; index < currentData.Count; index++)
            {
                if (currentData[index]["characterID"].Value == charId)
                {
                    myInfo.SetData(itemType, currentData[index], index);
                    break;
                }
            }

			if (index == currentData.Count)
			{
				// E.g. Jackpot with tab index 1 reads "characterJackpotYesterday", while Friends
				// reads "characterAndFriends" whatever the tab.
				string tableName = GetTableName(currentType, tabIndex);
				myInfo.SetMyData(itemType, originalData[tableName]);
			}
        }

        private string GetTableName(Type charType, int tabIndex)
        {
            StringBuilder sb = new StringBuilder("character");
            
            switch (charType)
            {
                case Type.Friends:
                    sb.Append("AndFriends");
                    break;
                    
                case Type.ChipLeaders:
                case Type.Popularity:
                    sb.Append(charType.ToString());
                    break;
                    
                case Type.Jackpot:
                case Type.Win:
                    sb.Append(charType.ToString());
                    sb.Append(GetTabString(tabIndex));
                    break;
            }
            
            return sb.ToString();
        }

        /// <summary>
        /// Maps tab indices 0 to 2 to key suffixes; any other index, such as None's -1, yields an
        /// empty suffix.
        /// </summary>
        private string GetTabString(int index)
        {
            switch (index)
            {
                case 0:
                    return "Today";
                    
                case 1:
                    return "Yesterday";
                    
                case 2:
                    return "ThisWeek";
                    
                default:
                    return string.Empty;
            }
        }
        
        /// <summary>
        /// These keys start with the lowercase type name, unlike GetTableName's keys; e.g. Win with
        /// ThisWeek reads "winThisWeek".
        /// </summary>
        private SimpleJSON.JSONArray GetData(TabCateogory category)
        {
            string tabString = currentType.ToString().ToLower();
            tabString += GetTabString((int)category);
            
            return originalData[tabString].AsArray;
        }

        /// <summary>
        /// Jackpot and Win fall through to the Today array of currentType, which Show has already
        /// set.
        /// </summary>
        private SimpleJSON.JSONArray GetData(Type type)
        {
            switch (type)
            {
                case Type.Friends:
                    return originalData["characterAndFriends"].AsArray;
                    
                case Type.ChipLeaders:
                    return originalData["chipLeaders"].AsArray;
                    
                case Type.Popularity:
                    return originalData["popularity"].AsArray;
            }

            TabCateogory category = TabCateogory.Today;
            
            return GetData(category);
        }
        
        private void SetItemData(GameObject obj, int wrapIndex, int realIndex)
        {
            // Real indices arrive as zero or negative, so negating them gives the data position
            // and rank; e.g. realIndex -3 fills the row from currentData[3].
            obj.GetComponent<LeaderboardItem>().SetData(itemType, currentData[-realIndex], -realIndex);
            Debug.Log("realIndex:" + realIndex);
        }
    }
}
