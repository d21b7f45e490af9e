// Stand-in for TextMeshPro (TMPro): a UI text component that holds its text, size and font; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";

        public float fontSize { get; set; } = 36f;

        public TMP_FontAsset font { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
