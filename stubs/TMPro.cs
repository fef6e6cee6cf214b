// Stand-in for TextMesh Pro (TMPro): text components that hold their text, colour, spacing and
// sorting order; nothing is drawn.
using UnityEngine;

namespace TMPro {
    public class TMP_Text : MonoBehaviour {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public float characterSpacing { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text {
        public int sortingOrder { get; set; }
    }
}
