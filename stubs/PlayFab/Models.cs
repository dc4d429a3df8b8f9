// Stand-in for the PlayFab client SDK's request and result models (not rebuilt): the members src/
// sets and reads, typed as src/ uses them.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    /// <summary>
    /// The SDK's LoginResult also carries SessionTicket, NewlyCreated and more; only PlayFabId is
    /// kept here.
    /// </summary>
    public class LoginResult { public string PlayFabId; }
    public class LoginWithCustomIDRequest { public string CustomId; public bool? CreateAccount; }
    public class LoginWithAndroidDeviceIDRequest { public string AndroidDeviceId; public bool? CreateAccount; public string TitleId; }
    public class LoginWithIOSDeviceIDRequest { public string DeviceId; public bool? CreateAccount; public string TitleId; }
    public class LoginWithGoogleAccountRequest { public string ServerAuthCode; public bool? CreateAccount; public string TitleId; }

    public class LinkAndroidDeviceIDRequest { public string AndroidDeviceId; }
    public class LinkAndroidDeviceIDResult { }
    public class LinkGoogleAccountRequest { public string ServerAuthCode; }
    public class LinkGoogleAccountResult { }

    public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult { public string DisplayName; }
    public class UpdateAvatarUrlRequest { public string ImageUrl; }
    public class EmptyResponse { }

    public class GetAccountInfoRequest { public string PlayFabId; }
    public class GetAccountInfoResult { public UserAccountInfo AccountInfo; }
    public class UserAccountInfo { public UserTitleInfo TitleInfo; public UserGoogleInfo GoogleInfo; }
    public class UserTitleInfo { public string DisplayName; }
    public class UserGoogleInfo { public string GoogleId; }

    public class StatisticUpdate { public string StatisticName; public int Value; }
    public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
    public class UpdatePlayerStatisticsResult { }
    public class GetPlayerStatisticVersionsRequest { public string StatisticName; }
    public class GetPlayerStatisticVersionsResult { public List<PlayerStatisticVersion> StatisticVersions; }
    public class PlayerStatisticVersion { public uint Version; }

    public class PlayerProfileViewConstraints { public bool ShowDisplayName; public bool ShowAvatarUrl; }
    public class PlayerProfileModel { public string PlayerId; public string DisplayName; public string AvatarUrl; }
    public class PlayerLeaderboardEntry { public string PlayFabId; public int Position; public int StatValue; public PlayerProfileModel Profile; }
    public class GetLeaderboardRequest { public string StatisticName; public int StartPosition; public int? MaxResultsCount; public PlayerProfileViewConstraints ProfileConstraints; }
    public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; public DateTime? NextReset; }
    public class GetLeaderboardAroundPlayerRequest { public string StatisticName; public int? MaxResultsCount; public PlayerProfileViewConstraints ProfileConstraints; }
    public class GetLeaderboardAroundPlayerResult { public List<PlayerLeaderboardEntry> Leaderboard; public DateTime? NextReset; public int Version; }

    /// <summary>
    /// A record holds only its value here; the SDK's UserDataRecord also has LastUpdated and
    /// Permission.
    /// </summary>
    public class UserDataRecord { public string Value; }
    public class GetUserDataRequest { public List<string> Keys; public string PlayFabId; }
    public class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; }
    public class UpdateUserDataRequest { public Dictionary<string, string> Data; }
    public class UpdateUserDataResult { }

    public class GetTitleDataRequest { public List<string> Keys; }
    public class GetTitleDataResult { public Dictionary<string, string> Data; }

    public class CatalogItem { public string ItemId; public string DisplayName; }
    public class GetCatalogItemsRequest { }
    public class GetCatalogItemsResult { public List<CatalogItem> Catalog; }
    public class ValidateGooglePlayPurchaseRequest { public string CurrencyCode; public uint? PurchasePrice; public string ReceiptJson; public string Signature; }
    public class ValidateGooglePlayPurchaseResult { }

    public class ExecuteCloudScriptRequest { public string FunctionName; public object FunctionParameter; }
    /// <summary>
    /// There is no Error member here. In the SDK it carries a failed script's error while the call
    /// itself succeeds.
    /// </summary>
    public class ExecuteCloudScriptResult { public object FunctionResult; public List<LogStatement> Logs; }
    public class LogStatement { public string Level; public string Message; public object Data; }
}
