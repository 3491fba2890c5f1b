// Stand-in for Google Play Games' GooglePlayGames.BasicApi.PlayerStats: the player's days since last played, when known.
namespace GooglePlayGames.BasicApi
{
    public class PlayerStats
    {
        private int daysSinceLastPlayed;

        internal PlayerStats(int daysSinceLastPlayed)
        {
            this.daysSinceLastPlayed = daysSinceLastPlayed;
        }

        public bool HasDaysSinceLastPlayed()
        {
            return daysSinceLastPlayed != -1;
        }
    }
}
