using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

// The engine stand-in holds one scene for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the scene the way the example host does, on a clock the test steps.
/// </summary>
internal static class Game
{
    // Nothing listens there, so the client gets no session unless a test points it at a server.
    public const string NoServer = "http://127.0.0.1:9";

    public static void Start(string serverUrl = NoServer)
    {
        Player.Clear();
        Player.Load(typeof(MolookLudoBootstrap).Assembly);
        UnityEngine.Object.FindObjectOfType<LudoApiClient>().ServerUrl = serverUrl;
        Run(2.4f);
    }

    public static string Screen { get { return Host.Screen(); } }

    public static void Run(float seconds)
    {
        for (float t = 0f; t < seconds; t += .05f) Player.Step(.05f);
    }

    public static void Click(string label)
    {
        Assert.True(Host.Click(label), "no " + label + " on: " + Screen);
        Player.Step(.01f);
    }

    /// <summary>
    /// Steps frames while the server answers, until the condition holds.
    /// </summary>
    public static void Until(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(clock.Elapsed.TotalSeconds < 10, "timed out on: " + Screen);
            Player.Step(.05f);
            Thread.Sleep(2);
        }
    }

    public static void UntilShown(string text) { Until(() => Screen.Contains(text)); }
}

public sealed class ServerFixture : IDisposable
{
    private readonly WebApplication app = GameServer.Build(0);

    public ServerFixture()
    {
        app.StartAsync().Wait();
        Url = app.Urls.First();
    }

    public string Url { get; private set; }

    public void Dispose() { app.StopAsync().Wait(); }
}
