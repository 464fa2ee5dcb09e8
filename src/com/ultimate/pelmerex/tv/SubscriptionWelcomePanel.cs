/*
 * Confirms a renewed subscription. On Continue it logs in again with the stored credentials
 * through AirApiManager. The listener callbacks then open the main scene or the subscription
 * scene, or show an error dialog that opens the authorization scene when it closes. While the
 * loading dialog or a message is visible, Back is ignored. Each enable resets the header and shows
 * only the Android description, and each disable blanks the stored email and phone number.
 */
using BestHTTP;
using UnityEngine;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
  public class SubscriptionWelcomePanel : MonoBehaviour, AirApiListener
  {
    [Header("UI")]
    [SerializeField]
    private Button _continueButton;

    [SerializeField]
    private Text _headerText;
    [SerializeField]
    private Text _descriptionTextIOS;
    [SerializeField]
    private Text _descriptionTextAndroid;

    [Space]
    [Header("Dialogs")]
    [SerializeField]
    private ShowMessageDialog _showMessageDialog;
    [SerializeField]
    private GameObject _loadingDialog;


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
		
      // Set on every enable, so the header always shows the welcome title at this size when the
      // panel appears.
      _headerText.fontSize = 56;
      _headerText.text = StringConstants.WELCOME_TITLE;

      _descriptionTextIOS.gameObject.SetActive(false);
      _descriptionTextAndroid.gameObject.SetActive(true);
    }

    private void OnDisable()
    {
      // Runs whenever the panel is hidden, including before it is destroyed on a scene change, so
      // the email and phone number do not outlive this step.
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
        Singleton<SubscriptionNavigation>.Instance.OpenSubscriptionExpiredPanel();
      }
    }

    private void OnContinueClick()
    {
      _loadingDialog.SetActive(true);

      _airApiManager.AuthorizeUser(AppPrefs.GetUsername(), AppPrefs.GetPassword());
    }

    private bool IsDialogVisible()
    {
      return _showMessageDialog.gameObject.activeSelf ||
             _loadingDialog.gameObject.activeSelf ||
             AppManager.IsLoadingOverlayVisible();
    }

    private static void DeletePhoneNumberAndEmail()
    {
      AppPrefs.SetUserEmail("");
      AppPrefs.SetPhoneNumber("");
    }

    ////////////////////////////////////////////// METHODS
    #region Air Api Listener

    public void OnUserNotExists()
    {
      _loadingDialog.SetActive(false);

      // Closing the message opens the authorization scene directly; unlike the expired panel,
      // stored data is not cleared first.
      _showMessageDialog.ShowPanel(StringConstants.ERROR_INVALID_USERNAME_PASSWORD, SceneNavigation.OpenAuthorizationScene);
    }

    public void OnSubscriptionExpired()
    {
      _loadingDialog.SetActive(false);

      // If login still reports an expired subscription, the user goes back to the subscription
      // scene.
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

      _showMessageDialog.ShowPanel(message, SceneNavigation.OpenAuthorizationScene);
    }

    #endregion
  }
}
