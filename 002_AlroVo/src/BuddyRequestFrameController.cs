/*
 * Shows the gamer tag of the user who sent a buddy request. Assigning RequestEntity starts
 * GetGamerTag, which asks the user service for the requester's record and polls until a callback
 * sets isDone. Only a record that was parsed updates the text meshes, through the GamerTag setter.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using SkyVu.Common.Client;
using SkyVu.Common.Client.Network;
using SkyVu.Common.Client.Unity;
using SkyVu.Common.Client.Network.StateObjects;


using SkyVu.Common.Data.Synchronizer.Models;

using SkyVu.Common.Enums;
using SkyVuEngine.SkyVuNetwork.Client;
using SkyVuEngine.SkyVuNetwork.Client.Entities;
using StatusType = SkyVuEngine.SkyVuNetwork.Client.StatusType;
using LiveopsClientApiService = SkyVuEngine.SkyVuNetwork.Client.LiveopsClientApiService;



public class BuddyRequestFrameController : MonoBehaviour {

	#region Properties and Members

    [SerializeField]
    private List<TextMesh> _gamerTagTextMeshes;

    BuddyRequestEntity _buddyRequestEntity = null;
	
	public BuddyRequestEntity RequestEntity
    {
        get { return _buddyRequestEntity; }
        // Starts a coroutine, so the object must be active when this is assigned.
        set 
        {
			_buddyRequestEntity = value;
			
			StartCoroutine(GetGamerTag());
		}
	}
	
	UserEntity _user = null;
	string _gamerTag = null;
	public string GamerTag
    {
        get { return _gamerTag; }
        set 
        {
            _gamerTag = value;

            SetTextMeshes(_gamerTag);

        }
    }

    int _userId = 0;
    
    #endregion
	
	
	#region Gamer Tag Methods

    IEnumerator GetGamerTag()
    {
        // Set by either callback; the loop below checks it every 0.1 seconds.
        bool isDone = false;

        // get gamer tag for user id
        SkyVuNetworkProxy.Instance.CallService<UserEntity>(Services.User,
            new UserEntity()
            {
                UserId = _buddyRequestEntity.RequesterUserId,
                GamerTag = ".",
				Catalog = "<catalog-id>",
                DeviceSerial = FortressGameManager.Instance.DeviceSerial
            },
            json =>
            {
                // A null or "null" reply leaves _user as it was, so no new tag is shown.
                if (json == "null" || json == null)
                {
                }
                else
                {
                	_user = SkyVuNetworkProxy.Instance.GetEntity<UserEntity>(json);
				}

                Debug.Log("success: " + json);


                isDone = true;
            },
            json =>
            {
                // A timeout starts a fresh GetGamerTag, while this run still finishes and checks
                // _user.
                if (json.Contains("timed out"))
                {
                    // retry
                    StartCoroutine(GetGamerTag());
                }

                Debug.Log("failure: " + json);

                isDone = true;
            });

        while (!isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }

		// Ends here without touching the text meshes.
		if(_user == null)
		yield break;

        // set the gamer tag and the textmeshes
        GamerTag = _user.GamerTag;
    }
    /// <summary>
    /// Writes the same text to every mesh in the list.
    /// </summary>
    void SetTextMeshes(string text)
    {
        foreach (TextMesh tm in _gamerTagTextMeshes)
        {
            tm.text = text;
        }
    }
    #endregion
}
