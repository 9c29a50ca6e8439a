/// <summary>
/// Sixteen projectile option keys numbered 0 to 15 in declaration order, so inserting a member
/// renumbers all later ones.
/// </summary>
public enum ProjectileOptions
{
    ProjectileName, 
    ProjectilePosition, 
    ProjectileRotation, 
    IsPremium, 
    Damage, 
    DamageOverTime, 
    Range, 
    Reverse, 
    EnemyLayer, 
    StackAmount, 
    KnockBack, 
    ParentName, 
    SecondsSlowed, 
    SlowSpeedModifier, 
    StunTime, 
    RandomSeed
}
