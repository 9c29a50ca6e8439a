/// <summary>
/// Five hero values numbered 0 to 4; Riggs is the default zero.
/// </summary>
public enum HeroType
{
    Riggs, 
    Oliver, 
    Tillman, 
    Graham, 
    Astoria
}
