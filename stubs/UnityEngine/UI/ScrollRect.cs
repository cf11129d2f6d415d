// Stand-in for the Unity UI's ScrollRect (UnityEngine.UI), for running the game's scripts without Unity.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Keeps the scroll state; 0 is the bottom (left) end, 1 the top (right) end. Starts at the top.
    public class ScrollRect : UIBehaviour
    {
        public Vector2 velocity;
        public Vector2 normalizedPosition = new Vector2(0f, 1f);

        public float verticalNormalizedPosition
        {
            get { return normalizedPosition.y; }
            set { normalizedPosition = new Vector2(normalizedPosition.x, value); }
        }
    }
}
