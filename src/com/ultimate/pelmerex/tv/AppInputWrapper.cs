/*
 * Turns keyboard, remote and InControl gamepad input into per-frame boolean queries for the rest
 * of the UI. In Update it also sends gamepad moves, submits and back presses to the Unity
 * EventSystem's current selection. Most queries return false while the application CanvasGroup is
 * not interactable; DisableInput and EnableInput switch that gate and save and restore the
 * selected object around it. Channel up, channel down and the red key arrive as strings through
 * OnKeyDown and set one-frame flags that UpArrow, DownArrow and Menu read; LateUpdate clears them.
 * Back also quits the application when AllowExitToHome is set and no loading overlay is visible.
 */
using InControl;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;

namespace com.ultimate.pelmerex.tv
{
    public class AppInputWrapper : Singleton<AppInputWrapper>
    {
        /// <summary>
        /// Cast key code checked alongside Space, KeypadEnter, Return and joystick button 0 in
        /// SubmitDown and SubmitUp.
        /// </summary>
        private const KeyCode KEYBOARD_RETURN = (KeyCode) 10;

        public bool IsProgRedPressed => _isProgRedPressed;

        [Header("CanvasGroup")]
        [SerializeField] private CanvasGroup _applicationCanvasGroup;

        private static bool _allowExitToHome;

        /// <summary>
        /// Created with the component and released in OnDestroy; every InControl-based query below
        /// reads its actions.
        /// </summary>
        private readonly InputActions _inputActions = new InputActions();
        private EventSystem _eventSystem;
        /// <summary>
        /// Reused for every gamepad move; Reset clears its used state before each dispatch. Its
        /// selectedObject reads the EventSystem's current selection, so moves, submits and cancels
        /// all go to whatever is selected at that moment.
        /// </summary>
        private AxisEventData _currentAxis;
        private GameObject _lastSelectedGameObject;
        private bool _isChannelUpPressed;
        private bool _isChannelDownPressed;
        private bool _isProgRedPressed;
        public static bool IsTouchSupported { get; private set; }

        /// <summary>
        /// Static, so the setting is shared by every instance and read in Update; each set is
        /// logged under the Input tag, even when the value does not change.
        /// </summary>
        public static bool AllowExitToHome
        {
            get => _allowExitToHome;
            set
            {
                Debug.LogDetailsFormat("Input", "Allow exit to home: {0}", value);
                _allowExitToHome = value;
            }
        }

