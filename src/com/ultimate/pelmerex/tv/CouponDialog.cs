/*
 * Coupon entry dialog: ShowPanel stores a callback and activates the panel, the enter button sends
 * the typed code to the API's coupon verification, and the result is shown through the shared
 * message dialog. A valid coupon shows an update message with the response date and runs the
 * stored callback once that message is confirmed. An invalid one shows the server's error and does
 * nothing further. Back closes the panel, and disabling it aborts any verification still in
 * flight.
 */
using System.Collections;
using Network.API;
using BestHTTP;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace com.ultimate.pelmerex.tv
{
    public class CouponDialog : MonoBehaviour
    {
        public delegate void SubscriptionUpdatedCallback();

        [Header("Event System")]
        [SerializeField] private GameObject _selectOnEnable;

        [Header("UI")]
        [SerializeField] private InputField _couponCodeInputField;
        [SerializeField] private Button _enterCouponButton;

        [Space]
        [Header("Loading Icon")]
        [SerializeField] private GameObject _loadingIcon;

        [Space]
        [Header("Dialog")]
        [SerializeField] private ShowMessageDialog _showMessageDialog;

        /// <summary>
        /// Set only by ShowPanel; the valid-coupon path invokes it without a null check, so the
        /// dialog should be opened through ShowPanel.
        /// </summary>
        private SubscriptionUpdatedCallback _onSubscriptionUpdatedCallback;

        private HTTPRequest _verifyCouponRequest;

        #region MonoBehaviour

        private void Start()
        {
            _enterCouponButton.onClick.AddListener(OnEnterCouponClick);
        }

        /// <summary>
        /// Each activation clears the field, and the selection is applied only after the frame
        /// ends.
        /// </summary>
        private void OnEnable()
        {
            StartCoroutine(nameof(HighlightSelection));
            _couponCodeInputField.text = "";
        }

        private void OnDestroy()
        {
            _enterCouponButton.onClick.RemoveListener(OnEnterCouponClick);
        }

        private void OnDisable()
        {
            // Closing with Back, or hiding on a result, aborts the pending request through
            // Utils.AbortRequest.
            Utils.AbortRequest(_verifyCouponRequest);
        }

        // Update is called once per frame
        private void Update()
        {
            HandleInputKeyDown();
        }

        #endregion

        public void ShowPanel(SubscriptionUpdatedCallback subscriptionUpdatedCallback)
        {
            _onSubscriptionUpdatedCallback = subscriptionUpdatedCallback;
            gameObject.SetActive(true);
        }

        private void HandleInputKeyDown()
        {
            if (!Singleton<AppInputWrapper>.Instance.Back) return;
            gameObject.SetActive(false);
        }

        private void OnEnterCouponClick()
        {
            VerifyCoupon();
        }

        private void VerifyCoupon()
        {
            var couponCode = _couponCodeInputField.text;
            _loadingIcon.SetActive(true);
            // The loading icon stays on until one of the two callbacks clears it.
            _verifyCouponRequest = PelmerexAPI.VerifyCouponRequest(couponCode, 48,
                response =>
                {
                    _loadingIcon.SetActive(false);
                    if (!response.IsValid)
                    {
                        gameObject.SetActive(false);
                        _showMessageDialog.ShowPanel(response.ErrorMessage, () => { });
                        return;
                    }

                    ShowSubscriptionUpdated(response);
                }
                , (code, message) =>
                {
                    // On a request error the message is shown through Utils and the dialog stays
                    // open, so the typed code can be resubmitted.
                    Utils.ShowMessage(message);
                    _loadingIcon.SetActive(false);
                });
        }

        private void ShowSubscriptionUpdated(EnterCouponResponse response)
        {
            // The message is the constant, a space, and then response.Date as given.
            var message = StringConstants.COUPON_SUBSCRIPTION_UPDATED + " " + response.Date;
            gameObject.SetActive(false);
            _showMessageDialog.ShowPanel(message, () =>
            {
                _onSubscriptionUpdatedCallback.Invoke();
            });
        }

        private IEnumerator HighlightSelection()
        {
            // Waits until the end of the frame in which the panel was enabled, so the selection is
            // made after the activation completes.
            yield return new WaitForEndOfFrame();
            EventSystem.current.SetSelectedGameObject(_selectOnEnable);
        }
    }
}
