/*
 * Converts between MIDI tracks and NoteData lists. It reads note-on ticks as seconds, drops
 * duplicate times, merges several time lists with a minimum spacing, and writes notes back out as
 * a single-track MIDI file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MidiCS;
using NAudio.Midi;

public class MidiUtils
{
    public static List<NoteData> MidiToNoteData(MidiTrack track, float[] skipNotes)
    {
        // Seconds per tick at a constant tempo. Example: 120 bpm and 480 ticks per quarter give 60
        // / 57600, so tick 960 is 1 second.
        double secondsPerTick = 60.0 / (track.Bpm * track.TicksPerQuarter);
        return track.Messages.OfType<MidiCS.Events.NoteOnEvent>()
            .Where(x => !skipNotes.Contains(x.NoteNumber))
            .OrderBy(x => x.AbsoluteTime)
            .Select(x => new NoteData { atTime = (float)(x.AbsoluteTime * secondsPerTick) })
            .ToList();
    }

    /// <summary>
    /// Keeps the first note at each exact atTime, in original order.
    /// </summary>
    public static List<NoteData> MidiToNoteData(List<NoteData> notes)
    {
        return notes.GroupBy(x => x.atTime).Select(g => g.First()).ToList();
    }

    /// <summary>
    /// Merges all lists, sorts them, and keeps a time only if it is at least spacing after the last
    /// kept one. Example with spacing 0.1: 1.0, 1.05, 1.12 keep 1.0 and 1.12.
    /// </summary>
    public static List<NoteData> ConvertToNoteDatas(List<float>[] timeNotes, float spacing)
    {
        var result = new List<NoteData>();
        foreach (var time in timeNotes.SelectMany(x => x).OrderBy(x => x))
        {
            if (result.Count == 0 || time - result[result.Count - 1].atTime >= spacing)
            {
                result.Add(new NoteData { atTime = time });
            }
        }
        return result;
    }

    public static void NoteDataToFileMidi(Action<bool> onDone, string path, List<NoteData> notes, int ticksPerQuarter, uint tempo)
    {
        try
        {
            var events = new MidiEventCollection(0, ticksPerQuarter);
            events.AddEvent(new TempoEvent((int)tempo, 0), 0);
            foreach (var note in notes)
            {
                // tempo is in microseconds per quarter, so seconds become quarters and then ticks.
                // Example: 1.5 s at 500000 with 480 ticks per quarter gives 1440.
                long ticks = (long)Math.Round(note.atTime * 1000000.0 / tempo * ticksPerQuarter);
                // Every note is pitch 60 at velocity 100 on channel 1, lasting a quarter of a
                // beat, and all go into track 0.
                var noteOn = new NAudio.Midi.NoteOnEvent(ticks, 1, 60, 100, ticksPerQuarter / 4);
                events.AddEvent(noteOn, 0);
                events.AddEvent(noteOn.OffEvent, 0);
            }
            events.PrepareForExport();
            NAudio.Midi.MidiFile.Export(path, events);
        }
        catch (Exception e)
        {
            UILog.LogError("[NoteDataToFileMidi] Ex: " + e.Message);
            onDone(false);
            return;
        }
        // onDone(true) runs outside the try, so an exception thrown by the callback itself is not
        // caught here.
        onDone(true);
    }
}
