/// <summary>
/// Enemy values carry explicit numbers from 1 to 10, with NONE as the default zero.
/// </summary>
public enum EnemyName
{
	NONE = 0,
    BlueBeary = 1,
    BlueHuggable = 2,
    GhostHuggable = 3,
    OrangeHuggable = 4,
    RedHuggable = 5,
    PinkHuggable = 6,
    Unicorn = 7,
    Huggabull = 8,
    GreenHuggable = 9,
    BlueHuggableLarge = 10,
}
