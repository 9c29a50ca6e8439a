/*
 * Drives the account sign-in lifecycle on the device. On start it waits for a selected name, then
 * does one of three things: logs in with stored credentials, reuses a cached session token, or
 * creates a new user. Each public entry point calls StopAllCoroutines before starting its
 * coroutine, so a new flow ends the ones it started earlier. Server replies arrive through
 * callbacks that set the shared flags (_isLoggedIn, _loginError, _updatingEconomy) and fill
 * DataManager. After login, economy, saved custom data, items and achievements are fetched, and
 * Android alert buttons feed password entry, account change or new-account choices back into these
 * flows.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SkyVu.Common.Enums;
using SkyVu.Common;
using SkyVuEngine.SkyVuNetwork.Client.Entities;

public class LoginManager : MonoBehaviour {
	/// <summary>
	/// Set by the create and login entry points; the login coroutine reads _username, and the saved
	/// user info written there reads _password.
	/// </summary>
	private string _username = "Username";
	private string _password = "Password";

	/// <summary>
	/// Stays -1 until StartRoutine copies it from stored info or the login coroutine copies it from
	/// the loaded CurrentUser.
	/// </summary>
	public int _userID = -1;
	public Dictionary<int, UserEntity> _userEntities = new Dictionary<int, UserEntity>();

	private event Action _loginSuccess;
	private event Action _loginFailed;
	private event Action _createUserFailed;

	private List<BuddyRequestEntity> _buddyRequests = new List<BuddyRequestEntity>();
	public List<BuddyRequestEntity> BuddyRequests { get { return _buddyRequests; } }
	/// <summary>
	/// Because _buddyList starts as an empty list, this is true before any fetch and turns false
	/// only if a buddy-list callback hands back null.
	/// </summary>
	public bool HasGottenBuddies { get { return _buddyList != null; } }
	public List<BuddyListEntity> _buddyList = new List<BuddyListEntity>();
	/// <summary>
	/// Returns a fresh empty list rather than null, so callers can iterate without a check.
	/// </summary>
	public List<BuddyListEntity> Buddies { get { if (_buddyList == null) { return new List<BuddyListEntity>(); } return _buddyList; } }

	
	private bool _isLoggedIn;	// add a variable for the logged in properties
	public bool IsLoggedIn { get { return _isLoggedIn; } private set { _isLoggedIn = value; } }	// create a property for checking whether or not the user is logged in

	private bool _loginError;
	public bool LoginError {  get { return _loginError; } }

	/// <summary>
	/// Assigned in Start, so Instance is null until Start has run on this component.
	/// </summary>
	private static LoginManager _instance;
	public static LoginManager Instance { get { return _instance; } }

	/// <summary>
	/// Public events forward to private backing fields, so only this class can raise them;
	/// _loginSuccess is raised only after the login coroutine's server call succeeds.
	/// </summary>
	public event Action LoginSuccess {
		add { _loginSuccess += value; }
		remove { _loginSuccess -= value; }
	}

	public event Action LoginFailed {
		add { _loginFailed += value; }
		remove { _loginFailed -= value; }
	}

	public event Action CreateUserFailed {
		add { _createUserFailed += value; }
		remove { _createUserFailed -= value; }
	}

	private event Action _receivedBuddyList;
	public event Action ReceivedBuddyList {
		add { _receivedBuddyList += value; }
		remove { _receivedBuddyList -= value; }
	}

	private event Action _failedToGetBuddyList;
	public event Action FailedToGetBuddyList {
		add { _failedToGetBuddyList += value; }
		remove { _failedToGetBuddyList -= value; }
	}

	private event Action _receivedBuddyRequestList;
	public event Action ReceivedBuddyRequestList {
		add { _receivedBuddyRequestList += value; }
		remove { _receivedBuddyRequestList -= value; }
	}

	private event Action _failedToGetBuddyRequestList;
	public event Action FailedToGetBuddyRequestList {
		add { _failedToGetBuddyRequestList += value; }
		remove { _failedToGetBuddyRequestList -= value; }
	}
	
	/// <summary>
	/// Delay in seconds before WaitAndRetryConnection restarts login. It doubles after each wait
	/// while below 120, so waits run 15, 30, 60, 120, 120. Successful user creation and login reset
	/// it to 15.
	/// </summary>
	private float _waitTime = 15.0f;

	public bool IsUpdatingEconomy { get {return _updatingEconomy; }}

	/// <summary>
	/// Lets only one economy update be sent at a time; the restart paths clear it together with
	/// StopAllCoroutines, so a later update is not left waiting on a stopped flow.
	/// </summary>
	private bool _updatingEconomy;
	// Use this for initialization
	private void Start () {
		// Start kicks off the automatic login flow; alert-button handling stays subscribed until
		// OnDestroy.
		_instance = this;
		IsLoggedIn = false;
		_loginError = false;
		StartCoroutine(StartRoutine());

		// AlertButtonPressed compares the text it receives with the button labels used in the
		// login error alerts below.
		EtceteraAndroidManager.alertButtonClickedEvent += AlertButtonPressed;
	}

	private void OnDestroy() {
		EtceteraAndroidManager.alertButtonClickedEvent -= AlertButtonPressed;
		// Also detaches the single-field password handler in case a password prompt is still open
		// when the object is destroyed.
		EtceteraAndroidManager.promptFinishedWithTextEvent -= PasswordInputFinished;

	}

	/// <summary>
	/// Retries login with the selected name and the typed password, then detaches both prompt
	/// handlers so a later prompt does not start a second login.
	/// </summary>
	private void PasswordInputFinished(string text) {
		AttemptLoginUser(DataManager.Instance.UserSelectedName, text);
		EtceteraAndroidManager.promptFinishedWithTextEvent -= PasswordInputFinished;
		EtceteraAndroidManager.promptCancelledEvent -= PasswordInputCancelled;
	}

	private void PasswordInputCancelled() {
		EtceteraAndroidManager.promptFinishedWithTextEvent -= PasswordInputFinished;
		EtceteraAndroidManager.promptCancelledEvent -= PasswordInputCancelled;
	}

	/// <summary>
	/// line1 is the gamertag field and line2 the password field, in the order they are passed to
	/// showAlertPromptWithTwoFields.
	/// </summary>
	private void ChangeAccountPromptFinished(string line1, string line2) {
		AttemptLoginUser(line1, line2);
	}

	private void ChangeAccountPromptCancelled() {
		EtceteraAndroidManager.twoFieldPromptFinishedWithTextEvent -= ChangeAccountPromptFinished;
		EtceteraAndroidManager.twoFieldPromptCancelledEvent -= ChangeAccountPromptCancelled;
	}

	/// <summary>
	/// Dispatches on the pressed button's label; labels other than these three do nothing.
	/// </summary>
	private void AlertButtonPressed(string text) {
		if (text == "Password Input") {


			// Handlers are attached before the prompt is shown so its result reaches
			// PasswordInputFinished.
			EtceteraAndroidManager.promptFinishedWithTextEvent += PasswordInputFinished;
			EtceteraAndroidManager.promptCancelledEvent += PasswordInputCancelled;
			EtceteraAndroid.showAlertPrompt("Password Input", "Password Input for account: " + DataManager.Instance.UserSelectedName, string.Empty, "password", "Okay", "Cancel");


		} else if (text == "Change Account") {
			EtceteraAndroidManager.twoFieldPromptFinishedWithTextEvent += ChangeAccountPromptFinished;
			EtceteraAndroidManager.twoFieldPromptCancelledEvent += ChangeAccountPromptCancelled;
			// Shows a two-field prompt (gamertag, then password) whose result goes to
			// ChangeAccountPromptFinished.
			EtceteraAndroid.showAlertPromptWithTwoFields("Password Input", "Password Input for account: " + DataManager.Instance.UserSelectedName, string.Empty, "gamertag", string.Empty, "password", "Okay", "Cancel");


		} else if (text == "New Account") {
			GenerateNewAccount();
		}
	}

	/// <summary>
	/// Default or placeholder arguments are replaced. A gamertag of "newUser" or "GamerTag" becomes
	/// "newUser" plus the first 7 characters of a new GUID (14 characters in total), and an empty
	/// or "Password" catalog becomes the device's unique identifier. Local user data is cleared
	/// before creation so the new account starts empty, and account generation is then switched off
	/// in DataManager.
	/// </summary>
	public void GenerateNewAccount(string gamerTag = "newUser", string catalog = "") {
		if (gamerTag == "newUser" || gamerTag == "GamerTag") { 
			gamerTag = ("newUser" + System.Guid.NewGuid().ToString()).Substring(0, 14);
		}

		if (catalog == string.Empty || catalog == "Password") { 
			catalog = SystemInfo.deviceUniqueIdentifier;
		}

		DataManager.Instance.ClearUserData();
		CreateNewUser(gamerTag, catalog);


		DataManager.Instance.CanGenerateAccount = false;

	}

	/// <summary>
	/// Restart point used after an invalid-token error: it drops any running flow and runs
	/// StartRoutine again from the top.
	/// </summary>
	public void StartLoginProcess() {
		_updatingEconomy = false;
		StopAllCoroutines();
		StartCoroutine(StartRoutine());
	}



	/// <summary>
	/// Polls every half second until DataManager exists and a name of at least two characters is
	/// selected. A stored UserId of 0 creates a new user. A cached Cat shorter than two characters
	/// triggers a full server login. Otherwise the cached Cat is reused as the session token and
	/// the server login is skipped.
	/// </summary>
	private IEnumerator StartRoutine() {
		Debug.Log("Login Manager StartRoutine begin.");
		_updatingEconomy = false;

		while(DataManager.Instance == null || DataManager.Instance.UserSelectedName.Length < 2) {
			yield return new WaitForSeconds(0.5f);
		}
		UserEntity info = DataManager.Instance.LoadUserInfo();
		// Sends user-manager failures during this flow to LoginFailure, which decides whether to
		// retry, reset the token or notify listeners.
		FortressGameManager.Instance.UserManager.FailureCallback = LoginFailure;

		if(info.UserId != 0) {
			if (DataManager.Instance.Cat.Length < 2) {
				_username = info.GamerTag;
				_password = info.Catalog;

				string pass = info.Catalog;

				// assuming UserID is set.
				_userID = info.UserId;
				
				// Passing true makes the failure alerts offer Change Account, New Account or
				// Password Input buttons instead of a plain Okay.
				AttemptLoginUser(_username, pass, true);


			} else {
				_username = info.GamerTag;
				_password = info.Catalog;
				
				// assuming UserID is set.
				_userID = info.UserId;
				
				// CurrentUser gets the cached Cat as its catalog, so later requests use the stored
				// session. IsLoggedIn stays false on this path until GetCustomDataSuccess runs.
				FortressGameManager.Instance.UserManager.CurrentUser = 
					new UserEntity { UserId = info.UserId, Catalog = DataManager.Instance.Cat, GamerTag = info.GamerTag, DeviceSerial = FortressGameManager.Instance.DeviceSerial };	// populate the CurrentUser object
				
				TowerInfo.Instance.GetUserItems();


				// If the last save reached the server, the server copy is loaded and merged.
				// Otherwise the local values are pushed up first.
				if (DataManager.Instance.SuccessfullyUpdatedCustomData) {
					LoadUserCustomData();
				} else {
					SaveUserCustomData();
				}


				GetUserEconomy();
			}
		}
		else {
			// New accounts use the device's unique identifier as their password, which is later
			// stored as the saved Catalog.
			string password = SystemInfo.deviceUniqueIdentifier;

			CreateNewUser(DataManager.Instance.UserSelectedName, password);
		}
	}



	private void LoadUserCustomData() {
		FortressGameManager.Instance.UserManager.GetUserCustomData(GetCustomDataSuccess, GetCustomDataFailure);	// get the user data
	}

	/// <summary>
	/// Maps a label id to its game item id through GameItemDictionary. It does nothing when not
	/// logged in, when the dictionary is missing or when the label is unknown; the server result is
	/// only logged.
	/// </summary>
	public void CreateUserItem(int labelId) {
		if (IsLoggedIn && DataManager.Instance.GameItemDictionary != null) {
			if (DataManager.Instance.GameItemDictionary.ContainsKey(labelId)) {
				int gameItemId = DataManager.Instance.GameItemDictionary[labelId].GameItemId;
				
				FortressGameManager.Instance.UserManager.CreateUserItem(gameItemId, (json) => {
					Debug.Log("successfully saved gameItem: " + labelId + " (gameItemId: " + gameItemId + ") " + json);
				}, (json) => {
					Debug.Log("FAILED to saved gameItem: " + labelId + " (gameItemId: " + gameItemId + ") " + json);
				});
			}
			
		}
	}

	/// <summary>
	/// Marks the user logged in and reads the pipe-separated save written by SaveUserCustomData.
	/// The fields are, by index: 0 consumables, 1 upgrades, 2 campaign, 3 rank, 4 wins, 5 losses, 6
	/// fortress level, 7 experience, 8 avatar. A result of "null" means nothing is stored. In every
	/// case it ends by saving, so the merged local values are written back.
	/// </summary>
	private void GetCustomDataSuccess(string result) {
		IsLoggedIn = true;
		_loginError = false;
		if (result != "null") {
			
			
			Debug.Log("Get Data Success! " + result);
			UserCustomDataEntity customData = new UserCustomDataEntity();
			customData.Populate(result);	// successfully populated custom data entity
			
			// Shorter saves still load: each field beyond the first two is read only if the split
			// produced that index.
			string[] split = customData.Data.Split('|');	// assuming 0 is consumable, 1 is upgrades.
			
			// With fewer than two fields nothing is applied, though talents are still populated
			// and the data is saved again.
			if (split.Length > 1) {
				string consumableData = split[0];
				string upgradeData = split[1];
				if (split.Length > 2) {
					string campaignData = split[2];
					DataManager.Instance.PopulateCampaignProgress(campaignData);

				}
				if (split.Length > 3) {
					// When ParseInt gives no value the current setting is kept. Rank, wins and
					// losses are overwritten, while fortress level and experience below keep the
					// larger of the stored and local values.
					int? rankdata = Parsers.ParseInt(split[3]);
					if (rankdata.HasValue) {
						DataManager.Instance.PlayerRank = rankdata.Value;
						Debug.Log("loaded player rank: " + rankdata);
					}
				}
				if (split.Length > 4) {
					int? winsdata = Parsers.ParseInt(split[4]);
					                                 
					if (winsdata.HasValue) {
						DataManager.Instance.Wins = winsdata.Value;
					}
				}
				if (split.Length > 5) {
					int? lossesdata = Parsers.ParseInt(split[5]);
					if (lossesdata.HasValue) {
						DataManager.Instance.Losses = lossesdata.Value;
					}
				}
				if (split.Length > 6) {
					int? fortOldData = Parsers.ParseInt(split[6]);
					if (fortOldData.HasValue) {
						// Taking the maximum means an older server copy never lowers progress:
						// local level 4 and stored level 3 leaves 4.
						DataManager.Instance.FortressLevel = Mathf.Max(fortOldData.Value, DataManager.Instance.FortressLevel);
					}
				}
				if (split.Length > 7) {
					int? expData = Parsers.ParseInt(split[7]);
					if (expData.HasValue) {
						DataManager.Instance.Experience = Mathf.Max(expData.Value, DataManager.Instance.Experience);
					}
				}
				if (split.Length > 8) {
					DataManager.Instance.CurrentAvatar = split[8];
				}
				
				
				
				LoadConsumableDataString(consumableData);
				DataManager.Instance.LoadUpgradeDataString(upgradeData);
				

				// Runs after the avatar and upgrades are applied, so the avatar check sees the
				// loaded values.
				PlayerController.Instance.CheckAvatars();
			}
			
			// Runs for any non-"null" result, even one with too few fields to parse.
			if (TowerInfo.Instance != null)
				TowerInfo.Instance.PopulateTalents();
		}
		SaveUserCustomData();
	}
	
	/// <summary>
	/// Loads consumable data with the format [type]:[int]
	/// </summary>
	/// <param name="dat">Dat.</param>
	private void LoadConsumableDataString(string dat) {
		// Splits "g:3,f:0,c:1," on commas and then colons. The empty entry after the trailing
		// comma fails the length check and is skipped, unknown keys are ignored, and each count
		// only ever rises: local grenades 5 and stored 3 stays 5.
		string[] dats = dat.Split(',');
		foreach (string inv in dats) {
			string[] invs = inv.Split(':');
			if (invs.Length > 1) {
				string key = invs[0];
				int? value = Parsers.ParseInt(invs[1]);
				if (value.HasValue) {
					switch (key) {
					case "g":
						DataManager.Instance.ConsumableGrenade = Mathf.Max(DataManager.Instance.ConsumableGrenade, value.Value);
						Debug.Log("Loaded Grenades: " + DataManager.Instance.ConsumableGrenade);
						break;
					case "f":
						DataManager.Instance.ConsumableFreeze = Mathf.Max(DataManager.Instance.ConsumableFreeze, value.Value);
						break;
					case "c":
						DataManager.Instance.ConsumableCooldown = Mathf.Max(DataManager.Instance.ConsumableCooldown, value.Value);
						break;
					default:
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// A timeout re-requests the data. The text is then parsed as an error code, and an invalid
	/// category resets the session token through InvalidTokenError.
	/// </summary>
	private void GetCustomDataFailure(string result) {
		if (result.Contains("timed out")) {
			LoadUserCustomData();
		}
		int? errorCode = Parsers.ParseInt(result);
		if (errorCode != null) {
			ErrorCodes code = (ErrorCodes)errorCode.Value;
			switch (code) {
				case ErrorCodes.CategoryInvalid:
					InvalidTokenError();
					Debug.Log("Failed to save custom data: Invalid category error");
					break;
				default:
					break;
			}
		}
	}

	/// <summary>
	/// Returns without saving while disconnected. Otherwise it writes all nine fields in the index
	/// order GetCustomDataSuccess reads, producing for example
	/// "g:2,f:0,c:1,|upgrades|campaign|5|10|4|3|1200|avatar".
	/// </summary>
	public void SaveUserCustomData() {
		if (!FortressGameManager.Instance.IsConnected) {
			return;
		}
		string consumableData = WriteConsumableDataString();
		string upgradeData = DataManager.Instance.WriteUpgradeDataString(DataManager.Instance.SavedUpgradeData);
		
		string campaignData = DataManager.Instance.PlayerCampaignProgressString;
		
		string rankData = DataManager.Instance.PlayerRank.ToString();
		
		string winsData = DataManager.Instance.Wins.ToString();
		
		string lossesData = DataManager.Instance.Losses.ToString();

		string fortLevelData = DataManager.Instance.FortressLevel.ToString();
		string expData = DataManager.Instance.Experience.ToString();
		
		string avatarData = DataManager.Instance.CurrentAvatar;


		// Fields are joined in a fixed order; because reads check the field count, a field
		// appended at the end leaves older saves readable.
		string saveData = consumableData + "|" + upgradeData + "|" + campaignData + "|" + rankData + "|" + winsData + "|" + lossesData + "|" + fortLevelData + "|" + expData + "|" + avatarData;
		
		FortressGameManager.Instance.UserManager.CreateUserCustomData(saveData, SaveCustomDataSuccess, SaveCustomDataFailure);	// create the user data
	}

	/// <summary>
	/// This will write in the following format:
	/// [type]:[amount],
	/// 
	/// There is a tailing ',' at the end of the last item
	/// </summary>
	/// <returns>The data string.</returns>
	private string WriteConsumableDataString() {
		// Counts of 2, 0 and 1 give "g:2,f:0,c:1,"; the keys match the cases in
		// LoadConsumableDataString.
		string newData = string.Empty;

		newData += "g:" + DataManager.Instance.ConsumableGrenade + ",";
		newData += "f:" + DataManager.Instance.ConsumableFreeze + ",";
		newData += "c:" + DataManager.Instance.ConsumableCooldown + ",";

		return newData;
	}

	/// <summary>
	/// StartRoutine reads this flag on the next cached-session start to choose between loading and
	/// saving custom data.
	/// </summary>
	private void SaveCustomDataSuccess(string result) {
		DataManager.Instance.SuccessfullyUpdatedCustomData = true;
		Debug.Log("Save Data Success! " + result);
	}

	/// <summary>
	/// Clearing the flag makes the next cached-session start push local data instead of loading. A
	/// timeout resaves straight away.
	/// </summary>
	private void SaveCustomDataFailure(string result) {
		DataManager.Instance.SuccessfullyUpdatedCustomData = false;
		Debug.Log("Save Data FAILURE! " + result);
		if (result.Contains("timed out")) {
			SaveUserCustomData();
			return;
		}
		int? errorCode = Parsers.ParseInt(result);
		Debug.Log(errorCode);
		if (errorCode != null) {
			ErrorCodes code = (ErrorCodes)errorCode.Value;
			switch (code) {
				case ErrorCodes.CategoryInvalid:
					InvalidTokenError();
					Debug.Log("Save custom data error: Invalid Token!");
					break;
				default:
					break;
			}
		}
	}

	public void UpdateEconomy(bool bypassWait = false) {
		StartCoroutine(UpdateEconomyRoutine(bypassWait));
	}

	/// <summary>
	/// Waits in 0.1-second steps while another update is in flight, unless bypassed. It sends the
	/// current Premium and Freemium. Pending offer amounts are added locally only after success, so
	/// they go out with the next update: Premium 100 and OfferPremium 20 sends 100, then Premium
	/// becomes 120 and OfferPremium 0.
	/// </summary>
	private IEnumerator UpdateEconomyRoutine(bool byPassWait = false) {
		while (_updatingEconomy && !byPassWait) {
			yield return new WaitForSeconds(0.1f);
		}
		_updatingEconomy = true;
		FortressGameManager.Instance.UserManager.UpdateUserEconomy(DataManager.Instance.Premium, DataManager.Instance.Freemium, (json) => {
			_updatingEconomy = false;
			_loginError = false;
			
			if (DataManager.Instance.OfferFreemium > 0) {
				DataManager.Instance.Freemium += DataManager.Instance.OfferFreemium;
				DataManager.Instance.OfferFreemium = 0;
			}
			if (DataManager.Instance.OfferPremium > 0) {
				DataManager.Instance.Premium += DataManager.Instance.OfferPremium;
				DataManager.Instance.OfferPremium = 0;
			}
			DataManager.Instance.SuccessfullyUpdatedEconomy = true;

			Debug.Log("successfully updated economy: " + json);
		}, (json) => {
			_loginError = true;
			_updatingEconomy = false;
			DataManager.Instance.SuccessfullyUpdatedEconomy = false;
			// The timeout retry passes true so it never waits on the flag.
			if (json.Contains("timed out")) {
				UpdateEconomy(true);
				return;
			}
			int? errorCode = Parsers.ParseInt(json);
			if (errorCode != null) {
				ErrorCodes code = (ErrorCodes)errorCode.Value;
				switch (code) {
				case ErrorCodes.CategoryInvalid:
					// Forcing the reset restarts login even when Cat is already the "." marker.
					InvalidTokenError(true);
					return;
				default:
					break;
				}
			}
			Debug.Log("failed to update economy: " + json);
		});
	}

	/// <summary>
	/// Stores the credentials in the fields the coroutine reads and stops any other running flow
	/// before creation starts.
	/// </summary>
	public void CreateNewUser(string username, string password) {
		IsLoggedIn = false;
		_loginError = false;
		_username = username;
		_password = password;
		_updatingEconomy = false;

		StopAllCoroutines();

		StartCoroutine(CreateNewUser());
	}
	
	/// <summary>
	/// Chains two calls: CreateUser, then CreateAccount with an account name built from the
	/// gamertag. On success it shows an alert and logs in with justCreated set. The coroutine ends
	/// after one frame; the callbacks keep running on their own, and a failed account creation only
	/// sets _loginError.
	/// </summary>
	private IEnumerator CreateNewUser() {
		FortressGameManager.Instance.UserManager.CreateUser(_username, _password, (json) => {
			FortressGameManager.Instance.UserManager.CreateAccount(_username + "@players.example", AccountTypes.Perpetual, ".", (json1) => {

				EtceteraAndroid.showAlert("Created new User", "GamerTag: " + _username, "Okay");
				
				_waitTime = 15.0f;
				LoginUser(_username, _password, true);
			}, (json1) => {
				_loginError = true;
			});	// create a new account
		}, CreateUserFailure);	// create the user
		
		yield return null;
	}

	/// <summary>
	/// An unresolved host restarts the whole flow after the backoff delay. A taken gamertag shows
	/// an alert and retries with a new name; other codes only leave _loginError set.
	/// </summary>
	private void CreateUserFailure(int errorCode) {
		_loginError = true;
		ErrorCodes code = (ErrorCodes)errorCode;

		switch (code) {
			case ErrorCodes.CouldNotResolveHost:
				_updatingEconomy = false;
				StopAllCoroutines();
				StartCoroutine(WaitAndRetryConnection());
				break;

			case ErrorCodes.UsernameTaken:
				EtceteraAndroid.showAlert("Login", "GamerTag already taken! Generate new GamerTag.", "Okay");
				AttemptNewNameAccountCreation();
				break;

			default:
				break ;
		}

	}

	/// <summary>
	/// Always produces a 14-character name. "bob" becomes "bob" plus the first 11 characters of a
	/// new GUID. A 12-character name keeps its 12 characters plus 2. A 20-character name keeps its
	/// first 10 plus 4 GUID characters. The name is written back to UserSelectedName so later
	/// restarts use it.
	/// </summary>
	private void AttemptNewNameAccountCreation() {
		string gamerTag = DataManager.Instance.UserSelectedName;
		if (gamerTag.Length < 8) {
			gamerTag = (gamerTag + System.Guid.NewGuid().ToString()).Substring(0, 14);
		} else if (gamerTag.Length < 14) {
			gamerTag = (gamerTag + System.Guid.NewGuid().ToString()).Substring(0, 14);
		} else {
			gamerTag = gamerTag.Substring(0, 10) + System.Guid.NewGuid();
			gamerTag = gamerTag.Substring(0, 14);
		}
		DataManager.Instance.UserSelectedName = gamerTag;
		string catalog = SystemInfo.deviceUniqueIdentifier;
		CreateNewUser(DataManager.Instance.UserSelectedName, catalog);
	}



	/// <summary>
	/// Entry point for prompt-driven and stored-credential logins; additionalOptions only changes
	/// which buttons the failure alerts show.
	/// </summary>
	public void AttemptLoginUser(string username, string cat, bool additionalOptions = false) {
		_updatingEconomy = false;
		StopAllCoroutines();
		StartCoroutine(AttemptLoginUserRoutine(username, cat, additionalOptions));
	}

	/// <summary>
	/// First looks the gamertag up through the User service, polling isDone each frame. A "null"
	/// reply means no such user and shows an alert. Only a positive UserId goes on to the login
	/// call. The current catalog is saved first so a rejected login can put it back.
	/// </summary>
	private IEnumerator AttemptLoginUserRoutine(string username, string cat, bool additionalOptions = false) {
		bool isDone = false;
		UserEntity loginEntity = null;
		string currentCatagory = string.Empty;
		if (FortressGameManager.Instance.UserManager.CurrentUser != null) {
			currentCatagory = FortressGameManager.Instance.UserManager.CurrentUser.Catalog;
		}
		bool shouldStopThisCoroutine = false;
		SkyVuNetworkProxy.Instance.CallService(Services.User, new UserEntity { UserId = 0, GamerTag = username, Catalog = "YOUR_SERVICE_CATALOG", DeviceSerial = FortressGameManager.Instance.DeviceSerial
			}, (json) => {
			if (json == "null" || json == null) {
				if (additionalOptions)
					EtceteraAndroid.showAlert("Invalid Login", "Username does not exist!", "Change Account", "New Account");
				else
					EtceteraAndroid.showAlert("Invalid Login", "Username does not exist!", "Okay");
			} else {
				loginEntity = SkyVuNetworkProxy.Instance.GetEntity<UserEntity>(json);
			}
			isDone = true;

		}, (json) => {
			_loginError = true;
			if (json.Contains("timed out")) {
				// A timeout starts a fresh copy before this one ends; the copy runs without
				// additionalOptions, so its alerts show only Okay.
				StartCoroutine(AttemptLoginUserRoutine(username, cat));
				shouldStopThisCoroutine = true;
			}
			isDone = true;
		});
		while (!isDone) {
			yield return null;
		}

		if (shouldStopThisCoroutine) {
			yield break;
		}
		if (loginEntity != null && loginEntity.UserId > 0) {
			{
				isDone = false;
				// Replaces the user manager's callbacks so a failed login call just ends the wait
				// below instead of running the earlier handlers.
				FortressGameManager.Instance.UserManager.FailureCallback = (json) => {
					isDone = true;
				};
				FortressGameManager.Instance.UserManager.SuccessCallback = null;
				FortressGameManager.Instance.UserManager.LoginUser_SkyVu(loginEntity.UserId, cat, (json) => {
					Debug.Log(json);
					CategoryEntity entity = SkyVuNetworkProxy.Instance.GetEntity<CategoryEntity>(json);
					// A negative code means the login was rejected; the previous catalog is
					// restored so an existing session keeps working.
					if (entity.ErrorCode < 0) {
						// On a new device nobody is logged in yet, so there is no session to give back.
						if (FortressGameManager.Instance.UserManager.CurrentUser != null)
							FortressGameManager.Instance.UserManager.CurrentUser.Catalog = currentCatagory;
						isDone = true;
						switch ((ErrorCodes)entity.ErrorCode) {
							
							case ErrorCodes.CategoryInvalid:
							if (additionalOptions)
								EtceteraAndroid.showAlert("Password Error", "An invalid password was used to log in to account" + username,"Password Input" , "New Account");
							else
								EtceteraAndroid.showAlert("Password Error", "An invalid password was used to log in to account" + username, "Okay");
								break;
							
							default:
								break;
						}
						
						return;
					}
					// A catalog longer than one character counts as a valid session token. The
					// Photon connection and item activity are stopped, and local data is cleared
					// before the new account's data replaces it.
					if (entity.Catalog.Length > 1) {
						
						PhotonNetwork.Disconnect(); 

                        TowerInfo.Instance.StopItemActivity();
						DataManager.Instance.ClearUserData();

						DataManager.Instance.UserSelectedName = loginEntity.GamerTag;

						FortressGameManager.Instance.UserManager.CurrentUser = new UserEntity();
						FortressGameManager.Instance.UserManager.CurrentUser.Catalog = entity.Catalog;
						FortressGameManager.Instance.UserManager.CurrentUser.UserId = entity.UserId;
						FortressGameManager.Instance.UserManager.CurrentUser.GamerTag = DataManager.Instance.UserSelectedName;
						FortressGameManager.Instance.UserManager.CurrentUser.DeviceSerial = entity.DeviceSerial;
						DataManager.Instance.Cat = entity.Catalog;
						IsLoggedIn = true;
						_loginError = false;

						// The typed password, not the token, is saved as Catalog; StartRoutine
						// later sends it back as the login password, while the token lives in
						// DataManager.Cat.
						UserEntity newUserInfo = new UserEntity { GamerTag = username, Catalog = cat, UserId = entity.UserId};

						DataManager.Instance.SaveUserInfo(newUserInfo);
						DataManager.Instance.SaveDataLocally();
						GetUserEconomy();
						LoadUserCustomData();
						TowerInfo.Instance.GetUserItems();
						GameAchievementManager.Instance.SyncUserAchievements();

						EtceteraAndroid.showAlert("Login Success", "Successfully Logged In!", "Okay");
						
					}

					isDone = true;
				});

				while (!isDone) {
					yield return null;
				}
			}
		}


		yield break;
	}
	
	/// <summary>
	/// The password goes straight to the login call. On the create path, CreateNewUser has already
	/// set _password to the same value, and the saved info is built from _password.
	/// </summary>
	public void LoginUser(string username, string password, bool justCreated) {
		IsLoggedIn = false;
		_loginError = false;
		_username = username;
		_updatingEconomy = false;
		StopAllCoroutines();
		StartCoroutine(LoginUser(password, justCreated));
	}



	/// <summary>
	/// A "null" reply means no economy record exists, so one is created with zero amounts and no
	/// callbacks, leaving local values untouched. Otherwise Gas becomes Premium and Joules becomes
	/// Freemium. Timeouts re-request straight away.
	/// </summary>
	public void GetUserEconomy() {
		FortressGameManager.Instance.UserManager.GetUserEconomy((json) => {
			if (json == "null") {
				FortressGameManager.Instance.UserManager.CreateUserEconomy(0, 0, null, null);
				return;
			}
			UserEconomyEntity _userEconomy = SkyVuNetworkProxy.Instance.GetEntity<UserEconomyEntity>(json);
			DataManager.Instance.Premium = _userEconomy.Gas;
			DataManager.Instance.Freemium = _userEconomy.Joules;
			DataManager.Instance.SuccessfullyUpdatedEconomy = true;
		}, (json) => {
			_loginError = true;
			Debug.Log("failed to get user economy: " + json);
			if (json.Contains("timed out")) {
				GetUserEconomy();
				return;
			}
			int? errorCode = Parsers.ParseInt(json);
			if (errorCode != null) {
				ErrorCodes code = (ErrorCodes)errorCode.Value;
				switch (code) {
				case ErrorCodes.CategoryInvalid:
					InvalidTokenError();
					break;
				default:
					break;
				}
			}
		});
	}

	/// <summary>
	/// Loads the user by name and polls each frame until CurrentUser has an id above 1, giving up
	/// if CurrentUser becomes null. On a valid reply it caches the token, saves credentials, sets
	/// IsLoggedIn, raises LoginSuccess, then fetches economy, custom data, items and achievements.
	/// New accounts first push their starting economy and custom data.
	/// </summary>
	private IEnumerator LoginUser(string password, bool justCreated) {
		FortressGameManager.Instance.UserManager.LoadUser(_username);

		while(FortressGameManager.Instance.UserManager.CurrentUser.UserId <= 1) {
			yield return null;
			if (FortressGameManager.Instance.UserManager.CurrentUser == null) {
				Debug.LogError("Critical login error, CurrentUser became null on UserManager");
				yield break;
			}
		}

		UserEntity user = FortressGameManager.Instance.UserManager.CurrentUser;
		
		// assuming UserID is set.
		_userID = user.UserId;

		FortressGameManager.Instance.UserManager.LoginUser_SkyVu(_userID, password,(json) => {
			
			// Disconnects Photon before the reply is checked, so this happens on rejected logins
			// too.
			PhotonNetwork.Disconnect();
			
			CategoryEntity categoryEntity = SkyVuNetworkProxy.Instance.GetEntity<CategoryEntity>(json);
			// Rejections go to the int overload of LoginFailure, which resets the token on an
			// invalid category.
			if (categoryEntity.ErrorCode < 0) {
				LoginFailure(categoryEntity.ErrorCode);
				_loginError = true;
				return;

			}
			


			_waitTime = 15.0f;

			UserEntity info = new UserEntity { GamerTag = FortressGameManager.Instance.UserManager.CurrentUser.GamerTag, Catalog = _password, UserId = FortressGameManager.Instance.UserManager.CurrentUser.UserId};

			DataManager.Instance.Cat = categoryEntity.Catalog;
			DataManager.Instance.UserSelectedName = user.GamerTag;
			DataManager.Instance.SaveUserInfo(info);
			DataManager.Instance.SaveDataLocally();
			
			FortressGameManager.Instance.UserManager.CurrentUser.Catalog = categoryEntity.Catalog;
			IsLoggedIn = true;
			_loginError = false;
			Debug.Log("Logged in with ce: " + categoryEntity.Catalog);
			if (justCreated) {
				FortressGameManager.Instance.UserManager.CreateUserEconomy(DataManager.Instance.Premium, DataManager.Instance.Freemium, (ejson) => {
					print("E-Success");
				}, (ejson) => {
					print("E-Success");
				});	// save economy
				SaveUserCustomData();
			}
			
			if (_loginSuccess != null)
				_loginSuccess();
			
			GetUserEconomy();
			
			LoadUserCustomData();
			
			TowerInfo.Instance.GetUserItems();
			GameAchievementManager.Instance.SyncUserAchievements();

	
		});

		yield return null;
	}

	public void OverrideError() {
		_loginError = false;
	}

	/// <summary>
	/// "." marks a cleared token. With a length of 1, it sends StartRoutine down the full-login
	/// branch instead of the cached one. Without forceLogin, a token already at "." causes no
	/// further restart, so several failing requests trigger only one restart.
	/// </summary>
	private void InvalidTokenError(bool forceLogin = false) {
		if (DataManager.Instance.Cat != "." || forceLogin) {
			IsLoggedIn = false;
			_loginError = true;
			DataManager.Instance.Cat = ".";
			DataManager.Instance.SuccessfullyUpdatedEconomy = true;
			DataManager.Instance.SuccessfullyUpdatedCustomData = true;

			StartLoginProcess();
		}
	}

	private void LoginFailure(int errorCode) {
		_loginError = true;
		ErrorCodes code = (ErrorCodes)errorCode;
		
		switch (code) {

			
			case ErrorCodes.CategoryInvalid:
			_updatingEconomy = false;
			InvalidTokenError();
				Debug.Log("Login had an invalid category, retrying");
				break;
			
			
			default:
				Debug.Log(errorCode);
				break ;
		}
	}
	
	/// <summary>
	/// Sorts failures by message text. A timeout restarts StartRoutine at once, a message
	/// containing "-70" resets the token, and an unresolved host waits for the backoff. Listeners
	/// of LoginFailed are notified for the host case and unmatched messages, but not after the two
	/// early returns.
	/// </summary>
	public void LoginFailure(string json) {
		_loginError = true;
		if (json.Contains("timed out")) {
			Debug.Log("Login Timed out, retrying");
			_updatingEconomy = false;
			StopAllCoroutines();
			StartCoroutine(StartRoutine());
			return;
		}
		else if (json.Contains("-70")) {
			Debug.Log("Login had an invalid category, retrying");
			_updatingEconomy = false;
			InvalidTokenError();
			return;
		}

		else if (json.Contains("Could not resolve host")) {
			_updatingEconomy = false;
			StopAllCoroutines();
			StartCoroutine(WaitAndRetryConnection());
			Debug.Log("connection error!");
		}
		if (_loginFailed != null)
			_loginFailed();
	}

	/// <summary>
	/// Waits the current delay, restarts the login flow, then doubles the delay for the next retry
	/// until it reaches 120 seconds.
	/// </summary>
	private IEnumerator WaitAndRetryConnection() {
		yield return new WaitForSeconds(_waitTime);
		Debug.Log("Restarting login routine...");
		StartCoroutine(StartRoutine());
		if (_waitTime < 120.0f)
			_waitTime *= 2;
	}

	/// <summary>
	/// Sends a news-feed request with a fixed UserId of 1 and passes the parsed entity to
	/// finishedCallback; failures go to failureCallback unchanged.
	/// </summary>
	public void GetNewsFeed(int newsFeedId, string body, string title, Action<NewsFeedEntity> finishedCallback, Action<string> failureCallback) {
		SkyVuNetworkProxy.Instance.CallService(Services.NewsFeed, new NewsFeedEntity { NewsFeedId = newsFeedId, Body = body, Title = title, UserId = 1, Catalog = "YOUR_SERVICE_CATALOG"}, (json) => {
			
			finishedCallback(SkyVuNetworkProxy.Instance.GetEntity<NewsFeedEntity>(json));
		}, failureCallback);
	}


	#region Friends

	public void AddBuddy(string name) {
		AddBuddy(name, null, null, null);
	}

	/// <summary>
	/// Null callbacks are swapped for empty ones so the routine can call them without checks.
	/// </summary>
	public void AddBuddy(string name, Action invalidUser, Action success, Action<ErrorCodes> error) {
		if (invalidUser == null) { invalidUser = () => {}; }
		if (success == null) { success = () => {}; }
		if (error == null) { error = (ErrorCodes errorCode) => {}; }
		StartCoroutine(AddBuddyRoutine(name, invalidUser, success, error));
	}

	/// <summary>
	/// Looks the gamertag up by name. A "null" reply and a failed call both end in invalidUser. For
	/// a found user CreateBuddy is called with its id, and error runs only when the failure text
	/// parses as a number.
	/// </summary>
	private IEnumerator AddBuddyRoutine(string name, Action invalidUser, Action success, Action<ErrorCodes> error) {
		UserEntity entity = new UserEntity { UserId = 0, GamerTag = name, Catalog = "YOUR_SERVICE_CATALOG", DeviceSerial = FortressGameManager.Instance.DeviceSerial};
		bool foundUser = false;
		bool finished = false;
		UserEntity userEntity = new UserEntity();
		SkyVuNetworkProxy.Instance.CallService(Services.User, entity, (json) => {
			if (json != "null") {
				userEntity = SkyVuNetworkProxy.Instance.GetEntity<UserEntity>(json);
				foundUser = true;
			}
			finished = true;
		}, (json) => {
			finished = true;
		});
		while(!finished) {
			yield return null;
		}
		if (foundUser == false) {
			invalidUser();
		}
		else {
			FortressGameManager.Instance.UserManager.CreateBuddy(userEntity.UserId, 11, 
			         (json) => {
				success();
			},
			         (json) => {
				int? parsedCode = Parsers.ParseInt(json);
				if (parsedCode.HasValue) {
					ErrorCodes errorCode = (ErrorCodes)parsedCode.Value;
					error(errorCode);
				}
			});
		}
	}

	/// <summary>
	/// A successful fetch replaces _buddyList and raises ReceivedBuddyList; a failure keeps the
	/// previous list and raises FailedToGetBuddyList.
	/// </summary>
	public void GetBuddyList() {
		FortressGameManager.Instance.UserManager.GetBuddyList((List<BuddyListEntity> buddyList) =>	{
			_buddyList = buddyList;
			if (_receivedBuddyList != null)
				_receivedBuddyList();
		}, (string json) => {
			if (_failedToGetBuddyList != null)
				_failedToGetBuddyList();
		});
	}

	/// <summary>
	/// Same pattern for pending requests: success replaces _buddyRequests, and failure leaves it
	/// unchanged.
	/// </summary>
	public void GetBuddyRequests() {
		FortressGameManager.Instance.UserManager.GetBuddyRequests((List<BuddyRequestEntity> buddyRequestList) => {
			_buddyRequests = buddyRequestList;
			if (_receivedBuddyRequestList != null)
				_receivedBuddyRequestList();
		}, (string json) => {
			if (_failedToGetBuddyRequestList != null)
				_failedToGetBuddyRequestList();
		});
	}

	private void BuddySuccess(UserEntity user) {
		
	}

	#endregion
}
