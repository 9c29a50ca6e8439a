/*
 * Shows a screen for sending a friend request by gamer tag. The tag is typed into a native Android
 * text prompt, and the prompt's result is written into the tag label. The add button passes that
 * label text to LoginManager.AddBuddy with three callbacks, and each one switches between the info
 * label and the error label. _waitingForResponse blocks new requests until a callback runs, and
 * _isDestroyed stops late callbacks from touching labels after the menu is gone. The close button
 * raises AddFriendMenuClosed before destroying the menu.
 */
using System;
using SkyVu.Common.Enums;
using UnityEngine;

public class AddFriendMenuController : IButtonListener
{
    #region MEMBERS
    [SerializeField] private TextMesh _gamerTagText;
    [SerializeField] private TextMesh _errorMessage;
    [SerializeField] private TextMesh _message;
    private bool _isDestroyed;
    /// <summary>
    /// Set by AddFriend and cleared by every callback, so only one request is in flight at a time.
    /// </summary>
    private bool _waitingForResponse;

    private event Action _addFriendMenuClosed;
    public event Action AddFriendMenuClosed
    {
        add
        {
            _addFriendMenuClosed += value;
        }
        remove
        {
            _addFriendMenuClosed -= value;
        }
    }
    #endregion

    private void Start()
    {
        _isDestroyed = false;
        _waitingForResponse = false;
    }

    private void OnDestroy()
    {
        _isDestroyed = true;
    }
    
    public override void ButtonUnpressed(GUIButton button)
    { switch(button.name)
        {
            case "AddFriendButton":
                if(!_waitingForResponse)
                {
                    AddFriend();
                }
                break;
            
            case "GamerTagTextButton":
                _errorMessage.gameObject.SetActive(false);
                StopAllCoroutines();
                // Both prompt events are hooked each time the prompt opens. Each handler below
                // removes both, so neither stays attached whichever way the prompt ends.
                EtceteraAndroidManager.promptFinishedWithTextEvent += PasswordInputFinished;
                EtceteraAndroidManager.promptCancelledEvent += PasswordInputCancelled; 
            	EtceteraAndroid.showAlertPrompt("Friend Name", "gamertag", "gamertag", string.Empty, "Okay", "Cancel" );
                break;
                
            case "XButton":
                if(_addFriendMenuClosed != null)
                {
                    _addFriendMenuClosed();
                }
            	Destroy(gameObject);
                break;
        }
    }

    void PasswordInputFinished( string text )
    {
        _gamerTagText.text = text;
        EtceteraAndroidManager.promptFinishedWithTextEvent -= PasswordInputFinished;
        EtceteraAndroidManager.promptCancelledEvent -= PasswordInputCancelled; 
    }

	void PasswordInputCancelled()
    {
        EtceteraAndroidManager.promptFinishedWithTextEvent -= PasswordInputFinished;
        EtceteraAndroidManager.promptCancelledEvent -= PasswordInputCancelled; 
	}
    
    private void AddFriend()
    {
        _waitingForResponse = true;
        StopAllCoroutines();
        LoginManager.Instance.AddBuddy(_gamerTagText.text, () =>
        {
            // The request may answer after the X button has destroyed this menu. In that case the
            // flag skips the label updates, but the wait flag is still cleared.
            if(!_isDestroyed)
            {
                _message.gameObject.SetActive(false);
                _errorMessage.text = "INVALID GAMER TAG";
                _errorMessage.gameObject.SetActive(true);
            }
            _waitingForResponse = false;
        },
        () =>
        {
            if(!_isDestroyed)
            {
                _errorMessage.gameObject.SetActive(false);
                _message.text = "REQUEST SENT";
                _message.gameObject.SetActive(true);
            }
            _waitingForResponse = false;
        },
        (errorCode) =>
        {
            if(!_isDestroyed)
            {
                _message.gameObject.SetActive(false);
                // AlreadyFriends and PendingRequest get their own text; any other code falls back
                // to a generic error.
                switch(errorCode)
                {
                    case ErrorCodes.AlreadyFriends:
                        _errorMessage.text = "ALREADY FRIENDS";
                        break;
                    case ErrorCodes.PendingRequest:
                        _errorMessage.text = "DUPLICATE REQUEST";
                        break;
                    default:
                        _errorMessage.text = "ERROR WITH REQUEST";
                        break;
                }
                _errorMessage.gameObject.SetActive(true);
            }
            _waitingForResponse = false;
        });
    }
}
