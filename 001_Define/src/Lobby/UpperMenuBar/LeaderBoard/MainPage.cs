/*
 * Leaderboard main page holding three rank panels: friends, chip leaders and popularity. Show
 * fills the panels only when no data is cached, so later calls just reactivate the page. The
 * friends panel gets no own-rank entry, and only the popularity panel gets false as its first
 * argument. Clear drops the cached data so the next Show refills the panels.
 */
using Lobby.UpperMenuBar.LeaderBoard;
using SimpleJSON;
using UnityEngine;

namespace Lobby.UpperMenuBar.LeaderBoard
{
	public class MainPage : MonoBehaviour
	{
		private const string langTitleMyRank = "leaderboard:my_rank";

		[SerializeField]
		private RankPanel[] rankPanels = new RankPanel[3];
		private JSONNode data;

		public bool IsOpened { get; private set; }

		public void Show (JSONNode data)
		{
			gameObject.SetActive (true);
			if (this.data == null) {
				this.data = data;
				rankPanels [0].SetData (true, data ["characterAndFriends"].AsArray, null);
				rankPanels [1].SetData (true, data ["chipLeaders"].AsArray, data ["characterChipLeaders"]);
				rankPanels [2].SetData (false, data ["popularity"].AsArray, data ["characterPopularity"]);
			}
			IsOpened = true;
		}

		public void Hide ()
		{
			gameObject.SetActive (false);
			IsOpened = false;
		}

		public void UpdateProfilePicture (string charId)
		{
			for (int index = 0; index < rankPanels.Length; ++index)
				rankPanels [index].UpdateProfilePicture (charId);
		}

		public void Clear ()
		{
			data = null;
		}
	}
}
