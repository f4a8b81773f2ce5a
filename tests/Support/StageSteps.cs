using System;
using System.Collections.Generic;
using System.Linq;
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

    /// <summary>Runs the game frame by frame until the condition holds (true) or the time is up (false).</summary>
    public static bool WaitUntil(float seconds, Func<bool> condition)
    {
        for (int n = Mathf.RoundToInt(seconds / Engine.FrameTime); n > 0 && !condition(); n--) Engine.Frame();
        return condition();
    }

    public static int ActiveModels(Host host)
    {
        return Enumerable.Range(1, 26).Count(i => host.Find("Model " + i) != null);
    }

    public static Color Sprite(Host host, string name)
    {
        return host.Find(name).GetComponent<SpriteRenderer>().color;
    }

    public static Color[] Stairs(Host host)
    {
        return Enumerable.Range(1, 12).Select(i => Sprite(host, "Stair " + i)).ToArray();
    }

    /// <summary>Taps a case on the table and waits until it is open and the camera is back.</summary>
    public static void Open(Host host, int caseIndex)
    {
        Xunit.Assert.True(host.Tap("Case " + caseIndex), "Case " + caseIndex);
        host.Wait(8);
    }
}
