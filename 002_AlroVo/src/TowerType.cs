/// <summary>
/// Seven tower categories, from Generator as 0 and the default to Campaign as 6.
/// </summary>
public enum TowerType
{
    Generator, 
    Offense, 
    Defense, 
    Demo, 
    Fortress, 
    Hero, 
    Campaign
}
