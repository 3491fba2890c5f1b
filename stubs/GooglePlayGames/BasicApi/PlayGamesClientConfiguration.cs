// Stand-in for Google Play Games' GooglePlayGames.BasicApi.PlayGamesClientConfiguration: which services the platform starts with (saved games or not).
namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public bool EnableSavedGames { get; private set; }

        public class Builder
        {
            private bool enableSavedGames;

            public Builder EnableSavedGames()
            {
                enableSavedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration() { EnableSavedGames = enableSavedGames };
            }
        }
    }
}
