// Stands in for the Facebook SDK for Unity (Facebook.Unity): a sign-in service whose user signs
// in, with an access token made from this device.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result);

    public interface ILoginResult
    {
        /// <summary>null when the login succeeded.</summary>
        string Error { get; }
        string RawResult { get; }
    }

    public class AccessToken
    {
        /// <summary>The token of the signed-in user; null until a login succeeds.</summary>
        public static AccessToken CurrentAccessToken { get; private set; }

        public string TokenString { get; }

        internal AccessToken(string tokenString)
        {
            TokenString = tokenString;
        }

        internal static void SetCurrent(AccessToken token) => CurrentAccessToken = token;
    }

    class LoginResult : ILoginResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var token = new AccessToken("EAA" + DeviceId("fb-token"));
            AccessToken.SetCurrent(token);
            callback?.Invoke(new LoginResult
            {
                RawResult = "{\"access_token\":\"" + token.TokenString + "\",\"user_id\":\"" + DeviceId("fb-user") + "\"}"
            });
        }

        /// <summary>A hex string fixed for this device and purpose.</summary>
        static string DeviceId(string purpose)
        {
            byte[] hash = System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(purpose + ":" + Environment.MachineName));
            return Convert.ToHexString(hash, 0, 16).ToLowerInvariant();
        }
    }
}
