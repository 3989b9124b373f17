// Replacement of GoKit's tween engine (Go, GoTween, the transform shake), written from this project's callers.
using System.Collections.Generic;
using UnityEngine;

public enum GoShakeType
{
    Position,
    Scale,
    Eulers
}

// A shake: each frameMod-th frame the property is the start value plus a random offset within
// the magnitude, shrinking linearly to 0 over the duration; at the end the start value is back.
public class GoTween
{
    readonly Transform m_Target;
    readonly float m_Duration;
    readonly Vector3 m_Magnitude;
    readonly GoShakeType m_Type;
    readonly int m_FrameMod;
    readonly bool m_Local;
    readonly Vector3 m_Start;
    float m_Elapsed;
    int m_Frame;

    public bool isComplete { get; private set; }

    internal GoTween(Transform target, float duration, Vector3 magnitude, GoShakeType type, int frameMod, bool local)
    {
        m_Target = target;
        m_Duration = duration;
        m_Magnitude = magnitude;
        m_Type = type;
        m_FrameMod = Mathf.Max(1, frameMod);
        m_Local = local;
        m_Start = Property;
    }

    Vector3 Property
    {
        get => m_Type == GoShakeType.Scale ? m_Target.localScale
            : m_Type == GoShakeType.Eulers ? (m_Local ? m_Target.localEulerAngles : m_Target.eulerAngles)
            : m_Local ? m_Target.localPosition : m_Target.position;
        set
        {
            if (m_Type == GoShakeType.Scale) m_Target.localScale = value;
            else if (m_Type == GoShakeType.Eulers && m_Local) m_Target.localEulerAngles = value;
            else if (m_Type == GoShakeType.Eulers) m_Target.eulerAngles = value;
            else if (m_Local) m_Target.localPosition = value;
            else m_Target.position = value;
        }
    }

    internal void Update(float deltaTime)
    {
        if (!m_Target)
        {
            isComplete = true;
            return;
        }
        m_Elapsed += deltaTime;
        if (m_Elapsed >= m_Duration)
        {
            Complete();
            return;
        }
        if (m_Frame++ % m_FrameMod != 0) return;
        float decay = 1f - m_Elapsed / m_Duration;
        Property = m_Start + decay * new Vector3(Random.Range(-m_Magnitude.x, m_Magnitude.x),
            Random.Range(-m_Magnitude.y, m_Magnitude.y), Random.Range(-m_Magnitude.z, m_Magnitude.z));
    }

    internal void Complete()
    {
        if (m_Target) Property = m_Start;
        isComplete = true;
    }
}

public static class GoKitTweenExtensions
{
    public static GoTween shake(this Transform self, float duration, Vector3 shakeMagnitude, GoShakeType shakeType = GoShakeType.Position,
        int frameMod = 1, bool useLocalProperties = false)
    {
        return Go.Add(new GoTween(self, duration, shakeMagnitude, shakeType, frameMod, useLocalProperties));
    }
}

public static class Go
{
    static readonly List<GoTween> s_Tweens = new List<GoTween>();
    static GoRunner s_Runner;

    internal static GoTween Add(GoTween tween)
    {
        if (!s_Runner)
        {
            s_Tweens.Clear();
            var go = new GameObject("GoKit");
            go.hideFlags = HideFlags.HideAndDontSave;
            Object.DontDestroyOnLoad(go);
            s_Runner = go.AddComponent<GoRunner>();
        }
        s_Tweens.Add(tween);
        return tween;
    }

    // Stops every running tween, putting its property back.
    public static void clearTweens()
    {
        foreach (var tween in s_Tweens) tween.Complete();
        s_Tweens.Clear();
    }

    // Runs the tweens each frame on a hidden object that survives scene loads.
    internal class GoRunner : MonoBehaviour
    {
        void Update()
        {
            foreach (var tween in s_Tweens.ToArray()) tween.Update(Time.deltaTime);
            s_Tweens.RemoveAll(t => t.isComplete);
        }
    }
}
