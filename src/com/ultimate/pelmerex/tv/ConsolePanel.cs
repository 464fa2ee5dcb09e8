/*
 * An on-screen text console, toggled with F1, that writes typed characters straight into a Text
 * component and handles the editing keys itself. F1 cycles through three states. While the console
 * is interactable, the app's input wrapper is disabled so keystrokes do not also drive navigation.
 * Backspace deletes one character at once and then keeps deleting while held. Return and Delete
 * start a coroutine that adjusts the rect sizes.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
    public class ConsolePanel : MonoBehaviour
    {
        /// <summary>
        /// F1 steps Invisible to Interactable to Visible and back to Invisible, so the console is
        /// drawn in the last two states.
        /// </summary>
        private enum ConsoleState
        {
            Invisible,
            Visible,
            Interactable
        }


        [Header("UI")]
        [SerializeField] private Text _consoleText;
        [SerializeField] private Image _consoleImage;

        [Space]
        [Header("Colors")]
        [SerializeField] private Color _colorInteractable;
        [SerializeField] private Color _colorDisabled;
        
        private ConsoleState _consoleState;

        private void Start()
        {
            _consoleState = ConsoleState.Invisible;
        }

        private void Update()
        {
            // F1 is checked first and returns early, so the toggle key itself is never added to
            // the text.
            if (Input.GetKeyDown(KeyCode.F1))
            {
                ChangeState();
                return;
            }
            
            if (_consoleState == ConsoleState.Interactable && Input.anyKeyDown)
            {
                if (Input.GetKeyDown(KeyCode.Backspace))
                {
                    RemoveLastCharacter();
                    StartCoroutine(BackspaceCourutine());
                    return;
                }
                
                if (Input.GetKeyDown(KeyCode.Return))
                {
                    _consoleText.text += "\n\r";
                    StartCoroutine(CallResizeCourutine());
                    return;
                }
                
                if (Input.GetKeyDown(KeyCode.Delete))
                {
                    _consoleText.text = "";
                    StartCoroutine(CallResizeCourutine());
                    return;
                }
                
                if (Input.GetKeyDown(KeyCode.Tab))
                {
                    _consoleText.text += "    ";
                    return;
                }
                
                // Input.inputString holds only the characters typed this frame, so keys with no
                // character, such as arrows, add nothing.
                _consoleText.text += Input.inputString;
            }
        }

        private void ChangeState()
        {
            switch (_consoleState)
            {
                case ConsoleState.Invisible:
                    // Together with EnableInput in the Interactable case, this keeps app input
                    // disabled exactly while typing goes into the console.
                    Singleton<AppInputWrapper>.Instance.DisableInput();
                    _consoleImage.gameObject.SetActive(true);
                    _consoleImage.color = _colorInteractable;
                    _consoleState = ConsoleState.Interactable;
                    break;
                
                case ConsoleState.Visible:
                    _consoleImage.gameObject.SetActive(false);
                    _consoleState = ConsoleState.Invisible;
                    break;
                
                case ConsoleState.Interactable:
                    Singleton<AppInputWrapper>.Instance.EnableInput();
                    _consoleImage.color = _colorDisabled;
                    _consoleState = ConsoleState.Visible;
                    break;
                
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        private IEnumerator BackspaceCourutine()
        {
            // Update already removed one character. After a 0.5 s hold, this loop removes one more
            // every 0.05 s, about 20 per second, until the key is released.
            yield return new WaitForSeconds(0.5f);
            while (Input.GetKey(KeyCode.Backspace))
            {
                RemoveLastCharacter();
                yield return new WaitForSeconds(0.05f);
            }
        }
        
        private void RemoveLastCharacter()
        {
            var text = _consoleText.text;
            // Keeps Remove from being called with index -1 when the text is empty.
            if (text.Length == 0)
            {
                return;
            }
            _consoleText.text = text.Remove(text.Length - 1, 1);
        }
        
        private IEnumerator CallResizeCourutine()
        {
            yield return new WaitForEndOfFrame();
            // Vector2.down is (0, -1). Each call therefore makes the text rect, and one frame
            // later the image rect, one unit shorter.
            _consoleText.rectTransform.sizeDelta += Vector2.down;
            yield return new WaitForEndOfFrame();
            _consoleImage.rectTransform.sizeDelta += Vector2.down;
        }
    }
}
