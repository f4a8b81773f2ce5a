using System;
using System.Collections.Generic;
using DealOrNoDeal.Player;
using UnityEngine;

/// <summary>Steps of the stage tests: a girl model's parts and blend shapes, and values sampled frame by frame.</summary>
public static class StageSteps
{
    public static SkinnedMeshRenderer Part(GirlModel girl, string path)
    {
        return girl.transform.Find(path).GetComponent<SkinnedMeshRenderer>();
    }

    public static float Weight(GirlModel girl, GirlModel.BlendShapeIndex shape, string body = "Body0")
    {
        return Part(girl, body).GetBlendShapeWeight((int)shape);
    }

    /// <summary>Runs the game frame by frame for that long, reading the value after each frame.</summary>
    public static List<T> Sample<T>(Host host, float seconds, Func<T> read)
    {
        List<T> values = new List<T>();
        for (int n = Mathf.RoundToInt(seconds / Engine.FrameTime); n > 0; n--)
        {
            Engine.Frame();
            values.Add(read());
        }
        return values;
    }
}
