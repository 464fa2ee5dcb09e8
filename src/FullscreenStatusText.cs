/*
 * Shows whether the app is fullscreen as TRUE or FALSE, polling Screen.fullScreen every frame and
 * rewriting the text only when the value changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class FullscreenStatusText : MonoBehaviour
{
    private Text _targetText;
    private bool _lastFullScreenStatus;
    
    private Text TargetText
    {
        get
        {
            // Fetches the required Text once and reuses it, fetching again only if the cached
            // reference is null or destroyed.
            if (!_targetText)
            {
                _targetText = GetComponent<Text>();
            }
            return _targetText;
        }
    }

    private void Start()
    {
        _lastFullScreenStatus = Screen.fullScreen;
        TargetText.text = _lastFullScreenStatus.ToString().ToUpper();
    }

    private void Update()
    {
        bool currentFullScreen = Screen.fullScreen;
        if(currentFullScreen == _lastFullScreenStatus)
        {
            return;
        }
        
        TargetText.text = currentFullScreen.ToString().ToUpper();
        _lastFullScreenStatus = currentFullScreen;
    }
}
