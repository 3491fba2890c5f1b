/// <summary>
/// One note's time, in seconds when produced by MidiUtils.MidiToNoteData, plus whether another note
/// shares that exact time.
/// </summary>
public class NoteData
{
    public float atTime;
    public NoteDataType type;
}
