/*
 * Acts as the static hub for a game session. It loads and saves the player's UserData in
 * PlayerPrefs as JSON, merges downloaded track content into it, and starts a stage by fetching
 * MIDI and audio. Awake loads user data before Start requests content, and saving happens on pause
 * and after each change. Other components read the static fields (curStage, curTrack, GameConfig,
 * GameStatus) directly, and LoadStage uses curStage and curTrack, so both must be set before it
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameUIManager : MonoBehaviour
{
    public static GameUIManager instance;

    public static UserData UserData;
    public static GameConfig GameConfig;
    public static GameStatus GameStatus;
    public static Stage curStage;
    public static Track curTrack;
    public static StageViewSnap curStageView;
    public static MapView curMapView;
    public static CharacterView curCharView;
    public static bool easyMode;
    public static string installVersion;
    public static int lastHoursAgo;
    public static AdIronSourceVideoRewardHelper AdsRewarded;

    public string contentUrl;
    public PopupIAP popupIAP;
    public UIAnimation stagesCanvas;
    public Transform loadStageCanvas;
    public GameObject gamePlayCanvas;

    const string contentFile = "content.json";

    public static int totalStars
    {
        // Sum of rank over all stages. It needs UserData to be loaded first.
        get { return UserData.stages.Sum(x => x.rank); }
    }

    public static TimeSpan timeSpanFromFirstOpen
    {
        // firstTimeOpen is read as a tick count through the DateTime(long) constructor.
        get { return DateTime.Now - new DateTime(UserData.firstTimeOpen); }
    }

    private void Awake()
    {
        instance = this;
        AdsRewarded = FindObjectOfType<AdIronSourceVideoRewardHelper>();
        LoadUserData();
    }

    private void Start()
    {
        LoadContent();
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            SaveUserData();
        }
    }

    /// <summary>
    /// After the first run, installVersion is rewritten with its own stored value, so it keeps the
    /// version from the first launch.
    /// </summary>
    void LoadUserData()
    {
        installVersion = PlayerPrefs.GetString("installVersion", Application.version);
        PlayerPrefs.SetString("installVersion", installVersion);

        string json = PlayerPrefs.GetString("UserData");
        if (string.IsNullOrEmpty(json))
        {
            UserData = new UserData();
            // A fresh profile starts with full lives taken from its own gameConfig.
            UserData.currentLife = UserData.gameConfig.lifeMax;
            lastHoursAgo = 0;
        }
        else
        {
            UserData = JsonUtility.FromJson<UserData>(json);
            // Hours since the last save. updateTime is written by SaveUserData with
            // DateTime.ToString and read back with DateTime.Parse, and both use the current
            // culture.
            lastHoursAgo = (int)(DateTime.Now - DateTime.Parse(UserData.updateTime)).TotalHours;
        }
        UserData.totalOpen++;
        GameConfig = UserData.gameConfig;
        // Saving right away stamps a new updateTime, so the next launch measures from this one.
        SaveUserData();
    }

    public static void SaveUserData()
    {
        UserData.updateTime = DateTime.Now.ToString();
        PlayerPrefs.SetString("UserData", JsonUtility.ToJson(UserData));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Clearing progress also empties tracks, so MergeContent rebuilds both from the reloaded
    /// content.
    /// </summary>
    public void ResetGameData(bool resetProgress)
    {
        if (resetProgress)
        {
            UserData.stages.Clear();
            UserData.tracks.Clear();
        }
        WWWHelper.Delete(contentFile);
        LoadContent();
    }

    void LoadContent()
    {
        GameStatus = GameStatus.LOADING;
        WWWHelper.GetContent<string>((result, json) =>
        {
            // A result of 1 is the only one treated as success. Any other value is logged and the
            // existing data is kept.
            if (result == 1)
            {
                MergeContent(JsonUtility.FromJson<GameContentData>(json));
            }
            else
            {
                UILog.LogError("[GameUIManager] Content: " + result);
            }
            // Lists are refreshed even on failure, so they show whatever UserData already holds.
            GameStatus = GameStatus.WAIT;
            StageListView.instance.FillData();
            MapListView.instance.FillData();
        }, contentUrl, contentFile);
    }

    /// <summary>
    /// Tracks from content replace existing ones with the same id or are appended, then all tracks
    /// are sorted by index. Each track then gets a Stage matched by id, created if absent. Existing
    /// progress fields survive, while index, numb (1-based position after sorting) and unlockCost
    /// are refreshed.
    /// </summary>
    void MergeContent(GameContentData content)
    {
        foreach (var track in content.tracks)
        {
            int i = UserData.tracks.FindIndex(x => x.id == track.id);
            if (i >= 0)
            {
                UserData.tracks[i] = track;
            }
            else
            {
                UserData.tracks.Add(track);
            }
        }
        UserData.tracks = UserData.tracks.OrderBy(x => x.index).ToList();

        for (int i = 0; i < UserData.tracks.Count; i++)
        {
            var track = UserData.tracks[i];
            var stage = UserData.stages.FirstOrDefault(x => x.id == track.id);
            if (stage == null)
            {
                stage = new Stage() { id = track.id };
                UserData.stages.Add(stage);
            }
            stage.index = track.index;
            stage.numb = i + 1;
            stage.unlockCost = GameConfig.starToUnlockNewStage;
        }
        SaveUserData();
    }

    /// <summary>
    /// The clip is cached under the track id plus the extension of its URL. Only a result of 1
    /// initializes music.
    /// </summary>
    public static void LoadAudioClip()
    {
        WWWHelper.GetContent<AudioClip>((result, clip) =>
        {
            if (result == 1)
            {
                MusicController.Init(null, clip);
            }
        }, curTrack.urlAudio, curTrack.id + System.IO.Path.GetExtension(curTrack.urlAudio));
    }

    /// <summary>
    /// Play counters increase before the download, so a failed load still counts as a play. The
    /// flow runs MIDI bytes, then notes through MidiHelper, then the map build, then the audio clip
    /// load. The current music stops and the new clip is initialized. Once it is ready, the
    /// canvases swap and playback starts with the player's StartGame as callback.
    /// </summary>
    public void LoadStage()
    {
        GameStatus = GameStatus.LOADING;
        curStage.totalPlay++;
        UserData.totalStart++;
        WWWHelper.GetContent<byte[]>((result, bytes) =>
        {
            Action<List<NoteData>> onNotes = notes =>
            {
                MapRegenaration.instance.Build(MidiToGame.MidiToStepsCodev2(notes, curTrack.index, curTrack.speed, GameConfig.minPlayerSpeed));
                WWWHelper.GetContent<AudioClip>((audioResult, clip) =>
                {
                    MusicController.Stop(() => MusicController.Init(() =>
                    {
                        loadStageCanvas.gameObject.SetActive(false);
                        gamePlayCanvas.SetActive(true);
                        MusicController.Play(0, false, 0.5f, 0, MapRegenaration.instance.player.StartGame);
                    }, clip, false, false), false, 0);
                }, curTrack.urlAudio, curTrack.id + System.IO.Path.GetExtension(curTrack.urlAudio));
            };

            // Default-type MIDI goes through GetNotes, and every other midiType through
            // GetNotesByAma.
            if (curTrack.midiType == (int)MidiHelper.MidiType.Default)
            {
                MidiHelper.GetNotes(onNotes, curTrack.midiType, bytes);
            }
            else
            {
                MidiHelper.GetNotesByAma(onNotes, curTrack.midiType, bytes);
            }
        }, curTrack.urlMidi, curTrack.id + ".mid");
    }

    public void GetLivesByAds()
    {
        UserData.currentLife += GameConfig.lifeEachWatchAds;
        SaveUserData();
    }

    /// <summary>
    /// Counts how many pointStar thresholds progress reaches, capped at the last level index, and
    /// returns that level. Example: pointStar {30, 60, 90}, four levels and progress 65 give band
    /// 2. pointStar needs at least minTimePerNoteLevel.Length - 1 entries.
    /// </summary>
    public static float GetTimeLevelPerStarPoint(float progress)
    {
        int band = 0;
        while (band < GameConfig.minTimePerNoteLevel.Length - 1 && progress >= GameConfig.pointStar[band])
        {
            band++;
        }
        return GameConfig.minTimePerNoteLevel[band];
    }
}
