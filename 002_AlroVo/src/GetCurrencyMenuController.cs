/*
 * Store popup where the player buys coin and gem packs through in-app purchases, trades gems for
 * coins, or opens an offer wall. Update does its own click detection: on mouse down it raycasts
 * from the cursor and remembers the hit button's name, and on mouse up it calls ButtonUnpressed
 * only when the ray hits a button with that same name. Start points the IAP controller at the
 * current user manager and starts a coroutine that polls the game settings to decide whether the
 * free-stuff object appears. TransactionResponse credits a verified purchase, using the product
 * ID's last digit as an index into the button arrays.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SkyVuEngine.SkyVuNetwork.Client.Entities;

public class GetCurrencyMenuController : PopupMenuController 
{
	#region Events
	
	/// <summary>
	/// Raised only when the X button closes the menu, just before the menu's GameObject is
	/// destroyed.
	/// </summary>
	private event Action<GetCurrencyMenuController> _getCurrencyMenuClosedEvent;
	public event Action<GetCurrencyMenuController> GetCurrencyMenuClosedEvent
	{
		add { _getCurrencyMenuClosedEvent += value; }
		remove { _getCurrencyMenuClosedEvent -= value; }
	}
	
	#endregion
	
	#region Serialized Fields
	
	[SerializeField] private GUICurrencyButton[] _coinButtons;
	[SerializeField] private GUICurrencyButton[] _gemButtons;
	[SerializeField] private Camera _viewportCamera;
	[SerializeField] private GameObject _getFreeStuffObject;
	[SerializeField] private GameObject _nativeX;
	
	#endregion
	#region Non-Serialized Fields	
	
	string _currentButtonName = string.Empty;
	
	#endregion


	#region Unity Methods

	void Awake() 
	{
		// Hidden by default; CheckShouldDisplayGetFreeGames turns it on only when the settings
		// allow it.
		_getFreeStuffObject.SetActive( false );
		
		if( !DataManager.Instance.ShowNativeX )
		{
			_nativeX.SetActive( false );
		}
	}

	protected override void Start()
	{
		base.Start();
		
		IAPRequestController.Instance.CurrentUserManager = FortressGameManager.Instance.UserManager;
		
		StartCoroutine( CheckShouldDisplayGetFreeGames() );
		
		// Replaces any camera assigned in the inspector with the main camera, which Update uses to
		// turn mouse positions into world points.
		_viewportCamera = CameraManager.MainCamera;
	}
	
	void OnDestroy()
	{
	} 
	
	void Update()
	{
		if( Input.GetMouseButtonDown( 0 ) )
		{
			Ray positioningRay = new Ray();
			RaycastHit hit;
			
			Vector3 worldPosition = _viewportCamera.ScreenToWorldPoint( Input.mousePosition );
			
			// The ray starts 10 units back along -z from the cursor's world point and points along
			// +z, so it hits colliders under the cursor.
			positioningRay.origin = worldPosition + new Vector3( 0f, 0f, -10f );
			positioningRay.direction = new Vector3( 0, 0, 1 );
			
			if( Physics.Raycast( positioningRay, out hit ) )
			{
				GUIButton button = hit.collider.gameObject.GetComponent< GUIButton >();
				
				if( null != button )
				{
					_currentButtonName = button.name;
				}
			}
		}
		else if( Input.GetMouseButtonUp( 0 ) )
		{
			Ray positioningRay = new Ray();
			RaycastHit hit;
			
			Vector3 worldPosition = _viewportCamera.ScreenToWorldPoint( Input.mousePosition );
			
			positioningRay.origin = worldPosition + new Vector3( 0f, 0f, -10f );
			positioningRay.direction = new Vector3( 0, 0, 1 );
			
			if( Physics.Raycast( positioningRay, out hit ) )
			{
				GUIButton button = hit.collider.gameObject.GetComponent< GUIButton >();
				
				// Because the release must match the name recorded on press, a drag from one
				// button onto another does nothing.
				if( null != button && _currentButtonName == button.name ) 
				{
					ButtonUnpressed(button);
				}
			}
		}
	}
	
	#endregion
	
	#region Miscellaneous Methods
	
	IEnumerator CheckShouldDisplayGetFreeGames()
	{
		var settings = new List< GameSettingEntity >();
		// Polled once per frame until GetGameSettings returns true, with settings filled by
		// reference.
		while( !FortressGameManager.Instance.SettingsManager.GetGameSettings( ref settings ) )
		{
			yield return null;
		}
		
		if( null != settings )
		{
			foreach( var setting in settings )
			{
				// A "gfg" setting whose value parses to more than zero turns the free-stuff object
				// on; int.Parse throws if the value is not an integer.
				if( setting.LabelName == "gfg" && int.Parse( setting.Value ) > 0 )
				{
					_getFreeStuffObject.SetActive( true );
				}
			}
		}
	}
	
	#endregion

	#region Button Callbacks

	public override void ButtonUnpressed(GUIButton button)
	{
		// Every release is logged as a ButtonPress event before any branch runs, even one that
		// matches no branch.
		Dictionary< string, string > flurryArgs = new Dictionary< string, string >();
		flurryArgs.Add( "menu name", "Get Currency Menu" );
		flurryArgs.Add( "button name", button.name );
		FlurryLoggingManager.Instance.LogEvent( "ButtonPress", flurryArgs );
		
		if( button.name.Contains("XButton") )
		{
			if( null != _getCurrencyMenuClosedEvent ) 
			{ 
				_getCurrencyMenuClosedEvent( this );
			}
			
			Destroy (this.gameObject);
		}
		else if (button.name.Contains("GetCoinsButton") || button.name.Contains("GetGemsButton"))
		{	
			var iapButton = button.GetComponent< GUICurrencyButton >();
			MakePurchase( iapButton.ProductID );
		}
		else if( button.name.Contains("ConvertCurrencyButton") )
		{	
			// allow the player to convert 1 gem to 150 coins
			if( DataManager.Instance.Premium > 0 )
			{
				// E.g. Premium 3 and Freemium 100 become 2 and 250; with Premium at 0 nothing
				// changes.
				DataManager.Instance.Premium -= 1;
				DataManager.Instance.Freemium += 150;
			}
		}
		else if( button.name.Contains( "GetFreeStuff" ) )
		{
		}
		else if( button.name.Contains ("W3iButton") )
		{
			W3iManager.Instance.ShowNativeOfferWall();
		}
	}

	void MakePurchase(string productID)
	{
		// The lowercased ID is passed on only if the device can make purchases; otherwise only a
		// Flurry event is logged and nothing is bought.
		productID = productID.ToLower();
		if( IAPRequestController.Instance.CanMakePurchases() )
		{
			IAPRequestController.Instance.MakePurchase( productID );
		}
		else
		{
			Dictionary< string, string > flurryArgs = new Dictionary< string, string >();
			flurryArgs.Add( "Response", "Device couldn't make purchases at this time" );
			FlurryLoggingManager.Instance.LogEvent( "IAP Event", flurryArgs );
		}
	}

	void TransactionResponse(IAPRequestController.IAPTransactionResponse responseType, string productID)
	{
		if( responseType == IAPRequestController.IAPTransactionResponse.None )
		{
		}
		else if( responseType == IAPRequestController.IAPTransactionResponse.VerifySucceeded )
		{
			var lowerProductID = productID.ToLower();
			
			// coins
			if( lowerProductID.Contains( "coins_" ) )
			{
				// The tier is the ID's last character used as a zero-based index, e.g. "coins_2"
				// credits _coinButtons[2].CurrencyQuantity, so the array order must match the
				// product tiers and only tiers 0 to 9 fit.
				var tierInteger =int.Parse( lowerProductID.Substring( lowerProductID.Length - 1, 1 ) );
				DataManager.Instance.Freemium += _coinButtons[ tierInteger ].CurrencyQuantity;
				
				Dictionary< string, string > flurryArgs = new Dictionary< string, string >();
				flurryArgs.Add( "Response", "IAP success" );
				flurryArgs.Add( "productid", productID );
				flurryArgs.Add( "freemium", _coinButtons[ tierInteger ].CurrencyQuantity.ToString() );
				FlurryLoggingManager.Instance.LogEvent( "IAP Event", flurryArgs );
			}
			// gems
			else if( lowerProductID.Contains( "gems_" ) )
			{
				var tierInteger = int.Parse( lowerProductID.Substring( lowerProductID.Length - 1, 1 ) );
				DataManager.Instance.Premium += _gemButtons[ tierInteger ].CurrencyQuantity;
			
				Dictionary< string, string > flurryArgs = new Dictionary< string, string >();
				flurryArgs.Add( "Response", "IAP success" );
				flurryArgs.Add( "productid", productID );
				flurryArgs.Add( "premium", _gemButtons[ tierInteger ].CurrencyQuantity.ToString() );
				FlurryLoggingManager.Instance.LogEvent( "IAP Event", flurryArgs );
			}
			
			// Runs after any verified purchase, including one whose ID has neither prefix and so
			// credits nothing.
			LoginManager.Instance.UpdateEconomy( false );
		}
	}

	#endregion
}
