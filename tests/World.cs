using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Backend;
using BestHTTP;
using com.ultimate.pelmerex.tv;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One test's world: the backend stand-in in-process, a fresh data folder, the start's scenes
    /// registered and a player to drive frames with commands.
    /// </summary>
    public sealed class World : IDisposable
    {
        public readonly BackendServer Server;
        public readonly string BaseUrl;
        public readonly string DataFolder;
        public readonly StringWriter Log = new StringWriter();
        public readonly Player Player;

        public World(bool handheld = false, RuntimePlatform platform = RuntimePlatform.Android, string dataFile = null)
        {
            DataFolder = Directory.CreateTempSubdirectory("pelmerex-test").FullName;
            Server = new BackendServer(dataFile);
            BaseUrl = Server.Start();
            Engine.Platform = platform;
            Engine.DeviceType = handheld ? DeviceType.Handheld : DeviceType.Desktop;
            Engine.AppVersion = "1";
            Engine.Log = TextWriter.Synchronized(Log);
            Engine.Reset(DataFolder);
            // What the splash scene's AppManager sets before a later scene is loaded directly.
            AppInputWrapper.UpdateTouchSupported(handheld);
            AppInputWrapper.AllowExitToHome = false;
            HTTPManager.Proxy = new HTTPProxy(new Uri(BaseUrl));
            Host.Start.Register();
            Player = new Player(TextReader.Null, Engine.Log);
        }

        /// <summary>Stores an account as a finished sign-in does, so a scene starts behind the product check.</summary>
        public World SignedIn(string user = "anna")
        {
            AppPrefs.SetUsername(user);
            AppPrefs.SetPassword(user + "123");
            AppPrefs.SetUserEmail(user + "@example.com");
            AppPrefs.SetToken("token-" + user);
            AppPrefs.SetMediaServer(BaseUrl.TrimEnd('/'));
            AppPrefs.SetRssFeedUrl(BaseUrl + "webtoprint/rss?id=18");
            return this;
        }

        public World Load(string scene)
        {
            SceneManager.LoadScene(scene);
            Engine.Step();
            return this;
        }

        /// <summary>Runs player commands, one a line, and returns what the screen shows after them.</summary>
        public string Run(params string[] commands)
        {
            foreach (var command in commands) Player.Execute(command);
            return Player.Screen();
        }

        /// <summary>Steps frames until the condition holds; fails after the given seconds.</summary>
        public void Until(Func<bool> condition, double seconds = 10, string what = null)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > seconds)
                    throw new Xunit.Sdk.XunitException("timed out waiting for " + (what ?? "condition") + "\n" + Player.Screen() + "\n" + Log);
                Engine.Step();
                Thread.Sleep(5);
            }
        }

        /// <summary>Steps frames until the screen shows the text; returns the screen.</summary>
        public string UntilScreen(string text, double seconds = 10)
        {
            Until(() => Player.Screen().Contains(text), seconds, "\"" + text + "\" on screen");
            return Player.Screen();
        }

        public string Scene => SceneManager.GetActiveScene().name;

        /// <summary>The name of the object the remote's keys act on now.</summary>
        public string Selected => UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject?.name;

        public void Dispose()
        {
            Server.Dispose();
            HTTPManager.Proxy = null;
            try { Directory.Delete(DataFolder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }
}
