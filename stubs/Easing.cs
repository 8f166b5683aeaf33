// Stand-in for EasingFunction, an outside helper the scripts use: a few curves by name.
using System;

public static class EasingFunction
{
    public enum Ease { None, Linear, EaseInQuad, EaseOutQuad, EaseInOutQuad }

    public delegate float Function(float start, float end, float value);

    /// <summary>Null for None: the caller then keeps the plain percent.</summary>
    public static Function GetEasingFunction(Ease ease)
    {
        switch (ease)
        {
            case Ease.Linear: return (s, e, v) => s + (e - s) * v;
            case Ease.EaseInQuad: return (s, e, v) => s + (e - s) * v * v;
            case Ease.EaseOutQuad: return (s, e, v) => s - (e - s) * v * (v - 2);
            case Ease.EaseInOutQuad: return (s, e, v) => v < 0.5f ? s + (e - s) * 2 * v * v : s + (e - s) * (1 - 2 * (1 - v) * (1 - v));
            default: return null;
        }
    }
}
