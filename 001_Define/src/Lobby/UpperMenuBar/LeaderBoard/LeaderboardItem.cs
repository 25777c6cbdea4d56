/*
 * One row of a leaderboard, showing rank, name, an amount of chips or likes, and a profile
 * picture. SetData fills the row from a ranking entry and derives the rank from its zero-based
 * position. SetMyData fills it from the user's own record, with the rank read from the data. Ranks
 * 1 to 3 get a coloured label and a trophy sprite, and rank 0 shows as Unranked.
 */
using UnityEngine;
using SimpleJSON;

namespace Lobby.UpperMenuBar.LeaderBoard
{
	public class LeaderboardItem : MonoBehaviour
	{
		private const string leaderboardTrophyPrefix = "leaderboard_trophy_";

		public enum Type {
			Chip,
			Like
		}

		[SerializeField]
		private UserInfoUIController userInfoController;

		[SerializeField]
		private UILabel lblRank;
		[SerializeField] 
		private UILabel lblName;
		[SerializeField]
		private UILabel lblAmount;
		[SerializeField]
		private UISprite spriteAmountType;
		[SerializeField]
		private UISprite spriteTrophy;
		[SerializeField]
		private UISprite spriteBackground;

		public string characterId { get; private set; }
		private string profilePicPath;
		private int vipTier;

		private readonly Color normalColor = new Color32(181, 156, 255, 255);

		/// <summary>
		/// A serial number for each instance, taken from the shared static counter in Awake and
		/// used only in the debug log.
		/// </summary>
		private int refCnt;
		public static int _refCnt = 0;
		private void Awake()
		{
			refCnt = ++_refCnt;
		}

		/// <summary>
		/// Reapplies the stored picture path, character id and VIP tier to the profile controller.
		/// </summary>
		public void UpdateProfilePicture(string charId)
		{
			userInfoController.SetProfile(profilePicPath, characterId, vipTier);
		}

		public void SetData (Type type, JSONNode data, int realIndex)
		{
			SetAmountData (type, data);
			// Ranks are one-based, so realIndex 0 is shown as first place.
			SetRank (realIndex + 1);

			profilePicPath = data ["characterThumb"].Value;
			vipTier = data ["characterVipTier"].AsInt;
			characterId = data ["characterID"];
			Debug.Log (string.Format ("@##### {0}: {1},{2},{3},rank={4}", refCnt, data ["characterName"].Value, profilePicPath, data ["characterName"].Value, realIndex + 1));
			lblName.text = data ["characterName"].Value;
			userInfoController.SetProfile (profilePicPath, characterId, vipTier);

			if (spriteBackground != null) {
				// Backgrounds alternate: even indexes use the name ending in 1, odd indexes the
				// name ending in 2.
				spriteBackground.spriteName = "popup_sroll_contents_list_bg" + (realIndex % 2 + 1);
			}
		}

		public void SetMyData (Type type, JSONNode data)
		{
			var userInfo = Main.Inst.gameManager.UserMgr.User;
			var rank = data ["rank"].AsInt;
			SetAmountData (type, data);
			SetRank (rank);

			lblName.text = userInfo.name;
			userInfoController.SetProfile (userInfo.photo, userInfo.characterId, userInfo.vip);
		}

		private void SetAmountData (Type type, JSONNode data)
		{
			var str = type == Type.Chip ? data ["characterChips"].Value : data ["characterLike"].Value;
			long amount;
			// A missing or non-numeric value leaves amount at 0, because TryParse sets it to zero
			// on failure.
			long.TryParse (str, out amount);
			spriteAmountType.spriteName = type == Type.Chip ? "common_popup_chip_icon" : "leaderboard_icon_like";
			lblAmount.text = Define.UIRule.TransValueToString.ToMoney (amount);
		}

		private void SetRank (int rank)
		{
			// Rank 0 shows Unranked and, like any rank above 3, gets the normal colour and no
			// trophy.
			lblRank.text = rank == 0 ? "Unranked" : Define.UIRule.TransValueToString.ToOrdinalNumber (rank);

			switch (rank) {
			case 1:
				lblRank.color = Define.UIRule.ColorUtil.Gold;
				spriteTrophy.spriteName = leaderboardTrophyPrefix + "gold";
				break;
			case 2:
				lblRank.color = Define.UIRule.ColorUtil.Silver;
				spriteTrophy.spriteName = leaderboardTrophyPrefix + "silver";
				break;
			case 3:
				lblRank.color = Define.UIRule.ColorUtil.Bronze;
				spriteTrophy.spriteName = leaderboardTrophyPrefix + "copper";
				break;
			default:
				lblRank.color = normalColor;
				spriteTrophy.spriteName = string.Empty;
				break;
			}
		}

		void OnDisable ()
		{
		}
	}
}
