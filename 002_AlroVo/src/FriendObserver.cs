/*
 * Keeps counts of online friends, pending game invites and incoming buddy requests for the
 * matchmaking screen, refreshed at most once every ten seconds. Update or ForceUpdate starts the
 * UpdateFriends coroutine. That coroutine first runs GetBuddyListsAndOnlineFriends, which fetches
 * the buddy and request lists through LoginManager and then asks Photon for the buddies' online
 * status. Callback methods set private flags that the coroutines poll each frame, and _snFailed
 * carries any failure back to UpdateFriends. When counting ends, whether it succeeded or not,
 * FriendsUpdated is raised, _isUpdating is cleared and the next run is scheduled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SkyVu.Common.Enums;
using SkyVuEngine.SkyVuNetwork.Client.Entities;
using UnityEngine;

public class FriendObserver : MonoBehaviour
{
    /// <summary>
    /// Real time, in seconds since startup, before which Update will not start another refresh; 0
    /// lets the first eligible frame start one.
    /// </summary>
    private float _nextUpdateTime;
    /// <summary>
    /// Set before each refresh coroutine starts and cleared when it ends, so Update and ForceUpdate
    /// never run two refreshes at once.
    /// </summary>
    private bool _isUpdating;
    private bool _gotBuddyList;
    private bool _gotBuddyRequests;
    /// <summary>
    /// Set by either LoginManager failure callback, by a lost or offline Photon connection, or by a
    /// rejected FindFriends call; UpdateFriends reads it to report the failure.
    /// </summary>
    private bool _snFailed;
    private bool _photonUpdatedFriends;

    public bool ShouldUpdate { get; set; }

    public bool UpdateWasSuccessful { get; private set; }

    public int NumberOfOnlineFriends { get; private set; }

    public int NumberOfGameInvites { get; private set; }

    public int NumberOfBuddyRequests { get; private set; }

    // Monobehaviours
    private void Awake()
    {
        Instance = this;
        _nextUpdateTime = 0.0f;
        ShouldUpdate = false;
        _isUpdating = false;
        UpdateWasSuccessful = false;
    }

    private void Update()
    {
        // Automatic refreshes run only when enabled, connected to Photon online, on the
        // matchmaking screen, past the cooldown and not already refreshing.
        if (!ShouldUpdate ||
            !PhotonNetwork.connected ||
            PhotonNetwork.offlineMode ||
            MatchMaking.Instance.State != MatchMakingState.AtMatchMakingScreen ||
            _nextUpdateTime > Time.realtimeSinceStartup ||
            _isUpdating)
            return;

        _isUpdating = true;
        this.StartCoroutine(UpdateFriends());
    }

    // Functions
    private event Action _friendsUpdated;

    public event Action FriendsUpdated
    {
        add { this._friendsUpdated += value; }
        remove { this._friendsUpdated -= value; }
    }

    public static FriendObserver Instance { get; private set; }

    private IEnumerator GetBuddyListsAndOnlineFriends()
    {
        _gotBuddyList = false;
        _gotBuddyRequests = false;
        _snFailed = false;

        // Handlers are attached before both requests are sent, so a reply that arrives at once is
        // not missed; the failure handlers also set the received flags, so the wait below ends on
        // failure too.
        LoginManager.Instance.ReceivedBuddyList += GotBuddies;
        LoginManager.Instance.FailedToGetBuddyList += FailedToGetBuddies;
        LoginManager.Instance.ReceivedBuddyRequestList += GotBuddyRequests;
        LoginManager.Instance.FailedToGetBuddyRequestList += FailedToGetBuddyRequests;
        LoginManager.Instance.GetBuddyList();
        LoginManager.Instance.GetBuddyRequests();

        while (!_gotBuddyList || !_gotBuddyRequests)
            yield return null;

        // Handlers are detached once both replies are in, so later LoginManager events do not
        // touch this run's flags.
        LoginManager.Instance.ReceivedBuddyList -= GotBuddies;
        LoginManager.Instance.FailedToGetBuddyList -= FailedToGetBuddies;
        LoginManager.Instance.ReceivedBuddyRequestList -= GotBuddyRequests;
        LoginManager.Instance.FailedToGetBuddyRequestList -= FailedToGetBuddyRequests;

        // Check for failures
        if (!PhotonNetwork.connected || PhotonNetwork.offlineMode)
        {
            _snFailed = true;
            yield break;
        }

        // Get the names of all buddies
        List<BuddyListEntity> buddies = LoginManager.Instance.Buddies;
        // An empty buddy list is not treated as a failure: the coroutine ends and UpdateFriends
        // goes on to count PhotonNetwork.Friends and buddy requests.
        if (buddies.Count == 0)
            yield break;

        string[] names = new string[buddies.Count];
        for (int i = 0; i < buddies.Count; i++)
            names[i] = buddies[i].BuddyGamerTag;

        // Get the online status of all buddies from photon
        _photonUpdatedFriends = false;
        // PhotonUpdated removes itself after the first MatchmakingUpdatedFriends event, so each
        // refresh adds one handler.
        MatchMaking.Instance.MatchmakingUpdatedFriends += PhotonUpdated;
        if (!PhotonNetwork.FindFriends(names))
        {
            _snFailed = true;
            yield break;
        }

        while (!_photonUpdatedFriends)
            yield return null;
    }

    private IEnumerator UpdateFriends()
    {
        yield return StartCoroutine(GetBuddyListsAndOnlineFriends());

        // Counts are cleared first, so a failed refresh reports zero for all three.
        NumberOfOnlineFriends = 0;
        NumberOfGameInvites = 0;
        NumberOfBuddyRequests = 0;

        if (_snFailed)
        {
            UpdateWasSuccessful = false;

            if (this._friendsUpdated != null)
                this._friendsUpdated();

            _isUpdating = false;
            // A failure waits the same ten seconds as a success before Update tries again.
            _nextUpdateTime = Time.realtimeSinceStartup + 10.0f;
            yield break;
        }

        // Count the number of online friends
        if (PhotonNetwork.Friends != null)
        {
            foreach (FriendInfo friend in PhotonNetwork.Friends)
            {
                if (friend.IsOnline)
                {
                    NumberOfOnlineFriends++;

                    // Only online friends are checked for invites, so an offline friend's room is
                    // never counted.
                    if (IsFriendInvitingThisPlayer(friend.Name))
                        NumberOfGameInvites++;
                }
            }
        }

        // Count the number of pending buddy requests this player has
        NumberOfBuddyRequests = GetNumberOfValidBuddyRequestsFromAllBuddyRequests();

        UpdateWasSuccessful = true;

        if (this._friendsUpdated != null)
            this._friendsUpdated();

        _isUpdating = false;
        _nextUpdateTime = Time.realtimeSinceStartup + 10.0f;
    }

    /// <summary>
    /// Get the number of pending buddy requests that this player has received from other players.
    /// </summary>
    private int GetNumberOfValidBuddyRequestsFromAllBuddyRequests()
    {
        int count = 0;
        List<BuddyRequestEntity> buddyRequests = LoginManager.Instance.BuddyRequests;
        if (buddyRequests != null)
        {
            foreach (BuddyRequestEntity buddyRequest in buddyRequests)
            {
                BuddyRequestStatus requestStatus = (BuddyRequestStatus)buddyRequest.BuddyRequestStatusId;
                if (buddyRequest.RequesterUserId != FortressGameManager.Instance.UserManager.CurrentUser.UserId &&
                    requestStatus == BuddyRequestStatus.Pending)
                    count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Returns true when some room in Photon's room list is named after the friend and its
    /// "invitee" custom property equals this player's selected name. If the friend's invite was
    /// declined in the friends menu, every room is skipped and the result is false.
    /// </summary>
    public bool IsFriendInvitingThisPlayer(string friendName)
    {
        RoomInfo[] rooms = PhotonNetwork.GetRoomList();

        foreach (RoomInfo room in rooms)
        {
            if (FriendsMenuController.IsInviteDeclined(friendName))
                continue;

            if (room.name == friendName &&
                room.customProperties.ContainsKey("invitee") &&
                (string)(room.customProperties["invitee"]) == DataManager.Instance.UserSelectedName)
                return true;
        }

        return false;
    }

    private void GotBuddies()
    {
        _gotBuddyList = true;
    }

    private void FailedToGetBuddies()
    {
        _gotBuddyList = true;
        _snFailed = true;
    }

    private void GotBuddyRequests()
    {
        _gotBuddyRequests = true;
    }

    private void FailedToGetBuddyRequests()
    {
        _gotBuddyRequests = true;
        _snFailed = true;
    }

    private void PhotonUpdated()
    {
        _photonUpdatedFriends = true;
        MatchMaking.Instance.MatchmakingUpdatedFriends -= PhotonUpdated;
    }

    /// <summary>
    /// Starts a refresh at once, ignoring ShouldUpdate, the screen state and the cooldown; it still
    /// needs an online connection and no refresh already running.
    /// </summary>
    public void ForceUpdate()
    {
        if (!PhotonNetwork.connected ||
            PhotonNetwork.offlineMode ||
            _isUpdating)
            return;

        _isUpdating = true;
        this.StartCoroutine(UpdateFriends());
    }
}
