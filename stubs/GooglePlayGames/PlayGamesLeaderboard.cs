// Stand-in for Google Play Games' GooglePlayGames.PlayGamesLeaderboard and PlayGamesScore: a leaderboard's scores as PlayGamesStore keeps them (the local player's best).
using System;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesLeaderboard : ILeaderboard
    {
        private PlayGamesLocalUser user;

        public string id { get; set; }
        public IScore[] scores { get; private set; }

        public string title
        {
            get { return id; }
        }

        internal PlayGamesLeaderboard(PlayGamesLocalUser user)
        {
            this.user = user;
            scores = new IScore[0];
        }

        /// <summary>
        /// Only the local player's stored best is loaded here, where Google Play Games loads the
        /// board's ranked scores.
        /// </summary>
        public void LoadScores(Action<bool> callback)
        {
            if (!user.authenticated)
            {
                callback(false);
                return;
            }

            long score;
            if (PlayGamesStore.Read().scores.TryGetValue(id, out score))
                scores = new IScore[] { new PlayGamesScore(user.id, score) };
            else
                scores = new IScore[0];
            callback(true);
        }
    }

    public class PlayGamesScore : IScore
    {
        private long value;

        public string userID { get; private set; }

        public string formattedValue
        {
            get { return value.ToString(); }
        }

        internal PlayGamesScore(string userID, long value)
        {
            this.userID = userID;
            this.value = value;
        }
    }
}
