// Stand-in for Google Play Games' GooglePlayGames.PlayGamesPlatform: the social platform of the local player, with leaderboards, the game's achievements and saved games kept by PlayGamesStore on this machine.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static readonly Dictionary<string, int> incrementalAchievements = new Dictionary<string, int>()
        {
            { GPGSIds.achievement_play_100_times, 100 },
            { GPGSIds.achievement_get_25_stars, 25 },
            { GPGSIds.achievement_unlock_5_stages, 5 },
        };

        private static readonly List<string> standardAchievements = new List<string>()
        {
            GPGSIds.achievement_get_3_stars_in_a_stage,
            GPGSIds.achievement_unlock_one_stage,
        };

        private static PlayGamesPlatform instance;

        public static bool DebugLogEnabled;

        private PlayGamesClientConfiguration configuration;
        private PlayGamesLocalUser user;
        private ISavedGameClient savedGameClient;

        private PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            this.configuration = configuration;
            user = new PlayGamesLocalUser();
            savedGameClient = new SavedGameClient(user);
        }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                    InitializeInstance(new PlayGamesClientConfiguration.Builder().Build());
                return instance;
            }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (instance == null)
                instance = new PlayGamesPlatform(configuration);
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        public ISavedGameClient SavedGame
        {
            get
            {
                if (!configuration.EnableSavedGames)
                    throw new InvalidOperationException("Saved games are not enabled in PlayGamesClientConfiguration");
                return savedGameClient;
            }
        }

        /// <summary>
        /// Does nothing here; Google Play Games places its popups by the gravity.
        /// </summary>
        public void SetGravityForPopups(Gravity gravity)
        {
        }

        public void SignOut()
        {
            user.SignOut();
        }

        /// <summary>
        /// A higher score always wins here, whatever the board's sort order in Google Play Games.
        /// </summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!user.authenticated)
            {
                callback(false);
                return;
            }

            PlayGamesStore store = PlayGamesStore.Read();
            long best;
            if (!store.scores.TryGetValue(board, out best) || score > best)
            {
                store.scores[board] = score;
                store.Write();
            }
            callback(true);
        }

        /// <summary>
        /// Only the signed-in local player can be found here.
        /// </summary>
        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            if (user.authenticated && Array.IndexOf(userIDs, user.id) >= 0)
                callback(new IUserProfile[] { user });
            else
                callback(new IUserProfile[0]);
        }

        public ILeaderboard CreateLeaderboard()
        {
            return new PlayGamesLeaderboard(user);
        }

        /// <summary>
        /// Logs the stored score instead of showing the leaderboard screen.
        /// </summary>
        public void ShowLeaderboardUI(string leaderboardId, Action<UIStatus> callback)
        {
            if (!user.authenticated)
            {
                callback(UIStatus.NotAuthorized);
                return;
            }

            long score;
            PlayGamesStore.Read().scores.TryGetValue(leaderboardId, out score);
            Debug.Log("[Google Play Games] Leaderboard " + leaderboardId + ": " + user.userName + " " + score);
            callback(UIStatus.Valid);
        }

        /// <summary>
        /// Logs progress instead of showing the achievements screen.
        /// </summary>
        public void ShowAchievementsUI()
        {
            if (!user.authenticated)
                return;

            PlayGamesStore store = PlayGamesStore.Read();
            string text = "[Google Play Games] Achievements";
            foreach (KeyValuePair<string, int> achievement in incrementalAchievements)
            {
                int steps;
                store.achievementSteps.TryGetValue(achievement.Key, out steps);
                text += "\n" + achievement.Key + ": " + steps + "/" + achievement.Value;
            }
            foreach (string id in standardAchievements)
                text += "\n" + id + ": " + (store.unlockedAchievements.Contains(id) ? "unlocked" : "locked");
            Debug.Log(text);
        }

        public Achievement GetAchievement(string achievementId)
        {
            if (!user.authenticated || (!incrementalAchievements.ContainsKey(achievementId) && !standardAchievements.Contains(achievementId)))
                return null;

            return new Achievement(incrementalAchievements.ContainsKey(achievementId), PlayGamesStore.Read().unlockedAchievements.Contains(achievementId));
        }

        public void IncrementAchievement(string achievementId, int steps, Action<bool> callback)
        {
            int totalSteps;
            if (!user.authenticated || !incrementalAchievements.TryGetValue(achievementId, out totalSteps))
            {
                callback(false);
                return;
            }

            PlayGamesStore store = PlayGamesStore.Read();
            int currentSteps;
            store.achievementSteps.TryGetValue(achievementId, out currentSteps);
            currentSteps = Math.Min(totalSteps, currentSteps + steps);
            store.achievementSteps[achievementId] = currentSteps;
            if (currentSteps == totalSteps && !store.unlockedAchievements.Contains(achievementId))
                store.unlockedAchievements.Add(achievementId);
            store.Write();
            callback(true);
        }

        public void UnlockAchievement(string achievementId, Action<bool> callback)
        {
            if (!user.authenticated || !standardAchievements.Contains(achievementId))
            {
                callback(false);
                return;
            }

            PlayGamesStore store = PlayGamesStore.Read();
            if (!store.unlockedAchievements.Contains(achievementId))
            {
                store.unlockedAchievements.Add(achievementId);
                store.Write();
            }
            callback(true);
        }
    }
}
