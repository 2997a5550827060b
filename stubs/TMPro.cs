// A plain stand-in for TextMeshPro (TMPro), written for this project: a text that keeps its string
// and colour and draws nothing.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : Component
    {
        public string text = "";
        public Color color = new Color(1f, 1f, 1f, 1f);
    }
}
