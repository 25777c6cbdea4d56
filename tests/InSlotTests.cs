// Jobs inside a slot through the host's scene table, against the stand-in server started in the test: the table's
// players and social gauge, table chat, gifts and likes to a table mate, inviting friends to the table, the store.
using System.Linq;
using System.Text.Json.Nodes;
using Server;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class InSlotTests : SlotTest
	{
		// The result of a command sent as `who`.
		JsonNode Result(Account who, string key, JsonObject body)
		{
			return JsonNode.Parse(Send(who, key, body.ToJsonString()))["result"];
		}

		// A second account that joins the player's table with the server's slotjointo.
		Account TableMate(string name)
		{
			var mate = Other(name);
			Result(mate, "slotjointo", new JsonObject { ["slotId"] = Account.SlotId, ["tableId"] = Account.TableId });
			return mate;
		}

		// Waits until a popup of `T` shows and has started (a click before its Start finds nothing set up).
		static void Shown<T>() where T : Component
		{
			SdkServer.Until(() => Object.FindObjectOfType<T>() != null);
			EngineHost.Frame();
		}

		static string ChatShown { get { return Object.FindObjectOfType<IngameChatController>().labelChatContents.text; } }

		[Fact]
		public void TableChatIsSentAndShownBackFromTheTablesChat()
		{
			JoinSlotFromLobby();
			var bottom = Object.FindObjectOfType<IngameBottomPanelController>();
			bottom.chatInput.value = "hello table";
			Click("IngameBottomPanelController.OnSubmit_Input");
			SdkServer.Until(() => ChatShown.Contains("hello table"));
			Assert.Equal("", bottom.chatInput.value);
		}

		// Leaving the chat input and coming back at once keeps the chat layout open.
		[Fact]
		public void ReselectingTheChatInputAtOnceKeepsTheChatOpen()
		{
			JoinSlotFromLobby();
			var bottom = Object.FindObjectOfType<IngameBottomPanelController>();
			foreach (bool selected in new[] { true, false, true })
			{
				bottom.chatInput.isSelected = selected;
				EngineHost.Frame();
				EngineHost.Frame();
			}
			Wait(1f);
			Assert.True(bottom.backgroundOpened.gameObject.activeSelf);
		}

		// The table poll (slottableinfo) seats a mate who joins in an OtherPlayer place with its name, shows its chat,
		// keeps the social gauge the server's (none on this slot), and empties the place once the mate is gone.
		[Fact]
		public void TheTablePollShowsTheTablesPlayersTheirChatAndTheSocialGauge()
		{
			JoinSlotFromLobby();
			var mate = TableMate("Mate");
			var others = Main.Inst.gameManager.OthersMgr;
			SdkServer.Until(() => others.FindUser(mate.CharacterId.ToString()) >= 0);
			int place = others.FindUser(mate.CharacterId.ToString());
			var name = Main.Inst.uiManager.GetOtherUI(place).transform.Find("Name").GetComponent<UILabel>();
			SdkServer.Until(() => name.text == "Mate");

			Result(mate, "setchatmessage", new JsonObject { ["tableId"] = Account.TableId, ["msg"] = "hi from mate" });
			SdkServer.Until(() => ChatShown.Contains("Mate : [-][BBBBBB]hi from mate"));
			Assert.Equal(0, Main.Inst.gameManager.tableSocialPoint);
			Assert.Equal(0, Main.Inst.gameManager.tableSocialMaxPoint);

			Result(mate, "slotleave", new JsonObject());
			SdkServer.Until(() => others.FindUser(mate.CharacterId.ToString()) < 0);
			Assert.Equal("Invite", name.text);
		}

		// Joins, has a mate join and waits until the table poll seats the mate; answers the mate's OtherPlayer place.
		int JoinWithMate(out Account mate)
		{
			JoinSlotFromLobby();
			var others = Main.Inst.gameManager.OthersMgr;
			var id = (mate = TableMate("Mate")).CharacterId.ToString();
			SdkServer.Until(() => others.FindUser(id) >= 0);
			return others.FindUser(id);
		}

		// The mate's popup menu opens the gift shop on its first item (5,000 chips); buying a round sends it to everyone
		// at the table, the player too, buying one to the mate alone; the chips leave, the receivers hold the item and
		// the table poll's gift note gives the player its item.
		[Fact]
		public void TheGiftShopSendsARoundToTheTableOrAGiftToATableMate()
		{
			Account mate;
			Assert.Equal(0, JoinWithMate(out mate));
			long chips = User.chip;
			foreach (var buy in new[] { "OnClickBuyRound", "OnClickBuyOne" })
			{
				Click("OtherPlayer.OnPopupMenu");
				Click("UserPopupMenu.OnClickGift");
				Shown<PopupGiftShop>();
				Click("PopupGiftShop." + buy);
				SdkServer.Until(() => User.chip == chips - (buy == "OnClickBuyOne" ? 3 : 2) * 5000);
			}
			Assert.Equal(new[] { 1, 1 }, mate.Items.Select(i => i.Id));
			Assert.Equal(new[] { 1 }, Account.Items.Select(i => i.Id));
			SdkServer.Until(() => User.currentItemId == 1);
		}

		// The mate's popup menu opens its profile, whose like button likes the mate once.
		[Fact]
		public void ATableMatesProfileFromItsPopupMenuLikesTheMate()
		{
			Account mate;
			JoinWithMate(out mate);
			Click("OtherPlayer.OnPopupMenu");
			Click("UserPopupMenu.OnClickProfile");
			Shown<ProfileController>();
			Click("ProfileController.OnClick_Like");
			SdkServer.Until(() => mate.Like == 1);
			Assert.True(Account.LikeAgainAt[mate.CharacterId] > GameServer.Now());
		}

		// An empty place's invite button lists the player's friends who are about (getfriends); inviting the one
		// checked sends invitetable, and the friend's next recentdata carries the invitation to this table.
		[Fact]
		public void AnEmptyPlacesInviteButtonInvitesAFriendWhoseRecentDataCarriesTheInvitation()
		{
			JoinSlotFromLobby();
			var friend = Other();
			MakeFriends(Account, friend);
			Assert.Empty(Result(friend, "recentdata", new JsonObject())["tableInvite"].AsArray());   // and the friend is about
			Click("OtherPlayer.OnTouchInvite");
			InGame.InviteFriend.InviteFriendListItem item = null;
			SdkServer.Until(() => (item = Object.FindObjectOfType<InGame.InviteFriend.InviteFriendListItem>()) != null);
			Assert.Equal(friend.CharacterId, item.Id);
			EngineHost.Frame();   // its check box's Start: a tick then switches the invite button on
			item.GetComponentInChildren<UIToggle>().value = true;
			Click("InGame.InviteFriend.PopupInvite.OnClickInvite");

			SdkServer.Until(() => friend.TableInvites.Count == 1);
			var invite = Result(friend, "recentdata", new JsonObject())["tableInvite"].AsArray().Single();
			Assert.Equal(Account.CharacterId.ToString(), (string)invite["friendCharacterID"]);
			Assert.Equal(Account.TableId, (string)invite["tableId"]);
			Assert.Equal(Account.SlotId, (int)invite["slotId"]);
		}

		// The in-slot store button opens the store with the server's products; buying one opens a server transaction
		// (googlepurchaseprepare) and goes to the billing stand-in, which answers unpaid: the client cancels the
		// transaction (googlepurchasecancel) and nothing is granted.
		[Fact]
		public void TheInSlotStoreButtonOpensTheStoreAndAnUnpaidPurchaseIsCancelled()
		{
			JoinSlotFromLobby();
			long chips = User.chip;
			GameObject.Find("UI Root/MainGame/Player/Chip/StoreButton/ChipButton").SendMessage("OnClick");
			SdkServer.Until(() => Object.FindObjectOfType<SellItemController>() != null);
			Assert.Equal(sdk.Server.Game.TableRows("store").Select(row => GameServer.Int(row, "id")), Main.Inst.storeManager.GetStoreList().Select(item => item.id));

			Click("SellItemController.OnClickBtn");
			var open = GameLobbyJobs.Of(sdk.Server.Game, Account).Transactions;
			SdkServer.Until(() => Private<string>(PurchaseAndroidController.Inst, "lastGameServerTransactionId") == "tx1" && open.Count == 0);
			Assert.Equal(chips, User.chip);
			Assert.Equal(chips, Account.Chips);
		}

		// A spin with too few chips asks whether to go to the store; yes opens it with the server's products.
		[Fact]
		public void TheNotEnoughChipsPopupsYesOpensTheStore()
		{
			JoinSlotFromLobby();
			Account.Chips = 100;
			SdkServer.Until(() => User.chip == 100);
			Click("IngameBottomPanelController.OnClick_Spin");
			Shown<PopupSelect>();
			Click("PopupSelect.OnClickConfirm");
			SdkServer.Until(() => Object.FindObjectOfType<SellItemController>() != null);
			Assert.Equal(sdk.Server.Game.TableRows("store").Count, Main.Inst.storeManager.GetStoreList().Count);
		}
	}
}
