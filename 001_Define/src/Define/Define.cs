/*
 * Shared constants for the game. Common groups UI names, time format strings, preference keys, and
 * reward, timer and time-display enums. Constant holds numeric limits, sizes and scene names, and
 * AssetBundle holds prefab locations as Data values, each made of a resource path, an asset name
 * and a bundle name. The static readonly entries are built once, when their class is first used.
 * The remaining enums and Lock give names to fixed numbers and strings.
 */
using UnityEngine;

namespace Define
{
	public static class Common
	{
		public static class UI
		{
			public const string PopupContentBackgroundPrefix	= "popup_sroll_contents_list_bg";
		}

		/// <summary>
		/// The entries line up with TimeDisplayType values 0 to 2, and all of them take hours,
		/// minutes and seconds as arguments 0, 1 and 2. For example, formatting 1, 5, 9 with the
		/// MinSec entry skips argument 0 and gives "05:09". readonly fixes only the array
		/// reference; its elements can still be reassigned.
		/// </summary>
		public static readonly string[] StrTimeFormat = new string[]
		{ 	"{0:00}:{1:00}:{2:00}",		// HourMinSec
			"{0:00}:{1:00}",			// HourMin
			"{1:00}:{2:00}"				// MinSec
		};

		/// <summary>
		/// Inside Common this nested class hides UnityEngine.PlayerPrefs, so code nested here has
		/// to write the full UnityEngine name to reach Unity's store.
		/// </summary>
		public static class PlayerPrefs
		{
			public const string MusicVolume			= "MusicVol";
			public const string SFXVolume			= "SFXVol";
			public const string NpcPlayedFlag		= "npcPlayedFlag";
			public const string NpcCareTime			= "npcCareTimeStamp";
			public const string PackagePopupTime	= "packagePopupTime";
		}

		/// <summary>
		/// None is -1, so Chip starts at 0. Cnt, at 6, equals the number of entries from Chip to
		/// Etc.
		/// </summary>
		public enum RewardType
		{
			None = -1,
			Chip,
			Ticket,
			FreeSpin,
			Item,
			Exp,
			Etc,
			Cnt
		}

		public enum TimerType
		{
			DAY_TYPE = 0,
			ONLY_HOUR,
			/// <summary>
			/// DEFAULT_TYPE has the same value, 0, as DAY_TYPE, so a switch with cases for both
			/// fails to compile as a duplicate case.
			/// </summary>
			DEFAULT_TYPE = DAY_TYPE,
		};

		public enum TimeDisplayType
		{
			HourMinSec = 0,
			HourMin,
			MinSec,
			/// <summary>
			/// AutoHourMin is pinned at 3 and has no StrTimeFormat entry of its own. Format_Default
			/// is another name for 0.
			/// </summary>
			AutoHourMin = 3,
			Format_Default = HourMinSec
		};
	}

	public static class Constant
	{
		public const int HourInSeconds				= 3600;
		public const int MinInSeconds				= 60;
		public const int DayOfSeconds				= 86400;
		/// <summary>
		/// Equals DBTools.MaxVip, which is also 10.
		/// </summary>
		public const int MaxVipLv					= 10;
		/// <summary>
		/// The chip and ticket caps are twelve nines, beyond int range, so they need long.
		/// </summary>
		public const long MaxChip					= 999999999999;
		public const long MaxTicket					= 999999999999;
		/// <summary>
		/// 99 is the same tier that DBTools.VipTier2ID sends to row 1000 instead of row 100.
		/// </summary>
		public const int VipExperience				= 99;
		public const int InventorySize				= 10;
		public const float AutoCloseTime			= 5f;

		public static readonly Vector2 SlotImageSmallSize
													= new Vector2(580, 322);

		public static readonly Vector2 SlotImageLargeSize
													= new Vector2(580, 668);

		public static readonly string DefaultMaleProfilePic
													= "default_profile_male";

		public static readonly string DefaultFemaleProfilePic
													= "default_profile_female";

		public static readonly string InGameScenePreFix
													= "SlotScene";

		/// <summary>
		/// Holds the same "Login" string that PlatformLoginFramePanel passes to Main.Inst.LoadScene
		/// as a literal.
		/// </summary>
		public static readonly string LoginSceneName
													= "Login";

		public static readonly string LobbySceneName
													= "Lobby";		
	}

    /// <summary>
    /// Every entry writes resourcePath as "AssetBundles/&lt;bundleName&gt;/…/&lt;asset&gt;". The
    /// path's second segment always equals bundleName and its last segment equals asset, even where
    /// the field name differs, as with InviteeFriendListItem.
    /// </summary>
    public static class AssetBundle
    {
        /// <summary>
        /// The in-game and game bundle names stay private and are exposed only through
        /// Data.bundleName; LobbyCommon alone is public.
        /// </summary>
        private const string InGameCommon       = "InGame_Common";
        private const string GameCommon         = "Game_Common";
        public const string LobbyCommon         = "Lobby_Common";

