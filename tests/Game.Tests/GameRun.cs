// Runs the game as example/ hosts it, each run in a load context of its own (the statics of a fresh start),
// against one in-process server stand-in, driving the player loop faster than real time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using GameServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public sealed class GameRun
    {
        public static readonly StandInServer Server = StartServer();
        static readonly string[] Own = { "UnityEngine", "Assembly-CSharp", "example" };

        readonly Func<string, string> _command;
        readonly Action<float> _tick;
        readonly Func<int> _pendingRequests;
        public readonly List<string> Log = new List<string>();
        public string Profile { get; }
        public Assembly Game { get; }

        public GameRun(string profile = null)
        {
            Profile = profile ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            var context = new Context();
            var host = context.LoadFromAssemblyName(new AssemblyName("UnityEngine")).GetType("UnityEngine.EngineHost");
            host.GetProperty("PersistentDataPath").SetValue(null, Profile);
            host.GetEvent("Log").AddEventHandler(null, new Action<string>(line => { lock (Log) { Log.Add(line); } }));
            _tick = host.GetMethod("Tick").CreateDelegate<Action<float>>();
            _pendingRequests = host.GetProperty("PendingRequests").GetMethod.CreateDelegate<Func<int>>();
            Game = context.LoadFromAssemblyName(new AssemblyName("Assembly-CSharp"));
            var scene = context.LoadFromAssemblyName(new AssemblyName("example")).GetType("Example.GameScene");
            _command = scene.GetMethod("Command").CreateDelegate<Func<string, string>>();
            scene.GetMethod("Build").Invoke(null, null);
        }

        // Game time stands while a request waits for the server (up to 20 s of real time), as a phone's reply is
        // quick next to the game's seconds.
        public void Run(float seconds)
        {
            var held = Stopwatch.StartNew();
            for (float t = 0; t < seconds;)
            {
                bool hold = _pendingRequests() > 0 && held.Elapsed.TotalSeconds < 20;
                _tick(hold ? 0 : 0.05f);
                t += hold ? 0 : 0.05f;
                Thread.Sleep(2);
            }
        }

        // Runs until the screen shows the text (or the time is up) and returns the screen.
        public string RunUntil(string text, float seconds = 30)
        {
            for (float t = 0; t < seconds && !Show().Contains(text); t += 0.5f)
            {
                Run(0.5f);
            }
            return Show();
        }

        public string Show() => _command("show");

        // A host command (tap, drag, type, focus, web, webclose, pick), then a second of play.
        public void Do(string command)
        {
            Assert.Equal("", _command(command));
            Run(1);
        }

        // A type of the engine stand-in as this run loaded it, and an active object by name (GameObject.Find).
        public Type Engine(string name) => Game.GetType("ApplicationController").BaseType.Assembly.GetType(name);
        public dynamic Find(string name) => Engine("UnityEngine.GameObject").GetMethod("Find").Invoke(null, new object[] { name });

        // The game's own model of the logged-in player (UserInfoModel.Instance).
        public object UserInfo => Game.GetType("UserInfoModel").GetProperty("Instance").GetValue(null);

        // This run's player as the server stand-in keeps it.
        public object ServerPlayer()
        {
            string uid = (string)UserInfo.GetType().GetField("UserId").GetValue(UserInfo);
            return ((IDictionary)typeof(StandInServer).GetField("_players", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Server))[uid];
        }

        // The server last saw this run's player that much earlier: an absence, without waiting it out.
        public void AwayOnServer(long seconds)
        {
            var player = ServerPlayer();
            var seen = player.GetType().GetField("LastSeen");
            seen.SetValue(player, (long)seen.GetValue(player) - seconds);
        }

        // Skips the tutorial, then buys that many fish of level 1 into slots 0, 1, ...
        public GameRun SkipTutorialAndBuy(int fish)
        {
            Do("tap _teaching/_btnSkip");
            for (int i = 0; i < fish; i++)
            {
                Do("tap _imdBuyBtn");
                RunUntil($"_itemPanel/{i}/_imgFishNormal <yu1_a>");
            }
            return this;
        }

        // Drags the fish in a pool slot onto a place and plays until the screen shows what should follow.
        public string Drag(int from, string to, string then)
        {
            Do($"drag _itemPanel/{from} {to}");
            return RunUntil(then, 10);
        }

        // Plays with the server's chances of a bonus fish, a mystery upgrade and a gift box per merge (bonus fish ripe
        // in 5 s), then restores them.
        public static void Chances(double bonus, double meeting, double gift, Action play)
        {
            double b = Server.BonusChance, m = Server.MeetingChance, g = Server.GiftChance;
            int seconds = Server.BonusSeconds;
            Server.BonusSeconds = 5;
            Server.BonusChance = bonus;
            Server.MeetingChance = meeting;
            Server.GiftChance = gift;
            try
            {
                play();
            }
            finally
            {
                Server.BonusChance = b;
                Server.MeetingChance = m;
                Server.GiftChance = g;
                Server.BonusSeconds = seconds;
            }
        }

        public static GameRun LoggedIn()
        {
            var run = new GameRun();
            run.RunUntil("_btnLoginGuest");
            run.Do("tap _tgReadContract");
            run.Do("tap _btnLoginGuest");
            run.RunUntil("MainUIs/");
            return run;
        }

        static StandInServer StartServer()
        {
            var server = StandInServer.Start();
            server.Log = _ => { };
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.BaseUrl);
            return server;
        }

        sealed class Context : AssemblyLoadContext
        {
            protected override Assembly Load(AssemblyName name) =>
                Array.IndexOf(Own, name.Name) >= 0 ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
        }
    }
}
