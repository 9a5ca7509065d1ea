// Stands in for Google Play Games plugin for Unity (GooglePlayGames, GooglePlayGames.BasicApi): a
// sign-in service whose user signs in, with a server auth code fixed for this device.
using System;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder AddOauthScope(string scope) => this;
            public Builder RequestServerAuthCode(bool forceRefresh) => this;
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance => instance ??= new PlayGamesPlatform();

        readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        public ILocalUser localUser => user;

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            instance = new PlayGamesPlatform();
        }

        /// <summary>Makes this plugin the platform behind UnityEngine.Social.</summary>
        public static PlayGamesPlatform Activate()
        {
            UnityEngine.Social.Active = Instance;
            return Instance;
        }

        /// <summary>The code a game server trades for the player's tokens; null until signed in.</summary>
        public string GetServerAuthCode()
        {
            if (!user.authenticated) return null;
            return "4/" + DeviceHash("gpg-auth-code");
        }

        internal static string DeviceHash(string purpose)
        {
            byte[] hash = System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(purpose + ":" + Environment.MachineName));
            return Convert.ToHexString(hash, 0, 16).ToLowerInvariant();
        }

        class PlayGamesLocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }
            public string id { get; private set; } = string.Empty;

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                id = "g" + DeviceHash("gpg-player-id");
                callback?.Invoke(true);
            }
        }
    }
}
