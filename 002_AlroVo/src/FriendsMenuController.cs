using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The friends menu. It remembers the game invites the player has declined, so FriendObserver no longer counts
/// them.
/// </summary>
public class FriendsMenuController : IButtonListener
{
    /// <summary>
    /// The friends whose invites the player has declined.
    /// </summary>
    private static List<string> _declinedInvites = new List<string>();

    /// <summary>
    /// Whether the player has declined the invite of this friend.
    /// </summary>
    public static bool IsInviteDeclined(string friendName)
    {
        return _declinedInvites.Contains(friendName);
    }
}
