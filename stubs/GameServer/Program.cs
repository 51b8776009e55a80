// Stand-in for the game's servers (API, master database, asset files, web pages, GvG balancer and socket.io).
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using GameServerStandIn;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServerStandIn
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			var app = GameServerHost.Start(args);
			app.WaitForShutdown();
		}
	}
}

/// <summary>
/// Builds and starts the server. Options: --urls (loopback address), --domain (the host name the
/// server check answers, under which the client reaches every server; default app.example),
/// --gvg-port (the port the balancer hands out; default 18080), --gvg-round-seconds (how long each of the
/// guild battle's three rounds is fought; default 300), --player (seed: the seeded player, past the
/// tutorial, the default; new: a new player who has not done the tutorial).
/// </summary>
public static class GameServerHost
{
	public static WebApplication Start(string url, string player = "seed")
	{
		return Start(new[] { "--urls", url, "--player", player });
	}

	public static WebApplication Start(string[] args)
	{
		var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
		builder.Logging.SetMinimumLevel(LogLevel.Warning);
		if (string.IsNullOrEmpty(builder.Configuration["urls"]))
		{
			builder.WebHost.UseUrls("http://127.0.0.1:5080");
		}
		var app = builder.Build();
		var server = new GameServer(
			builder.Configuration["domain"] ?? "app.example",
			builder.Configuration["gvg-port"] ?? "18080",
			builder.Configuration["player"] == "new");
		if (int.TryParse(builder.Configuration["gvg-round-seconds"], out int roundSeconds) && roundSeconds > 0) { server.GvgRoundSeconds = roundSeconds; }
		app.UseWebSockets();
		server.Map(app);
		app.Lifetime.ApplicationStopped.Register(server.Stop);
		app.StartAsync().GetAwaiter().GetResult();
		Console.WriteLine("GameServer listening on " + string.Join(", ", app.Urls));
		return app;
	}
}
