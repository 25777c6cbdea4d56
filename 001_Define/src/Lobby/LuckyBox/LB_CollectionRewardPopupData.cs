/*
 * InventorySlot shows one item from the item table: its icon, and a count label written either as
 * "Xn" or as "have/required". The icon takes an "_off" sprite variant when the requirement is not
 * met. LB_CollectionRewardPopupData fills its slots from a JSON array of itemId and itemCnt
 * entries, hides the unused positions and then repositions the grid so the visible slots close up.
 */
using UnityEngine;
using SimpleJSON;

namespace Lobby.LuckyBox
{
    public class InventorySlot : MonoBehaviour
    {
        [SerializeField]
        private UILabel countLabel;
        [SerializeField]
        private UISprite icon;
        
        private string countFormat = "{0}/{1}";

        public void Init(int id, bool isHave, int count = 0, int requiredCount = 0)
        {
            // Looks up the item's sprite base name; the "_off" variant below is built by appending
            // to it.
            string iconName = ISingleton<DBManager>.Inst.GetTable("item").Mapping<DB_Item>(id).resource;

            // Counts above 99 display as 99.
            count = Mathf.Clamp(count, 0, 99);

            if (countLabel != null)
            {
                countLabel.gameObject.SetActive(true);

                // A requiredCount of 0 or less means a plain quantity label; for example, count 2
                // gives "X2".
                if (requiredCount <= 0)
                {
                    countLabel.text = "X" + count;
                }
                else
                {
                    // For example, count 7 with requiredCount 5 shows "5/5", and count 3 shows
                    // "3/5".
                    countLabel.text = string.Format(countFormat, Mathf.Clamp(count, 0, requiredCount), requiredCount);
                }
            }

            if (icon != null)
            {
                icon.gameObject.SetActive(true);
                // The icon is on only when the count is positive and meets the requirement. Count
                // 3 with required 5 gives "_off", count 2 with required 0 gives the normal sprite,
                // and count 0 always gives "_off".
                icon.spriteName = iconName + (count >= requiredCount && count > 0 ? string.Empty : "_off");
                icon.enabled = true;
            }
        }

        public void Init(int id, int count)
        {
            // Passes no requiredCount, so the label shows "Xn".
            Init(id, count == 0 ? false : true, count);
        }
    }

    public class LB_CollectionRewardPopupData : SimplePopupData
    {
        const int maxCount = 5;
        [SerializeField]
        private InventorySlot[] slots;
        [SerializeField]
        private UIGrid grid;

        public void Init(JSONArray arr)
        {
            // Only as many entries as both the array and the slots array hold are drawn.
            int length = Mathf.Min(arr.Count, slots.Length);

            // Walks the fixed five positions and hides every slot past the drawn entries.
            for(int i = 0; i < maxCount; i++)
            {
                if (i < length)
                {
                    slots[i].Init(arr[i]["itemId"].AsInt, true, arr[i]["itemCnt"].AsInt);
                }
                else
                {
                    slots[i].gameObject.SetActive(false);
                }
            }

            // Called after hiding so the grid lays out only the active slots.
            grid.Reposition();
        }
    }
}
