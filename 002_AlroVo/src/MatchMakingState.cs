/// <summary>
/// Where matchmaking stands: the room this client is making, waiting in or playing in.
/// </summary>
public enum MatchMakingState
{
	NotConnected = 0,
	Connecting,
	AtMatchMakingScreen,
	CreatingCustomRoom,
	WaitForCustomOpponent,
	JoiningCustomRoom,
	JoinedCustomRoom,
	SkillMatching,
	WaitForSkillOpponent,
	InMatch,
	SinglePlayer
}
