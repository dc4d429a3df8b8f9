// The example start: plays the host's part and no more. It makes the scene, runs frames until the
// login that GoogleManager starts has finished, and prints what the login stored.
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public static class Program
{
    public const int maxLoginFrames = 600;

    /// <summary>
    /// One GameObject per component, as the game's scene holds them.
    /// </summary>
    public static void MakeScene()
    {
        new GameObject("PlayfabApiCalls").AddComponent<PlayfabApiCalls>();
        new GameObject("PlayfabLoginManager").AddComponent<PlayfabLoginManager>();
        new GameObject("PlayfabDataStore").AddComponent<PlayfabDataStore>();
        new GameObject("GoogleManager").AddComponent<GoogleManager>();
        new GameObject("PlayBucksUIController").AddComponent<PlayBucksUIController>();
        new GameObject("MessageManager").AddComponent<MessageManager>();
        new GameObject("Purchaser").AddComponent<Purchaser>();
        new GameObject("UnityAds").AddComponent<UnityAds>();
        new GameObject("AppodealAdsController").AddComponent<AppodealAdsController>();
    }

    /// <summary>
    /// Runs frames until the login has finished, at most maxLoginFrames; false if it did not finish.
    /// </summary>
    public static bool RunLogin()
    {
        for (int frame = 0; frame < maxLoginFrames && !PlayfabLoginManager.instance.isFinishedInitializingPlayFab; frame++)
        {
            Engine.Frame();
        }
        return PlayfabLoginManager.instance.isFinishedInitializingPlayFab;
    }

    static int Main()
    {
        MakeScene();
        if (!RunLogin())
        {
            Console.WriteLine("The login did not finish within " + maxLoginFrames + " frames.");
            return 1;
        }

        Console.WriteLine("PlayFab id: " + PlayfabDataStore.playFabID);
        Console.WriteLine("Display name: " + PlayfabDataStore.playFabReturnedDisplayName);
        Console.WriteLine("Catalog items: " + string.Join(", ", PlayfabDataStore.catalogItems.ConvertAll(item => item.DisplayName)));
        Console.WriteLine("PlayBucks user: " + PlayfabDataStore.isPlayBucksUser);
        Console.WriteLine("PlayBucks member: " + PlayfabDataStore.isPlayBucksMember);
        Console.WriteLine("Finished: " + PlayfabLoginManager.instance.isFinishedInitializingPlayFab);
        return 0;
    }
}
