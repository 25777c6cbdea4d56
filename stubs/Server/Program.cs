/*
 * Stand-in server: it stands in for the game server and the platform servers (infodesk, open API, session
 * WebSocket), which can't be had. One ASP.NET Core app on 127.0.0.1, plain in-memory state.
 *   Server --port 18090 [--data <table dir>] [--vip-trial-seconds <s>] [--new-account-chips <n>]
 *   (port 0 = pick a free port; the chosen URL is printed; a VIP trial lasts a day and a new account has 1000000 chips
 *   unless set)
 * In-process (tests): using (var s = Server.StandIn.Start(0, null)) { ... s.BaseUrl ... }
 * Paths served: see Platform.cs (platform part) and GameServer.cs (game part).
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Server
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 18090;
			string dataDir = null;
			long vipTrialSeconds = 0, newAccountChips = -1;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--port") port = int.Parse(args[++i]);
				else if (args[i] == "--data") dataDir = args[++i];
				else if (args[i] == "--vip-trial-seconds") vipTrialSeconds = long.Parse(args[++i]);
				else if (args[i] == "--new-account-chips") newAccountChips = long.Parse(args[++i]);
			}

			using (var standIn = StandIn.Start(port, dataDir))
			{
				if (vipTrialSeconds > 0)
					GameLobbyJobs.SetVipTrialSeconds(standIn.Game, vipTrialSeconds);
				if (newAccountChips >= 0)
					standIn.Game.NewAccountChips = newAccountChips;
				Console.WriteLine("Stand-in server listening on " + standIn.BaseUrl + " (tables: " + standIn.Game.DataDir + ")");
				standIn.WaitForShutdown();
			}
		}
	}

	public sealed class StandIn : IDisposable
	{
		WebApplication app;

		public int Port { get; private set; }
		public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }
		public Platform Platform { get; private set; }
		public GameServer Game { get; private set; }

		public static StandIn Start(int port, string dataDir)
		{
			var standIn = new StandIn();
			standIn.Platform = new Platform(standIn);
			standIn.Game = new GameServer(standIn, dataDir ?? GameServer.DefaultDataDir());

			var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory, Args = new string[0] });
			builder.Logging.ClearProviders();
			builder.WebHost.UseUrls("http://127.0.0.1:" + port);
			var app = builder.Build();
			app.UseWebSockets();
			app.Run(standIn.Dispatch);
			app.StartAsync().GetAwaiter().GetResult();

			string address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
			standIn.Port = new Uri(address).Port;
			standIn.app = app;
			return standIn;
		}

		Task Dispatch(HttpContext ctx)
		{
			string path = ctx.Request.Path.Value ?? "";
			if (path != "/session")
				Console.WriteLine("[server] " + ctx.Request.Method + " " + path);

			if (path.StartsWith("/game/") || path == GameServer.VersionPath)
				return Game.HandleCommand(ctx, path == GameServer.VersionPath ? "version" : path.Substring("/game/".Length));
			if (path == GameServer.TableZipPath)
				return Game.HandleTableZip(ctx);
			if (path.StartsWith(GameSocial.PhotoPath))
				return GameSocial.HandlePhoto(Game, ctx, path.Substring(GameSocial.PhotoPath.Length));
			if (path.StartsWith("/bundles/"))
				return Game.HandleBundle(ctx, path.Substring("/bundles/".Length));
			if (path == Platform.InfodeskPath)
				return Platform.HandleInfodesk(ctx);
			if (path == Platform.OpenApiPath + "/createValrinorDevice3Token")
				return Platform.HandleDeviceToken(ctx);
			if (path == Platform.SessionPath)
				return Platform.HandleSession(ctx);

			ctx.Response.StatusCode = 404;
			return Task.CompletedTask;
		}

		public void WaitForShutdown()
		{
			app.WaitForShutdownAsync().GetAwaiter().GetResult();
		}

		public void Stop()
		{
			if (app == null)
				return;
			app.StopAsync().GetAwaiter().GetResult();
			app.DisposeAsync().AsTask().GetAwaiter().GetResult();
			app = null;
		}

		public void Dispose()
		{
			Stop();
		}

		internal static async Task<string> ReadBody(HttpContext ctx)
		{
			using (var reader = new StreamReader(ctx.Request.Body))
				return await reader.ReadToEndAsync();
		}

		internal static Task WriteJson(HttpContext ctx, string json)
		{
			ctx.Response.ContentType = "application/json; charset=utf-8";
			return ctx.Response.WriteAsync(json);
		}
	}
}
