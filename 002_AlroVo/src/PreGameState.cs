/// <summary>
/// Four pre-game values numbered 0 to 3; HeroSelect is the default zero.
/// </summary>
public enum PreGameState
{
    HeroSelect,
    TowerSelect,
    EnemySelect,
    Shop
}
