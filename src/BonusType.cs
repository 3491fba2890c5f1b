/// <summary>
/// Bonus grades numbered from 1 upward: NORMAL 1, GREAT 2, PERFECT 3.
/// </summary>
[System.Serializable]
public enum BonusType
{
    NORMAL = 1,
    GREAT,
    PERFECT
}
