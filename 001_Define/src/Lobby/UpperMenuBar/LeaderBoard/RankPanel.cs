/*
 * Fills a podium of up to three rank boxes from a leaderboard array and shows the local player's
 * rank. SetData fills as many boxes as there are entries and hides the rest. It then finds the
 * player by character id, falling back to the rank in the optional extra node.
 */
using UnityEngine;
using System;

namespace Lobby.UpperMenuBar.LeaderBoard
{
    public class RankPanel : MonoBehaviour
    {
        [System.Serializable]
        private struct RankBox
        {
            public GameObject obj;
            public UserInfoUIController userInfo;
            public UILabel lblAmount;

            private string picPath;
            private int vipTier;

            public string CharId { get; private set; }
            
            /// <summary>
            /// Caches the thumbnail, id and VIP tier so that UpdateProfilePic can redraw without
            /// the JSON; isChip picks chips or likes as the shown amount.
            /// </summary>
            public void SetData(bool isChip, SimpleJSON.JSONNode data)
            {
                picPath = data["characterThumb"].Value;
                CharId = data["characterID"].Value;
                vipTier = data["characterVipTier"].AsInt;
                
                userInfo.SetProfile(picPath, CharId, vipTier);
                userInfo.SetName(data["characterName"].Value);
                
                string key = isChip ? "characterChips" : "characterLike";
                lblAmount.text = Define.UIRule.TransValueToString.ToMoney(data[key].Value);
            }

            public void UpdateProfilePic()
            {
                userInfo.SetProfile(picPath, CharId, vipTier);
            }
        }
        
        [SerializeField] private UILabel lblRank;

        /// <summary>
        /// RankBox is a struct, so calls made through ranks[index] change the stored elements;
        /// copying an element to a local first would lose CharId and the cached picture data.
        /// </summary>
        [SerializeField] private RankBox[] ranks = new RankBox[3];
        
        public void SetData(bool isChip, SimpleJSON.JSONArray arr, SimpleJSON.JSONNode myRankData = null)
        {
            int index = 0;
            
            for (int cnt = arr.Count < ranks.Length ? arr.Count : ranks.Length ; index < cnt; index++)
            {
                ranks[index].obj.SetActive(true);
                ranks[index].SetData(isChip, arr[index]);
            }

            for (; index < ranks.Length; index++)
            {
                ranks[index].obj.SetActive(false);
            }
			
			int myRank = 0;
			string myId = Main.Inst.gameManager.UserMgr.User.characterId;

            for (index = 0; index < arr.Count; index++)
            {
                if (arr[index]["characterID"].Value == myId)
                {
                    // Rank is 1-based: the first array entry is rank 1.
                    myRank = index + 1;
                    break;
                }
            }
			
			// 0 means the player was not found; with no extra node the label shows "Unranked".
			if (myRank == 0 && myRankData != null)
            {
                myRank = myRankData["rank"].AsInt;
            }
			
            var outOfRankText = Define.Locale.String.GetOrdinalDesinence(myRank);
            
            lblRank.text = string.Format(ISingleton<LanguageTable>.Inst.Get("leaderboard:my_rank"),
                myRank == 0 ? "Unranked" : myRank.ToString(), outOfRankText);
        }

        public void UpdateProfilePicture(string charId)
        {
            for (int i = 0; i < ranks.Length; i++)
            {
                if (ranks[i].CharId == charId)
                {
                    ranks[i].UpdateProfilePic();
                }
            }
        }
    }
}
