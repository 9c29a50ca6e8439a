/// <summary>
/// Three speed settings: Normal is 0 and the default, then Fast and Fastest.
/// </summary>
public enum GameSpeed
{
    Normal,
    Fast,
    Fastest
}
