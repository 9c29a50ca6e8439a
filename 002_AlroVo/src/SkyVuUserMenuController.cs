using System.Collections;
using System.Collections.Generic;
using SkyVu.Common;
using SkyVu.Common.Enums;
using SkyVuEngine.SkyVuNetwork.Client.Entities;
using UnityEngine;

public class SkyVuUserMenuController : IButtonListener
{
	#region Public properties

	[SerializeField] private TextMesh _descriptionTextMesh;
	[SerializeField] private TextMesh _inputTextMesh;
	[SerializeField] private Transform _okayButtonTransform;
	[SerializeField] private List<Transform> _changeButtonsTransforms;
	private TouchScreenKeyboard _keyBoard;

	#endregion

	#region Unity methods

	private void Awake()
	{
		_inputTextMesh.text = DataManager.Instance.UserSelectedName;
	}

	#endregion

	#region IButtonListener methods

	public override void ButtonUnpressed(GUIButton button)
	{
		switch (button.name)
		{
			case "ChangePassButton":
				ChangePassButton();
				break;
			case "ChangeTagButton":
				ChangeTagButton();
				break;
			case "ChangeUserButton":
				ChangeUserButton();
				break;
			case "XButton":
				Destroy(gameObject);
				break;
		}
	}

	#endregion

	#region Private methods

	private void ChangeUserButton()
	{
#if UNITY_ANDROID
        EtceteraAndroid.showAlertPromptWithTwoFields("SkyVu Network Login", string.Empty, string.Empty, "GamerTag", string.Empty, "password", "Okay", "Cancel");
        EtceteraAndroidManager.twoFieldPromptFinishedWithTextEvent += LoginPrompt;
        EtceteraAndroidManager.twoFieldPromptCancelledEvent += LoginPromptCancelled;
#elif UNITY_IOS
        EtceteraBinding.showPromptWithFieldsAndButtons("SkyVu Network Login", string.Empty, "GamerTag", "Okay", "Cancel");
        EtceteraManager.promptFinishedWithTextEvent += LoginPrompt;
        EtceteraManager.promptCancelledEvent += LoginPromptCancelled;
#endif
        Destroy(gameObject);
	}

#if UNITY_ANDROID
    private void LoginPrompt(string arg1, string arg2)
    {
        LoginManager.Instance.AttemptLoginUser(arg1, arg2, false);
        EtceteraAndroidManager.twoFieldPromptFinishedWithTextEvent -= LoginPrompt;
        EtceteraAndroidManager.twoFieldPromptCancelledEvent -= LoginPromptCancelled;
    }

    private void LoginPromptCancelled()
    {
        EtceteraAndroidManager.twoFieldPromptFinishedWithTextEvent -= LoginPrompt;
        EtceteraAndroidManager.twoFieldPromptCancelledEvent -= LoginPromptCancelled;
    }
#elif UNITY_IOS
    private void LoginPrompt(string arg1)
    {
        LoginManager.Instance.AttemptLoginUser(arg1, SystemInfo.deviceUniqueIdentifier, false);
        EtceteraManager.promptFinishedWithTextEvent -= LoginPrompt;
        EtceteraManager.promptCancelledEvent -= LoginPromptCancelled;
    }

    private void LoginPromptCancelled()
    {
        EtceteraManager.promptFinishedWithTextEvent -= LoginPrompt;
        EtceteraManager.promptCancelledEvent -= LoginPromptCancelled;
    }
#endif

