// Stand-in for Firebase.App and Firebase.Unity.Editor: the app singleton, the dependency check and the editor's database URL and user id.
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available
    }

    public class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();

        internal string databaseUrl;
        internal string authUserId;

        /// <summary>
        /// This stub always completes at once with Available. Firebase checks Google Play services
        /// first, and on Android may fix them.
        /// </summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string url) { app.databaseUrl = url; }
        public static void SetEditorP12FileName(this FirebaseApp app, string fileName) { }
        public static void SetEditorServiceAccountEmail(this FirebaseApp app, string email) { }
        public static void SetEditorP12Password(this FirebaseApp app, string password) { }
        public static void SetEditorAuthUserId(this FirebaseApp app, string userId) { app.authUserId = userId; }
        public static string GetEditorAuthUserId(this FirebaseApp app) { return app.authUserId; }
    }
}
