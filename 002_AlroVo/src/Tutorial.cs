/// <summary>
/// Eleven tutorial values numbered 0 to 10; None is the default zero.
/// </summary>
public enum Tutorial {
    None,
    Oliver,
    Riggs,
    Graham,
    AttackTower,
    Generator,
    Upgrade,
    Consumable,
    StartQuickMatch,
    QuickMatch,
    Grenade,
}
