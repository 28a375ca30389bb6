using UnityEngine;
using Xunit;

public class PoolTests
{
    // A pool holding one copy of a "Crate" prefab, woken as FBootstrap's instance of "Prefabs/Pool" would be.
    static void NewPool()
    {
        Engine.Reset();
        GameObject crate = new GameObject("Crate");
        Engine.RegisterPrefab("Pool/Crate", crate);

        GameObject poolObject = new GameObject("Pool");
        poolObject.SetActive(false);
        FObjectManager pool = poolObject.AddComponent<FObjectManager>();
        pool.Prefabs.Add(new FObjectManager.Entry { Name = "Crate", Prefab = crate, Count = 1 });
        poolObject.SetActive(true);
    }

    [Fact]
    public void AnObjectTakenReleasedAndTakenAgainIsTheSameWithBothEventsOnce()
    {
        NewPool();
        GameObject crate = FObjectManager.GetObject("Crate");
        int got = 0, released = 0;
        FObjectManagerEventHandler events = FObjectManager.GetEventHandler(crate);
        events.GetObject += () => got++;
        events.ReleaseObject += () => released++;

        Assert.True(FObjectManager.ReleaseObject(crate));
        Assert.False(crate.activeSelf);
        Assert.Same(FApp.ObjectManager.transform, crate.transform.parent);

        Assert.Same(crate, FObjectManager.GetObject("Crate"));
        Assert.True(crate.activeSelf);
        Assert.Equal(1, got);
        Assert.Equal(1, released);

        // All copies out: the pool makes another
        GameObject second = FObjectManager.GetObject("Crate");
        Assert.NotNull(second);
        Assert.NotSame(crate, second);
    }

    [Fact]
    public void WhatThePoolDoesNotHoldIsRefused()
    {
        NewPool();
        int errors = Engine.ErrorCount;

        Assert.Null(FObjectManager.GetObject("Dragon"));
        Assert.Equal(errors + 1, Engine.ErrorCount);
        Assert.False(FObjectManager.ReleaseObject(new GameObject("Stray")));
    }
}
