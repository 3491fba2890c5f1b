/// <summary>
/// Easing direction modes and curve shapes, from Step through Quintic.
/// </summary>
public enum EasingMode
{
    IN,
    OUT,
    INOUT,
    NONE
}
public enum EasingType
{
    Step,
    Linear,
    Sine,
    Quadratic,
    Cubic,
    Quartic,
    Quintic,
}
