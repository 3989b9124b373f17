// Replacement of GoKit's easing (GoEaseType, GoTweenUtils, GoEaseCubic), written from this project's callers.
using System;

public enum GoEaseType
{
    Linear,
    CubicIn,
    CubicOut,
    CubicInOut
}

public static class GoTweenUtils
{
    // Ease functions take (elapsed time, start value, change, duration).
    public static Func<float, float, float, float, float> easeFunctionForType(GoEaseType easeType)
    {
        switch (easeType)
        {
            case GoEaseType.CubicIn: return GoEaseCubic.EaseIn;
            case GoEaseType.CubicOut: return GoEaseCubic.EaseOut;
            case GoEaseType.CubicInOut: return GoEaseCubic.EaseInOut;
            default: return (t, b, c, d) => c * t / d + b;
        }
    }
}

public static class GoEaseCubic
{
    public static float EaseIn(float t, float b, float c, float d)
    {
        t /= d;
        return c * t * t * t + b;
    }

    public static float EaseOut(float t, float b, float c, float d)
    {
        t = t / d - 1;
        return c * (t * t * t + 1) + b;
    }

    public static float EaseInOut(float t, float b, float c, float d)
    {
        t /= d / 2;
        if (t < 1) return c / 2 * t * t * t + b;
        t -= 2;
        return c / 2 * (t * t * t + 2) + b;
    }
}
