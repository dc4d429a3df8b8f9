using System;
using System.Reflection;
using GooglePlayGames;
using PlayFab;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on a new device with the title's server as it ships; a launch makes the
/// example's scene, as the game starts.
/// </summary>
public abstract class GameTest
{
    protected GameTest()
    {
        PlayFabServer.Reset();
        PlayerPrefs.DeleteAll();
        PlayGamesPlatform.SignOut();
        Application.version = "1.0";
        Online(true);
        NewDevice();
    }

    protected static PlayfabApiCalls Api => PlayfabApiCalls.instance;
    protected static PlayfabLoginManager Manager => PlayfabLoginManager.instance;
    protected static PlayBucksUIController UI => PlayBucksUIController.instance;

    protected static void NewDevice()
    {
        SystemInfo.deviceUniqueIdentifier = Guid.NewGuid().ToString("N");
        SystemInfo.advertisingIdentifier = Guid.NewGuid().ToString();
    }

    protected static void Online(bool online)
    {
        Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
    }

    /// <summary>
    /// A new launch of the app: the last one ends and the game's statics start over, while the
    /// server and PlayerPrefs keep what they hold.
    /// </summary>
    protected static void Launch()
    {
        Engine.Quit();
        PlayFabClientAPI.ForgetAllCredentials();
        foreach (Type type in Array.FindAll(typeof(PlayfabDataStore).Assembly.GetTypes(), type => type.Namespace == null))
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!field.IsLiteral && !field.IsInitOnly)
                {
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                }
            }
        }
        Program.MakeScene();
    }

    protected static void LogIn()
    {
        Launch();
        Assert.True(Program.RunLogin());
    }

    /// <summary>
    /// Makes a call of PlayfabApiCalls; true if it raised the success event.
    /// </summary>
    protected static bool Succeeds(Action call)
    {
        Manager.isPlayFabNextCallSuccess = false;
        Manager.isPlayFabNextCallFailed = false;
        call();
        return Manager.isPlayFabNextCallSuccess;
    }
}
