/*
 * Starts the main scene signed in and checks what home stores and plays: the backend's groups,
 * channels and guide, and channel 101's live stream from the test server. The running version
 * decides whether the update prompt appears. Either key that closes the prompt must leave the
 * player closed, and Watch Now then opens it.
 */
using System.Linq;
using com.ultimate.pelmerex.tv;
using UnityStandIn;
using Xunit;

namespace Tests
{
    public class HomeTests
    {
        /// <summary>
        /// The catalogue lists this app at version 1: a running version 0 is offered the update. The
        /// key that closes the prompt does not reach the home screen behind it.
        /// </summary>
        [Theory]
        [InlineData("0", "UpdateCancelButton")]
        [InlineData("0", "UpdateButton")]
        [InlineData("1", null)]
        public void HomeLoadsDataPlaysActiveChannelAndOffersUpdate(string version, string button)
        {
            using var world = new World().SignedIn();
            // Set before the scene loads, so the version is in place when the main scene starts.
            Engine.AppVersion = version;
            world.Load("MainScene").UntilScreen("[media playing");
            var db = DbHelper.GetInstance();
            Assert.Equal(new[] { 1, 2, 3 }, db.GetAllGroups().Select(g => g.Id));
            Assert.Equal(6, db.GetAllChannels().Count);
            Assert.True(db.GetEpgCount() > 0);
            Assert.Equal(101, ChannelPrefs.GetActiveChannelId());
            // Run with no commands steps the world and returns the screen text, which holds the
            // media player's line with the stream URL built from the test server's base URL.
            Assert.Contains("MediaPlayer: [media playing " + world.BaseUrl + "live/101.m3u8]", world.Run());

            if (button != null)
            {
                world.UntilScreen("UpdateTitle: \"Pelmerex TV\"");
                // The prompt selects the update button first, and one right arrow moves the
                // selection to cancel, as the Selected check below shows.
                if (button == "UpdateCancelButton") world.Run("key RightArrow");
                Assert.Equal(button, world.Selected);
                world.Run("key Return");
                // Return closes the prompt within five seconds. A null channel name then shows the
                // same key did not also open the player behind the prompt.
                world.Until(() => world.LabelOf("UpdateTitle") == null, 5, "update prompt closed");
                Assert.Null(world.LabelOf("ChannelNameText"));
            }
            else
            {
                Assert.Null(world.LabelOf("UpdateTitle"));
            }

            world.Run("click WatchNowButton");
            Assert.Equal("Info 24", world.LabelOf("ChannelNameText"));
        }
    }
}
