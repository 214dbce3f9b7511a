/*
 * Stand-in for the game server that the client reaches at SettingsProgram.ServerIP:Port. It is a plain
 * stand-in, not the real server and not a poker engine: one process bound to 127.0.0.1 that speaks the
 * client's protocol over one WebSocket (each ClientMsg comes in as a JSON text frame, answers go out as
 * {"Response":"<CustomMessageType>","<CustomMessageType>":...}), built on the client's own protocol
 * models. It keeps accounts, balances, tables, tournaments and dealt hands in memory, starting from
 * lobby.json, deals hands in the simplest way the client's Table accepts, stands in for the payment
 * provider behind the cashier and answers the client's REST calls on the same port.
 *
 * Start: dotnet run --project stubs/GameServer -- --port 14445
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace CyneNor.GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = SettingsProgram.Port;
            int index = Array.IndexOf(args, "--port");
            if (index >= 0 && index + 1 < args.Length)
                port = int.Parse(args[index + 1]);

            var app = Start(port);
            Console.WriteLine($"Stand-in game server listening on ws://localhost:{port}");
            app.WaitForShutdown();
        }

        public static WebApplication Start(int port, string dataFile = null)
        {
            var builder = WebApplication.CreateBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.Configure<HostOptions>(options => options.ShutdownTimeout = TimeSpan.FromSeconds(1));
            var lobby = new Lobby(dataFile ?? Path.Combine(AppContext.BaseDirectory, "lobby.json"));
            builder.Services.AddSingleton(lobby);
            var app = builder.Build();

            app.UseWebSockets();
            app.Use(async (context, next) =>
            {
                if (!context.WebSockets.IsWebSocketRequest)
                {
                    await next();
                    return;
                }
                var socket = await context.WebSockets.AcceptWebSocketAsync();
                await new Session(lobby, socket, context.Request.Host.ToString()).RunAsync();
            });

            // the page a deposit opens: the stand-in for the payment provider's receipt
            app.MapGet("/cashier/{id:long}", (long id) => lobby.Receipt(id));

            // the live support page the lobby opens with the player's name and email
            app.MapGet("/support", (string name, string email) => $"Live support (stand-in): no agent is online. Opened for {name} <{email}>.");

            // REST calls of the client (RestApiClientService), authorized by the token from GetAuthToken
            app.MapGet("/v1/casino/games", (HttpRequest request) => lobby.IsToken(request.Headers["Token"])
                ? Results.Content(lobby.Data.Casino.ToString(), "application/json")
                : Results.Unauthorized());
            app.MapGet("/v1/casino/games/launchUrl", (HttpRequest request, string gameCode) => !lobby.IsToken(request.Headers["Token"]) ? Results.Unauthorized()
                : CasinoGame(lobby, gameCode) == null ? Results.NotFound()
                : Results.Json(new { Url = $"http://{request.Host}/casino/{Uri.EscapeDataString(gameCode)}", GameCode = gameCode }));

            // the page a casino game opens: it names the game; no game runs on the stand-in
            app.MapGet("/casino/{gameCode}", (string gameCode) => CasinoGame(lobby, gameCode) is JToken game
                ? $"{game["Name"]}: a stand-in casino page; no game runs on this server."
                : "No such game.");

            app.Urls.Add($"http://127.0.0.1:{port}");
            app.Start();
            return app;
        }

        private static JToken CasinoGame(Lobby lobby, string gameCode)
        {
            return lobby.Data.Casino.SelectTokens("CategoriesWithGames[*].Games[*]").FirstOrDefault(game => (string)game["GameCode"] == gameCode);
        }
    }
}
