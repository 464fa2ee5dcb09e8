using com.ultimate.pelmerex.tv;
using TMPro;
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// Sign-in, account creation and payment setup; it opens on the sign-in panel.
    /// </summary>
    public static class AuthScene
    {
        public const string Name = "AuthScene";

        public static void Build()
        {
            var canvas = Shared.Scene("AuthCanvas");
            var signIn = Node("SignInPanel", canvas);
            var create = Node("CreateAccountPanel", canvas, false);
            var payment = Node("PaymentSetupPanel", canvas, false);
            var card = Node("CreditCardSetupPanel", canvas, false);
            var welcome = Node("WelcomePanel", canvas, false);
            var plan = Node("PaymentPlanPanel", canvas, false);
            var message = Shared.MessageDialog(canvas);
            var loading = Shared.LoadingDialog(canvas);
            var coupon = Shared.CouponDialog(canvas, message);
            var dialogs = new (string, object)[] { ("_showMessageDialog", message), ("_loadingDialog", loading) };

            var t = signIn.transform;
            Shared.Themed(Label("SignInTitle", t, "Sign in"));
            var username = VField("UsernameField", t, "Username or e-mail", ValidationInputFieldType.UsernameOrEmail);
            var password = VField("PasswordField", t, "Password", ValidationInputFieldType.Password);
            var signInButton = Shared.Themed(Btn("SignInButton", t, "Sign in", null));
            var register = Btn("RegisterButton", t, "Create account", null);
            var language = Btn("LanguageButton", t, "", null);
            var toggle = Add<ToggleLanguageParam>(language.gameObject, ("CurrentLanguageText", language.GetComponentInChildren<UnityEngine.UI.Text>(true)));
            Chain(username, password, signInButton, register, language);
            var signInPanel = Add<SignInPanel>(signIn, ("_usernameInputField", username), ("_passwordInputField", password),
                ("_signInButton", signInButton), ("_registerButton", register), ("_macAddressText", Label("MacAddressText", t, "")),
                ("_appVersionText", Label("AppVersionText", t, "")), dialogs[0], dialogs[1]);
            language.onClick.AddListener(toggle.ApplyNextLanguage);
            language.onClick.AddListener(signInPanel.UpdateInputErrorLanguage);
            ArrowKeysHelper(signIn, signInButton, register, language);
            SelectOnOpen(signIn, username);

            t = create.transform;
            Shared.Themed(Label("CreateAccountTitle", t, "Create account"));
            var newUsername = VField("NewUsernameField", t, "Username", ValidationInputFieldType.Username);
            var newPassword = VField("NewPasswordField", t, "Password", ValidationInputFieldType.Password);
            var email = VField("EmailField", t, "E-mail", ValidationInputFieldType.Email);
            var phone = VField("PhoneField", t, "Phone", ValidationInputFieldType.Phone);
            var createButton = Shared.Themed(Btn("CreateButton", t, "Create account", null));
            Chain(newUsername, newPassword, email, phone, createButton);
            Add<CreateAccountPanel>(create, ("_usernameInputField", newUsername), ("_passwordInputField", newPassword),
                ("_emailInputField", email), ("_phoneInputField", phone), ("_createAccountButton", createButton), dialogs[0], dialogs[1]);
            ArrowKeysHelper(create, createButton);
            SelectOnOpen(create, newUsername);

            t = payment.transform;
            Shared.Themed(Label("PaymentSetupTitle", t, "Payment"));
            var loadingIcon = Node("PaymentLoading", t, false);
            Label("PaymentLoadingText", loadingIcon.transform, "Please wait...");
            var terms = Add<TextMeshProUGUI>(Node("TermsText", t));
            var cardButton = Btn("CreditCardButton", t, "Credit card", null);
            SelectOnOpen(payment, cardButton);
            Add<PaymentSetupPanel>(payment, ("_creditCardButton", cardButton),
                ("_enterCouponButton", Btn("EnterCouponButton", t, "Enter a coupon", null)),
                ("_itunesButton", Node("ItunesButton", t, false).AddComponent<UnityEngine.UI.Button>()), ("_termsText", terms),
                ("_loadingIcon", loadingIcon), ("_couponDialog", coupon), dialogs[0]);

            t = card.transform;
            Shared.Themed(Label("CreditCardTitle", t, "Credit card"));
            var (firstName, lastName) = Shared.NameFields(t);
            var choice = Label("ChoiceText", t, "");
            var eur = Label("PlanEurText", t, "");
            var eurButton = Btn("StartEurButton", t, "Subscribe in EUR", null);
            var chf = Label("PlanChfText", t, "");
            var chfButton = Btn("StartChfButton", t, "Subscribe in CHF", null);
            Chain(firstName, lastName, eurButton, chfButton);
            ArrowKeysHelper(card, eurButton, chfButton);
            SelectOnOpen(card, firstName);
            Add<CreditCardSetupPanel>(card, ("_firstNameInputField", firstName), ("_lastNameInputField", lastName), ("_choiceText", choice),
                ("_paymentPlanDescriptionEUR", eur), ("_paymentPlanDescriptionCHF", chf), ("_startSubscriptionButtonEUR", eurButton),
                ("_startSubscriptionButtonCHF", chfButton), dialogs[0], dialogs[1]);

            WelcomePanel<WelcomePanel>(welcome, dialogs);

            t = plan.transform;
            Shared.Themed(Label("PaymentPlanTitle", t, "Your plan"));
            Add<PaymentPlanPanel>(plan, ("_descriptionText", Add<TextMeshProUGUI>(Node("PlanDescriptionText", t))),
                ("_continueButton", Btn("PlanContinueButton", t, "Continue", null)));

            Add<AuthNavigation>(canvas.gameObject, ("_signInPanel", signIn), ("_createAccountPanel", create), ("_paymentSetupPanel", payment),
                ("_creditCardSetupPanel", card), ("_welcomePanel", welcome));
            Shared.Activate();
        }

        /// <summary>
        /// The welcome step, also that of the subscription scene.
        /// </summary>
        public static T WelcomePanel<T>(GameObject panel, (string, object)[] dialogs) where T : MonoBehaviour
        {
            var t = panel.transform;
            var continueButton = Shared.Themed(Btn("ContinueButton", t, "Continue", null));
            SelectOnOpen(panel, continueButton);
            return Add<T>(panel, ("_headerText", Label("HeaderText", t, "")),
                ("_descriptionTextIOS", Label("DescriptionIOS", t, "Your subscription is active. Manage it in the App Store.")),
                ("_descriptionTextAndroid", Label("DescriptionAndroid", t, "Your subscription is active. Press Continue to start watching.")),
                ("_continueButton", continueButton), dialogs[0], dialogs[1]);
        }
    }
}
