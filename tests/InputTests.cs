/*
 * Sends key presses, raw remote key codes and typed text into the running scenes and checks how
 * the app reacts. Escape quits only from a settled home screen with no loading overlay, and remote
 * codes zap channels and open the guide. The send command is refused for anything but key codes,
 * and the debug key log echoes keys. The F1 console takes typing while app input is off.
 */
using UnityStandIn;
using Xunit;

namespace Tests
{
    public class InputTests
    {
        [Fact]
        public void BackOnHomeQuits()
        {
            using var world = new World().SignedIn().Load("MainScene").Home();
            world.Run("key Escape");
            Assert.True(Engine.QuitRequested);
        }

        /// <summary>Back leaves the menu or the player for home, and home allows quitting only a frame later.</summary>
        [Theory]
        [InlineData("key LeftArrow")]
        [InlineData("key Return")]
        public void BackReachingHomeDoesNotQuit(string open)
        {
            using var world = new World().SignedIn().Load("MainScene").Home();
            // Both commands run in one call: the menu or the player opens, then Escape returns
            // home, and that same Escape must not also count as a quit.
            world.Run(open, "key Escape");
            world.Shows("WatchNowButton");
            Assert.False(Engine.QuitRequested);
        }

        [Fact]
        public void BackOnHomeWithLoadingOverlayDoesNotQuit()
        {
            using var world = new World().SignedIn().Load("MainScene").Home();
            // The overlay is raised directly through AppManager, so Escape is tried while it
            // covers home.
            com.ultimate.pelmerex.tv.AppManager.ShowLoadingOverlay(true);
            world.Run("key Escape");
            Assert.False(Engine.QuitRequested);
        }

        [Fact]
        public void RemoteKeysZapAndOpenTheGuide()
        {
            using var world = new World().SignedIn().Load("MainScene").Home();
            world.Run("key Return");
            // The raw codes go to MainCanvas. The position label moving from 2 back to 1 shows
            // that 166 and 167 step through channels in opposite directions.
            Assert.Contains("PositionText: \"2\"", world.Run("send MainCanvas OnKeyDown 166"));
            Assert.Contains("PositionText: \"1\"", world.Run("send MainCanvas OnKeyDown 167"));
            // This code opens the guide, which starts on the ALL group.
            world.Run("send MainCanvas OnKeyDown 183");
            world.Shows("GroupNameText: \"ALL\"");
        }

        /// <summary>The player's send reaches only the remote's key codes, never the product check's callbacks.</summary>
        [Fact]
        public void SendCarriesOnlyRemoteKeyCodes()
        {
            using var world = new World().Load("AuthScene");
            // Neither send may change the scene. The 0.2-second wait gives any scene change time
            // to show, and the log names the refused command.
            world.Run("send SignInPanel OnSuccessLogin", "send AuthCanvas OpenMainScene", "wait 0.2");
            Assert.Equal("AuthScene", world.Scene);
            Assert.Contains("bad command: send AuthCanvas OpenMainScene", world.Log.ToString());
        }

        [Fact]
        public void KeyLogShowsThePressedKey()
        {
            using var world = new World().SignedIn().Load("MainScene").Menu();
            world.Run("click DebugButton", "click KeyLogButton");
            // F5 switches the label to Enable, and the next frame's key log text pairs a number
            // with the key's name.
            Assert.Contains("KeyLogValue: \"Enable\"", world.Run("key F5"));
            Assert.Contains("KeyLogText: \"286: F5\"", world.Run());
            // A second click turns the log off, and its text disappears.
            Assert.DoesNotContain("KeyLogText", world.Run("click KeyLogButton"));
        }

        /// <summary>F1 cycles hidden, typing (app input off), shown (app input on) and hidden again.</summary>
        [Fact]
        public void F1ConsoleTakesTypingWhileTheAppIgnoresKeys()
        {
            using var world = new World().SignedIn().Load("MainScene").Home();
            // F1 opens the console for typing, and Backspace trims abc to ab. LeftArrow does not
            // open the menu, because home is still on screen after Tab.
            world.Run("key F1", "type abc", "key Backspace", "key LeftArrow");
            var screen = world.Run("key Tab");
            Assert.Contains("ConsoleText: \"ab    \"", screen);
            Assert.Contains("WatchNowButton", screen);
            // The second F1 hands keys back to the app, so typed xyz leaves the console text
            // unchanged and LeftArrow now leaves home.
            screen = world.Run("key F1", "type xyz");
            Assert.Contains("ConsoleText: \"ab    \"", screen);
            Assert.DoesNotContain("WatchNowButton", world.Run("key LeftArrow"));
            // The third F1 hides the console.
            Assert.DoesNotContain("ConsoleText", world.Run("key F1"));
        }
    }
}
