// Stand-in for the game's PlayFab title server (not rebuilt): players, title data, catalog and
// statistics in memory for the life of the process, and the title's cloud functions, each a few
// lines over the player's stored data. Reset() lays out the title's starting data. No player is a
// member, no receipt is paid and no player is a PlayBucks user (History in publisher data, which
// the publisher's other titles write) unless a test's own call below makes it so.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabServer
    {
        internal class Player
        {
            public readonly string Id = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();

            /// <summary>
            /// The ids this account logs in with, by kind (custom id, device ids, Google account).
            /// </summary>
            public readonly Dictionary<string, string> Logins = new Dictionary<string, string>();
            public string DisplayName;
            public string AvatarUrl;
            public readonly Dictionary<string, string> Data = new Dictionary<string, string>();
            public readonly Dictionary<string, string> PublisherData = new Dictionary<string, string>();
            public readonly Dictionary<string, int> Statistics = new Dictionary<string, int>();
            public readonly HashSet<int> CompletedLevels = new HashSet<int>();
            public int Tickets;
            public int PlayBucks;
            public bool Member;
        }

        internal static readonly List<Player> players = new List<Player>();
        internal static readonly Dictionary<string, string> titleData = new Dictionary<string, string>();
        internal static readonly List<CatalogItem> catalog = new List<CatalogItem>();
        internal static readonly HashSet<string> paidReceipts = new HashSet<string>();
        static readonly Dictionary<string, int> statisticVersions = new Dictionary<string, int>();

        static PlayFabServer()
        {
            Reset();
        }

        /// <summary>
        /// The title as it starts: its data, catalog and statistic versions, and no players.
        /// </summary>
        public static void Reset()
        {
            players.Clear();
            paidReceipts.Clear();
            catalog.Clear();

            titleData.Clear();
            titleData["applicationVersion"] = "1.0";
            titleData["lastWeekWinnerName"] = "Baker27182818";
            titleData["ratingManagerScoreInterval"] = "5";
            titleData["startingTickets"] = "3";
            titleData["playBucksLevelComplete"] = "10";
            titleData["membershipBonusPercent"] = "10";
            titleData["membershipCurrencyBonus"] = "50";

            // These versions are fixed and never advance when NextReset passes, while PlayFab
            // moves a resetting statistic to a new version at each reset.
            statisticVersions["leaderboard_score"] = 3;
            statisticVersions["freeDrawing"] = 1;

            foreach (int pack in new int[] { 50, 120, 350, 800, 1800 })
            {
                catalog.Add(new CatalogItem { ItemId = "pack_" + pack, DisplayName = pack + " Pack" });
            }

            PlayFabClientAPI.ForgetAllCredentials();
        }

        public static void MakePlayBucksUser(string playFabId)
        {
            players.Find(p => p.Id == playFabId).PublisherData["History"] = "[]";
        }

        public static void MakeMember(string playFabId)
        {
            players.Find(p => p.Id == playFabId).Member = true;
        }

        public static void MarkReceiptPaid(string receiptJson)
        {
            paidReceipts.Add(receiptJson);
        }

        internal static int StatisticVersion(string statisticName)
        {
            int version;
            statisticVersions.TryGetValue(statisticName, out version);
            return version;
        }

        /// <summary>
        /// The leaderboard resets weekly (Monday, UTC), the free drawing daily.
        /// </summary>
        internal static DateTime NextReset(string statisticName)
        {
            DateTime next = DateTime.UtcNow.Date.AddDays(1);
            while (statisticName == "leaderboard_score" && next.DayOfWeek != DayOfWeek.Monday)
            {
                next = next.AddDays(1);
            }
            return next;
        }

        /// <summary>
        /// Everyone with a value, highest first; the given player is on it even without one.
        /// </summary>
        internal static List<PlayerLeaderboardEntry> Leaderboard(string statisticName, Player including)
        {
            return players.Where(p => p == including || p.Statistics.ContainsKey(statisticName))
                .OrderByDescending(p => p.Statistics.GetValueOrDefault(statisticName))
                .Select((p, i) => new PlayerLeaderboardEntry
                {
                    PlayFabId = p.Id,
                    Position = i,
                    StatValue = p.Statistics.GetValueOrDefault(statisticName),
                    Profile = new PlayerProfileModel { PlayerId = p.Id, DisplayName = p.DisplayName, AvatarUrl = p.AvatarUrl }
                }).ToList();
        }

        internal static object RunCloudFunction(Player player, string functionName, JsonElement args)
        {
            switch (functionName)
            {
                case "UpdateStatistic":
                    player.Statistics["leaderboard_score"] = Parameter(args, "entryValue");
                    return null;
                case "MadeIAPPurchase":
                    player.Data["iap_purchase"] = "true";
                    return null;
                case "GetApplicationVersion":
                    return titleData["applicationVersion"];
                case "CheckFreeDrawingWinValue":
                    return player.Data.GetValueOrDefault("freeDrawing_win") == "true";
                case "UpdateFreeDrawingTicketsEnteredStatistic":
                    int entered = Parameter(args, "entryValue");
                    if (entered > player.Tickets)
                    {
                        throw new PlayFabException("Not enough tickets");
                    }
                    player.Tickets -= entered;
                    player.Statistics["freeDrawing"] = player.Statistics.GetValueOrDefault("freeDrawing") + entered;
                    return player.Tickets;
                case "AddFreeDrawingTickets":
                    player.Tickets += Parameter(args, "entryValue");
                    return player.Tickets;
                case "RetrieveBalance":
                    return player.Tickets;
                case "SubtractFreeDrawingTickets":
                    player.Tickets -= Parameter(args, "subtractAmount");
                    return player.Tickets;
                case "SetFirstTimeValues":
                    player.Data["membershipcurrencybonus"] = "0";
                    player.Tickets = int.Parse(titleData["startingTickets"]);
                    return null;
                case "SetFirstTimeUserPublisherValues":
                    player.PublisherData["History"] = "[]";
                    return null;
                case "SetLevelComplete":
                    return player.CompletedLevels.Add(Parameter(args, "levelNumber"));
                case "AddPlayBucksLevelComplete":
                    return AddPlayBucks(player, int.Parse(titleData["playBucksLevelComplete"]), "playBucksToAdd");
                case "CheckMembershipStatus":
                    return player.Member;
                case "MembershipGiveInGameCurrency":
                    int bonus = player.Member ? int.Parse(titleData["membershipCurrencyBonus"]) : 0;
                    player.PlayBucks += bonus;
                    return new JsonObject { ["currencyamount"] = bonus, ["ismembershipvalid"] = player.Member };
                case "AddPlayBucksIAPPercent":
                    return AddPlayBucks(player, Parameter(args, "playBucksAmount"), "playbucksamount");
                default:
                    throw new PlayFabException("No cloud function " + functionName);
            }
        }

        /// <summary>
        /// Credits PlayBucks, raised by the membership bonus percent for a member.
        /// </summary>
        static JsonObject AddPlayBucks(Player player, int amount, string resultKey)
        {
            int added = player.Member ? amount * (100 + int.Parse(titleData["membershipBonusPercent"])) / 100 : amount;
            player.PlayBucks += added;
            return new JsonObject { [resultKey] = added };
        }

        static int Parameter(JsonElement args, string name)
        {
            JsonElement value;
            if (args.ValueKind != JsonValueKind.Object || !args.TryGetProperty(name, out value))
            {
                throw new PlayFabException("Missing parameter " + name);
            }
            return value.GetInt32();
        }
    }
}
