/*
 * Drives the side menu and the settings screen of a signed-in main scene. It checks where each
 * entry leads, what needs a complete stored account, and the guide refresh before opening. It also
 * covers logout on the second device slot, the parameters' cycles and the full-screen entry.
 * SettingsSteps supplies the shared waits: Home for playback, Menu for the side menu, and Shows to
 * poll screen and log together.
 */
using com.ultimate.pelmerex.tv;
using I2.Loc;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SettingsTests
    {
        [Theory]
        [InlineData("TvGuideButton", "AllGroups: [button]")]
        [InlineData("MyAccountButton", "OpenURL: https://sso.streaming.example/misc/light-rest/?action=login&username=anna&password=anna123")]
        [InlineData("HelpButton", "OpenURL: https://get.teamviewer.com/9683bwe")]
        [InlineData("LogoutButton", "== AuthScene ==")]
        [InlineData("MoviesButton", "ToastText: \"Not available yet.\"")]
        public void MenuEntryOpensItsScreen(string entry, string shows)
        {
            using var world = new World().SignedIn().Load("MainScene").Menu();
            world.Run("click " + entry);
            world.Shows(shows);
        }

        [Theory]
        [InlineData("EnterCouponButton", "CouponField", StringConstants.ERROR_FILL_USERNAME_PASSWORD)]
        [InlineData("InviteFriendsButton", "InviteDaysText", StringConstants.ERROR_VERIFY_ACCOUNT)]
        public void EntryNeedsTheStoredAccount(string entry, string panel, string message)
        {
            using var world = new World().SignedIn().Load("MainScene").Menu();
            // Clearing the password and setting the token to -1, the value logout leaves, makes
            // the stored account unusable before the entry is clicked.
            AppPrefs.SetPassword("");
            AppPrefs.SetToken("-1");
            world.Run("click " + entry);
            // Shows returns the screen once the toast appears, and the entry's own panel must not
            // be in it.
            Assert.DoesNotContain(panel, world.Shows("ToastText: \"" + message + "\""));
        }

        [Fact]
        public void StaleGuideIsDownloadedBeforeItOpens()
        {
            using var world = new World().SignedIn().Load("MainScene").Menu();
            // With a one-hour interval and a last download two hours ago, the guide counts as
            // stale.
            AppPrefs.SetUpdateInterval((int) IntervalEnum.OneHour);
            var stale = System.DateTime.Now.AddHours(-2).Ticks;
            ChannelPrefs.SetEpgUpdate(stale);
            Assert.Contains(StringConstants.DOWNLOAD_CHANNELS_SCHEDULE, world.Run("click TvGuideButton"));
            world.Shows("AllGroups: [button]");
            // The stored update time moves forward, so the download finished and was recorded.
            Assert.True(ChannelPrefs.GetEpgUpdate() > stale);
        }

        /// <summary>
        /// On the second device slot the slot is reset first; only the server's yes clears the account.
        /// </summary>
        [Theory]
        [InlineData("carla123", "== AuthScene ==")]
        [InlineData("wrong", "ToastText: \"Invalid username or password\"")]
        public void LogoutOnSecondSlotResetsItFirst(string password, string shows)
        {
            using var world = new World().SignedIn("carla").Load("MainScene").Menu();
            AppPrefs.SetPassword(password);
            // The slot-two flag makes logout ask the server to reset the device slot before the
            // account is cleared.
            AppPrefs.SetMacmobileTwoAuthorized(true);
            world.Run("click LogoutButton");
            world.Shows(shows);
            // The reset request is logged with the password masked as ***.
            Assert.Contains("action=set_macmobile2&username=carla&password=***&mac=01:02:03:04:05:06", world.Log.ToString());
            // A refused reset keeps carla's token, and an accepted one leaves -1.
            Assert.Equal(password == "wrong" ? "token-carla" : "-1", AppPrefs.GetToken());
        }

        [Fact]
        public void ParametersCycleIntervalSwitchLanguageFullScreenAndShowAccount()
        {
            using var world = new World(platform: RuntimePlatform.WindowsPlayer).SignedIn().Load("MainScene").Menu();
            world.Run("click SettingsButton");
            // One click sets the interval to 12, and the stored value counts hours like the label.
            Assert.Contains("UpdateIntervalText: \"12 hours\"", world.Run("click UpdateIntervalButton"));
            Assert.Equal(12, AppPrefs.GetUpdateInterval());
            Assert.Contains("LanguageText: \"Deutsch\"", world.Run("click LanguageButton"));
            Assert.Equal("Deutsch", LocalizationManager.CurrentLanguage);
            // Leaving full screen gives a 960x540 window, half of 1920x1080.
            world.Run("click FullscreenButton", "wait 0.1");
            Assert.False(Screen.fullScreen);
            Assert.Equal((960, 540), (Screen.width, Screen.height));
            world.Run("click AccountInfoButton");
            var screen = world.Shows("LoginText: \"anna\"");
            Assert.Contains("PackageText: \"Air Monthly\"", screen);
            Assert.Contains("RegionText: \"Zurich\"", screen);
            // The test account expires 25 days from today, shown as yyyy-MM-dd.
            Assert.Contains("ExpirationText: \"" + System.DateTime.Today.AddDays(25).ToString("yyyy-MM-dd") + "\"", screen);
        }

        [Fact]
        public void IntervalCycleWrapsToDisabled()
        {
            using var world = new World().SignedIn().Load("MainScene").Menu();
            // From 24 hours the next click wraps round to Disabled.
            AppPrefs.SetUpdateInterval(24);
            world.Run("click SettingsButton");
            Assert.Contains("UpdateIntervalText: \"Disabled\"", world.Run("click UpdateIntervalButton"));
        }

        [Theory]
        [InlineData(RuntimePlatform.Android, false)]
        [InlineData(RuntimePlatform.OSXPlayer, true)]
        public void FullScreenEntryOnlyOnStandalone(RuntimePlatform platform, bool shown)
        {
            using var world = new World(platform: platform).SignedIn().Load("MainScene").Menu();
            // DownArrow and Return open settings from the menu, and the full-screen entry is
            // listed only on the standalone platform.
            Assert.Equal(shown, world.Run("key DownArrow", "key Return", "wait 0.1").Contains("FullscreenButton"));
            Assert.Equal("UpdateIntervalButton", world.Selected);
            world.Run("key DownArrow");
            // Navigation skips a missing entry, so on Android DownArrow goes straight from the
            // interval to the language.
            Assert.Equal(shown ? "FullscreenButton" : "LanguageButton", world.Selected);
            if (!shown)
            {
                world.Run("key DownArrow");
                Assert.Equal("AccountInfoButton", world.Selected);
                return;
            }
            // Two toggles bring back full screen at 1920x1080.
            world.Run("click FullscreenButton", "wait 0.1", "click FullscreenButton", "wait 0.1");
            Assert.True(Screen.fullScreen);
            Assert.Equal((1920, 1080), (Screen.width, Screen.height));
        }

        [Fact]
        public void AccountInfoErrorShowsAndKeepsTheParameters()
        {
            using var world = new World().SignedIn().Load("MainScene").Menu();
            // The wrong password makes the account request fail.
            AppPrefs.SetPassword("wrong");
            world.Run("click SettingsButton", "click AccountInfoButton");
            world.Shows("ToastText: \"Invalid login or password\"");
            Assert.DoesNotContain("LoginText", world.Run());
            // After the error the settings stay usable and the interval still cycles.
            Assert.Contains("UpdateIntervalText: \"12 hours\"", world.Run("click UpdateIntervalButton"));
        }
    }

    /// <summary>Steps the tests of these files share.</summary>
    internal static class SettingsSteps
    {
        /// <summary>Waits for the home screen to play the active channel, with channels and guide stored.</summary>
        public static World Home(this World world)
        {
            // Waits up to 15 seconds for the player's media line, longer than the 10 the other
            // waits use.
            world.UntilScreen("[media playing", 15);
            return world;
        }

        public static World Menu(this World world)
        {
            // LeftArrow on the home screen opens the side menu.
            world.Home().Run("key LeftArrow");
            return world;
        }

        /// <summary>Steps frames until the screen, the scene name or the log shows the text; returns the screen.</summary>
        public static string Shows(this World world, string text)
        {
            // The log is appended to the screen, so scene banners and other log-only texts also
            // count. The wait gives up after 10 seconds.
            world.Until(() => (world.Run() + world.Log).Contains(text), 10, text);
            // A second Run returns a fresh screen for the caller's further checks.
            return world.Run();
        }
    }
}
