// Stand-in for the Unity engine (UnityEngine), used so the project's scripts run without Unity.
// This file: UnityEngine.Events (UnityAction, UnityEvent).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        List<Delegate> listeners = new List<Delegate>();

        protected void Add(Delegate call) { listeners.Add(call); }

        protected void Remove(Delegate call) { listeners.Remove(call); }

        protected Delegate[] Listeners() { return listeners.ToArray(); }

        // The copy Instantiate gives a copied component: same listeners, except that one whose
        // target is an object of the copied hierarchy now calls the same method on its copy.
        internal UnityEventBase CopyFor(Dictionary<Object, Object> map)
        {
            UnityEventBase copy = (UnityEventBase)MemberwiseClone();
            copy.listeners = new List<Delegate>();
            foreach (Delegate call in listeners)
            {
                Delegate retargeted = null;
                foreach (Delegate single in call.GetInvocationList())
                {
                    Delegate d = single;
                    if (single.Target is Object target && map.TryGetValue(target, out Object copied))
                        d = Delegate.CreateDelegate(call.GetType(), copied, single.Method);
                    retargeted = Delegate.Combine(retargeted, d);
                }
                copy.listeners.Add(retargeted);
            }
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }

        public void RemoveListener(UnityAction call) { Remove(call); }

        /// <summary>Calls the listeners in the order they were added.</summary>
        public void Invoke()
        {
            foreach (Delegate call in Listeners()) ((UnityAction)call)();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in Listeners()) ((UnityAction<T0>)call)(arg0);
        }
    }
}
