/*
 * Holds static, process-wide session state for a PlayFab-backed game, shared by every scene and
 * component without needing an instance. Other code sets these fields, and the login manager reads
 * several of them to choose its next step. When this component starts, Start replaces the
 * leaderboard avatar and catalog lists with empty ones and zeroes the session ticket count; every
 * other field keeps its default until something assigns it. OutputData writes a snapshot of the
 * main fields to the Unity log and masks the auth code.
 */
using System.Collections.Generic;

using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

public class PlayfabDataStore : MonoBehaviour
{
    #region OBJECTS

    public static string playFabReturnedDisplayName;

    /// <summary>
    /// The login manager passes this server auth code both to the Google sign-in fallback and to
    /// the Google account link.
    /// </summary>
    public static string playStoreServerAuthCode;

    /// <summary>
    /// This is nullable, so an unknown reset time is concatenated as an empty string in OutputData.
    /// </summary>
    public static System.Nullable<System.DateTime> nextBoardResetDateTime;
    public static string leaderboardWinValue;

    public static string playFabID;
    public static PlayerLeaderboardEntry playerLeaderboardEntry;

    /// <summary>
    /// leaderboardAvatars is filled in the same order as this list, with one slot per entry.
    /// </summary>
    public static List<PlayerLeaderboardEntry> leaderboardEntryList;
    /// <summary>
    /// Entries without an avatar URL get a null slot, so index i here always matches entry i of
    /// leaderboardEntryList.
    /// </summary>
    public static List<Sprite> leaderboardAvatars;

    public static string avatarURL;

    public static bool resetRecurringMissions;

    public static bool userHasConnection;

    public static List<CatalogItem> catalogItems;

    /// <summary>
    /// A null value means the account info had no Google link, and login then tries to link Google
    /// itself.
    /// </summary>
    public static UserGoogleInfo googleInfo;

    /// <summary>
    /// This name is used as the PlayFab display name only when the Google manager reports a
    /// signed-in user.
    /// </summary>
    public static string socialUserName;

    public static Dictionary<string, string> userDataDict;

    public static int currentStatisticVersion;
    public static int newStatisticVersion;
    public static int lastWinValue;

    public static Sprite avatarSprite;

    #endregion

    #region RUNTIME VARS

    // Rating Variable

    public static int ratingManagerScoreInterval;

    // PlayBucks Variables

    public static int playBucksAmount;
    public static string historyJson;

    /// <summary>
    /// The login coroutine waits until this is non-null before its first request, so login cannot
    /// proceed while it stays null.
    /// </summary>
    public static string advertisingID;

    /// <summary>
    /// isPlayBucksUser gates the publisher-data steps of login and AddPlayBucks; isPlayBucksMember
    /// gates the currency reward and the connectivity watcher.
    /// </summary>
    public static bool isPlayBucksUser;
    public static bool isPlayBucksMember;

    /// <summary>
    /// Both flags are read right after their exists-check call succeeds, so they must be set before
    /// that call reports success.
    /// </summary>
    public static bool isUserPublisherDataMissing;
    public static bool isUserTitleDataMissing;

    public static int playBucksMembershipInGameCurrencyAmountReward;

    /// <summary>
    /// Login compares this with Application.version and halts on any difference.
    /// </summary>
    public static string applicationVersion;

    #endregion

    #region MONOBEHAVIORS

    /// <summary>
    /// ConvertURLToSprite also replaces leaderboardAvatars later, so this only guarantees a
    /// non-null list before any leaderboard load.
    /// </summary>
    public void Start()
    {
        leaderboardAvatars = new List<Sprite>();
        catalogItems = new List<CatalogItem>();

        ticketsCollectedInSession = 0;
    }

    #endregion

    public static int levelCompleted;

    public static System.Nullable<System.DateTime> nextFreeDrawingResetDateTime;
    public static string yesterdayWinnerName;

    public static int numberTicketsOwned;
    public static int numberTicketsEntered;

    public static int itDoesNotMakeSense;
    public static int itDoesNotMakeSense2;
    public static int itDoesNotMakeSense3;
    public static int ticketsCollectedInSession;

    public static bool isFreeDrawingWin;

    public static bool isIAPMade;

    #region METHODS

    /// <summary>
    /// The auth code is never printed; the log shows only whether it is present.
    /// </summary>
    public static void OutputData()
    {
        Debug.Log(">PLAYFAB DATA STORE -- PlayFab Returned User Name: " + playFabReturnedDisplayName);
        Debug.Log(">PLAYFAB DATA STORE -- Auth Code:  " + (string.IsNullOrEmpty(playStoreServerAuthCode) ? "<none>" : "<redacted>"));

        Debug.Log(">PLAYFAB DATA STORE -- Next Reset:  " + nextBoardResetDateTime);
        Debug.Log(">PLAYFAB DATA STORE -- Leaderboard Win Value: " + leaderboardWinValue);

        Debug.Log(">PLAYFAB DATA STORE -- PlayFab ID: " + playFabID);
        Debug.Log(">PLAYFAB DATA STORE -- Player Leaderboard Entry: " + playerLeaderboardEntry);

        Debug.Log(">PLAYFAB DATA STORE -- Current Statistic Version: " + currentStatisticVersion);
        Debug.Log(">PLAYFAB DATA STORE -- New Statistic Version: " + newStatisticVersion);

        Debug.Log(">PLAYFAB DATA STORE -- Free Drawing Win: " + isFreeDrawingWin);

        Debug.Log(">PLAYFAB DATA STORE -- BALANCE: " + numberTicketsOwned);

        Debug.Log(">PLAYFAB DATA STORE -- AVATAR URL: " + avatarURL);

        Debug.Log(">PLAYFAB DATA STORE -- IAP MADE: " + isIAPMade);

        Debug.Log(">PLAYFAB DATA STORE -- PlayBucks Amount: " + playBucksAmount);
        Debug.Log(">PLAYFAB DATA STORE -- History: " + historyJson);

        Debug.Log(">PLAYFAB DATA STORE -- Playbucks User: " + isPlayBucksUser);
        Debug.Log(">PLAYFAB DATA STORE -- Playbucks Member: " + isPlayBucksMember);

        // The catalog count is logged only when the list exists, because it stays null until Start
        // runs.
        if (catalogItems != null)
        {
            Debug.Log(">PLAYFAB DATA STORE -- Catalog Items: " + catalogItems.Count);
        }

        Debug.Log(">PLAYFAB DATA STORE -- User Data Dictionary: ");
    }

    #endregion
}
