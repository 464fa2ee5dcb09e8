/*
 * Switches the authorization scene between its sign-in, account creation, payment setup, credit
 * card and welcome panels, which other classes reach through the singleton Instance. Every Open
 * method first hides all five panels with ClearAll, so the previous panel is gone before the next
 * is shown. Hiding a panel also fires its OnDisable, and that is where CreateAccountPanel and
 * CreditCardSetupPanel hand their pending requests to Utils.AbortRequest.
 */
using UnityEngine;

namespace com.ultimate.pelmerex.tv
{
    public class AuthNavigation : Singleton<AuthNavigation> 
    {
        [Header("Panels")]
        [SerializeField] private SignInPanel _signInPanel;
        [SerializeField] private CreateAccountPanel _createAccountPanel;
        [SerializeField] private PaymentSetupPanel _paymentSetupPanel;
        [SerializeField] private CreditCardSetupPanel _creditCardSetupPanel;
        [SerializeField] private WelcomePanel _welcomePanel;

        public void OpenSignInPanel()
        {
            ClearAll();
            _signInPanel.gameObject.SetActive(true);
        }

        public void OpenCreateAccountPanel()
        {
            ClearAll();

            // CreateAccountPanel.ShowPanel already activates the panel's GameObject.
            _createAccountPanel.ShowPanel();
            _createAccountPanel.gameObject.SetActive(true);
        }

        public void OpenPaymentSetupPanel()
        {
            ClearAll();
            _paymentSetupPanel.gameObject.SetActive(true);
        }

        public void OpenCreditCardSetupPanel()
        {
            ClearAll();
            _creditCardSetupPanel.gameObject.SetActive(true);
        }

        public void OpenWelcomePanel()
        {
            ClearAll();
            // The welcome panel is brought up through its own ShowPanel rather than SetActive.
            _welcomePanel.ShowPanel();
        }

        private void ClearAll()
        {
            _signInPanel.gameObject.SetActive(false);
            _createAccountPanel.gameObject.SetActive(false);
            _paymentSetupPanel.gameObject.SetActive(false);
            _creditCardSetupPanel.gameObject.SetActive(false);
            _welcomePanel.gameObject.SetActive(false);
        }
    }
}
