/*
 * Fires a one-argument UnityEvent so persistent listeners get arg instead of their serialized
 * value: it switches them off, invokes so only runtime listeners run, then calls each persistent
 * method by reflection.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

public static class UnityEventExtensions
{
    public static void InvokeOverride<T0>(this UnityEvent<T0> unityEvent, T0 arg)
    {
        int count = unityEvent.GetPersistentEventCount();
        for (int i = count - 1; i >= 0; i--)
        {
            unityEvent.SetPersistentListenerState(i, UnityEventCallState.Off);
        }

        unityEvent.Invoke(arg);
        for (int i = count - 1; i >= 0; i--)
        {
            UnityEngine.Object target = unityEvent.GetPersistentTarget(i);
            // Looks up the persistent method by name with a single T0 parameter, else with none.
            MethodInfo method = UnityEventBase.GetValidMethodInfo(target, unityEvent.GetPersistentMethodName(i), new[] { typeof(T0) });
            if (method != null)
                method.Invoke(target, new object[] { arg });
            else
                UnityEventBase.GetValidMethodInfo(target, unityEvent.GetPersistentMethodName(i), Type.EmptyTypes).Invoke(target, null);
            // Each listener ends in RuntimeOnly, whatever its state was before the call.
            unityEvent.SetPersistentListenerState(i, UnityEventCallState.RuntimeOnly);
        }
    }
}
