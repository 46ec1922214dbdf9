// Stand-in for TMPro.TextMeshProUGUI: a UI text.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        public string text = "";
    }
}
