/*
 * A Unity component that wraps a RhythmTool on the same GameObject. It analyses an AudioClip into
 * per-band onset times and writes them out as a MIDI file. It also loads MIDI text assets into
 * NoteData lists. Awake stores the single instance that the static methods use to start
 * coroutines, so Awake must run before any call. Start assigns rhythmTool and subscribes to its
 * events, so analysis needs Start to have run too. Results go into shared static fields that each
 * new analysis overwrites.
 */
using Evvezo.Data;
using MidiCS;
using MidiCS.Events;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Soomla;
using Object = UnityEngine.Object;
using Random = System.Random;


[RequireComponent(typeof(RhythmTool))]
public class MidiHelper : MonoBehaviour
{
    public enum MidiType
    {
        Default = -1,
        SuperEasy = 0,
        Easy = 1,
        Normal = 2,
        Advanced = 3,
        SuperHard = 4
    }

    #region protected properties

    /// <summary>
    /// Filled in Start from the same GameObject, which RequireComponent guarantees has a
    /// RhythmTool.
    /// </summary>
    private static RhythmTool rhythmTool;
    
    /// <summary>
    /// DoGetTimeNotes clears this before loading and polls it; the SongLoaded handler set up in
    /// Start sets it back to true.
    /// </summary>
    public static bool isLoaded;
    /// <summary>
    /// Three lists of onset times in seconds, filled from RhythmTool's low (0), mid (1) and high
    /// (2) bands.
    /// </summary>
    public static List<float>[] timeNotes;
    public static int bpm;
    public static Beat firstBeat;
    public static int totalBeats;
    
    #endregion

    public static List<NoteData> noteDatas;

    #region private properties

    private static MidiHelper instance = null;

    #endregion
    

    private void Awake()
    {
        // If several components wake, the last one to run Awake becomes the one whose coroutines
        // serve every static call.
        instance = this;

        ResetData();
    }

    private static void ResetData()
    {
        bpm = 0;
        totalBeats = 0;
        firstBeat = new Beat(0, 0, 0);
        timeNotes = new List<float>[3];
        timeNotes[0] = new List<float>();
        timeNotes[1] = new List<float>();
        timeNotes[2] = new List<float>();
        noteDatas = new List<NoteData>();
    }

    void Start()
    {
        // Keeps an already cached static reference instead of looking it up again.
        rhythmTool = rhythmTool == null ? GetComponent<RhythmTool>() : rhythmTool;

        if (rhythmTool)
        {
            rhythmTool.SongLoaded += () =>
            {
                isLoaded = true;
            };


            rhythmTool.AnalyzeProcess += process =>
            {
                OnProcessChanged?.Invoke(process);
            };
        }
    }

    public static void AudioClipToMidiFile(Action<bool> onDone, AudioClip audioClip, string pathFile = null,
        float minRank = 4,
        float minStrength = 5,
        float maxStrength = 20, 
        float skipTime = 0.5f)
    {
        // The callback runs after onset analysis, so rhythmTool.beats refers to the clip that was
        // just analysed.
        GetTimeNotes(list =>
            {
                if (rhythmTool.beats != null && rhythmTool.beats.Any())
                {
                    // Floors the average of all beat bpm values, for example 120.4 and 121.0
                    // average to 120.7 and give 120.
                    bpm = Mathf.FloorToInt(rhythmTool.beats.Average(x => x.Value.bpm));
                    totalBeats = rhythmTool.beats.Count();
                    firstBeat = rhythmTool.beats.FirstOrDefault().Value;
                }

                noteDatas = MidiUtils.ConvertToNoteDatas(list, 0.1f);

                // Drops from the front as many notes as start before skipTime, which removes
                // exactly those notes when the list is ordered by atTime. For example, times 0.2,
                // 0.4 and 0.7 with skipTime 0.5 give a count of 2, leaving 0.7.
                noteDatas = noteDatas.Skip(noteDatas.Count(x => x.atTime < skipTime)).ToList();

                MidiUtils.NoteDataToFileMidi(onDone, pathFile, noteDatas, 480, 500000u);

            }, audioClip, minRank, minStrength, maxStrength);
    }

