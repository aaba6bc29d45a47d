// Stand-in for TextMesh Pro's UI label (TMPro.TextMeshProUGUI): its text, colour and enabled
// state; nothing is drawn.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = string.Empty;
    }
}
