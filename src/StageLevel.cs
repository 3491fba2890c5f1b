using System;
using System.Collections.Generic;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

[Serializable]
public class StageLevel
{
    public int stage;
    public float level;
    public EasingMode easingMode = EasingMode.INOUT;
    public EasingType easingType = EasingType.Sine;

    public StageLevel(int _stage, float _level)
    {
        this.stage = _stage;
        this.level = _level;
    }

    public StageLevel(float[] data)
    {
        stage = (int) data[0];
        level = data[1];
        easingMode = (EasingMode) (int) data[2];
        easingType = (EasingType) (int) data[3];
    }

    public float[] toInts()
    {
        float[] d = new float[4];
        d[0] = (float) stage;
        d[1] = level;
        d[2] = (float) easingMode;
        d[3] = (float) easingType;
        return d;
    }

    public static List<float[]> convertToList(StageLevel[] stageLevels)
    {
        List<float[]> lists = new List<float[]>();

        for (int i = 0; i < stageLevels.Length; i++)
        {
            StageLevel s = stageLevels[i];
            float[] one = s.toInts();
            lists.Add(one);
        }

        return lists;
    }

    public static StageLevel[] convertFromList(List<float[]> list)
    {
        StageLevel[] stageLevels = new StageLevel[list.Count];

        for (int i = 0; i < list.Count; i++)
        {
            stageLevels[i] = new StageLevel(list[i]);
        }

        return stageLevels;
    }
}
