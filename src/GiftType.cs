/// <summary>
/// Gift kinds with explicit values: InfinityLive 0, Coin 1.
/// </summary>
public enum GiftType
{
    InfinityLive = 0,
    Coin = 1,
}
