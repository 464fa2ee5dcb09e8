using System;
using System.IO;
using System.Linq;
using BestHTTP;
using Backend;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandIn;

namespace Host
{
    /// <summary>
    /// What Unity's player does: the backend stand-in in-process, the scenes registered, the splash
    /// scene loaded and the player run on standard input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PelmerexHost");
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data":
                        data = args[++i];
                        break;
                    case "--handheld":
                        Engine.DeviceType = DeviceType.Handheld;
                        break;
                    case "--platform":
                        Engine.Platform = Enum.Parse<RuntimePlatform>(args[++i], true);
                        break;
                    case "--unicode-renamer" when i + 1 < args.Length:
                        Engine.Reset(Path.Combine(Path.GetTempPath(), "PelmerexHostRenamer"));
                        return RenameUnicodes(args[i + 1], args.Skip(i + 2).ToArray());
                    default:
                        Console.Error.WriteLine("usage: Host [--data DIR] [--handheld] [--platform NAME] | --unicode-renamer rename|custom|dict NAME...");
                        return 2;
                }
            }

            using var server = new BackendServer();
            var baseUrl = server.Start();
            Engine.Reset(data);
            HTTPManager.Proxy = new HTTPProxy(new Uri(baseUrl));
            Start.Register();
            SceneManager.LoadScene(SplashScene.Name);
            new Player(Console.In, Console.Out).Run();
            return 0;
        }

        /// <summary>
        /// The inspector's part for UnicodeRenamer: a sprite asset with the given sprite names, then one
        /// of its buttons.
        /// </summary>
        private static int RenameUnicodes(string button, string[] names)
        {
            var asset = ScriptableObject.CreateInstance<TMP_SpriteAsset>();
            asset.spriteInfoList.AddRange(names.Select(n => new TMP_Sprite { name = n }));
            var renamer = SceneKit.Add<UnicodeRenamer>(new GameObject("UnicodeRenamer"), ("Asset", asset));
            switch (button)
            {
                case "rename":
                    renamer.Rename();
                    break;
                case "custom":
                    renamer.RenameCustomFlags();
                    break;
                case "dict":
                    renamer.GenerateNameResolverDict();
                    break;
                default:
                    Console.Error.WriteLine("buttons: rename, custom, dict");
                    return 2;
            }
            foreach (var sprite in asset.spriteInfoList)
            {
                Console.WriteLine("{0}: {1:x}", sprite.name, sprite.unicode);
            }
            return 0;
        }
    }
}

namespace Host
{
    /// <summary>
    /// Registers the prefabs and scene builders with the engine stand-in; call after Engine.Reset.
    /// </summary>
    public static class Start
    {
        public static void Register()
        {
            Prefabs.Build();
            Engine.RegisterScene(SplashScene.Name, SplashScene.Build);
            Engine.RegisterScene(AuthScene.Name, AuthScene.Build);
            Engine.RegisterScene(SubscriptionScene.Name, SubscriptionScene.Build);
            Engine.RegisterScene(MainScene.Name, MainScene.Build);
        }
    }
}
