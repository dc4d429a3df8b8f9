/*
 * Starts login as one instance kept across scene loads. It asks for the advertising ID, makes Play
 * Games the active social platform, then tries the sign-in. On success it stores the user name,
 * server auth code and avatar URL in PlayfabDataStore. On success or failure it sets both flags as
 * fits and calls PlayfabLoginManager.instance.PlayFabLogIn().
 */
using UnityEngine;

using GooglePlayGames;

/// <summary>
/// Starts the game's login: asks for the advertising ID the device login waits for, tries the Google
/// Play Games sign-in, then hands on to PlayfabLoginManager.
/// </summary>
public class GoogleManager : MonoBehaviour
{
    #region OBJECTS

    public static GoogleManager instance;

    public bool isLoggedIn;
    public bool attemptedGooglePlayLogIn;

    #endregion

    #region MONOBEHAVIORS

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else if (instance != this)
        {
            Destroy(this.gameObject);
        }
    }

    void Start()
    {
        // The ID arrives whenever the platform answers, perhaps after the sign-in below; only the
        // ID is kept, and tracking and error are ignored.
        Application.RequestAdvertisingIdentifierAsync((string advertisingId, bool trackingEnabled, string error) =>
        {
            PlayfabDataStore.advertisingID = advertisingId;
        });

        // This must come before Social.localUser is used, since the cast to PlayGamesLocalUser on
        // success relies on Play Games being the active platform.
        PlayGamesPlatform.Activate();

        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                Debug.Log("GOOGLE PLAY SIGN-IN PASS");

                isLoggedIn = true;
                PlayfabDataStore.socialUserName = Social.localUser.userName;
                PlayfabDataStore.playStoreServerAuthCode = PlayGamesPlatform.Instance.GetServerAuthCode();
                PlayfabDataStore.avatarURL = ((PlayGamesLocalUser)Social.localUser).AvatarURL;
            }
            else
            {
                Debug.Log("GOOGLE PLAY SIGN-IN FAIL");
            }

            attemptedGooglePlayLogIn = true;
            PlayfabLoginManager.instance.PlayFabLogIn();
        });
    }

    #endregion
}
