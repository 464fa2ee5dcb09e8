/*
 * Lets the user invite a friend by e-mail and shows the free days earned. Opening the panel clears
 * its texts, asks the server for the days and selects the e-mail field. Invite checks the address
 * and sends one invite request, replacing any pending one. Both requests are aborted when the
 * panel is hidden, and Back closes it through MainNavigation.
 */
using System.Collections;
using BestHTTP;
using Network.API;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv.Panel.InviteFriends
{
    /// <summary>
    /// Shows the free days earned by invitations and invites a friend by e-mail.
    /// </summary>
    public class InviteFriendsPanel : MonoBehaviour
    {
        [SerializeField] private Text _daysText;
        [SerializeField] private InputField _emailInputField;
        [SerializeField] private Text _messageText;

        private HTTPRequest _daysRequest;
        private HTTPRequest _inviteRequest;

        private void OnEnable()
        {
            _daysText.text = "";
            _messageText.text = "";
            _emailInputField.text = "";
            // The days are asked for again on each opening; a server answer that is not valid
            // shows its ErrorMessage, and a failed request shows its message, both in the days
            // text.
            _daysRequest = PelmerexAPI.GetInviteFriendDays(
                data => _daysText.text = data.IsValid ? string.Format(StringConstants.INVITE_FRIENDS_DAYS, data.Days) : data.ErrorMessage,
                (code, message) => _daysText.text = message);
            // The field is selected only after the frame ends, through a coroutine.
            StartCoroutine(SelectEmailField());
        }

        private void Update()
        {
            if (Singleton<AppInputWrapper>.Instance.Back)
            {
                Close();
            }
        }

        private void OnDisable()
        {
            // Hiding the panel stops both requests, whether they finished or not.
            Utils.AbortRequest(_daysRequest);
            Utils.AbortRequest(_inviteRequest);
        }

        public void Invite()
        {
            var email = _emailInputField.text;
            // An invalid address shows "Invalid e-mail" and sends nothing.
            if (!ValidationUtils.IsEmailValid(email))
            {
                _messageText.text = StringConstants.ERROR_INVALID_FIELD + " e-mail";
                return;
            }
            // Any earlier invite still running is aborted, so only the latest request's answer
            // reaches the message text.
            Utils.AbortRequest(_inviteRequest);
            _messageText.text = "";
            _inviteRequest = PelmerexAPI.GetInviteFriend(email,
                data => _messageText.text = data.IsValid ? data.Message : data.ErrorMessage,
                (code, message) => _messageText.text = message);
        }

        public void Close()
        {
            Singleton<MainNavigation>.Instance.CloseInviteFriendsPanel();
        }

        private IEnumerator SelectEmailField()
        {
            yield return new WaitForEndOfFrame();
            EventSystem.current.SetSelectedGameObject(_emailInputField.gameObject);
        }
    }
}
