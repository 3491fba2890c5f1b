/*
 * Wraps Google Play Games sign-in, leaderboards, achievements and cloud saved games in one scene
 * component, reached through the static instance. Most public actions go through
 * SignIn(Action<bool>). It sets up the platform once, authenticates if needed, copies the sign-in
 * state into an optional toggle and a stored "authenticated" flag, and then runs the caller's
 * continuation. Saved-game calls are chained: open, then the opened handler, then commit or read,
 * with the caller's callback passed along. That callback gets the library status cast to int, or
 * -1 to -4 for local failures. Save data is JSON from JsonUtility, stored as ASCII bytes under
 * saveName.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class GooglePlayGamesHelper : MonoBehaviour
{
    public string saveName;
    public Toggle authenticatedToggle;

    /// <summary>
    /// Static, so the platform setup in Initialize runs once per process even if there are several
    /// components. It stays false when setup throws, so a later call tries again.
    /// </summary>
    public static bool isInitialized;
    public static bool isBusy;

    /// <summary>
    /// Assigned in Awake, so whichever component wakes last is the one held here.
    /// </summary>
    public static GooglePlayGamesHelper instance;

    public bool initializeAtStart = true;

    private static System.Action<bool> onDoneAction;

    private static System.Action<bool> onSnapshotSelectedAction;

    private static System.Action<CommonStatusCodes, PlayerStats> onStatsLoadedAction;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        if (initializeAtStart)
            Initialize();
    }

    public void Initialize()
    {
        if (!isInitialized)
        {
            try
            {
                // EnableSavedGames is what makes the SavedGame client usable by SaveCloud,
                // LoadCloud and DeleteGameData.
                PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
                PlayGamesPlatform.InitializeInstance(config);
                PlayGamesPlatform.DebugLogEnabled = true;
                // Activate makes PlayGamesPlatform the Social.Active implementation, which the
                // later casts of Social.Active to PlayGamesPlatform depend on.
                PlayGamesPlatform.Activate();
                // Set only after every setup step has succeeded.
                isInitialized = true;
            }
            catch (Exception x)
            {
                UILog.LogError("[GPGHelper]: Exception: " + x.Message);
            }
        }
    }

    public static bool IsAuthenticated()
    {
        // Unlike the other methods, this one checks Social.localUser for null before reading it.
        if (Social.localUser != null)
            return Social.localUser.authenticated;
        return false;
    }

    public void AuthenticatedCheck()
    {
        // A stored flag of 1 means the last recorded sign-in succeeded, so authentication is
        // attempted again even while the user is not yet signed in.
        if (Social.localUser.authenticated || PlayerPrefs.GetInt("authenticated", 0) == 1)
            SignIn(null);
    }

    public void SignIn()
    {
        // Toggle handler: it does nothing without an assigned toggle, and otherwise signs out when
        // signed in and signs in when signed out.
        if (authenticatedToggle != null)
        {
            if (Social.localUser.authenticated)
                SignOut();
            else
                SignIn(null);
        }
    }

    /// <summary>
    /// Every branch, including the exception handler, syncs the toggle (when one is assigned) and
    /// the stored flag and then reports the result. actionOnDone may be null.
    /// </summary>
    public void SignIn(System.Action<bool> actionOnDone)
    {
        try
        {
            Initialize();
            if (!Social.localUser.authenticated)
            {
                // Authenticate completes asynchronously, so the toggle, the stored flag and
                // actionOnDone are all handled inside its callback.
                Social.localUser.Authenticate((bool success) =>
                {
                    if (success)
                    {
                        // A failure to set popup gravity is only logged and does not change the
                        // success value passed on.
                        try
                        {
                            ((PlayGamesPlatform)Social.Active).SetGravityForPopups(Gravity.TOP);
                        }
                        catch (Exception x)
                        {
                            UILog.LogError("[GPGHelper] Authenticate: " + x.Message);
                        }
                    }

                    if (authenticatedToggle != null)
                        authenticatedToggle.isOn = Social.localUser.authenticated;
                    PlayerPrefs.SetInt("authenticated", success ? 1 : 0);
                    PlayerPrefs.Save();
                    if (actionOnDone != null)
                        actionOnDone.Invoke(success);
                });
            }
            else
            {
                if (authenticatedToggle != null)
                    authenticatedToggle.isOn = Social.localUser.authenticated;
                PlayerPrefs.SetInt("authenticated", Social.localUser.authenticated ? 1 : 0);
                PlayerPrefs.Save();
                if (actionOnDone != null)
                    actionOnDone.Invoke(Social.localUser.authenticated);
            }
        }
        catch (Exception x)
        {
            // Even when an exception is thrown, the caller's continuation still runs, with the
            // current sign-in state.
            if (authenticatedToggle != null)
                authenticatedToggle.isOn = Social.localUser.authenticated;
            UILog.LogError("[GPGHelper] Authenticate: " + x.Message);
            PlayerPrefs.SetInt("authenticated", Social.localUser.authenticated ? 1 : 0);
            PlayerPrefs.Save();
            if (actionOnDone != null)
                actionOnDone.Invoke(Social.localUser.authenticated);
        }
    }

    public void SignOut()
    {
        // The state is read again after signing out, so the toggle and stored flag record whatever
        // the platform now reports.
        PlayGamesPlatform.Instance.SignOut();
        if (authenticatedToggle != null)
            authenticatedToggle.isOn = Social.localUser.authenticated;
        PlayerPrefs.SetInt("authenticated", Social.localUser.authenticated ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void GetStats()
    {
        // The stats request is made whatever signedIn is.
        SignIn((bool signedIn) =>
        {
            ((PlayGamesLocalUser)Social.localUser).GetStats((CommonStatusCodes status, PlayerStats stats) =>
            {
                if ((int)status <= 0 && stats.HasDaysSinceLastPlayed())
                {
                }
            });
        });
    }

    /// <summary>
    /// If the user is not signed in and requireSignIn is false, or sign-in fails, actionOnDone is
    /// never called. The catch only covers exceptions thrown synchronously here, not ones thrown
    /// inside the callbacks.
    /// </summary>
    public void LeaderboardAddScore(System.Action<bool> actionOnDone, string id, long score, bool requireSignIn = false)
    {
        try
        {
            if (Social.localUser.authenticated)
            {
                // The score goes through the generic Social API, with id used as the leaderboard
                // id.
                Social.ReportScore(score, id, (bool success) =>
                {
                    if (actionOnDone != null)
                        actionOnDone.Invoke(success);
                });
            }
            else
            {
                if (requireSignIn)
                {
                    SignIn((bool signedIn) =>
                   {
                       if (signedIn)
                       {
                           Social.ReportScore(score, id, (bool success) =>
                           {
                               if (actionOnDone != null)
                                   actionOnDone.Invoke(success);
                           });
                       }
                   });
                }
            }
        }
        catch (Exception)
        {
            if (actionOnDone != null)
                actionOnDone.Invoke(false);
        }
    }

    public void LeaderboardUIShow(string id)
    {
        // The leaderboard UI opens only after sign-in succeeds, and a failed sign-in is silent.
        SignIn((bool isSigned) =>
       {
           if (isSigned)
           {
               try
               {
                   PlayGamesPlatform.Instance.ShowLeaderboardUI(id, (UIStatus status) =>
                   {
                   });
               }
               catch (Exception x)
               {
                   UILog.LogError("[GPGHelper] LeaderboardUIShow: " + x);
               }
           }
       });
    }

    public void LeaderBoardShowData(string id)
    {
        // No sign-in step is taken here, so loading scores relies on whatever authentication
        // already exists.
        ILeaderboard lb = PlayGamesPlatform.Instance.CreateLeaderboard();
        lb.id = id;
        lb.LoadScores((loaded) =>
        {
            if (loaded)
            {
                LeaderBoardLoadUsersAndDisplay(lb);
            }
        });
    }

    void LeaderBoardLoadUsersAndDisplay(ILeaderboard lb)
    {
        // Collects one user id per loaded score so that all profiles can be fetched in a single
        // LoadUsers call.
        List<string> userids = new List<string>();
        foreach (IScore score in lb.scores)
        {
            userids.Add(score.userID);
        }
        Social.LoadUsers(userids.ToArray(), (users) =>
        {
            string lbData = "LeaderBoardLoadUsersAndDisplay : " + lb.title + " count = " + lb.scores.Length;

            foreach (var score in lb.scores)
            {
                // Matches each score to its loaded profile by user id.
                var user = System.Array.Find(users, u => u.id == score.userID);
                // Scores whose profile was not returned are left out of the text.
                if(user != null)
                    lbData += "\n" + score.formattedValue + " by " + (user != null ? user.userName : "**Unk_" + score.userID + "**");
            }
        });
    }

    /// <summary>
    /// The achievement is looked up first. If it is missing or already unlocked, nothing is sent
    /// and actionOnDone is not called. An incremental achievement advances by step, and any other
    /// achievement is unlocked outright, ignoring step.
    /// </summary>
    public void AchievementIncrementing(System.Action<bool> actionOnDone, string id, int step, bool requireSignIn = false)
    {
        try
        {
            if (Social.localUser.authenticated)
            {
                Achievement ach = PlayGamesPlatform.Instance.GetAchievement(id);
                if (ach != null)
                {
                    if (!ach.IsUnlocked)
                    {
                        if (ach.IsIncremental)
                        {
                            PlayGamesPlatform.Instance.IncrementAchievement(id, step, (bool success) =>
                            {
                                if (actionOnDone != null)
                                    actionOnDone.Invoke(success);
                            });
                        }
                        else
                        {
                            PlayGamesPlatform.Instance.UnlockAchievement(id, (bool success) =>
                            {
                                if (actionOnDone != null)
                                    actionOnDone.Invoke(success);
                            });
                        }
                    }
                }
            }
            else
            {
                if (requireSignIn)
                {
                    SignIn((bool signedIn) =>
                    {
                        if (signedIn)
                        {
                            // The retry omits requireSignIn, which then defaults to false, so a
                            // second failure to authenticate cannot start another sign-in.
                            AchievementIncrementing(actionOnDone, id, step);
                        }
                    });
                }
            }
        }
        catch (Exception x)
        {
            UILog.LogError("[GPGHelper] AchievementIncrementing: " + x.Message);
            if (actionOnDone != null)
                actionOnDone.Invoke(false);
        }
    }

    public void AchievementsShow()
    {
        // The achievements UI opens only after sign-in succeeds.
        SignIn((bool signedIn) =>
        {
            if (signedIn)
            {
                Social.ShowAchievementsUI();
            }
        });
    }

    #region Saved Game
    /// <summary>
    /// T is the type that data is cast to for JSON serialization. Reports -3 when sign-in fails, so
    /// actionOnDone must be non-null on that path.
    /// </summary>
    public void SaveGameData<T>(System.Action<int> actionOnDone, object data) where T : class
    {
        if (Social.localUser.authenticated)
            SaveCloud<T>(actionOnDone, data);
        else
        {
            SignIn((bool signedIn) =>
            {
                if (signedIn)
                    SaveCloud<T>(actionOnDone, data);
                else
                    actionOnDone.Invoke(-3);
            });
        }
    }

    /// <summary>
    /// Reports -3 with a null value when sign-in fails.
    /// </summary>
    public void LoadGameData<T>(System.Action<int, T> actionOnDone) where T : class
    {
        UILog.Log("[GPGHelper] LoadGameData Authenticated: " + Social.localUser.authenticated, false);
        if (Social.localUser.authenticated)
            LoadCloud(actionOnDone);
        else
        {
            SignIn((bool signedIn) =>
            {
                if (signedIn)
                    LoadCloud(actionOnDone);
                else
                    actionOnDone.Invoke(-3, null);
            });
        }
    }

    /// <summary>
    /// Reports -4 for null data and -2 when opening throws synchronously. The true argument asks
    /// the library to prefetch both versions' bytes on conflict, so ResolveConflict receives data
    /// arrays.
    /// </summary>
    void SaveCloud<T>(System.Action<int> actionOnDone, object data) where T : class
    {
        if (data != null)
        {
            try
            {
                ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithManualConflictResolution(saveName, DataSource.ReadCacheOrNetwork, true, ResolveConflict, (SavedGameRequestStatus status, ISavedGameMetadata metadata) =>
                {
                    OnSavedGameOpened<T>(actionOnDone, data, status, metadata);
                });
            }
            catch (Exception x)
            {
                actionOnDone.Invoke(-2);
                UILog.LogError("[GPGHelper] SaveCloud: " + x);
            }
        }
        else
        {
            actionOnDone.Invoke(-4);
            UILog.LogError("[GPGHelper] SaveCloud: data NULL");
        }
    }

    /// <summary>
    /// Uses the same file name and resolver as SaveCloud, so a load can also trigger conflict
    /// resolution.
    /// </summary>
    void LoadCloud<T>(System.Action<int, T> actionOnDone) where T : class
    {
        try
        {
            ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithManualConflictResolution(saveName, DataSource.ReadCacheOrNetwork, true, ResolveConflict, (SavedGameRequestStatus status, ISavedGameMetadata metadata) =>
            {
                OnLoadedGameOpened<T>(actionOnDone, status, metadata);
            });
        }
        catch (Exception x)
        {
            actionOnDone.Invoke(-2, null);
            UILog.LogError("[GPGHelper] LoadCloud: " + x);
        }
    }

    /// <summary>
    /// Picks the version that has data, and when both have data, the one with the later
    /// LastModifiedTimestamp. For example, if original was modified at 10:05 and unmerged at 10:00,
    /// original wins.
    /// </summary>
    void ResolveConflict(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData)
    {
        if (originalData == null)
        {
            resolver.ChooseMetadata(unmerged);
        }
        else if (unmergedData == null)
        {
            resolver.ChooseMetadata(original);
        }
        else
        {
            string originalStr = Encoding.ASCII.GetString(originalData);
            string unmergedStr = Encoding.ASCII.GetString(unmergedData);
            
            if (original.LastModifiedTimestamp > unmerged.LastModifiedTimestamp)
            {
                resolver.ChooseMetadata(original);
            }
            else if (unmerged.LastModifiedTimestamp > original.LastModifiedTimestamp)
            {
                resolver.ChooseMetadata(unmerged);
            }
            else
            {
                // Equal timestamps keep original.
                resolver.ChooseMetadata(original);
            }
        }
    }

    /// <summary>
    /// Only a successful open goes on to the commit. Any other status is passed straight to
    /// actionOnDone, with no null check.
    /// </summary>
    void OnSavedGameOpened<T>(System.Action<int> actionOnDone, object data, SavedGameRequestStatus status, ISavedGameMetadata game) where T : class
    {
        if (status == SavedGameRequestStatus.Success)
        {
            OnSaveGameDone<T>(actionOnDone, data, game);
        }
        else
        {
            actionOnDone.Invoke((int)status);
        }
    }

    void OnLoadedGameOpened<T>(System.Action<int, T> actionOnDone, SavedGameRequestStatus status, ISavedGameMetadata game) where T : class
    {
        if (status == SavedGameRequestStatus.Success)
        {
            OnLoadGameDone(actionOnDone, game);
        }
        else
        {
            actionOnDone.Invoke((int)status, null);
        }
    }

    void OnSaveGameDone<T>(System.Action<int> actionOnDone, object data, ISavedGameMetadata game) where T : class
    {
        if (data != null && game != null)
        {
            // Encoding.ASCII replaces characters outside 0–127 with '?', so only ASCII text in the
            // JSON round-trips unchanged.
            byte[] savedData = Encoding.ASCII.GetBytes(ToString<T>(data));
            if (savedData != null && savedData.Length > 0)
            {
                // A builder with nothing set produces an update that leaves the description,
                // playtime and cover image as they were, so only the bytes change.
                var builder = new SavedGameMetadataUpdate.Builder();
                SavedGameMetadataUpdate updatedMetadata = builder.Build();
                ((PlayGamesPlatform)Social.Active).SavedGame.CommitUpdate(game, updatedMetadata, savedData, (SavedGameRequestStatus status, ISavedGameMetadata metaData) =>
                {
                    // The final result is the commit status, not the open status.
                    if (actionOnDone != null)
                        actionOnDone.Invoke((int)status);
                });
            }
            else
            {
                // -1 means there were no bytes to write or no opened game.
                if (actionOnDone != null)
                    actionOnDone.Invoke(-1);
            }
        }
        else
        {
            if (actionOnDone != null)
                actionOnDone.Invoke(-1);
        }
    }

    void OnLoadGameDone<T>(System.Action<int, T> actionOnDone, ISavedGameMetadata game) where T : class
    {
        ((PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(game, (SavedGameRequestStatus status, byte[] savedData) =>
        {
            // Zero-length data yields a null value, even when the status is Success.
            if (status == SavedGameRequestStatus.Success && savedData.Length > 0)
            {
                string decodedStr = Encoding.ASCII.GetString(savedData);
                // ToObject returns null when parsing fails, so a success status can arrive with a
                // null T.
                actionOnDone.Invoke((int)status, (T)ToObject<T>(decodedStr));
            }
            else
            {
                actionOnDone.Invoke((int)status, null);
            }
        });
    }

    public void DeleteGameData(System.Action<int> actionOnDone)
    {
        ISavedGameClient saveGameClient = PlayGamesPlatform.Instance.SavedGame;
        // Unlike save and load, deletion uses automatic resolution that keeps the version with the
        // longest playtime, and it does not sign in first.
        saveGameClient.OpenWithAutomaticConflictResolution(saveName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime,
            (status, game) =>
            {
                DeleteSavedGame(actionOnDone, status, game);
            });
    }

    void DeleteSavedGame(System.Action<int> actionOnDone, SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        // Delete is called without a result callback, so actionOnDone gets the open status rather
        // than the outcome of the deletion.
        if (status == SavedGameRequestStatus.Success)
        {
            ISavedGameClient saveGameClient = PlayGamesPlatform.Instance.SavedGame;
            saveGameClient.Delete(game);
        }

        if (actionOnDone != null)
            actionOnDone.Invoke((int)status);
    }

    /// <summary>
    /// Returns null for null data, and also when the cast to T or the serialization throws.
    /// </summary>
    string ToString<T>(object data) where T : class
    {
        if (data != null)
        {
            try
            {
                return JsonUtility.ToJson((T)data);
            }
            catch (Exception x)
            {
                UILog.LogError("[GPGHelper] ToString: " + x.Message + "\n" + x.StackTrace);
                return null;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns null when JsonUtility throws on malformed JSON.
    /// </summary>
    object ToObject<T>(string data) where T : class
    {
        try
        {
            return JsonUtility.FromJson<T>(data);
        }
        catch (Exception x)
        {
            UILog.LogError("[GPGHelper] ToObject: " + x.Message + "\n" + x.StackTrace);
            return null;
        }
    }
    #endregion
}
