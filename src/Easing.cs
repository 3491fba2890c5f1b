/*
 * Maps a 0..1 step through easing curves, all built from one ease-in function.
 */
using UnityEngine;

public static class Easing
{
    /// <summary>
    /// Eases t (0..1) by the curve of type: IN starts slow, OUT ends slow, INOUT does both, NONE is linear.
    /// </summary>
    public static float GetEasedStep(float t, EasingMode mode, EasingType type)
    {
        t = Mathf.Clamp01(t);
        switch (mode)
        {
            case EasingMode.IN:
                return EaseIn(t, type);
            case EasingMode.OUT:
                // OUT mirrors IN: Quadratic at t 0.25 gives 1 - 0.75² = 0.4375.
                return 1 - EaseIn(1 - t, type);
            case EasingMode.INOUT:
                // INOUT eases in over the first half and mirrors over the second: Quadratic gives
                // 0.125 at 0.25 and 0.875 at 0.75.
                return t < 0.5f ? EaseIn(2 * t, type) / 2 : 1 - EaseIn(2 - 2 * t, type) / 2;
            default:
                return t;
        }
    }

    static float EaseIn(float t, EasingType type)
    {
        switch (type)
        {
            case EasingType.Step:
                // Step stays at 0 until t reaches 1.
                return t < 1 ? 0 : 1;
            case EasingType.Sine:
                return 1 - Mathf.Cos(t * Mathf.PI / 2);
            case EasingType.Quadratic:
                return t * t;
            case EasingType.Cubic:
                return t * t * t;
            case EasingType.Quartic:
                return t * t * t * t;
            case EasingType.Quintic:
                return t * t * t * t * t;
            default:
                return t;
        }
    }
}
