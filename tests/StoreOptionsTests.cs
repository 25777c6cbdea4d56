// Store, options and the rest, through the host's scene table against the stand-in server started in the test.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class StoreOptionsTests : GameTest
	{
		readonly List<string> log = new List<string>();

		public StoreOptionsTests()
		{
			Application.logMessageReceived += Collect;
		}

		public override void Dispose()
		{
			Application.logMessageReceived -= Collect;
			base.Dispose();
		}

		void Collect(string condition, string stackTrace, LogType type) { lock (log) log.Add(condition); }

		bool Logged(string part) { lock (log) return log.Any(l => l.Contains(part)); }

		// The client sent this command to the game server.
		bool Sent(string key) { return Logged("Network Publish: " + sdk.Server.BaseUrl + "/game/" + key + "?"); }

		// The program ends and starts again on the same device, back to the login buttons.
		void Restart()
		{
			EngineHost.Reset();
			Application.logMessageReceived += Collect;
			sdk.FreshDevice(true);
			StartToLogin();
		}

		static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

		[Fact]
		public void LobbyStoreListsTheServersProductsAndAnUnpaidPurchaseIsCancelled()
		{
			GuestLoginToLobby();

			Click("COM_LobbyBottom.OnClick_GetChips");
			SdkServer.Until(() => Find<SellItemController>() != null);
			// the chips tab shows the server's chip products (type 1)
			var shown = Object.FindObjectsOfType<SellItemController>().Select(i => i.id).OrderBy(i => i);
			var chipRows = sdk.Server.Game.TableRows("store").Where(r => r["type"] == "1").Select(r => int.Parse(r["id"]));
			Assert.Equal(chipRows, shown);

			// billing answers unpaid: the client cancels the server's transaction and nothing is granted
			Click("SellItemController.OnClickBtn");
			SdkServer.Until(() => Sent("googlepurchasecancel"));
			SdkServer.Until(() => Store.Transactions.Count == 0 && Find<Helper.LoadingAttacher>() == null);
			Assert.True(Sent("googlepurchaseprepare"));
			Assert.False(Sent("googlepurchase"));
			Assert.Equal(Account.Chips, User.chip);
		}

		Server.LobbyExtra Store { get { return Server.GameLobbyJobs.Of(sdk.Server.Game, Account); } }

		static string SavedReceipt { get { return EncryptedPlayerPrefs.GetString("saved_recept"); } }

		// Receipts: a paid store result is saved before it is sent; the server's answer (give false here, the stand-in
		// cannot verify a receipt) drops it without granting; a receipt left unconfirmed is resent on lobby entry.
		[Fact]
		public void PaidReceiptIsSavedSentAndDroppedOnTheServersRefusal()
		{
			GuestLoginToLobby();
			Click("COM_LobbyBottom.OnClick_GetChips");
			UM_InAppPurchaseManager.testPaid = true;
			try
			{
				Click("SellItemController.OnClickBtn");
				SdkServer.Until(() => SavedReceipt != "");
				Assert.Contains("\"productId\":\"chip_1\"", SavedReceipt);
				SdkServer.Until(() => Sent("googlepurchase") && SavedReceipt == "" && Store.Transactions.Count == 0);
				Assert.False(Sent("googlepurchasecancel"));
				Assert.Equal(Account.Chips, User.chip);
			}
			finally { UM_InAppPurchaseManager.testPaid = false; }
		}

		[Fact]
		public void UnconfirmedReceiptIsResentOnLobbyEntryAndBeforeAPurchase()
		{
			// the program ended before the server answered a paid receipt; the player comes back
			GuestLoginToLobby();
			var receipt = new PurchaseAndroidController.GoogleRecept { orderId = "TEST.9", productId = "chip_1", transactionId = "T9", developerPayload = "T9" };
			EncryptedPlayerPrefs.SetString("saved_recept", JsonFx.Json.JsonWriter.Serialize(receipt));
			Restart();
			Click("SceneLogin.OnClick_GuestLogin");
			WaitLobby();
			SdkServer.Until(() => Sent("googlepurchasebackground") && SavedReceipt == "");

			// a receipt still saved when the next purchase starts goes first
			EncryptedPlayerPrefs.SetString("saved_recept", JsonFx.Json.JsonWriter.Serialize(receipt));
			lock (log) log.Clear();
			Click("COM_LobbyBottom.OnClick_GetChips");
			Click("SellItemController.OnClickBtn");
			SdkServer.Until(() => Sent("googlepurchasecancel"));
			lock (log) Assert.True(log.FindIndex(l => l.Contains("/game/googlepurchasebackground?")) < log.FindIndex(l => l.Contains("/game/googlepurchaseprepare?")));
			Assert.Equal("", SavedReceipt);
		}
	}
}
