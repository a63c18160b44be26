// Stand-in for TextMeshPro's TMP_Text and TextMeshProUGUI components (TMPro): they hold their text, nothing is drawn (engine stand-in written for this project, not Unity's code).
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_Text : Behaviour
    {
        [SerializeField] protected string m_text = "";

        public virtual string text { get => m_text; set => m_text = value; }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
