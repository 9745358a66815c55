// Stands in for Unity's player loop: the host calls EngineHost.Tick once per frame. Also Time.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly ConcurrentQueue<Action> s_posts = new();
        static readonly List<GameObject> s_objects = new();
        static readonly List<MonoBehaviour> s_behaviours = new();
        internal static readonly List<Coroutine> s_coroutines = new();
        static readonly List<(Object obj, float at)> s_destroy = new();
        static string s_persistent;
        internal static int s_requests;

        // Web requests sent whose replies the game has not yet been handed (a host may hold game time for them).
        public static int PendingRequests => s_requests;
        static bool s_away;

        // Runs after Update and the coroutines of each frame, with the frame's delta time (tweens hook in here).
        public static event Action<float> LateTick;
        // Every Debug line; errors start with "[Error] ", warnings with "[Warning] ", exceptions with "[Exception] ".
        public static event Action<string> Log;

        public static string PersistentDataPath
        {
            get
            {
                if (s_persistent is null)
                {
                    s_persistent = Environment.GetEnvironmentVariable("GAME_PERSISTENT_PATH");
                    if (string.IsNullOrEmpty(s_persistent))
                    {
                        s_persistent = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FishGame");
                    }
                }
                return s_persistent;
            }
            set
            {
                s_persistent = value;
                PlayerPrefs.Reload();
            }
        }

        // Thread-safe: runs the action on the main thread at the start of the next Tick.
        public static void Post(Action action) => s_posts.Enqueue(action);

        // The main thread's SynchronizationContext, as Unity gives it: what is posted to it runs as Post's actions do.
        sealed class MainLoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => EngineHost.Post(() => d(state));
        }

        static readonly MainLoopContext s_context = new();

        public static void Tick(float deltaTime)
        {
            SynchronizationContext.SetSynchronizationContext(s_context);
            if (s_away)
            {
                return;
            }
            Time.Advance(deltaTime);
            // Only what was posted before this frame: work posted now runs next frame.
            for (int n = s_posts.Count; n > 0 && s_posts.TryDequeue(out var a); n--)
            {
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
            foreach (var mb in s_behaviours.ToArray())
            {
                if (!mb._started && mb._onEnabled && !mb._dead && mb.isActiveAndEnabled)
                {
                    mb._started = true;
                    Life.Call(mb, "Start");
                }
            }
            foreach (var mb in s_behaviours.ToArray())
            {
                if (mb._started && mb._onEnabled && !mb._dead && mb.isActiveAndEnabled) { Life.Call(mb, "Update"); }
            }
            foreach (var c in s_coroutines.ToArray()) { c.Poll(false); }
            try { LateTick?.Invoke(Time.deltaTime); } catch (Exception e) { Debug.LogException(e); }
            foreach (var c in s_coroutines.ToArray()) { c.Poll(true); }
            DestroyDue();
        }

        // Sends OnApplicationFocus(focus) to every active script, as the player does when the app gains or loses focus;
        // while the app is away (in the background) its player loop stands still, as on a phone.
        public static void SetFocus(bool focus)
        {
            s_away = !focus;
            foreach (var mb in s_behaviours.ToArray())
            {
                if (!mb._dead && mb.isActiveAndEnabled) { Life.Call(mb, "OnApplicationFocus", focus); }
            }
        }

        internal static void Register(GameObject g) => s_objects.Add(g);
        internal static void Register(MonoBehaviour mb) => s_behaviours.Add(mb);
        internal static IEnumerable<GameObject> Objects() => s_objects.ToArray();
        internal static IEnumerable<MonoBehaviour> Behaviours() => s_behaviours.ToArray();
        internal static void WriteLog(string line) => Log?.Invoke(line);

        internal static void QueueDestroy(Object obj, float t) => s_destroy.Add((obj, Time.time + t));

        static void DestroyDue()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                var due = s_destroy.FindAll(d => d.at <= Time.time);
                if (due.Count == 0) { return; }
                s_destroy.RemoveAll(d => d.at <= Time.time);
                foreach (var d in due)
                {
                    if (d.obj) { DestroyNow(d.obj); }
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject g)
            {
                if (g.activeInHierarchy) { Life.Walk(g, false, true); }
                Gone(g);
                g.transform.Detach();
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb._go.activeInHierarchy) { Life.Deactivate(mb); }
                    Coroutine.StopAll(mb);
                    if (mb._awoken) { Life.Call(mb, "OnDestroy"); }
                    s_behaviours.Remove(mb);
                }
                c._go._components.Remove(c);
                c._dead = true;
            }
            else
            {
                obj._dead = true;
            }
        }

        // Marks a (now inactive) tree destroyed, children first, calling OnDestroy on woken scripts.
        static void Gone(GameObject g)
        {
            foreach (var ch in g.transform._children.ToArray()) { Gone(ch._go); }
            foreach (var c in g._components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Coroutine.StopAll(mb);
                    if (mb._awoken) { Life.Call(mb, "OnDestroy"); }
                    s_behaviours.Remove(mb);
                }
                c._dead = true;
            }
            g._dead = true;
            s_objects.Remove(g);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        // Time the loop has run (not the wall clock), so a host may run frames faster than real time.
        public static float realtimeSinceStartup => time;

        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt;
            time += dt;
        }
    }
}
