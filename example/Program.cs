// The start: does Unity's part as the host. Starts the server stand-in (unless GAME_SERVER_URL names one), builds the
// scene, runs the player loop in real time and takes commands from standard input, one a line:
// show | tap PATH | drag PATH PATH | type PATH TEXT | wait SECONDS | focus on|off | web URL | webclose | pick FILE|none | quit
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using Example;
using UnityEngine;

string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
if (string.IsNullOrEmpty(url))
{
    // The server keeps its players beside the game's own data, so that a second start finds the same user.
    string state = Environment.GetEnvironmentVariable("GAME_SERVER_STATE");
    var server = GameServer.StandInServer.Start(stateFile: string.IsNullOrEmpty(state) ? System.IO.Path.Combine(EngineHost.PersistentDataPath, "server.json") : null);
    Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.BaseUrl);
}
EngineHost.Log += line => Console.WriteLine(line);
GameScene.Build();

var commands = new BlockingCollection<string>();
new Thread(() =>
{
    string line;
    while ((line = Console.ReadLine()) != null)
    {
        commands.Add(line);
    }
    commands.Add("quit");
}) { IsBackground = true }.Start();

var clock = Stopwatch.StartNew();
double last = 0, waitUntil = 0;
while (true)
{
    double now = clock.Elapsed.TotalSeconds;
    EngineHost.Tick((float)Math.Min(now - last, 0.1));
    last = now;
    if (GameScene.NewTip() is string tip)
    {
        Console.WriteLine("tip: " + tip);
    }
    Thread.Sleep(15);
    if (now < waitUntil || !commands.TryTake(out var command))
    {
        continue;
    }
    Console.WriteLine("> " + command);
    var words = command.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
    {
        continue;
    }
    switch (words[0])
    {
        case "wait":
            waitUntil = now + double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture);
            break;
        case "quit":
            return;
        default:
            Console.Write(GameScene.Command(command));
            break;
    }
}
