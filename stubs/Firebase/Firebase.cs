// Stands in for Firebase: the app, Auth's anonymous sign-in, Analytics (prints its events), the editor's database URL (only recorded)
// and the task extension that continues on the main thread, here the frame loop. No network.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    /// <summary>
    /// Holds only two statuses, where Firebase's own enum has several more Unavailable values.
    /// </summary>
    public enum DependencyStatus
    {
        Available,
        UnavailableOther
    }

    public class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();
        internal string databaseUrl;
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string url)
        {
            app.databaseUrl = url;
        }
    }
}

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        public static Task ContinueWithOnMainThread(this Task task, Action<Task> continuation)
        {
            return task.ContinueWith(continuation, Engine._scheduler);
        }

        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            return task.ContinueWith(continuation, Engine._scheduler);
        }
    }
}

namespace Firebase.Auth
{
    public class FirebaseUser
    {
        public string UserId { get; internal set; }
    }

    public class FirebaseAuth
    {
        public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();
        public FirebaseUser CurrentUser { get; private set; }

        /// <summary>
        /// Returns an already completed task, and each call makes a new random UserId; Firebase's
        /// sign-in completes asynchronously over the network.
        /// </summary>
        public Task<FirebaseUser> SignInAnonymouslyAsync()
        {
            CurrentUser = new FirebaseUser { UserId = Guid.NewGuid().ToString() };
            return Task.FromResult(CurrentUser);
        }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public const string EventAppOpen = "app_open";

        public static void LogEvent(string name)
        {
            Debug.Log("Firebase Analytics: " + name);
        }

        public static void LogEvent(string name, string parameterName, int parameterValue)
        {
            Debug.Log("Firebase Analytics: " + name + " " + parameterName + "=" + parameterValue);
        }
    }
}
