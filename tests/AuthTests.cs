/*
 * Drives the sign-in scene with scripted clicks, keys and typing. Each path is judged by where it
 * ends: the scene name, the screen text, the selected control, the stored preferences and the log
 * of outgoing requests. Covers the sign-in outcomes, account creation by remote keys through
 * payment setup, the register page on a touch device, card charges, and the welcome panel.
 */
using com.ultimate.pelmerex.tv;
using Xunit;

namespace Tests
{
    public class AuthTests
    {
        /// <summary>Each attempt ends where AirApiManager sends it: a scene, or a text on the sign-in screen.</summary>
        [Theory]
        [InlineData("", "", false, "Username or e-mail is required|Password is required")]
        [InlineData("anna", "wrong", false, StringConstants.ERROR_INVALID_USERNAME_PASSWORD)]
        [InlineData("david", "david123", true, StringConstants.ERROR_LOGOUT_SECOND_DEVICE)]
        [InlineData("bruno", "bruno123", true, "SubscriptionScene")]
        [InlineData("anna", "anna123", true, "MainScene")]
        public void SignInEndsWhereTheChainSends(string user, string password, bool paid, string expected)
        {
            using var world = new World().Load("AuthScene");
            world.Server.Paid = paid;
            world.Run("select UsernameField", "type " + user, "select PasswordField", "type " + password, "click SignInButton");
            // expected can hold several texts joined by '|'. The wait watches only the first one,
            // and the loop then checks them all.
            var texts = expected.Split('|');
            // A scene name or a screen text both count, because some rows expect a scene and
            // others a message.
            world.Until(() => world.Scene == expected || world.Player.Screen().Contains(texts[0]), 10, expected);
            foreach (var text in texts)
            {
                // Passing text as the message shows which expected part failed.
                Assert.True(world.Scene == text || world.Player.Screen().Contains(text), text);
            }
            if (world.Scene == "MainScene")
            {
                // Only a sign-in that reaches MainScene is checked for the stored token.
                Assert.Equal("token-anna", AppPrefs.GetToken());
            }
        }

        /// <summary>By the remote alone: one step an arrow, and each panel that opens has its first control selected.</summary>
        [Fact]
        public void CreateAccountOpensPaymentSetup()
        {
            using var world = new World().Load("AuthScene");
            foreach (var next in new[] { "PasswordField", "SignInButton", "RegisterButton", "LanguageButton" })
            {
                // Each Down press from the username field must move the selection to the next
                // control in this list.
                world.Run("key DownArrow");
                Assert.Equal(next, world.Selected);
            }
            // Up goes back to RegisterButton, and Return must open the create-account panel with
            // its first field selected.
            world.Run("key UpArrow", "key Return");
            Assert.Equal("NewUsernameField", world.Selected);
            // The typed values are username, password, e-mail and phone. The password holds & and
            // +, and the e-mail holds +, so they need escaping in a query.
            world.Run("type emma", "key DownArrow", "type em&ma+1", "key DownArrow", "type emma+tv@example.com", "key DownArrow",
                "type 0795556677", "key DownArrow", "key Return");
            world.UntilScreen("*CreditCardButton");
            Assert.Equal("emma", AppPrefs.GetUsername());
            Assert.Equal("emma+tv@example.com", AppPrefs.GetUserEmail());
            using var http = new System.Net.Http.HttpClient();
            // EscapeDataString keeps & and + literal in the query. The server's answer must
            // contain the quoted username for these credentials.
            Assert.Contains("\"emma\"", http.GetStringAsync(world.BaseUrl + "misc/light-rest?action=check_if_exists&username="
                + System.Uri.EscapeDataString("emma+tv@example.com") + "&password=" + System.Uri.EscapeDataString("em&ma+1")).Result);
            world.Run("key Return", "type Emma", "key DownArrow", "type Keller", "key DownArrow", "key Return");
            world.UntilScreen("Payment declined");
            // The log must hold the payment request with the login and the names that were typed.
            Assert.Contains("action=mypos&login=emma&name_f=Emma&name_l=Keller", world.Log.ToString());
        }

        [Fact]
        public void RegisterOnTouchDeviceOpensRegisterPage()
        {
            // With handheld set, Register opens a web page instead of the create-account panel.
            using var world = new World(handheld: true).Load("AuthScene");
            var screen = world.Run("click RegisterButton");
            Assert.Contains("UniWebView.Load: https://iptv-provider.example/multimedia/iptv/", world.Log.ToString());
            Assert.DoesNotContain("NewUsernameField", screen);
        }

        [Theory]
        [InlineData("StartEurButton", PackageType.EuroAirSubcription, false, "Payment declined\n\nYour card was declined.")]
        [InlineData("StartChfButton", PackageType.SwissAir, true, "HeaderText: \"Welcome!\"")]
        public void CardChargeShowsDeclineOrWelcome(string button, PackageType plan, bool paid, string expected)
        {
            using var world = new World().SignedIn("bruno").Load("AuthScene");
            world.Server.Paid = paid;
            AuthNavigation.Instance.OpenPaymentSetupPanel();
            world.Run("wait 0", "click CreditCardButton");
            // The receipt address is the signed-in user's e-mail.
            Assert.Contains("The receipt is sent to bruno@example.com", world.UntilScreen("StartChfButton"));
            world.Run("select FirstNameField", "type Bruno", "select LastNameField", "type Meier", "click " + button);
            // The screen dump shows line breaks as the two characters \n, so expected is converted
            // to match.
            world.UntilScreen(expected.Replace("\n", "\\n"));
            // The plan's enum value is sent as billing_plan_id.
            Assert.Contains("billing_plan_id=" + (int) plan, world.Log.ToString());
            // After a decline the message's OK button is selected, and after a welcome the
            // Continue button is.
            Assert.Equal(paid ? "ContinueButton" : "MessageOkButton", world.Selected);
        }

        [Fact]
        public void WelcomeContinueSignsInAgain()
        {
            using var world = new World().SignedIn("anna").Load("AuthScene");
            world.Server.Paid = true;
            AuthNavigation.Instance.OpenWelcomePanel();
            world.Run("wait 0", "click ContinueButton");
            world.Until(() => world.Scene == "MainScene", 10, "MainScene");
            // After the second sign-in, the stored e-mail is empty.
            Assert.Equal("", AppPrefs.GetUserEmail());
        }
    }
}
