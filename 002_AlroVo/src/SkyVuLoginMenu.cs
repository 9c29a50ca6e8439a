/*
 * Lets a player enter a gamer tag and password, then either log in or create an account through
 * LoginManager. Each input button stops running coroutines before starting a new input coroutine,
 * so only one edits a label at a time. The login and new account buttons both destroy the menu
 * right after the call, without waiting for a result.
 */
using UnityEngine;


public partial class SkyVuLoginMenu : IButtonListener
{

    #region Members
    [SerializeField] GUIButton _createAccountButton;
    [SerializeField]TextMesh _gamerTagTextMesh;
    [SerializeField]TextMesh _passwordTextMesh;
   

    private TouchScreenKeyboard _keyBoard;
    #endregion

    void Start()
    {
        // The create account button stays disabled when DataManager reports that no account can be
        // generated.
        if(!DataManager.Instance.CanGenerateAccount)
        {
            _createAccountButton.disable();    
        }
    }

    public override void ButtonUnpressed(GUIButton button)
    {
        switch(button.name)
        {
            case "XButton":
                Destroy(gameObject);
                break;
            case "inputGamerTagButton":
                StopAllCoroutines();
                StartCoroutine(TextInput(_gamerTagTextMesh));
                break;
            case "inputPasswordButton":
                StopAllCoroutines();
                StartCoroutine(TextInput(_passwordTextMesh));
                break;
            case "NewAccountButton":
				StopAllCoroutines();
                LoginManager.Instance.GenerateNewAccount(_gamerTagTextMesh.text, _passwordTextMesh.text);
                Destroy(gameObject);
                break;
            case "LoginButton":
                LoginManager.Instance.SaveUserCustomData();
            	LoginManager.Instance.AttemptLoginUser(_gamerTagTextMesh.text, _passwordTextMesh.text, false);
                Destroy(gameObject);
                break;
        }
    }

    void OnDestroy()
    {
        
    }

}
