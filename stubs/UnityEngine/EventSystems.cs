// Stand-in for UnityEngine.EventSystems: the pointer is over UI when the host pressed a UI object, and
// RaycastAll at the pointer's position returns that object.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        static EventSystem currentSystem;
        public static EventSystem current
        {
            get
            {
                if (currentSystem == null) currentSystem = Object.FindLiveComponent<EventSystem>();
                return currentSystem;
            }
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            GameObject ui = Input.PointerUI;
            if (ui != null && ui.activeInHierarchy && (Vector3)eventData.position == Input.mousePosition)
                raycastResults.Add(new RaycastResult { gameObject = ui });
        }
    }

    public class PointerEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }
}
