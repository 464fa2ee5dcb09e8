using System.Linq;
using com.ultimate.pelmerex.tv;
using UnityStandIn;
using Xunit;

namespace Tests
{
    public class HomeTests
    {
        /// <summary>
        /// The catalogue lists this app at version 1: a running version 0 is offered the update.
        /// </summary>
        [Theory]
        [InlineData("0", true)]
        [InlineData("1", false)]
        public void HomeLoadsDataPlaysActiveChannelAndOffersUpdate(string version, bool offered)
        {
            using var world = new World().SignedIn();
            Engine.AppVersion = version;
            world.Load("MainScene").UntilScreen("[media playing");
            var db = DbHelper.GetInstance();
            Assert.Equal(new[] { 1, 2, 3 }, db.GetAllGroups().Select(g => g.Id));
            Assert.Equal(6, db.GetAllChannels().Count);
            Assert.True(db.GetEpgCount() > 0);
            Assert.Equal(101, ChannelPrefs.GetActiveChannelId());
            Assert.Contains("MediaPlayer: [media playing " + world.BaseUrl + "live/101.m3u8]", world.Run());

            if (offered)
            {
                world.UntilScreen("UpdateTitle: \"Pelmerex TV\"");
                world.Run("key RightArrow");
                Assert.Equal("UpdateCancelButton", world.Selected);
                world.Run("key Return");
                world.Until(() => world.LabelOf("UpdateTitle") == null, 5, "update prompt closed");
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
