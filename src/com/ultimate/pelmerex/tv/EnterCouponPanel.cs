/*
 * A coupon entry screen that sends the typed code to PelmerexAPI and shows the outcome in
 * EnterCouponDialog. Each enable resets it to an empty, interactive form with the dialog hidden.
 * VerifyCoupon shows a loading dialog, which blocks both the canvas group and the Back key until a
 * callback hides it again. Disabling the panel aborts any request still pending.
 */
using System.Collections;
using BestHTTP;
using Network.API;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using HTTPRequest = BestHTTP.HTTPRequest;

namespace com.ultimate.pelmerex.tv
{
    public class EnterCouponPanel : MonoBehaviour
    {
        [Header("Event System")]
        [SerializeField] private GameObject _defaultSelectedKeyboard;
        [SerializeField] private GameObject _defaultSelectedTouch;
        
        [Header("UI")]
        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private InputField _couponInputField;
        [SerializeField] private GameObject _inputContent;

        [Space]
        [Header("Dialog")]
        [SerializeField] private EnterCouponDialog _enterCouponDialog;
        [SerializeField] private GameObject _loadingDialog;


        private HTTPRequest _verifyCouponRequest;
        
        private void OnEnable()
        {
            ShowLoadingDialog(false);
            
            _inputContent.SetActive(true);
            _couponInputField.text = "";
            
            _enterCouponDialog.gameObject.SetActive(false);
            StartCoroutine(SelectDefaultObject());
        }

        private void Update()
        {
            // While a request is pending, Back is ignored, so the panel cannot close in the middle
            // of a verification.
            if (_loadingDialog.activeSelf)
            {
                return;
            }
            
            if (Singleton<AppInputWrapper>.Instance.Back)
            {
                Singleton<MainNavigation>.Instance.CloseEnterCouponPanel();
            }
        }

        private void OnDisable()
        {
            // Cancels the verify request if the panel is left before a response arrives.
            Utils.AbortRequest(_verifyCouponRequest);
        }
        
        public void VerifyCoupon()
        {
            var couponCode = _couponInputField.text;
            ShowLoadingDialog(true);
            _verifyCouponRequest = PelmerexAPI.VerifyCouponRequest(couponCode,
                48,
                response =>
                {
                    // When the server answers, the form is hidden. The dialog then shows either
                    // the error message or, on success, response.Date under the
                    // subscription-updated title.
                    _inputContent.SetActive(false);
                    if (!response.IsValid)
                    {
                        _enterCouponDialog.ShowDialog(StringConstants.TITLE_ERROR_DIALOG, response.ErrorMessage);
                    }
                    else
                    {
                        _enterCouponDialog.ShowDialog(StringConstants.COUPON_SUBSCRIPTION_UPDATED, 
                            response.Date);
                    }
                    
                    ShowLoadingDialog(false);
                },
                (code, message) =>
                {
                    // On a request failure the form stays visible, so the code can be edited and
                    // submitted again.
                    Utils.ShowMessage(message);
                    ShowLoadingDialog(false);
                });
        }

        private void ShowLoadingDialog(bool isShow)
        {
            _loadingDialog.SetActive(isShow);
            // Turning off the canvas group while loading stops a second submit from the form.
            _canvasGroup.interactable = !isShow;
        }
        
        private IEnumerator SelectDefaultObject()
        {
            yield return new WaitForEndOfFrame();
            // Touch input and keyboard or remote input start with different selected elements.
            var defaultSelected = AppInputWrapper.IsTouchSupported ? _defaultSelectedTouch : _defaultSelectedKeyboard;
            EventSystem.current.SetSelectedGameObject(defaultSelected);
        }
    }
}
