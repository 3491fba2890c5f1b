/*
 * Reuses GameLevelHelper's candidate filters and Take, but caps each list at a share of the whole
 * note count rather than a quota per page. setup passes stage levels to GameDifficult, which Share
 * then queries for the stage value.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameLevelHelperv2
{
    /// <summary>
    /// A null argument is replaced by a default table of two levels.
    /// </summary>
    public static void setup(StageLevel[] stageLevels)
    {
        GameDifficult.setup(stageLevels ?? new StageLevel[] { new StageLevel(0, 0), new StageLevel(100, 1) });
    }

    public static List<double> GetCameraValid(List<double> notes, int trackIndex, float min, float max)
    {
        return GameLevelHelper.Take(notes, GameLevelHelper.CameraNotes(notes), Share(notes, trackIndex, min, max));
    }

    public static List<double> GetSmallAtChainValid(List<double> notes, int trackIndex, float minTimeForSmallRoad, float msPerNote, float min, float max)
    {
        return GameLevelHelper.Take(notes, GameLevelHelper.ChainEndNotes(notes, minTimeForSmallRoad, msPerNote), Share(notes, trackIndex, min, max));
    }

    public static List<double> GetSmallValid(List<double> notes, List<double> chosen, int trackIndex, float minTimeForSmallRoad, float min, float max)
    {
        return GameLevelHelper.Take(notes, GameLevelHelper.SmallNotes(notes, chosen, minTimeForSmallRoad), Share(notes, trackIndex, min, max));
    }

    public static List<double> GetJumpValid(List<double> notes, List<double> smallNotes, int trackIndex, float minTimeForJump, float min, float max)
    {
        return GameLevelHelper.Take(notes, GameLevelHelper.JumpNotes(notes, smallNotes, minTimeForJump), Share(notes, trackIndex, min, max));
    }

    /// <summary>
    /// Treats the value from GameDifficult as a percentage of notes.Count, rounded down. Example:
    /// 200 notes and a value of 7.5 give 15 picks.
    /// </summary>
    private static int Share(List<double> notes, int stage, float min, float max)
    {
        return Mathf.FloorToInt(notes.Count * GameDifficult.getValueByStage(stage, min, max) / 100f);
    }
}
