/*
 * Builds MIDI data in memory with NAudio and feeds it to the game's MIDI reader and converters. It
 * checks that note times come out in seconds, that notes sharing a time become chords, that bad
 * bytes reach the error callback, and that merged onsets survive a write and read back.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NAudio.Midi;
using Xunit;

public class MidiTests
{
    [Fact]
    public void MidiBytesGiveNoteTimesAndChords()
    {
        // 96 ticks per quarter at 400000 µs per quarter means 96 ticks is 0.4 s, so the notes fall
        // at 0, 0.4 and twice at 0.8 s.
        var events = new MidiEventCollection(1, 96);
        events.AddTrack();
        events.AddTrack();
        // The tempo goes in track 0 and the notes in track 1, which is the track read back below.
        events.AddEvent(new TempoEvent(400000, 0), 0);
        foreach (var (ticks, note) in new[] { (0L, 60), (96L, 62), (192L, 64), (192L, 67) })
        {
            var on = new NAudio.Midi.NoteOnEvent(ticks, 1, note, 100, 48);
            events.AddEvent(on, 1);
            events.AddEvent(on.OffEvent, 1);
        }
        events.PrepareForExport();
        var stream = new MemoryStream();
        NAudio.Midi.MidiFile.Export(stream, events);
        byte[] bytes = stream.ToArray();

        var track = MidiCS.MidiFileReader.FromBytes(bytes).Tracks[1];
        // The raw reader keeps both chord notes, giving times 0, 0.4, 0.8 and 0.8.
        Assert.Equal(new[] { 0f, 0.4f, 0.8f, 0.8f }, MidiUtils.MidiToNoteData(track, new float[0]).Select(n => n.atTime));

        List<NoteData> notes = null;
        NoteGeneration.LoadFileContent(bytes, Evvezo.Data.Difficulty.Normal, r => notes = r, e => Assert.Fail(e));
        // The two notes at 0.8 s are marked MULTI_NOTE; converting the list again folds them into
        // one entry, leaving 3.
        Assert.Equal(new[] { NoteDataType.SINGLE_NOTE, NoteDataType.SINGLE_NOTE, NoteDataType.MULTI_NOTE, NoteDataType.MULTI_NOTE }, notes.Select(n => n.type));
        Assert.Equal(3, MidiUtils.MidiToNoteData(notes).Count);

        string error = null;
        // Bytes that are not MIDI go to the error callback, and the result callback must not run.
        NoteGeneration.LoadFileContent(new byte[] { 1, 2, 3 }, Evvezo.Data.Difficulty.Easy, r => Assert.Fail("read junk"), e => error = e);
        Assert.NotNull(error);
    }

    [Fact]
    public void MergedOnsetsWriteAMidiThatReadsBack()
    {
        // With a 0.1 s window, 0.55 merges into 0.5, leaving onsets 0.5, 1 and 1.5.
        var merged = MidiUtils.ConvertToNoteDatas(new[] { new List<float> { 0.5f, 1f }, new List<float> { 0.55f }, new List<float> { 1.5f } }, 0.1f);
        string path = Path.GetTempFileName();
        bool? done = null;
        // The file is written at 480 ticks per quarter and 500000 µs per quarter; reading it back
        // must give the same three times.
        MidiUtils.NoteDataToFileMidi(ok => done = ok, path, merged, 480, 500000u);
        Assert.True(done);
        var track = MidiCS.MidiFileReader.FromBytes(File.ReadAllBytes(path)).Tracks[0];
        Assert.Equal(new[] { 0.5f, 1f, 1.5f }, MidiUtils.MidiToNoteData(track, new float[0]).Select(n => n.atTime));
        File.Delete(path);

        // A null path reports failure through the callback with false.
        MidiUtils.NoteDataToFileMidi(ok => done = ok, null, merged, 480, 500000u);
        Assert.False(done);
    }
}
