/// <summary>
/// Three consumable values numbered 0 to 2; ResetCooldowns is the default zero.
/// </summary>
public enum ConsumableType
{
    ResetCooldowns, 
    FreezeEnemies, 
    Grenade, 
}
