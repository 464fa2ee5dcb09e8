/*
 * Collects a first and last name, validates both, and sends a credit-card charge request for the
 * stored username. Success opens the welcome panel, and failure shows the returned errors in the
 * message dialog. The loading dialog stays visible for the life of the request, and
 * IsDialogVisible checks it, so Back is ignored until a response or error arrives. Each enable
 * empties the fields and hides their validation errors, and disabling aborts any request still
 * running.
 */
using BestHTTP;
using Network.API;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
  public class RenewSubscriptionUltimatePanel : MonoBehaviour
  {
    [Header("UI")]
    [SerializeField]
    private ValidationInputField _firstNameInputField;
    [SerializeField]
    private ValidationInputField _lastNameInputField;
    [SerializeField]
    private Button _startSubscriptionButton;

    [Space]
    [Header("Dialogs")]
    [SerializeField]
    private ShowMessageDialog _showMessageDialog;
    [SerializeField]
    private GameObject _loadingDialog;

    private HTTPRequest _chargeCreditCardHttpRequest;


    private void Start()
    {
      _startSubscriptionButton.onClick.AddListener(OnStartSubscriptionClick);
    }

    private void OnEnable()
    {
      // Runs on every enable, so returning to the panel never shows names or errors from the last
      // visit.
      ClearFields();
      ClearValidation();
    }

    private void Update()
    {
      if (IsDialogVisible())
      {
        return;
      }

      HandleInputKeyDown();
    }

    private void OnDisable()
    {
      // cancel http request
      Utils.AbortRequest(_chargeCreditCardHttpRequest);
    }

    private void OnDestroy()
    {
      _startSubscriptionButton.onClick.RemoveListener(OnStartSubscriptionClick);
    }

    private static void HandleInputKeyDown()
    {
      if (Singleton<AppInputWrapper>.Instance.Back)
      {
        Singleton<SubscriptionNavigation>.Instance.OpenSubscriptionExpiredPanel();
      }
    }

    private void OnStartSubscriptionClick()
    {
      // validate data
      if (!IsDataValid())
      {
        return;
      }

      SendChargeCreditCardRequest();
    }


    private bool IsDataValid()
    {
      // Both checks are stored before they are combined, so the second field is still checked when
      // the first fails, which a plain && would skip.
      var isFirstNameValid = _firstNameInputField.IsInputValid();
      var isLastNameValid = _lastNameInputField.IsInputValid();

      return isFirstNameValid && isLastNameValid;
    }

    private void SendChargeCreditCardRequest()
    {
      _loadingDialog.SetActive(true);

      _chargeCreditCardHttpRequest = PelmerexAirAPI.ChargeCreditCardByEmail(
        AppPrefs.GetUsername(),
        _firstNameInputField.text,
        _lastNameInputField.text,
        1,
        1,
        (data, args) =>
        {
          // Both the success and the error callbacks hide the loading dialog first, so Update
          // resumes handling Back.
          _loadingDialog.SetActive(false);

          if (Convert.ToBoolean(data.Status))
          {
            Singleton<SubscriptionNavigation>.Instance.OpenWelcomePanel();
          }
          else
          {
            // A refused charge shows both error fields with an empty line between them; errors A
            // and B appear as A, a blank line, then B.
            string error = string.Format("{0}\n\n{1}", data.Error, data.StripeError);

            ShowError(error);
          }
        },
        (code, message, args) =>
        {
          _loadingDialog.SetActive(false);
          ShowError(message);
        });
    }

    private void ShowError(string error)
    {
      _showMessageDialog.ShowPanel(error, () => { });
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
