// Stands in for Firebase for Unity (Firebase, Firebase.Analytics): the dependency check succeeds and
// analytics takes what it is told.
using System;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public sealed class FirebaseApp
    {
        /// <summary>An already completed task answering Available.</summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void SetAnalyticsCollectionEnabled(bool enabled) { }
        public static void SetMinimumSessionDuration(TimeSpan timeSpan) { }
        public static void SetSessionTimeoutDuration(TimeSpan timeSpan) { }

        public static void LogEvent(string name, string parameterName, int parameterValue) { }
    }
}
