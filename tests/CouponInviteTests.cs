/*
 * Opens the main scene's menu as a signed-in user and drives the coupon and invite-friends panels.
 * Checks that results replace the input fields, that panels reopen empty, and that the server's
 * refusal or a connection error is shown as text.
 */
using Xunit;

namespace Tests
{
    public class CouponInviteTests
    {
        [Theory]
        [InlineData(false, "Error", "Invalid coupon code")]
        [InlineData(true, "Subscription extended until", null)]
        public void CouponShowsTheRefusalOrTheNewDate(bool paid, string title, string value)
        {
            using var world = new World().SignedIn().Load("MainScene").Menu();
            world.Server.Paid = paid;
            // The same coupon is sent in both cases; only Paid decides the server's answer.
            world.Run("click EnterCouponButton", "select CouponField", "type SPRING30", "click VerifyCouponButton");
            var screen = world.Shows("CouponResultTitle: \"" + title + "\"");
            // A null value stands for the new end date, 55 days from today in yyyy-MM-dd.
            Assert.Contains("CouponResultValue: \"" + (value ?? System.DateTime.Today.AddDays(55).ToString("yyyy-MM-dd")) + "\"", screen);
            // The result replaces the input, so the field must be gone.
            Assert.DoesNotContain("CouponField", screen);
            screen = world.Run("click CouponOkButton");
            Assert.DoesNotContain("CouponResultTitle", screen);
            // The trailing newline requires the menu button's line to end right after its [button]
            // tag.
            Assert.Contains("EnterCouponButton: [button]\n", screen);
        }

        [Fact]
        public void CouponPanelOpensEmptyAgain()
        {
            using var world = new World().SignedIn().Load("MainScene").Menu();
            world.Run("click EnterCouponButton", "select CouponField", "type X", "click VerifyCouponButton");
            // Waits for the result so that the panel is closed only after the verify call has
            // answered.
            world.Shows("CouponResultTitle");
            world.Run("click CouponOkButton", "click EnterCouponButton");
            var screen = world.Run("wait 0.1");
            // The leading * marks the selected control. The field must be selected again, show
            // only "(Coupon code)" and keep nothing of the earlier X.
            Assert.Contains("*CouponField: [input] (Coupon code)", screen);
            Assert.DoesNotContain("CouponResultTitle", screen);
        }

        [Theory]
        [InlineData("friend@example.org", "Invitation sent to friend@example.org")]
        [InlineData("friend@example", "Invalid e-mail")]
        [InlineData("bruno@example.com", "This person already has an account")]
        public void InviteShowsDaysAndSendsOrRefuses(string email, string message)
        {
            using var world = new World().SignedIn().Load("MainScene").Menu();
            world.Run("click InviteFriendsButton");
            // The earned days appear when the panel opens, before anything is typed.
            world.Shows("InviteDaysText: \"Free days earned: 14\"");
            // No field is selected first, so the typing goes to whatever control the opened panel
            // selected.
            world.Run("type " + email, "click InviteButton");
            world.Shows("InviteMessageText: \"" + message + "\"");
            // Escape must close the panel along with its days text.
            Assert.DoesNotContain("InviteDaysText", world.Run("key Escape"));
        }

        [Theory]
        [InlineData(false, "Invalid username or password")]
        [InlineData(true, "Server connection error")]
        public void InviteDaysShowTheServersRefusal(bool serverDown, string message)
        {
            using var world = new World().SignedIn().Load("MainScene").Menu();
            // A wrong stored password makes the days request fail, and the server's message takes
            // the place of the day count.
            com.ultimate.pelmerex.tv.AppPrefs.SetPassword("wrong");
            // Disposing the server turns the same request into a connection error.
            if (serverDown) world.Server.Dispose();
            world.Run("click InviteFriendsButton");
            world.Shows("InviteDaysText: \"" + message + "\"");
        }
    }
}
