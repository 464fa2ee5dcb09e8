/*
 * Watches for the Back input each frame and returns to the subscription-expired panel, unless a
 * message dialog, the loading dialog or the app-wide loading overlay is showing. Disabling the
 * panel passes its charge request to Utils.AbortRequest.
 */
using BestHTTP;
using UnityEngine;

namespace com.ultimate.pelmerex.tv
{
  public class RenewSubscriptionPanel : MonoBehaviour
  {
    [Space]
    [Header("Dialogs")]
    [SerializeField]
    private ShowMessageDialog _showMessageDialog;
    [SerializeField]
    private GameObject _loadingDialog;

    private HTTPRequest _chargeCreditCardHttpRequest;


    private void Update()
    {
      // Input is ignored while any dialog or overlay is up, so Back cannot leave the panel from
      // under it.
      if (IsDialogVisible())
      {
        return;
      }

      HandleInputKeyDown();
    }

    private void OnDisable()
    {
      Utils.AbortRequest(_chargeCreditCardHttpRequest);
    }

    private static void HandleInputKeyDown()
    {
      if (Singleton<AppInputWrapper>.Instance.Back)
      {
        Singleton<SubscriptionNavigation>.Instance.OpenSubscriptionExpiredPanel();
      }
    }

    private bool IsDialogVisible()
    {
      return _showMessageDialog.gameObject.activeSelf ||
             _loadingDialog.gameObject.activeSelf ||
             AppManager.IsLoadingOverlayVisible();
    }
  }
}
