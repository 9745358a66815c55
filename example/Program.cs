// The start: does Unity's part as the host. Starts the server stand-in (unless GAME_SERVER_URL names one), builds the
// scene, runs the player loop in real time and takes commands from standard input, one a line:
// show | tap PATH | drag PATH PATH | type PATH TEXT | wait SECONDS | focus on|off | web URL | webclose | pick FILE|none | quit
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using Example;
using UnityEngine;
using UnityEngine.EventSystems;

string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
if (string.IsNullOrEmpty(url))
{
    var server = GameServer.StandInServer.Start();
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
    Thread.Sleep(15);
    if (now < waitUntil || !commands.TryTake(out var command))
    {
        continue;
    }
    Console.WriteLine("> " + command);
    var words = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
    {
        continue;
    }
    GameObject Target(int i)
    {
        var go = words.Length > i ? GameScene.Find(words[i]) : null;
        if (go == null)
        {
            Console.WriteLine("no such object: " + (words.Length > i ? words[i] : ""));
        }
        return go;
    }
    switch (words[0])
    {
        case "show":
            Console.Write(GameScene.Show());
            break;
        case "tap":
            if (Target(1) is GameObject tapped) { HostInput.Click(tapped); }
            break;
        case "drag":
            if (Target(1) is GameObject from && Target(2) is GameObject to) { HostInput.Drag(from, to); }
            break;
        case "type":
            if (Target(1) is GameObject field) { HostInput.Type(field, words.Length > 2 ? words[2] : ""); }
            break;
        case "wait":
            waitUntil = now + double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture);
            break;
        case "focus":
            EngineHost.SetFocus(words.Length > 1 && words[1] == "on");
            break;
        case "web":
            UniWebView.Current?.HostOpenUrl(words[1]);
            break;
        case "webclose":
            UniWebView.Current?.HostClose();
            break;
        case "pick":
            NativeGallery.HostPickedImagePath = words[1] == "none" ? null : words[1];
            break;
        case "quit":
            return;
        default:
            Console.WriteLine("commands: show, tap PATH, drag PATH PATH, type PATH TEXT, wait SECONDS, focus on|off, web URL, webclose, pick FILE|none, quit");
            break;
    }
}
