/*
 * Holds the list of tracks read by MidiFileReader. The list is set once, in the constructor.
 */
using System.Collections.Generic;

namespace MidiCS
{
    public class MidiFile
    {
        public List<MidiTrack> Tracks { get; private set; }

        public MidiFile(List<MidiTrack> tracks)
        {
            Tracks = tracks;
        }
    }
}
