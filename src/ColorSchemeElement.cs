/*
 * Tints the UI component on this object with the scheme's main color once, at Start. Components
 * are tried in a fixed priority order and only the first one found is changed, so an object with
 * both Text and Image gets only its Text tinted.
 */
using com.ultimate.pelmerex.tv;
using UnityEngine;
using UnityEngine.UI;

public class ColorSchemeElement : MonoBehaviour
{
    private void Start()
    {
        var color = ColorSchemeManager.Instance.MainColor;
        if (TryGetComponent(out Text text))
        {
            // Keeps the component's own alpha so only the hue changes; Image and RawImage below
            // follow the same pattern.
            color.a = text.color.a;
            text.color = color; 
            return;
        }
        if (TryGetComponent(out ChannelItem channelItem)) { channelItem.SetDeselectedTextColor(color); return; }
        if (TryGetComponent(out GroupItem groupItem)) { groupItem.SetDeselectedTextColor(color); return; }
        if (TryGetComponent(out EpgItem epgItem)) { epgItem.SetSelectedBackgroundColor(color); return; }
        if (TryGetComponent(out ButtonTextSelector buttonTextSelector)) { buttonTextSelector.SetMainColor(color); return; }
        if (TryGetComponent(out SelectableImageColor imageColor)) { imageColor.SetColors(color); return; }
        if (TryGetComponent(out Button button))
        {
            // Apply to button
            var colors = button.colors;
            // Remember the current alphas we don't want to change.
            color.a = colors.normalColor.a;
            colors.normalColor = color;
            color.a = colors.highlightedColor.a;
            colors.highlightedColor = color;
            color.a = colors.pressedColor.a;
            colors.pressedColor = color;
            // ColorBlock is a struct, so the edited copy must be assigned back; disabled and
            // selected colors stay unchanged.
            button.colors = colors;
            return;
        }
        if (TryGetComponent(out Image image))
        {
            color.a = image.color.a;
            image.color = color; 
            return;
        }
        if(TryGetComponent(out RawImage rawImage))
        {
            color.a = rawImage.color.a;
            rawImage.color = color; 
        }
    }
}
