// Stand-in for the Unity UI's graphics: Graphic, Text, Image (UnityEngine.UI), for running the game's scripts without Unity.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }

        // Nothing is drawn, so there is nothing to rebuild.
        public virtual void SetAllDirty() { }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";

        // A null text is stored as empty, as in Unity.
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }
}
