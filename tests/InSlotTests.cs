// Jobs inside a slot through the host's scene table, against the stand-in server started in the test: the table's
// players and social gauge, table chat, gifts and likes to a table mate, inviting friends to the table, the store.
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Server;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class InSlotTests : SlotTest
	{
		// The server's answer to a command `from` another account sends, as its client would.
		JsonNode Send(Account from, string key, JsonObject body)
		{
			using (var http = new HttpClient())
			{
				var answer = http.PostAsync(sdk.Server.BaseUrl + "/game/" + key + "?cid=" + from.CharacterId, new StringContent(body.ToJsonString())).Result;
				return JsonNode.Parse(answer.Content.ReadAsStringAsync().Result)["result"];
			}
		}

		// A second account that joins the player's table with the server's slotjointo.
		Account TableMate(string name)
		{
			Account mate;
			lock (sdk.Server.Game.Sync)
			{
				mate = sdk.Server.Game.CreateAccount("guest", name);
				mate.Name = name;
			}
			Send(mate, "slotjointo", new JsonObject { ["slotId"] = Account.SlotId, ["tableId"] = Account.TableId });
			return mate;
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

			Send(mate, "setchatmessage", new JsonObject { ["tableId"] = Account.TableId, ["msg"] = "hi from mate" });
			SdkServer.Until(() => ChatShown.Contains("Mate : [-][BBBBBB]hi from mate"));
			Assert.Equal(0, Main.Inst.gameManager.tableSocialPoint);
			Assert.Equal(0, Main.Inst.gameManager.tableSocialMaxPoint);

			Send(mate, "slotleave", new JsonObject());
			SdkServer.Until(() => others.FindUser(mate.CharacterId.ToString()) < 0);
			Assert.Equal("Invite", name.text);
		}
	}
}
