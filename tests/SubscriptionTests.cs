/*
 * Drives the subscription scene through the test World as signed-in user bruno, feeding player
 * commands and checking screen text, focus, backend request log and stored preferences. One test
 * opens the renew panels, backs out with Escape, logs out and then asks the backend whether the
 * second MAC slot holds the default again. The theory fills the card renewal form with a declined
 * and a paid server answer.
 */
using System.Net.Http;
using com.ultimate.pelmerex.tv;
using Network.API;
using Xunit;

namespace Tests
{
    public class SubscriptionTests
    {
        [Fact]
        public void RenewOpensPanelsAndLogoutResetsSecondSlot()
        {
            using var world = new World().SignedIn("bruno").Load("SubscriptionScene");
            // Marks the second slot as authorized, so logout has a slot to reset.
            AppPrefs.SetMacmobileTwoAuthorized(true);
            Assert.Contains("RenewText", world.Run("wait 0", "click RenewButton"));
            Assert.Contains("StartSubscriptionButton", world.Run("click RenewByCardButton"));
            // Escape must step back to the renew view rather than request quitting.
            Assert.Contains("RenewButton", world.Run("key Escape"));
            Assert.False(UnityStandIn.Engine.QuitRequested);
            world.Run("click LogoutButton");
            world.Until(() => world.Scene == "AuthScene", 10, "AuthScene");
            // Logout leaves the stored token as "-1".
            Assert.Equal("-1", AppPrefs.GetToken());
            using var http = new HttpClient();
            var slot = http.GetStringAsync(world.BaseUrl + "misc/light-rest?action=get_macmobile2&username=bruno&password=bruno123").Result;
            Assert.Contains(PelmerexAirAPI.DEFAULT_MAC_MOBILE_2, slot);
        }

        [Theory]
        [InlineData(false, "Payment declined\\n\\nYour card was declined.")]
        [InlineData(true, "HeaderText: \"Welcome!\"")]
        public void RenewByCardOpensWelcome(bool paid, string expected)
        {
            using var world = new World().SignedIn("bruno").Load("SubscriptionScene");
            world.Server.Paid = paid;
            world.Run("wait 0", "key Return", "key Return", "type Bruno", "key DownArrow", "type Meier", "key DownArrow", "key Return");
            world.UntilScreen(expected);
            // The backend request must carry the login and the two typed names.
            Assert.Contains("action=mypos&login=bruno&name_f=Bruno&name_l=Meier", world.Log.ToString());
            // Focus ends on Continue after paying, or on the message's OK button after a decline.
            Assert.Equal(paid ? "ContinueButton" : "MessageOkButton", world.Selected);
        }
    }
}
