/*
 * Offers the payment choices after account creation and re-authenticates the user once the coupon
 * dialog reports back. The panel acts as the AirApiListener of its own AirApiManager.
 * OnSubscriptionUpdated shows the loading icon and starts AuthorizeUser with the stored
 * credentials. The manager's callbacks then hide the icon and either load the main scene, load the
 * subscription scene, or show an error. Back input is ignored while any dialog, the loading icon
 * or the global overlay is visible.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
    public class PaymentSetupPanel : MonoBehaviour, AirApiListener
    {
        [Header("UI")]
        [SerializeField] private Button _creditCardButton;
        [SerializeField] private Button _enterCouponButton;
        [SerializeField] private Button _itunesButton;
        [SerializeField] private TextMeshProUGUI _termsText;

        [Space]
        [Header("Loading Icon")]
        [SerializeField] private GameObject _loadingIcon;

        [Space]
        [Header("Dialog")]
        [SerializeField] private CouponDialog _couponDialog;
        [SerializeField] private ShowMessageDialog _showMessageDialog;

        private AirApiManager _airApiManager;

        private void Start()
        {
            // The manager is created with this panel as the listener that receives the outcome of
            // each authorization.
            _airApiManager = new AirApiManager(this);

            _creditCardButton.gameObject.SetActive(true);
            _creditCardButton.onClick.AddListener(OnCreditCardClick);

            // The coupon button starts hidden, so only the credit card path is offered, although
            // its click listener is still registered.
            _enterCouponButton.gameObject.SetActive(false);
            _enterCouponButton.onClick.AddListener(OnEnterCouponClick);

            _termsText.text = StringConstants.PURCHASE_TERMS_OF_USE;
        }

        private void OnDisable()
        {
            // Hiding the panel, which AuthNavigation does on every switch, aborts any requests the
            // manager still has running.
            _airApiManager.AbortRequests();
        }

        private void OnDestroy()
        {
            _creditCardButton.onClick.RemoveListener(OnCreditCardClick);
            _enterCouponButton.onClick.RemoveListener(OnEnterCouponClick);
        }

        private void Update()
        {
            if (IsDialogVisible())
            {
                return;
            }
            
            HandleInputKeyDown();
        }
        
        private static void HandleInputKeyDown()
        {
            if (AppInputWrapper.Instance.Back)
            {
                AuthNavigation.Instance.OpenCreateAccountPanel();
            }
        }

        private static void OnCreditCardClick()
        {
            AuthNavigation.Instance.OpenCreditCardSetupPanel();
        }

        private void OnEnterCouponClick()
        {
            // OnSubscriptionUpdated is handed to the dialog as its callback.
            _couponDialog.ShowPanel(OnSubscriptionUpdated);
        }

        private void OnSubscriptionUpdated()
        {
            _loadingIcon.SetActive(true);
            // Uses the username and password that CreateAccountPanel saved to AppPrefs.
            _airApiManager.AuthorizeUser(AppPrefs.GetUsername(), AppPrefs.GetPassword());
        }

        #region AirApiListener implementation

        public void OnUserNotExists()
        {
            _loadingIcon.SetActive(false);
            _showMessageDialog.ShowPanel(StringConstants.ERROR_INVALID_USERNAME_PASSWORD, () => { });
        }

        public void OnSubscriptionExpired()
        {
            _loadingIcon.SetActive(false);
            // An expired subscription leaves the auth flow for the subscription scene instead of
            // the main one.
            SceneNavigation.OpenSubscriptionScene();
        }

        public void OnSuccessLogin()
        {
            _loadingIcon.SetActive(false);
            SceneNavigation.OpenMainScene();
        }

        public void OnRequestError(string message)
        {
            _loadingIcon.SetActive(false);
            _showMessageDialog.ShowPanel(message, () => { });
        }
        
        #endregion
        
        private bool IsDialogVisible()
        {
            return _showMessageDialog.gameObject.activeSelf ||
                   _couponDialog.gameObject.activeSelf ||
                   _loadingIcon.gameObject.activeSelf ||
                   AppManager.IsLoadingOverlayVisible();
        }
    }
}
