// Stand-in for TextMesh Pro (TextMeshProUGUI, TMP_ColorGradient): plain state, nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_ColorGradient : Object
    {
    }

    public class TextMeshProUGUI : MaskableGraphic
    {
        public string text = "";
        public TMP_ColorGradient colorGradientPreset;
    }
}
