/*
 * Walks the guide with the remote in one run. It opens the guide on the first channel, steps
 * through programmes and into the next two-hour window and back, moves down a channel, which plays
 * it, picks a group from the menu dialog, and plays a channel from that group. Expected titles,
 * descriptions and time labels come from the server's data through World and PlayerSteps.
 */
using com.ultimate.pelmerex.tv;
using Xunit;

namespace Tests
{
    public class GuideTests
    {
        [Fact]
        public void GuidePagesWindowsShowsDetailsMovesChoosesGroupAndPlays()
        {
            using var world = PlayerSteps.Watching();
            world.Run("key Return", "key RightArrow");
            var start = PlayerSteps.WindowStart();
            var from = PlayerSteps.Unix(start);
            // Two windows: when one programme fills the first, Right moves on to the next window.
            var programmes = world.Programmes(101, from, from + 4 * 3600);
            Assert.Equal(("ALL", "Info 24"), (world.LabelOf("GroupNameText"), world.LabelOf("GuideChannelNameText")));
            Assert.Equal((string) programmes[0]["title"], world.LabelOf("ProgramNameText"));
            Assert.Equal(PlayerSteps.TimeLabel(start), world.LabelOf("Time0"));

            world.Run("key RightArrow");
            Assert.Equal((string) programmes[1]["title"], world.LabelOf("ProgramNameText"));
            Assert.Equal((string) programmes[1]["description"], world.LabelOf("ProgramDescriptionText"));

            // Right is pressed until Time0 changes, at most once per programme. The window must
            // then start two hours later.
            for (var i = 0; i < programmes.Count && world.LabelOf("Time0") == PlayerSteps.TimeLabel(start); i++) world.Run("key RightArrow");
            Assert.Equal(PlayerSteps.TimeLabel(start.AddHours(2)), world.LabelOf("Time0"));
            // Left is pressed until the window is back at start, with at most 10 presses.
            for (var i = 0; i < 10 && world.LabelOf("Time0") != PlayerSteps.TimeLabel(start); i++) world.Run("key LeftArrow");
            Assert.Equal(PlayerSteps.TimeLabel(start), world.LabelOf("Time0"));

            world.Run("key DownArrow");
            Assert.Equal("World News", world.LabelOf("GuideChannelNameText"));
            // Moving in the guide also changes the active channel and starts its live stream.
            Assert.Equal(102, ChannelPrefs.GetActiveChannelId());
            world.UntilScreen("[media playing " + world.BaseUrl + "live/102.m3u8]");

            world.Run("key Menu");
            world.UntilScreen("Name: \"News\"");
            world.Run("key RightArrow", "key Return");
            // The wait ends once the screen no longer contains the group dialog.
            world.Until(() => !world.Run().Contains("AllGroups"), 5, "group dialog closed");
            Assert.Equal(("News", "Info 24"), (world.LabelOf("GroupNameText"), world.LabelOf("GuideChannelNameText")));
            // After filtering to the group, no channel with position 3 may remain.
            Assert.DoesNotContain("Position: \"3\"", world.Run());

            world.Run("key DownArrow", "key Return");
            // Down and Return play the group's second channel.
            Assert.Equal("World News", world.LabelOf("ChannelNameText"));
        }
    }
}
