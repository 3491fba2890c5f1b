// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent with listeners added in code, called in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public class UnityEvent
    {
        List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveAllListeners() { calls.Clear(); }

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void RemoveAllListeners() { calls.Clear(); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray()) call(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1>
    {
        List<UnityAction<T0, T1>> calls = new List<UnityAction<T0, T1>>();

        /// <summary>
        /// This two-argument form has no RemoveAllListeners, unlike the one-argument form here and
        /// Unity's UnityEvent&lt;T0,T1&gt;.
        /// </summary>
        public void AddListener(UnityAction<T0, T1> call) { calls.Add(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> call in calls.ToArray()) call(arg0, arg1);
        }
    }
}
