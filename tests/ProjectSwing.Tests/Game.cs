using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ProjectSwing.Tests
{
    // The one booted game of the test run: the engine host does Unity's part, the game's own initializer the rest.
    public static class Game
    {
        public const float Frame = 1f / 60f;
        public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "projectswing-tests-" + Guid.NewGuid().ToString("N"));
        static bool _booted;

        [ModuleInitializer]
        internal static void UseOwnDataFolder()
        {
            Environment.SetEnvironmentVariable("PROJECTSWING_DATA", DataPath);
            // The stand-ins' task continuations run on the thread pool; on two cores it starts threads too slowly.
            ThreadPool.SetMinThreads(8, 8);
        }

        public static void Boot()
        {
            if (_booted) return;
            _booted = true;
            EngineHost.Boot();
            for (int i = 0; i < 600 && !D.didInit; i++) EngineHost.Step(Frame);
            Assert.True(D.didInit, "the game did not finish initializing");
        }

        public static void Run(float seconds) => EngineHost.Run(seconds, Frame);

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) EngineHost.Step(Frame);
        }

        // Frames paced near real time: the stand-ins' continuations land on pool threads.
        public static bool RunUntil(Func<bool> done, float seconds = 5f)
        {
            for (float t = 0; t < seconds && !done(); t += Frame)
            {
                Thread.Sleep(1);
                Step();
            }
            return done();
        }

        public static string Logged(Action action)
        {
            var old = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try { action(); } finally { Console.SetOut(old); }
            return log.ToString();
        }

        public static string FreeUrl()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/";
            l.Stop();
            return url;
        }

        // A time server on this machine: answers every request with the Date header that date gives.
        public static HttpListener TimeServer(string url, Func<DateTime> date)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(async () =>
            {
                try
                {
                    for (var c = await listener.GetContextAsync(); ; c = await listener.GetContextAsync())
                    {
                        c.Response.Headers["Date"] = date().ToUniversalTime().ToString("r");
                        c.Response.Close();
                    }
                }
                catch (Exception) { }
            });
            return listener;
        }

        public static T Add<T>(string name = null, Transform parent = null) where T : Component
        {
            var go = new GameObject(name ?? typeof(T).Name);
            if (parent != null) go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }
    }
}
