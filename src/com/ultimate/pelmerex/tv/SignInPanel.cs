/*
 * A sign-in form that validates the username and password fields and sends them through an
 * AirApiManager it owns, receiving the result as that manager's AirApiListener. A loading dialog
 * is shown before each authorization request, and each listener callback hides it before showing a
 * message or switching scene. Stored credentials fill the fields in Start. Register opens either
 * an in-app create-account panel or a web page, depending on whether touch input is active.
 */
using com.ultimate.pelmerex.tv;
using UnityEngine;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
    public class SignInPanel : MonoBehaviour, AirApiListener
    {
        
        [Header("UI")]
        [SerializeField] private ValidationInputField _usernameInputField;
        [SerializeField] private ValidationInputField _passwordInputField;
        [SerializeField] private Button _signInButton;
        [SerializeField] private Button _registerButton;
        [SerializeField] private Text _macAddressText;
        [SerializeField] private Text _appVersionText;

        [Space]
        [Header("Dialogs")]
        [SerializeField] private ShowMessageDialog _showMessageDialog;
        [SerializeField] private GameObject _loadingDialog;

        private AirApiManager _airApiManager;
        
        private void Start()
        {
            // Passing this makes the panel receive the four result callbacks below. OnDestroy
            // aborts the manager's requests.
            _airApiManager = new AirApiManager(this);
            
            _signInButton.onClick.AddListener(OnSignInClick);
            _registerButton.onClick.AddListener(OnRegisterClick);

            _macAddressText.text = AuthUtils.GetMacAddress();
            _appVersionText.text = Utils.GetAppVersion();
            // The fields are filled once, in Start, not on every enable.
            _usernameInputField.text = AppPrefs.GetUsername();
            _passwordInputField.text = AppPrefs.GetPassword();
        }

        private void OnEnable()
        {
            // Every enable starts with the error hints hidden. Exit to home is allowed only while
            // this panel is enabled.
            ClearValidation();
            AppInputWrapper.AllowExitToHome = true;
        }

        private void OnDisable()
        {
            AppInputWrapper.AllowExitToHome = false;
        }

        private void OnDestroy()
        {
            _airApiManager.AbortRequests();

            _signInButton.onClick.RemoveListener(OnSignInClick);
            _registerButton.onClick.RemoveListener(OnRegisterClick);
        }

        public void UpdateInputErrorLanguage()
        {
            // The hints are rebuilt 0.05 s after this call, through Invoke on the method's name.
            Invoke(nameof(UpdateErrorHintsLanguage), 0.05f);
        }

        private void OnSignInClick()
        {
            if (!IsDataValid())
            {
                return;
            }
            AuthorizeUser();
        }

        private bool IsDataValid()
        {
            // Both validators run before the results are combined, so both fields show their
            // errors. A single && expression would skip the password check when the username
            // fails.
            var isUsernameValid = _usernameInputField.IsInputValid();
            var isPasswordValid = _passwordInputField.IsInputValid();
            return isUsernameValid && isPasswordValid;
        }

        private void AuthorizeUser()
        {
            var username = _usernameInputField.text;
            var password = _passwordInputField.text;
            // Each listener callback below hides this dialog again.
            _loadingDialog.SetActive(true);
            _airApiManager.AuthorizeUser(username, password);
        }
        
        private void OnRegisterClick()
        {
            // Keyboard or remote users get the in-app form. Touch users get a registration page in
            // a web view parented to this panel's parent.
            if (!AppInputWrapper.IsTouchSupported)
            {
                Singleton<AuthNavigation>.Instance.OpenCreateAccountPanel();
                return;
            }
            PelmerexWebView.OpenInWebView("https://iptv-provider.example/multimedia/iptv/", "Register", transform.parent, false);
        }

        private void UpdateErrorHintsLanguage()
        {
            _usernameInputField.UpdateErrorMessage();
            _passwordInputField.UpdateErrorMessage();
        }

        private void ClearValidation()
        {
            _usernameInputField.HideError();
            _passwordInputField.HideError();
        }
        
        public void OnUserNotExists()
        {
            // An unknown user or wrong password shows a fixed error. The panel stays open, so the
            // fields can be corrected and submitted again.
            _loadingDialog.SetActive(false);
            _showMessageDialog.ShowPanel(StringConstants.ERROR_INVALID_USERNAME_PASSWORD, () =>
            {
                // skip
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
                // skip
            });
        }
    }
}
