// Replacement of GoKit's easing, spline gizmos and transform shake (Go, GoTween, GoSpline), written from this project's callers.
using System.Collections.Generic;
using UnityEngine;

public enum GoEaseType { Linear, CubicIn, CubicOut, CubicInOut }

public enum GoShakeType { Position }

public static class GoTweenUtils
{
    // Ease functions take (elapsed time, start value, change, duration).
    public static System.Func<float, float, float, float, float> easeFunctionForType(GoEaseType easeType) => s_Eases[(int)easeType];

    static readonly System.Func<float, float, float, float, float>[] s_Eases =
        { (t, b, c, d) => c * t / d + b, GoEaseCubic.EaseIn, GoEaseCubic.EaseOut, GoEaseCubic.EaseInOut };
}

public static class GoEaseCubic
{
    public static float EaseIn(float t, float b, float c, float d) => c * (t /= d) * t * t + b;
    public static float EaseOut(float t, float b, float c, float d) => c * ((t = t / d - 1) * t * t + 1) + b;
    public static float EaseInOut(float t, float b, float c, float d) => (t /= d / 2) < 1 ? c / 2 * t * t * t + b : c / 2 * ((t -= 2) * t * t + 2) + b;
}

// A Catmull-Rom path through nodes (the game only draws curved paths, never straight lines).
public class GoSpline
{
    readonly List<Vector3> m_Nodes;

    public GoSpline(List<Vector3> nodes, bool useStraightLines = false) => m_Nodes = nodes;

    // Point at t in [0, 1]: each segment between two nodes takes an equal share of t.
    Vector3 GetPoint(float t)
    {
        int last = m_Nodes.Count - 1;
        int i = System.Math.Min((int)(t * last), last - 1);
        float u = t * last - i;
        Vector3 p1 = m_Nodes[i], p2 = m_Nodes[i + 1];
        Vector3 p0 = i > 0 ? m_Nodes[i - 1] : 2f * p1 - p2;
        Vector3 p3 = i + 2 <= last ? m_Nodes[i + 2] : 2f * p2 - p1;
        return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
    }

    public void drawGizmos(float resolution)
    {
        if (m_Nodes.Count < 2)
            return;
        int steps = Mathf.Max(1, (int)resolution);
        for (int i = 1; i <= steps; i++)
            Gizmos.DrawLine(GetPoint((i - 1f) / steps), GetPoint((float)i / steps));
    }
}

// A shake: each frameMod-th frame the position is the start value plus a random offset within
// the magnitude, shrinking linearly to 0 over the duration; at the end the start value is back.
public class GoTween
{
    readonly Transform m_Target;
    readonly float m_Duration;
    readonly Vector3 m_Magnitude, m_Start;
    readonly int m_FrameMod;
    readonly bool m_Local;
    float m_Elapsed;
    int m_Frame;
    internal bool m_Complete;

    internal GoTween(Transform target, float duration, Vector3 magnitude, int frameMod, bool local)
    {
        (m_Target, m_Duration, m_Magnitude, m_FrameMod, m_Local) = (target, duration, magnitude, Mathf.Max(1, frameMod), local);
        m_Start = Position;
    }

    Vector3 Position
    {
        get => m_Local ? m_Target.localPosition : m_Target.position;
        set
        {
            if (m_Local)
                m_Target.localPosition = value;
            else
                m_Target.position = value;
        }
    }

    internal void Update(float deltaTime)
    {
        if (!m_Target || (m_Elapsed += deltaTime) >= m_Duration)
            Complete();
        else if (m_Frame++ % m_FrameMod == 0)
            Position = m_Start + (1f - m_Elapsed / m_Duration) * new Vector3(Random.Range(-m_Magnitude.x, m_Magnitude.x),
                Random.Range(-m_Magnitude.y, m_Magnitude.y), Random.Range(-m_Magnitude.z, m_Magnitude.z));
    }

    internal void Complete()
    {
        if (m_Target)
            Position = m_Start;
        m_Complete = true;
    }
}

public static class GoKitTweenExtensions
{
    public static GoTween shake(this Transform self, float duration, Vector3 shakeMagnitude, GoShakeType shakeType = GoShakeType.Position,
        int frameMod = 1, bool useLocalProperties = false) => Go.Add(new GoTween(self, duration, shakeMagnitude, frameMod, useLocalProperties));
}

public static class Go
{
    static readonly List<GoTween> s_Tweens = new List<GoTween>();
    static GoRunner s_Runner;

    // The tweens run each frame on a hidden object that survives scene loads.
    internal static GoTween Add(GoTween tween)
    {
        if (!s_Runner)
        {
            s_Tweens.Clear();
            var go = new GameObject("GoKit") { hideFlags = HideFlags.HideAndDontSave };
            Object.DontDestroyOnLoad(go);
            s_Runner = go.AddComponent<GoRunner>();
        }
        s_Tweens.Add(tween);
        return tween;
    }

    // Stops every running tween, putting its property back.
    public static void clearTweens()
    {
        s_Tweens.ForEach(t => t.Complete());
        s_Tweens.Clear();
    }

    internal class GoRunner : MonoBehaviour
    {
        void Update()
        {
            foreach (var tween in s_Tweens.ToArray())
                tween.Update(Time.deltaTime);
            s_Tweens.RemoveAll(t => t.m_Complete);
        }
    }
}