        public static readonly Data PopupInvite         = new Data(@"AssetBundles/InGame_Common/UI/PopupInvite", "PopupInvite", InGameCommon);
        public static readonly Data InviteeFriendListItem  = new Data(@"AssetBundles/InGame_Common/UI/InviteFriendListItem", "InviteFriendListItem", InGameCommon);        
        public static readonly Data PopupInvitation     = new Data(@"AssetBundles/Game_Common/Prefab/PopupInvitation", "PopupInvitation", GameCommon);
        public static readonly Data PopupNoticeNEvent   = new Data(@"AssetBundles/Lobby_Common/UI/Popup/Popup_NoticeNEvent", "Popup_NoticeNEvent", LobbyCommon);     
        public static readonly Data SimplePopup         = new Data(@"AssetBundles/Game_Common/Prefab/SimplePopup", "SimplePopup", GameCommon);     
        public static readonly Data SimpleSmallPopup    = new Data(@"AssetBundles/Game_Common/Prefab/SimpleSmallPopup", "SimpleSmallPopup", GameCommon);     
        public static readonly Data Leaderboard         = new Data(@"AssetBundles/Lobby_Common/UI/Popup/Leaderboard", "Leaderboard", LobbyCommon);
        public static readonly Data LeaderboardItem     = new Data(@"AssetBundles/Lobby_Common/UI/Popup/LeaderboardItem", "LeaderboardItem", LobbyCommon);
        public static readonly Data Npc                 = new Data(@"AssetBundles/Game_Common/Prefab/Npc", "Npc", GameCommon);

        public static readonly Data EventPopupData      = new Data(@"AssetBundles/InGame_Common/UI/EventPopupData", "EventPopupData", InGameCommon);
        public static readonly Data FreespinResultPopupData = new Data(@"AssetBundles/InGame_Common/UI/FreespinResultPopupData", "FreespinResultPopupData", InGameCommon);
        public static readonly Data SocialActionPopupData   = new Data(@"AssetBundles/InGame_Common/UI/SocialActionPopupData", "SocialActionPopupData", InGameCommon);
        public static readonly Data LuckyBoxPopupData       = new Data(@"AssetBundles/Lobby_Common/UI/Popup/LuckyBoxPopupData", "LuckyBoxPopupData", LobbyCommon);
        public static readonly Data RewardPopupData         = new Data(@"AssetBundles/Game_Common/Prefab/RewardPopupData", "RewardPopupData", GameCommon);
        public static readonly Data MissionPopupData        = new Data(@"AssetBundles/Game_Common/Prefab/MissionPopupData", "MissionPopupData", GameCommon);
        public static readonly Data VipExpPopupData         = new Data(@"AssetBundles/Game_Common/Prefab/VipExpPopupData", "VipExpPopupData", GameCommon);
        public static readonly Data LuckyBoxCollectionRewardPopupData   = new Data(@"AssetBundles/Lobby_Common/UI/Popup/LB_CollectionRewardPopupData", "LB_CollectionRewardPopupData", LobbyCommon);
        public static readonly Data LuckyBoxFreeSpinRewardPopupData     = new Data(@"AssetBundles/Lobby_Common/UI/Popup/LB_FreeSpinRewardPopupData", "LB_FreeSpinRewardPopupData", LobbyCommon);

        public static readonly Data StoreVip                = new Data(@"AssetBundles/Game_Common/Prefab/StoreVip", "StoreVip", GameCommon);
        public static readonly Data ProfilePrefab           = new Data(@"AssetBundles/Game_Common/Prefab/Prefab_Profile", "Prefab_Profile", GameCommon);
        public static readonly Data PackagePopupData        = new Data(@"AssetBundles/Game_Common/Prefab/PackagePopupData", "PackagePopupData", GameCommon);
        public static readonly Data NoticePopup             = new Data(@"AssetBundles/Game_Common/Prefab/NoticePopup", "NoticePopup", GameCommon);

        /// <summary>
        /// A mutable struct, but the static readonly entries above cannot have their fields
        /// assigned in place. Reading an entry yields a copy, and changes to that copy don't reach
        /// the stored value.
        /// </summary>
        public struct Data
        {
            public string resourcePath;
            public string asset;
            public string bundleName;

            public Data(string path, string asset, string bundleName)
            {
                resourcePath = path;
                this.asset      = asset;
                this.bundleName = bundleName;
            }
        }
    }

    // OnUpdatedUserInfo's value: 8 after a spin (NetReceiver), none for profile changes
    public enum UpdateEvent
    {
        BasicInfo = 0,
        ExpChanged = 8
    }

    // The nine VIP benefit rows of VipDetailController, numbered from 1
    public enum VipDetail
    {
        ROOM_CREATE = 1,
        MAX = 9
    }

    public static class Lock
    {
        public static readonly string NotEnoughChipPopup        = "NotEnoughChipPopup";
    }
}
