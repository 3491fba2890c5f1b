/// <summary>
/// Identifier strings for one leaderboard and five achievements, each a compile-time constant,
/// grouped in one static class so callers refer to them by name rather than by literal.
/// </summary>
public static class GPGSIds
{
	public const string leaderboard_perfect_master = "YOUR_LEADERBOARD_ID_PERFECT_MASTER";
	public const string achievement_play_100_times = "YOUR_ACHIEVEMENT_ID_PLAY_100_TIMES";
	public const string achievement_get_25_stars = "YOUR_ACHIEVEMENT_ID_GET_25_STARS";
	public const string achievement_get_3_stars_in_a_stage = "YOUR_ACHIEVEMENT_ID_GET_3_STARS_IN_A_STAGE";
	public const string achievement_unlock_one_stage = "YOUR_ACHIEVEMENT_ID_UNLOCK_ONE_STAGE";
	public const string achievement_unlock_5_stages = "YOUR_ACHIEVEMENT_ID_UNLOCK_5_STAGES";
}
