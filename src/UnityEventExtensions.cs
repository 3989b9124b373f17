using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

public static class UnityEventExtensions
{
    /// <summary>
    /// Turns persistent listeners off so Invoke runs only runtime listeners, then calls each
    /// persistent target by reflection in reverse order and leaves it RuntimeOnly.
    /// </summary>
    public static void InvokeOverride<T0>(this UnityEvent<T0> env, T0 arg)
    {
        int count = env.GetPersistentEventCount();
        for (int i = count - 1; i >= 0; i--)
        {
            env.SetPersistentListenerState(i, UnityEventCallState.Off);
        }

        env.Invoke(arg);
        for (int i = count - 1; i >= 0; i--)
        {
            UnityEngine.Object c = env.GetPersistentTarget(i);
            // Looks up the persistent method by name with a single T0 parameter, else with none.
            MethodInfo method = UnityEventBase.GetValidMethodInfo(c, env.GetPersistentMethodName(i), new[] { typeof(T0) });
            if (method != null)
                method.Invoke(c, new object[] { arg });
            else
                UnityEventBase.GetValidMethodInfo(c, env.GetPersistentMethodName(i), Type.EmptyTypes).Invoke(c, null);
            env.SetPersistentListenerState(i, UnityEventCallState.RuntimeOnly);
        }
    }
}
