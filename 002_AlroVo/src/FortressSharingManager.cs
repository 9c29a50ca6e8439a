using System.Collections;
using System.IO;

using UnityEngine;
using SkyVu.Common;

/// <summary>
/// Fortress sharing manager: shares screenshots to Facebook or by email.
/// For more instructions check out: https://developers.facebook.com/docs/unity/tutorial/
/// </summary>
public class FortressSharingManager : MonoBehaviour {

    // Facebook app id, set in the Unity inspector
    [SerializeField]
    private string _facebookAppId;

    // Facebook app secret, set in the Unity inspector
    [SerializeField]
    private string _facebookSecret;

    /// <summary>
    /// Your Instance Property provides an Instance of Singleton so that we always have only one copy at a time.
    /// </summary>
    public static FortressSharingManager Instance { get; private set; }

    // Need to store locally to make sure if user changes their perms, we don't try to use them if they're not
    // actually logged in
    private bool _loginSucceeded = false;

    /// <summary>
    /// Sets the instance, logs the user out of facebook and requests the application access token
    /// </summary>
    private void Start()
    {
        Instance = this;  // Set instance equal to current instance of our class
        
        FacebookAndroid.init( true );
        // Logging out at startup means a share always has to log in again through this manager,
        // which is what sets _loginSucceeded.
        FacebookAndroid.logout();
        Facebook.instance.getAppAccessToken( _facebookAppId, _facebookSecret, GetAppAccessTokenCompletionHandler );
    }    
    
    /// <summary>
    /// We login, take a snapshot of our screen and share it to Facebook.
    /// </summary>
    public void FacebookScreenShare()
    {
		// Each call adds these handlers again, and loginFailedEvent is never removed here, so
		// repeated shares stack extra failure handlers.
		FacebookManager.sessionOpenedEvent += FacebookLoginSucceeded;
		FacebookManager.loginFailedEvent += FacebookLoginFailed;

		// Started by name so FacebookLoginFailed can stop it with StopCoroutine("Share"); a
		// coroutine started from an IEnumerator could not be stopped by that string.
		StartCoroutine( "Share" );
    }
    
    /// <summary>
    /// We share on facebook!
    /// </summary>
    /// <returns></returns>
    IEnumerator Share()
    {
		// Waits one frame so the event handlers added in FacebookScreenShare are attached before
		// login starts.
		yield return null;

		if( !_loginSucceeded )
		{
			FacebookLogin();
			// Only FacebookLoginSucceeded or ReauthSuccess ever sets the flag, so if login never
			// reports back, this loop keeps waiting every frame until the failure handler stops
			// the coroutine.
			while( !_loginSucceeded )
				yield return null;
		}

        StartCoroutine( PostScreenShot() );
    }

	/// <summary>
	/// login to Facebook
	/// </summary>
	public void FacebookLogin()
	{
		string[] writePerms = new string[] { "publish_stream", "publish_actions" };
		FacebookAndroid.loginWithPublishPermissions( writePerms ); 
	}

	/// <summary>
	/// Called if faceook login fails. Stops the share coroutine
	/// </summary>
	/// <param name="error">Error.</param>
	private void FacebookLoginFailed( string error )
	{
		StopCoroutine( "Share" );
	}


	/// <summary>
	/// Called if facebook login succeeded and we had an active session
	/// </summary>
	private void FacebookLoginSucceeded()
	{
		// Unsubscribed once the session opens, so later session events don't re-run this;
		// _loginSucceeded then stays true, and the next share skips login.
		FacebookManager.sessionOpenedEvent -= FacebookLoginSucceeded;
		_loginSucceeded = true;
	}
	

	/// <summary>
	/// Called if reauth succeeeded
	/// </summary>
	private void ReauthSuccess()
	{
		FacebookManager.reauthorizationSucceededEvent -= ReauthSuccess;
		_loginSucceeded = true;
	}
	
