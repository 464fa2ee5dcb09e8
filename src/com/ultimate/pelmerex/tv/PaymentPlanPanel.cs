/*
 * Shows the long monthly plan description. Continue saves the chosen plan to AppPrefs and moves on
 * to account creation, and Back returns to sign-in.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
    public class PaymentPlanPanel : MonoBehaviour
    {
        [Header("UI")]
        [SerializeField] private TextMeshProUGUI _descriptionText;
        [SerializeField] private Button _continueButton;

        /// <summary>
        /// Nothing in this class changes this field, so Continue always stores the monthly plan.
        /// </summary>
        private PaymentPlan chosenPaymentPlan = PaymentPlan.Month;

        private void Start()
        {
            _continueButton.onClick.AddListener(OnContinueClick);
        }

        private void OnEnable()
        {
            _descriptionText.text = StringConstants.AIR_MONTHLY_DESC_LONG;
        }

        private void OnDestroy()
        {
            _continueButton.onClick.RemoveListener(OnContinueClick);
        }

        private void Update()
        {
            HandleInputKeyDown();
        }
        
        private void HandleInputKeyDown()
        {
            if (AppInputWrapper.Instance.Back)
            {
                AuthNavigation.Instance.OpenSignInPanel();
            }
        }

        private void OnContinueClick()
        {
            // The plan is saved before navigating, so it is already in AppPrefs when
            // CreateAccountPanel opens.
            AppPrefs.SetPaymentPlan((int) chosenPaymentPlan);
            AuthNavigation.Instance.OpenCreateAccountPanel();
        }
    }
}
