/*
 * Logs a "fallback_time_server_used" analytics event, with the server string as its "url"
 * parameter, each time the server time provider raises usedFallbackServer. The constructor hands
 * the subscription to D.InvokeWhenInitialized.
 */
using Firebase.Analytics;
using ProjectSwing.Initialization;

namespace ProjectSwing.Analytics
{
    public class MiscEvents
    {
        public MiscEvents()
        {
            D.InvokeWhenInitialized(Subscribe);
        }

        private void Subscribe()
        {
            D.serverTimeProvider.usedFallbackServer += server =>
            {
                SendEvent("fallback_time_server_used", server);
            };
        }

        private void SendEvent(string eventName, string server)
        {
            AnalyticsWrapper.LogEvent(eventName,
                new Parameter("url", server));
        }
    }
}
