/*
 * Common contract for parsed MIDI messages: each exposes its absolute time in ticks.
 */
namespace MidiCS
{
    public interface IMidiMessage
    {
        long AbsoluteTime { get; }
    }
}
