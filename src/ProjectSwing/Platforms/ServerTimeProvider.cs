using System;
using System.Net.Http;
using System.Threading.Tasks;
using Beldaria.Logging;
using Beldaria.Utility;
using UnityEngine;

namespace ProjectSwing.Platforms
{
    // Server time from a time server's Date header, in the device's zone as DateTime.Now is, advanced by real time; the first server that answers wins.
    public class ServerTimeProvider
    {
        private const float RETRY_SECONDS = 30f;

        // The time servers in order of preference; set before the provider is created.
        public static string[] timeServerUrls = { "http://localhost:8080/", "http://localhost:8081/" };

        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        private DateTime? _retrievedTime;
        private float _retrievedAtRealtime;

        // Previous and new time; the new one is null when no server answered.
        public event Action<DateTime?, DateTime?> retrievedServerTime;

        public event Action<string> usedFallbackServer;

        public DateTime? currentServerTime =>
            _retrievedTime?.AddSeconds(Time.realtimeSinceStartup - _retrievedAtRealtime);

        public ServerTimeProvider()
        {
            RetrieveServerTime();
        }

        private void RetrieveServerTime()
        {
            var urls = timeServerUrls;
            Task.Run(() => FetchTime(urls)).ContinueWith(task =>
            {
                var result = task.Result;
                D.mainThreadDispatcher.Enqueue(() => OnFetched(result.time, result.urlIndex, urls));
            });
        }

        private static async Task<(DateTime? time, int urlIndex)> FetchTime(string[] urls)
        {
            for (int i = 0; i < urls.Length; i++)
            {
                try
                {
                    using (var request = new HttpRequestMessage(HttpMethod.Head, urls[i]))
                    using (var response = await Client.SendAsync(request).ConfigureAwait(false))
                    {
                        if (response.Headers.Date.HasValue)
                        {
                            return (response.Headers.Date.Value.LocalDateTime, i);
                        }
                    }
                }
                catch (Exception)
                {
                    // This server is down or unreachable: try the next one.
                }
            }
            return (null, -1);
        }

        private void OnFetched(DateTime? time, int urlIndex, string[] urls)
        {
            var previous = currentServerTime;
            if (time.HasValue)
            {
                _retrievedTime = time;
                _retrievedAtRealtime = Time.realtimeSinceStartup;
                Log.Info("Retrieved server time " + time.Value.ToString("s") + " from " + urls[urlIndex]);
                if (urlIndex > 0)
                {
                    usedFallbackServer.SafeInvoke(urls[urlIndex]);
                }
            }
            else
            {
                Log.Warning("Could not retrieve server time from any time server, retrying in " + RETRY_SECONDS + " s");
                CoroutineRunner.RunAfter(RetrieveServerTime, RETRY_SECONDS);
            }
            retrievedServerTime.SafeInvoke(previous, time);
        }
    }
}
