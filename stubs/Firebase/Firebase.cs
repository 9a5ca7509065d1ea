// Stands in for Firebase for Unity (Firebase, Firebase.Analytics): the dependency check succeeds and
// analytics keeps what it was told.
using System;
using System.Collections.Generic;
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
        public class LoggedEvent
        {
            public string Name;
            public string ParameterName;
            public object ParameterValue;
        }

        /// <summary>Every event logged, in order.</summary>
        public static List<LoggedEvent> LoggedEvents = new List<LoggedEvent>();
        public static bool AnalyticsCollectionEnabled = true;
        public static TimeSpan MinimumSessionDuration = TimeSpan.FromSeconds(10);
        public static TimeSpan SessionTimeoutDuration = TimeSpan.FromMinutes(30);

        public static void SetAnalyticsCollectionEnabled(bool enabled) => AnalyticsCollectionEnabled = enabled;
        public static void SetMinimumSessionDuration(TimeSpan timeSpan) => MinimumSessionDuration = timeSpan;
        public static void SetSessionTimeoutDuration(TimeSpan timeSpan) => SessionTimeoutDuration = timeSpan;

        public static void LogEvent(string name, string parameterName, int parameterValue)
        {
            LoggedEvents.Add(new LoggedEvent { Name = name, ParameterName = parameterName, ParameterValue = parameterValue });
        }
    }
}
