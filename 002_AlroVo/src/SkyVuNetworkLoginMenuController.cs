/*
 * Runs the network sign-in form, which either logs in or creates a user depending on
 * CreateNewUser. Start hooks the LoginManager result events and OnDestroy unhooks them. Button
 * names are matched by substring with independent checks, so one name can trigger more than one
 * action. Coroutines read the user name and password from the touch keyboard; the real password is
 * kept in _passwordValue while the label shows only asterisks. A successful login replaces this
 * form with the network main menu.
 */
using UnityEngine;
using System.Collections;
using SkyVu.Common;
using SkyVu.Common.Models;
using SkyVu.Common.Delegates;
using System;

public class SkyVuNetworkLoginMenuController : IButtonListener
{
    [SerializeField]private TextMesh _userName;
    [SerializeField]private TextMesh _password;

    /// <summary>
    /// Set to true by the main login menu when it opens this form through its create user button.
    /// </summary>
    public bool CreateNewUser { get; set; }

    TouchScreenKeyboard _keyboard;
    /// <summary>
    /// Holds the typed password; Login sends this value, never the masked label text.
    /// </summary>
    string _passwordValue = string.Empty;
    
    void Start()
    {
        LoginManager.Instance.LoginSuccess += LoginSuccessful;
        LoginManager.Instance.LoginFailed  += LoginFailed;
        LoginManager.Instance.CreateUserFailed += CreateUserFailed;
    }

    void OnGUI()
    {
    }

    public override void ButtonPressed(GUIButton button)
    {}

    public override void ButtonUnpressed(GUIButton button)
    {
        if(button.name.Contains("BackButton"))
        {
            // Back rebuilds the main login menu under the same parent before this form is
            // destroyed.
            GameObject buttonMenu = Instantiate(Resources.Load("SkyVuNetworkMainLoginMenu")) as GameObject;
            buttonMenu.transform.parent = transform.parent;	
            buttonMenu.transform.localPosition = new Vector3(0,0, -1.0f);
            Destroy(gameObject);
        }
        if(button.name.Contains("SignInButton"))
        {   
            StartCoroutine (Login());
        }
        if(button.name.Contains("UserName"))
        {
            StartCoroutine (UserName());
        }
        if(button.name.Contains("Password"))
        {
            StartCoroutine (Password());
        }
    }
        /// <summary>
        /// Picks CreateNewUser or LoginUser from the flag and passes the stored password, not the
        /// asterisks shown in the label.
        /// </summary>
        public IEnumerator Login()
        {
            if(CreateNewUser)
            {
                LoginManager.Instance.CreateNewUser(_userName.text, _passwordValue);
            }
            else
            {
                LoginManager.Instance.LoginUser(_userName.text, _passwordValue, false);
            }
            yield return null;
        }
        
        public IEnumerator UserName()
        {
            // Mirrors the keyboard text into the label every frame until the keyboard is done or another one replaces it.
            TouchScreenKeyboard keyboard = TouchScreenKeyboard.Open(_userName.text,TouchScreenKeyboardType.Default,false,false,false,false);
            _keyboard = keyboard;
            while(!keyboard.done && keyboard == _keyboard)
            {
                _userName.text = keyboard.text;
                yield return null;
            }
            yield return null;
        }
        public IEnumerator Password()
        {
            // Opens the keyboard in secure mode. The label gets one asterisk per typed character
            // until the keyboard is done or another one replaces it.
            TouchScreenKeyboard keyboard = TouchScreenKeyboard.Open(_passwordValue,TouchScreenKeyboardType.Default,false,false,true);
            _keyboard = keyboard;
            while(!keyboard.done && keyboard == _keyboard)
            {
                _passwordValue = keyboard.text;
                _password.text = string.Empty;
                for(int i = 0; i < keyboard.text.Length; i++)
                {
                    _password.text += "*";
                }
                yield return null;
            }
            yield return null;
        }
        public void LoginSuccessful()
        {
            GameObject buttonMenu = Instantiate(Resources.Load("SkyVuNetworkMainMenu")) as GameObject;
            buttonMenu.transform.parent = transform.parent;	
            buttonMenu.transform.localPosition = new Vector3(0,0, -1.0f);
            Destroy(gameObject);
        }
        
        /// <summary>
        /// Both failure handlers only log, so the form stays open for another try.
        /// </summary>
        public void LoginFailed()
        {
            Debug.Log("Login Failed");
        }
        public void CreateUserFailed()
        {
            Debug.Log("Failed to create user");
        }
        
        public void OnDestroy()
        {
            LoginManager.Instance.LoginSuccess -= LoginSuccessful;
            LoginManager.Instance.LoginFailed  -= LoginFailed;
            LoginManager.Instance.CreateUserFailed -= CreateUserFailed;
        }
                
}
