/// <summary>
/// Internal enum of three cases, numbered 0 to 2 in declaration order.
/// </summary>
enum AfterActionType
{
    Campaign,
    Endless,
    Multiplayer
}
