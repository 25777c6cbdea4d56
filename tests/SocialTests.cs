// Social jobs (friends, mailbox, profiles, table invitations) through the host's scene table, with a second
// account made on the stand-in server as the friend / gift receiver.
using System.Linq;
using Server;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class SocialTests : GameTest
	{
		// The lobby after a guest login, its daily spin window (a new account's) closed as its result popup would.
		void Lobby()
		{
			GuestLoginToLobby();
			CloseDailySpinUntilLobbyReady();
		}

		static GameManager Game { get { return Main.Inst.gameManager; } }
		static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }
		static string Text(string key) { return ISingleton<LanguageTable>.Inst.Get(key); }

		// a friend's profile, opened from the friends list
		void OpenFriendsProfile(Account friend)
		{
			OpenFriends();
			SdkServer.Until(() => Find<COM_FriendSlot>() != null);
			Click("LobbyFriendsController.OnClick_FriendSlot", friend.CharacterId.ToString());
			SdkServer.Until(() => Find<COM_ProfileOtherInfo>() != null && Find<COM_ProfileOtherInfo>().GetProfile() != null);
		}

		// a friend sitting at a table of slot 6
		Account SeatedFriend()
		{
			var friend = Other();
			MakeFriends(Account, friend);
			Send(friend, "slotjoin", "{\"slotId\":\"6\"}");
			return friend;
		}

		// the server seats the player at the friend's table and the client goes into the slot
		void SeatedWith(Account friend)
		{
			SdkServer.Until(() => Account.TableId == friend.TableId);
			SdkServer.Until(() => Scene == "SlotScene");
		}

		// answers the yes/no popup once it shows (its buttons are wired in its Start)
		static void Answer(bool yes)
		{
			SdkServer.Until(() => Find<PopupSelect>() != null);
			EngineHost.Frame();
			Click(yes ? "PopupSelect.OnClickConfirm" : "PopupSelect.OnClickCancle");
		}

		void OpenFriends()
		{
			Click("SceneLobbyV2.OpenFriends");
			SdkServer.Until(() => Find<LobbyFriendsController>() != null);
		}

		[Fact]
		public void FriendsListShowsTheServersFriends()
		{
			Lobby();
			var friend = Other();
			MakeFriends(Account, friend);

			Click("SceneLobbyV2.OpenFriends");
			SdkServer.Until(() => Game.FriendMgr.Count() == 1 && Object.FindObjectOfType<COM_FriendSlot>() != null);

			Assert.Equal(friend.CharacterId.ToString(), Game.FriendMgr.GetList()[0].characterId);
			Assert.Equal("Friend", Game.FriendMgr.GetList()[0].name);
		}

		[Fact]
		public void AddFriendByCodeAsksTheCodesOwnerAndAnUnknownCodeShowsTheFailure()
		{
			Lobby();
			var friend = Other();
			OpenFriends();
			Click("LobbyFriendsController.OnClick_AddFriends");
			SdkServer.Until(() => Find<COM_PopupAddFriend>() != null);
			var popup = Find<COM_PopupAddFriend>();

			popup.inputFriendCode.value = "";   // an empty code sends nothing
			Click("COM_PopupAddFriend.OnClick_Submit");
			Assert.False(Helper.LockExecute.ISLOCK("addfriend"));

			popup.inputFriendCode.value = "NOSUCHCODE";
			Click("COM_PopupAddFriend.OnClick_Submit");
			SdkServer.Until(() => popup.labelMessageError.text == Text("addfriend:fail_add"));

			Wait(2f);   // the submit button's lock
			popup.inputFriendCode.value = " " + friend.InviteCode + " ";
			Click("COM_PopupAddFriend.OnClick_Submit");
			SdkServer.Until(() => popup.labelMessageError.text == Text("addfriend:success_add"));
			Assert.Contains(Account.CharacterId, friend.InviteRequests);
			Assert.Equal("", popup.inputFriendCode.value);
		}

		[Fact]
		public void FriendRequestsAcceptOneAndIgnoreTheOther()
		{
			Lobby();
			Account asker = Other("Asker"), pest = Other("Pest");
			lock (sdk.Server.Game.Sync)
				Account.InviteRequests.AddRange(new[] { asker.CharacterId, pest.CharacterId });
			OpenFriends();
			Click("LobbyFriendsController.OnClick_Exit");   // closed and opened again, the window's request badge keeps up
			SdkServer.Until(() => Find<LobbyFriendsController>() == null);
			OpenFriends();
			var badge = Find<LobbyFriendsController>().newIcon;
			Click("LobbyFriendsController.OnClick_FriendRequests");
			SdkServer.Until(() => Object.FindObjectsOfType<COM_FriendListSlot>().Length == 2);
			SdkServer.Until(() => badge.activeSelf);
			var rows = Object.FindObjectsOfType<COM_FriendListSlot>();
			EngineHost.Frame();   // the rows' Start shows their buttons
			rows.Single(r => r.FriendSlot.characterId == asker.CharacterId.ToString()).OnClick_Accept();
			rows.Single(r => r.FriendSlot.characterId == pest.CharacterId.ToString()).OnClick_Ignore();

			Click("COM_PopupFriendRequests.OnClick_Exit");
			SdkServer.Until(() => Game.FriendMgr.Count() == 1);
			Assert.Equal(asker.CharacterId.ToString(), Game.FriendMgr.GetList()[0].characterId);
			Assert.Equal(new[] { asker.CharacterId }, Account.Friends);
			Assert.Equal(new[] { Account.CharacterId }, asker.Friends);
			Assert.Empty(Account.InviteRequests);
			Assert.Empty(pest.Friends);
			SdkServer.Until(() => !badge.activeSelf);
		}

		[Fact]
		public void RemoveFriendFromTheirProfileThenAskAgain()
		{
			Lobby();
			var friend = Other();
			MakeFriends(Account, friend);
			OpenFriendsProfile(friend);
			Assert.True(Find<COM_ProfileOtherInfo>().GetProfile().isFriend);

			Click("ProfileController.OnClick_RemoveFriend");
			SdkServer.Until(() => Account.Friends.Count == 0 && Game.FriendMgr.Count() == 0);
			Assert.Empty(friend.Friends);
			SdkServer.Until(() => Find<COM_ProfileOtherInfo>().GetProfile().isFriend == false);   // the profile shows it again
			Assert.True(Object.FindObjectsOfType<GameObject>().Single(o => o.name == "btnFriend0").activeSelf);   // "add friend"

			Click("ProfileController.OnClick_AddFriend");   // asks again, by the code the profile holds
			SdkServer.Until(() => Find<COM_ProfileOtherInfo>().GetProfile().inTheRequest);
			Assert.Equal(new[] { Account.CharacterId }, friend.InviteRequests);
		}

		[Fact]
		public void AReportedPlayersProfileOpensWithTheReportCancelButton()
		{
			Lobby();
			var friend = SeatedFriend();
			OpenFriendsProfile(friend);
			Click("COM_ProfileOtherInfo.OnClickReport");
			Click("ProfileController.OnClick_Close");
			SdkServer.Until(() => Find<ProfileController>() == null);

			OpenFriendsProfile(friend);   // opened anew: the button's text agrees with its cancel sprite
			var report = Private<UIButton>(Find<COM_ProfileOtherInfo>(), "btnReport");
			Assert.Equal(ISingleton<LanguageTable>.Inst.Get("profile:report02", "REPORT CANCEL"), report.GetComponentInChildren<UILabel>(true).text);

			Click("ProfileController.OnClick_Join");   // a table's players are read anew; the report stays
			SeatedWith(friend);
			Assert.True(Game.OthersMgr.IsBanUser(friend.CharacterId.ToString()));
		}

		[Fact]
		public void InviteFacebookFriendsAsAGuestOffersTheFacebookLinkFirst()
		{
			Lobby();
			OpenFriends();
			Click("LobbyFriendsController.OnClick_InviteFriends");
			Assert.True(Helper.LockExecute.ISLOCK("facebookbutton"));
			Answer(false);   // not now: the button works again
			SdkServer.Until(() => !Helper.LockExecute.ISLOCK("facebookbutton") && Find<PopupSelect>() == null);
		}

		[Fact]
		public void MailboxAcceptsOneMessageThenAllAndTheBadgeFollows()
		{
			Lobby();
			var friend = Other();
			lock (sdk.Server.Game.Sync)
			{
				GameSocial.AddMessage(sdk.Server.Game, Account, "gift", "gift", "chip", 0, 1000, friend.CharacterId);
				GameSocial.AddMessage(sdk.Server.Game, Account, "notice", "Welcome back", "ticket", 0, 2, 0);
			}
			long chips = Account.Chips, tickets = Account.Ticket;
			var top = Find<COM_LobbyTop>();

			Click("COM_LobbyTop.OnClick_Mailbox");
			SdkServer.Until(() => Object.FindObjectsOfType<Lobby.UpperMenuBar.Message.MessageItem>().Length == 2);
			Assert.True(top.IconNewMail.gameObject.activeSelf);
			var gift = Object.FindObjectsOfType<Lobby.UpperMenuBar.Message.MessageItem>().Single(m => m.reward.Type == Define.Common.RewardType.Chip);
			gift.OnClickAccept();
			SdkServer.Until(() => User.chip == chips + 1000);
			Assert.Equal(chips + 1000, Account.Chips);
			SdkServer.Until(() => Object.FindObjectsOfType<Lobby.UpperMenuBar.Message.MessageItem>().Length == 1);

			Click("COM_PopupMessage.OnClickAcceptAll");
			SdkServer.Until(() => User.ticket == tickets + 2);
			Assert.Empty(Account.Messages);
			SdkServer.Until(() => !top.IconNewMail.gameObject.activeSelf);
		}

		[Fact]
		public void ProfilesShowMineAndAFriendsWhomILikeAndWhoseTableIJoin()
		{
			Lobby();
			var friend = SeatedFriend();

			Click("ProfileController.SHOW", ProfileController.Type.MyInfo);
			SdkServer.Until(() => Find<COM_ProfileMyInfo>() != null);
			Click("ProfileController.OnClick_GiftHistory");   // no gift effects: their three rows are hidden
			SdkServer.Until(() => Find<COM_ProfileGiftHistory>() != null && !Find<COM_ProfileGiftHistory>().labelEffectExpires[2].gameObject.activeSelf);
			Click("ProfileController.OnClick_Back");
			SdkServer.Until(() => Find<COM_ProfileMyInfo>() != null);
			Click("ProfileController.OnClick_Close");
			SdkServer.Until(() => Find<ProfileController>() == null);

			OpenFriendsProfile(friend);
			var profile = Find<COM_ProfileOtherInfo>().GetProfile();
			Assert.Equal(friend.TableId, profile.lastPlayTableInfo.tableId);
			Click("ProfileController.OnClick_Like");
			SdkServer.Until(() => Find<COM_ProfileOtherInfo>().GetProfile().likeCount == 1);
			Assert.Equal(1, friend.Like);
			Assert.True(Find<COM_ProfileOtherInfo>().GetProfile().remainLikeAgainTime > 0);   // once a day

			Click("ProfileController.OnClick_Join");
			SeatedWith(friend);
		}

		[Fact]
		public void ProfileEditSavesNameAndSexAndUploadsAPhoto()
		{
			Lobby();
			var edit = OpenProfileEdit();

			Click("COM_ProfileEdit.OnClick_Camera");
			Click("COM_ProfileEdit.OnClick_SelectCamera");   // the desktop SDK grants the permission: the photo picker's blank image, then the crop window
			SdkServer.Until(() => Find<CameraEditController>() != null);
			Click("CameraEditController.OnClick_Crop");
			SdkServer.Until(() => Account.Thumb != "" && User.photo == Account.Thumb);
			using (var http = new System.Net.Http.HttpClient())
				Assert.NotEmpty(http.GetByteArrayAsync(Account.Thumb).Result);

			var values = new[] { "Neo", "30", "Seoul", "Hi" };
			var inputs = new[] { edit.inputUserName, edit.inputAge, edit.inputLocation, edit.inputGreeting };
			for (int i = 0; i < inputs.Length; i++)
			{
				inputs[i].value = values[i];
				edit.OnSubmit_Input(inputs[i]);
			}
			Click("COM_ProfileEdit.OnClick_SelectSex_Female");
			Click("ProfileController.OnClick_Back");   // saves, then shows my profile again
			SdkServer.Until(() => User.name == "Neo" && Find<COM_ProfileMyInfo>() != null);
			Assert.Equal("Neo", Account.Name);
			Assert.Equal("Female", Account.Sex);

			// a new edit window shows the saved profile; a change of sex alone keeps the rest
			Click("ProfileController.OnClick_Close");
			SdkServer.Until(() => Find<ProfileController>() == null);
			edit = OpenProfileEdit();
			Assert.Equal(values, new[] { edit.inputUserName, edit.inputAge, edit.inputLocation, edit.inputGreeting }.Select(input => input.label.text));
			Click("COM_ProfileEdit.OnClick_SelectSex_Male");
			Click("ProfileController.OnClick_Back");
			SdkServer.Until(() => Account.Sex == "Male");
			Assert.Equal(values, new[] { Account.Name, Account.Age.ToString(), Account.Location, Account.Message });

			// an empty name is refused, and the error popup says so
			SdkServer.Until(() => Find<COM_ProfileMyInfo>() != null);
			Click("ProfileController.OnClick_Close");
			SdkServer.Until(() => Find<ProfileController>() == null);
			edit = OpenProfileEdit();
			edit.inputUserName.value = "";
			edit.OnSubmit_Input(edit.inputUserName);
			Click("ProfileController.OnClick_Back");
			SdkServer.Until(() => Find<PopupSelect>() != null
				&& Find<PopupSelect>().transform.Find("Window/DescLabel").GetComponent<UILabel>().text == ISingleton<LanguageTable>.Inst.Get("popup:err_invalid_argument"));
			Assert.Equal("Neo", Account.Name);
			Assert.Equal("Neo", User.name);   // the refused name is not kept as mine
		}

		// my profile's edit window, its fields filled (its Start)
		static COM_ProfileEdit OpenProfileEdit()
		{
			Click("ProfileController.SHOW", ProfileController.Type.MyInfo);
			SdkServer.Until(() => Find<COM_ProfileMyInfo>() != null);
			Click("ProfileController.OnClick_EditProfile");
			SdkServer.Until(() => Find<COM_ProfileEdit>() != null);
			EngineHost.Frame();
			return Find<COM_ProfileEdit>();
		}

		[Fact]
		public void ATableInviteFromRecentDataIsDeclinedThenAcceptedIntoTheFriendsTable()
		{
			Lobby();
			var friend = SeatedFriend();
			string invite = "{\"friendCharacterIDs\":[\"" + Account.CharacterId + "\"],\"slotId\":\"6\",\"tableId\":\"" + friend.TableId + "\"}";

			Send(friend, "invitetable", invite);
			SdkServer.Until(() => Find<PopupInvitation>() != null);
			EngineHost.Frame();   // its Start readies its close
			Assert.Equal(friend.CharacterId, Find<PopupInvitation>().friendId);
			Click("PopupInvitation.OnClickDecline");
			SdkServer.Until(() => Find<PopupInvitation>() == null);
			Assert.Equal("", Account.TableId);
			// the decline has been answered (the client sends one request at a time) before the friend asks again: a later
			// decline of that table would drop the new invitation
			var queue = Private<System.Collections.ICollection>(NetComponent.Inst, "Packets");
			SdkServer.Until(() => queue.Count == 0);

			Send(friend, "invitetable", invite);
			SdkServer.Until(() => Find<PopupInvitation>() != null);
			EngineHost.Frame();
			Click("PopupInvitation.OnClickAccept");
			SeatedWith(friend);
		}

		// ---- rules these jobs rest on

		[Fact]
		public void FriendLimitComesFromTheVipTierOnBothSides()
		{
			Lobby();
			int limit = ISingleton<DBManager>.Inst.GetTable("vip_tier").Mapping<DB_VipTier>(DBTools.VipTier2ID(User.vipOrigin)).friends_num;
			var popular = Other("Popular");
			var asked = Other("Asked");
			lock (sdk.Server.Game.Sync)
				for (int i = 0; i < limit; i++)
					MakeFriends(popular, sdk.Server.Game.CreateAccount("guest", "fan" + i));
			OpenFriends();
			Click("LobbyFriendsController.OnClick_AddFriends");
			SdkServer.Until(() => Find<COM_PopupAddFriend>() != null);

			// the other side is full: the server refuses (1) and the popup says so
			Find<COM_PopupAddFriend>().inputFriendCode.value = popular.InviteCode;
			Click("COM_PopupAddFriend.OnClick_Submit");
			Answer(true);   // the refusal; confirming opens the add-friend popup again
			Assert.Empty(popular.InviteRequests);
			SdkServer.Until(() => Find<COM_PopupAddFriend>() != null && Find<PopupSelect>() == null);

			// my side is full: the client refuses before asking
			lock (sdk.Server.Game.Sync)
				foreach (var fan in popular.Friends.ToList())
					MakeFriends(Account, sdk.Server.Game.Accounts[fan]);
			Click("LobbyFriendsController.Load");
			SdkServer.Until(() => Game.FriendMgr.Count() == limit);
			Wait(2f);   // the submit button's lock
			Find<COM_PopupAddFriend>().inputFriendCode.value = asked.InviteCode;
			Click("COM_PopupAddFriend.OnClick_Submit");
			SdkServer.Until(() => Find<PopupSelect>() != null);
			Assert.False(Helper.LockExecute.ISLOCK("addfriend"));
			Wait(1f);
			Assert.Empty(asked.InviteRequests);
		}

		[Fact]
		public void AnExpiredMessageIsRefusedAndDropped()
		{
			Lobby();
			long chips = Account.Chips;
			lock (sdk.Server.Game.Sync)
			{
				GameSocial.AddMessage(sdk.Server.Game, Account, "notice", "Soon gone", "chip", 0, 500, 0);
				Account.Messages[0].ExpireTime = GameServer.Now() + 8;
			}
			Click("COM_LobbyTop.OnClick_Mailbox");
			SdkServer.Until(() => Find<Lobby.UpperMenuBar.Message.MessageItem>() != null);
			var message = Find<Lobby.UpperMenuBar.Message.MessageItem>();
			SdkServer.Until(() => Time.realtimeSinceStartup > message.fLabelTimer);   // its countdown ran out

			message.OnClickAccept();
			Answer(true);   // "expired"; confirming reloads the list, which the server sends without it
			SdkServer.Until(() => Find<Lobby.UpperMenuBar.Message.MessageItem>() == null);
			Assert.Equal(chips, Account.Chips);
			Assert.Empty(Account.Messages);
		}

		[Fact]
		public void AGiftedTimeItemDoublesTheBetUntilItExpires()
		{
			Lobby();
			var friend = Other();
			Send(friend, "slotjoin", "{\"slotId\":\"6\"}");
			Send(Account, "slotjointo", "{\"slotId\":\"6\",\"tableId\":\"" + friend.TableId + "\"}");   // a table mate
			Send(friend, "buygiftshop", "{\"id\":1,\"slotId\":6,\"tableId\":\"" + friend.TableId + "\",\"characterIds\":[\"" + Account.CharacterId + "\"]}");
			var item = Account.Items.Single();
			Assert.InRange(item.Expire - GameServer.Now(), 3590, 3600);   // item 1: effect_time_sec 3600

			var slot = new SlotMachineManager { defaultBet = 100 };
			slot.CheckMyItem(null, false);
			Assert.Equal(100, slot.GetDefaultBetWithEvent());
			Click("ProfileController.SHOW", ProfileController.Type.MyInfo);   // my profile brings my items
			SdkServer.Until(() => User.characterItem != null && User.characterItem.Length == 1);
			slot.CheckMyItem(null, false);
			Assert.Equal(200, slot.GetDefaultBetWithEvent());

			lock (sdk.Server.Game.Sync)
				item.Expire = GameServer.Now() - 1;
			Click("ProfileController.OnClick_Close");
			SdkServer.Until(() => Find<ProfileController>() == null);
			Click("ProfileController.SHOW", ProfileController.Type.MyInfo);
			SdkServer.Until(() => User.characterItem[0].expire == item.Expire);
			slot.CheckMyItem(null, false);
			Assert.Equal(100, slot.GetDefaultBetWithEvent());
		}
	}
}
