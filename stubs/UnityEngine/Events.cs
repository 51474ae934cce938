// Stand-in for UnityEngine.Events: UnityAction and UnityEvent with run-time listeners.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();

        // Listeners are called in the order they were added; an exception is logged and the rest still run.
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) Engine.Guard(() => call());
        }
    }
}
