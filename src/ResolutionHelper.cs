using System;
using System.Collections;
using System.Linq;
using com.ultimate.pelmerex.tv;
using UnityEngine;

public class ResolutionHelper : MonoBehaviour
{
    //Defined aspect ratio
    private const float TargetRatio = 1.7777778f;

    //Variables to hold the old resolution
    private Vector2Int _lastScreenSize;
    private Vector2Int _lastFixedSize;

    //Boolean that tells if the ratio is being enforced. (Prevents looping because changing resolution generates an update event that would attempt to enforce an aspect ration while we're already doing it.)
    private bool IsRatioBeingEnforced = false;
    private Vector2Int _largestResolution = Vector2Int.zero;

    void Start()
    {
        // Resizing only applies to standalone builds; elsewhere the component removes itself.
        if (!AppManager.IsStandalone)
        {
            Destroy(this);
            return;
        }

        _lastScreenSize = new Vector2Int(Screen.width, Screen.height);
        
        EnforceRatio();
        
        // Assumes Screen.resolutions is ascending and non-empty; Last() throws on an empty list.
        var largest = Screen.resolutions.Last();
        _largestResolution = new Vector2Int(largest.width, largest.height);
    }

    void Update()
    {
        var screenSize = new Vector2Int(Screen.width, Screen.height);
        // Fires only once the size is unchanged since last frame, meaning a resize drag has
        // settled, and is not the size we set ourselves.
        if (screenSize == _lastScreenSize && //If the current screen size is the same as the last screen size
            screenSize != _lastFixedSize &&  //and it's different than the last fixed screen size (this means the user is manually resizing the window)
            !IsRatioBeingEnforced //and we're not currently enforcing an aspect ratio
            && !Screen.fullScreen) //and we're not fullscreen
        {
            print($"Current screen size: {screenSize}");
            print($"Last screen size: {_lastScreenSize}");
            print($"Last fixed screen size: {_lastFixedSize}");
            EnforceRatio();
        }
        _lastScreenSize = screenSize;   //We keep track of the last resolution to know if the user is manually resizing the window.
        
    }

    /// <summary>
    /// If it's not going to fullscreen, sets the appropriate resolution to enforce the desired aspect ratio.
    /// </summary>
    void EnforceRatio()
    {
        if (Screen.fullScreen || IsRatioBeingEnforced)
        {
            return;
        }
        // Tolerance of 0.05 avoids resizing over rounding, e.g. 1366x768 gives 1.7786 and is left
        // alone.
        if (!(Mathf.Abs(Screen.width / (float)Screen.height - TargetRatio) < 0.05f))    //If the ratio is too far from the desired, then we force it
        {
            StartCoroutine(Resize());
        }
    }
    
    IEnumerator Resize()
    {
        // Clamped to at least 640x360 so the window never shrinks below a 16:9 minimum.
        var targetWidth = Math.Max(Screen.width, 640);
        var targetHeight = Math.Max(Screen.height, 360);
       
        var targetWidthForHeight = targetWidth;
        var targetHeightForWidth = targetHeight;
        
        // Whichever side the user changed drives the other: width 1000 gives height 563; if only
        // height changed, 500 gives width 889. If neither changed, the size is set unchanged.
        if (_lastFixedSize.x != targetWidth)
        {
            targetHeightForWidth = Mathf.RoundToInt(targetWidth / TargetRatio);
        }
        else if (_lastFixedSize.y != targetHeight)
        {
            targetWidthForHeight = Mathf.RoundToInt(targetHeight * TargetRatio);
        }

        // Reaching the largest supported width or height switches to fullscreen window mode
        // instead of a window that would overflow the display.
        var fullScreenMode = targetWidth == _largestResolution.x || targetHeight == _largestResolution.y
            ? FullScreenMode.FullScreenWindow
            : Screen.fullScreenMode;
        Screen.SetResolution(targetWidthForHeight, targetHeightForWidth, fullScreenMode);   //We set the resolution with the desired aspect ratio
        IsRatioBeingEnforced = true;    //Let everyone knows we're enforcing the ratio.
        // Screen.width/height update only after the change is applied, so the fixed size is read a
        // frame later.
        yield return new WaitForEndOfFrame();   //Wait for changes to take effect
        _lastFixedSize = new Vector2Int(Screen.width, Screen.height);   //Store the last fixed resolution size.
        IsRatioBeingEnforced = false;   //Let everyone know we're no longer enforcing a ratio, but that the user has not yet manually resized the window.
    }
}
