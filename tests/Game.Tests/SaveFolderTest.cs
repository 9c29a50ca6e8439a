using System;
using System.IO;

/// <summary>
/// A frame-loop test whose game saves to a folder of the test's own (UNITY_PERSISTENT_DATA_PATH), removed afterwards.
/// </summary>
public abstract class SaveFolderTest : FrameLoopTest, IDisposable
{
    protected readonly string _dataFolder = Path.Combine(Path.GetTempPath(), "save-test-" + Guid.NewGuid().ToString("N"));

    protected SaveFolderTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", _dataFolder);
    }

    void IDisposable.Dispose()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
        if (Directory.Exists(_dataFolder)) Directory.Delete(_dataFolder, true);
        Dispose();
    }
}
