// Stand-in for Google Play Games' GooglePlayGames.PlayGamesLocalUser: the player of this machine (the system user's name), signed in locally, with the days since the last sign-in as stats.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        private bool signedIn;
        private string playerId;
        private int daysSinceLastPlayed = -1;

        public bool authenticated
        {
            get { return signedIn; }
        }

        public string id
        {
            get { return playerId; }
        }

        /// <summary>
        /// The system account name here, not the player's Play Games name.
        /// </summary>
        public string userName
        {
            get { return Environment.UserName; }
        }

        /// <summary>
        /// Always signs in here, with no account prompt or network.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            if (!signedIn)
            {
                PlayGamesStore store = PlayGamesStore.Read();
                if (string.IsNullOrEmpty(store.playerId))
                    store.playerId = Guid.NewGuid().ToString("N");
                else
                    daysSinceLastPlayed = (int)(DateTime.Now - store.lastPlayed).TotalDays;
                store.lastPlayed = DateTime.Now;
                store.Write();
                playerId = store.playerId;
                signedIn = true;
            }
            callback(true);
        }

        internal void SignOut()
        {
            signedIn = false;
        }

        public void GetStats(Action<CommonStatusCodes, PlayerStats> callback)
        {
            if (signedIn)
                callback(CommonStatusCodes.Success, new PlayerStats(daysSinceLastPlayed));
            else
                callback(CommonStatusCodes.SignInRequired, new PlayerStats(-1));
        }
    }
}
