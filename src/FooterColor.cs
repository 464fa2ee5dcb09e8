/*
 * Tints every listed image white while a cast connection is active, and otherwise with the
 * scheme's main color.
 */
using UnityEngine;
using UnityEngine.UI;

public class FooterColor: MonoBehaviour
{
    [SerializeField] private Image[] buttonImages;

    public void SetButtonColors(bool isCastConnected)
    {
        var color = isCastConnected ? Color.white : ColorSchemeManager.Instance.MainColor;
        foreach (var buttonImage in buttonImages)
        {
            buttonImage.color = color;
        }
    }
}
