// Stand-in for Unity's UI (UnityEngine.UI): components that hold what the game sets on them. A Button
// press (by the host) invokes onClick when the button is active and interactable.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        public bool isOn;
    }

    public class ScrollRect : Behaviour { }

    public class InputField : Selectable
    {
        public string text = "";
    }
}

namespace UnityEngine.UI
{
    // The scene's grids: places the active children in rows of constraintCount cells, cellSize apart,
    // from the top left (local x to the right, local y down), as Unity's layout does each frame.
    public class GridLayoutGroup : MonoBehaviour
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public int constraintCount = 8;

        void LateUpdate()
        {
            int i = 0;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf) continue;
                child.localPosition = new Vector3(i % constraintCount * cellSize.x, -(i / constraintCount) * cellSize.y, 0);
                i++;
            }
        }
    }
}
