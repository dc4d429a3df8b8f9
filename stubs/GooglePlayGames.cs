// Stand-in for the Google Play Games sign-in service (not rebuilt), behind Social.localUser: nobody is
// signed in unless a test's own call signs a user in. A signed-in user has a name, an avatar URL and
// a server auth code, which the PlayFab stand-in takes for that user's Google account.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        public string userName { get; internal set; } = "";
        public string AvatarURL { get; internal set; }
        internal string serverAuthCode;

        public void Authenticate(Action<bool> callback)
        {
            callback(serverAuthCode != null);
        }
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();

        /// <summary>
        /// The Google account each server auth code was given for.
        /// </summary>
        static readonly Dictionary<string, string> accounts = new Dictionary<string, string>();
        readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        public ILocalUser localUser
        {
            get { return user; }
        }

        public static void Activate()
        {
            Social.Active = Instance;
        }

        public string GetServerAuthCode()
        {
            return user.serverAuthCode;
        }

        /// <summary>
        /// A test's own call: the device's user is signed in to this Google account.
        /// </summary>
        public static void SignIn(string userName, string serverAuthCode, string avatarUrl)
        {
            accounts[serverAuthCode] = userName;
            Instance.user.userName = userName;
            Instance.user.AvatarURL = avatarUrl;
            Instance.user.serverAuthCode = serverAuthCode;
        }

        public static void SignOut()
        {
            Instance.user.userName = "";
            Instance.user.AvatarURL = null;
            Instance.user.serverAuthCode = null;
        }

        internal static string AccountFor(string serverAuthCode)
        {
            string account = null;
            if (serverAuthCode != null)
            {
                accounts.TryGetValue(serverAuthCode, out account);
            }
            return account;
        }
    }
}
