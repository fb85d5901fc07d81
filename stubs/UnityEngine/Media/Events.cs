// Stand-in for UnityEngine.Events (UnityAction, UnityEvent): runtime listeners only.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.RemoveAll(c => c.Equals(call)); }

        // Like Unity: works on a snapshot and skips listeners whose target Object was destroyed.
        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray())
            {
                if (call.Target is Object o && o == null) continue;
                call();
            }
        }
    }
}
