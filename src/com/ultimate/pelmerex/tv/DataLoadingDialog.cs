/*
 * Holds the loading panel's text; callers activate or hide the GameObject themselves and set the
 * message through SetMessage.
 */
using BestHTTP;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
    public class DataLoadingDialog : MonoBehaviour
    {
        [Header("UI")]
        [SerializeField] private Text _message;

        public void SetMessage(string message)
        {
            _message.text = message;
        }
    }
}
