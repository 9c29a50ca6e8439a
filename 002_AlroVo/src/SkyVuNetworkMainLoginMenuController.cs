/*
 * Entry menu for the network login. Back just removes it, while the login and create user buttons
 * replace it with the login form prefab under the same parent.
 */
using UnityEngine;
using SkyVu.Common;

public class SkyVuNetworkMainLoginMenuController : IButtonListener
{

   
    void Start()
    {
        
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
            Destroy(gameObject);
        }
        
        if(button.name.Contains("LoginButton"))
        {
            GameObject buttonMenu = Instantiate(Resources.Load("SkyvuNetworkLoginMenu")) as GameObject;
            buttonMenu.transform.parent = transform.parent;	
            buttonMenu.transform.localPosition = new Vector3(0,0, -1.7f);
            Destroy(gameObject);
        }
        if(button.name.Contains("CreateNewUser"))
        {
            GameObject buttonMenu = Instantiate(Resources.Load("SkyvuNetworkLoginMenu")) as GameObject;
            buttonMenu.transform.parent = transform.parent;	
            buttonMenu.transform.localPosition = new Vector3(0,0, -1.7f);
            // The create user path sets the form's flag right after instantiating it, so the
            // form's sign-in button creates a user instead of logging in.
            buttonMenu.GetComponent<SkyVuNetworkLoginMenuController>().CreateNewUser = true;
            Destroy(gameObject);
        }
    }
}
