// Stand-in for the Google Play Games plugin: sign-in and achievement progress kept in a JSON file under persistentDataPath; the UI calls log.
using System;
using System.Collections.Generic;
using System.IO;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        // Settings of the stand-in: whether a sign-in is accepted, and each achievement's step count (the console's data).
        public static bool SignInSucceeds = true;
        public static int DefaultTotalSteps = 100;
        public static readonly Dictionary<string, int> TotalSteps = new Dictionary<string, int>();

        private static PlayGamesPlatform _instance;
        private readonly PlayGamesClientConfiguration _config;
        private readonly PlayGamesLocalUser _localUser;
        private bool _authenticated;
        private State _state;

        private PlayGamesPlatform(PlayGamesClientConfiguration config)
        {
            _config = config;
            _localUser = new PlayGamesLocalUser(this);
        }

        public static bool DebugLogEnabled
        {
            get { return OurUtils.Logger.DebugLogEnabled; }
            set { OurUtils.Logger.DebugLogEnabled = value; }
        }

        public static PlayGamesPlatform Instance
        {
            get { return _instance ?? (_instance = new PlayGamesPlatform(new PlayGamesClientConfiguration.Builder().Build())); }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (_instance != null)
            {
                OurUtils.Logger.d("InitializeInstance called again: ignored");
                return;
            }
            _instance = new PlayGamesPlatform(configuration);
        }

        public static PlayGamesPlatform Activate()
        {
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return _localUser; }
        }

        public ISavedGameClient SavedGame
        {
            // This is always null in this stub, whereas the plugin gives a saved-game client.
            get { return null; }
        }

        public bool IsAuthenticated()
        {
            return _authenticated;
        }

        internal void Authenticate(Action<bool> callback, bool silent)
        {
            State state = Load();
            bool ok = _authenticated || (SignInSucceeds && (!silent || state.signedIn));
            if (ok && !_authenticated)
            {
                _authenticated = true;
                state.signedIn = true;
                state.playerId = state.playerId ?? Guid.NewGuid().ToString("N");
                Save(state);
            }
            OurUtils.Logger.d("Authenticate (silent: " + silent + "): " + ok);
            Answer(callback, ok);
        }

        public void SignOut()
        {
            _authenticated = false;
            State state = Load();
            state.signedIn = false;
            Save(state);
            OurUtils.Logger.d("Signed out");
        }

        public string GetUserId()
        {
            return _authenticated ? Load().playerId : "0";
        }

        public string GetUserDisplayName()
        {
            return _authenticated ? "Player " + Load().playerId.Substring(0, 8) : "";
        }

        public string GetIdToken()
        {
            // The token here is a made-up string, not the signed OpenID token the plugin returns.
            return _authenticated && _config.IsRequestingIdToken ? "id-token-" + Load().playerId : null;
        }

        public BasicApi.Achievement GetAchievement(string achievementId)
        {
            if (!_authenticated)
            {
                return null;
            }
            Progress progress;
            Load().achievements.TryGetValue(achievementId, out progress);
            return new BasicApi.Achievement
            {
                CurrentSteps = progress == null ? 0 : progress.steps,
                TotalSteps = Total(achievementId),
                IsUnlocked = progress != null && progress.unlocked
            };
        }

        public void UnlockAchievement(string achievementId, Action<bool> callback = null)
        {
            Change(achievementId, callback, (p, total) => p.steps = total);
        }

        public void IncrementAchievement(string achievementId, int steps, Action<bool> callback)
        {
            Change(achievementId, callback, (p, total) => p.steps += steps);
        }

        public void SetStepsAtLeast(string achievementId, int steps, Action<bool> callback)
        {
            Change(achievementId, callback, (p, total) => p.steps = Math.Max(p.steps, steps));
        }

        public void ShowAchievementsUI()
        {
            ShowUI("achievements");
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            ShowUI("leaderboard " + leaderboardId);
        }

        private void ShowUI(string what)
        {
            if (_authenticated)
            {
                Debug.Log("Play Games: showing the " + what + " UI");
            }
            else
            {
                Debug.LogWarning("Play Games: the " + what + " UI needs a signed-in user");
            }
        }

        private void Change(string id, Action<bool> callback, Action<Progress, int> change)
        {
            if (_authenticated)
            {
                State state = Load();
                Progress p;
                if (!state.achievements.TryGetValue(id, out p))
                {
                    state.achievements[id] = p = new Progress();
                }
                int total = Total(id);
                if (!p.unlocked)
                {
                    int before = p.steps;
                    change(p, total);
                    p.steps = Math.Max(0, Math.Min(p.steps, total));
                    p.unlocked = p.steps >= total;
                    if (p.steps != before || p.unlocked)
                    {
                        Save(state);
                    }
                }
                OurUtils.Logger.d("Achievement " + id + ": " + p.steps + "/" + total + (p.unlocked ? " unlocked" : ""));
            }
            Answer(callback, _authenticated);
        }

        private static int Total(string id)
        {
            int total;
            return TotalSteps.TryGetValue(id, out total) ? total : DefaultTotalSteps;
        }

        private static void Answer(Action<bool> callback, bool ok)
        {
            if (callback != null)
            {
                EngineHost.Post(() => callback(ok));
            }
        }

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "playgames.json"); }
        }

        // Read once per instance (a start of the app); every change is written back.
        private State Load()
        {
            return _state ?? (_state = File.Exists(FilePath) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(FilePath)) : new State());
        }

        private static void Save(State state)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(state, Formatting.Indented));
        }

        private class State
        {
            public bool signedIn;
            public string playerId;
            public Dictionary<string, Progress> achievements = new Dictionary<string, Progress>();
        }

        private class Progress
        {
            public int steps;
            public bool unlocked;
        }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        private readonly PlayGamesPlatform _platform;

        internal PlayGamesLocalUser(PlayGamesPlatform platform)
        {
            _platform = platform;
        }

        public void Authenticate(Action<bool> callback)
        {
            _platform.Authenticate(callback, false);
        }

        public void Authenticate(Action<bool> callback, bool silent)
        {
            _platform.Authenticate(callback, silent);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public bool IsRequestingIdToken { get; private set; }

        public class Builder
        {
            private bool _requestIdToken;

            public Builder RequestIdToken()
            {
                _requestIdToken = true;
                return this;
            }

            /// <summary>
            /// This has no effect here, unlike the plugin, where it adds the email scope to the
            /// sign-in request.
            /// </summary>
            public Builder RequestEmail()
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration { IsRequestingIdToken = _requestIdToken };
            }
        }
    }

    public class Achievement
    {
        public bool IsUnlocked { get; set; }
        public int CurrentSteps { get; set; }
        public int TotalSteps { get; set; }
    }
}

namespace GooglePlayGames.OurUtils
{
    public static class Logger
    {
        public static bool DebugLogEnabled;

        public static void d(string message)
        {
            if (DebugLogEnabled)
            {
                Debug.Log("[Play Games] " + message);
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        /// <summary>
        /// Unity's ILocalUser also extends IUserProfile and declares more members, such as
        /// authenticated and LoadFriends. Here only Authenticate is declared.
        /// </summary>
        void Authenticate(System.Action<bool> callback);
    }
}
