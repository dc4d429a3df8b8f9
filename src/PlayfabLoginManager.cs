/*
 * Runs the PlayFab login for an Android client as a chain of coroutines, and keeps one instance
 * alive across scenes. Each step clears two shared flags, starts one PlayfabApiCalls request, then
 * waits until the success or fail event sets a flag, so only one request may be pending at a time.
 * PlayFabLogIn starts PlayFabLogInProcess, which logs in by device ID, by Google, or by creating a
 * device account. ContinuePlayFabLogInProcess then checks the app version, account info, Google
 * link and avatar, and FetchSetData loads the display name, catalog, user and publisher data and
 * membership. Many failures restart the whole process, and an attempt counter caps the restarts.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Advertisements;

using PlayFab;
using PlayFab.ClientModels;

public class PlayfabLoginManager : MonoBehaviour
{
    #region OBJECTS

    /// <summary>
    /// The first enabled copy becomes the instance; any later copy is destroyed in OnEnable.
    /// </summary>
    public static PlayfabLoginManager instance;

    /// <summary>
    /// These two flags form the handshake for every step. The event handlers set them and each step
    /// clears them before its request, so any success event raised while a step waits will satisfy
    /// that wait.
    /// </summary>
    public bool isPlayFabNextCallSuccess;
    public bool isPlayFabNextCallFailed;

    /// <summary>
    /// This is false from Awake and from the start of each login run. It becomes true only where
    /// the chain ends successfully, in FetchSetData or CheckMembership.
    /// </summary>
    public bool isFinishedInitializingPlayFab;
    #endregion

    #region DATA

    /// <summary>
    /// FetchSetData passes userDataKeys to the user-data request and userPublisherDataKeys to the
    /// publisher-data request.
    /// </summary>
    public List<string> userDataKeys;
    public List<string> titleDataKeys;
    public List<string> userPublisherDataKeys;

    /// <summary>
    /// Counts PlayFabLogInProcess runs; it is reset to zero on a fully successful login and when
    /// the cap stops a failing login, so a later login starts afresh.
    /// </summary>
    private int playfabLoginAttempts;

    #endregion

    #region MONOBEHAVIORS

    // Use this for initialization
    void Awake()
    {
        // The connectivity watcher starts here once; it keeps running until a StopAllCoroutines
        // call on this component ends it.
        isFinishedInitializingPlayFab = false;
        StartCoroutine(ContinuousConnectivityCheck());
        // This turns off the Unity logger for the whole app, so the Debug.Log calls here and in
        // OutputData produce no output.
        UnityEngine.Debug.unityLogger.logEnabled = false;
    }

    /// <summary>
    /// The handlers are registered even on a duplicate. Destroy is deferred to the end of the
    /// frame, and Unity calls OnDisable on destruction, which unregisters them again.
    /// </summary>
    void OnEnable()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            if (instance != this)
            {
                Destroy(this.gameObject);
            }
        }

        // Register for events
        PlayfabApiCalls.OnApiCallSuccess += OnApiCallSuccessHandler;
        PlayfabApiCalls.OnApiCallFail += OnApiCallFailHandler;
    }

    void OnDisable()
    {
        // Unregister from events
        PlayfabApiCalls.OnApiCallSuccess -= OnApiCallSuccessHandler;
        PlayfabApiCalls.OnApiCallFail -= OnApiCallFailHandler;
    }

    #endregion

    #region IN GAME

    /// <summary>
    /// Nothing happens until a Google Play login has been attempted. After that, resuming runs only
    /// the membership check if the PlayFab session is still valid, or a full login otherwise.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        Debug.Log("ON APPLICATION PAUSE");
        if (GoogleManager.instance.attemptedGooglePlayLogIn)
        {
            if (pause)
            {
                Debug.Log("GAME IS PAUSED");
            }
            else
            {
                if (PlayFabClientAPI.IsClientLoggedIn())
                {
                    Debug.Log("ALREADY LOGGED IN");
                    StartCoroutine(CheckMembership());
                }
                else
                {
                    Debug.Log("LOG IN");
                    PlayFabLogIn();
                }
            }
        }
        else
        {
            Debug.Log("NO RELOADING");
        }

    }

    #endregion

    #region PLAYFAB

    /// <summary>
    /// Start runs after OnEnable, so it clears flags that the event handlers could already have
    /// set.
    /// </summary>
    void Start()
    {
        isPlayFabNextCallSuccess = false;
        isPlayFabNextCallFailed = false;

        playfabLoginAttempts = 0;
    }

    /// <summary>
    /// The handlers record only the outcome; the waiting coroutine decides what to do with it.
    /// </summary>
    void OnApiCallSuccessHandler()
    {
        isPlayFabNextCallSuccess = true;
    }

    void OnApiCallFailHandler()
    {
        isPlayFabNextCallFailed = true;
    }

    #endregion

    #region PLAYFAB LOGIN PROCESS

    /// <summary>
    /// When offline, this shows a message and starts nothing, so the counter and flags are left
    /// unchanged.
    /// </summary>
    public void PlayFabLogIn()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            MessageManager.instance.ShowMessage("NO INTERNET - PLEASE CHECK YOUR CONNECTION");
            return;
        }

        StartCoroutine(PlayFabLogInProcess());
    }

    /// <summary>
    /// Loads the avatars of PlayfabDataStore.leaderboardEntryList; call it after PlayFabGetLeaderboard.
    /// </summary>
    public void PlayFabConvertURLToSprite()
    {
        StartCoroutine(ConvertURLToSprite());
    }

    #endregion

    #region IEnumerators

    /// <summary>
    /// Each avatar URL is downloaded in turn and cut into a 72 by 72 sprite taken from the
    /// texture's lower-left corner, with a centred pivot. Completion is signalled through
    /// isPlayFabNextCallSuccess, so a caller can wait on it like any API call.
    /// </summary>
    IEnumerator ConvertURLToSprite()
    {
        PlayfabDataStore.leaderboardAvatars = new List<Sprite>();
        Sprite avatarSprite = null;

        foreach (PlayerLeaderboardEntry entry in PlayfabDataStore.leaderboardEntryList)
        {
            if (entry.Profile.AvatarUrl != null && entry.Profile.AvatarUrl != string.Empty)
            {
                WWW www = new WWW(entry.Profile.AvatarUrl);
                yield return www;

                avatarSprite = Sprite.Create(www.texture, new Rect(Vector2.zero, new Vector2(72, 72)), new Vector2(0.5f, 0.5f));
                PlayfabDataStore.leaderboardAvatars.Add(avatarSprite);
            }
            else
            {
                PlayfabDataStore.leaderboardAvatars.Add(null);
            }

            // Each entry takes at least one frame, even when it has no URL to download.
            yield return null;
        }

        isPlayFabNextCallSuccess = true;

        yield return null;
    }

    /// <summary>
    /// This is the short path used on resume when the session is still valid. It runs only the
    /// membership check, and a failure leaves isFinishedInitializingPlayFab unchanged with no
    /// retry.
    /// </summary>
    IEnumerator CheckMembership()
    {
        Debug.Log(">PLAYFAB: PlayFabFirstTimeUserPulibsherDataSetUpCloudScript Pass");

        isPlayFabNextCallSuccess = false;
        isPlayFabNextCallFailed = false;

        PlayfabApiCalls.instance.PlayFabCheckPlayBucksMembershipStatusCloudScript();

        yield return new WaitUntil(() =>
        {
            return isPlayFabNextCallSuccess || isPlayFabNextCallFailed;
        });

        if (isPlayFabNextCallSuccess)
        {
            Debug.Log(">PLAYFAB: PlayFabCheckPlayBucksMembershipStatusCloudScript PASS");

            PlayfabDataStore.OutputData();

            PlayBucksUIController.instance.ToggleWelcome();

            if (PlayfabDataStore.isPlayBucksMember == true)
            {
                // The currency reward request is fired without waiting for it, so its result can
                // set the shared flags after this coroutine ends.
                PlayfabApiCalls.instance.PlayFabMembershipGiveInGameCurrencyCloudScript();
            }

            isFinishedInitializingPlayFab = true;
        }
    }

    /// <summary>
    /// The display name is set only when PlayFab returned none. A failure there shows a message but
    /// still falls through to the catalog step.
    /// </summary>
    IEnumerator FetchSetData()
    {
        Debug.Log(">PLAYFAB: FETCHING AND SETTING DATA");

        if (PlayfabDataStore.playFabReturnedDisplayName == null)
        {
            isPlayFabNextCallSuccess = false;
            isPlayFabNextCallFailed = false;

            // Random.Range with int bounds excludes the upper bound, so the suffix runs from 0 to
            // 99999998 and is zero-padded to eight digits; for example, 42 gives "Baker00000042".
            string name = GoogleManager.instance.isLoggedIn ? PlayfabDataStore.socialUserName : "Baker" + Random.Range(0, 99999999).ToString("00000000");

            Debug.Log("NAME: " + name);

            PlayfabApiCalls.instance.PlayFabUpdateUserTitleDisplayName(name);

            yield return new WaitUntil(() =>
            {
                return isPlayFabNextCallSuccess || isPlayFabNextCallFailed;
            });

            if (isPlayFabNextCallSuccess)
            {
                Debug.Log(">PLAYFAB: UpdateUserTitleDisplayName Pass");
            }
            else if (isPlayFabNextCallFailed)
            {
                Debug.Log(">PLAYFAB: UpdateUserTitleDisplayName Fail");
                Debug.Log("LOGIN ERROR CODE 8");
                MessageManager.instance.ShowMessage("UNABLE TO LOG IN - TRY AGAIN LATER");
            }
        }

        isPlayFabNextCallSuccess = false;
        isPlayFabNextCallFailed = false;

        PlayfabApiCalls.instance.PlayFabGetCatalogItems();

        yield return new WaitUntil(() =>
        {
            return isPlayFabNextCallSuccess || isPlayFabNextCallFailed;
        });

        if (isPlayFabNextCallSuccess)
        {
            Debug.Log(">PLAYFAB: Get Catalog Pass");

            isPlayFabNextCallSuccess = false;
            isPlayFabNextCallFailed = false;

            // The same local is reused for the publisher-data keys two steps later.
            List<string> keys = userDataKeys;

            PlayfabApiCalls.instance.PlayFabGetUserData(keys);

            yield return new WaitUntil(() =>
            {
                return isPlayFabNextCallSuccess || isPlayFabNextCallFailed;
            });

            if (isPlayFabNextCallSuccess)
            {
                Debug.Log(">PLAYFAB: PlayFabGetUserData Pass");

                isPlayFabNextCallSuccess = false;
                isPlayFabNextCallFailed = false;

                keys = userPublisherDataKeys;

                PlayfabApiCalls.instance.PlayFabGetUserPublisherData(keys);

                yield return new WaitUntil(() =>
                {
                    return isPlayFabNextCallSuccess || isPlayFabNextCallFailed;
                });

                if (isPlayFabNextCallSuccess)
                {
                    Debug.Log(">PLAYFAB: PlayFabGetUserPublisherData Pass");

                    // Users who are not PlayBucks users skip every publisher-data step and finish
                    // right after loading user data.
                    if (PlayfabDataStore.isPlayBucksUser == true)
                    {
                        Debug.Log(">PLAYFAB: USER IS A PLAYBUCKS USER");

                        isPlayFabNextCallSuccess = false;
                        isPlayFabNextCallFailed = false;

                        PlayfabApiCalls.instance.PlayFabGetUserPublisherDataExistsCheck();

                        yield return new WaitUntil(() =>
                        {
                            return isPlayFabNextCallSuccess || isPlayFabNextCallFailed;
                        });

                        if (isPlayFabNextCallSuccess)
                        {
                            Debug.Log(">PLAYFAB: User Publisher Data Exists Check Pass");

                            // When publisher data is missing, the first-time setup runs before the
                            // membership check; otherwise the membership check runs at once.
                            if (PlayfabDataStore.isUserPublisherDataMissing == true)
                            {
                                Debug.Log(">PLAYFAB: PUBLISHER DATA MISSING - CALL TO SET DATA");

                                isPlayFabNextCallSuccess = false;
                                isPlayFabNextCallFailed = false;

                                PlayfabApiCalls.instance.PlayFabFirstTimeUserPulibsherDataSetUpCloudScript();

                                yield return new WaitUntil(() =>
                                {
                                    return isPlayFabNextCallSuccess || isPlayFabNextCallFailed;
                                });

                                if (isPlayFabNextCallSuccess)
                                {
                                    Debug.Log(">PLAYFAB: PlayFabFirstTimeUserPulibsherDataSetUpCloudScript Pass");

                                    isPlayFabNextCallSuccess = false;
                                    isPlayFabNextCallFailed = false;

                                    PlayfabApiCalls.instance.PlayFabCheckPlayBucksMembershipStatusCloudScript();

                                    yield return new WaitUntil(() =>
                                    {
                                        return isPlayFabNextCallSuccess || isPlayFabNextCallFailed;
                                    });

                                    if (isPlayFabNextCallSuccess)
                                    {
                                        Debug.Log(">PLAYFAB: PlayFabCheckPlayBucksMembershipStatusCloudScript PASS");

                                        PlayfabDataStore.OutputData();

                                        PlayBucksUIController.instance.ToggleWelcome();

                                        if (PlayfabDataStore.isPlayBucksMember == true)
                                        {
                                            PlayfabApiCalls.instance.PlayFabMembershipGiveInGameCurrencyCloudScript();
                                        }

                                        // A fully successful login resets the counter so that a
                                        // later login starts afresh.
                                        playfabLoginAttempts = 0;
                                        isFinishedInitializingPlayFab = true;
                                    }
                                    else if (isPlayFabNextCallFailed)
                                    {
                                        Debug.Log(">PLAYFAB: PlayFabCheckPlayBucksMembershipStatusCloudScript FAIL");
                                        // A failure here restarts the whole login from the
                                        // device-ID step, which counts as a new attempt toward the
                                        // cap.
                                        StartCoroutine(PlayFabLogInProcess());
                                    }
                                }
                                else if (isPlayFabNextCallFailed)
                                {
                                    Debug.Log(">PLAYFAB: PlayFabFirstTimeUserPulibsherDataSetUpCloudScript FAIL");
                                    StartCoroutine(PlayFabLogInProcess());
                                }
                            }
                            else
                            {
                                Debug.Log(">PLAYFAB: PUBLISHER DATA EXISTS - CONTINUE");

                                isPlayFabNextCallSuccess = false;
                                isPlayFabNextCallFailed = false;

                                PlayfabApiCalls.instance.PlayFabCheckPlayBucksMembershipStatusCloudScript();

                                yield return new WaitUntil(() =>
                                {
                                    return isPlayFabNextCallSuccess || isPlayFabNextCallFailed;
                                });

                                if (isPlayFabNextCallSuccess)
                                {
                                    Debug.Log(">PLAYFAB: PlayFabCheckPlayBucksMembershipStatusCloudScript PASS");

                                    PlayfabDataStore.OutputData();

                                    PlayBucksUIController.instance.ToggleWelcome();

                                    if (PlayfabDataStore.isPlayBucksMember == true)
                                    {
                                        PlayfabApiCalls.instance.PlayFabMembershipGiveInGameCurrencyCloudScript();
                                    }

                                    playfabLoginAttempts = 0;
                                    isFinishedInitializingPlayFab = true;
                                }
                                else if (isPlayFabNextCallFailed)
                                {
                                    Debug.Log(">PLAYFAB: PlayFabCheckPlayBucksMembershipStatusCloudScript FAIL");
                                    StartCoroutine(PlayFabLogInProcess());
                                }
                            }
                        }
                        else if (isPlayFabNextCallFailed)
                        {
                            Debug.Log(">PLAYFAB: User Publisher Data Exists Check FAIL");
                            StartCoroutine(PlayFabLogInProcess());
                        }
                    }
                    else
                    {
                        Debug.Log(">PLAYFAB: USER IS NOT A PLAYBUCKS USER");

                        playfabLoginAttempts = 0;
                        isFinishedInitializingPlayFab = true;
                    }
                }
                else if (isPlayFabNextCallFailed)
                {
                    Debug.Log(">PLAYFAB: PlayFabGetUserPublisherData FAIL");
                    StartCoroutine(PlayFabLogInProcess());
                }
            }
            else if (isPlayFabNextCallFailed)
            {
                Debug.Log(">PLAYFAB: PlayFabGetUserData FAIL");
                StartCoroutine(PlayFabLogInProcess());
            }
        }
        else if (isPlayFabNextCallFailed)
        {
            Debug.Log(">PLAYFAB: Get Catalog FAIL");
            StartCoroutine(PlayFabLogInProcess());
        }
    }

    /// <summary>
    /// A failed version request ends this coroutine with no message and no retry.
    /// </summary>
    IEnumerator ContinuePlayFabLogInProcess()
    {
        isPlayFabNextCallSuccess = false;
        isPlayFabNextCallFailed = false;

        PlayfabApiCalls.instance.PlayFabGetApplicationVersionCloudScript();

        yield return new WaitUntil(() =>
        {
            return isPlayFabNextCallSuccess || isPlayFabNextCallFailed;
        });

        if (isPlayFabNextCallSuccess)
        {
            Debug.Log(">PLAYFAB: PlayFabGetApplicationVersionCloudScript Pass");

            if (Application.version != PlayfabDataStore.applicationVersion)
            {
                Debug.Log("VERSIONS NOT THE SAME");

                // The message shows both the installed version and the server's version.
                PlayBucksUIController.instance.OpenVersionCanvas("A new version is out!\n\n You are on Word Pastry v" + Application.version + "\n\nPlease visit the store to update to Word Pastry v" + PlayfabDataStore.applicationVersion);

                // This stops this chain and the connectivity watcher, so login resumes only
                // through a new PlayFabLogIn call, for example on app resume.
                StopAllCoroutines();
            }
            else
            {
                isPlayFabNextCallSuccess = false;
                isPlayFabNextCallFailed = false;

                PlayfabApiCalls.instance.PlayFabGetAccountInfo();

                yield return new WaitUntil(() =>
                {
                    return isPlayFabNextCallSuccess || isPlayFabNextCallFailed;
                });

                if (isPlayFabNextCallSuccess)
                {
                    Debug.Log(">PLAYFAB: GetAccountInfo Pass");

                    // The avatar update's outcome does not matter; both results continue to
                    // FetchSetData.
                    if (PlayfabDataStore.googleInfo != null) //If Google Info is Available from Playfab Account Info
                    {
                        Debug.Log(">PLAYFAB: Google Link Available");

                        isPlayFabNextCallSuccess = false;
                        isPlayFabNextCallFailed = false;

                        PlayfabApiCalls.instance.PlayFabUpdateAvatarUrl();

                        yield return new WaitUntil(() =>
                        {
                            return isPlayFabNextCallSuccess || isPlayFabNextCallFailed;
                        });

                        if (isPlayFabNextCallSuccess)
                        {
                            Debug.Log(">PLAYFAB: UpdateAvatarURL Pass");

                            StartCoroutine(FetchSetData());
                        }
                        else if (isPlayFabNextCallFailed)
                        {
                            Debug.Log(">PLAYFAB: UpdateAvatarURL FAIL");

                            StartCoroutine(FetchSetData());
                        }
                    }
                    else if (PlayfabDataStore.googleInfo == null) //If Google Info is Not Available from Playfab Account Info
                    {
                        Debug.Log(">PLAYFAB: Google Link Not Available");

                        if (GoogleManager.instance.isLoggedIn == true) //and player is logged in and signed in to Google Play Services
                        {
                            Debug.Log(">PLAYFAB: Google isLoggedIn is TRUE");

                            isPlayFabNextCallSuccess = false;
                            isPlayFabNextCallFailed = false;

                            // The server auth code links this PlayFab account to the signed-in
                            // Google account. The avatar is updated only after a successful link,
                            // and a failed link still continues to FetchSetData.
                            PlayfabApiCalls.instance.PlayFabLinkGoogleAccount(PlayfabDataStore.playStoreServerAuthCode);

                            yield return new WaitUntil(() =>
                            {
                                return isPlayFabNextCallSuccess || isPlayFabNextCallFailed;
                            });

                            if (isPlayFabNextCallSuccess)
                            {
                                Debug.Log(">PLAYFAB: LinkGoogleAccount Pass");

                                isPlayFabNextCallSuccess = false;
                                isPlayFabNextCallFailed = false;

                                PlayfabApiCalls.instance.PlayFabUpdateAvatarUrl();

                                yield return new WaitUntil(() =>
                                {
                                    return isPlayFabNextCallSuccess || isPlayFabNextCallFailed;
                                });

                                if (isPlayFabNextCallSuccess)
                                {
                                    Debug.Log(">PLAYFAB: UpdateAvatarURL Pass");

                                    StartCoroutine(FetchSetData());
                                }
                                else if (isPlayFabNextCallFailed)
                                {
                                    Debug.Log(">PLAYFAB: UpdateAvatarURL FAIL");

                                    StartCoroutine(FetchSetData());
                                }
                            }
                            else if (isPlayFabNextCallFailed)
                            {
                                Debug.Log(">PLAYFAB: LinkGoogleAccount Fail");
                                StartCoroutine(FetchSetData());
                            }
                        }
                        else if (GoogleManager.instance.isLoggedIn == false) //and player is not signed in to Google Play Services
                        {
                            Debug.Log(">PLAYFAB: Google isLoggedIn is FALSE");

                            StartCoroutine(FetchSetData());
                        }
                    }
                }
                else if (isPlayFabNextCallFailed)
                {
                    // A failed account-info request stops the login with a message and no retry,
                    // and the counter is not reset here.
                    Debug.Log(">PLAYFAB: GetAccountInfo Fail");
                    Debug.Log("LOGIN ERROR CODE 4");
                    MessageManager.instance.ShowMessage("UNABLE TO LOG IN - TRY AGAIN LATER");
                }
            }
        }
        yield return null;
    }

    /// <summary>
    /// Runs one login attempt and then hands off to ContinuePlayFabLogInProcess, or restarts itself
    /// on several failures. Every restart is a new coroutine, so the original caller cannot tell
    /// when it has finished.
    /// </summary>
    IEnumerator PlayFabLogInProcess()
    {
        // The first call makes this 1, and each failure that restarts adds one more; the sixth run
        // in a row is the one stopped by the cap.
        playfabLoginAttempts++;

        Debug.Log("LOGIN ATTEMPTS: " + playfabLoginAttempts);

        // Stopping all coroutines ends earlier runs, the connectivity check and this run at its
        // next yield.
        if (playfabLoginAttempts > 5)
        {
            playfabLoginAttempts = 0;
            MessageManager.instance.ShowMessage("UNABLE TO LOG IN - TRY AGAIN LATER");
            StopAllCoroutines();
        }

        string deviceID = SystemInfo.deviceUniqueIdentifier;

        Debug.Log("WAIT FOR ADVERTISING ID");

        // The login holds here until advertisingID is set, without counting as a failure.
        yield return new WaitUntil(() => { return PlayfabDataStore.advertisingID != null; });

        // This is cleared only after the wait, so a run still waiting for the advertising ID
        // leaves the previous value in place.
        isFinishedInitializingPlayFab = false;

        isPlayFabNextCallSuccess = false;
        isPlayFabNextCallFailed = false;

        // The false argument matches the log text "CREATE ACCOUNT FALSE": this first attempt uses
        // an existing device account only, and account creation comes later with true.
        PlayfabApiCalls.instance.PlayFabLoginWithAndroidDeviceID(false);

        yield return new WaitUntil(() =>
        {
            return isPlayFabNextCallSuccess || isPlayFabNextCallFailed;
        });

        if (isPlayFabNextCallSuccess)
        {
            Debug.Log(">PLAYFAB: LoginWithAndroidDeviceID 1 CREATE ACCOUNT FALSE Pass");

            isPlayFabNextCallSuccess = false;
            isPlayFabNextCallFailed = false;

            PlayfabApiCalls.instance.PlayFabGetUserTitleDataExistsCheck();

            yield return new WaitUntil(() =>
            {
                return isPlayFabNextCallSuccess || isPlayFabNextCallFailed;
            });

            if (isPlayFabNextCallSuccess)
            {
                Debug.Log(">PLAYFAB: Get User Title Data Exists Check Pass");

                if (PlayfabDataStore.isUserTitleDataMissing == true)
                {
                    Debug.Log(">PLAYFAB: TITLE DATA MISSING - CALL TO SET DATA");

                    // WaitForSecondsRealtime ignores Time.timeScale, so this pause still passes
                    // while the game is paused or slowed.
                    yield return new WaitForSecondsRealtime(0.25f);

                    isPlayFabNextCallSuccess = false;
                    isPlayFabNextCallFailed = false;

                    PlayfabApiCalls.instance.PlayFabFirstTimeDataSetUpCloudScript();

                    yield return new WaitUntil(() =>
                    {
                        return isPlayFabNextCallSuccess || isPlayFabNextCallFailed;
                    });

                    if (isPlayFabNextCallSuccess)
                    {
                        Debug.Log(">PLAYFAB: Set User Title Data Pass");

                        StartCoroutine(ContinuePlayFabLogInProcess());
                    }
                    else if (isPlayFabNextCallFailed)
                    {
                        Debug.Log(">PLAYFAB: Set User Title Data FAIL");


                        StartCoroutine(PlayFabLogInProcess());
                    }
                }
                else
                {
                    Debug.Log(">PLAYFAB: TITLE DATA EXISTS - CONTINUE LOG IN");

                    StartCoroutine(ContinuePlayFabLogInProcess());
                }
            }
            else if (isPlayFabNextCallFailed)
            {
                Debug.Log(">PLAYFAB: Get User Title Data Exists Check Fail");

                StartCoroutine(PlayFabLogInProcess());
            }
        }
        else if (isPlayFabNextCallFailed)
        {
            // When the device-ID login fails, the code tries a Google login with the server auth
            // code. After that succeeds, it links the device ID to the account that was found.
            Debug.Log(">PLAYFAB: LoginWithAndroidDeviceID 1 Fail");

            isPlayFabNextCallSuccess = false;
            isPlayFabNextCallFailed = false;

            PlayfabApiCalls.instance.PlayFabLoginWithGoogleAccount(PlayfabDataStore.playStoreServerAuthCode, false);

            yield return new WaitUntil(() =>
            {
                return isPlayFabNextCallSuccess || isPlayFabNextCallFailed;
            });

            if (isPlayFabNextCallSuccess)
            {
                Debug.Log(">PLAYFAB: LoginWithGoogleAccount Pass");

                isPlayFabNextCallSuccess = false;
                isPlayFabNextCallFailed = false;

                PlayfabApiCalls.instance.PlayFabLinkAndroidDeviceID();

                yield return new WaitUntil(() =>
                {
                    return isPlayFabNextCallSuccess || isPlayFabNextCallFailed;
                });

                if (isPlayFabNextCallSuccess)
                {
                    Debug.Log(">PLAYFAB: LinkAndroidDeviceID Pass");

                    StartCoroutine(ContinuePlayFabLogInProcess());
                }
                else if (isPlayFabNextCallFailed)
                {
                    Debug.Log(">PLAYFAB: LinkAndroidDeviceID Fail");
                    Debug.Log("LOGIN ERROR CODE 1");
                    // A failed device link ends the login with a message; it neither restarts nor
                    // resets the counter.
                    MessageManager.instance.ShowMessage("UNABLE TO LOG IN - TRY AGAIN LATER");
                }
            }
            else if (isPlayFabNextCallFailed)
            {
                // When both logins fail, a device-ID login that may create an account runs. The
                // first-time setup then always follows, with no exists-check first.
                Debug.Log(">PLAYFAB: LoginWithGoogleAccount Fail");

                isPlayFabNextCallSuccess = false;
                isPlayFabNextCallFailed = false;

                PlayfabApiCalls.instance.PlayFabLoginWithAndroidDeviceID(true);

                yield return new WaitUntil(() =>
                {
                    return isPlayFabNextCallSuccess || isPlayFabNextCallFailed;
                });

                if (isPlayFabNextCallSuccess)
                {
                    Debug.Log(">PLAYFAB: LoginWithAndroidDeviceID 2 Pass");

                    yield return new WaitForSecondsRealtime(0.25f);

                    Debug.Log("CALLING FIRST TIME SETUP CALL");

                    isPlayFabNextCallSuccess = false;
                    isPlayFabNextCallFailed = false;

                    PlayfabApiCalls.instance.PlayFabFirstTimeDataSetUpCloudScript();

                    yield return new WaitUntil(() =>
                    {
                        return isPlayFabNextCallSuccess || isPlayFabNextCallFailed;
                    });

                    if (isPlayFabNextCallSuccess)
                    {
                        StartCoroutine(ContinuePlayFabLogInProcess());
                    }
                    else if (isPlayFabNextCallFailed)
                    {
                        StartCoroutine(PlayFabLogInProcess());
                    }

                }
                else if (isPlayFabNextCallFailed)
                {
                    Debug.Log(">PLAYFAB: LoginWithAndroidDeviceID 2 Fail");

                    StartCoroutine(PlayFabLogInProcess());
                }
            }
        }

        yield return null;
    }

    /// <summary>
    /// Only members are watched, and the connectivity box opens once per outage. isMessageOpen
    /// stops it being toggled again on every poll until the connection returns, which then triggers
    /// a full login.
    /// </summary>
    IEnumerator ContinuousConnectivityCheck()
    {
        bool isMessageOpen = false;

        while (true)
        {
            if (PlayfabDataStore.isPlayBucksMember == true)
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    if (isMessageOpen == false)
                    {
                        PlayBucksUIController.instance.ToggleConnectivityBox("LOST CONNECTION");
                        isMessageOpen = true;
                    }
                }
                else
                {
                    if (isMessageOpen == true)
                    {
                        PlayBucksUIController.instance.ToggleConnectivityBox("REGAINED CONNECTION");
                        PlayFabLogIn();
                        isMessageOpen = false;
                    }
                }
            }

            // WaitForSeconds follows Time.timeScale, so polling stops while the time scale is
            // zero.
            yield return new WaitForSeconds(0.5f);
        }
    }

    #endregion

    #region PLAYBUCKS

    /// <summary>
    /// This does nothing for users who are not PlayBucks users; for users who are, the request is
    /// fired without waiting for its result.
    /// </summary>
    public void AddPlayBucks()
    {
        if (PlayfabDataStore.isPlayBucksUser == true)
        {
            PlayfabApiCalls.instance.PlayFabUpdatePlayBucksLevelComplete();
        }
    }
    #endregion
}
