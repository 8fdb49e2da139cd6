// Stands in for TextMesh Pro's UI text (TMPro.TextMeshProUGUI): it only keeps its text.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
    }
}
