/*
 * Builds an array of levels indexed by stage number, up to the stage of the last keyframe, from an
 * ordered list of keyframes. Each neighbouring pair of keyframes fills the stages between them by
 * easing from one level to the other, using the first keyframe's easing settings. Stages before
 * the first keyframe stay 0.
 */
using System;

[Serializable]
public class StageDifficult
{
    public StageLevel[] stageLevels;
    public static float[] processStageLevel(StageLevel[] _stageLevels)
    {
        int stage = _stageLevels[_stageLevels.Length - 1].stage;
        float[] _diffLevel = new float[stage + 1];

        for (int i = 0; i < _stageLevels.Length - 1; i++)
        {
            processSegment(_diffLevel, _stageLevels[i], _stageLevels[i + 1], _stageLevels[i].easingMode,
                _stageLevels[i].easingType);
        }

        return _diffLevel;
    }

    private static void processSegment(float[] difficultStage, StageLevel p1, StageLevel p2, EasingMode easingMode,
        EasingType easingType)
    {
        int stage_1 = p1.stage;
        int stage_2 = p2.stage;
        int length = stage_2 - stage_1 + 1;
        float step = 1f / (length - 1);
        difficultStage[p1.stage] = p1.level;
        difficultStage[p2.stage] = p2.level;

        // For keyframes at stages 2 and 6, length is 5 and step is 0.25, so stages 3, 4 and 5 get
        // eased progress 0.25, 0.5 and 0.75.
        for (int i = 1; i <= length - 2; i++)
        {
            // let's gets the percent progress between level_1 and level_2
            float easedStep = Easing.GetEasedStep(step * (i), easingMode, easingType);

            // This is the value we want
            var levelReceived = p1.level + (easedStep) * (p2.level - p1.level);

            // set this value into stage
            difficultStage[stage_1 + i] = levelReceived;
        }
    }
}
