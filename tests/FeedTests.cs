using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using com.ultimate.pelmerex.tv;
using Host;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class FeedTests
    {
        [Fact]
        public void TickerShowsHeadlinesWithEmojisInTurn()
        {
            using var world = new World().SignedIn();
            SceneManager.LoadScene(MainScene.Name);
            // The scene's timings shortened, so each headline stays a fraction of a second.
            var ticker = Object.FindObjectOfType<FeedMessagePanel>();
            SceneKit.Set(ticker, "_messageVisibleSeconds", 0.2f);
            SceneKit.Set(ticker, "_messageSwitchSeconds", 0.1f);
            SceneKit.Set(ticker, "_fadeOutSpeed", 10f);

            world.UntilScreen("FeedMessage: \"New films every Friday \U0001F3A6\"");
            world.UntilScreen("FeedMessage: \"Sport One shows the final live tonight \U0001F44D\"");
        }

        [Fact]
        public void SlideshowSavesFeedAndShowsRepeatedItemTwiceAsLong()
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            data["media"] = new JsonArray("sunrise.jpg", "sunrise.jpg", "city.png");
            var dataFile = Path.GetTempFileName();
            File.WriteAllText(dataFile, data.ToJsonString());
            using var world = new World(dataFile: dataFile).SignedIn();
            File.Delete(dataFile);
            SceneManager.LoadScene(MainScene.Name);
            const float delay = 0.4f;
            SceneKit.Set(Object.FindObjectOfType<MediaRssFeedPanel>(), "_imageSlideDelay", delay);

            // Each new slide and when it appeared, until the rotation has wrapped round.
            var slides = new List<(RssFeedItem item, double at)>();
            var clock = Stopwatch.StartNew();
            world.Until(() =>
            {
                foreach (var item in Object.FindObjectsOfType<RssFeedItem>())
                    if (!slides.Any(s => ReferenceEquals(s.item, item))) slides.Add((item, clock.Elapsed.TotalSeconds));
                return slides.Count == 4;
            }, 10, "four slides");

            var folder = Path.Combine(world.DataFolder, "cache", "RssFeed");
            Assert.Equal(new[] { "rss_feed_0.jpg", "rss_feed_1.jpg" }, Directory.GetFiles(folder).Select(Path.GetFileName).Order());
            Assert.Equal(Path.Combine(folder, "rss_feed_0.jpg"), Assert.Single(DbHelper.GetInstance().GetLongRssFeedModelList()).FilePath);
            var shown = slides.Zip(slides.Skip(1), (a, b) => b.at - a.at).ToList();
            // The first slide is the repeated item; the other one stays the plain delay. Slides are seen
            // a frame or two late on a busy machine, so the bounds leave room for that.
            Assert.InRange(shown[0], delay * 1.6, delay * 4);
            Assert.InRange(shown.Min(), delay * 0.75, delay * 1.5);

            // A reload that cannot reach the feed keeps the saved media and the slideshow.
            world.Server.Dispose();
            AppPrefs.SetUpdateRssFeed(true);
            var panel = Object.FindObjectOfType<MediaRssFeedPanel>().gameObject;
            panel.SetActive(false);
            panel.SetActive(true);
            Assert.Equal(2, Directory.GetFiles(folder).Length);
            Assert.NotEmpty(Object.FindObjectsOfType<RssFeedItem>());
        }
    }
}
