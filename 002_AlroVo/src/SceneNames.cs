/// <summary>
/// Scenes loaded by their enum name: the first match against the AI, and the versus match on each
/// map.
/// </summary>
public enum SceneNames
{
	MultiplayerAI,
	MultiplayerField,
	MultiplayerCanyon,
	MultiplayerJungle
}
