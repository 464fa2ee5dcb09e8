// Stands in for TextMesh Pro: TMP_Text and TextMeshProUGUI (text data, no rendering) and the sprite asset's sprite list.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft = 257, BottomLeft = 1025, BottomRight = 1028 }

    public abstract class TMP_Text : MaskableGraphic, IScreenItem
    {
        public string text = "";
        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;

        public string ScreenText => Text.Quote(text);
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_Sprite
    {
        public string name;
        public int unicode;
    }

    public class TMP_SpriteAsset : ScriptableObject
    {
        public List<TMP_Sprite> spriteInfoList = new List<TMP_Sprite>();
    }
}
