/*
 * Converts raw MIDI bytes into the MidiCS model with NAudio. It keeps only note-on events for each
 * track plus one tempo for the whole file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NAudio.Midi;

namespace MidiCS
{
    public static class MidiFileReader
    {
        public static MidiFile FromBytes(byte[] data)
        {
            NAudio.Midi.MidiFile file;
            try
            {
                // Any parse failure returns null, which NoteGeneration reports as an error.
                file = new NAudio.Midi.MidiFile(new MemoryStream(data), false);
            }
            catch
            {
                return null;
            }

            // Only the first tempo event across all tracks is used. Later tempo changes are
            // ignored, and every track shares one bpm.
            var tempo = file.Events.SelectMany(e => e).OfType<TempoEvent>().FirstOrDefault();
            // Divides 60,000,000 microseconds per minute by microseconds per quarter, so 500000
            // gives 120. Without a tempo event, 120 is assumed.
            float bpm = tempo != null ? 60000000f / tempo.MicrosecondsPerQuarterNote : 120f;

            var tracks = new List<MidiTrack>();
            for (int i = 0; i < file.Tracks; i++)
            {
                var events = file.Events.GetTrackEvents(i);
                var messages = events.Where(MidiEvent.IsNoteOn)
                    .Select(e => (IMidiMessage)new Events.NoteOnEvent(e.AbsoluteTime, ((NoteEvent)e).NoteNumber))
                    .ToList();
                var name = events.OfType<TextEvent>().FirstOrDefault(e => e.MetaEventType == MetaEventType.SequenceTrackName);
                // Track length is the last event's tick, or 0 for an empty track. The name comes
                // from the first sequence or track name event, otherwise null.
                var track = new MidiTrack(messages, events.Count > 0 ? events.Last().AbsoluteTime : 0, name != null ? name.Text : null);
                track.Bpm = bpm;
                track.TicksPerQuarter = file.DeltaTicksPerQuarterNote;
                tracks.Add(track);
            }
            return new MidiFile(tracks);
        }
    }
}
