/*
 * Sends buddy requests and fetches pending ones for the current user through CallMethods, logging
 * results with Debug.Log. CreateBuddyRequest first resolves a name to a user id, and only its
 * callback issues the CreateBuddy call.
 */
using SkyVu.Common.Enums;
using SkyVuEngine.SkyVuNetwork.Client.Entities;
using AlroVo;
using System.Collections.Generic;
using UnityEngine;

public class GetBuddyInfo
{
	private CallMethods _callMethods = new CallMethods();

    private static GetBuddyInfo _instance;

    public GetBuddyInfo()
    {

    }

    /// <summary>
    /// Creates the shared instance on the first call and returns that same instance afterwards.
    /// </summary>
    public static GetBuddyInfo GetInstance()
    {
        if (_instance == null)
        {
            _instance = new GetBuddyInfo();
        }
        
        return _instance;
    }

    public void getBuddyRequestList()
    {
        // The fetched requests are passed to printUserRequests, which logs each one.
        _callMethods.GetBuddyRequests(FortressGameManager.Instance.UserManager.CurrentUser.UserId, printUserRequests, null);
    }

    public void CreateBuddyRequest(string requestedName)
    {
        FortressGameManager.Instance.UserManager.GetUser(requestedName, SkyVuNetworkProxy.Instance,
            (entity) => createSkyvuBuddy(entity.UserId));
    }

    private void createSkyvuBuddy(int id)
    {
        // The looked-up user's id goes first, the current user's id second, under the FountainShop
        // game.
        _callMethods.CreateBuddy(id, FortressGameManager.Instance.UserManager.CurrentUser.UserId,
            Games.FountainShop,
            printString, null);
    }

    private void printUserRequests(List<BuddyRequestEntity> requests)
    {
        foreach (BuddyRequestEntity request in requests)
        {
            Debug.Log(request.RequesterUserId + request.RequestedUserId);
        }
    }

    private void printString(string str)
    {
        Debug.Log(str);
    }

    public void TestBuddyCreation()
    {
        CreateBuddyRequest("sample_user");
    }

}
