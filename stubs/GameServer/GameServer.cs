// Stands in for the game's server, which can't be had here: guests with their wallets and
// profiles, rooms with 6-digit codes, seats, status and the stored match state, and matchmaking,
// all in memory, over the HTTP calls LudoApiClient makes. It binds to loopback only.
// Start it with: dotnet run --project stubs/GameServer [PORT]   (5080 by default)
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

public static class GameServer
{
    private sealed class Guest
    {
        public string Name;
        public int Gems = 500, Points, Wins, Losses;
        public DateTime SearchedAt;
        public Room Matched;
    }

    private sealed class Room
    {
        public string Code;
        public string Status = "waiting";
        public string State = "";
        public readonly List<Guest> Seats = new List<Guest>();
    }

    public sealed record StateBody(string state);

    public static void Main(string[] args) { Build(args.Length > 0 ? int.Parse(args[0]) : 5080).Run(); }

    /// <summary>
    /// Port 0 takes a free one; app.Urls tells which once the app has started.
    /// </summary>
    public static WebApplication Build(int port)
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls("http://127.0.0.1:" + port);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var app = builder.Build();
        var guests = new Dictionary<string, Guest>();
        var rooms = new Dictionary<string, Room>();
        var random = new Random();
        var gate = new object();

        Room NewRoom(Guest host)
        {
            string code;
            do code = random.Next(100000, 1000000).ToString(); while (rooms.ContainsKey(code));
            var room = rooms[code] = new Room { Code = code };
            room.Seats.Add(host);
            return room;
        }

        // Every call but /guest names its guest by the session; an unknown one is refused, and so
        // is an unknown room.
        IResult With(string session, Func<Guest, IResult> handle)
        {
            lock (gate) return session != null && guests.TryGetValue(session, out var guest) ? handle(guest) : Results.Unauthorized();
        }

        IResult InRoom(string session, string code, Func<Guest, Room, IResult> handle)
        {
            return With(session, guest => rooms.TryGetValue(code, out var room) ? handle(guest, room) : Results.NotFound());
        }

        app.MapPost("/guest", () =>
        {
            lock (gate)
            {
                var session = Guid.NewGuid().ToString("N");
                var guest = guests[session] = new Guest { Name = "Guest " + random.Next(1000, 10000) };
                return Results.Ok(new { session, name = guest.Name });
            }
        });

        // A guest searching now is paired with another who has asked within the last 3 s; the one
        // who waited gets seat 0 on its next ask.
        app.MapPost("/matchmake", (string session) => With(session, guest =>
        {
            var room = guest.Matched;
            if (room == null)
            {
                var other = guests.Values.FirstOrDefault(g => g != guest && g.Matched == null && DateTime.UtcNow - g.SearchedAt < TimeSpan.FromSeconds(3));
                if (other == null)
                {
                    guest.SearchedAt = DateTime.UtcNow;
                    return Results.Ok(new { code = "", seat = -1, status = "searching" });
                }
                room = other.Matched = guest.Matched = NewRoom(other);
                room.Seats.Add(guest);
            }
            guest.Matched = null;
            guest.SearchedAt = default;
            return Results.Ok(new { code = room.Code, seat = room.Seats.IndexOf(guest), status = room.Status });
        }));

        app.MapPost("/rooms", (string session) => With(session, guest => Results.Ok(new { code = NewRoom(guest).Code, seat = 0 })));

        app.MapPost("/rooms/{code}/join", (string session, string code) => InRoom(session, code, (guest, room) =>
        {
            if (!room.Seats.Contains(guest))
            {
                if (room.Status != "waiting" || room.Seats.Count == 4) return Results.NotFound();
                room.Seats.Add(guest);
            }
            return Results.Ok(new { seat = room.Seats.IndexOf(guest) });
        }));

        app.MapGet("/rooms/{code}", (string session, string code) => InRoom(session, code, (guest, room) =>
            Results.Ok(new { code = room.Code, status = room.Status, players = room.Seats.Count, state = room.State })));

        app.MapPost("/rooms/{code}/start", (string session, string code, StateBody body) => InRoom(session, code, (guest, room) =>
        {
            if (room.Seats.IndexOf(guest) != 0 || room.Seats.Count < 2) return Results.StatusCode(403);
            room.Status = "playing";
            room.State = body.state;
            return Results.Ok(new { ok = true });
        }));

        app.MapPost("/rooms/{code}/state", (string session, string code, StateBody body) => InRoom(session, code, (guest, room) =>
        {
            if (!room.Seats.Contains(guest) || room.Status != "playing") return Results.StatusCode(403);
            room.State = body.state;
            return Results.Ok(new { ok = true });
        }));

        app.MapGet("/wallet", (string session) => With(session, guest => Results.Ok(new { gems = guest.Gems })));

        app.MapGet("/profile", (string session) => With(session, guest =>
            Results.Ok(new { name = guest.Name, points = guest.Points, wins = guest.Wins, losses = guest.Losses })));

        return app;
    }
}
