// Stand-in for the Google Play Games servers: the local player's id, scores, achievements and saved games, kept in GooglePlayGames/local_player.json under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace GooglePlayGames
{
    internal class PlayGamesStore
    {
        public string playerId;
        public DateTime lastPlayed;
        public Dictionary<string, long> scores = new Dictionary<string, long>();
        public Dictionary<string, int> achievementSteps = new Dictionary<string, int>();
        public List<string> unlockedAchievements = new List<string>();
        public Dictionary<string, SavedGameData> savedGames = new Dictionary<string, SavedGameData>();
        public Dictionary<string, SavedGameData> unmergedGames = new Dictionary<string, SavedGameData>();

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "GooglePlayGames", "local_player.json"); }
        }

        public static PlayGamesStore Read()
        {
            if (!File.Exists(FilePath))
                return new PlayGamesStore();
            return JsonConvert.DeserializeObject<PlayGamesStore>(File.ReadAllText(FilePath));
        }

        public void Write()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(this, Formatting.Indented));
        }
    }

    internal class SavedGameData
    {
        public int version;
        public DateTime lastModified;
        public byte[] data;
    }
}
