/*
 * Selects note times from a sorted list of note times for the camera, small-road and jump lists.
 * It ranks candidate turn indices by the time gap around each note, then keeps a fixed number of
 * them on every page of 20 notes. Each Get...Valid method builds a ranked candidate list with one
 * of the internal filters and passes it to PickPerPage, which calls Take once per page.
 * GameLevelHelperv2 reuses the internal filters and Take with a single overall quota instead. The
 * static Active flag gates every pick, because Take returns nothing when it is false.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameLevelHelper
{
    /// <summary>
    /// Read by Take. False makes every selection here and in GameLevelHelperv2 empty.
    /// </summary>
    public static bool Active = true;

    /// <summary>
    /// Page size in notes. A candidate index i falls on page i / 20.
    /// </summary>
    private static int notesPerPage = 20;

    /// <summary>
    /// Splits notes into runs where each note follows the previous one by less than 2 * msPerNote.
    /// Example with msPerNote 100: times 0, 100, 200, 500 give [[0, 100, 200], [500]], because 500
    /// - 200 = 300 reaches 200. Expects ascending times. An empty list gives no chains.
    /// </summary>
    public static List<List<double>> GetNoteChains(List<double> notes, float msPerNote)
    {
        List<List<double>> chains = new List<List<double>>();
        for (int i = 0; i < notes.Count; i++)
        {
            if (i == 0 || notes[i] - notes[i - 1] >= 2 * msPerNote)
            {
                chains.Add(new List<double>());
            }
            chains[chains.Count - 1].Add(notes[i]);
        }
        return chains;
    }

    public static List<double> GetCameraValid(List<double> notes, int trackIndex)
    {
        List<int> countPages;
        List<int> countValues;
        return PickPerPage(notes, CameraNotes(notes), trackIndex, out countPages, out countValues);
    }

    /// <summary>
    /// The chain threshold uses the larger of the two per-note times, so a slower current pace
    /// never splits chains more finely than the default pace would.
    /// </summary>
    public static List<double> GetSmallAtChainValid(List<double> notes, int trackIndex, float minTimeForSmallRoad, float msDefaultPerNote, float msCurrentPerNote)
    {
        List<int> countPages;
        List<int> countValues;
        return PickPerPage(notes, ChainEndNotes(notes, minTimeForSmallRoad, Mathf.Max(msDefaultPerNote, msCurrentPerNote)), trackIndex, out countPages, out countValues);
    }

    public static List<double> GetSmallValid(List<double> notes, List<double> chosen, int trackIndex, float minTimeForSmallRoad, out List<int> countPages, out List<int> countValues)
    {
        return PickPerPage(notes, SmallNotes(notes, chosen, minTimeForSmallRoad), trackIndex, out countPages, out countValues);
    }

    public static List<double> GetJumpValid(List<double> notes, List<double> smallNotes, int trackIndex, float minTimeForJump, out List<int> countPages, out List<int> countValues)
    {
        return PickPerPage(notes, JumpNotes(notes, smallNotes, minTimeForJump), trackIndex, out countPages, out countValues);
    }

    /// <summary>
    /// Turn indices ordered by the gap before each note, largest first, so Take keeps the longest
    /// pauses.
    /// </summary>
    internal static List<int> CameraNotes(List<double> notes)
    {
        return Turns(notes).OrderByDescending(i => notes[i] - notes[i - 1]).ToList();
    }

    /// <summary>
    /// Only the last note of a chain with three or more notes can qualify, and only when the pause
    /// after it is at least minTime.
    /// </summary>
    internal static List<int> ChainEndNotes(List<double> notes, float minTime, float msPerNote)
    {
        List<double> chainEnds = GetNoteChains(notes, msPerNote).Where(x => x.Count >= 3).Select(x => x.Last()).ToList();
        return Turns(notes).Where(i => chainEnds.Contains(notes[i - 1]) && notes[i] - notes[i - 1] >= minTime).OrderByDescending(i => notes[i] - notes[i - 1]).ToList();
    }

    /// <summary>
    /// Skips turns whose note time is already in chosen, so times picked by an earlier list are not
    /// picked again.
    /// </summary>
    internal static List<int> SmallNotes(List<double> notes, List<double> chosen, float minTime)
    {
        return Turns(notes).Where(i => !chosen.Contains(notes[i]) && notes[i] - notes[i - 1] >= minTime).OrderByDescending(i => notes[i] - notes[i - 1]).ToList();
    }

    /// <summary>
    /// Unlike the other filters, this measures the gap after the note, uses a strict comparison,
    /// and ranks by that later gap.
    /// </summary>
    internal static List<int> JumpNotes(List<double> notes, List<double> smallNotes, float minTime)
    {
        return Turns(notes).Where(i => !smallNotes.Contains(notes[i]) && notes[i + 1] - notes[i] > minTime).OrderByDescending(i => notes[i + 1] - notes[i]).ToList();
    }

    /// <summary>
    /// Candidates arrive already ranked, so the first count indices are the best ones. They are
    /// converted to their note times.
    /// </summary>
    internal static List<double> Take(List<double> notes, IEnumerable<int> candidates, int count)
    {
        return candidates.Take(Active ? count : 0).Select(i => notes[i]).ToList();
    }

    /// <summary>
    /// Indices 2 to notes.Count - 2, so i - 1 and i + 1 are always valid. Example: 6 notes give 2,
    /// 3, 4. Fewer than 3 notes makes the count negative, which Enumerable.Range rejects.
    /// </summary>
    private static IEnumerable<int> Turns(List<double> notes)
    {
        return Enumerable.Range(2, notes.Count - 3);
    }

    /// <summary>
    /// For each page of 20 note indices, keeps the first 1 + trackIndex / 5 candidates on that
    /// page, preserving rank order. Example: trackIndex 7 allows 2 per page, and 45 notes give
    /// pages 0, 1 and 2. countPages records how many candidates each page had, and countValues how
    /// many were taken.
    /// </summary>
    private static List<double> PickPerPage(List<double> notes, List<int> candidates, int trackIndex, out List<int> countPages, out List<int> countValues)
    {
        List<double> picked = new List<double>();
        countPages = new List<int>();
        countValues = new List<int>();
        for (int page = 0; page * notesPerPage < notes.Count; page++)
        {
            List<int> inPage = candidates.Where(i => i / notesPerPage == page).ToList();
            List<double> taken = Take(notes, inPage, 1 + trackIndex / 5);
            picked.AddRange(taken);
            countPages.Add(inPage.Count);
            countValues.Add(taken.Count);
        }
        return picked;
    }
}
