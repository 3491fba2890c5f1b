// Stand-in for Unity's UnityEngine.SocialPlatforms interfaces (ISocialPlatform, IUserProfile, ILocalUser, ILeaderboard, IScore): what a social platform offers.
using System;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Unity's ISocialPlatform also declares achievement, leaderboard and score-loading members
    /// that this stub leaves out.
    /// </summary>
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
        void ShowAchievementsUI();
    }

    public interface IUserProfile
    {
        string id { get; }
        string userName { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        string title { get; }
        IScore[] scores { get; }
        void LoadScores(Action<bool> callback);
    }

    public interface IScore
    {
        string userID { get; }
        string formattedValue { get; }
    }
}
