// Stand-in for the TextMesh Pro package (TMPro): a label and an input field that hold their text.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text;
    }

    public class TMP_InputField : MonoBehaviour
    {
        public string text;
    }
}
