/*
 * xUnit tests that run the game's PlayFab calls through Api and Manager against PlayFabServer,
 * then check what lands in PlayfabDataStore, ZPlayerPrefs, UI and the singletons. Most tests begin
 * with LogIn from GameTest. Succeeds wraps a call and reports whether it succeeded. Work that runs
 * in coroutines, such as sprite loading or the delayed Google Play sign-in, only finishes when the
 * test advances the simulated clock with Engine.Frame or Engine.Frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GooglePlayGames;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

public class ApiCallTests : GameTest
{
    [Fact]
    public void FirstCompletionOfALevelAwardsPlayBucksOnce()
    {
        // The second LogIn comes after the server marks the account, so the client reads the
        // account's PlayBucks status afresh; the next test shows that an account never marked gets
        // nothing.
        LogIn();
        PlayFabServer.MakePlayBucksUser(PlayfabDataStore.playFabID);
        LogIn();
        // Cleared so the delayed Google Play sign-in that the award triggers can be seen to happen
        // later.
        GoogleManager.instance.attemptedGooglePlayLogIn = false;
        PlayfabDataStore.levelCompleted = 4;

        Manager.AddPlayBucks();
        Assert.Equal("PLAYBUCKS", UI.objectiveCompleteText);
        Assert.Equal(10, UI.objectiveCompleteAmount);
        // Each frame adds 1/60 s, so the sign-in attempt falls between 50/60 ≈ 0.83 s and 65/60 ≈
        // 1.08 s after the award.
        Engine.Frames(50);
        Assert.False(GoogleManager.instance.attemptedGooglePlayLogIn);
        Engine.Frames(15);
        Assert.True(GoogleManager.instance.attemptedGooglePlayLogIn);

        // Nulling the text first means a still-null text proves a second award for the same level
        // showed nothing.
        UI.objectiveCompleteText = null;
        Manager.AddPlayBucks();
        Assert.Null(UI.objectiveCompleteText);
    }

    [Fact]
    public void LevelCompletionGivesNothingToNonPlayBucksUser()
    {
        LogIn();
        PlayfabDataStore.levelCompleted = 4;

        Manager.AddPlayBucks();

        Assert.Null(UI.objectiveCompleteText);
    }

    /// <summary>
    /// Logs in under a custom id equal to the name, so the later calls act on that player's
    /// account, leaving the session on the last player added.
    /// </summary>
    static void AddPlayer(string name, int score, string avatarUrl)
    {
        Api.PlayFabLoginWithCustomID(name, true);
        Api.PlayFabUpdateUserTitleDisplayName(name);
        PlayfabDataStore.avatarURL = avatarUrl;
        Api.PlayFabUpdateAvatarUrl();
        Api.PlayFabUpdatePlayerStatistic(new List<StatisticUpdate> { new StatisticUpdate { StatisticName = "leaderboard_score", Value = score } });
    }

    [Fact]
    public void LeaderboardListsHighestFirstWithAlignedAvatars()
    {
        LogIn();
        string avatar = Path.GetTempFileName();
        File.WriteAllBytes(avatar, new byte[] { 1, 2, 3 });
        AddPlayer("Top", 90, null);
        AddPlayer("Low", 10, avatar);
        AddPlayer("Mid", 50, null);

        // The start position is zero-based, so 1 skips Top (90) at position 0; the list starts
        // with Mid (50) and then Low (10).
        Api.PlayFabGetLeaderboard(10, 1, "leaderboard_score");
        // The sprites load in a coroutine, so the frames below let their loads finish.
        Manager.PlayFabConvertURLToSprite();
        Engine.Frames(10);

        Assert.Equal(new[] { "Mid", "Low" }, PlayfabDataStore.leaderboardEntryList.ConvertAll(entry => entry.Profile.DisplayName));
        Assert.True(PlayfabDataStore.nextBoardResetDateTime > DateTime.UtcNow);
        // Avatars line up with the entries: Mid added no avatar URL, so slot 0 is null, and slot 1
        // holds Low's three-byte temp file.
        Assert.Null(PlayfabDataStore.leaderboardAvatars[0]);
        Assert.Equal(3, PlayfabDataStore.leaderboardAvatars[1].texture.data.Length);
    }

    [Fact]
    public void LeaderboardAroundPlayerStoresEntryVersionAndTickets()
    {
        LogIn();

        Api.PlayFabGetLeaderboardAroundPlayer("leaderboard_score");
        Assert.Equal(PlayfabDataStore.playFabID, PlayfabDataStore.playerLeaderboardEntry.PlayFabId);
        // Version 3 is what the server reports; the second read below leaves a stored 1 in place,
        // so the call does not replace a version already saved.
        Assert.Equal(3, ZPlayerPrefs.GetInt("currentStatisticVersion"));
        Assert.Null(PlayfabDataStore.avatarURL);
        ZPlayerPrefs.SetInt("currentStatisticVersion", 1);
        Api.PlayFabGetLeaderboardAroundPlayer("leaderboard_score");
        Assert.Equal(1, ZPlayerPrefs.GetInt("currentStatisticVersion"));

        Api.PlayFabUpdatePlayerStatisticFreeDrawingTicketsEnteredCloudScript(2);
        // Zeroed so the 2 checked below must come from reading the freeDrawing board.
        PlayfabDataStore.numberTicketsEntered = 0;
        Api.PlayFabGetLeaderboardAroundPlayer("freeDrawing");
        Assert.Equal(2, PlayfabDataStore.numberTicketsEntered);
        Assert.True(PlayfabDataStore.nextFreeDrawingResetDateTime > DateTime.UtcNow);
    }

    /// <summary>
    /// Reads the current player's leaderboard_score through the around-player call.
    /// </summary>
    static int Score()
    {
        Api.PlayFabGetLeaderboardAroundPlayer("leaderboard_score");
        return PlayfabDataStore.playerLeaderboardEntry.StatValue;
    }

    [Fact]
    public void StatisticsUpdateDirectlyAndByCloudScript()
    {
        LogIn();

        Assert.True(Succeeds(() => Api.PlayFabUpdatePlayerStatistic(new List<StatisticUpdate> { new StatisticUpdate { StatisticName = "leaderboard_score", Value = 12 } })));
        Assert.Equal(12, Score());
        // The direct update set 12, and the cloud-script update replaces it with 20.
        Api.PlayFabUpdatePlayerStatisticCloudScript(20);
        Assert.Equal(20, Score());
        Assert.True(Succeeds(() => Api.PlayFabGetPlayerStatisticVersions("leaderboard_score")));
    }

    [Fact]
    public void StatisticAndTicketCloudCallsSkipOffline()
    {
        LogIn();
        Online(false);
        // While offline all three cloud calls are skipped: the score stays 0 and the balance stays
        // at 3, the starting balance (the next test adds 5 to it to reach 8).
        Api.PlayFabUpdatePlayerStatisticCloudScript(20);
        Api.PlayFabAddFreeDrawingTicketsCloudScript(5);
        Api.PlayFabUpdatePlayerStatisticFreeDrawingTicketsEnteredCloudScript(1);
        Online(true);

        Assert.Equal(0, Score());
        Api.PlayFabGetFreeDrawingCurrencyBalanceCloudScript();
        Assert.Equal(3, PlayfabDataStore.numberTicketsOwned);
    }

    [Fact]
    public void FreeDrawingTicketsMoveBetweenBalanceAndDrawing()
    {
        LogIn();

        // Adding zero tickets is refused.
        Assert.False(Succeeds(() => Api.PlayFabAddFreeDrawingTicketsCloudScript(0)));
        Api.PlayFabAddFreeDrawingTicketsCloudScript(5);
        Assert.Equal(8, PlayfabDataStore.numberTicketsOwned);
        // Entering 2 tickets moves them out of the balance: 8 − 2 = 6 owned and 2 entered.
        Api.PlayFabUpdatePlayerStatisticFreeDrawingTicketsEnteredCloudScript(2);
        Assert.Equal(6, PlayfabDataStore.numberTicketsOwned);
        Assert.Equal(2, PlayfabDataStore.numberTicketsEntered);
        Assert.Equal(1, ZPlayerPrefs.GetInt("ticketAmount"));
        // 6 − 1 = 5 is only seen after the balance is read again.
        Api.PlayFabSubtractFreeDrawingTicketsCloudScript(1);
        Api.PlayFabGetFreeDrawingCurrencyBalanceCloudScript();
        Assert.Equal(5, PlayfabDataStore.numberTicketsOwned);

        Api.PlayFabUpdateUserData(new Dictionary<string, string> { { "freeDrawing_win", "true" } });
        Api.PlayFabCheckFreeDrawingWinValueCloudScript();
        Assert.True(PlayfabDataStore.isFreeDrawingWin);
        Assert.True(Succeeds(() => Api.PlayFabCheckFreeDrawingWinValueAppsFlyerCloudScript()));
    }

    [Fact]
    public void UserDataKeepsFirstLastWinAndReadsFlags()
    {
        LogIn();

        // last_win is written twice (7, then 9), but lastWinNumber keeps 7. freeDrawing_win
        // follows the latest value (false). iap_purchase, which the second update leaves out,
        // stays true.
        Api.PlayFabUpdateUserData(new Dictionary<string, string> { { "last_win", "7" }, { "freeDrawing_win", "true" }, { "iap_purchase", "true" } });
        Api.PlayFabGetUserData(null);
        Api.PlayFabUpdateUserData(new Dictionary<string, string> { { "last_win", "9" }, { "freeDrawing_win", "false" } });
        Api.PlayFabGetUserData(null);

        Assert.Equal(7, ZPlayerPrefs.GetInt("lastWinNumber"));
        Assert.False(PlayfabDataStore.isFreeDrawingWin);
        Assert.True(PlayfabDataStore.isIAPMade);
    }

    [Fact]
    public void LoginReadsUserDataFlagsByUserDataKeys()
    {
        LogIn();
        Api.PlayFabUpdateUserData(new Dictionary<string, string> { { "iap_purchase", "true" } });

        // Launch restarts the scene, so isIAPMade can only be true again if the login reads it
        // back from user data.
        Launch();
        Manager.titleDataKeys = new List<string> { "lastWeekWinnerName" };
        Assert.True(Program.RunLogin());

        Assert.True(PlayfabDataStore.isIAPMade);
    }

    [Fact]
    public void TitleDataAndApplicationVersionLoad()
    {
        LogIn();

        Api.PlayFabGetTitleData(null);
        Api.PlayFabGetApplicationVersionCloudScript();

        Assert.Equal("Baker27182818", PlayfabDataStore.yesterdayWinnerName);
        Assert.Equal(5, PlayfabDataStore.ratingManagerScoreInterval);
        // This matches the stub's default Application.version.
        Assert.Equal("1.0", PlayfabDataStore.applicationVersion);
    }

    static bool Validate(Purchaser.GooglePurchase receipt)
    {
        // Set first so each call can be seen to clear the flag, both when the receipt is refused
        // and when it is accepted.
        Purchaser.instance.isPurchasingProduct = true;
        return Succeeds(() => Api.PlayFabValidateGooglePlayPurchase(new PurchaseEventArgs(Purchaser.instance.products[0]), receipt));
    }

    [Fact]
    public void PurchaseIsRefusedUntilItsReceiptIsPaid()
    {
        LogIn();
        Purchaser.GooglePurchase receipt = new Purchaser.GooglePurchase { PayloadData = new Purchaser.PayloadData { json = "{\"orderId\":\"GPA.1\"}", signature = "sig" } };

        // An unpaid receipt makes the call fail and sets isPlayFabNextCallFailed.
        Assert.False(Validate(receipt));
        Assert.True(Manager.isPlayFabNextCallFailed);
        Assert.False(Purchaser.instance.isPurchasingProduct);
        PlayFabServer.MarkReceiptPaid(receipt.PayloadData.json);
        Assert.True(Validate(receipt));
        Assert.False(Purchaser.instance.isPurchasingProduct);

        // A validated purchase leaves iap_purchase in user data, which sets isIAPMade.
        Api.PlayFabGetUserData(null);
        Assert.True(PlayfabDataStore.isIAPMade);
    }

    [Fact]
    public void IAPCashbackShowsTheServersAmount()
    {
        LogIn();
        Action[] packs = { Api.PlayFabUpdatePlayBucksIAP50, Api.PlayFabUpdatePlayBucksIAP120, Api.PlayFabUpdatePlayBucksIAP350, Api.PlayFabUpdatePlayBucksIAP800, Api.PlayFabUpdatePlayBucksIAP1800 };
        // These are the cashback amounts the server sends for each pack, in the same order as
        // packs.
        int[] amounts = { 990, 1990, 4990, 9990, 19990 };

        for (int i = 0; i < packs.Length; i++)
        {
            packs[i]();
            Assert.Equal("IAP Cashback", UI.objectiveCompleteText);
            Assert.Equal(amounts[i], UI.objectiveCompleteAmount);
        }
    }

    [Fact]
    public void OtherAccountAndMembershipCallsWork()
    {
        LogIn();

        Assert.True(Succeeds(() => Api.PlayFabLoginWithIOSDeviceID(true)));
        Assert.True(Succeeds(() => Api.PlayFabLoginWithCustomID("custom", true)));
        Assert.True(Succeeds(() => Api.PlayFabUpdateUserTitleDisplayName("Cook")));
        Assert.True(Succeeds(() => Api.PlayFabUpdateAvatarUrl()));
        // Nulled so the "Cook" checked below must come from GetAccountInfo.
        PlayfabDataStore.playFabReturnedDisplayName = null;
        Api.PlayFabGetAccountInfo();
        Assert.Equal("Cook", PlayfabDataStore.playFabReturnedDisplayName);

        // Publisher data stays missing until the first-time setup cloud script runs.
        Api.PlayFabGetUserPublisherDataExistsCheck();
        Assert.True(PlayfabDataStore.isUserPublisherDataMissing);
        Api.PlayFabFirstTimeUserPulibsherDataSetUpCloudScript();
        Api.PlayFabGetUserPublisherDataExistsCheck();
        Assert.False(PlayfabDataStore.isUserPublisherDataMissing);
        Assert.True(Succeeds(() => Api.PlayFabSetLevelCompleteCloudScript()));
        Api.PlayFabCheckPlayBucksMembershipStatusCloudScript();
        Assert.False(PlayfabDataStore.isPlayBucksMember);
        Assert.False(UnityAds.instance.isAutoAdsRemoved);
    }

    [Fact]
    public void MakeTestAccMakes200NamedScoredAccounts()
    {
        // The test accounts take their display name from this Google Play sign-in.
        PlayGamesPlatform.SignIn("Tester", "code-tester", null);
        LogIn();

        Assert.True(Succeeds(() => Api.MakeTestAcc()));
        // Asking for 300 entries shows there are exactly 200; each has a score from 1 to 49 and
        // the name Tester.
        Api.PlayFabGetLeaderboard(300, 0, "leaderboard_score");

        Assert.Equal(200, PlayfabDataStore.leaderboardEntryList.Count);
        Assert.All(PlayfabDataStore.leaderboardEntryList, entry => Assert.InRange(entry.StatValue, 1, 49));
        Assert.All(PlayfabDataStore.leaderboardEntryList, entry => Assert.Equal("Tester", entry.Profile.DisplayName));
        Assert.True(Succeeds(() => Api.PlayFabLoginWithCustomID("TESTACCOUNTv5 199", false)));
    }

    [Fact]
    public void DataStoreLogsAuthCodeOnlyAsPresentAndStartResets()
    {
        // Debug.Log writes to Console.Out in the stub, so swapping it captures OutputData's log.
        // Logging is enabled only around that call, and the writer is restored afterwards.
        TextWriter output = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        Debug.unityLogger.logEnabled = true;
        PlayfabDataStore.playStoreServerAuthCode = "secret-code";
        PlayfabDataStore.OutputData();
        Debug.unityLogger.logEnabled = false;
        Console.SetOut(output);

        Assert.Contains("Auth Code:  <redacted>", log.ToString());
        Assert.DoesNotContain("secret-code", log.ToString());

        // After Launch, the first frame sends Start to the new components, which resets the
        // session ticket count and the avatar list.
        Launch();
        PlayfabDataStore.ticketsCollectedInSession = 4;
        Engine.Frame();
        Assert.Equal(0, PlayfabDataStore.ticketsCollectedInSession);
        Assert.Empty(PlayfabDataStore.leaderboardAvatars);
    }
}
