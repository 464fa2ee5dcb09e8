/*
 * Update prompt filled from an ApplicationDTO: ShowPanel sets the title, starts a download of the
 * thumbnail into the logo image and activates the panel. Both buttons close it after 0.1 s, and
 * disabling the panel aborts a thumbnail download still in flight.
 */
using System;
using System.Collections;
using BestHTTP;
using Network.API.Dto.Response;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Texture = UnityEngine.Texture;

namespace com.ultimate.pelmerex.tv
{
    public class UpdateAppDialog : MonoBehaviour
    {
        [Header("Event System")]
        [SerializeField] private GameObject _selectOnEnable;

        [Space]
        [Header("UI")]
        [SerializeField] private Text _titleText;
        [SerializeField] private RawImage _logoImage;

        /// <summary>
        /// Kept so OnDisable can abort the download.
        /// </summary>
        private HTTPRequest _loadImageHttpRequest;
        private ApplicationDTO _applicationDto;

        #region MonoBehaviour

        private void OnEnable()
        {
            StartCoroutine(nameof(HighlightSelection));
        }

        private void OnDisable()
        {
            Utils.AbortRequest(_loadImageHttpRequest);
        }

        #endregion

        public void ShowPanel(ApplicationDTO application)
        {
            _applicationDto = application;
            _titleText.text = _applicationDto.Title;
            // new Uri throws UriFormatException if Thumbnail is not an absolute URI; the request
            // is sent before the panel is activated.
            _loadImageHttpRequest = new HTTPRequest(new Uri(_applicationDto.Thumbnail),
                (request, response) =>
                {
                    // A null response or a non-success status leaves the logo's current texture
                    // unchanged.
                    if (response == null) return;
                    if (!response.IsSuccess) return;

                    _logoImage.texture = response.DataAsTexture2D;
                }).Send();

            gameObject.SetActive(true);
        }

        /// <summary>
        /// Closes after 0.1 s, as Cancel does.
        /// </summary>
        public void OnUpdateClick()
        {
            Invoke(nameof(CloseDialog), 0.1f);
        }

        public void OnCancelClick()
        {
            Invoke(nameof(CloseDialog), 0.1f);
        }

        private void CloseDialog()
        {
            gameObject.SetActive(false);
        }

        private IEnumerator HighlightSelection()
        {
            // The selection waits for the end of the enabling frame, as in the other dialogs.
            yield return new WaitForEndOfFrame();
            EventSystem.current.SetSelectedGameObject(_selectOnEnable);
        }
    }
}
