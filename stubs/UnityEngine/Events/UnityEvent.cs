// Plain stand-in of Unity's UnityEngine.Events (UnityAction, UnityEvent), for running the game's scripts without Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public enum UnityEventCallState { Off, EditorAndRuntime, RuntimeOnly }

    // One inspector-made listener: serialized data, cloned with its target remapped.
    [Serializable]
    public class PersistentCall
    {
        public Object m_Target;
        public string m_MethodName;
        public UnityEventCallState m_CallState = UnityEventCallState.RuntimeOnly;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] internal List<Delegate> m_Calls = new List<Delegate>();

        public int GetPersistentEventCount() => m_PersistentCalls.Count;
        public Object GetPersistentTarget(int index) => m_PersistentCalls[index].m_Target;
        public string GetPersistentMethodName(int index) => m_PersistentCalls[index].m_MethodName;
        public void SetPersistentListenerState(int index, UnityEventCallState state) => m_PersistentCalls[index].m_CallState = state;

        // Runtime listeners only, as in Unity.
        public void RemoveAllListeners() => m_Calls.Clear();

        // An instance method of obj (any access, up the hierarchy) by name and exact parameter types.
        public static MethodInfo GetValidMethodInfo(object obj, string functionName, Type[] argumentTypes)
        {
            for (var t = obj?.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                var m = t.GetMethod(functionName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, argumentTypes, null);
                if (m != null && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(argumentTypes))
                    return m;
            }
            return null;
        }

        // Runtime listeners (a copy, so they may change the list), then the persistent calls that are not Off
        // and whose target is alive: a method taking the argument, else one taking none.
        internal void Invoke(Action<Delegate> call, Type argType = null, object arg = null)
        {
            foreach (var c in m_Calls.ToArray())
                call(c);
            foreach (var pc in m_PersistentCalls.ToArray())
            {
                if (pc.m_CallState == UnityEventCallState.Off || !pc.m_Target || string.IsNullOrEmpty(pc.m_MethodName))
                    continue;
                var method = argType == null ? null : GetValidMethodInfo(pc.m_Target, pc.m_MethodName, new[] { argType });
                object[] args = method == null ? null : new[] { arg };
                method ??= GetValidMethodInfo(pc.m_Target, pc.m_MethodName, Type.EmptyTypes);
                if (method == null)
                    Debug.LogError($"Method '{pc.m_MethodName}' not found on {pc.m_Target.name}");
                else
                    try { method.Invoke(pc.m_Target, args); } catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => m_Calls.Add(call);
        public void RemoveListener(UnityAction call) => m_Calls.RemoveAll(call.Equals);
        public void Invoke() => Invoke(c => ((UnityAction)c)());
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => m_Calls.RemoveAll(call.Equals);
        public void Invoke(T0 arg0) => Invoke(c => ((UnityAction<T0>)c)(arg0), typeof(T0), arg0);
    }
}
