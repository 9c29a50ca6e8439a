/// <summary>
/// Sixteen talent values numbered 0 to 15; Range is 14 and TowerSpecial5 is 15.
/// </summary>
public enum TowerTalentName
{
    Health, 
    Damage, 
    FireRate, 
    MoveSpeed, 
    BuildCooldown, 
    JouleCost, 
    ReloadSpeed, 
    Ammo, 
    DamageOverTime, 
    SlowEnemyPercent, 
    TowerSpecial1, 
    TowerSpecial2, 
    TowerSpecial3, 
    TowerSpecial4, 
    Range, 
    TowerSpecial5
}
