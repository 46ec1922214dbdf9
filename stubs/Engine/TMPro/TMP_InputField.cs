// Stand-in for TMPro.TMP_InputField: a UI text input.
using UnityEngine;

namespace TMPro
{
    public class TMP_InputField : Component
    {
        public string text = "";
    }
}
