using System;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one static scene, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test starts from a cleared scene and empty PlayerPrefs.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected SceneTest()
    {
        Host.Reset();
        PlayerPrefs.DeleteAll();
    }

    public void Dispose() => Host.Reset();
}