        /// <summary>
        /// Arrow queries count both the first press and InControl's auto-repeat, so holding a
        /// direction keeps returning true on repeat frames; Up and Down also accept the one-frame
        /// channel flags.
        /// </summary>
        public bool LeftArrow => _applicationCanvasGroup.interactable && (_inputActions.Left.WasPressed || _inputActions.Left.WasRepeated);
        public bool RightArrow => _applicationCanvasGroup.interactable && (_inputActions.Right.WasPressed || _inputActions.Right.WasRepeated);
        public bool UpArrow => _applicationCanvasGroup.interactable && (_inputActions.Up.WasPressed || _inputActions.Up.WasRepeated || _isChannelUpPressed);
        public bool DownArrow => _applicationCanvasGroup.interactable && (_inputActions.Down.WasPressed || _inputActions.Down.WasRepeated || _isChannelDownPressed);
        public bool AnyArrow => LeftArrow || RightArrow || UpArrow || DownArrow;
        /// <summary>
        /// SubmitDown, SubmitUp and Back are not gated by the CanvasGroup, so they still report
        /// while input is disabled.
        /// </summary>
        public bool SubmitDown => Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KEYBOARD_RETURN) || Input.GetKeyDown(KeyCode.JoystickButton0) || _inputActions.Submit.WasPressed;
        public bool SubmitUp => Input.GetKeyUp(KeyCode.Space) || Input.GetKeyUp(KeyCode.KeypadEnter) || Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KEYBOARD_RETURN) || Input.GetKeyUp(KeyCode.JoystickButton0) || _inputActions.Submit.WasReleased;
        public bool Back => Input.GetKeyDown(KeyCode.Escape) || _inputActions.Back.WasPressed;
        /// <summary>
        /// Menu also fires on either Control key and on the red key flag.
        /// </summary>
        public bool Menu => _applicationCanvasGroup.interactable && (Input.GetKeyDown(KeyCode.Menu) || Input.GetKeyDown(KeyCode.RightControl) || Input.GetKeyDown(KeyCode.LeftControl) || _inputActions.Menu.WasPressed || _isProgRedPressed);
        public bool ShiftDown => _applicationCanvasGroup.interactable && (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift));
        public bool ShiftUp => _applicationCanvasGroup.interactable && (Input.GetKeyUp(KeyCode.LeftShift) || Input.GetKeyUp(KeyCode.RightShift));
        public bool CapsLock => _applicationCanvasGroup.interactable && (Input.GetKeyDown(KeyCode.CapsLock) || _inputActions.CapsLock.WasPressed);
        public bool Backspace => _applicationCanvasGroup.interactable && (Input.GetKeyDown(KeyCode.Backspace) || _inputActions.Backspace.WasPressed);

        /// <summary>
        /// Gamepad directions are private because Update turns them into EventSystem move events
        /// instead of exposing them.
        /// </summary>
        private bool GamepadLeft => _applicationCanvasGroup.interactable && (_inputActions.GamepadLeft.WasPressed || _inputActions.GamepadLeft.WasRepeated);
        private bool GamepadRight => _applicationCanvasGroup.interactable && (_inputActions.GamepadRight.WasPressed || _inputActions.GamepadRight.WasRepeated);
        private bool GamepadUp => _applicationCanvasGroup.interactable && (_inputActions.GamepadUp.WasPressed || _inputActions.GamepadUp.WasRepeated);
        private bool GamepadDown => _applicationCanvasGroup.interactable && (_inputActions.GamepadDown.WasPressed || _inputActions.GamepadDown.WasRepeated);

        #region MonoBehaviour

        // Start is called before the first frame update
        private void Start()
        {
            _eventSystem = EventSystem.current;
            _currentAxis = new AxisEventData(_eventSystem);
        }

        // Update is called once per frame
        private void Update()
        {
            // Back is checked before the active-device test, so quitting works even when no
            // InControl device is active.
            if (AllowExitToHome && Back && !AppManager.IsLoadingOverlayVisible())
            {
                Application.Quit();
            }

            // IsTouchScreenKeyboardVisible returns false, so only an inactive InControl device
            // stops the event dispatch below.
            if (!InputManager.ActiveDevice.IsActive || IsTouchScreenKeyboardVisible())
            {
                return;
            }

            // The else-if chain sends at most one move per frame, with priority Left, Right, Up,
            // Down; for example, Left and Up together yield only a Left move.
            if (GamepadLeft)
            {
                _currentAxis.Reset();
                _currentAxis.moveDir = MoveDirection.Left;
                ExecuteEvents.Execute(_currentAxis.selectedObject, _currentAxis, ExecuteEvents.moveHandler);
            }
            else if (GamepadRight)
            {
                _currentAxis.Reset();
                _currentAxis.moveDir = MoveDirection.Right;
                ExecuteEvents.Execute(_currentAxis.selectedObject, _currentAxis, ExecuteEvents.moveHandler);
            }
            else if (GamepadUp)
            {
                _currentAxis.Reset();
                _currentAxis.moveDir = MoveDirection.Up;
                ExecuteEvents.Execute(_currentAxis.selectedObject, _currentAxis, ExecuteEvents.moveHandler);
            }
            else if (GamepadDown)
            {
                _currentAxis.Reset();
                _currentAxis.moveDir = MoveDirection.Down;
                ExecuteEvents.Execute(_currentAxis.selectedObject, _currentAxis, ExecuteEvents.moveHandler);
            }

            if (SubmitDown)
            {
                var baseEventData = new BaseEventData(_eventSystem);
                ExecuteEvents.Execute(_currentAxis.selectedObject, baseEventData, ExecuteEvents.submitHandler);
            }

            // The same Back press that may quit above is also sent as a cancel event to the
            // current selection.
            if (Back)
            {
                var cancelEventData = new BaseEventData(_eventSystem);
                ExecuteEvents.Execute(_currentAxis.selectedObject, cancelEventData, ExecuteEvents.cancelHandler);
            }
        }

        /// <summary>
        /// Runs after every Update in the frame, so a flag set by OnKeyDown is visible to UpArrow,
        /// DownArrow and Menu for one frame and then cleared.
        /// </summary>
        private void LateUpdate()
        {
            _isChannelDownPressed = false;
            _isChannelUpPressed = false;
            _isProgRedPressed = false;
        }

        private void OnDestroy()
        {
            _inputActions.Destroy();
        }

        #endregion

        /// <summary>
        /// Input.inputString holds the characters typed this frame, and the string is returned only
        /// when it parses as an int: "7" gives "7", "7a" or no typing gives "", and two digits
        /// typed in one frame give "12".
        /// </summary>
        public static string GetNumberKeyDown()
        {
            var value = "";

            if (int.TryParse(Input.inputString, out _))
                value = Input.inputString;

            return value;
        }

        /// <summary>
        /// A true argument forces touch support on. With the default false, the value is recomputed
        /// from whether any touch is present this frame, so it can turn off again.
        /// </summary>
        public static void UpdateTouchSupported(bool value = false)
        {
            IsTouchSupported = value || Input.touchCount > 0;
        }

        public bool GetKeyDown(KeyCode keyCode)
        {
            return _applicationCanvasGroup.interactable && Input.GetKeyDown(keyCode);
        }

        public bool GetKeyUp(KeyCode keyCode)
        {
            return _applicationCanvasGroup.interactable && Input.GetKeyUp(keyCode);
        }

        public bool AnyKeyDown()
        {
            return _applicationCanvasGroup.interactable && Input.anyKeyDown;
        }

        /// <summary>
        /// Restores the selection saved by DisableInput; if nothing was saved, the current
        /// selection is left as it is.
        /// </summary>
        public void EnableInput()
        {
            _applicationCanvasGroup.interactable = true;
            if (_lastSelectedGameObject != null)
                _eventSystem.SetSelectedGameObject(_lastSelectedGameObject);
        }

        /// <summary>
        /// Saves the current selection before gating so that a later EnableInput can put focus
        /// back; calling this twice overwrites the saved object with whatever is selected at the
        /// second call.
        /// </summary>
        public void DisableInput()
        {
            _lastSelectedGameObject = _eventSystem.currentSelectedGameObject;
            _applicationCanvasGroup.interactable = false;
        }

        public bool IsTouchScreenKeyboardVisible()
        {
            return false;
        }

        #region Hero

        /// <summary>
        /// Receives key codes as strings. Only the three listed codes set flags; any other string
        /// is ignored, and the flags stay set until LateUpdate.
        /// </summary>
        [UsedImplicitly]
        private void OnKeyDown(string keycode)
        {
            switch (keycode)
            {
                case "166":
                {
                    _isChannelUpPressed = true;
                    break;
                }
                case "167":
                {
                    _isChannelDownPressed = true;
                    break;
                }
                case "183":
                {
                    _isProgRedPressed = true;
                    break;
                }
            }
        }

        #endregion
    }
}
