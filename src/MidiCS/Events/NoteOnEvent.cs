/*
 * Immutable note-on message holding its tick time and MIDI note number, built by MidiFileReader.
 */
namespace MidiCS.Events
{
    public class NoteOnEvent : IMidiMessage
    {
        public long AbsoluteTime { get; private set; }
        public int NoteNumber { get; private set; }

        public NoteOnEvent(long absoluteTime, int noteNumber)
        {
            AbsoluteTime = absoluteTime;
            NoteNumber = noteNumber;
        }
    }
}
