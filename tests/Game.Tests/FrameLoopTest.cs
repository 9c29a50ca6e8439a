using System;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Each test starts the engine afresh, and fails if a script threw while the engine drove it
/// (Unity would only log the exception and go on).
/// </summary>
public abstract class FrameLoopTest : IDisposable
{
    protected FrameLoopTest()
    {
        Player.Reset();
    }

    public void Dispose()
    {
        Assert.Empty(Player.Exceptions);
    }
}
