// Plain stand-in of Unity's UnityEngine.Events (UnityAction, UnityEvent), for running the game's scripts without Unity.
using System;
using System.Collections.Generic;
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
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] List<Delegate> m_Calls;

        internal List<PersistentCall> persistentCalls => m_PersistentCalls ?? (m_PersistentCalls = new List<PersistentCall>());
        internal List<Delegate> calls => m_Calls ?? (m_Calls = new List<Delegate>());

        public int GetPersistentEventCount() => persistentCalls.Count;
        public Object GetPersistentTarget(int index) => persistentCalls[index].m_Target;
        public string GetPersistentMethodName(int index) => persistentCalls[index].m_MethodName;
        public void SetPersistentListenerState(int index, UnityEventCallState state) => persistentCalls[index].m_CallState = state;

        // Runtime listeners only, as in Unity.
        public void RemoveAllListeners() => calls.Clear();

        internal void AddCall(Delegate call) => calls.Add(call);
        internal void RemoveCall(Delegate call) => calls.RemoveAll(c => c.Equals(call));

        // Finds an instance method of obj (any access, up the hierarchy) by name and exact parameter types.
        public static MethodInfo GetValidMethodInfo(object obj, string functionName, Type[] argumentTypes)
        {
            for (var type = obj?.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                var method = type.GetMethod(functionName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, argumentTypes, null);
                if (method == null)
                    continue;
                var parameters = method.GetParameters();
                bool match = true;
                for (int i = 0; i < parameters.Length; i++)
                    match &= parameters[i].ParameterType == argumentTypes[i];
                if (match)
                    return method;
            }
            return null;
        }

        // Invoke: runtime listeners (a copy, so listeners may change the list), then these.
        internal Delegate[] Listeners() => calls.ToArray();

        // Persistent calls that are not Off and whose target is alive: a method taking the argument, else one taking none.
        internal void InvokePersistent(Type argType, object arg)
        {
            foreach (var pc in persistentCalls.ToArray())
            {
                if (pc.m_CallState == UnityEventCallState.Off || !pc.m_Target || string.IsNullOrEmpty(pc.m_MethodName))
                    continue;
                var method = argType == null ? null : GetValidMethodInfo(pc.m_Target, pc.m_MethodName, new[] { argType });
                object[] args = method == null ? null : new[] { arg };
                method = method ?? GetValidMethodInfo(pc.m_Target, pc.m_MethodName, Type.EmptyTypes);
                if (method == null)
                {
                    Debug.LogError($"Method '{pc.m_MethodName}' not found on {pc.m_Target.name}");
                    continue;
                }
                try
                {
                    method.Invoke(pc.m_Target, args);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke()
        {
            foreach (UnityAction call in Listeners())
                call();
            InvokePersistent(null, null);
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Listeners())
                call(arg0);
            InvokePersistent(typeof(T0), arg0);
        }
    }
}
