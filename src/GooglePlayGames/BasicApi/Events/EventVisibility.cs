namespace GooglePlayGames.BasicApi.Events
{
    // Defines constants for event visibility.
    public enum EventVisibility
    {
        /// <summary>
        /// Values start at 1, so a default zero matches neither member.
        /// </summary>
        Hidden = 1,
        Revealed = 2
    }
}