    private void ChangePassButton()
	{
#if UNITY_ANDROID
        EtceteraAndroid.showAlertPromptWithTwoFields("Password Change", string.Empty, string.Empty, "password", string.Empty, "password", "Okay", "Cancel");
        EtceteraAndroidManager.twoFieldPromptFinishedWithTextEvent += PasswordChangePrompt;
        EtceteraAndroidManager.twoFieldPromptCancelledEvent += PasswordChangePromptCancelled;
#elif UNITY_IOS
        EtceteraBinding.showPromptWithFieldsAndButtons("Password Change", string.Empty, "password", "Okay", "Cancel");
        EtceteraManager.promptFinishedWithTextEvent += PasswordChangePrompt;
        EtceteraManager.promptCancelledEvent += PasswordChangePromptCancelled;
#endif
        Destroy(gameObject);
	}

#if UNITY_ANDROID
    private void PasswordChangePrompt(string arg1, string arg2)
    {
        EtceteraAndroidManager.twoFieldPromptFinishedWithTextEvent -= PasswordChangePrompt;
        EtceteraAndroidManager.twoFieldPromptCancelledEvent -= PasswordChangePromptCancelled;

        if (arg1 != arg2)
        {
            EtceteraAndroid.showAlert("Password Change Error", "Passwords input were not the same!", "Okay");
        }
        else
        {
            ChangePassword(arg1);
        }
    }

    private void PasswordChangePromptCancelled()
    {
        EtceteraAndroidManager.twoFieldPromptFinishedWithTextEvent -= PasswordChangePrompt;
        EtceteraAndroidManager.twoFieldPromptCancelledEvent -= PasswordChangePromptCancelled;
    }
#elif UNITY_IOS
    private void PasswordChangePrompt(string arg1)
    {
        EtceteraManager.promptFinishedWithTextEvent -= PasswordChangePrompt;
        EtceteraManager.promptCancelledEvent -= PasswordChangePromptCancelled;

        ChangePassword(arg1);
    }

    private void PasswordChangePromptCancelled()
    {
        EtceteraManager.promptFinishedWithTextEvent -= PasswordChangePrompt;
        EtceteraManager.promptCancelledEvent -= PasswordChangePromptCancelled;
    }
#endif

    private IEnumerator ChangePassRoutine()
    {
        StopCoroutine("TextInput");
        yield return StartCoroutine("TextInput");
        ChangePassword(_inputTextMesh.text);
    }

    private void ChangeTagButton()
	{
#if UNITY_ANDROID
        EtceteraAndroid.showAlertPrompt("Change Gamertag", string.Empty, string.Empty, "GamerTag", "Okay", "Cancel");
        EtceteraAndroidManager.promptFinishedWithTextEvent += ChangeTagPrompt;
        EtceteraAndroidManager.promptCancelledEvent += ChangeTagCancelled;
#elif UNITY_IOS
        EtceteraBinding.showPromptWithFieldsAndButtons("Change Gamertag", string.Empty, "GamerTag", "Okay", "Cancel");
        EtceteraManager.promptFinishedWithTextEvent += ChangeTagPrompt;
        EtceteraManager.promptCancelledEvent += ChangeTagCancelled;
#endif

        Destroy(gameObject);
    }

#if UNITY_ANDROID
    private void ChangeTagPrompt(string arg1)
    {
        ChangeTag(arg1);
        EtceteraAndroidManager.promptFinishedWithTextEvent -= ChangeTagPrompt;
        EtceteraAndroidManager.promptCancelledEvent -= ChangeTagCancelled;
    }

    private void ChangeTagCancelled()
    {
        EtceteraAndroidManager.promptFinishedWithTextEvent -= ChangeTagPrompt;
        EtceteraAndroidManager.promptCancelledEvent -= ChangeTagCancelled;
    }
#elif UNITY_IOS
    private void ChangeTagPrompt(string arg1)
    {
        ChangeTag(arg1);
        EtceteraManager.promptFinishedWithTextEvent -= ChangeTagPrompt;
        EtceteraManager.promptCancelledEvent -= ChangeTagCancelled;
    }

    private void ChangeTagCancelled()
    {
        EtceteraManager.promptFinishedWithTextEvent -= ChangeTagPrompt;
        EtceteraManager.promptCancelledEvent -= ChangeTagCancelled;
    }
#endif


    private IEnumerator ChangeTagRoutine()
	{
		StopCoroutine("TextInput");
		yield return StartCoroutine("TextInput");
        ChangeTag(_inputTextMesh.text);
	}

