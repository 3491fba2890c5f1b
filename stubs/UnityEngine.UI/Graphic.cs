// Stand-in for Unity's UnityEngine.UI graphics: Graphic (color), Text (text) and Image (sprite, fillAmount).
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        string m_Text = string.Empty;

        public string text
        {
            get { return m_Text; }
            // Unlike Unity, setting text here schedules no mesh rebuild, though null still becomes
            // empty.
            set { m_Text = value ?? string.Empty; }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        float m_FillAmount = 1f;

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }
}
