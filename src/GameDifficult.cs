/*
 * Maps a stage number to a value between a minimum and a maximum, using a per-stage level curve
 * that setup builds from keyframes and keeps in static fields. setup must run first, or
 * getValueByStage warns and returns 0. getValueByPercent splits that stage value across the stages
 * of a second keyframe set, in proportion to their curve levels.
 */
using System;
using System.Linq;
using UnityEngine;

public class GameDifficult
{
    public static StageLevel[] stageLevels;
    
    
    private static float[] difficultStage;
    

    public static void setup(StageLevel[] _stageLevels)
    {
        stageLevels = _stageLevels;
        difficultStage = StageDifficult.processStageLevel(stageLevels);
    }

    public static float getValueByStage(int stage, float valueMin, float valueMax, int countRound = 3)
    {
        if (difficultStage == null || difficultStage.Length == 0)
        {
            Debug.LogWarning("Please run setup first!");
            return 0;
        }

        // A stage outside the curve clamps to its first or last entry.
        float percentStage = difficultStage[Mathf.Clamp(stage, 0, difficultStage.Length - 1)];
        float maxLevel = stageLevels.Max(x => x.level);
        // With min 1, max 3, curve level 4 and highest keyframe level 8, this gives 1 + 2 * 4 / 8
        // = 2.
        float value = valueMin + (valueMax - valueMin) * percentStage / maxLevel;
        return (float) Math.Round(value, countRound);
    }

    public static float[] getValueByPercent(int stage, float valueMin, float valueMax, StageLevel[] _stagePercent,
        int countRound = 3)
    {
        float valueByStage = getValueByStage(stage, valueMin, valueMax, countRound);
        Debug.Log("valueByStage: " + valueByStage);
        float[] diffLevels = StageDifficult.processStageLevel(_stagePercent);
        float total = diffLevels.Sum();
        var last = _stagePercent[_stagePercent.Length - 1];
        float[] res = new float[last.stage];
        for (int i = 0; i < diffLevels.Length - 1; i++)
        {
            res[i] = valueByStage * diffLevels[i + 1] / total;
        }
        return res;
    }
}
