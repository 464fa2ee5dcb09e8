/*
 * Builds the scene for renewing an expired subscription: an active expired panel and, created
 * inactive, the renew panel, the card-form panel and the welcome panel, plus the shared message,
 * loading and coupon dialogs. Each panel component receives the dialogs it uses, and
 * SubscriptionNavigation on the canvas receives all four panels. Renewing by card reaches the card
 * panel through SubscriptionNavigation.Instance. After activation, the renew button is given the
 * initial selection.
 */
using com.ultimate.pelmerex.tv;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// Renewal of an expired account; it opens on the expired panel.
    /// </summary>
    public static class SubscriptionScene
    {
        public const string Name = "SubscriptionScene";

        public static void Build()
        {
            var canvas = Shared.Scene("SubscriptionCanvas");
            var expired = Node("SubscriptionExpiredPanel", canvas);
            var renew = Node("RenewSubscriptionPanel", canvas, false);
            var ultimate = Node("RenewSubscriptionUltimatePanel", canvas, false);
            var welcome = Node("SubscriptionWelcomePanel", canvas, false);
            var message = Shared.MessageDialog(canvas);
            var loading = Shared.LoadingDialog(canvas);
            var coupon = Shared.CouponDialog(canvas, message);
            // Index 0 is the message dialog and index 1 the loading dialog; panels that take only
            // the message dialog get dialogs[0].
            var dialogs = new (string, object)[] { ("_showMessageDialog", message), ("_loadingDialog", loading) };

            var t = expired.transform;
            Shared.Themed(Label("ExpiredTitle", t, "Your subscription has expired"));
            var renewButton = Shared.Themed(Btn("RenewButton", t, "Renew subscription", null));
            var couponButton = Btn("EnterCouponButton", t, "Enter a coupon", null);
            var logout = Btn("LogoutButton", t, "Log out", null);
            Chain(renewButton, logout);
            Add<SubscriptionExpiredPanel>(expired, ("_renewSubscriptionButton", renewButton), ("_enterCouponButton", couponButton),
                ("_itunesButton", Node("ItunesButton", t, false).AddComponent<Button>()), ("_logoutButton", logout),
                ("_couponDialog", coupon), dialogs[0]);

            t = renew.transform;
            Shared.Themed(Label("RenewTitle", t, "Renew subscription"));
            Label("RenewText", t, "Renew your monthly plan with your credit card.");
            // The lambda reads SubscriptionNavigation.Instance at click time, not at build time,
            // so it does not matter that the navigation component is added further down.
            SelectOnOpen(renew, Btn("RenewByCardButton", t, "Pay by credit card", () => SubscriptionNavigation.Instance.OpenRenewSubscriptionUltimatePanel()));
            Add<RenewSubscriptionPanel>(renew, dialogs);

            t = ultimate.transform;
            Shared.Themed(Label("RenewCardTitle", t, "Credit card"));
            var (firstName, lastName) = Shared.NameFields(t);
            var start = Shared.Themed(Btn("StartSubscriptionButton", t, "Start subscription", null));
            Chain(firstName, lastName, start);
            ArrowKeysHelper(ultimate, start);
            SelectOnOpen(ultimate, firstName);
            Add<RenewSubscriptionUltimatePanel>(ultimate, ("_firstNameInputField", firstName), ("_lastNameInputField", lastName),
                ("_startSubscriptionButton", start), dialogs[0], dialogs[1]);

            // The welcome panel is built by AuthScene's generic builder, with this scene's
            // dialogs.
            AuthScene.WelcomePanel<SubscriptionWelcomePanel>(welcome, dialogs);

            Add<SubscriptionNavigation>(canvas.gameObject, ("_subscriptionExpiredPanel", expired), ("_renewSubscriptionPanel", renew),
                ("_renewSubscriptionUltimatePanel", ultimate), ("_welcomePanel", welcome));
            Shared.Activate();
            // EventSystem.current is set only once an EventSystem is enabled, so the selection has
            // to come after Activate has woken the scene's event system.
            EventSystem.current.SetSelectedGameObject(renewButton.gameObject);
        }
    }
}
