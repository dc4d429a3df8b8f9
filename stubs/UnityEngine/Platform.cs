// Stand-in for the Unity engine's device and platform services (not rebuilt): the log, PlayerPrefs in
// memory, the application's version and network state and the device's ids (settable by the host),
// Random, and Social, whose active platform the sign-in stand-in sets.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public class Logger
    {
        public bool logEnabled = true;
    }

    public static class Debug
    {
        public static readonly Logger unityLogger = new Logger();

        public static void Log(object message)
        {
            if (unityLogger.logEnabled)
            {
                Console.WriteLine(message);
            }
        }

        public static void LogError(object message)
        {
            if (unityLogger.logEnabled)
            {
                Console.Error.WriteLine(message);
            }
        }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out object value) && value is int number ? number : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out object value) && value is string text ? text : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static void DeleteAll()
        {
            values.Clear();
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static string version = "1.0";
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        /// <summary>
        /// Answers the device's advertising id on the next frame.
        /// </summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            // This always answers, and always returns true; Unity returns false on platforms
            // without advertising ids.
            Engine.Run(null, AnswerAdvertisingIdentifier(delegateMethod));
            return true;
        }

        static IEnumerator AnswerAdvertisingIdentifier(AdvertisingIdentifierCallback delegateMethod)
        {
            yield return null;
            // Tracking is always reported as enabled and the error as empty, where Unity passes on
            // what the device reports.
            delegateMethod(SystemInfo.advertisingIdentifier, true, "");
        }
    }

    /// <summary>
    /// The device: its own id and, apart from it as on a phone, its advertising id.
    /// </summary>
    public static class SystemInfo
    {
        /// <summary>
        /// Each process draws fresh ids unless the host sets them, whereas Unity reads ids that
        /// stay fixed for the device.
        /// </summary>
        public static string deviceUniqueIdentifier = Guid.NewGuid().ToString("N");
        public static string advertisingIdentifier = Guid.NewGuid().ToString();
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int min, int max)
        {
            // System.Random.Next throws when min is above max, but Unity's Random.Range does not
            // throw.
            return random.Next(min, max);
        }
    }

    public static class Social
    {
        public static ISocialPlatform Active;

        public static ILocalUser localUser
        {
            // This throws NullReferenceException until something sets Active, whereas Unity
            // creates a default platform on first use.
            get { return Active.localUser; }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string userName { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }
}
