using System.Collections.Generic;
using SkyVu.Common.Enums;
using SkyVuEngine.SkyVuNetwork.Client.Entities;
using UnityEngine;

/// <summary>
/// The friends menu, opened from the multiplayer menu: a row for each friend request waiting for this
/// player's answer, then a row for each friend, with the invite button shown while that friend is online.
/// Inviting a friend, or accepting a friend's invite, opens the multiplayer select menu set up for that
/// match. It remembers the game invites the player has declined, so FriendObserver no longer counts them.
/// </summary>
public class FriendsMenuController : IButtonListener
{
    [SerializeField]
    private GameObject _buddyFramePrefab;

    [SerializeField]
    private GameObject _buddyRequestFramePrefab;

    [SerializeField]
    private GameObject _addFriendMenuPrefab;

    /// <summary>
    /// The rows are put under this, inside the menu's scroll viewport, one below the other.
    /// </summary>
    [SerializeField]
    private Transform _rowParent;

    [SerializeField]
    private float _rowHeight = 60.0f;

    /// <summary>
    /// The friends whose invites the player has declined.
    /// </summary>
    private static List<string> _declinedInvites = new List<string>();

    private List<GameObject> _rows = new List<GameObject>();

    /// <summary>
    /// The friend whose invite the alert asks about.
    /// </summary>
    private string _invitingFriend;

    /// <summary>
    /// Whether the player has declined the invite of this friend.
    /// </summary>
    public static bool IsInviteDeclined(string friendName)
    {
        return _declinedInvites.Contains(friendName);
    }

    /// <summary>
    /// Shows what is known now, and again each time FriendObserver has polled the service and Photon.
    /// </summary>
    private void Start()
    {
        FriendObserver.Instance.FriendsUpdated += ShowFriends;
        ShowFriends();
        FriendObserver.Instance.ForceUpdate();
    }

    private void OnDestroy()
    {
        FriendObserver.Instance.FriendsUpdated -= ShowFriends;
        EtceteraAndroidManager.alertButtonClickedEvent -= InviteAnswered;
    }

    public override void ButtonUnpressed(GUIButton button)
    {
        switch (button.name)
        {
            case "XButton":
                Destroy(gameObject);
                break;
            case "AddFriendButton":
                GameObject addFriendMenu = Instantiate(_addFriendMenuPrefab) as GameObject;
                addFriendMenu.transform.parent = transform;
                addFriendMenu.transform.localPosition = new Vector3(0, 0, -2);
                addFriendMenu.GetComponent<AddFriendMenuController>().AddFriendMenuClosed += FriendObserver.Instance.ForceUpdate;
                break;
            case "InviteButton":
                FriendPressed(Row<BuddyFrameController>(button).GamerTag);
                break;
            case "AcceptButton":
                // Accepting asks the requester back, which makes the two friends.
                LoginManager.Instance.AddBuddy(Row<BuddyRequestFrameController>(button).GamerTag, null, FriendObserver.Instance.ForceUpdate, null);
                break;
        }
    }

    private void ShowFriends()
    {
        foreach (GameObject row in _rows)
        {
            Destroy(row);
        }
        _rows.Clear();

        UserEntity user = FortressGameManager.Instance.UserManager.CurrentUser;
        List<BuddyRequestEntity> requests = LoginManager.Instance.BuddyRequests;
        if (requests != null)
        {
            foreach (BuddyRequestEntity request in requests)
            {
                // Only the pending requests of others, as FriendObserver counts them.
                if ((user == null || request.RequesterUserId != user.UserId) &&
                    (BuddyRequestStatus)request.BuddyRequestStatusId == BuddyRequestStatus.Pending)
                {
                    AddRow(_buddyRequestFramePrefab).GetComponent<BuddyRequestFrameController>().RequestEntity = request;
                }
            }
        }

        foreach (BuddyListEntity buddy in LoginManager.Instance.Buddies)
        {
            BuddyFrameController frame = AddRow(_buddyFramePrefab).GetComponent<BuddyFrameController>();
            frame.BuddyEntity = buddy;
            frame.CanInvite = IsOnline(buddy.BuddyGamerTag);
        }
    }

    private GameObject AddRow(GameObject prefab)
    {
        GameObject row = Instantiate(prefab) as GameObject;
        row.transform.parent = _rowParent;
        row.transform.localPosition = new Vector3(0, -_rowHeight * _rows.Count, 0);
        _rows.Add(row);
        return row;
    }

    /// <summary>
    /// Online as Photon's last FindFriends found the friend.
    /// </summary>
    private static bool IsOnline(string gamerTag)
    {
        if (PhotonNetwork.Friends != null)
        {
            foreach (FriendInfo friend in PhotonNetwork.Friends)
            {
                if (friend.Name == gamerTag)
                    return friend.IsOnline;
            }
        }
        return false;
    }

    /// <summary>
    /// The row a button of the menu's list is in.
    /// </summary>
    private static T Row<T>(GUIButton button) where T : Component
    {
        for (Transform t = button.transform; t != null; t = t.parent)
        {
            T row = t.GetComponent<T>();
            if (row != null)
                return row;
        }
        return null;
    }

    /// <summary>
    /// A friend who hosts a room inviting this player is asked about; any other is invited.
    /// </summary>
    private void FriendPressed(string friend)
    {
        if (FriendObserver.Instance.IsFriendInvitingThisPlayer(friend))
        {
            _invitingFriend = friend;
            EtceteraAndroidManager.alertButtonClickedEvent += InviteAnswered;
            EtceteraAndroid.showAlert("Game Invite", friend + " has invited you to a match.", "Accept", "Decline");
        }
        else
        {
            OpenMultiplayerSelectMenu(true, friend);
        }
    }

    private void InviteAnswered(string button)
    {
        EtceteraAndroidManager.alertButtonClickedEvent -= InviteAnswered;
        if (button == "Accept")
        {
            OpenMultiplayerSelectMenu(false, _invitingFriend);
        }
        else if (button == "Decline")
        {
            _declinedInvites.Add(_invitingFriend);
        }
    }

    /// <summary>
    /// The select menu makes the room with the invited friend as its invitee, or joins the inviter's room.
    /// </summary>
    private void OpenMultiplayerSelectMenu(bool isInviting, string friend)
    {
        FortressGameManager.Instance.IsInviteMatch = isInviting;
        FortressGameManager.Instance.InvitedGamerTag = isInviting ? friend : null;
        FortressGameManager.Instance.IsInvitedToMatch = !isInviting;
        FortressGameManager.Instance.InviterGamerTag = isInviting ? null : friend;

        GameObject selectMenu = Instantiate(Resources.Load("MultiplayerSelectMenu")) as GameObject;
        selectMenu.transform.parent = transform.parent;
        selectMenu.transform.localPosition = transform.localPosition;
        Destroy(gameObject);
    }
}
