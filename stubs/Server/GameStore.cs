/*
 * Stand-in game server, store area: the Google purchase steps (getstore is in GameLobby.cs). The stand-in server has
 * no way to verify a store receipt, so it never grants a purchase: googlepurchase and googlepurchasebackground answer
 * result.give "false" (the client then changes no balance and drops its saved receipt). googlepurchaseprepare opens a
 * server transaction for a product of the store table; the purchase answer or googlepurchasecancel closes it.
 */
using System.Text.Json.Nodes;

namespace Server
{
	public static class GameStore
	{
		[GameCommand("googlepurchaseprepare")]
		static JsonObject Prepare(GameRequest r)
		{
			int productId = (int)r.Long("productId");
			if (GameServer.Int(GameLobbyJobs.Row(r.Server, "store", productId), "id") != productId || productId == 0)
				throw new GameFailure("ER0010");
			string transactionId = GameLobbyJobs.NextTransaction(r.Server);
			GameLobbyJobs.Of(r.Server, r.Account).Transactions[transactionId] = productId;
			return new JsonObject { ["transactionInfo"] = new JsonObject { ["productId"] = productId, ["transactionId"] = transactionId } };
		}

		[GameCommand("googlepurchase")]
		static JsonObject Purchase(GameRequest r)
		{
			return Refuse(r);
		}

		[GameCommand("googlepurchasebackground")]
		static JsonObject PurchaseBackground(GameRequest r)
		{
			return Refuse(r);
		}

		static JsonObject Refuse(GameRequest r)
		{
			string transactionId = r.Str("transactionId") ?? "";
			int storeId;
			var open = GameLobbyJobs.Of(r.Server, r.Account).Transactions;
			open.TryGetValue(transactionId, out storeId);
			open.Remove(transactionId);
			return new JsonObject
			{
				["result"] = new JsonObject { ["give"] = "false", ["storeId"] = storeId, ["transactionId"] = transactionId, ["purchaseCount"] = 0 },
				["characterInfo"] = r.Account.CharacterInfo(),
			};
		}

		[GameCommand("googlepurchasecancel")]
		static JsonObject Cancel(GameRequest r)
		{
			GameLobbyJobs.Of(r.Server, r.Account).Transactions.Remove(r.Str("transactionId") ?? "");
			return new JsonObject();
		}
	}
}
