/*
 * Exercises the login flow through GameTest's launch helpers. Each test sets Google sign-in,
 * network reachability, app version or PlayFabServer flags, then launches, advances frames and
 * reads results off PlayfabDataStore, the UI controller and MessageManager. Many tests log in
 * twice: the second LogIn relaunches with the same PlayerPrefs and server, so returning-player and
 * linking paths run.
 */
using GooglePlayGames;
using PlayFab;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class LoginTests : GameTest
{
    [Fact]
    public void FirstLoginMakesADeviceAccountNamedBaker()
    {
        LogIn();

        Assert.Equal(3, ZPlayerPrefs.GetInt("ticketAmount"));
        Assert.Null(PlayfabDataStore.googleInfo);
        // The generated name is "Baker" followed by exactly eight digits.
        Assert.Matches("^Baker[0-9]{8}$", PlayfabDataStore.playFabReturnedDisplayName);
        // The first catalog item must match the first store product, so the catalog has reached
        // the purchaser by the end of the first login.
        Assert.Equal(PlayfabDataStore.catalogItems[0].ItemId, Purchaser.instance.products[0].definition.id);
        Assert.False(PlayfabDataStore.isPlayBucksUser);
    }

    [Fact]
    public void ReturningPlayerKeepsAccountAndName()
    {
        LogIn();
        string id = PlayfabDataStore.playFabID, name = PlayfabDataStore.playFabReturnedDisplayName;

        // A relaunch keeps PlayerPrefs, the server and the device id, so this login takes the
        // returning-player path.
        LogIn();

        Assert.Equal(id, PlayfabDataStore.playFabID);
        Assert.Equal(name, PlayfabDataStore.playFabReturnedDisplayName);
    }

    [Fact]
    public void GoogleFoundAccountLinksTheNewDeviceItLogsInWith()
    {
        PlayGamesPlatform.SignIn("Ann", "code-ann", "file:///ann.png");
        LogIn();
        string id = PlayfabDataStore.playFabID;

        // With a fresh device id, only the Google sign-in ties this launch to the account; the
        // non-null googleInfo shows that path was taken.
        NewDevice();
        LogIn();
        Assert.Equal(id, PlayfabDataStore.playFabID);
        Assert.NotNull(PlayfabDataStore.googleInfo);

        // Signed out, the same account comes back on this device, which shows the Google login
        // linked the new device.
        PlayGamesPlatform.SignOut();
        LogIn();
        Assert.Equal(id, PlayfabDataStore.playFabID);
    }

    [Fact]
    public void GoogleFoundAccountStopsAtTheVersionGate()
    {
        PlayGamesPlatform.SignIn("Ann", "code-ann", null);
        LogIn();

        NewDevice();
        // An app version older than the server's stops login at the version gate even though
        // Google found the account.
        Application.version = "0.9";
        Launch();
        Engine.Frames(60);

        Assert.True(UI.isVersionCanvasOpen);
        Assert.False(Manager.isFinishedInitializingPlayFab);
    }

    [Fact]
    public void SignedInPlayerLinksGoogleAndTakesGoogleName()
    {
        LogIn();
        PlayGamesPlatform.SignIn("Ann", "code-ann", "file:///ann.png");

        LogIn();
        Assert.Equal("Ann", PlayfabDataStore.playFabReturnedDisplayName);
        // Cleared so the next assertion proves the leaderboard call fills it from the Google photo
        // URL.
        PlayfabDataStore.avatarURL = null;
        Api.PlayFabGetLeaderboardAroundPlayer("leaderboard_score");
        Assert.Equal("file:///ann.png", PlayfabDataStore.avatarURL);

        LogIn();
        Assert.NotNull(PlayfabDataStore.googleInfo);
    }

    [Fact]
    public void OutOfDateVersionShowsBothVersionsAndStopsTheManager()
    {
        Application.version = "0.9";
        Launch();
        Engine.Frames(60);

        Assert.Contains("v0.9", UI.versionText);
        Assert.Contains("v1.0", UI.versionText);
        // Even with membership set and the network dropped, no connectivity box appears, so the
        // stopped manager does not watch connectivity.
        PlayfabDataStore.isPlayBucksMember = true;
        Online(false);
        Engine.Frames(60);
        Assert.False(UI.isConnectivityBoxOpen);
    }

    [Fact]
    public void FailedAccountInfoShowsLoginError()
    {
        Launch();
        // Success handlers cut the network while applicationVersion is still null, and failure
        // handlers restore it, so calls keep failing; the test expects this to end in the login
        // error.
        PlayfabApiCalls.OnApiCallSuccess += () => Online(PlayfabDataStore.applicationVersion == null);
        PlayfabApiCalls.OnApiCallFail += () => Online(true);
        Engine.Frames(60);

        Assert.Equal("UNABLE TO LOG IN - TRY AGAIN LATER", MessageManager.instance.message);
        Assert.False(Manager.isFinishedInitializingPlayFab);
    }

    /// <summary>
    /// The first login creates the account, the server flags are set on it, and the second login
    /// reads them.
    /// </summary>
    static void LogInAsPlayBucksUser(bool member)
    {
        LogIn();
        PlayFabServer.MakePlayBucksUser(PlayfabDataStore.playFabID);
        if (member)
        {
            PlayFabServer.MakeMember(PlayfabDataStore.playFabID);
        }
        LogIn();
    }

    [Fact]
    public void MemberLoginGivesBonusAndRemovesAds()
    {
        LogInAsPlayBucksUser(true);

        Assert.True(PlayfabDataStore.isPlayBucksMember);
        Assert.True(UI.isWelcomeOpen);
        // A member gets a 50 reward on the welcome panel.
        Assert.Equal(50, UI.rewardAmount);
        Assert.True(UnityAds.instance.isAutoAdsRemoved);
        Assert.True(AppodealAdsController.instance.isBannerBottomHidden);
    }

    [Fact]
    public void NonMemberPlayBucksUserKeepsAds()
    {
        LogInAsPlayBucksUser(false);

        Assert.True(PlayfabDataStore.isPlayBucksUser);
        Assert.True(UI.isWelcomeOpen);
        // A non-member sees the welcome panel but no reward panel.
        Assert.False(UI.isRewardPanelOpen);
        Assert.False(UnityAds.instance.isAutoAdsRemoved);
        Assert.False(AppodealAdsController.instance.isBannerBottomHidden);
    }

    [Fact]
    public void OfflineStartShowsNoInternet()
    {
        Online(false);
        Launch();
        Engine.Frames(60);

        Assert.Equal("NO INTERNET - PLEASE CHECK YOUR CONNECTION", MessageManager.instance.message);
        Assert.False(PlayFabClientAPI.IsClientLoggedIn());
    }

    [Fact]
    public void ResumeBeforeSignInAttemptDoesNothing()
    {
        Online(false);
        Launch();
        Engine.ApplicationPause(false);

        // No sign-in attempt has run yet, so the resume shows no message.
        Assert.Null(MessageManager.instance.message);
    }

    [Fact]
    public void ResumeWhenLoggedInOnlyChecksMembership()
    {
        LogIn();
        // Cleared so a full re-login on resume would refill it; staying null shows the resume only
        // checked membership.
        PlayfabDataStore.playFabReturnedDisplayName = null;

        Engine.ApplicationPause(false);
        Engine.Frames(60);

        Assert.True(UI.isWelcomeOpen);
        Assert.Null(PlayfabDataStore.playFabReturnedDisplayName);
    }

    [Fact]
    public void ResumeWhenNotLoggedInLogsIn()
    {
        Online(false);
        Launch();
        // One offline frame lets the first sign-in attempt fail before the network returns.
        Engine.Frame();
        Online(true);

        Engine.ApplicationPause(false);

        Assert.True(Program.RunLogin());
    }

    [Fact]
    public void MemberSeesOneLostBoxThenRegainedAndANewLogin()
    {
        LogInAsPlayBucksUser(true);
        Online(false);
        Engine.Frames(40);
        Assert.Equal("LOST CONNECTION", UI.connectivityText);
        // Cleared so the next 40 offline frames prove the lost box is not shown again.
        UI.connectivityText = null;
        Engine.Frames(40);
        Assert.Null(UI.connectivityText);

        // Closed so its reopening shows a new login ran after the connection came back.
        UI.isWelcomeOpen = false;
        Online(true);
        Engine.Frames(40);

        Assert.Equal("REGAINED CONNECTION", UI.connectivityText);
        Assert.True(UI.isWelcomeOpen);
    }

    [Fact]
    public void NonMemberHasNoConnectivityWatch()
    {
        LogIn();
        Online(false);
        Engine.Frames(40);

        Assert.False(UI.isConnectivityBoxOpen);
    }

    [Fact]
    public void SixthFailedLoginStopsTheManager()
    {
        Launch();
        Engine.Frame();
        int failedCalls = 0;
        PlayfabApiCalls.OnApiCallFail += () => failedCalls++;
        PlayfabDataStore.isPlayBucksMember = true;
        Online(false);
        Engine.Frames(60);
        // The test expects five times three failed calls within 60 offline frames.
        Assert.Equal(5 * 3, failedCalls);
        Assert.False(UI.isConnectivityBoxOpen);
        Assert.Equal("UNABLE TO LOG IN - TRY AGAIN LATER", MessageManager.instance.message);

        Online(true);
        Engine.Frames(60);
        // The stopped manager does not retry on its own once back online, but a resume starts
        // login again.
        Assert.False(PlayFabClientAPI.IsClientLoggedIn());

        Engine.ApplicationPause(false);
        Assert.True(Program.RunLogin());
    }
}
