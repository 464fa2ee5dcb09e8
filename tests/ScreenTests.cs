/*
 * Checks how the colour theme and the window size are applied on screen. The theme tests open a
 * screen and read colours straight from the Unity components. The window tests resize the screen
 * and step frames so the app can react, then read Screen's size and full-screen state.
 */
using System;
using System.Linq;
using com.ultimate.pelmerex.tv;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ScreenTests
    {
        /// <summary>The main colour of src/Resources/PelmerexAirColorScheme.json.</summary>
        private static readonly Color Theme = new Color(0f, 0.6f, 1f);

        /// <summary>Each kind of themed element takes the colour and keeps its own alpha.</summary>
        [Theory]
        [InlineData("click InviteFriendsButton", "InviteTitle", "text", 1f)]
        [InlineData("wait 0", "SettingsButton", "label", 0.6f)]
        [InlineData("click SettingsButton", "LanguageButton", "image", 0.6f)]
        [InlineData("key Escape", "WatchNowButton", "button", 0f)]
        public void ThemeColourFromTheSettingsResource(string open, string name, string part, float alpha)
        {
            using var world = new World().SignedIn().Load("MainScene").Menu();
            // The wait lets the opened screen apply its colours before they are read.
            world.Run(open, "wait 0.1");
            var go = GameObject.Find(name);
            // Each case reads the colour where that kind of element keeps it: the object's own
            // text, a child label's text, its image, or the button's normal tint.
            var shown = part switch
            {
                "text" => go.GetComponent<Text>().color,
                "label" => go.GetComponentInChildren<Text>().color,
                "image" => go.GetComponent<Image>().color,
                _ => go.GetComponent<Button>().colors.normalColor
            };
            // Only red, green and blue come from the theme. The alpha given for each case, such as
            // 0 for Watch Now, must be kept.
            Assert.Equal(new Color(Theme.r, Theme.g, Theme.b, alpha), shown);
        }

        [Fact]
        public void OnlyTheSelectedGuideBlockTakesTheTheme()
        {
            using var world = PlayerSteps.Watching();
            world.Run("key Return", "key RightArrow", "wait 0.1");
            var colours = UnityEngine.Object.FindObjectsOfType<EpgItem>().Select(e => e.GetComponent<RawImage>().color).ToList();
            // At least two blocks are needed for the check to mean anything. All blocks but the
            // selected one keep translucent black.
            Assert.True(colours.Count > 1);
            Assert.Equal(Theme, Assert.Single(colours, c => c != new Color(0f, 0f, 0f, 0.5f)));
        }

        [Fact]
        public void FullScreenStatusFollowsTheWindow()
        {
            using var world = new World(platform: RuntimePlatform.WindowsPlayer).SignedIn().Load("MainScene").Menu();
            Assert.Contains("FullscreenStatusText: \"TRUE\"", world.Run("click SettingsButton"));
            // Leaving full screen from outside the app must update the status text without another
            // click.
            Screen.SetResolution(1000, 1000, false);
            world.Shows("FullscreenStatusText: \"FALSE\"");
        }

        /// <summary>
        /// A window dragged off 16:9 is fitted by the side that changed, at least 640x360, and becomes a
        /// full-screen window at the largest resolution; close enough is left alone, and so is every
        /// window off the standalone platforms.
        /// </summary>
        [Theory]
        [InlineData(RuntimePlatform.OSXPlayer, 300, 200, 640, 360, false)]
        [InlineData(RuntimePlatform.WindowsPlayer, 1920, 900, 1920, 1080, true)]
        [InlineData(RuntimePlatform.WindowsPlayer, 1366, 768, 1366, 768, false)]
        [InlineData(RuntimePlatform.Android, 1000, 1000, 1000, 1000, false)]
        public void WindowFittedToSixteenByNine(RuntimePlatform platform, int width, int height, int fittedWidth, int fittedHeight, bool fullScreen)
        {
            using var world = new World(platform: platform).SignedIn().Load("MainScene").Home();
            // The app refits within 0.3 seconds of frames. On Windows, 1920x900 keeps its width
            // and takes 1920 × 9 / 16 = 1080 as its height. On macOS, 300x200 grows to the 640x360
            // minimum. 1366x768 is near enough to 16:9 that it is left as it is.
            Screen.SetResolution(width, height, false);
            world.Run("wait 0.3");
            Assert.Equal((fittedWidth, fittedHeight, fullScreen), (Screen.width, Screen.height, Screen.fullScreen));
        }

        [Fact]
        public void WindowHeightDrivesTheWidthWhenOnlyItChanged()
        {
            using var world = new World(platform: RuntimePlatform.WindowsPlayer).SignedIn().Load("MainScene").Home();
            Screen.SetResolution(1000, 1000, false);
            // From 1000x1000 the width is kept, and 1000 × 9 / 16 = 562.5 gives 562.
            world.Until(() => Screen.height == 562, 2, "first fit");
            Screen.SetResolution(1000, 800, false);
            // Now only the height changes, so it drives the width: 800 × 16 / 9 = 1422.2 gives
            // 1422, and the height stays 800.
            world.Until(() => Screen.width == 1422, 2, "width for height");
            Assert.Equal(800, Screen.height);
        }
    }
}
