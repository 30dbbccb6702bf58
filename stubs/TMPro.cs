// Stand-in for TextMeshPro, the Unity text renderer package (not the real package): text
// objects that hold what they are given; nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public enum TextAlignmentOptions { Center }

    public class TMP_Text : Component
    {
        public string text = "";
        public float fontSize = 36;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text
    {
        public Color32 color;
        public TextAlignmentOptions alignment;
    }
}
