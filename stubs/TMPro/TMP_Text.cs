// Stand-in for TextMeshPro's text components: TMP_Text (a MaskableGraphic, as in TextMeshPro) and
// TextMeshProUGUI (canvas text), with the text the scripts set.
// Nothing is laid out or drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";

        public virtual string text
        {
            get => m_text;
            set => m_text = value ?? "";
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
