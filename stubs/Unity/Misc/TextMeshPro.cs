// Stand-in for TextMeshPro's TextMeshProUGUI component (TMPro): it holds its text, nothing is drawn (engine stand-in written for this project, not Unity's code).
namespace TMPro;

public class TextMeshProUGUI : UnityEngine.Behaviour
{
    public string text = "";
}
