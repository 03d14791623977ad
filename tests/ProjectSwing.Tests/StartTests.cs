/*
 * Tests that boot the game through Game.Boot and advance it frame by frame with Game.Step and
 * Game.Run. They check the services exposed by D, the game state and time scale, the
 * ServerTimeProvider against local HTTP time servers, and the hook order of
 * DependentMonoBehaviour. The booted services and LocalSettings are static and shared by every
 * test. Tests that change them save the old values first and put them back in finally. Restart
 * returns the round to NotStarted so the next test starts from the same state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Beldaria.Audio;
using ProjectSwing.Initialization;
using ProjectSwing.Platforms;
using ProjectSwing.GameEvents;
using ProjectSwing.Player;
using ProjectSwing.Segments;
using ProjectSwing.Settings;
using ProjectSwing.TimeScaleManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static ProjectSwing.GameStateManager.GameState;

namespace ProjectSwing.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Reads every public static non-bool property of D. Two arrays taken before and after a
        /// scene reload are compared element by element, so a service replaced during the reload
        /// fails the check.
        /// </summary>
        static object[] Services() =>
            typeof(D).GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => p.PropertyType != typeof(bool)).Select(p => p.GetValue(null)).ToArray();

        /// <summary>
        /// Reads a private instance delegate field by name and returns its invocation list, or an
        /// empty array when the field is null. Tests use it to count subscriptions.
        /// </summary>
        static Delegate[] Handlers(object owner, string e) =>
            ((Delegate)owner.GetType().GetField(e, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner))?.GetInvocationList() ?? new Delegate[0];

        static int AnalyticsLines(string name)
        {
            // Counts log lines containing the exact JSON fragment "name":"<name>". A missing file
            // counts as 0, so a before/after difference measures only the events logged in
            // between.
            var path = Path.Combine(Application.persistentDataPath, "analytics.log");
            return File.Exists(path) ? File.ReadAllLines(path).Count(l => l.Contains("\"name\":\"" + name + "\"")) : 0;
        }

        // A new round as a restart raises it; with the tutorial done, input only starts play.
        static void Restart(bool completedTutorial)
        {
            // Set before the events are raised so that the new round sees the flag.
            LocalSettings.completedTutorial = completedTutorial;
            D.gameEvents.InvokeAboutToStartNewRound();
            D.gameEvents.InvokeLoadedGameScene();
            Game.Run(1.5f);
            Assert.Equal(NotStarted, D.gameState.currentState);
        }

        [Fact]
        public void BootSetsEveryServiceAndASceneLoadRepeatsNoRegistration()
        {
            Game.Boot();
            var services = Services();
            Assert.All(services, Assert.NotNull);
            // Expected 30 with battery saving on, otherwise 60.
            Assert.Equal(LocalSettings.batterySavingEnabled ? 30 : 60, Application.targetFrameRate);
            // Saved here and restored in finally so that later tests see the settings as they
            // were.
            var (music, sfx, battery) = (LocalSettings.musicMuted, LocalSettings.sfxMuted, LocalSettings.batterySavingEnabled);
            // A private static method called through reflection to push LocalSettings into
            // AudioPlayer and the frame rate without booting again.
            var apply = typeof(DInitializer).GetMethod("ApplyLocalSettings", BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                (LocalSettings.musicMuted, LocalSettings.sfxMuted, LocalSettings.batterySavingEnabled) = (true, false, !battery);
                apply.Invoke(null, null);
                Assert.True(AudioPlayer.musicMuted && !AudioPlayer.sfxMuted);
                Assert.Equal(battery ? 60 : 30, Application.targetFrameRate);
                (LocalSettings.musicMuted, LocalSettings.sfxMuted) = (false, true);
                apply.Invoke(null, null);
                Assert.True(!AudioPlayer.musicMuted && AudioPlayer.sfxMuted);
            }
            finally
            {
                (LocalSettings.musicMuted, LocalSettings.sfxMuted, LocalSettings.batterySavingEnabled) = (music, sfx, battery);
                apply.Invoke(null, null);
            }
            // Waits at most 300 frames for Firebase to initialize and stops early once it has;
            // nothing is asserted if it never does.
            for (int i = 0; i < 300 && !D.firebaseWrapper.initializedObservable.value; i++) Game.Step();

            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            Game.Step(3);

            // After the reload the test expects the same service objects, a single DInitializer,
            // and exactly one handler per listener, so a second scene load must not subscribe
            // again.
            Assert.Equal(services, Services());
            Assert.Single(UnityEngine.Object.FindObjectsOfType<DInitializer>());
            Assert.Equal(1, Handlers(D.gameEvents, "segmentSpawned").Count(h => h.Method.DeclaringType == typeof(SpikeRemover)));
            Assert.Equal(1, Handlers(D.facebookLoginService, "loginStatusChanged").Count(h => h.Target is SecretProductUnlocker));
            // One paused event must add exactly one analytics line.
            var paused = AnalyticsLines("flow_game_paused");
            D.gameEvents.InvokeGamePaused();
            Assert.Equal(paused + 1, AnalyticsLines("flow_game_paused"));
        }

        [Fact]
        public void GameStateWaitsForInputPausesOnlyWhilePlayingAndEndsWhenAllLivesAreLost()
        {
            Game.Boot();
            // Restored by Restart(completed) in finally.
            var completed = LocalSettings.completedTutorial;
            Restart(true);
            // Needed so that a key press can start play.
            var input = Game.Add<PlayerInput>("PlayerInput").gameObject;
            try
            {
                Game.Step(2);
                // Before play starts, time is frozen and a pause request is ignored.
                Assert.Equal(0f, Time.timeScale);
                D.gameState.PauseGame();
                Assert.Equal(NotStarted, D.gameState.currentState);

                // The state changes on the same call; the time scale of 1 is seen only after the
                // next step.
                EngineHost.PressKey(KeyCode.Space, Game.Frame);
                Assert.Equal(Playing, D.gameState.currentState);
                Game.Step();
                Assert.Equal(1f, Time.timeScale);

                D.gameState.PauseGame();
                Game.Step(2);
                Assert.Equal(Paused, D.gameState.currentState);
                Assert.Equal(0f, Time.timeScale);
                D.gameState.UnpauseGame();
                Assert.Equal(Playing, D.gameState.currentState);

                // A single spike death in this round is expected to end the game, and Over then
                // ignores pause requests.
                D.gameEvents.InvokePlayerLostALife(DeathSource.Spikes);
                Assert.Equal(Over, D.gameState.currentState);
                D.gameState.PauseGame();
                Assert.Equal(Over, D.gameState.currentState);
            }
            finally
            {
                UnityEngine.Object.Destroy(input);
                Restart(completed);
            }
        }

        [Fact]
        public void TimeManagerLetsTheLowestActivePriorityWinAndSlowMotionEasesBack()
        {
            Game.Boot();
            var completed = LocalSettings.completedTutorial;
            Restart(true);
            var updaters = new List<TimeManager.TimeUpdater>();
            // Records every updater it creates so that finally can remove each one even when an
            // assertion fails.
            TimeManager.TimeUpdater Add(int priority, float scale)
            {
                var u = D.timeManager.AddUpdater(priority);
                u.timeScale = scale;
                updaters.Add(u);
                return u;
            }
            var fish = new GameObject("Fish").AddComponent<FishIdle>();
            try
            {
                Game.Run(0.5f);
                Assert.Equal(0f, Time.timeScale);
                // The fish has moved from the origin while the time scale is 0.
                Assert.NotEqual(Vector3.zero, fish.transform.localPosition);
                D.gameEvents.InvokePlayerInputHappened();
                // Both updaters share a priority; the one added first (0.8) is expected to win,
                // and it also overrides the slow motion triggered next.
                var tutorial = Add(TimeManager.TUTORIAL_TIME_PRIORITY, 0.8f);
                Add(TimeManager.TUTORIAL_TIME_PRIORITY, 0.3f);
                D.slowMotion.TriggerSlowMotion();
                Game.Step(2);
                Assert.Equal(0.8f, Time.timeScale);
                // GamebasedTime reports the scaled frame delta.
                Assert.Equal(Time.deltaTime, GamebasedTime.GetDeltaTime());

                // Deactivating the first updater hands control to the second, at 0.3.
                tutorial.isActive = false;
                Game.Step();
                Assert.Equal(0.3f, Time.timeScale);
                // With both removed only slow motion remains: it starts between 0.1 and 0.5, is
                // higher but below 0.99 after 0.5 s, and is back at exactly 1 after 0.6 s more.
                updaters.ForEach(u => D.timeManager.RemoveUpdater(u));
                Game.Step();
                var slow = Time.timeScale;
                Assert.InRange(slow, 0.1f, 0.5f);
                Game.Run(0.5f);
                Assert.InRange(Time.timeScale, slow + 0.01f, 0.99f);
                Game.Run(0.6f);
                Assert.Equal(1f, Time.timeScale);

                // Pausing overrides slow motion and brings the time scale to 0.
                D.slowMotion.TriggerSlowMotion();
                D.gameState.PauseGame();
                Game.Step(2);
                Assert.Equal(0f, Time.timeScale);
            }
            finally
            {
                UnityEngine.Object.Destroy(fish.gameObject);
                updaters.ForEach(u => D.timeManager.RemoveUpdater(u));
                Restart(completed);
            }
        }

        /// <summary>
        /// At most 400 frames with a 5 ms sleep each, giving background requests real time to
        /// finish. It returns quietly on timeout and leaves the next assertion to fail.
        /// </summary>
        static void StepUntil(Func<bool> done)
        {
            for (int i = 0; i < 400 && !done(); i++)
            {
                Game.Step();
                Thread.Sleep(5);
            }
        }

        [Fact]
        public void ServerTimeComesFromTheFirstServerUpAndAdvancesWithRealTime()
        {
            Game.Boot();
            var urls = ServerTimeProvider.timeServerUrls;
            // Only the first URL gets a listener; nothing answers on the second.
            string up = Game.FreeUrl(), down = Game.FreeUrl();
            var server = Game.TimeServer(up, () => DateTime.UtcNow);
            try
            {
                ServerTimeProvider.timeServerUrls = new[] { up, down };
                var first = new ServerTimeProvider();
                string fallback = null;
                first.usedFallbackServer += u => fallback = u;
                StepUntil(() => first.currentServerTime != null);
                Assert.Null(fallback);
                // Compared with local time although the server answers in UTC, so the provider is
                // expected to expose local time.
                Assert.InRange(first.currentServerTime.Value, DateTime.Now.AddSeconds(-5), DateTime.Now.AddSeconds(5));

                ServerTimeProvider.timeServerUrls = new[] { down, up };
                var second = new ServerTimeProvider();
                // previous starts non-null so that Assert.Null proves the handler ran and reported
                // no earlier time.
                DateTime? previous = DateTime.MaxValue, received = null;
                second.usedFallbackServer += u => fallback = u;
                second.retrievedServerTime += (p, n) => { previous = p; received = n; };
                StepUntil(() => received != null);
                // The first URL is down, so the fallback event names the second URL, which
                // answered.
                Assert.Equal(up, fallback);
                Assert.Null(previous);
                Assert.Equal(received, second.currentServerTime);
                Game.Run(10);
                // Ten seconds of game run must advance the stored time by 10 s, within 0.1 s.
                Assert.InRange((second.currentServerTime.Value - received.Value).TotalSeconds, 9.9, 10.1);
            }
            finally
            {
                ServerTimeProvider.timeServerUrls = urls;
                server.Stop();
            }
        }

        [Fact]
        public void ServerTimeReportsNoTimeWhenAllServersAreDownAndRetriesLater()
        {
            Game.Boot();
            var urls = ServerTimeProvider.timeServerUrls;
            string later = Game.FreeUrl();
            HttpListener server = null;
            try
            {
                // Neither URL has a listener yet, so a single null answer is expected.
                ServerTimeProvider.timeServerUrls = new[] { Game.FreeUrl(), later };
                var provider = new ServerTimeProvider();
                var answers = new List<DateTime?>();
                provider.retrievedServerTime += (p, n) => answers.Add(n);
                StepUntil(() => answers.Count > 0);
                Assert.Equal(new DateTime?[] { null }, answers);
                Assert.Null(provider.currentServerTime);

                server = Game.TimeServer(later, () => DateTime.UtcNow);
                // No retry is expected within 29 s; after 1.1 s more (30.1 s in total) a retry
                // reaches the new server.
                Game.Run(29);
                Assert.Single(answers);
                Game.Run(1.1f);
                StepUntil(() => answers.Count > 1);
                Assert.NotNull(answers[1]);
                Assert.NotNull(provider.currentServerTime);
            }
            finally
            {
                ServerTimeProvider.timeServerUrls = urls;
                server?.Stop();
            }
        }

        /// <summary>
        /// Records each hook name in the order the base class calls it.
        /// </summary>
        class HookProbe : DependentMonoBehaviour
        {
            public readonly List<string> calls = new List<string>();
            protected override void NormalAwake() => calls.Add("NormalAwake");
            protected override void DelayedAwake() => calls.Add("DelayedAwake");
            protected override void DelayedStart() => calls.Add("DelayedStart");
            protected override void DelayedUpdate() => calls.Add("DelayedUpdate");
            protected override void DelayedLateUpdate() => calls.Add("DelayedLateUpdate");
            protected override void NormalOnEnable() => calls.Add("NormalOnEnable");
            protected override void DelayedOnEnable() => calls.Add("DelayedOnEnable");
            protected override void NormalOnDestroy() => calls.Add("NormalOnDestroy");
            protected override void OnDestroyedAfterAwake() => calls.Add("OnDestroyedAfterAwake");
        }

        [Fact]
        public void DependentHooksRunInUnityOrderAfterInitAndNeverBeforeTheObjectWakes()
        {
            Game.Boot();
            var ran = new List<int>();
            // Once booted, the callback runs at once rather than being queued.
            D.InvokeWhenInitialized(() => ran.Add(1));
            Assert.Equal(new[] { 1 }, ran);

            var go = new GameObject("Probe");
            // Created inactive so that no hook runs until activation.
            go.SetActive(false);
            var probe = go.AddComponent<HookProbe>();
            Game.Step();
            Assert.Empty(probe.calls);

            go.SetActive(true);
            // On activation, the awake pair runs before the enable pair, and Normal comes before
            // Delayed in each pair.
            Assert.Equal(new[] { "NormalAwake", "DelayedAwake", "NormalOnEnable", "DelayedOnEnable" }, probe.calls);
            probe.calls.Clear();
            Game.Step();
            Assert.Equal(new[] { "DelayedStart", "DelayedUpdate", "DelayedLateUpdate" }, probe.calls);

            probe.calls.Clear();
            go.SetActive(false);
            Game.Step();
            go.SetActive(true);
            // Re-enabling repeats only the enable hooks; awake does not run again.
            Assert.Equal(new[] { "NormalOnEnable", "DelayedOnEnable" }, probe.calls);

            probe.calls.Clear();
            UnityEngine.Object.Destroy(go);
            Game.Step();
            // Update hooks from the destroy frame are filtered out; OnDestroyedAfterAwake must
            // come before NormalOnDestroy.
            Assert.Equal(new[] { "OnDestroyedAfterAwake", "NormalOnDestroy" }, probe.calls.Where(c => !c.StartsWith("DelayedUpdate") && !c.StartsWith("DelayedLate")));
        }
    }
}
