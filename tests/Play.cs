using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    /// <summary>What the run prints to standard output, or to standard error.</summary>
    public static string Output(Action run, bool errors = false)
    {
        TextWriter was = errors ? Console.Error : Console.Out;
        var captured = new StringWriter();
        if (errors) Console.SetError(captured); else Console.SetOut(captured);
        try { run(); }
        finally { if (errors) Console.SetError(was); else Console.SetOut(was); }
        return captured.ToString();
    }

    /// <summary>Runs frames until the condition holds, for the given seconds at most.</summary>
    public static bool Until(Func<bool> condition, float seconds)
    {
        for (float t = 0; t < seconds && !condition(); t += GameScene.FrameTime) MonoBehaviour.RunFrame(GameScene.FrameTime);
        return condition();
    }
}
