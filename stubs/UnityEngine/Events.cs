// Stand-in for UnityEngine.Events: UnityAction and UnityEvent with 0 to 4 arguments, runtime listeners only.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase<TAction> where TAction : Delegate
    {
        [NonSerialized]
        List<TAction> m_Calls = new List<TAction>();

        List<TAction> Calls => m_Calls ??= new List<TAction>();

        public void AddListener(TAction call) => Calls.Add(call);

        /// <summary>
        /// List.Remove drops only the first equal delegate, while Unity removes every registration
        /// with the same target and method.
        /// </summary>
        public void RemoveListener(TAction call) => Calls.Remove(call);

        public void RemoveAllListeners() => Calls.Clear();

        protected void InvokeAll(Action<TAction> invoke)
        {
            foreach (TAction call in Calls.ToArray())
                invoke(call);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() => InvokeAll(c => c());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) => InvokeAll(c => c(arg0));
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>>
    {
        public void Invoke(T0 arg0, T1 arg1) => InvokeAll(c => c(arg0, arg1));
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase<UnityAction<T0, T1, T2>>
    {
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => InvokeAll(c => c(arg0, arg1, arg2));
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase<UnityAction<T0, T1, T2, T3>>
    {
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) => InvokeAll(c => c(arg0, arg1, arg2, arg3));
    }
}
