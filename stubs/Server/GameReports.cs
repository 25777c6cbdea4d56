/*
 * Stand-in game server, error reports: `saveerrorlog` (NetSender.Request_ErrorReport, sent for each exception the
 * game logs once logged in) keeps the report with the account that sent it.
 */
using System;
using System.Text.Json.Nodes;

namespace Server
{
	public static class GameReports
	{
		[GameCommand("saveerrorlog")]
		static JsonObject SaveErrorLog(GameRequest r)
		{
			string log = r.Str("errorLog") ?? "";
			r.Account.ErrorLogs.Add(log);
			Console.WriteLine("[server]   error report from " + r.Account.CharacterId + ": " + log.Split('\n')[0]);
			return null;
		}
	}
}
