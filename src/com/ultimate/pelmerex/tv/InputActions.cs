/*
 * Defines the InControl action set the app reads for navigation and commands. There are four
 * direction actions fed by keyboard arrows, the d-pad and the left stick, four controller-only
 * direction actions without keyboard keys, and five command actions on controller buttons. The
 * constructor must create each group of actions before its Init method attaches bindings, because
 * the Init methods dereference the readonly fields, and those can only be assigned in the
 * constructor. All eight direction actions share the same press threshold and repeat timing.
 */
using InControl;


namespace com.ultimate.pelmerex.tv
{
    public class InputActions : PlayerActionSet
    {
        public readonly PlayerAction Left;
        public readonly PlayerAction Right;
        public readonly PlayerAction Up;
        public readonly PlayerAction Down;

        public readonly PlayerAction GamepadLeft;
        public readonly PlayerAction GamepadRight;
        public readonly PlayerAction GamepadUp;
        public readonly PlayerAction GamepadDown;

        public readonly PlayerAction Menu;
        public readonly PlayerAction CapsLock;
        public readonly PlayerAction Backspace;
        public readonly PlayerAction Submit;
        public readonly PlayerAction Back;

        public InputActions()
        {
            Left = CreatePlayerAction("Arrow Left");
            Right = CreatePlayerAction("Arrow Right");
            Up = CreatePlayerAction("Arrow Up");
            Down = CreatePlayerAction("Arrow Down");
            // Bindings are added only after all four arrow actions exist, since InitArrowActions
            // uses every one of them.
            InitArrowActions();

            GamepadLeft = CreatePlayerAction("Gamepad Left");
            GamepadRight = CreatePlayerAction("Gamepad Right");
            GamepadUp = CreatePlayerAction("Gamepad Up");
            GamepadDown = CreatePlayerAction("Gamepad Down");
            InitGamepadActions();
            
            Submit = CreatePlayerAction("Submit");
            Back = CreatePlayerAction("Back");
            Menu = CreatePlayerAction("Menu");
            CapsLock = CreatePlayerAction("CapsLock");
            Backspace = CreatePlayerAction("Backspace");
            InitCommandActions();
        }

        private void InitArrowActions()
        {
            // Configure defaults
            Left.AddDefaultBinding(Key.LeftArrow);
            // Together with the keyboard arrow above, the d-pad and the left stick give this
            // action three sources, and any one of them triggers it.
            Left.AddDefaultBinding(InputControlType.DPadLeft);
            Left.AddDefaultBinding(InputControlType.LeftStickLeft);
            SetThresholdAndRepeatDelays(Left);

            Right.AddDefaultBinding(Key.RightArrow);
            Right.AddDefaultBinding(InputControlType.DPadRight);
            Right.AddDefaultBinding(InputControlType.LeftStickRight);
            SetThresholdAndRepeatDelays(Right);

            Up.AddDefaultBinding(Key.UpArrow);
            Up.AddDefaultBinding(InputControlType.DPadUp);
            Up.AddDefaultBinding(InputControlType.LeftStickUp);
            SetThresholdAndRepeatDelays(Up);

            Down.AddDefaultBinding(Key.DownArrow);
            Down.AddDefaultBinding(InputControlType.DPadDown);
            Down.AddDefaultBinding(InputControlType.LeftStickDown);
            SetThresholdAndRepeatDelays(Down);
        }

        /// <summary>
        /// These use the same d-pad and stick pairs as the arrow actions but no keyboard keys, so
        /// they fire only from a controller.
        /// </summary>
        private void InitGamepadActions()
        {
            // Configure defaults
            GamepadLeft.AddDefaultBinding(InputControlType.DPadLeft);
            GamepadLeft.AddDefaultBinding(InputControlType.LeftStickLeft);
            SetThresholdAndRepeatDelays(GamepadLeft);

            GamepadRight.AddDefaultBinding(InputControlType.DPadRight);
            GamepadRight.AddDefaultBinding(InputControlType.LeftStickRight);
            SetThresholdAndRepeatDelays(GamepadRight);

            GamepadUp.AddDefaultBinding(InputControlType.DPadUp);
            GamepadUp.AddDefaultBinding(InputControlType.LeftStickUp);
            SetThresholdAndRepeatDelays(GamepadUp);

            GamepadDown.AddDefaultBinding(InputControlType.DPadDown);
            GamepadDown.AddDefaultBinding(InputControlType.LeftStickDown);
            SetThresholdAndRepeatDelays(GamepadDown);
        }

        /// <summary>
        /// An analog value must pass 0.5 before the action counts as pressed, so a slightly tilted
        /// stick does not register. Holding the input repeats it after 0.8 seconds and then every
        /// 0.2 seconds, so a held press fires at 0, 0.8, 1.0, 1.2 seconds and so on.
        /// </summary>
        private static void SetThresholdAndRepeatDelays(OneAxisInputControl action)
        {
            // Configure action defaults
            action.StateThreshold = 0.5f;
            action.FirstRepeatDelay = 0.8f;
            action.RepeatDelay = 0.2f;
        }

        /// <summary>
        /// Each command action gets exactly one controller button, and no keyboard key is bound to
        /// them in this set.
        /// </summary>
        private void InitCommandActions()
        {
            Submit.AddDefaultBinding(InputControlType.Action1);
            Back.AddDefaultBinding(InputControlType.Action2);
            Menu.AddDefaultBinding(InputControlType.Action4);
            
            CapsLock.AddDefaultBinding(InputControlType.RightStickButton);
            Backspace.AddDefaultBinding(InputControlType.Action3);
        }
    }
}
