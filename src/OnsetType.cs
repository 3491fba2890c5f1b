/// <summary>
/// Onset bands Low, Mid, High and All, with None set to -1.
/// </summary>
public enum OnsetType
{
    None = -1,
    Low,
    Mid,
    High,
    All
}
