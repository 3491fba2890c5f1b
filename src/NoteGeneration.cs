/*
 * Turns MIDI file bytes into a NoteData list for one difficulty, reporting through callbacks
 * instead of a return value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvezo.Data;
using MidiCS;
using MidiCS.Events;

public class NoteGeneration
{
    public static void LoadFileContent(byte[] data, Difficulty difficulty, Action<List<NoteData>> onResult, Action<string> onError)
    {
        var midiFile = MidiFileReader.FromBytes(data);
        if (midiFile == null)
        {
            onError("Can't read the MIDI file");
            return;
        }

        // Only tracks containing note-on events count. If there are none, the result is an empty
        // list rather than an error.
        var tracks = midiFile.Tracks.Where(t => t.Messages.Any(x => x is NoteOnEvent)).ToList();
        if (tracks.Count == 0)
        {
            onResult(new List<NoteData>());
            return;
        }

        // The difficulty's numeric value picks the track, clamped to the last one. Example:
        // difficulty 3 with two note tracks uses track 1.
        var notes = MidiUtils.MidiToNoteData(tracks[Math.Min((int)difficulty, tracks.Count - 1)], new float[0]);
        // Notes with identical atTime are flagged MULTI_NOTE, and the rest keep SINGLE_NOTE.
        foreach (var group in notes.GroupBy(x => x.atTime).Where(g => g.Count() > 1))
        {
            foreach (var note in group)
            {
                note.type = NoteDataType.MULTI_NOTE;
            }
        }
        onResult(notes);
    }
}
