using com.ultimate.pelmerex.tv;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// The first scene: the splash screen, which signs in again with a stored account and opens the
    /// next scene.
    /// </summary>
    public static class SplashScene
    {
        public const string Name = "SplashScene";

        public static void Build()
        {
            var canvas = Shared.Scene("SplashCanvas");
            var splash = Node("Splash", canvas);
            Shared.Themed(Label("SplashTitle", splash.transform, "Pelmerex Air"));
            Label("SplashVersion", splash.transform, Utils.GetAppVersion());
            Add<ApplicationSplashScreen>(splash, ("_minimalDuration", 2f));
            Shared.Activate();
        }
    }
}
