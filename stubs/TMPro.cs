// Stand-in for TextMeshPro, which no registry here serves: its UI text component, a component with a text.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text { get; set; } = "";
    }
}
