using BestHTTP;
using UnityEngine;

namespace com.ultimate.pelmerex.tv
{
    public class CreateAccountPanel : MonoBehaviour
    {
        [Space]
        [Header("Dialogs")]
        [SerializeField] private ShowMessageDialog _showMessageDialog;
        [SerializeField] private GameObject _loadingDialog;

        private HTTPRequest _addUserHttpRequest;
        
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

        private bool IsDialogVisible()
        {
            return _showMessageDialog.gameObject.activeSelf ||
                   _loadingDialog.gameObject.activeSelf ||
                   AppManager.IsLoadingOverlayVisible();
        }
    }
}
