/*
 * Takes the cardholder's first and last name and starts a subscription charge through
 * PelmerexAirAPI.ChargeCreditCardByEmail with the Stripe gateway. Two buttons share one flow and
 * differ only in the billing plan value they pass, one for the euro plan and one for the Swiss
 * plan. Each time the panel is enabled it clears the name fields and their errors, then refills
 * the plan texts and the choice line from the email saved by CreateAccountPanel. Success opens the
 * welcome panel. Any failure shows a message whose dismissal returns to payment setup, which hides
 * this panel.
 */
using BestHTTP;
using Network.API;
using UnityEngine;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
    public class CreditCardSetupPanel : MonoBehaviour
    {
        [Header("UI")]
        [SerializeField] private ValidationInputField _firstNameInputField;
        [SerializeField] private ValidationInputField _lastNameInputField;
        [SerializeField] private Text _choiceText;
        [SerializeField] private Text _paymentPlanDescriptionEUR;
        [SerializeField] private Text _paymentPlanDescriptionCHF;
        [SerializeField] private Button _startSubscriptionButtonEUR;
        [SerializeField] private Button _startSubscriptionButtonCHF;

        [Space]
        [Header("Dialogs")]
        [SerializeField] private ShowMessageDialog _showMessageDialog;
        [SerializeField] private GameObject _loadingDialog;
        
        private HTTPRequest _chargeCreditCardHttpRequest;

        private void Start()
        {
            _startSubscriptionButtonEUR.onClick.AddListener(OnStartEurSubscriptionClick);
            _startSubscriptionButtonCHF.onClick.AddListener(OnStartChfSubscriptionClick);
        }

        /// <summary>
        /// This runs on every activation by AuthNavigation, so a return visit starts with empty
        /// name fields and no leftover validation errors.
        /// </summary>
        private void OnEnable()
        {
            ClearFields();
            ClearValidation();
            FillPaymentPlanDescription();
            // The email saved at account creation fills the placeholder in PLAN_CHOICE_DESC.
            _choiceText.text = string.Format(StringConstants.PLAN_CHOICE_DESC, AppPrefs.GetUserEmail());
        }

        private void Update()
        {
            if (IsDialogVisible())
            {
                return;
            }
            
            HandleInputKeyDown();
        }

        /// <summary>
        /// AuthNavigation hides this panel on every switch, so leaving it hands any charge still
        /// stored here to Utils.AbortRequest.
        /// </summary>
        private void OnDisable()
        {
            Utils.AbortRequest(_chargeCreditCardHttpRequest);
        }

        private void OnDestroy()
        {
            _startSubscriptionButtonEUR.onClick.RemoveListener(OnStartEurSubscriptionClick);
            _startSubscriptionButtonCHF.onClick.RemoveListener(OnStartChfSubscriptionClick);
        }

        private void FillPaymentPlanDescription()
        {
            _paymentPlanDescriptionEUR.text = StringConstants.AIR_MONTHLY_DESC_SHORT_EUR;
            _paymentPlanDescriptionCHF.text = StringConstants.AIR_MONTHLY_DESC_SHORT_CHF;
        }

        private static void HandleInputKeyDown()
        {
            if (AppInputWrapper.Instance.Back)
            {
                AuthNavigation.Instance.OpenPaymentSetupPanel();
            }
        }

        private void OnStartEurSubscriptionClick()
        {
            // Both name fields must pass validation; otherwise nothing is sent and the loading
            // dialog is not shown.
            if (!IsDataValid())
            {
                return;
            }

            SendChargeCreditCardRequest((int) PackageType.EuroAirSubcription);
        }

        private void OnStartChfSubscriptionClick()
        {
            if (!IsDataValid())
            {
                return;
            }

            SendChargeCreditCardRequest((int) PackageType.SwissAir);
        }

        private bool IsDataValid()
        {
            // Both checks run before they are combined, so the last name is validated even when
            // the first name fails.
            bool firstName = _firstNameInputField.IsInputValid();
            bool lastName = _lastNameInputField.IsInputValid();

            return firstName && lastName;
        }

        private void SendChargeCreditCardRequest(int billingPlan)
        {
            _loadingDialog.SetActive(true);
            // The first argument is the username from AppPrefs, the gateway is always Stripe here,
            // and the plan arrives as an int cast from PackageType.
            _chargeCreditCardHttpRequest = PelmerexAirAPI.ChargeCreditCardByEmail(AppPrefs.GetUsername(), _firstNameInputField.text, _lastNameInputField.text, (int) PaymentGateway.Stripe, billingPlan,
                (data, args) =>
                {
                    _loadingDialog.SetActive(false);
                    
                    if (System.Convert.ToBoolean(data.Status))
                    {
                        AuthNavigation.Instance.OpenWelcomePanel();
                    }
                    else
                    {
                        // Both the API error and the Stripe error are shown, separated by a blank
                        // line; for example, Error "Payment failed" and StripeError "Card
                        // declined" appear as two paragraphs.
                        string error = string.Format("{0}\n\n{1}", data.Error, data.StripeError);
                        ShowError(error);
                    }
                },
                (code, reason, args) =>
                {
                    _loadingDialog.SetActive(false);
                    ShowError(reason);
                });
        }

        private void ShowError(string error)
        {
            // Dismissing the message goes back to payment setup instead of staying here, so a new
            // attempt re-enters this panel and starts from fields cleared in OnEnable.
            _showMessageDialog.ShowPanel(error, () =>
            {
                AuthNavigation.Instance.OpenPaymentSetupPanel();
            });
        }


        private bool IsDialogVisible()
        {
            return _showMessageDialog.gameObject.activeSelf ||
                   _loadingDialog.gameObject.activeSelf ||
                   AppManager.IsLoadingOverlayVisible();
        }

        private void ClearFields()
        {
           _firstNameInputField.text = "";
           _lastNameInputField.text = "";
        }

        private void ClearValidation()
        {
            _firstNameInputField.HideError();
            _lastNameInputField.HideError();
        }
    }
}
