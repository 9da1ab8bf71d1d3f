// Stand-in for TextMeshPro (TMPro), written from the game's own calls: a UI text holding its string. Not
// TextMeshPro's code.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
    }
}
