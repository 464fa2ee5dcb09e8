/*
 * Signs in, registers and logs out through the auth, splash and subscription scenes against the
 * test server. It checks how device slots, product ids, server failures and stored credentials
 * decide the next scene and what stays in preferences. SignIn fills the form and presses the
 * button in a single Run. Most tests then poll the scene name or the screen until the expected
 * state appears.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using com.ultimate.pelmerex.tv;
using Xunit;

namespace Tests
{
    public class SignInRulesTests
    {
        private static void SignIn(World world, string login, string password)
        {
            // Each field is selected before typing, so the text goes into that field.
            world.Run("select UsernameField", "type " + login, "select PasswordField", "type " + password, "click SignInButton");
        }

        /// <summary>Slot one holding this device logs in as slot one; slot two holding it or the default value logs in as slot two.</summary>
        [Theory]
        [InlineData("david@example.com", "0B:0B:0B:0B:0B:01", false)]
        [InlineData("david", "0B:0B:0B:0B:0B:02", true)]
        [InlineData("carla", null, true)]
        [InlineData("anna", null, false)]
        public void DeviceSlotsDecideTheLogin(string login, string mac, bool slotTwo)
        {
            using var world = new World().Load("AuthScene");
            // With Paid set on the server, these logins reach the main scene.
            world.Server.Paid = true;
            // A stored MAC address is compared with the account's slots. Without one the device
            // keeps its default value.
            if (mac != null) AppPrefs.SetMacAddress(mac);
            var user = login.Split('@')[0];
            SignIn(world, login, user + "123");
            world.Until(() => world.Scene == "MainScene", 10, "MainScene");
            Assert.Equal(user, AppPrefs.GetUsername());
            Assert.Equal(slotTwo, AppPrefs.IsMacmobileTwoAuthorized());
        }

        [Fact]
        public void ProductIdMustMatchWhole()
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            // The first account's products become 12,148. Even with Paid set, the login must end
            // on the subscription scene.
            data["accounts"][0]["products"] = "12,148";
            var file = Path.GetTempFileName();
            File.WriteAllText(file, data.ToJsonString());
            using var world = new World(dataFile: file).Load("AuthScene");
            // The file can go once the world has been built from it.
            File.Delete(file);
            world.Server.Paid = true;
            SignIn(world, "anna", "anna123");
            world.Until(() => world.Scene == "SubscriptionScene", 10, "SubscriptionScene");
        }

        [Fact]
        public void UnreachableServerShowsConnectionError()
        {
            using var world = new World().Load("AuthScene");
            // With the server disposed, every request fails to connect.
            world.Server.Dispose();
            SignIn(world, "anna", "anna123");
            // The loading text must be gone by the time the error shows.
            Assert.DoesNotContain("LoadingText", world.UntilScreen("MessageText: \"Server connection error\""));
        }

        /// <summary>The splash signs in with the stored account; a refusal or an error forgets it. The log masks the password.</summary>
        [Theory]
        [InlineData("anna", "anna123", "MainScene")]
        [InlineData("erik", "er&ik+1", "MainScene")]
        [InlineData("anna", "wrong", "AuthScene")]
        [InlineData("david", "david123", "AuthScene")]
        public void SplashForgetsAccountOnFailure(string user, string password, string scene)
        {
            // erik's password holds & and +, which must survive the login request for him to reach
            // the main scene.
            using var world = new World().SignedIn(user);
            world.Server.Paid = true;
            AppPrefs.SetPassword(password);
            world.Load("SplashScene");
            world.Until(() => world.Scene == scene, 10, scene);
            // The token is kept only when the splash reached the main scene.
            Assert.Equal(scene == "MainScene", AuthUtils.IsTokenExist());
            Assert.DoesNotContain("password=" + password, world.Log.ToString());
        }

        /// <summary>Logout resets slot two only after a slot-two login, and keeps the account when that fails.</summary>
        [Theory]
        [InlineData(false, false, "AuthScene")]
        [InlineData(true, true, "SubscriptionScene")]
        public void LogoutResetsSlotTwoOnlyWhenUsed(bool slotTwo, bool serverDown, string scene)
        {
            using var world = new World().SignedIn("bruno").Load("SubscriptionScene");
            AppPrefs.SetMacmobileTwoAuthorized(slotTwo);
            if (serverDown) world.Server.Dispose();
            // The wait of 0 lets the scene start before the click.
            world.Run("wait 0", "click LogoutButton");
            if (serverDown) world.UntilScreen("ToastText: \"Server connection error\"");
            Assert.Equal(scene, world.Scene);
            // With the server down, the token and the scene stay. Otherwise the token is cleared
            // and sign-in opens. The slot-two reset appears in the log only after a slot-two
            // login.
            Assert.Equal(serverDown, AuthUtils.IsTokenExist());
            Assert.Equal(slotTwo, world.Log.ToString().Contains("set_macmobile2"));
        }

        /// <summary>Each field of the form is checked by its kind, and the server's refusal shows in the dialog.</summary>
        [Theory]
        [InlineData("ab", "emma@example.com", "079", "NewUsernameFieldError: \"Invalid Username\"")]
        [InlineData("emma", "emma@example", "079", "EmailFieldError: \"Invalid E-mail\"")]
        [InlineData("emma", "emma@example.com", "", "PhoneFieldError: \"Phone is required\"")]
        [InlineData("anna", "emma@example.com", "079", "MessageText: \"Username already exists\"")]
        public void CreateAccountRefusesBadFields(string username, string email, string phone, string expected)
        {
            using var world = new World().Load("AuthScene");
            // The form is filled in field order and submitted in one Run.
            world.Run("click RegisterButton", "select NewUsernameField", "type " + username, "select NewPasswordField", "type secret",
                "select EmailField", "type " + email, "select PhoneField", "type " + phone, "click CreateButton");
            // No payment setup may follow a refusal, and the stored username stays empty.
            Assert.DoesNotContain("PaymentSetupTitle", world.UntilScreen(expected));
            Assert.Equal("", AppPrefs.GetUsername());
        }

        /// <summary>A field checks itself as it is typed in, and the sign-in panel forgets its errors when shown again.</summary>
        [Fact]
        public void SignInFieldChecksAsTypedAndClearsOnReturn()
        {
            using var world = new World().Load("AuthScene");
            world.Run("click SignInButton", "select UsernameField");
            // One letter fails the username check at once, and typing nna to make anna clears it.
            Assert.Contains("UsernameFieldError: \"Invalid Username or e-mail\"", world.Run("type a"));
            Assert.DoesNotContain("UsernameFieldError", world.Run("type nna"));
            // The password error from the empty sign-in stays until the panel is shown again.
            Assert.Contains("PasswordFieldError", world.Run());
            // Going to registration and back with Escape clears the errors.
            Assert.DoesNotContain("PasswordFieldError", world.Run("click RegisterButton", "key Escape"));
            // The checks while typing stay local: no existence request reaches the server.
            Assert.DoesNotContain("check_if_exists", world.Log.ToString());
        }
    }
}
