/// <summary>
/// Three synchronization modes; Off is 0 and so the default.
/// </summary>
public enum ViewSynchronization
{
    Off, 
    ReliableDeltaCompressed, 
    Unreliable
}
