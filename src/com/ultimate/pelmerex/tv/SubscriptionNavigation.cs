/*
 * Switches the subscription scene between the expired, renew, ultimate renew and welcome panels,
 * which other classes reach through the singleton Instance. Each Open method hides all four panels
 * with ClearAll first, so the previous panel is gone before the next one is shown.
 */
using UnityEngine;

namespace com.ultimate.pelmerex.tv
{
    public class SubscriptionNavigation : Singleton<SubscriptionNavigation> 
    {
        [Header("Panels")]
        [SerializeField] private SubscriptionExpiredPanel _subscriptionExpiredPanel;
        [SerializeField] private RenewSubscriptionPanel _renewSubscriptionPanel;
        [SerializeField] private RenewSubscriptionUltimatePanel _renewSubscriptionUltimatePanel;
        [SerializeField] private SubscriptionWelcomePanel _welcomePanel;

        public void OpenSubscriptionExpiredPanel()
        {
            ClearAll();
            _subscriptionExpiredPanel.gameObject.SetActive(true);
        }
        
        public void OpenRenewSubscriptionPanel()
        {
            ClearAll();
            _renewSubscriptionPanel.gameObject.SetActive(true);
        }
        
        public void OpenRenewSubscriptionUltimatePanel()
        {
            ClearAll();
            _renewSubscriptionUltimatePanel.gameObject.SetActive(true);
        }

        public void OpenWelcomePanel()
        {
            ClearAll();
            // The welcome panel is brought up by its own ShowPanel instead of SetActive, right
            // after ClearAll has deactivated it.
            _welcomePanel.ShowPanel();
        }

        private void ClearAll()
        {
            _subscriptionExpiredPanel.gameObject.SetActive(false);
            _renewSubscriptionPanel.gameObject.SetActive(false);
            _renewSubscriptionUltimatePanel.gameObject.SetActive(false);
            _welcomePanel.gameObject.SetActive(false);
        }

    }
}
