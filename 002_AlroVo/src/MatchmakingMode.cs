/// <summary>
/// Modes that the server's matchmaking uses to fill rooms.
/// </summary>
public enum MatchmakingMode : byte
{
    /// <summary>First, the server tries to fill rooms, then it uses the oldest room with free slots.</summary>
    FillRoom, 
    /// <summary>Rooms are filled in series.</summary>
    SerialMatching, 
    /// <summary>The server uses a random selection of rooms, without sorting them.</summary>
    RandomMatching
}
