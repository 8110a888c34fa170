// Stand-in for UnityEngine.UI (Graphic, Image, Text, Slider): components that keep their values; nothing is
// drawn. Text measures itself: characters x fontSize / 2 wide, lines x fontSize high.
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get { return m_Override != null ? m_Override : sprite; } set { m_Override = value; } }
        Sprite m_Override;
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
        public int fontSize { get; set; } = 14;

        public virtual float preferredWidth
        {
            get
            {
                int longest = 0;
                // rich-text tags are not shown, so not measured
                foreach (var line in Regex.Replace(text ?? "", "</?(b|i|size|color|material)(=[^>]*)?>", "").Split('\n')) if (line.Length > longest) longest = line.Length;
                return longest * fontSize / 2f;
            }
        }

        public virtual float preferredHeight { get { return (text ?? "").Split('\n').Length * fontSize; } }
    }

    public class Slider : MonoBehaviour
    {
        public float value { get; set; }
    }
}
