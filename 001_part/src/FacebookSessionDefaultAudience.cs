/// <summary>
/// Audience levels from none to everyone, pinned to explicit integers 0–3 so casts to and from int
/// stay fixed.
/// </summary>
public enum FacebookSessionDefaultAudience
{
	NONE = 0,
	ONLY_ME = 1,
	FRIENDS = 2,
	EVERYONE = 3
}
