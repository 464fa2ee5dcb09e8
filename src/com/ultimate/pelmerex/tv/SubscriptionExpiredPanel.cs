/*
 * Shown when the subscription has run out. It offers renewal, coupon entry and logout, and once
 * the subscription may have changed it logs in again through AirApiManager with the stored
 * username and password. That manager reports back through the AirApiListener methods at the end,
 * which hide the loading overlay and then open the main scene, stay on this panel or show an
 * error. While the panel is enabled AppInputWrapper.AllowExitToHome is set, and disabling clears
 * it and aborts pending requests.
 */
using BestHTTP;
using Network.API;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
  public class SubscriptionExpiredPanel : MonoBehaviour, AirApiListener
  {
    [Header("UI")]
    [SerializeField]
    private Button _renewSubscriptionButton;
    [SerializeField]
    private Button _enterCouponButton;
    [SerializeField]
    private Button _itunesButton;
    [SerializeField]
    private Button _logoutButton;

    [Space]
    [Header("Dialog")]
    [SerializeField]
    private CouponDialog _couponDialog;
    [SerializeField]
    private ShowMessageDialog _showMessageDialog;


    private AirApiManager _airApiManager;

    private HTTPRequest _setMacmobileTwoRequest;
    private HTTPRequest _getMacWiredRequest;


    private void Start()
    {
      // The manager is created with this panel as its listener, so AuthorizeUser results arrive in
      // the listener methods below.
      _airApiManager = new AirApiManager(this);

      _renewSubscriptionButton.gameObject.SetActive(true);
      _renewSubscriptionButton.onClick.AddListener(OnRenewSubscriptionClick);

      // The coupon button starts hidden; its click handler is still registered for when it is
      // shown.
      _enterCouponButton.gameObject.SetActive(false);
      _enterCouponButton.onClick.AddListener(OnEnterCouponClick);

      _logoutButton.onClick.AddListener(OnLogoutClick);
    }

    private void OnEnable()
    {
      AppInputWrapper.AllowExitToHome = true;
    }

    private void OnDisable()
    {
      Utils.AbortRequest(_setMacmobileTwoRequest);
      Utils.AbortRequest(_getMacWiredRequest);

      _airApiManager.AbortRequests();

      AppInputWrapper.AllowExitToHome = false;
    }

    private void OnDestroy()
    {
      _renewSubscriptionButton.onClick.RemoveListener(OnRenewSubscriptionClick);
      _enterCouponButton.onClick.RemoveListener(OnEnterCouponClick);
      _logoutButton.onClick.RemoveListener(OnLogoutClick);
    }

    public void OnSubscriptionRenewed()
    {
      AppManager.ShowLoadingOverlay(true);

      _airApiManager.AuthorizeUser(AppPrefs.GetUsername(), AppPrefs.GetPassword());
    }

    ////////////////////////////////////////////// CONTROLS
    private void OnRenewSubscriptionClick()
    {
      // Devices without touch support open the in-app renewal form; touch devices open the renewal
      // page in a web view under this panel's parent.
      if (!AppInputWrapper.IsTouchSupported)
      {
        Singleton<SubscriptionNavigation>.Instance.OpenRenewSubscriptionPanel();
      }
      else
      {
        PelmerexWebView.OpenInWebView("https://portal.example/private.php", "Renew Subscription", transform.parent, false);
      }
    }

    private void OnEnterCouponClick()
    {
      // After the dialog finishes it calls OnSubscriptionUpdated, which logs in again with the
      // stored credentials.
      _couponDialog.ShowPanel(OnSubscriptionUpdated);
    }

    private void OnSubscriptionUpdated()
    {
      AppManager.ShowLoadingOverlay(true);

      _airApiManager.AuthorizeUser(AppPrefs.GetUsername(), AppPrefs.GetPassword());
    }

    private void OnLogoutClick()
    {
      // When AppPrefs reports MacmobileTwo as authorized, that value must be reset on the server
      // before local data is cleared; otherwise logout is purely local.
      if (AppPrefs.IsMacmobileTwoAuthorized())
      {
        ResetMacmobileTwo();
      }
      else
      {
        Utils.ClearData();

        SceneNavigation.OpenAuthorizationScene();
      }
    }

    ////////////////////////////////////////////// ACTIONS
    private void ResetMacmobileTwo()
    {
      AppManager.ShowLoadingOverlay(true);

      // Sends the stored credentials with the default value. Local data is cleared only after the
      // server reports success; a refusal or a network error leaves the user signed in and shows a
      // message.
      _setMacmobileTwoRequest = PelmerexAirAPI.SetMacmobileTwo(
        AppPrefs.GetUsername(),
        AppPrefs.GetPassword(),
        PelmerexAirAPI.DEFAULT_MAC_MOBILE_2,
        (data, args) =>
        {
          AppManager.ShowLoadingOverlay(false);

          if (Convert.ToBoolean(data.Status))
          {
            Utils.ClearData();

            SceneNavigation.OpenAuthorizationScene();
          }
          else
          {
            Utils.ShowMessage(data.Error);
          }
        },
        (code, message, args) =>
        {
          AppManager.ShowLoadingOverlay(false);
          Utils.ShowMessage(message);
        }
      );
    }

    ////////////////////////////////////////////// METHODS
    #region Air Api Listener

    public void OnUserNotExists()
    {
      AppManager.ShowLoadingOverlay(false);

      // Dismissing the invalid-credentials message clears stored data and sends the user back to
      // log in.
      _showMessageDialog.ShowPanel(StringConstants.ERROR_INVALID_USERNAME_PASSWORD, () =>
      {
        Utils.ClearData();
        SceneNavigation.OpenAuthorizationScene();
      });
    }

    public void OnSubscriptionExpired()
    {
      // A login that still finds the subscription expired only hides the overlay and leaves this
      // panel showing.
      AppManager.ShowLoadingOverlay(false);
    }

    public void OnSuccessLogin()
    {
      AppManager.ShowLoadingOverlay(false);

      SceneNavigation.OpenMainScene();
    }

    public void OnRequestError(string message)
    {
      AppManager.ShowLoadingOverlay(false);

      _showMessageDialog.ShowPanel(message, () => { });
    }

    #endregion
  }
}
