/// <summary>
/// Three map values: Field is 0, Canyon is 1 and Jungle is 2.
/// </summary>
public enum MatchMakingMap
{
    Field, 
    Canyon, 
    Jungle
}
