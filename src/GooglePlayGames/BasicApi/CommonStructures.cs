namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// ReadCacheOrNetwork is 0 and therefore the default source.
    /// </summary>
    public enum DataSource
    {
        ReadCacheOrNetwork,
        ReadNetworkOnly,
    }

    /// <summary>
    /// LEFT (3) and RIGHT (5) both contain the CENTER_HORIZONTAL bit (1), so compare these values
    /// for equality, not with a mask.
    /// </summary>
    public enum Gravity
    {
        /** Push object to the top of its container, not changing its size. */
        TOP = 48,
        /** Push object to the bottom of its container, not changing its size. */
        BOTTOM = 80,
        /** Push object to the left of its container, not changing its size. */
        LEFT = 3,
        /** Push object to the right of its container, not changing its size. */
        RIGHT = 5,
        /** Place object in the horizontal center of its container, not changing its size */
        CENTER_HORIZONTAL = 0x01,
    }

    public enum LeaderboardCollection {
        /** Public leaderboards can be seen and accessed by all members of the game's audience. */
        Public = 1,
        /** Social leaderboards can only be seen and accessed by the user (player) who owns the
         * leaderboard and their friends.*/
        Social = 2,
    }

    /// <summary>
    /// Which page of scores to start the results on.
    /// </summary>
    public enum LeaderboardStart {
        /// <summary>
        /// Start from the top score.
        /// </summary>
        TopScores = 1,
        /// <summary>
        /// Start from the player centered.
        /// </summary>
        PlayerCentered = 2,
    }

    /// <summary>
    /// The time span to gather data for.
    /// </summary>
    public enum LeaderboardTimeSpan {
        /// <summary>
        /// Starts at 1, so a default zero is no valid span.
        /// </summary>
        Daily = 1,
        Weekly = 2,
        AllTime = 3
    }

    public enum VideoCaptureMode
    {
        /// <summary>
        /// Unknown is -1, so File is 0 and the default.
        /// </summary>
        Unknown = -1,
        File,
        Stream,
    }

    public enum VideoCaptureOverlayState
    {
        /// <summary>
        /// Shown is set to 1, so 0 matches no state and Started through Dismissed are 2 to 4.
        /// </summary>
        Unknown = -1,
        Shown = 1,
        Started,
        Stopped,
        Dismissed,
    }

    public enum VideoQualityLevel
    {
        /// <summary>
        /// SD is 0, so a default quality reads as SD rather than Unknown.
        /// </summary>
        Unknown = -1,
        SD,
        HD,
        XHD,
        FullHD,
    }
}
