/*
 * InputField subclass that validates its text on every edit and shows any error in a separate
 * Text. Validate builds an error message from the field type and the text. ShowError or HideError
 * then sets both the error label and the IsValid flag, so IsValid reflects the last validation.
 * Messages use the placeholder's text as the field's display name.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv {
    public class ValidationInputField : InputField {
        [SerializeField]
        private Text _errorText;

        [SerializeField]
        private ValidationInputFieldType _fieldType;

        /// <summary>
        /// Starts false, so IsValid reports invalid until the first validation runs.
        /// </summary>
        private bool _isValid;

        private Text _fieldNameText;

        public Text ErrorText {
            get { return _errorText; }
            set { _errorText = value; }
        }

        public ValidationInputFieldType FieldType {
            get { return _fieldType; }
            set { _fieldType = value; }
        }

        public bool IsValid {
            get { return _isValid; }
        }

        private void Awake() {
            base.Awake();
            // Removes every onValueChanged listener, including any set in the Inspector, so
            // Validate is the only handler left on this event.
            onValueChanged.RemoveAllListeners();
            onValueChanged.AddListener(Validate);

            // GetErrorMessage reads this Text for every message, so the placeholder must carry a
            // Text component.
            _fieldNameText = placeholder.GetComponent<Text>();
        }

        public void ShowError(string message) {
            _errorText.text = message;
            _errorText.gameObject.SetActive(true);

            _isValid = false;
        }

        public void HideError() {
            _errorText.gameObject.SetActive(false);
            _errorText.text = "";

            _isValid = true;
        }

        /// <summary>
        /// Revalidates the current text, which also updates the visible error, and then returns the
        /// result.
        /// </summary>
        public bool IsInputValid() {
            Validate(text);
            return IsValid;
        }

        /// <summary>
        /// Only rewrites a message that is already visible; it neither shows nor hides the label
        /// and leaves IsValid unchanged.
        /// </summary>
        public void UpdateErrorMessage() {
            if (_errorText.gameObject.activeSelf) {
                _errorText.text = GetErrorMessage(text);
            }
        }

        private void Validate(string newText) {
            string error = GetErrorMessage(newText);

            if (!string.IsNullOrEmpty(error)) {
                ShowError(error);
            } else {
                HideError();
            }
        }

        private string GetErrorMessage(string textToValidate) {
            // Empty or null text fails for every field type, with the field name before the
            // required-field text; other failures put the invalid-field text first.
            if (string.IsNullOrEmpty(textToValidate)) {
                return string.Format("{0} {1}", _fieldNameText.text, StringConstants.ERROR_REQUIRED_FIELD);
            }

            switch (FieldType) {
                case ValidationInputFieldType.Username:
                    if (!ValidationUtils.IsUsernameValid(textToValidate))
                        return string.Format("{0} {1}", StringConstants.ERROR_INVALID_FIELD, _fieldNameText.text);
                    break;
                case ValidationInputFieldType.Email:
                    if (!ValidationUtils.IsEmailValid(textToValidate))
                        return string.Format("{0} {1}", StringConstants.ERROR_INVALID_FIELD, _fieldNameText.text);
                    break;
                case ValidationInputFieldType.ExpirationDate:
                    if (!ValidationUtils.IsExpDateValid(textToValidate))
                        return string.Format("{0} {1}", StringConstants.ERROR_INVALID_FIELD, _fieldNameText.text);
                    break;
                // Accepts text that passes either the email check or the username check.
                case ValidationInputFieldType.UsernameOrEmail:
                    if (!ValidationUtils.IsEmailValid(textToValidate) && !ValidationUtils.IsUsernameValid(textToValidate))
                        return string.Format("{0} {1}", StringConstants.ERROR_INVALID_FIELD, _fieldNameText.text);
                    break;
            }

            // Null means valid; field types not listed in the switch accept any non-empty text.
            return null;
        }
    }
}
