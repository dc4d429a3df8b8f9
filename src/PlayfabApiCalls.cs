/*
 * Wraps PlayFab client calls for login, account linking, statistics, leaderboards, user, publisher
 * and title data, catalog and purchase validation, and named CloudScript functions. Every method
 * builds a request, sends it asynchronously, and handles the reply in lambdas that write results
 * into the static PlayfabDataStore and often into ZPlayerPrefs or PlayerPrefs. Many of the
 * callbacks then raise the shared parameterless OnApiCallSuccess or OnApiCallFail events, so a
 * listener reads what it needs from PlayfabDataStore once an event arrives. Some chains start the
 * next call from inside a callback, such as level completion, Google linking and the test account
 * loop. A few methods send no event at all, so nothing should wait on them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using PlayFab;
using PlayFab.ClientModels;

using UnityEngine.SocialPlatforms;

using UnityEngine.Advertisements;

using SimpleJSON;

using System;

/// <summary>
/// A single component kept alive across scenes; other scripts reach it through the static instance
/// rather than a scene reference.
/// </summary>
public class PlayfabApiCalls : MonoBehaviour
{

	//Singleton Pattern
	public static PlayfabApiCalls instance;

	/// <summary>
	/// The success event carries no data, and every method raises the same one, so a listener
	/// cannot tell which request finished; it should subscribe around one request at a time and
	/// read the result from PlayfabDataStore.
	/// </summary>
	public delegate void OnApiCallSuccessEvent ();
	public static event OnApiCallSuccessEvent OnApiCallSuccess;

	/// <summary>
	/// Raised from the error callbacks of most methods, with no error details; the message and
	/// details go only to the Unity log.
	/// </summary>
	public delegate void OnApiCallFailEvent ();
	public static event OnApiCallFailEvent OnApiCallFail;

	//Used for making Test Accounts
	public static bool isMakingTestAccount = false;

	/// <summary>
	/// Serialized, so a value set in the Inspector replaces this default on the component.
	/// </summary>
	[SerializeField]
	private string playFabStatisticName = "leaderboard_score";

	//This is a key matching the User Data key on the PLayFab Dashboard. For a completely new account, we need to set default values.
	private const string historyUserPublisherDataKey = "History";

	/// <summary>
	/// The user data key whose presence PlayFabGetUserTitleDataExistsCheck tests.
	/// </summary>
	private const string membershipcurrencybonusDataKey = "membershipcurrencybonus";


	/// <summary>
	/// Keeps the first PlayfabApiCalls as the singleton and destroys any later copy, for example
	/// one found when a scene that also holds this object is loaded again.
	/// </summary>
	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			// Without this the singleton would be destroyed on the next scene load, and the static
			// instance would point at a destroyed object.
			DontDestroyOnLoad(this.gameObject);
			
		}
		else if (instance != this)
		{
			// Unity defers Destroy to the end of the frame, so the rest of Awake still runs on the
			// duplicate.
			Destroy(gameObject);
		}

		//-------------------
		//TESTING ACCOUNTS
		teststatisticUpdateList = new List<StatisticUpdate> ();
		// A single entry reused by every test account; the loop overwrites its Value before each
		// upload.
		var stat = new StatisticUpdate ();
		stat.StatisticName = "leaderboard_score";
		stat.Value = 0;
		teststatisticUpdateList.Add (stat);
		//-------------------
	}

	/// <summary>
	/// Only the test account chain reads this list, and only index 0 is used.
	/// </summary>
	System.Collections.Generic.List<StatisticUpdate> teststatisticUpdateList;	//Testing Purposes Only



	#region Player Statistics

	/// <summary>
	/// Sends the caller's list as given, with no connectivity check. Success and failure both
	/// surface only through the shared events.
	/// </summary>
	public void PlayFabUpdatePlayerStatistic(List<StatisticUpdate> statisticUpdate)
	{
		UpdatePlayerStatisticsRequest	req	= new UpdatePlayerStatisticsRequest ();
		req.Statistics	= statisticUpdate;

		PlayFabClientAPI.UpdatePlayerStatistics(req,
		                                        (result) => {
			Debug.Log (">PLAYFAB: Statistic Updated");
			FirePlayFabApiCallSuccessEvent ();
		},

			(error) => {
			Debug.Log ("User Data Can’t Updated");
			Debug.Log (error.ErrorMessage);
			Debug.Log (error.ErrorDetails);
			FirePlayFabApiCallFailEvent ();
		});
	}

	/// <summary>
	/// Gets the score onto the leaderboard through a CloudScript function instead of a direct
	/// statistic update. When offline it returns at once and raises no event.
	/// </summary>
	public void PlayFabUpdatePlayerStatisticCloudScript (int score)
	{
		if (!CheckIfConnected ())
		{
			return;

		}


		// The version sent with the score comes from a PlayerPrefs int, or 0 when that key is
		// absent.
		var request = new ExecuteCloudScriptRequest()
		{
			FunctionName = "UpdateStatistic",
			FunctionParameter = new {entryValue = score, version = PlayerPrefs.GetInt("itDoesNotMakeSense", 0)}
		};

		// Neither callback raises the shared events; the result is seen only in the log.
		PlayFabClientAPI.ExecuteCloudScript(request, result => {
			Debug.Log(">PLAYFAB: Cloud Script UpdateStatistic SUCCESS");
			// CloudScript log lines are copied to the Unity console so the server side can be
			// traced from the device.
			foreach (var log in result.Logs) {
				Debug.Log (log.Message);
			}

		}, error => {
			Debug.Log(">PLAYFAB: Cloud Script ExecuteCloudScript FAILED");
			Debug.Log(error.ErrorMessage);
			Debug.Log(error.ErrorDetails);

		});

	}

	/// <summary>
	/// Asks for every stored version of the named statistic. On success it reads the version number
	/// of the last entry in the returned list before raising the success event.
	/// </summary>
	public void PlayFabGetPlayerStatisticVersions(string statisticName)
	{
		GetPlayerStatisticVersionsRequest	req	= new GetPlayerStatisticVersionsRequest ();
		req.StatisticName = statisticName;
		
		
		PlayFabClientAPI.GetPlayerStatisticVersions (req, 
		                                             (result) => {
			
			Debug.Log (">PLAYFAB: Grabbed statistic version number for " + statisticName);
			
			// Takes the last element of StatisticVersions as given; the list is not sorted here.
			int version = (int)result.StatisticVersions [result.StatisticVersions.Count - 1].Version;
			
			FirePlayFabApiCallSuccessEvent ();
			
		},
		                                             (error) => {
			
			Debug.Log (">PLAYFAB: Failed to grab statistic version for " + statisticName);
			Debug.Log (error.ErrorMessage);
			Debug.Log (error.ErrorDetails);
			FirePlayFabApiCallFailEvent ();
			
		});
	}

	#endregion


	#region Login and Account

	/// <summary>
	/// Logs in with an arbitrary string ID. When createAccount is false, an unknown ID arrives as
	/// an error and raises OnApiCallFail.
	/// </summary>
	public void PlayFabLoginWithCustomID(string customID, bool createAccount)
	{
		LoginWithCustomIDRequest request = new LoginWithCustomIDRequest();
		request.CustomId = customID;
		request.CreateAccount = createAccount;

		PlayFabClientAPI.LoginWithCustomID(request, (result) => {
			Debug.Log(">PLAYFAB: Logged in with Custom ID");
			// Later calls such as PlayFabGetAccountInfo and PlayFabGetUserTitleDataExistsCheck
			// read this stored PlayFabId, so a login has to succeed before them.
			PlayfabDataStore.playFabID = result.PlayFabId;
			FirePlayFabApiCallSuccessEvent();

		}, (error) => {
			Debug.Log ("User Data Can’t Updated");
			Debug.Log (error.ErrorMessage);
			Debug.Log (error.ErrorDetails);
			FirePlayFabApiCallFailEvent();
		});
	}

	/// <summary>
	/// The device ID comes from PlayfabDataStore.advertisingID and is read when the method is
	/// called, so it must already be filled in by then.
	/// </summary>
	public void PlayFabLoginWithAndroidDeviceID(bool createAccount)
	{
		LoginWithAndroidDeviceIDRequest request = new LoginWithAndroidDeviceIDRequest();
		request.AndroidDeviceId = PlayfabDataStore.advertisingID;
		request.CreateAccount = createAccount;
		request.TitleId = PlayFabSettings.TitleId;

		PlayFabClientAPI.LoginWithAndroidDeviceID(request, (result) => {
			Debug.Log(">PLAYFAB: Logged in with Android Device ID");
			PlayfabDataStore.playFabID = result.PlayFabId;
			FirePlayFabApiCallSuccessEvent();

		}, (error) => {
			Debug.Log(">PLAYFAB: Android Device Login Fail");
			Debug.Log(error.ErrorMessage);
			Debug.Log(error.ErrorDetails);
			FirePlayFabApiCallFailEvent();
		});
	}

	/// <summary>
	/// Uses Unity's SystemInfo.deviceUniqueIdentifier as the iOS device ID, with the TitleId taken
	/// from PlayFabSettings.
	/// </summary>
	public void PlayFabLoginWithIOSDeviceID(bool createAccount)
	{
		LoginWithIOSDeviceIDRequest request = new LoginWithIOSDeviceIDRequest();
		request.DeviceId = SystemInfo.deviceUniqueIdentifier;
		request.CreateAccount = createAccount;
		request.TitleId = PlayFabSettings.TitleId;

		PlayFabClientAPI.LoginWithIOSDeviceID(request, (result) => {
			Debug.Log(">PLAYFAB: Logged in with IOS Device ID");
			PlayfabDataStore.playFabID = result.PlayFabId;
			FirePlayFabApiCallSuccessEvent();

		}, (error) => {
			Debug.Log(">PLAYFAB: IOS Device Login Fail");
			Debug.Log(error.ErrorMessage);
			Debug.Log(error.ErrorDetails);
			FirePlayFabApiCallFailEvent();
		});
	}

	/// <summary>
	/// Exchanges a Google Play server auth code for a PlayFab login. This is the only login method
	/// that logs nothing on success.
	/// </summary>
	public void PlayFabLoginWithGoogleAccount(string serverAuthCode, bool createAccount)
	{
		LoginWithGoogleAccountRequest request = new LoginWithGoogleAccountRequest();
		request.TitleId = PlayFabSettings.TitleId;
		request.ServerAuthCode = serverAuthCode;
		request.CreateAccount = createAccount;

		PlayFabClientAPI.LoginWithGoogleAccount(request, (result) => {
			PlayfabDataStore.playFabID = result.PlayFabId;
			FirePlayFabApiCallSuccessEvent();

		}, (error) => {
			Debug.Log(">PLAYFAB: Google Login Fail");
			Debug.Log(error.ErrorMessage);
			Debug.Log(error.ErrorDetails);
			FirePlayFabApiCallFailEvent();
		});
	}

	/// <summary>
	/// Links the currently logged in account to the advertising ID held in PlayfabDataStore, so a
	/// later PlayFabLoginWithAndroidDeviceID can find the same account.
	/// </summary>
	public void PlayFabLinkAndroidDeviceID()
	{
		LinkAndroidDeviceIDRequest request = new LinkAndroidDeviceIDRequest();
		request.AndroidDeviceId = PlayfabDataStore.advertisingID;

		PlayFabClientAPI.LinkAndroidDeviceID(request, (result) => {
			Debug.Log(">PLAYFAB: Linked Android Device ID");
			FirePlayFabApiCallSuccessEvent();

		}, (error) => {
			Debug.Log("> PLAYFAB: Android Device ID link attempt failed");
			Debug.Log(error.ErrorMessage);
			Debug.Log(error.ErrorDetails);
			FirePlayFabApiCallFailEvent();
		});
	}

	/// <summary>
	/// Links Google Play and then, on success, sets the display name from
	/// PlayfabDataStore.socialUserName. The success event comes from that second call, so listeners
	/// hear success only once both steps succeed. If the rename fails, OnApiCallFail fires even
	/// though the link went through.
	/// </summary>
	public void PlayFabLinkGoogleAccount(string serverAuthCode)
	{
		LinkGoogleAccountRequest request = new LinkGoogleAccountRequest();
		request.ServerAuthCode = serverAuthCode;

		PlayFabClientAPI.LinkGoogleAccount(request, (result) => {
			Debug.Log(">PLAYFAB: Linked Google Play Account");
			PlayFabUpdateUserTitleDisplayName(PlayfabDataStore.socialUserName);

		}, (error) => {
			Debug.Log(">PLAYFAB: Google Play link attempt failed");
			Debug.Log(error.ErrorMessage);
			Debug.Log(error.ErrorDetails);
			FirePlayFabApiCallFailEvent();
		});
	}

	/// <summary>
	/// Stores the name the server sends back, not the argument, so any change the server makes to
	/// the name is what the rest of the game sees.
	/// </summary>
	public void PlayFabUpdateUserTitleDisplayName(string displayName)
	{
		UpdateUserTitleDisplayNameRequest request = new UpdateUserTitleDisplayNameRequest();
		request.DisplayName = displayName;

		PlayFabClientAPI.UpdateUserTitleDisplayName(request, (result) => {
			Debug.Log(">PLAYFAB: Updated User Name with " + result.DisplayName);
			PlayfabDataStore.playFabReturnedDisplayName = result.DisplayName;
			FirePlayFabApiCallSuccessEvent();

		}, (error) => {
			Debug.Log(">PLAYFAB: Unable to Update User name");
			Debug.Log(error.ErrorMessage);
			Debug.Log(error.ErrorDetails);
			FirePlayFabApiCallFailEvent();
		});
	}

	/// <summary>
	/// Sends whatever PlayfabDataStore.avatarURL holds at call time.
	/// </summary>
	public void PlayFabUpdateAvatarUrl()
	{
		UpdateAvatarUrlRequest request = new UpdateAvatarUrlRequest();
		request.ImageUrl = PlayfabDataStore.avatarURL;

		PlayFabClientAPI.UpdateAvatarUrl(request, (result) => {
			Debug.Log(">PLAYFAB: Update Avatar URL Success");
			FirePlayFabApiCallSuccessEvent();

		}, (error) => {
			Debug.Log(">PLAYFAB: Unable to Update User name");
			Debug.Log(error.ErrorMessage);
			Debug.Log(error.ErrorDetails);
			FirePlayFabApiCallFailEvent();
		});
	}

	/// <summary>
	/// Reads the title display name and the Google link info for the stored PlayFabId into
	/// PlayfabDataStore.
	/// </summary>
	public void PlayFabGetAccountInfo()
	{
		GetAccountInfoRequest request = new GetAccountInfoRequest();
		request.PlayFabId = PlayfabDataStore.playFabID;

		PlayFabClientAPI.GetAccountInfo(request, (result) => {
			// Dereferences AccountInfo.TitleInfo directly, so this needs an account that has title
			// info.
			PlayfabDataStore.playFabReturnedDisplayName = result.AccountInfo.TitleInfo.DisplayName;
			PlayfabDataStore.googleInfo = result.AccountInfo.GoogleInfo;
			Debug.Log(">PLAYFAB: Get Account Info");
			FirePlayFabApiCallSuccessEvent();

		}, (error) => {
			Debug.Log(">PLAYFAB: Get Account Info Failed");
			Debug.Log(error.ErrorMessage);
			Debug.Log(error.ErrorDetails);
			FirePlayFabApiCallFailEvent();
		});
	}

	#endregion


	#region Leaderboards

	/// <summary>
	/// With MaxResultsCount set to 1, the leaderboard around the player holds just the player's own
	/// entry, which is why the code reads Leaderboard[0]. Each statistic name has its own handling.
	/// Any name other than the two handled stores nothing but still raises success.
	/// </summary>
	public void PlayFabGetLeaderboardAroundPlayer(string statisticName)
	{
		GetLeaderboardAroundPlayerRequest request = new GetLeaderboardAroundPlayerRequest();
		request.StatisticName = statisticName;
		request.MaxResultsCount = 1;
		// The profile constraints are what make Profile.DisplayName and Profile.AvatarUrl present
		// on the returned entries.
		request.ProfileConstraints = new PlayerProfileViewConstraints() { ShowDisplayName = true, ShowAvatarUrl = true };

		PlayFabClientAPI.GetLeaderboardAroundPlayer(request, (result) => {

			if (statisticName == "freeDrawing")
			{
				Debug.Log(">PLAYFAB: Got amount of tickets owned by player");
				// For this statistic the player's own value is the count of entered tickets, and
				// NextReset gives when the board resets.
				PlayfabDataStore.numberTicketsEntered = result.Leaderboard[0].StatValue;
				PlayfabDataStore.nextFreeDrawingResetDateTime = result.NextReset;
			}
			else if (statisticName == "leaderboard_score")
			{
				Debug.Log(">PLAYFAB: Got information of leaderboard around player");
				PlayfabDataStore.playerLeaderboardEntry = result.Leaderboard[0];
				// The current server version of the statistic is always stored here, while the
				// ZPlayerPrefs copy below is only written once.
				PlayfabDataStore.newStatisticVersion = result.Version;

				// Only written when the key is absent, so it keeps the first version seen on this
				// device while newStatisticVersion follows the server.
				if (!ZPlayerPrefs.HasKey("currentStatisticVersion"))
				{
					ZPlayerPrefs.SetInt("currentStatisticVersion", PlayfabDataStore.newStatisticVersion);
				}

				// A null AvatarUrl is passed on as null so that code elsewhere can choose a
				// default avatar.
				if (result.Leaderboard[0].Profile.AvatarUrl == null)
				{
					Debug.Log(">PLAYFAB: Avatar URL is NULL - Setting Default Avatar");
					PlayfabDataStore.avatarURL = null;
				}
				else
				{
					PlayfabDataStore.avatarURL = result.Leaderboard[0].Profile.AvatarUrl;
				}
			}

			FirePlayFabApiCallSuccessEvent();

		}, (error) => {
			Debug.Log(">PLAYFAB: Unable to get leaderboard data around player");
			Debug.Log(error.ErrorMessage);
			Debug.Log(error.ErrorDetails);
			FirePlayFabApiCallFailEvent();
		});
	}

	/// <summary>
	/// Fetches one page of the ranked list; for example maxResultsCount 10 and startPosition 20 ask
	/// for ranks 20 to 29. The page replaces leaderboardEntryList each time instead of being
	/// appended.
	/// </summary>
	public void PlayFabGetLeaderboard(int maxResultsCount, int startPosition, string statisticName)
	{
		GetLeaderboardRequest request = new GetLeaderboardRequest();
		request.MaxResultsCount = maxResultsCount;
		request.ProfileConstraints = new PlayerProfileViewConstraints() { ShowDisplayName = true, ShowAvatarUrl = true };
		request.StartPosition = startPosition;
		request.StatisticName = statisticName;

		PlayFabClientAPI.GetLeaderboard(request, (result) => {
			Debug.Log(">PLAYFAB: Got leaderboard information");
			PlayfabDataStore.nextBoardResetDateTime = result.NextReset;
			PlayfabDataStore.leaderboardEntryList = result.Leaderboard;
			FirePlayFabApiCallSuccessEvent();

		}, (error) => {
			Debug.Log(">PLAYFAB: Unable to fetch leaderboard");
			Debug.Log(error.ErrorMessage);
			Debug.Log(error.ErrorDetails);
			FirePlayFabApiCallFailEvent();
		});
	}

	#endregion


	#region User Data

	/// <summary>
	/// Writes the given key and value pairs to the player's user data; keys not in dict are left as
	/// they are on the server.
	/// </summary>
	public void PlayFabUpdateUserData(Dictionary<string, string> dict)
	{
		UpdateUserDataRequest request = new UpdateUserDataRequest();
		request.Data = dict;

		PlayFabClientAPI.UpdateUserData(request, (result) => {
			Debug.Log(">PLAYFAB: Update User Data Success");
			FirePlayFabApiCallSuccessEvent();

		}, (error) => {
			Debug.Log(">PLAYFAB: Update User Data Fail");
			Debug.Log(error.ErrorMessage);
			Debug.Log(error.ErrorDetails);
			FirePlayFabApiCallFailEvent();
		});
	}

	/// <summary>
	/// Replaces PlayfabDataStore.userDataDict with a fresh dictionary on every call, so only the
	/// requested keys remain after each fetch. A few known keys also update flags or prefs.
	/// </summary>
	public void PlayFabGetUserData(List<string> keys)
	{
		GetUserDataRequest request = new GetUserDataRequest();
		request.Keys = keys;

		PlayFabClientAPI.GetUserData(request, (result) => {

			PlayfabDataStore.userDataDict = new Dictionary<string, string>();

			foreach (KeyValuePair<string, UserDataRecord> entry in result.Data)
			{
				// The server Data is a dictionary, so its keys are unique and Add cannot see a
				// duplicate here.
				PlayfabDataStore.userDataDict.Add(entry.Key, entry.Value.Value);

				// Written only if the device has no stored value yet, so later fetches never
				// overwrite a local lastWinNumber. int.Parse throws if the stored value is not an
				// integer.
				if (entry.Key == "last_win" && !ZPlayerPrefs.HasKey("lastWinNumber"))
				{
					ZPlayerPrefs.SetInt("lastWinNumber", int.Parse(entry.Value.Value));
					Debug.Log("currentLastWinNumber: " + int.Parse(entry.Value.Value));
				}

				if (entry.Key == "freeDrawing_win")
				{
					// Exact, case-sensitive match: "true" sets the flag, while "True" or any other
					// text clears it.
					PlayfabDataStore.isFreeDrawingWin = entry.Value.Value == "true";
				}

				if (entry.Key == "iap_purchase")
				{
					PlayfabDataStore.isIAPMade = entry.Value.Value == "true";
				}
			}

			FirePlayFabApiCallSuccessEvent();

		}, (error) => {
			Debug.Log ("User Data Can’t Updated");
			Debug.Log (error.ErrorMessage);
			Debug.Log (error.ErrorDetails);
			FirePlayFabApiCallFailEvent();
		});
	}

	#endregion


	#region Catalog and Purchases

	/// <summary>
	/// Stores the title catalog before calling Purchaser.instance.Initialize, so the catalog is
	/// already in PlayfabDataStore when the purchaser starts.
	/// </summary>
	public void PlayFabGetCatalogItems()
	{
		GetCatalogItemsRequest request = new GetCatalogItemsRequest();

		PlayFabClientAPI.GetCatalogItems(request, (result) => {
			PlayfabDataStore.catalogItems = result.Catalog;

			foreach (CatalogItem item in result.Catalog)
			{
				Debug.Log(">PLAYFAB: RETRIEVED ITEM: " + item.DisplayName);
			}

			Purchaser.instance.Initialize();
			FirePlayFabApiCallSuccessEvent();

		}, (error) => {
			Debug.Log(">PLAYFAB: ERROR RETRIEVING IAP PRODUCTS");
			Debug.Log(error.ErrorMessage);
			Debug.Log(error.ErrorDetails);
			FirePlayFabApiCallFailEvent();
		});
	}

	/// <summary>
	/// Sends a Google Play receipt and signature to PlayFab for validation. The purchaser is told
	/// of success only after PlayFab accepts the receipt.
	/// </summary>
	public void PlayFabValidateGooglePlayPurchase(UnityEngine.Purchasing.PurchaseEventArgs args, Purchaser.GooglePurchase googleReceipt)
	{
		ValidateGooglePlayPurchaseRequest request = new ValidateGooglePlayPurchaseRequest();
		request.CurrencyCode = args.purchasedProduct.metadata.isoCurrencyCode;
		// Converts the local price to hundredths, truncating any remainder; for example 4.99
		// becomes 499 and 0.99 becomes 99.
		request.PurchasePrice = (uint)(args.purchasedProduct.metadata.localizedPrice * 100);
		request.ReceiptJson = googleReceipt.PayloadData.json;
		request.Signature = googleReceipt.PayloadData.signature;

		PlayFabClientAPI.ValidateGooglePlayPurchase(request, (result) => {
			Debug.Log(">PLAYFAB: VALIDATED PURCHASE FOR: " + args.purchasedProduct.definition.id);
			Purchaser.instance.PurchaseSuccessful(args.purchasedProduct.definition.id);
			FirePlayFabApiCallSuccessEvent();

		}, (error) => {
			Debug.Log("Validation failed: " + error.GenerateErrorReport());
			Debug.Log(error.ErrorMessage);
			Debug.Log(error.ErrorDetails);
			// Clears the purchaser's busy flag on failure so another purchase can be started.
			Purchaser.instance.isPurchasingProduct = false;
			FirePlayFabApiCallFailEvent();
		});
	}

	/// <summary>
	/// Runs the MadeIAPPurchase function with no parameters and raises no event in either case; the
	/// outcome is only logged.
	/// </summary>
	public void PlayFabMadeIAPCloudScript()
	{
		var request = new ExecuteCloudScriptRequest ()
		{
			FunctionName = "MadeIAPPurchase"
		};

		PlayFabClientAPI.ExecuteCloudScript (request, result => {
			Debug.Log (">PLAYFAB: Cloud Script ExecuteCloudScript SUCCESS");
			foreach (var log in result.Logs) {
				Debug.Log (log.Data);
				Debug.Log (log.Level);
				Debug.Log (log.Message);
			}

		}, error => {

			Debug.Log (">PLAYFAB: Cloud Script ExecuteCloudScript FAILED");
			Debug.Log (error.ErrorMessage);
			Debug.Log (error.ErrorDetails);

		});
	}

	#endregion


	#region User Publisher Data
	/// <summary>
	/// Reads publisher data for the given keys. It sets isPlayBucksUser by whether the History key
	/// came back, and keeps its JSON text in PlayfabDataStore.
	/// </summary>
	public void PlayFabGetUserPublisherData(List<string> keys)
	{
		GetUserDataRequest	req	= new GetUserDataRequest ();
		req.Keys	= keys;
		
		PlayFabClientAPI.GetUserPublisherData(req, 
		                                      (result) => {
			
			//Determine if PLayBucks member or not... if not, sets these default values
			UserDataRecord historyRecord = null;
			// TryGetValue leaves historyRecord null when the key is missing, which the null check
			// below relies on.
			result.Data.TryGetValue(historyUserPublisherDataKey, out historyRecord);

			//If the data is null, Key not found. New user with no history
			if (historyRecord == null)
			{
				// historyJson is not cleared on this path, so any value set by an earlier call
				// stays in PlayfabDataStore.
				PlayfabDataStore.isPlayBucksUser = false;

			}
			else
			{
				//Existing PlayBucks PLayfab History user
				PlayfabDataStore.isPlayBucksUser = true;

				//record history string for later use
				PlayfabDataStore.historyJson = historyRecord.Value;

			}
			// Logs every returned key and value; this does not change any state.
			foreach (KeyValuePair<string, UserDataRecord> entry in result.Data) {
				Debug.Log (entry.Key + "," + entry.Value.Value);
			}

			FirePlayFabApiCallSuccessEvent ();
			
		},
		                                              (error) => {
			Debug.Log ("User Data Can’t Updated");
			Debug.Log (error.ErrorMessage);
			Debug.Log (error.ErrorDetails);
			FirePlayFabApiCallFailEvent ();
		});
	}

	#endregion


	#region Title Data

	/// <summary>
	/// Gets an application version from a CloudScript function as text. Success is raised even when
	/// the function returns nothing, in which case applicationVersion keeps its previous value.
	/// </summary>
	public void PlayFabGetApplicationVersionCloudScript()
	{
		var request = new ExecuteCloudScriptRequest ()
		{
			FunctionName = "GetApplicationVersion"
		};

		PlayFabClientAPI.ExecuteCloudScript (request, result => {
			foreach (var log in result.Logs) {
				Debug.Log (log.Message);
			}

			Debug.Log (result.FunctionResult);

			if (result.FunctionResult != null)
			{
				PlayfabDataStore.applicationVersion = result.FunctionResult.ToString();
			}
			else
			{
				Debug.Log("FUNCTIONRESULT IS NULL");
			}

			FirePlayFabApiCallSuccessEvent ();

		}, error => {

			Debug.Log (error.ErrorMessage);
			Debug.Log (error.ErrorDetails);
			FirePlayFabApiCallFailEvent ();

		});
	}

	/// <summary>
	/// Picks out two known title data keys from the reply and ignores any others. int.Parse throws
	/// inside the callback if the interval is not an integer.
	/// </summary>
	public void PlayFabGetTitleData(List<string> keys)
	{
		GetTitleDataRequest request = new GetTitleDataRequest();
		request.Keys = keys;

		PlayFabClientAPI.GetTitleData(request, (result) => {

			foreach (KeyValuePair<string, string> entry in result.Data)
			{
				if (entry.Key == "lastWeekWinnerName")
				{
					PlayfabDataStore.yesterdayWinnerName = entry.Value;
				}

				if (entry.Key == "ratingManagerScoreInterval")
				{
					PlayfabDataStore.ratingManagerScoreInterval = int.Parse(entry.Value);
				}
			}

			Debug.Log(">PLAYFAB: Get Title Data SUCCESS");
			FirePlayFabApiCallSuccessEvent();

		}, (error) => {
			Debug.Log(">PLAYFAB: Cloud Script ExecuteCloudScript FAILED");
			Debug.Log(error.ErrorMessage);
			Debug.Log(error.ErrorDetails);
			FirePlayFabApiCallFailEvent();
		});
	}

	#endregion


	#region User Title Data

	//NECESSARY FOR FREE DRAWING
	//This checks if we have the returning user publisher data saved yet.
	//we NEED to have this for the free drawing because if we have it, we will check to see
	//if they won and grant playbucks
	public void PlayFabGetUserTitleDataExistsCheck()
	{
		// Requests only the membership currency bonus key for the stored PlayFabId, to find out
		// whether this account has that user data yet.
		List<string> keys = new List<string> ();
		keys.Add (membershipcurrencybonusDataKey);

		GetUserDataRequest req = new GetUserDataRequest();
		req.Keys = keys;
		req.PlayFabId = PlayfabDataStore.playFabID;

		PlayFabClientAPI.GetUserData(req, (result) => {
		
			Debug.Log(">PLAYFAB: Get Title Data Single SUCCESS");

			UserDataRecord ret = null;
			// A missing key leaves ret null, which marks the user title data as missing.
			result.Data.TryGetValue(membershipcurrencybonusDataKey, out ret);
			
			//If the data is null, Key not found. New user with no history
			if (ret == null)
			{
				PlayfabDataStore.isUserTitleDataMissing = true;
				
			}
			else
			{
				PlayfabDataStore.isUserTitleDataMissing = false;
				
			}
			
			FirePlayFabApiCallSuccessEvent();
			
		}, error => {
		
			Debug.Log(">PLAYFAB: Cloud Script ExecuteCloudScript FAILED");
			Debug.Log(error.ErrorMessage);
			Debug.Log(error.ErrorDetails);
			FirePlayFabApiCallFailEvent();
			
		});
	}

	#endregion

	#region Cloud Script - CloudScript Function calls

	public void PlayFabCheckFreeDrawingWinValueCloudScript()
	{
		// Unboxes FunctionResult straight to bool, so the CloudScript function must return a JSON
		// boolean; a null result leaves isFreeDrawingWin as it was.
		var request = new ExecuteCloudScriptRequest ()
		{
			FunctionName = "CheckFreeDrawingWinValue"
		};

		PlayFabClientAPI.ExecuteCloudScript (request, result => {
			Debug.Log (">PLAYFAB: Cloud Script ExecuteCloudScript CheckFreeDrawingWinValue SUCCESS");
			foreach (var log in result.Logs) {
				Debug.Log (log.Message);
			}

			Debug.Log (result.FunctionResult);

			if (result.FunctionResult != null)
			{
				PlayfabDataStore.isFreeDrawingWin = (bool)result.FunctionResult;
			}

			FirePlayFabApiCallSuccessEvent ();

		}, error => {

			Debug.Log (">PLAYFAB: Cloud Script ExecuteCloudScriptCheckFreeDrawingWinValue  FAILED");
			Debug.Log (error.ErrorMessage);
			Debug.Log (error.ErrorDetails);
			FirePlayFabApiCallFailEvent ();

		});
	}

	/// <summary>
	/// Calls the same CheckFreeDrawingWinValue function as the method above, but ignores
	/// FunctionResult and only logs and raises the events.
	/// </summary>
	public void PlayFabCheckFreeDrawingWinValueAppsFlyerCloudScript()
	{
		var request = new ExecuteCloudScriptRequest ()
		{
			FunctionName = "CheckFreeDrawingWinValue"
		};

		PlayFabClientAPI.ExecuteCloudScript (request, result => {
			Debug.Log (">PLAYFAB: Cloud Script ExecuteCloudScript CheckFreeDrawingWinValue SUCCESS");
			foreach (var log in result.Logs) {
				Debug.Log (log.Message);
			}

			FirePlayFabApiCallSuccessEvent ();

		}, error => {

			Debug.Log (">PLAYFAB: Cloud Script ExecuteCloudScriptCheckFreeDrawingWinValue  FAILED");
			Debug.Log (error.ErrorMessage);
			Debug.Log (error.ErrorDetails);
			FirePlayFabApiCallFailEvent ();

		});
	}

	public void PlayFabUpdatePlayerStatisticFreeDrawingTicketsEnteredCloudScript (int ticketAmount)
	{
		// Returns without any request or event when offline or when the amount is zero, so a
		// caller waiting on an event gets nothing.
		if (!CheckIfConnected ())
		{
			return;
			
		}

		if (ticketAmount == 0)
		{
			return;
		}

		// The version value is read from PlayfabDataStore at call time and sent with the ticket
		// count.
		var request = new ExecuteCloudScriptRequest ()
		{
			FunctionName = "UpdateFreeDrawingTicketsEnteredStatistic",
			FunctionParameter = new { entryValue = ticketAmount, version =  PlayfabDataStore.itDoesNotMakeSense3 }
		};
		
		PlayFabClientAPI.ExecuteCloudScript (request, 
		                                     result => {
			Debug.Log (">PLAYFAB: Cloud Script UpdateFreeDrawingTicketsEnteredStatistic SUCCESS");
			foreach (var log in result.Logs) {
				Debug.Log (log.Message);
			}

			if (result.FunctionResult != null)
			{
				// Updates three counts only after the server returns a value. For example, with 5
				// tickets saved locally and ticketAmount 3, the local ticketAmount pref becomes 2
				// and numberTicketsEntered grows by 3. A null result changes none of them but
				// still raises success.
				PlayfabDataStore.numberTicketsOwned = Convert.ToInt32 (result.FunctionResult);
				PlayfabDataStore.numberTicketsEntered += ticketAmount;	//total tickets entered that weekly board;
				ZPlayerPrefs.SetInt("ticketAmount", ZPlayerPrefs.GetInt("ticketAmount") - ticketAmount);	//Decrement our local save by however big the ticket amount that is coming in is

			}
			else
			{
				Debug.Log("FUNCTION RESULT NULL");
			}
			
			FirePlayFabApiCallSuccessEvent ();
			
		}, error => {
			
			Debug.Log (">PLAYFAB: Cloud Script UpdateFreeDrawingTicketsEnteredStatistic FAILED");
			Debug.Log (error.ErrorMessage);
			Debug.Log (error.ErrorDetails);
			FirePlayFabApiCallFailEvent ();
			
		});
	}

	/// <summary>
	/// Grants free drawing tickets through CloudScript and takes the new owned total from the
	/// result. Like the entry method, it returns silently when offline or when amount is zero.
	/// </summary>
	public void PlayFabAddFreeDrawingTicketsCloudScript (int amount)
	{
		if (!CheckIfConnected ())
		{
			return;
			
		}

		if (amount == 0)
		{
			return;
		}

		var request = new ExecuteCloudScriptRequest () 
		{
			FunctionName = "AddFreeDrawingTickets",
			FunctionParameter = new { entryValue = amount, version = ZPlayerPrefs.GetInt("itDoesNotMakeSense2") }
		};

		PlayFabClientAPI.ExecuteCloudScript (request, result => {
			Debug.Log (">PLAYFAB: Cloud Script ExecuteCloudScript AddFreeDrawingTickets SUCCESS");
			foreach (var log in result.Logs) {
				Debug.Log (log.Message);
			}

			Debug.Log ("AddFreeDrawingTickets FunctionResult: " + result.FunctionResult);

			if (result.FunctionResult != null)
			{
				PlayfabDataStore.numberTicketsOwned = Convert.ToInt32 (result.FunctionResult);
			}
			
			
			
			FirePlayFabApiCallSuccessEvent ();
			
		}, error => {
			
			Debug.Log (">PLAYFAB: Cloud Script AddFreeDrawingTickets FAILED");
			Debug.Log (error.ErrorMessage);
			Debug.Log (error.ErrorDetails);
			FirePlayFabApiCallFailEvent ();
			
		});
	}

	/// <summary>
	/// Only NetworkReachability.NotReachable counts as offline, so a carrier or local network
	/// connection both return true.
	/// </summary>
	public bool CheckIfConnected ()
	{
		//Internet is OFFLINE - No tickets granted
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			return false;
			
		}

		return true;
	}

	/// <summary>
	/// Reads the current ticket balance into numberTicketsOwned. Convert.ToInt32 accepts the
	/// numeric types the JSON result may be boxed as.
	/// </summary>
	public void PlayFabGetFreeDrawingCurrencyBalanceCloudScript()
	{
		var request = new ExecuteCloudScriptRequest ()
		{
			FunctionName = "RetrieveBalance"
		};

		PlayFabClientAPI.ExecuteCloudScript (request, result => {
			Debug.Log (">PLAYFAB: Cloud Script ExecuteCloudScript RetrieveBalance SUCCESS");
			foreach (var log in result.Logs) {
				Debug.Log (log.Message);
			}

			Debug.Log (result.FunctionResult);

			if (result.FunctionResult != null)
			{
				PlayfabDataStore.numberTicketsOwned = Convert.ToInt32(result.FunctionResult);
			}
			else
			{
				Debug.LogError("FUNCTIONRESULT IS NULL");
			}

			FirePlayFabApiCallSuccessEvent ();

		}, error => {
			
			Debug.Log (">PLAYFAB: Cloud Script ExecuteCloudScript FAILED");
			Debug.Log (error.ErrorMessage);
			Debug.Log (error.ErrorDetails);
			FirePlayFabApiCallFailEvent ();
			
		});
	}

	/// <summary>
	/// Has no connectivity or zero check and raises no event; the subtract is only logged.
	/// </summary>
	public void PlayFabSubtractFreeDrawingTicketsCloudScript (int subtractAmount)
	{
		var request = new ExecuteCloudScriptRequest ()
		{
			FunctionName = "SubtractFreeDrawingTickets",
			FunctionParameter = new { subtractAmount = subtractAmount }
		};
		
		PlayFabClientAPI.ExecuteCloudScript (request, result => {
			Debug.Log (">PLAYFAB: Cloud Script ExecuteCloudScript SubtractFreeDrawingTickets SUCCESS");
			foreach (var log in result.Logs) {
				Debug.Log (log.Message);
			}
			
		}, error => {
			
			Debug.Log (">PLAYFAB: Cloud Script ExecuteCloudScript FAILED");
			Debug.Log (error.ErrorMessage);
			Debug.Log (error.ErrorDetails);

		});
	}

	//Set Give New User First Pri Amounts
	public void PlayFabFirstTimeDataSetUpCloudScript()
	{
		// Runs the first-time setup function. On success it saves the local ticket count, raises
		// success, and then clears isMakingTestAccount, which releases the test account coroutine.
		var request = new ExecuteCloudScriptRequest ()
		{
			FunctionName = "SetFirstTimeValues"	
		};
		
		// The failure branch leaves isMakingTestAccount unchanged.
		PlayFabClientAPI.ExecuteCloudScript (request, result => {
			//Set default tickets amount of 3. Necessary for later logic in CheckGiveAllTickets()
			ZPlayerPrefs.SetInt("ticketAmount", 3);

			Debug.Log (">PLAYFAB: Cloud Script SetFirstTimeValues SUCCESS");

			FirePlayFabApiCallSuccessEvent ();

			isMakingTestAccount = false;

		}, error => {
			
			Debug.Log (">PLAYFAB: Cloud Script SetFirstTimeValues FAILED");
			Debug.Log (error.ErrorMessage);
			Debug.Log (error.ErrorDetails);
			FirePlayFabApiCallFailEvent ();
			
		});
	}

	//When the user logs in for the first time, they do not have a history string yet.
	//This script creates those user Publisher data values
	public void PlayFabFirstTimeUserPulibsherDataSetUpCloudScript()
	{
		// Creates the publisher data a first-time user lacks, such as the History entry that
		// PlayFabGetUserPublisherDataExistsCheck looks for.
		var request = new ExecuteCloudScriptRequest ()
		{
			FunctionName = "SetFirstTimeUserPublisherValues"	
		};
		
		PlayFabClientAPI.ExecuteCloudScript (request, result => {

			Debug.Log (">PLAYFAB: Cloud Script SetFirstTimeUserPublisherValues SUCCESS");
			
			FirePlayFabApiCallSuccessEvent ();
			
		}, error => {
			
			Debug.Log (">PLAYFAB: Cloud Script SetFirstTimeUserPublisherValues FAILED");
			Debug.Log (error.ErrorMessage);
			Debug.Log (error.ErrorDetails);
			FirePlayFabApiCallFailEvent ();
			
		});
	}

	/// <summary>
	/// The null check skips raising the event when nothing is subscribed, since invoking a null
	/// event would throw.
	/// </summary>
	void FirePlayFabApiCallSuccessEvent()
	{
		if (OnApiCallSuccess != null)
		{
			OnApiCallSuccess();
		}
	}

	/// <summary>
	/// Same null check as the success helper, for the failure event.
	/// </summary>
	void FirePlayFabApiCallFailEvent()
	{
		if (OnApiCallFail != null)
		{
			OnApiCallFail();
		}
	}

	//TestAccount Loops
	//You can't use loops and verify callbacks back to the calling thread
	public void MakeTestAcc()
	{
		// A coroutine is used so that each account is finished, through its callback chain, before
		// the next one starts.
		StartCoroutine(MakeTestAccounts());

	}

	//TestAccounts Loop
	IEnumerator MakeTestAccounts()
	{
		// Creates 200 accounts one after another. Each pass sets the flag, then waits until
		// SetFirstTimeValues succeeds at the end of that account's chain. If any step fails,
		// nothing clears the flag and the coroutine keeps waiting.
		for (int i = 0; i < 200; i++)
		{
			PlayFabCustomIDLogInTESTACCOUNTLOOPS(i);
			yield return new WaitUntil(() => isMakingTestAccount == false);

		}

		// Raised once, after the last account, rather than once per account.
		FirePlayFabApiCallSuccessEvent();
	}

	#region Cloud Script Loop Cycle for Test Account Creation

	/// <summary>
	/// Starts one link of the chain: log in, then set the display name, then upload a random score,
	/// then run the first-time setup. For example, i = 7 gives the custom ID "TESTACCOUNTv5 7", and
	/// CreateAccount is true so a new ID creates its account.
	/// </summary>
	public void PlayFabCustomIDLogInTESTACCOUNTLOOPS(int i)
	{
		
		isMakingTestAccount = true;
		
		LoginWithCustomIDRequest request = new LoginWithCustomIDRequest();
		request.CustomId = "TESTACCOUNTv5 " + i;
		request.CreateAccount = true;

		PlayFabClientAPI.LoginWithCustomID(request, (result) => {

			Debug.Log("CREATE ACCOUNT " + i);	
			PlayFabUpdateUserTitleDisplayNameTESTACCOUNTLOOP(i);

			
			
		},
		                                   
		                                   (error) => {
			Debug.Log ("User Data Can’t Updated");
			Debug.Log (error.ErrorMessage);
			Debug.Log (error.ErrorDetails);
		});
		
	}

	public void PlayFabUpdateUserTitleDisplayNameTESTACCOUNTLOOP(int i)
	{
		var request = new UpdateUserTitleDisplayNameRequest();
		// Uses the Social API's local user name, so every test account gets the same display name.
		request.DisplayName = Social.localUser.userName;	//Updating User Name with the latest social data gathered.
		
		PlayFabClientAPI.UpdateUserTitleDisplayName (request, result => {
			
			Debug.Log("UPDATE NAME TEST " + i);
			
			//we SET what we want to change the statisticupdate to here		
			Debug.Log (result.DisplayName);		
			
			// The integer Range excludes its upper bound, giving a score from 1 to 49; the shared
			// list entry is overwritten for each account.
			teststatisticUpdateList[0].Value = UnityEngine.Random.Range (1,50);
			
			Debug.Log (teststatisticUpdateList[0].Value);
			
			PlayFabUpdatePlayerStatisticTESTACCOUNT(teststatisticUpdateList);
			
			
			
		}, error => {
			Debug.Log ("User Data Can’t Updated");
			Debug.Log (error.ErrorMessage);
			Debug.Log (error.ErrorDetails);
		}
		                                                                  );
	}

	/// <summary>
	/// Uploads the statistic and on success moves to PlayFabFirstTimeDataSetUpCloudScript, whose
	/// success ends the wait for this account.
	/// </summary>
	public void PlayFabUpdatePlayerStatisticTESTACCOUNT(List<StatisticUpdate> statisticUpdate)
	{
		UpdatePlayerStatisticsRequest request = new UpdatePlayerStatisticsRequest();
		request.Statistics = statisticUpdate;
		
		PlayFabClientAPI.UpdatePlayerStatistics(request, result => {
			Debug.Log ("STATISIC UPDATES FOR TEST ACCOUNT");
			PlayFabFirstTimeDataSetUpCloudScript();

		}, error => {
			Debug.Log ("User Data Can’t Updated");
			Debug.Log (error.ErrorMessage);
			Debug.Log (error.ErrorDetails);
		}
		                                         );
	}

	#endregion

	#endregion


	#region PlayBucks_Level_GiveBacks

	/// <summary>
	/// Two chained CloudScript calls. SetLevelComplete returns true only the first time a level is
	/// recorded, and only then does AddPlayBucksLevelComplete run and report how much was granted.
	/// Neither step raises the shared events.
	/// </summary>
	public void PlayFabUpdatePlayBucksLevelComplete()
	{
		//When a player wins a level, the level number is registered on the server. The first time a level is won,
		//the PlayBucks amount is awarded. This amount is still subject to the MEMBERSHIP BONUS PERCENT LOGIC.

		var request = new ExecuteCloudScriptRequest ()
		{
			FunctionName = "SetLevelComplete",	
			FunctionParameter = new { levelNumber = PlayfabDataStore.levelCompleted }
		};

		PlayFabClientAPI.ExecuteCloudScript (request, 
		                                     result => {
			Debug.Log (">PLAYFAB: Cloud Script AddPlayBucksLevelComplete SUCCESS");
			foreach (var log in result.Logs) {
				Debug.Log (log.Message);
			}


			bool modifyPlayBucks = false;

			//CloudScript  didn't  find the level  number  and  key  in the database, and it gave a new database key:amount pair that you need  to  retrieve next
			//The  function needs  the next query so we set the bool
			if (result.FunctionResult != null)
			{
				// An unboxing cast, so the function must return a JSON boolean.
				bool val = (bool)result.FunctionResult;

				//Returns True  when the  level is  the first  time  the  user has  passed.  We  add  the PB to  the  playfab amount
				if (val == true)
				{
					modifyPlayBucks = true;                    
					
				}
				
			}
			else
			{
				Debug.LogError ("FUNCTION RESUT NULL");
			}

			//If there was a level, we can add the amount of points awarded.
			if (modifyPlayBucks == true)
			{
				var request2 = new ExecuteCloudScriptRequest ()
				{
					FunctionName = "AddPlayBucksLevelComplete"
				};

					PlayFabClientAPI.ExecuteCloudScript (request2, result2 => {
					Debug.Log (">PLAYFAB: Cloud Script AddPlayBucksLevelComplete SUCCESS");
					foreach (var log in result2.Logs) {
						Debug.Log (log.Message);
					}

					if (result2.FunctionResult != null)
					{
						// The result is turned back into JSON text and parsed with SimpleJSON; the
						// cast to JSONClass requires the function to return an object.
						JSONNode jsonNode = JSON.Parse(result2.FunctionResult.ToString());
						JSONClass jsonNodeAsClass = (JSONClass)jsonNode;

						// The amount is read as a float and truncated toward zero, so 12.7 becomes
						// 12 and anything below 1 becomes 0.
						int pbAdded=(int) jsonNodeAsClass["playBucksToAdd"].AsFloat;
		
						//The user passed, but the first   time threshold  was not   met  - no awards
						if (pbAdded == 0)
						{
							// A zero grant skips both the UI notice and the delayed flag change.
							return;
						}

						PlayBucksUIController.instance.ToggleObjectiveComplete("PLAYBUCKS", pbAdded);

						// Sets the Google manager flag one second after the reward notice.
						StartCoroutine(DelayedBoolChange());
						
					}
					else
					{
						Debug.Log("FUNCTION RESULT NULL");
					}

					
					
				}, error2 => {
					
					Debug.Log (">PLAYFAB: Cloud Script AddPlayBucksLevelComplete FAILED");
					Debug.Log (error2.ErrorMessage);
					Debug.Log (error2.ErrorDetails);
					
				});
			}
			else
			{
				Debug.Log("Level " + PlayfabDataStore.levelCompleted + " already completed");
			}

			
			
		}, error => {
			
			Debug.Log (">PLAYFAB: Cloud Script AddPlayBucksLevelComplete FAILED");
			Debug.Log (error.ErrorMessage);
			Debug.Log (error.ErrorDetails);
			
		});
	}


	#endregion


	#region Playbucks Membership Bonus and Status
	//During Our Gold Tier Trial, we need to alert the social that they have the gold level.
	//We accomplish this by checking the UserPublisherData and looking for the userdata there... it has the History object present

	public void PlayFabGetUserPublisherDataExistsCheck()
	{
		// Requests only the History key and records whether it exists, without storing its value
		// as PlayFabGetUserPublisherData does.
		List<string> keys = new List<string> ();
		keys.Add (historyUserPublisherDataKey);
		
		GetUserDataRequest	req	= new GetUserDataRequest ();
		req.Keys	= keys;
		
		PlayFabClientAPI.GetUserPublisherData(req, 
		                                      (result) => {
			
			UserDataRecord historyRecord = null;
			result.Data.TryGetValue(historyUserPublisherDataKey, out historyRecord);

			//If the data is null, Key not found. New user with no history
			if (historyRecord == null)
			{
				PlayfabDataStore.isUserPublisherDataMissing = true;
				
			}
			else
			{
				//Existing PlayBucks PLayfab History user
				PlayfabDataStore.isUserPublisherDataMissing = false;
				
				
			}

			FirePlayFabApiCallSuccessEvent ();
			
		},
		                                              (error) => {
			Debug.Log (">PLAYFAB: GetUserPublisherData Fail");
			Debug.Log (error.ErrorMessage);
			Debug.Log (error.ErrorDetails);
			FirePlayFabApiCallFailEvent ();
		});
	}

	//Check the Users status for membership validity [membership can lapse]
	public void PlayFabCheckPlayBucksMembershipStatusCloudScript()
	{
		// Sets membership and ad state from the boolean the CheckMembershipStatus function
		// returns.
		var request = new ExecuteCloudScriptRequest ()
		{
			FunctionName = "CheckMembershipStatus"	
		};

		PlayFabClientAPI.ExecuteCloudScript (request, result => {
			Debug.Log (">PLAYFAB: Cloud Script ExecuteCloudScript CheckMembershipStatus SUCCESS");
			foreach (var log in result.Logs) {
				Debug.Log (log.Message);
			}

			Debug.Log (result.FunctionResult);

			//We get a bool from the cloud script - whether the user's membership is  live or  not 
			if (result.FunctionResult != null)
			{
				bool val = (bool)result.FunctionResult;

				if (val == true) //is a playbucks member
				{
					PlayfabDataStore.isPlayBucksMember = true;

					// A member gets automatic ads turned off and the bottom banner hidden through
					// the ad controller singleton.
					UnityAds.instance.isAutoAdsRemoved = true;
					
					AppodealAdsController.instance.HideBannerBottom();
					
				}
				else
				{
					// A lapsed member gets automatic ads turned back on; the banner is not shown
					// again here.
					PlayfabDataStore.isPlayBucksMember = false;
					UnityAds.instance.isAutoAdsRemoved = false;
				}
				
			}
			else
			{
				Debug.LogError ("FUNCTION RESUT NULL");
			}

			FirePlayFabApiCallSuccessEvent ();
			
		}, error => {
			
			Debug.Log (">PLAYFAB: Cloud Script CheckMembershipStatus  FAILED");
			Debug.Log (error.ErrorMessage);
			Debug.Log (error.ErrorDetails);
			FirePlayFabApiCallFailEvent ();
			
		});
	}

	//take the new level that was completed, add it to the database
	public void PlayFabSetLevelCompleteCloudScript()
	{
		// Records PlayfabDataStore.levelCompleted on the server without the reward step that
		// PlayFabUpdatePlayBucksLevelComplete adds, and raises the shared events.
		var request = new ExecuteCloudScriptRequest ()
		{
			FunctionName = "SetLevelComplete",
			FunctionParameter = new { levelNumber = PlayfabDataStore.levelCompleted }
			
		};
		
		PlayFabClientAPI.ExecuteCloudScript (request, result => {
			Debug.Log (">PLAYFAB: Cloud Script SetLevelComplete  SUCCESS");
			foreach (var log in result.Logs) {
				Debug.Log (log.Message);
			}
			
			FirePlayFabApiCallSuccessEvent ();
			
		}, error => {
			
			Debug.Log (">PLAYFAB: Cloud Script SetLevelComplete  FAILED");
			Debug.Log (error.ErrorMessage);
			Debug.Log (error.ErrorDetails);
			FirePlayFabApiCallFailEvent ();
			
		});
	}

	/// <summary>
	/// Asks the server for the membership currency grant and membership validity, shows a reward
	/// panel when currency was added, and sets the ad removal flag. No shared event is raised on
	/// either path.
	/// </summary>
	public void PlayFabMembershipGiveInGameCurrencyCloudScript()
	{
		var request = new ExecuteCloudScriptRequest ()
		{
			FunctionName = "MembershipGiveInGameCurrency"	
		};
		
		PlayFabClientAPI.ExecuteCloudScript (request, result => {
			Debug.Log (">PLAYFAB: Cloud Script MembershipGiveInGameCurrency SUCCESS");
			foreach (var log in result.Logs) {
				Debug.Log (log.Message);
			}
			
			if (result.FunctionResult != null)
			{
				JSONNode jsonNode = JSON.Parse(result.FunctionResult.ToString());
				
				JSONClass jsonNodeAsClass = (JSONClass)jsonNode;
				
				
				// Both fields are read from the JSON object, and a missing key reads as 0 or
				// false.
				int pbAdded = jsonNodeAsClass["currencyamount"].AsInt;

				//isMembershipValid refers to whether they have credit or not,
				//if they don't we need to show the inlineadpanel
				bool isMembershipValid = jsonNodeAsClass["ismembershipvalid"].AsBool;

				//we only get playbucks on the login IF were a member, so we can check the value and trigger the panel sequence here
				if (pbAdded > 0)
				{

					//Panel ONLY shows when there is a 'credit' to the account
						PlayBucksUIController.instance.OpenRewardPanel(jsonNodeAsClass["currencyamount"].AsInt);				
					
				}

				PlayfabDataStore.isPlayBucksMember = isMembershipValid;

				//we set our local double check for ads here so if we mess up somewhere in the code else we will know.
				//because  we have different sources of which we get the ad variables from, notably prefs / playfab / script file values
				//and one is always overwriting the other.
				//This should probably be the single source of truth, because its pure membership
				if (isMembershipValid || PlayerPrefs.GetString("NoAds", "False") == "True")
				{
					UnityAds.instance.isAutoAdsRemoved = true;
				}
				else
				{
					UnityAds.instance.isAutoAdsRemoved = false;
				}
				
			}
			else
			{
				Debug.Log("RESULT NULL - No Reward");
			}
			
			
		}, error => {
			
			Debug.Log (">PLAYFAB: Cloud Script MembershipGiveInGameCurrency FAILED");
			Debug.Log (error.ErrorMessage);
			Debug.Log (error.ErrorDetails);
			
		});
	}

	#endregion


	#region PlayBucks IAP

	/// <summary>
	/// Each of the IAP methods sends AddPlayBucksIAPPercent a fixed playBucksAmount (990 here) and
	/// shows the playbucksamount that comes back under the "IAP Cashback" label. They raise no
	/// shared events.
	/// </summary>
	public void PlayFabUpdatePlayBucksIAP50()
	{
		var request = new ExecuteCloudScriptRequest ()
		{
			FunctionName = "AddPlayBucksIAPPercent",	
			FunctionParameter = new {playBucksAmount = 990 }
		};
		
		PlayFabClientAPI.ExecuteCloudScript (request, result => {
			Debug.Log (">PLAYFAB: Cloud Script AddPlayBucksIAPPercent 120 SUCCESS");
			foreach (var log in result.Logs) {
				Debug.Log (log.Message);
			}
			
			if (result.FunctionResult != null)
			{
				JSONNode jsonNode = JSON.Parse(result.FunctionResult.ToString());
				JSONClass jsonNodeAsClass = (JSONClass)jsonNode;
				
				//Result is the passed in value for Play Bucks amount, times the membership multiplier (1.X)
				PlayBucksUIController.instance.ToggleObjectiveComplete("IAP Cashback", jsonNodeAsClass["playbucksamount"].AsInt);
				
			}
			else
			{
				Debug.Log("RESULT NULL");
			}
			
		}, error => {
			
			Debug.Log (">PLAYFAB: Cloud Script AddPlayBucksIAPPercent 120 FAILED");
			Debug.Log (error.ErrorMessage);
			Debug.Log (error.ErrorDetails);
			
		});
	}

	/// <summary>
	/// Same flow as the method above, with playBucksAmount 1990.
	/// </summary>
	public void PlayFabUpdatePlayBucksIAP120()
	{
		var request = new ExecuteCloudScriptRequest ()
		{
			FunctionName = "AddPlayBucksIAPPercent",	
			FunctionParameter = new {playBucksAmount = 1990}
		};
		
		PlayFabClientAPI.ExecuteCloudScript (request, result => {
			Debug.Log (">PLAYFAB: Cloud Script AddPlayBucksIAPPercent 120 SUCCESS");
			foreach (var log in result.Logs) {
				Debug.Log (log.Message);
			}
			
			if (result.FunctionResult != null)
			{
				JSONNode jsonNode = JSON.Parse(result.FunctionResult.ToString());
				JSONClass jsonNodeAsClass = (JSONClass)jsonNode;
				
				//Result is the passed in value for Play Bucks amount, times the membership multiplier (1.X)
				PlayBucksUIController.instance.ToggleObjectiveComplete("IAP Cashback", jsonNodeAsClass["playbucksamount"].AsInt);
				
			}
			else
			{
				Debug.Log("RESULT NULL");
			}
			
		}, error => {
			
			Debug.Log (">PLAYFAB: Cloud Script AddPlayBucksIAPPercent 120 FAILED");
			Debug.Log (error.ErrorMessage);
			Debug.Log (error.ErrorDetails);
			
		});

	}

	/// <summary>
	/// Same flow, with playBucksAmount 4990.
	/// </summary>
	public void PlayFabUpdatePlayBucksIAP350()
	{
		var request = new ExecuteCloudScriptRequest ()
		{
			FunctionName = "AddPlayBucksIAPPercent",	
			FunctionParameter = new { playBucksAmount = 4990 }
		};
		
		PlayFabClientAPI.ExecuteCloudScript (request, result => {
			Debug.Log (">PLAYFAB: Cloud Script AddPlayBucksIAPPercent 120 SUCCESS");
			foreach (var log in result.Logs) {
				Debug.Log (log.Message);
			}
			
			if (result.FunctionResult != null)
			{
				JSONNode jsonNode = JSON.Parse(result.FunctionResult.ToString());
				JSONClass jsonNodeAsClass = (JSONClass)jsonNode;
				
				//Result is the passed in value for Play Bucks amount, times the membership multiplier (1.X)
				PlayBucksUIController.instance.ToggleObjectiveComplete("IAP Cashback", jsonNodeAsClass["playbucksamount"].AsInt);
				
			}
			else
			{
				Debug.Log("RESULT NULL");
			}
			
		}, error => {
			
			Debug.Log (">PLAYFAB: Cloud Script AddPlayBucksIAPPercent 120 FAILED");
			Debug.Log (error.ErrorMessage);
			Debug.Log (error.ErrorDetails);
			
		});
	}

	/// <summary>
	/// Same flow, with playBucksAmount 9990.
	/// </summary>
	public void PlayFabUpdatePlayBucksIAP800()
	{
		var request = new ExecuteCloudScriptRequest ()
		{
			FunctionName = "AddPlayBucksIAPPercent",	
			FunctionParameter = new { playBucksAmount = 9990 }
		};
		
		PlayFabClientAPI.ExecuteCloudScript (request, result => {
			Debug.Log (">PLAYFAB: Cloud Script AddPlayBucksIAPPercent 120 SUCCESS");
			foreach (var log in result.Logs) {
				Debug.Log (log.Message);
			}
			
			if (result.FunctionResult != null)
			{
				JSONNode jsonNode = JSON.Parse(result.FunctionResult.ToString());
				JSONClass jsonNodeAsClass = (JSONClass)jsonNode;
				
				//Result is the passed in value for Play Bucks amount, times the membership multiplier (1.X)
				PlayBucksUIController.instance.ToggleObjectiveComplete("IAP Cashback", jsonNodeAsClass["playbucksamount"].AsInt);
			}
			else
			{
				Debug.Log("RESULT NULL");
			}
			
		}, error => {
			
			Debug.Log (">PLAYFAB: Cloud Script AddPlayBucksIAPPercent 120 FAILED");
			Debug.Log (error.ErrorMessage);
			Debug.Log (error.ErrorDetails);
			
		});
	}

	/// <summary>
	/// Same flow, with playBucksAmount 19990.
	/// </summary>
	public void PlayFabUpdatePlayBucksIAP1800()
	{
		var request = new ExecuteCloudScriptRequest ()
		{
			FunctionName = "AddPlayBucksIAPPercent",	
			FunctionParameter = new { playBucksAmount = 19990 }
		};
		
		PlayFabClientAPI.ExecuteCloudScript (request, result => {
			Debug.Log (">PLAYFAB: Cloud Script AddPlayBucksIAPPercent 120 SUCCESS");
			foreach (var log in result.Logs) {
				Debug.Log (log.Message);
			}
			
			if (result.FunctionResult != null)
			{
				JSONNode jsonNode = JSON.Parse(result.FunctionResult.ToString());
				JSONClass jsonNodeAsClass = (JSONClass)jsonNode;
				
				//Result is the passed in value for Play Bucks amount, times the membership multiplier (1.X)
				PlayBucksUIController.instance.ToggleObjectiveComplete("IAP Cashback", jsonNodeAsClass["playbucksamount"].AsInt);
			}
			else
			{
				Debug.Log("RESULT NULL");
			}
			
		}, error => {
			
			Debug.Log (">PLAYFAB: Cloud Script AddPlayBucksIAPPercent 120 FAILED");
			Debug.Log (error.ErrorMessage);
			Debug.Log (error.ErrorDetails);
			
		});
	}

	#endregion






	#region Move This Util Function For Google Play Games Service
	
	/// <summary>
	/// Started only from the level completion reward path. WaitForSeconds uses scaled time, so a
	/// timeScale of 0 holds the flag change back.
	/// </summary>
	IEnumerator DelayedBoolChange()
	{
		Debug.Log("DELAYED CHANGE");
		yield return new WaitForSeconds(1f);
		GoogleManager.instance.attemptedGooglePlayLogIn = true;
	}
	#endregion
}
