/*
 * A welcome screen that signs in again, when Continue is pressed, with the username and password
 * stored in AppPrefs. It acts as the AirApiListener for that request. Results are routed as in
 * SignInPanel, except that the message dialog callback for a failure opens the sign-in panel. Back
 * opens the sign-in panel unless a dialog or the loading overlay is visible. Disabling the panel
 * clears the stored email and phone number.
 */
using com.ultimate.pelmerex.tv;
using UnityEngine;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
    public class WelcomePanel : MonoBehaviour, AirApiListener
    {
        [Header("UI")]
        [SerializeField] private Button _continueButton;
        [SerializeField] private Text _headerText;
        [SerializeField] private Text _descriptionTextIOS;
        [SerializeField] private Text _descriptionTextAndroid;

        [Space]
        [Header("Dialogs")]
        [SerializeField] private ShowMessageDialog _showMessageDialog;
        [SerializeField] private GameObject _loadingDialog;
        
        private AirApiManager _airApiManager;
        
        private void Start()
        {
            _airApiManager = new AirApiManager(this);
            _continueButton.onClick.AddListener(OnContinueClick);
        }

        private void OnDestroy()
        {
            _airApiManager.AbortRequests();
            _continueButton.onClick.RemoveListener(OnContinueClick);
        }
        
        private void Update()
        {
            if (IsDialogVisible())
            {
                return;
            }
            HandleInputKeyDown();
        }

        private void OnEnable()
        {
            // Each enable resets the header size and text and shows only the Android description.
            _headerText.fontSize = 56;
            _headerText.text = StringConstants.WELCOME_TITLE;
            _descriptionTextIOS.gameObject.SetActive(false);
            _descriptionTextAndroid.gameObject.SetActive(true);
        }

        private void OnDisable()
        {
            // Runs on every disable, including when a successful login switches to another scene.
            DeletePhoneNumberAndEmail();
        }
        
        public void ShowPanel()
        {
            gameObject.SetActive(true);
        }

        private static void HandleInputKeyDown()
        {
            if (Singleton<AppInputWrapper>.Instance.Back)
            {
                Singleton<AuthNavigation>.Instance.OpenSignInPanel();
            }
        }

        private void OnContinueClick()
        {
            _loadingDialog.SetActive(true);
            // Uses the stored credentials rather than user input, so a bad stored pair ends in
            // OnUserNotExists.
            _airApiManager.AuthorizeUser(AppPrefs.GetUsername(), AppPrefs.GetPassword());
        }

        private bool IsDialogVisible()
        {
            // The loading dialog counts as a dialog, so Back is ignored while a request is
            // pending.
            return _showMessageDialog.gameObject.activeSelf || _loadingDialog.gameObject.activeSelf || 
                AppManager.IsLoadingOverlayVisible();
        }
        
        private static void DeletePhoneNumberAndEmail()
        {
            AppPrefs.SetUserEmail("");
            AppPrefs.SetPhoneNumber("");
        }

        public void OnUserNotExists()
        {
            _loadingDialog.SetActive(false);
            // Unlike in SignInPanel, the callback passed here opens the sign-in panel.
            _showMessageDialog.ShowPanel(StringConstants.ERROR_INVALID_USERNAME_PASSWORD, () =>
            {
                Singleton<AuthNavigation>.Instance.OpenSignInPanel();
            });
        }
        
        public void OnSubscriptionExpired()
        {
            _loadingDialog.SetActive(false);
            SceneNavigation.OpenSubscriptionScene();
        }

        public void OnSuccessLogin()
        {
            _loadingDialog.SetActive(false);
            SceneNavigation.OpenMainScene();
        }

        public void OnRequestError(string message)
        {
            _loadingDialog.SetActive(false);
            _showMessageDialog.ShowPanel(message, () =>
            {
                Singleton<AuthNavigation>.Instance.OpenSignInPanel();
            });
        }
    }
}
