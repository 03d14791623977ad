/*
 * Firebase connection settings as plain public string fields with no defaults.
 */
namespace ProjectSwing.Configuration
{
    public class FirebaseSettings
    {
        public string databaseURL;
        public string p12FileName;
        public string p12Password;
        public string serviceAccountEmail;
        public string authUserId;
        public string googleServicesFileName;
    }
}
