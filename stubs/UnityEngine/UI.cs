// Stand-in for UnityEngine.UI: the widgets hold their values; nothing is drawn. The host's `show`
// command prints Text and InputField contents, and `set` types into an InputField.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public Sprite overrideSprite;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable { }

    public class Toggle : Selectable
    {
        public bool isOn;
    }

    public class Slider : Selectable
    {
        public float minValue;
        public float maxValue = 1f;
        float m_value;
        public float value { get => m_value; set => m_value = Mathf.Clamp(value, minValue, maxValue); }
    }

    /// <summary>The typed text lives in the child "Text" (as the game reads it) and in text.</summary>
    public class InputField : Selectable
    {
        string m_text = "";
        public string text
        {
            get => m_text;
            set { m_text = value ?? ""; transform.Find("Text").GetComponent<Text>().text = m_text; }
        }
    }
}