    public static void GetTimeNotes(Action<List<float>[]> onDone, AudioClip _audioClip,
        float minRank = 4,
        float minStrength = 5,
        float maxStrength = 20)
    {
        // Uses the instance set in Awake, so calling this before Awake fails.
        instance.StartCoroutine(DoGetTimeNotes(onDone, _audioClip, minRank, minStrength, maxStrength));
    }

    private static IEnumerator DoGetTimeNotes(Action<List<float>[]> onDone, AudioClip audioClip,
        float onSetMinRank = 4,
        float onSetMinStrength = 5,
        float onSetMaxStrength = 20)
    {
        // Clearing the flag before assigning the clip makes the wait loop below block until this
        // clip's SongLoaded fires.
        isLoaded = false;
        rhythmTool.FreeMemory();

        rhythmTool.preAnalyze = true;
        rhythmTool.audioClip = audioClip;

        // Yields one frame at a time until the SongLoaded handler sets isLoaded.
        while (!isLoaded)
        {
            yield return null;
        }
        
        rhythmTool.preAnalyze = false;

        // Resets the shared results before refilling them. The array handed out by an earlier call
        // is not cleared, because ResetData builds new lists.
        ResetData();

        foreach (var item in rhythmTool.low.onsets.Values)
        {
            // An onset is dropped only when its rank is below the minimum and its strength lies
            // outside the min–max range. With the defaults, rank 3 and strength 25 is dropped,
            // rank 3 and strength 10 is kept, and rank 5 and strength 25 is kept.
            if (item.rank < onSetMinRank && (item.strength > onSetMaxStrength || item.strength < onSetMinStrength))
            {
                continue;
            }
            // Turns the frame index into seconds, for example index 100 with a frame length of
            // 0.02 gives 2 s.
            float positionSec = (item.index * rhythmTool.getFrameLength());
            timeNotes[0].Add(positionSec);
        }
        
        foreach (var item in rhythmTool.mid.onsets.Values)
        {
            if (item.rank < onSetMinRank && (item.strength > onSetMaxStrength || item.strength < onSetMinStrength))
            {
                continue;
            }
            float positionSec = (item.index * rhythmTool.getFrameLength());
            timeNotes[1].Add(positionSec);
        }
        
        foreach (var item in rhythmTool.high.onsets.Values)
        {
            if (item.rank < onSetMinRank && (item.strength > onSetMaxStrength || item.strength < onSetMinStrength))
            {
                continue;
            }
            float positionSec = (item.index * rhythmTool.getFrameLength());
            timeNotes[2].Add(positionSec);
        }

        onDone?.Invoke(timeNotes);
    }

    /// <summary>
    /// The default midiType of -1 equals MidiType.Default and sends the bytes to GetNotes; any
    /// other value goes through GetNotesByAma.
    /// </summary>
    public static void LoadMidi(Action<float, List<NoteData>> actionOnLoad, string fileName, int midiType = -1, bool isAsync = true)
    {
        instance.StartCoroutine(DoLoadMidi(actionOnLoad, fileName, midiType, isAsync));
    }

