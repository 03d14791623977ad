// Stand-in for Firebase.App and Firebase.Unity.Editor: the app singleton, the dependency check and the stored editor settings.
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableDisabled,
        UnavailableInvalid,
        UnavilableMissing,
        UnavailablePermission,
        UnavailableUpdaterequired,
        UnavailableUpdating,
        UnavailableOther
    }

    public class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();

        internal string databaseUrl;
        internal string p12FileName;
        internal string serviceAccountEmail;
        internal string p12Password;
        internal string authUserId;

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
        public static void SetEditorP12FileName(this FirebaseApp app, string fileName) { app.p12FileName = fileName; }
        public static void SetEditorServiceAccountEmail(this FirebaseApp app, string email) { app.serviceAccountEmail = email; }
        public static void SetEditorP12Password(this FirebaseApp app, string password) { app.p12Password = password; }
        public static void SetEditorAuthUserId(this FirebaseApp app, string userId) { app.authUserId = userId; }
        public static string GetEditorAuthUserId(this FirebaseApp app) { return app.authUserId; }
    }
}
