/*
 * Fills a read-only account summary from a LoginDTO and app-wide values, then activates itself.
 * Each enable starts a coroutine that gives keyboard or remote focus to the close button.
 */
using System.Collections;
using com.ultimate.pelmerex.tv;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
    public class AccountInfoPanel : MonoBehaviour
    {
        [SerializeField] private Text _appVersionText;
        [SerializeField] private Text _macAddressText;
        [SerializeField] private Text _loginText;
        [SerializeField] private Text _packageNameText;
        [SerializeField] private Text _expirationDateText;
        [SerializeField] private Text _regionText;
        [SerializeField] private Button _closeButton;
        
        private void OnEnable()
        {
            StartCoroutine(HighlightButton());
        }

        /// <summary>
        /// The texts are written before SetActive(true), so they are already filled when OnEnable
        /// runs. loginDto must not be null.
        /// </summary>
        public void ShowPanel(LoginDTO loginDto)
        {
            var appVersion = Utils.GetAppVersion();
            _appVersionText.text = appVersion;
            _macAddressText.text = AuthUtils.GetMacAddress();
            _loginText.text = loginDto.Username;
            _packageNameText.text = loginDto.PackageName;
            _expirationDateText.text = loginDto.PackageExpires;
            _regionText.text = loginDto.Region;
            gameObject.SetActive(true);
        }

        private IEnumerator HighlightButton()
        {
            // Waiting until the end of the frame lets the newly enabled UI exist before the
            // EventSystem selection changes.
            yield return new WaitForEndOfFrame();
            EventSystem.current.SetSelectedGameObject(_closeButton.gameObject);
        }
    }
}
