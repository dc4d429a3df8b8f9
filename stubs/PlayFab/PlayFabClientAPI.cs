// Stand-in for the PlayFab client SDK (not rebuilt): each call src/ makes, in the form it makes it,
// answered at once by the in-process title server (PlayFabServer) for the logged-in player. Every
// call fails while the device is offline, and all but the logins need a logged-in player.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using GooglePlayGames;
using PlayFab.ClientModels;
using UnityEngine;
using Player = PlayFab.PlayFabServer.Player;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId = "5A1E";
    }

    public class PlayFabError
    {
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails = new Dictionary<string, List<string>>();

        /// <summary>
        /// This returns only the message; the SDK's report also names the API endpoint and lists
        /// ErrorDetails, which nothing here fills.
        /// </summary>
        public string GenerateErrorReport()
        {
            return ErrorMessage;
        }
    }

    class PlayFabException : Exception
    {
        public PlayFabException(string message) : base(message)
        {
        }
    }

    public static class PlayFabClientAPI
    {
        const string CustomId = "custom id", AndroidDeviceId = "Android device id", IOSDeviceId = "iOS device id", Google = "Google account";

        static Player session;

        public static bool IsClientLoggedIn()
        {
            return session != null;
        }

        /// <summary>
        /// Logs the client out, as a new launch of the app starts.
        /// </summary>
        public static void ForgetAllCredentials()
        {
            session = null;
        }

        #region Login and Account

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => Login(CustomId, request.CustomId, request.CreateAccount), resultCallback, errorCallback, false);
        }

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => Login(AndroidDeviceId, request.AndroidDeviceId, request.CreateAccount), resultCallback, errorCallback, false);
        }

        public static void LoginWithIOSDeviceID(LoginWithIOSDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => Login(IOSDeviceId, request.DeviceId, request.CreateAccount), resultCallback, errorCallback, false);
        }

        public static void LoginWithGoogleAccount(LoginWithGoogleAccountRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => Login(Google, GoogleAccount(request.ServerAuthCode), request.CreateAccount), resultCallback, errorCallback, false);
        }

        public static void LinkAndroidDeviceID(LinkAndroidDeviceIDRequest request, Action<LinkAndroidDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => { Link(AndroidDeviceId, request.AndroidDeviceId); return new LinkAndroidDeviceIDResult(); }, resultCallback, errorCallback);
        }

        public static void LinkGoogleAccount(LinkGoogleAccountRequest request, Action<LinkGoogleAccountResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => { Link(Google, GoogleAccount(request.ServerAuthCode)); return new LinkGoogleAccountResult(); }, resultCallback, errorCallback);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            // Any name is stored, even empty or already used; the PlayFab service refuses names
            // outside 3 to 25 characters or already taken.
            Call(() => { session.DisplayName = request.DisplayName; return new UpdateUserTitleDisplayNameResult { DisplayName = request.DisplayName }; }, resultCallback, errorCallback);
        }

        public static void UpdateAvatarUrl(UpdateAvatarUrlRequest request, Action<EmptyResponse> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => { session.AvatarUrl = request.ImageUrl; return new EmptyResponse(); }, resultCallback, errorCallback);
        }

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() =>
            {
                Player player = Find(request.PlayFabId);
                string google;
                player.Logins.TryGetValue(Google, out google);
                UserAccountInfo info = new UserAccountInfo { TitleInfo = new UserTitleInfo { DisplayName = player.DisplayName } };
                info.GoogleInfo = google == null ? null : new UserGoogleInfo { GoogleId = google };
                return new GetAccountInfoResult { AccountInfo = info };
            }, resultCallback, errorCallback);
        }

        #endregion

        #region Statistics and Leaderboards

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() =>
            {
                foreach (StatisticUpdate update in request.Statistics)
                {
                    session.Statistics[update.StatisticName] = update.Value;
                }
                return new UpdatePlayerStatisticsResult();
            }, resultCallback, errorCallback);
        }

        public static void GetPlayerStatisticVersions(GetPlayerStatisticVersionsRequest request, Action<GetPlayerStatisticVersionsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => new GetPlayerStatisticVersionsResult
            {
                StatisticVersions = Enumerable.Range(0, PlayFabServer.StatisticVersion(request.StatisticName) + 1).Select(v => new PlayerStatisticVersion { Version = (uint)v }).ToList()
            }, resultCallback, errorCallback);
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => new GetLeaderboardResult
            {
                Leaderboard = PlayFabServer.Leaderboard(request.StatisticName, null).Skip(request.StartPosition).Take(request.MaxResultsCount ?? 10).ToList(),
                NextReset = PlayFabServer.NextReset(request.StatisticName)
            }, resultCallback, errorCallback);
        }

        /// <summary>
        /// The entries around the player, who is on the board even before a value (at 0).
        /// </summary>
        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() =>
            {
                List<PlayerLeaderboardEntry> board = PlayFabServer.Leaderboard(request.StatisticName, session);
                int count = request.MaxResultsCount ?? 10;
                int start = Math.Max(0, board.FindIndex(entry => entry.PlayFabId == session.Id) - (count - 1) / 2);
                return new GetLeaderboardAroundPlayerResult
                {
                    Leaderboard = board.Skip(start).Take(count).ToList(),
                    NextReset = PlayFabServer.NextReset(request.StatisticName),
                    Version = PlayFabServer.StatisticVersion(request.StatisticName)
                };
            }, resultCallback, errorCallback);
        }

        #endregion

        #region Data

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => new GetUserDataResult { Data = Records(Find(request.PlayFabId).Data, request.Keys) }, resultCallback, errorCallback);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() =>
            {
                foreach (KeyValuePair<string, string> entry in request.Data)
                {
                    session.Data[entry.Key] = entry.Value;
                }
                return new UpdateUserDataResult();
            }, resultCallback, errorCallback);
        }

        public static void GetUserPublisherData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => new GetUserDataResult { Data = Records(Find(request.PlayFabId).PublisherData, request.Keys) }, resultCallback, errorCallback);
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => new GetTitleDataResult
            {
                Data = PlayFabServer.titleData.Where(entry => request.Keys == null || request.Keys.Contains(entry.Key)).ToDictionary(entry => entry.Key, entry => entry.Value)
            }, resultCallback, errorCallback);
        }

        #endregion

        #region Catalog and Purchases

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => new GetCatalogItemsResult { Catalog = new List<CatalogItem>(PlayFabServer.catalog) }, resultCallback, errorCallback);
        }

        /// <summary>
        /// Refuses every receipt that a test's own call has not marked paid.
        /// </summary>
        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() =>
            {
                if (!PlayFabServer.paidReceipts.Contains(request.ReceiptJson))
                {
                    throw new PlayFabException("Receipt is not a paid purchase");
                }
                return new ValidateGooglePlayPurchaseResult();
            }, resultCallback, errorCallback);
        }

        #endregion

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() =>
            {
                // A failing function ends in errorCallback here, where PlayFab calls
                // resultCallback and puts the failure in the result's Error.
                object result = PlayFabServer.RunCloudFunction(session, request.FunctionName, JsonSerializer.SerializeToElement(request.FunctionParameter));
                return new ExecuteCloudScriptResult
                {
                    FunctionResult = result,
                    Logs = new List<LogStatement> { new LogStatement { Level = "Info", Message = request.FunctionName + " returned " + result } }
                };
            }, resultCallback, errorCallback);
        }

        /// <summary>
        /// Answers a call at once: its result, or its error when it breaks a rule.
        /// </summary>
        static void Call<TResult>(Func<TResult> call, Action<TResult> resultCallback, Action<PlayFabError> errorCallback, bool needsLogin = true)
        {
            TResult result;
            try
            {
                // Callbacks run before the call returns, where the SDK runs them later, once the
                // request has gone out. It does not check reachability; a failed request reaches
                // errorCallback.
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    throw new PlayFabException("Cannot reach the server");
                }
                // Unlike this stub, the SDK throws this error from the call itself instead of
                // passing it to errorCallback.
                if (needsLogin && session == null)
                {
                    throw new PlayFabException("Must be logged in to call this method");
                }
                result = call();
            }
            catch (PlayFabException e)
            {
                errorCallback(new PlayFabError { ErrorMessage = e.Message });
                return;
            }
            resultCallback(result);
        }

        static Player Find(string playFabId)
        {
            Player player = playFabId == null ? session : PlayFabServer.players.Find(p => p.Id == playFabId);
            if (player == null)
            {
                throw new PlayFabException("No account " + playFabId);
            }
            return player;
        }

        static Player Owner(string kind, string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new PlayFabException("No " + kind + " given");
            }
            return PlayFabServer.players.Find(p => p.Logins.TryGetValue(kind, out string linked) && linked == id);
        }

        /// <summary>
        /// Finds the account this login is linked to; makes one only when asked to.
        /// </summary>
        static LoginResult Login(string kind, string id, bool? createAccount)
        {
            Player player = Owner(kind, id);
            if (player == null)
            {
                if (createAccount != true)
                {
                    throw new PlayFabException("No account for this " + kind);
                }
                player = new Player();
                player.Logins[kind] = id;
                PlayFabServer.players.Add(player);
            }
            session = player;
            return new LoginResult { PlayFabId = player.Id };
        }

        static void Link(string kind, string id)
        {
            Player owner = Owner(kind, id);
            if (owner != null && owner != session)
            {
                throw new PlayFabException("This " + kind + " is linked to another account");
            }
            session.Logins[kind] = id;
        }

        static string GoogleAccount(string serverAuthCode)
        {
            string account = PlayGamesPlatform.AccountFor(serverAuthCode);
            if (account == null)
            {
                throw new PlayFabException("Unknown Google server auth code");
            }
            return account;
        }

        static Dictionary<string, UserDataRecord> Records(Dictionary<string, string> data, List<string> keys)
        {
            return data.Where(entry => keys == null || keys.Contains(entry.Key)).ToDictionary(entry => entry.Key, entry => new UserDataRecord { Value = entry.Value });
        }
    }
}