    /// <summary>
    /// We take the screenshot
    /// </summary>
    IEnumerator PostScreenShot()
    {
		bool didFinish = false;
		bool exit = false;

		EtceteraAndroid.showAlert( "Facebook Screenshot", "Post screenshot to Facebook?", "Post", "No" );
		// These lambdas are added on every call and never removed, so handlers from earlier
		// dialogs stay attached and keep firing on later alerts.
		EtceteraAndroidManager.alertButtonClickedEvent += ( text ) => 
		{
			// Any button other than the one labelled "Post" counts as declining, so this text must
			// match the button label passed to showAlert.
			if( text != "Post" )
				exit = true;
			didFinish = true;
		};

		// if they press Android back they are cancelling
		EtceteraAndroidManager.alertCancelledEvent += () =>
		{
			exit = true;
			didFinish = true;
		};

		// wait until the alert pops up and one of the buttons is pressed
		while( !didFinish )
			yield return null;
		
        if( exit )
            yield break;

        // wait until the screenshot has been taken
        yield return ( StartCoroutine( EtceteraAndroid.takeScreenShot( "screenShot.png" ) ) );

        // Read our file and post the image to facebook
        byte[] bits = File.ReadAllBytes( Application.persistentDataPath + "/screenShot.png" );
        Facebook.instance.postImage( bits, DataManager.Instance.FacebookShareMessage, Complete );
    }

    /// <summary>
    /// Do the email screenshot
    /// </summary>
    /// <param name='imageName'>
    /// Image name to save as 
    /// </param>
    public void EmailScreenshot( string subject, string message, string imageName )
    {
        StartCoroutine( EmailScreenshotRoutine( subject, message, imageName ) );                
    }

    /// <summary>
    /// Takes a screenshot and emails it
    /// </summary>
    /// <returns>The screenshot routine.</returns>
    /// <param name="subject">Subject.</param>
    /// <param name="message">Message.</param>
	private IEnumerator EmailScreenshotRoutine( string subject, string message, string imageName )
	{
        yield return StartCoroutine( EtceteraAndroid.takeScreenShot( imageName ) );

		// Get the file path
        string filePath = Application.persistentDataPath + "/" + imageName;
		
		// Make the email, with no recipient
		EtceteraAndroid.showEmailComposer( string.Empty, subject, message, false, filePath );

        // Waits one frame after the composer opens before the routine ends.
        yield return null;
    }
    
    /// <summary>
    /// OnDestroy is called when the MonoBehaviour will be destroyed
    /// </summary>
    private void OnDestroy()
    {
        // Only the session handler is removed here; other static event subscriptions still point
        // at this destroyed object.
        FacebookManager.sessionOpenedEvent -= FacebookLoginSucceeded;
    }

    #region Helper Methods

    /// <summary>
    /// Called when we get our application access token
    /// </summary>
    /// <param name='result'>
    /// Result.
    /// </param>
    private void GetAppAccessTokenCompletionHandler( string result )
    {
        Debug.Log( "We now have the application access token" );
    }

    /// <summary>
    /// Completes the Facebook API.
    /// </summary>
    /// <param name='yay'>
    /// If set to <c>true</c> yay.
    /// </param>
    void Complete( bool yay )
    {
        if( yay )
        {
        }
        else
        {
        }
    }

    /// <summary>
    /// Complete the specified yay and sadface.
    /// </summary>
    /// <param name='yay'>
    /// Yay.
    /// </param>
    /// <param name='sadface'>
    /// Sadface.
    /// </param>
    void Complete( string yay, object sadface )
    {
        // Throws if sadface is null.
        print( sadface.ToString() );
    }

    /// <summary>
    /// Gets the user info completion handler.
    /// </summary>
    /// <param name='error'>
    /// Error.
    /// </param>
    /// <param name='result'>
    /// Result.
    /// </param>
    void GetUserInfoCompletionHandler( string error, object result )
    {
        if( error != null )
        {
        }
        else
        {
            // Assumes result is a Hashtable whenever error is null; any other type throws an
            // InvalidCastException.
            Hashtable resultDict = (Hashtable)result;
            if( resultDict.ContainsKey( "id" ) )
            {
            }
            
            if( resultDict.ContainsKey( "name" ) )
            {
            }
            
            if( resultDict.ContainsKey( "birthday" ) )
            {
            }
            
            if( resultDict.ContainsKey( "gender" ) )
            {
            }
            
            if( resultDict.ContainsKey( "email" ) )
            {
            }
        }
    }
    
    
    /// <summary>
    /// Posts the score completion handler.
    /// </summary>
    /// <param name='result'>
    /// Result.
    /// </param>
    void PostScoreCompletionHandler( bool result )
    {
    }
    #endregion
}
