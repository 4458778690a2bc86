// A plain stand-in for the Unity engine's TextMeshPro texts (TMPro), not the engine: the text and
// colour are kept, nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text
    {
        public string text = "";
        public Color color;
    }

    public class TMP_InputField
    {
        public string text = "";
    }
}