    public static IEnumerator DoLoadMidi(Action<float, List<NoteData>> actionOnLoad, string fileName, int midiType = -1, bool isAsync = true)
    {
        if (isAsync)
        {
            yield return WWWHelper.DoLoadResourceAsync<TextAsset>((status, result) =>
            {
                // Only a status of 1 with a non-null asset counts as success. The parsed list is
                // reported with Status.Loaded, and any failure reports Status.Error with a null
                // list.
                if (status == 1 && result != null)
                {
                    if (midiType == (int)MidiType.Default)
                    {
                        GetNotes(s => actionOnLoad((int)Status.Loaded, s), midiType, result.bytes);
                    }
                    else
                    {
                        GetNotesByAma(s => actionOnLoad((int)Status.Loaded, s), midiType, result.bytes);
                    }
                }
                else
                {
                    actionOnLoad((int)Status.Error, null);
                }
                    
            }, fileName);
        }
        else
        {
            yield return WWWHelper.DoLoadResourceAsync<TextAsset>((status, result) =>
            {
                if (status == 1 && result != null)
                {
                    if (midiType == (int)MidiType.Default)
                    {
                        GetNotes(s => actionOnLoad((int)Status.Loaded, s), midiType, result.bytes);
                    }
                    else
                    {
                        GetNotesByAma(s => actionOnLoad((int)Status.Loaded, s), midiType, result.bytes);
                    }
                }
                else
                {
                    actionOnLoad((int)Status.Error, null);
                }
                    
            }, fileName);
            
        }
    }

    public static void GetNotes(Action<List<NoteData>> actionOnDone, int midiType, byte[] data)
    {
        var midiFile = MidiFileReader.FromBytes(data);

        if (midiFile != null)
        {
            // Takes the first track that holds at least one NoteOnEvent and ignores any others.
            var miditrack = midiFile.Tracks.Where(t => t.Messages.Any(x => x is NoteOnEvent)).FirstOrDefault();
            if (miditrack != null)
            {
                var list = MidiUtils.MidiToNoteData(miditrack, new float[0]);
                if (list.Count > 0)
                {
                    UILog.Log("[GetNotes]: Total: " + list.Count + " Difficulty: " + (MidiType)midiType, false);
                }
                else
                {
                    // An empty list is still passed to the caller; it is only logged as an error.
                    UILog.LogError("[GetNotes]: Total: " + list.Count + " Difficulty: " + (MidiType)midiType);
                }
                actionOnDone.Invoke(list);
            }
            else
            {
                // A missing note track or an unreadable file is reported to the caller as null.
                actionOnDone.Invoke(null);
                UILog.LogError("[GetNotes] Ex: MidiTrack Null");
            }
        }
        else
        {
            actionOnDone.Invoke(null);
            UILog.LogError("[GetNotes] Ex: MidiFile Null");
        }
    }

    public static void GetNotesByAma(Action<List<NoteData>> actionOnDone, int midiType, byte[] data)
    {
        // Casts the numeric midiType straight to Difficulty, so the two enums are matched by
        // number, not by name.
        NoteGeneration.LoadFileContent(data, (Evvezo.Data.Difficulty) midiType, result =>
        {
            if (result != null && result.Count > 0)
            {
                UILog.Log("[GetNotesByAma]: Total: " + result.Count + " Difficulty: " + (MidiType)midiType
                    + " MultiCount: " + result.Count(x => x.type == NoteDataType.MULTI_NOTE), false);
            }
            else
            {
                UILog.LogError("[GetNotesByAma]: Total: " + (result != null ? result.Count : 0) + " Difficulty: " + (MidiType)midiType);
            }

            // A null or empty result gives the caller null; otherwise the result is converted
            // through MidiUtils.MidiToNoteData.
            if (result != null && result.Any())
            {
                actionOnDone.Invoke(MidiUtils.MidiToNoteData(result));
            }
            else
            {
                actionOnDone.Invoke(null);
            }
        }, resError =>
        {
            // A load error is logged and reported as null, the same as an empty result.
            UILog.LogError("[GetNotesByAma] Ex: " + resError);
            actionOnDone.Invoke(null);
        });
    }

    public enum Status
    {
        Error = -1,
        Loading = 0,
        Loaded = 1,
        AnalyzeProcess = 2,
        Created = 3,
    }

    public delegate void ProcessChangedEvent(float process = 0);

    /// <summary>
    /// Raised with RhythmTool's analysis progress by the handler subscribed in Start.
    /// </summary>
    public static event ProcessChangedEvent OnProcessChanged;
}
