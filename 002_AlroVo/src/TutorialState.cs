/// <summary>
/// Twenty-eight tutorial step values numbered 0 to 27 in declaration order, with None as the
/// default zero; GameOver, DropGrenade and DragGrenade come last as 25 to 27.
/// </summary>
public enum TutorialState {
    None,
    PickupWeapon,
    UseWeapon,
    WaitForSpawn,
    SelectGenerator,
    SelectAttackTower,
    PlaceGenerator,
    PlaceAttackTower,
    HuggableGrabbed,
    PurchaseConsumable,
    PressAllTab,
    SelectBuy,
    SelectUpgrade,
    SelectCost,
    SelectCostReduction,
    ShowResultOfUpgrade,
    ExitUpgradeMenu,
    PlayLevel,
    UseGrenade,
    SelectQuickMatch,
    PressPlay,
    PlayQuickMatch,
    SpawnEnemy,
    PanCamera,
    PanCameraBack,
    GameOver,
    DropGrenade,
    DragGrenade,
}
