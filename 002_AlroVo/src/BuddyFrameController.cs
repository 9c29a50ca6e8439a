/*
 * Shows a buddy's gamer tag on a set of text meshes and shows or hides the invite button.
 * Assigning BuddyEntity copies its BuddyGamerTag into the meshes through a coroutine that finishes
 * at once, and GamerTag can also be set directly.
 */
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



public class BuddyFrameController : MonoBehaviour {

    [SerializeField]
    private List<TextMesh> _gamerTagTextMeshes;

    [SerializeField]
    private GameObject _inviteButton;

    BuddyListEntity _buddyEntity = null;
    public BuddyListEntity BuddyEntity
    {
        get { return _buddyEntity; }
        // Starts a coroutine, so the object must be active when this is assigned.
        set
        {
            _buddyEntity = value;

            StartCoroutine(GetGamerTag());
        }
    }

    UserEntity _user = null;
    string _gamerTag = null;
    public string GamerTag
    {
        get { return _gamerTag; }
        // Updates the field and every text mesh together.
        set 
        {
            _gamerTag = value;

            SetTextMeshes(_gamerTag);

        }
    }

    int _userId = 0;

    IEnumerator GetGamerTag()
    {
        SetTextMeshes(_buddyEntity.BuddyGamerTag);
        _gamerTag = _buddyEntity.BuddyGamerTag;

        yield break;
    }

    void SetTextMeshes(string text)
    {
        foreach (TextMesh tm in _gamerTagTextMeshes)
        {
            tm.text = text;
        }
    }

    public bool CanInvite
    {
        // True only when the button exists and is active itself; the parents' state is ignored.
        get
        {
            if (_inviteButton != null && _inviteButton.activeSelf)
                return true;
            else
                return false;
        }
        set
        {
            // Does nothing when no button is assigned.
            if (_inviteButton != null)
                _inviteButton.SetActive(value);
        }
    }
}
