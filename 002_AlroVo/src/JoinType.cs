/// <summary>
/// Internal enum of three join modes; CreateGame is 0 and the default.
/// </summary>
enum JoinType
{
    CreateGame, 
    JoinGame, 
    JoinRandomGame
}
