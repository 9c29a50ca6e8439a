using UnityEngine;

public class MultiplayerEnterPasswordController : IButtonListener {
    [SerializeField]
    private TextMesh _passwordTextMesh, _roomNameText;

    [SerializeField]
    private GameObject _incorrectPasswordMessage;

    private string _roomName;

    public string Password {
        get;
        set;
    }

    public MatchMakingMap Map { get; set; }

    public string RoomName {
        get {
            return _roomName;
        }
        set {
            _roomName = value;
            _roomNameText.text = value;
        }
    }

    private void Awake() {
        _incorrectPasswordMessage.SetActive(false);
    }

    public override void ButtonUnpressed(GUIButton button) {
        if(button.name.Contains("PasswordTextButton")) {
            _incorrectPasswordMessage.SetActive(false);
            _passwordTextMesh.text = string.Empty;

            #if UNITY_ANDROID
            EtceteraAndroidManager.promptFinishedWithTextEvent += PasswordInputFinished;
            EtceteraAndroidManager.promptCancelledEvent += PasswordInputCancelled;

            EtceteraAndroid.showAlertPrompt("Password", "password", "password", string.Empty, "Okay", "Cancel");
            #endif
        }
        else if(button.name.Contains("JoinRoomButton")) {

            TryToJoinRoom();

        }
        else if(button.name.Contains("XButton")) {
            Destroy(gameObject);
        }
    }

    private void TryToJoinRoom() {
        StopAllCoroutines();
        if(_passwordTextMesh.text == Password) {
            MatchMaking.Instance.JoinCustomRoom(_roomName);

            GameObject gameObject = Instantiate(Resources.Load("MultiplayerRoomMenu")) as GameObject;
            gameObject.transform.parent = transform;
            gameObject.transform.localPosition = new Vector3(0, 0, -2);
            gameObject.GetComponent<MultiplayerRoomMenuController>().ShowThisPlayerAsClient();
            gameObject.GetComponent<MultiplayerRoomMenuController>().SetMap(Map);
        }
        else {
            _incorrectPasswordMessage.SetActive(true);
        }
    }

    private void PasswordInputFinished(string text) {
        _passwordTextMesh.text = text;

        #if UNITY_ANDROID
        EtceteraAndroidManager.promptFinishedWithTextEvent -= PasswordInputFinished;
        EtceteraAndroidManager.promptCancelledEvent -= PasswordInputCancelled;
        #endif
    }

    private void PasswordInputCancelled() {
        #if UNITY_ANDROID
        EtceteraAndroidManager.promptFinishedWithTextEvent -= PasswordInputFinished;
        EtceteraAndroidManager.promptCancelledEvent -= PasswordInputCancelled;
        #endif
    }
}
