// Stands in for UnityEngine.UI's graphics: Graphic, MaskableGraphic, Text, Image, RawImage (data only, no drawing).
using UnityEngine.EventSystems;
using UnityStandIn;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform => (RectTransform)transform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic, IScreenItem
    {
        public string text = "";
        public int fontSize = 14;

        public string ScreenText => Quote(text);

        internal static string Quote(string s) => "\"" + (s ?? "").Replace("\r", "").Replace("\n", "\\n") + "\"";
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public class RawImage : MaskableGraphic, IScreenItem
    {
        public Texture texture;

        public string ScreenText => texture != null ? "[image]" : null;
    }
}
