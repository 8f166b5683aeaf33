// Stand-in for EasingFunction, an outside helper the scripts use: every caller eases with None.
using System;

public static class EasingFunction
{
    public enum Ease { None }

    public delegate float Function(float start, float end, float value);

    /// <summary>Null for None: the caller then keeps the plain percent.</summary>
    public static Function GetEasingFunction(Ease ease) => null;
}
