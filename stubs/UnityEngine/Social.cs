// Stands in for the Unity engine's social API (UnityEngine.Social, UnityEngine.SocialPlatforms).
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string id { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }

    /// <summary>The engine's default platform: its local user signs in with an id of this device.</summary>
    public class Local : ISocialPlatform
    {
        readonly LocalUser user = new LocalUser();
        public ILocalUser localUser => user;

        class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }
            public string id { get; private set; } = "0";

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                id = ((uint)Environment.MachineName.GetHashCode()).ToString();
                callback?.Invoke(true);
            }
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        static ISocialPlatform active;

        /// <summary>The platform in use; a plugin (e.g. PlayGamesPlatform.Activate) sets it.</summary>
        public static ISocialPlatform Active
        {
            get { return active ??= new Local(); }
            set { active = value; }
        }

        public static ILocalUser localUser => Active.localUser;
    }
}
