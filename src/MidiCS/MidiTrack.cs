/*
 * Holds one MIDI track's messages, total tick count and name, which are set once by the
 * constructor; Bpm and TicksPerQuarter stay writable afterwards.
 */
using System.Collections.Generic;

namespace MidiCS
{
    public class MidiTrack
    {
        public static int Grid = 16;
        public string Name { get; private set; }
        public long TotalTicks { get; private set; }

        public List<IMidiMessage> Messages { get; private set; }

        public float Bpm { get; set; }
        public int TicksPerQuarter { get; set; }

        public MidiTrack(List<IMidiMessage> messages, long totalTicks, string name)
        {
            Name = name;
            Messages = messages;
            TotalTicks = totalTicks;
        }
    }
}