    private IEnumerator TextInput()
	{
		_keyBoard = TouchScreenKeyboard.Open(string.Empty);
		while (!_keyBoard.done)
		{
			_inputTextMesh.text = _keyBoard.text;
			yield return null;
		}
	}

	private void ChangeTag(string newTag)
	{
		if (newTag.Length < 4 || newTag.Length > 14)
		{
            newTag = DataManager.Instance.UserSelectedName;
			_inputTextMesh.text = newTag;
		}

		var currentUser = FortressGameManager.Instance.UserManager.CurrentUser;

        SkyVuNetworkProxy.Instance.CallService(Services.LoginLogout,
            new UserEntity
        {
            GamerTag = newTag,
			Catalog = currentUser.Catalog,
            DeviceSerial = FortressGameManager.Instance.DeviceSerial,
			UserId = currentUser.UserId,
			MethodType = (int)LoginFunctionType.UpdateUser

        }, (json) =>
        {
            DataManager.Instance.UserSelectedName = newTag;
            currentUser.GamerTag = newTag;
            UserEntity userEntity = DataManager.Instance.LoadUserInfo();
            userEntity.GamerTag = newTag;
            userEntity.UserId = currentUser.UserId;
#if UNITY_ANDROID
            EtceteraAndroid.showAlert("GamerTag Change Success", "Successfully changed GamerTag!", "Okay");
#elif UNITY_IOS
            EtceteraBinding.showAlertWithTitleMessageAndButton("GamerTag Change Success", "Successfully changed GamerTag!", "Okay");
#endif
            DataManager.Instance.SaveUserInfo(userEntity);
            DataManager.Instance.SaveDataLocally();
            PhotonNetwork.Disconnect();
        }, (json) =>
        {
#if UNITY_ANDROID
            EtceteraAndroid.showAlert("GamerTag Change Failure", "FAILED to change Gamertag!", "Okay");
#elif UNITY_IOS
            EtceteraBinding.showAlertWithTitleMessageAndButton("GamerTag Change Failure", "FAILED to change Gamertag!", "Okay");
#endif
        });
	}

	private void ChangePassword(string newPass)
	{
        var currentUser = FortressGameManager.Instance.UserManager.CurrentUser;

        SkyVuNetworkProxy.Instance.CallService(Services.LoginLogout,
            new UserEntity
            {
                GamerTag = currentUser.GamerTag,
                DeviceSerial = FortressGameManager.Instance.DeviceSerial,
                Catalog = currentUser.Catalog + "::" + newPass,
                UserId = currentUser.UserId,
                MethodType = (int)LoginFunctionType.UpdateUser
            }, (json) =>
            {
#if UNITY_ANDROID
                EtceteraAndroid.showAlert("Password Change Success", "Successfully changed Password!", "Okay");
#elif UNITY_IOS
                EtceteraBinding.showAlertWithTitleMessageAndButton("Password Change Success", "Successfully changed Password!", "Okay");
#endif
                var userInfo = new UserEntity { UserId = currentUser.UserId, Catalog = newPass, GamerTag = currentUser.GamerTag };
                DataManager.Instance.SaveUserInfo(userInfo);
                DataManager.Instance.SaveDataLocally();
            }, (json) => PasswordChangeFailed(json));
    }

    private void PasswordChangeFailed(string json)
    {
        var playerTag = Parsers.ParseInt(json);
        if (playerTag != null)
        {
            ErrorCodes errorEnum = (ErrorCodes)playerTag.Value;
#if UNITY_ANDROID
            EtceteraAndroid.showAlert("Change Password Failure", "Password change failed: " + errorEnum, "Okay");
#elif UNITY_IOS
            EtceteraBinding.showAlertWithTitleMessageAndButton("Change Password Failure", "Password change failed: " + errorEnum, "Okay");
#endif
        }
    }

    private void OnDestroy()
	{
	}
	#endregion
}
