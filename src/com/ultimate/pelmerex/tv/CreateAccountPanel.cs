/*
 * Collects a username, password, email and phone number, validates them and registers the user
 * through PelmerexAirAPI.AddUser. A loading dialog is shown while the request runs. On success the
 * four values are stored in AppPrefs, where the credit card and payment setup panels read them,
 * and navigation moves on to payment setup; otherwise a message dialog shows the error. Update
 * ignores the Back key while any dialog or the global loading overlay is up, and disabling the
 * panel passes the pending request to Utils.AbortRequest.
 */
using BestHTTP;
using Network.API;
using Network.API.Dto.Request;
using UnityEngine;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
    public class CreateAccountPanel : MonoBehaviour
    {
        [Header("UI")]
        [SerializeField] private ValidationInputField _usernameInputField;
        [SerializeField] private ValidationInputField _passwordInputField;
        [SerializeField] private ValidationInputField _emailInputField;
        [SerializeField] private ValidationInputField _phoneInputField;
        [SerializeField] private Button _createAccountButton;

        [Space]
        [Header("Dialogs")]
        [SerializeField] private ShowMessageDialog _showMessageDialog;
        [SerializeField] private GameObject _loadingDialog;

        /// <summary>
        /// Holds the last add-user request so OnDisable can abort it; it is null until the first
        /// submit.
        /// </summary>
        private HTTPRequest _addUserHttpRequest;

        private void Start()
        {
            _createAccountButton.onClick.AddListener(OnCreateAccountClick);
        }

        private void OnDestroy()
        {
            _createAccountButton.onClick.RemoveListener(OnCreateAccountClick);
        }
        
        private void Update()
        {
            // Back is ignored while a dialog or the overlay covers the panel, so it cannot
            // navigate away underneath a pending request or an unread message.
            if (IsDialogVisible())
            {
                return;
            }

            HandleInputKeyDown();
        }

        private void OnDisable()
        {
            Utils.AbortRequest(_addUserHttpRequest);
        }

        public void ShowPanel()
        {
            gameObject.SetActive(true);
        }

        private void HandleInputKeyDown()
        {
            if (AppInputWrapper.Instance.Back)
            {
                AuthNavigation.Instance.OpenSignInPanel();
            }
        }

        private void OnCreateAccountClick()
        {
            // Each field is checked on its own line so every check runs even when an earlier one
            // fails; chaining the calls with && would stop at the first invalid field.
            var isUsernameValid = _usernameInputField.IsInputValid();
            var isPasswordValid = _passwordInputField.IsInputValid();
            var isEmailValid = _emailInputField.IsInputValid();
            var isPhoneValid = _phoneInputField.IsInputValid();
            if (!(isUsernameValid && isPasswordValid && isEmailValid && isPhoneValid))
            {
                return;
            }

            var user = new UserAirModel(_usernameInputField.text, _passwordInputField.text, _emailInputField.text, _phoneInputField.text);
            _loadingDialog.SetActive(true);
            _addUserHttpRequest = PelmerexAirAPI.AddUser(user,
                (data, args) =>
                {
                    _loadingDialog.SetActive(false);

                    // When Status converts to false, the server's Error text is shown and the
                    // panel stays open with the entered values.
                    if (!System.Convert.ToBoolean(data.Status))
                    {
                        _showMessageDialog.ShowPanel(data.Error, () => { });
                        return;
                    }

                    // These are stored before navigating because CreditCardSetupPanel reads the
                    // username and email, and PaymentSetupPanel the username and password, from
                    // AppPrefs.
                    AppPrefs.SetUsername(user.Username);
                    AppPrefs.SetPassword(user.Password);
                    AppPrefs.SetUserEmail(user.Email);
                    AppPrefs.SetPhoneNumber(user.Phone);
                    AuthNavigation.Instance.OpenPaymentSetupPanel();
                },
                (code, reason, args) =>
                {
                    _loadingDialog.SetActive(false);
                    _showMessageDialog.ShowPanel(reason, () => { });
                });
        }

        private bool IsDialogVisible()
        {
            return _showMessageDialog.gameObject.activeSelf ||
                   _loadingDialog.gameObject.activeSelf ||
                   AppManager.IsLoadingOverlayVisible();
        }
    }
}
