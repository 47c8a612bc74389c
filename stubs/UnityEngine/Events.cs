// Stand-in for the Unity engine (UnityEngine), used so the project's scripts run without Unity.
// This file: UnityEngine.Events (UnityAction, UnityEvent).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        /// <summary>Calls the listeners in the order they were added.</summary>
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }

        // The copy Instantiate gives a copied component: same listeners, except that one whose
        // target is an object of the copied hierarchy now calls the same method on its copy.
        internal UnityEvent CopyFor(Dictionary<Object, Object> map)
        {
            UnityEvent copy = (UnityEvent)MemberwiseClone();
            copy.listeners = new List<UnityAction>();
            foreach (UnityAction call in listeners)
            {
                UnityAction retargeted = null;
                foreach (Delegate single in call.GetInvocationList())
                {
                    Delegate d = single;
                    if (single.Target is Object target && map.TryGetValue(target, out Object copied))
                        d = Delegate.CreateDelegate(typeof(UnityAction), copied, single.Method);
                    retargeted += (UnityAction)d;
                }
                copy.listeners.Add(retargeted);
            }
            return copy;
        }
    }
}
