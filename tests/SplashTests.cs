/*
 * Starts from the splash scene and waits for where it leads. With no stored account it goes to the
 * sign-in screen, and with bruno's stored account to the subscription scene. That second case is
 * allowed 15 seconds.
 */
using Xunit;

namespace Tests
{
    public class SplashTests
    {
        [Fact]
        public void WithoutAccountOpensSignIn()
        {
            using var world = new World().Load("SplashScene");
            world.Until(() => world.Scene == "AuthScene", 10, "AuthScene");
            Assert.Contains("SignInButton", world.UntilScreen("Sign in"));
        }

        [Fact]
        public void ExpiredAccountOpensSubscription()
        {
            using var world = new World().SignedIn("bruno").Load("SplashScene");
            world.Until(() => world.Scene == "SubscriptionScene", 15, "SubscriptionScene");
        }
    }
}
