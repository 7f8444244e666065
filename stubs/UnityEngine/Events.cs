// Stand-in for Unity's UnityEngine.Events (Unity is not available on this machine).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Persistent listeners are what a scene file holds (the host adds them); runtime ones come from AddListener.
    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> persistent = new List<Delegate>(), runtime = new List<Delegate>();

        public void RemoveAllListeners() { runtime.Clear(); }

        // What Instantiate puts in the copy: a new event with the persistent listeners only.
        public UnityEventBase CloneForInstantiate()
        {
            UnityEventBase e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            e.persistent.AddRange(persistent);
            return e;
        }

        // Persistent listeners first, then runtime ones; changes made while invoking count from the next Invoke.
        internal Delegate[] Calls()
        {
            List<Delegate> all = new List<Delegate>(persistent);
            all.AddRange(runtime);
            return all.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { runtime.Add(call); }
        public void RemoveListener(UnityAction call) { runtime.RemoveAll(d => d.Equals(call)); }
        public void AddPersistentListener(UnityAction call) { persistent.Add(call); }
        public void Invoke()
        {
            foreach (UnityAction a in Calls())
            {
                a();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { runtime.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { runtime.RemoveAll(d => d.Equals(call)); }
        public void AddPersistentListener(UnityAction<T0> call) { persistent.Add(call); }
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in Calls())
            {
                a(arg0);
            }
        }
    }
}
