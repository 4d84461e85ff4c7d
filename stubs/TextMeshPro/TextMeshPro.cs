// Stands in for TextMeshPro (TMPro): a UI text that holds its string.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text { get; set; } = "";
    }
}
