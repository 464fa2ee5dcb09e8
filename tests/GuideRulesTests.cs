/*
 * Covers the guide's date and window arithmetic, the database's favourites and the guide's
 * scrolling. Most tests start playback with PlayerSteps.Watching, open the guide with Return and
 * Right, send keys through World, and read label texts back. Expected programmes and window starts
 * come from PlayerSteps and the server's data rather than fixed values, so the tests hold on any
 * day. Zone switches the process's local time zone for a single test.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using com.ultimate.pelmerex.tv;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Date and window arithmetic, the database's favourites and periods, the guide's scroll window.
    /// </summary>
    public class GuideRulesTests
    {
        [Fact]
        public void TimeLineShowsHalfHoursAndTheDateAtMidnight()
        {
            using var world = new World();
            // Four Text labels stand in for the time line's half-hour slots.
            var texts = Enumerable.Range(0, 4).Select(i => new GameObject("Time" + i).AddComponent<Text>()).ToArray();
            var timeLine = SceneKit.Add<EpgTimePeriodList>(new GameObject("TimeLine"), ("_epgTimeText", texts));
            // One tick past 23:00 must still give 23:00 in the first label. The slot that falls on
            // midnight shows the date instead of 00:00.
            timeLine.UpdateTime(new DateTime(2024, 3, 9, 23, 0, 0).Ticks + 1);
            Assert.Equal("23:00 23:30 10.03.2024 00:30", string.Join(" ", texts.Select(t => t.text)));
        }

        /// <summary>
        /// The window is the two local hours from the half hour, here at UTC+5:45; a row holds every
        /// programme overlapping it, clipped to it, 300 px an hour.
        /// </summary>
        [Fact]
        public void GuideRowFillsTheLocalTwoHourWindow()
        {
            // Nepal's +5:45 offset puts local half hours at UTC :15 and :45, so a window computed
            // in UTC would not line up.
            using var zone = new Zone("Asia/Kathmandu");
            using var world = PlayerSteps.Watching();
            world.Run("key Return", "key RightArrow");
            var start = PlayerSteps.WindowStart();
            var from = PlayerSteps.Unix(start);
            // These are channel 101's programmes that overlap the two-hour window starting at
            // from.
            var expected = world.Programmes(101, from, from + 7200);

            Assert.Equal(Enumerable.Range(0, 4).Select(i => PlayerSteps.TimeLabel(start.AddMinutes(30 * i))),
                Enumerable.Range(0, 4).Select(i => world.LabelOf("Time" + i)));
            var row = UnityEngine.Object.FindObjectsOfType<ChannelEpgItem>().First(r => r.ChannelModel.Id == 101);
            // Blocks must appear in the same order as the server's programmes.
            Assert.Equal(expected.Select(p => (string) p["title"]), row.GetComponentsInChildren<EpgItem>().Select(b => b.EpgModel.Title));
            var widths = row.GetComponentsInChildren<RectTransform>().Where(r => r.name.StartsWith("Epg") && r.name.EndsWith("(Clone)"));
            // Two hours at 300 px an hour is 600 px. Clipped block widths must sum to that, to two
            // decimal places.
            Assert.Equal(600f, widths.Sum(r => r.sizeDelta.x), 2);
            // The time label shows the first programme's unclipped begin and end in local time.
            Assert.Equal(Local(expected[0]["begin"]) + " - " + Local(expected[0]["end"]), world.LabelOf("ProgramTimeText"));
        }

        /// <summary>
        /// An active channel missing from the list falls back to the first one.
        /// </summary>
        [Fact]
        public void GuideSelectsTheFirstChannelForAnUnknownActiveId()
        {
            using var world = PlayerSteps.Watching();
            ChannelPrefs.SetActiveChannelId(999);
            world.Run("key Return", "key RightArrow");
            Assert.Equal("Info 24", world.LabelOf("GuideChannelNameText"));
            // The fallback is also written back as the active channel.
            Assert.Equal(101, ChannelPrefs.GetActiveChannelId());
            Assert.NotEmpty(world.LabelOf("ProgramNameText"));
        }

        /// <summary>
        /// On a row without programmes each key moves the window; it stops where the guide data ends.
        /// </summary>
        [Theory]
        [InlineData("RightArrow", 2)]
        [InlineData("LeftArrow", -2)]
        public void WindowStopsWhereTheGuideDataEnds(string key, int hours)
        {
            using var world = PlayerSteps.Watching();
            // Five Down presses reach Family Films, the row with no programmes.
            world.Run("key Return", "key RightArrow", "key DownArrow", "key DownArrow", "key DownArrow", "key DownArrow", "key DownArrow");
            Assert.Equal("Family Films", world.LabelOf("GuideChannelNameText"));
            var start = PlayerSteps.WindowStart();
            var moves = 0;
            // Presses continue until Time0 stops changing, up to 60 presses. moves counts only the
            // presses that moved the window. For example, if three presses move it and the fourth
            // does not, moves is 3 and Right ends 6 hours after start.
            for (var label = world.LabelOf("Time0"); moves < 60; moves++)
            {
                world.Run("key " + key);
                if (world.LabelOf("Time0") == label) break;
                label = world.LabelOf("Time0");
            }
            Assert.Equal(PlayerSteps.TimeLabel(start.AddHours(hours * moves)), world.LabelOf("Time0"));

            using var http = new HttpClient();
            // The server is read directly with the token to find where the guide data ends.
            var epg = JsonNode.Parse(http.GetStringAsync(world.BaseUrl + "api/v1/epgall?token=token-anna").Result)["response"]["data"]
                .AsArray().SelectMany(c => c["epg"].AsArray()).ToList();
            var begin = PlayerSteps.Unix(start.AddHours(hours * moves));
            // For Right, the edge is the last second covered by any programme; for Left, it is the
            // earliest begin. Either edge must lie inside the final window, which runs from begin
            // to begin + 7199.
            var edge = hours > 0 ? epg.Max(p => (long) p["end"]) - 1 : epg.Min(p => (long) p["begin"]);
            Assert.InRange(edge, begin, begin + 7199);
        }

        /// <summary>
        /// The player keeps zapping from the playing channel when a favourite goes in or out before it.
        /// </summary>
        [Theory]
        [InlineData(0, 1, "World News")]
        [InlineData(2, 1, "Sport Extra")]
        [InlineData(2, 2, "Sport Extra")]
        public void FavouriteChangeKeepsZappingFromThePlayingChannel(int ups, int toggles, string next)
        {
            using var world = PlayerSteps.Watching();
            world.Run("key Return");
            for (var i = 0; i < ups; i++) world.Run("key UpArrow");
            world.Run("key LeftArrow");
            // Holding Return for 1.1 seconds toggles the favourite, so two toggles undo each
            // other.
            for (var i = 0; i < toggles; i++) world.Run("hold Return 1.1");
            world.Run("key RightArrow");
            var db = DbHelper.GetInstance();
            // After one toggle, the active channel must be a favourite and the list must start
            // with a negative id. After two toggles, neither may hold.
            Assert.Equal(toggles == 1, db.IsFavoriteChannel(ChannelPrefs.GetActiveChannelId()));
            Assert.Equal(toggles == 1, db.GetAllChannels()[0].Id < 0);

            world.Run("key UpArrow");
            // Up must zap from the playing channel to the expected neighbour, whatever row the
            // favourite added or removed.
            Assert.Equal(next, world.LabelOf("ChannelNameText"));
        }

        /// <summary>
        /// With more channels than rows, moving or typing a number keeps the selected row in view.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("17")]
        public void GuideKeepsTheSelectedChannelInView(string typed)
        {
            var file = ManyChannels();
            using var world = PlayerSteps.Watching(dataFile: file);
            // The file is deleted once World has been built from it.
            File.Delete(file);
            world.Run("key Return", "key RightArrow");
            // at tracks the number of the channel the guide should show.
            var at = 1;
            if (typed != null)
            {
                world.Run("type " + typed);
                // Typing a number jumps straight to that channel, so scrolling starts from row 17
                // instead of row 1.
                at = int.Parse(typed);
                world.UntilScreen("GuideChannelNameText: \"Channel " + at + "\"");
            }
            for (; at < 20; at++)
            {
                world.Run("key DownArrow");
                Assert.Equal("Channel " + (at + 1), world.LabelOf("GuideChannelNameText"));
            }
            for (; at > 1; at--)
            {
                world.Run("key UpArrow");
                Assert.Equal("Channel " + (at - 1), world.LabelOf("GuideChannelNameText"));
            }
            // Scrolling past the visible rows must not log an exception.
            Assert.DoesNotContain("Exception", world.Log.ToString());
        }

        /// <summary>
        /// Formats Unix seconds as local HH:mm with invariant digits.
        /// </summary>
        private static string Local(JsonNode unix) =>
            DateTimeOffset.FromUnixTimeSeconds((long) unix).ToLocalTime().ToString("HH:mm", CultureInfo.InvariantCulture);

        /// <summary>
        /// The backend's data with one group of twenty channels.
        /// </summary>
        private static string ManyChannels()
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            // Twenty channels with ids 101 to 120, named Channel 1 to Channel 20 in position
            // order.
            var channels = Enumerable.Range(1, 20).Select(i => (JsonNode) new JsonObject
            {
                ["id"] = 100 + i, ["position"] = i, ["name"] = "Channel " + i, ["protected"] = false, ["epg"] = true
            });
            data["groups"] = new JsonArray(new JsonObject { ["id"] = 1, ["position"] = 1, ["name"] = "All", ["channels"] = new JsonArray(channels.ToArray()) });
            var file = Path.GetTempFileName();
            File.WriteAllText(file, data.ToJsonString());
            return file;
        }

        /// <summary>
        /// Runs the process in another local time zone until disposed.
        /// </summary>
        private sealed class Zone : IDisposable
        {
            /// <summary>
            /// The old value is read when the field is initialised, before the constructor sets the
            /// new zone. Dispose restores it, and a null value removes TZ.
            /// </summary>
            private readonly string _old = Environment.GetEnvironmentVariable("TZ");

            public Zone(string id) => Set(id);

            public void Dispose() => Set(_old);

            private static void Set(string id)
            {
                Environment.SetEnvironmentVariable("TZ", id);
                // TimeZoneInfo caches the local zone, so the cache is cleared to make the new TZ
                // take effect.
                TimeZoneInfo.ClearCachedData();
            }
        }
    }
}
