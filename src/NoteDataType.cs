/// <summary>
/// Marks a note as alone at its time or sharing that time with others. SINGLE_NOTE is the default
/// value.
/// </summary>
public enum NoteDataType
{
    SINGLE_NOTE,
    MULTI_NOTE
}
