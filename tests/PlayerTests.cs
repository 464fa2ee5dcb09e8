/*
 * Drives the player through the World harness, covering several paths. Zapping with arrows and
 * typed digits is checked, with the footer's now-playing title compared against the backend's own
 * guide data. The channel menu's favourite toggle and row reuse are tested, and so is casting from
 * a touch device. PlayerSteps holds helpers other test files use too: Watching starts a signed-in
 * main scene and returns once home plays, and LabelOf reads a label from the screen dump.
 * Programmes asks the test server for a channel's guide, and WindowStart and TimeLabel rebuild the
 * guide's half-hour time line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using com.ultimate.pelmerex.tv;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class PlayerTests
    {
        [Fact]
        public void ZapsShowsFooterTakesNumberAndOpensGuide()
        {
            using var world = PlayerSteps.Watching();
            world.Run("key Return");
            Assert.Equal(("1", "Info 24"), (world.LabelOf("PositionText"), world.LabelOf("ChannelNameText")));
            // The footer's title must match the programme the backend lists for a one-second
            // window starting now, which is the programme airing at this moment.
            var now = DateTimeOffset.Now.ToUnixTimeSeconds();
            Assert.Equal((string) world.Programmes(101, now, now + 1)[0]["title"], world.LabelOf("EpgNowTitle"));

            world.Run("key UpArrow");
            Assert.Equal(("2", "World News"), (world.LabelOf("PositionText"), world.LabelOf("ChannelNameText")));
            // The channel name changes at once, but the stream switches to channel 102 only when
            // the player catches up, so the screen is polled for it.
            world.UntilScreen("[media playing " + world.BaseUrl + "live/102.m3u8]");
            world.Run("key DownArrow");
            Assert.Equal("Info 24", world.LabelOf("ChannelNameText"));

            // A typed digit shows in the number box first and the channel changes afterwards, so
            // the name is waited for rather than read at once.
            world.Run("type 6");
            Assert.Equal("6", world.LabelOf("ChannelNumberText"));
            world.UntilScreen("ChannelNameText: \"Family Films\"");
            // For channel 302 the footer falls back to the not-available text, and the typed
            // channel becomes the stored active channel.
            Assert.Equal(StringConstants.NOT_AVAILABLE_FOR_NOW, world.LabelOf("EpgNowTitle"));
            Assert.Equal(302, ChannelPrefs.GetActiveChannelId());

            // RightArrow from the player opens the guide on the channel now playing.
            world.Run("key RightArrow");
            Assert.Equal("Family Films", world.LabelOf("GuideChannelNameText"));
        }

        [Fact]
        public void ChannelMenuChoosesAndTogglesFavourite()
        {
            using var world = PlayerSteps.Watching();
            // Return opens the player, LeftArrow the channel menu, and DownArrow moves to the
            // second channel of the News group, 102.
            world.Run("key Return", "key LeftArrow", "key DownArrow");
            Assert.Equal("News", world.LabelOf("GroupName"));
            // Channel 101's row logo is kept so the test can later check that its downloaded
            // texture is released.
            var logo = UnityEngine.Object.FindObjectsOfType<ChannelItem>().First(i => i.ChannelModel.Id == 101).GetComponentInChildren<RawImage>();
            world.Until(() => logo.texture != null, 10, "channel logo");
            var downloaded = logo.texture;

            // Holding Return for 1.1 seconds toggles the selected channel's favourite instead of
            // playing it.
            world.Run("hold Return 1.1");
            var db = DbHelper.GetInstance();
            Assert.True(db.IsFavoriteChannel(102));
            // Once a favourite exists, the favourites group is listed first and shown by name in
            // the group list.
            Assert.Equal(AppConstants.FAVORITES_GROUP_ID, db.GetAllGroups()[0].Id);
            Assert.Contains("Name: \"Favorites\"", world.Run("key LeftArrow"));

            world.Run("key Return", "hold Return 1.1");
            Assert.False(db.IsFavoriteChannel(102));
            // Removing the only favourite removes the favourites group as well.
            Assert.DoesNotContain(db.GetAllGroups(), g => g.Id == AppConstants.FAVORITES_GROUP_ID);

            // The test goes back to the groups and down to the next one. One Return opens the
            // group and a second plays its first channel, after which the menu closes.
            world.Run("key LeftArrow", "key DownArrow", "key Return", "key Return");
            Assert.Null(world.LabelOf("GroupName"));
            Assert.Equal("Sport One", world.LabelOf("ChannelNameText"));
            world.UntilScreen("[media playing " + world.BaseUrl + "live/201.m3u8]");
            // The row was reused for other channels; the logo it had downloaded is freed.
            Assert.True(downloaded == null);
        }

        [Fact]
        public void CastButtonCastsChannelOnTouchDevice()
        {
            // The touch-device world is driven by clicks and swipes, not keys.
            using var world = PlayerSteps.Watching(handheld: true);
            world.Run("click MenuButton", "click TvGuideButton", "click CloseCategoryButton", "click Channel");
            Assert.Equal("Info 24", world.LabelOf("ChannelNameText"));
            world.UntilScreen("[media playing " + world.BaseUrl + "live/101.m3u8]");

            world.Run("click CastButton");
            // Casting logs the stream URL with the channel name and pauses local playback.
            world.UntilScreen("CastStatusText: \"Casting on Living Room TV.\"");
            Assert.Contains("Cast: " + world.BaseUrl + "live/101.m3u8 Info 24", world.Log.ToString());
            Assert.Contains("[media paused", world.Run());
            // While casting, the cast button is white. When casting ends it returns to the colour
            // scheme's main colour.
            Assert.Equal(Color.white, GameObject.Find("CastButton").GetComponent<Image>().color);

            // Swiping up zaps to channel 102, and the cast follows with that channel's stream.
            world.Run("swipe up");
            world.Until(() => world.Log.ToString().Contains("live/102.m3u8 World News"), 10, "cast of World News");

            world.Run("click CastButton");
            world.Until(() => world.LabelOf("CastStatusText") == null, 10, "cast ended");
            Assert.Equal(ColorSchemeManager.Instance.MainColor, GameObject.Find("CastButton").GetComponent<Image>().color);
        }
    }

    /// <summary>
    /// Steps the home, player and guide tests share.
    /// </summary>
    internal static class PlayerSteps
    {
        /// <summary>
        /// The main scene with a stored account, once home plays the active channel.
        /// </summary>
        public static World Watching(bool handheld = false, string dataFile = null)
        {
            // The account is stored before loading. Returning only after the media line appears
            // means callers start with home already playing.
            var world = new World(handheld, dataFile: dataFile).SignedIn();
            world.Load("MainScene").UntilScreen("[media playing");
            return world;
        }

        /// <summary>The text the first shown object of that name shows, or null.</summary>
        public static string LabelOf(this World world, string name)
        {
            // Matches a whole line of the screen dump of the form name: "text". Indentation, one
            // leading star and a carriage return are allowed. Regex.Match returns the earliest
            // line, and lines without a quoted text, such as buttons, give null. For example, a
            // line `  *PositionText: "2"` gives 2.
            var match = Regex.Match(world.Player.Screen(), "(?m)^ *\\*?" + Regex.Escape(name) + ": \"(.*)\"\r?$");
            return match.Success ? match.Groups[1].Value : null;
        }

        /// <summary>The backend's programmes of the channel overlapping [from, to), asked over HTTP.</summary>
        public static List<JsonNode> Programmes(this World world, int channelId, long from, long to)
        {
            using var http = new HttpClient();
            // The query uses a fixed token and fixed day and range values. .Result blocks on the
            // call because the helper is synchronous.
            var body = http.GetStringAsync(world.BaseUrl + "api/v1/epg?token=token-anna&day=-1&range=4&cid=" + channelId).Result;
            // A programme overlaps [from, to) when it ends after from and begins before to. With
            // from = now and to = now + 1 this keeps only the programme airing now.
            return JsonNode.Parse(body)["response"]["data"].AsArray().Where(p => (long) p["end"] > from && (long) p["begin"] < to).ToList();
        }

        public static long Unix(DateTime local) => new DateTimeOffset(local).ToUnixTimeSeconds();

        /// <summary>The local half hour the guide's window starts at.</summary>
        public static DateTime WindowStart()
        {
            var now = DateTime.Now;
            // Rounds down to the half hour: at 14:47 the 887 minutes floor to 29 halves, giving
            // 14:30.
            return now.Date.AddMinutes(Math.Floor(now.TimeOfDay.TotalMinutes / 30) * 30);
        }

        /// <summary>How the guide's time line labels that time.</summary>
        public static string TimeLabel(DateTime time) =>
            time.ToString(time.TimeOfDay == TimeSpan.Zero ? "dd.MM.yyyy" : "HH:mm", CultureInfo.InvariantCulture);
    }
}
