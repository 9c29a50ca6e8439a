// Stand-in for Photon PUN's FriendInfo: a friend's online state, as PhotonNetwork.FindFriends returns it.

/// <summary>
/// One entry of PhotonNetwork.Friends.
/// </summary>
public class FriendInfo
{
    public string Name { get; internal set; }

    public bool IsOnline { get; internal set; }
}
