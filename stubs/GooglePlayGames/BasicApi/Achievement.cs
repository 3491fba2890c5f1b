// Stand-in for Google Play Games' GooglePlayGames.BasicApi.Achievement: whether an achievement is incremental and whether the player has unlocked it.
namespace GooglePlayGames.BasicApi
{
    public class Achievement
    {
        public bool IsIncremental { get; private set; }
        public bool IsUnlocked { get; private set; }

        internal Achievement(bool isIncremental, bool isUnlocked)
        {
            IsIncremental = isIncremental;
            IsUnlocked = isUnlocked;
        }
    }
}
