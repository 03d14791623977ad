/*
 * Exercises the Beldaria library inside the simulated Unity host: log configuration, checksum
 * files, tweens and interpolators, two game components' ping-pong animations, audio muting, easing
 * curves and observables. The logging cases load a separate copy of the game assembly, so each one
 * gets its own static Log state and data path, and they call Log by reflection while capturing the
 * console. The other cases share the process-wide Game host. They boot it, step or run it for
 * simulated time, and undo their scene, time and audio changes in finally blocks so later cases
 * start clean.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Beldaria.Audio;
using Beldaria.Files;
using Beldaria.Logging;
using Beldaria.Tweening.Tweens;
using Beldaria.Utility;
using Beldaria.Web.Observables;
using ProjectSwing.Gifts.UI;
using ProjectSwing.Player;
using RenveVex.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ProjectSwing.Tests
{
    public class BeldariaTests
    {
        // Log reads its config once per process: a fresh load of the game's assembly gives a case its own Log and Assets folder.
        static Type FreshLog(string configJson)
        {
            // A unique folder per call keeps repeated or parallel cases from reading each other's
            // logConfig.json.
            var assets = Path.Combine(Game.DataPath, "log-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(assets, "Resources"));
            // A null config leaves Resources empty, which the missing-config case depends on.
            if (configJson != null) File.WriteAllText(Path.Combine(assets, "Resources", "logConfig.json"), configJson);
            // The context is unnamed and collectible, and types loaded into it are distinct from
            // the default context's, so their static fields, Log's included, start over.
            var asm = new AssemblyLoadContext(null, true).LoadFromAssemblyPath(typeof(Log).Assembly.Location);
            // Points the fresh copy's Application at the new folder before any of its Log methods
            // run, so that copy reads the config written above.
            asm.GetType("UnityEngine.Application").GetField("dataPathValue", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, assets);
            // The returned type belongs to the fresh copy, so callers can reach it only by
            // reflection.
            return asm.GetType(typeof(Log).FullName);
        }

        /// <summary>
        /// Calls each named static Log method with "msg-" plus its name and a null second argument,
        /// and returns all console text written meanwhile.
        /// </summary>
        static string Output(Type log, params string[] calls)
        {
            var console = Console.Out;
            var captured = new StringWriter();
            Console.SetOut(captured);
            try
            {
                foreach (var call in calls) log.GetMethod(call).Invoke(null, new object[] { "msg-" + call, null });
            }
            finally
            {
                // Restored in finally so a throwing Invoke doesn't leave later tests writing into
                // this writer.
                Console.SetOut(console);
            }
            return captured.ToString();
        }

        [Fact]
        public void LogPrintsOnlyTheTagsItsConfigEnablesAndAfterOnlyJustOnlyMessages()
        {
            // Info is absent from the config yet still prints, while the disabled Debug does not.
            var log = FreshLog("{\"Debug\": false, \"Warning\": true}");
            var before = Output(log, "Info", "Debug", "Warning");
            Assert.Contains("msg-Info", before);
            Assert.DoesNotContain("msg-Debug", before);
            Assert.Contains("Warning: msg-Warning", before);

            // Once Only has been called, the log announces the switch and then drops Info and
            // Error; the Only messages appear with an [ONLY] prefix.
            var after = Output(log, "Only", "Info", "Error", "Only");
            Assert.Contains("Only showing logs with Tag Only from now.", after);
            Assert.Contains("[ONLY] msg-Only", after);
            Assert.DoesNotContain("msg-Info", after);
            Assert.DoesNotContain("msg-Error", after);
        }

        [Fact]
        public void AMissingLogConfigLogsAnErrorAndEnablesEveryTag()
        {
            var output = Output(FreshLog(null), "Debug", "Error");
            Assert.Contains("Error: Unable to find logConfig file", output);
            Assert.Contains("msg-Debug", output);
            Assert.Contains("Error: msg-Error", output);
        }

        [Fact]
        public void AChecksumFileMissingFromResourcesIsNotFound()
        {
            // An absent file surfaces as FileNotFoundException rather than
            // ChecksumFailedException.
            Assert.Throws<FileNotFoundException>(() => new ChecksumFile("no-such-config.txt", "secret", true).ReadAllText());
        }

        [Fact]
        public void TweensAndInterpolatorsReachTheirEndsUnscaledWhileTimeIsStoppedAndScaledOnesWaitForTime()
        {
            Game.Boot();
            // The test's own updater controls timeScale, and it is removed in finally so its zero
            // scale can't leak into later cases.
            var updater = D.timeManager.AddUpdater(-100);
            var ship = new GameObject("tweened");
            try
            {
                updater.timeScale = 0f;
                // One step after zeroing the scale lets the tweens below start with time already
                // stopped.
                Game.Step();
                var slow = -1f;
                // Without UsingTimeScale this tween runs on unscaled time, so it finishes within
                // the 0.6 s run even at scale 0. The scale tween and the interpolator do use the
                // time scale and stay at their starts.
                new PosTween().WithTarget(ship.transform).From(Vector3.zero).To(new Vector3(2f, 5f, 0f))
                    .WithEasing(Easing.EaseInOutSine).InDuration(0.5f).Run();
                new LocalScaleTween().WithTarget(ship.transform).From(Vector3.one).To(Vector3.one * 3f)
                    .UsingTimeScale().WithEasing(Easing.EaseOutBack).InDuration(0.5f).Run();
                CoroutineRunner.Start(new Interpolator(v => slow = v)
                {
                    start = 0.2f, end = 1f, duration = 0.5f, easingMethod = Easing.EaseOutQuart, useTimeScale = true
                }.Interpolate());

                Game.Run(0.6f);
                Assert.Equal(new Vector3(2f, 5f, 0f), ship.transform.position);
                Assert.Equal(Vector3.one, ship.transform.localScale);
                // 0.2 is the interpolator's start value, so it hasn't advanced at all.
                Assert.Equal(0.2f, slow);

                updater.timeScale = 1f;
                // With scale 1, another 0.6 s exceeds the 0.5 s durations, so the scaled tween and
                // the interpolator reach their ends.
                Game.Run(0.6f);
                Assert.Equal(Vector3.one * 3f, ship.transform.localScale);
                Assert.Equal(1f, slow);

                var arm = new GameObject("arm").transform;
                arm.SetParent(ship.transform, false);
                // The parent is turned 90°, but the tween drives only the arm's local rotation.
                // Rotating Vector3.right by 45° about z gives (cos 45°, sin 45°, 0) ≈ (0.70711,
                // 0.70711, 0) regardless of the parent.
                ship.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
                new LocalRotationTween().WithTarget(arm).From(Quaternion.identity).To(Quaternion.Euler(0f, 0f, 45f)).InDuration(0.2f).Run();
                var swing = 0f;
                // Each 0.3 s run exceeds the 0.2 s duration, so forward ends at 1 and backwards at
                // 0.
                var toggle = new BackAndForthTween(new ActionTween().WithTarget(v => swing = v).From(0f).To(1f).InDuration(0.2f));
                toggle.RunForward();
                Game.Run(0.3f);
                Assert.True(Vector3.Distance(new Vector3(0.70711f, 0.70711f, 0f), arm.localRotation * Vector3.right) < 1e-4f);
                toggle.RunBackwards();
                Game.Run(0.3f);
                Assert.Equal(0f, swing, 4);
                // Stop followed by RunForward checks that the toggle restarts and again reaches 1.
                toggle.Stop();
                toggle.RunForward();
                Game.Run(0.3f);
                Assert.Equal(1f, swing, 4);
            }
            finally
            {
                D.timeManager.RemoveUpdater(updater);
                UnityEngine.Object.Destroy(ship);
                // Unity defers Destroy to the end of a frame, so one more step lets it take effect
                // before the next case.
                Game.Step();
            }
        }

        [Fact]
        public void PingPongOnceReturnsToItsStartWhilePingPongKeepsSwinging()
        {
            Game.Boot();
            var reward = new GameObject("GiftRewardText");
            Game.Add<Text>("Amount", reward.transform);
            var pulse = reward.AddComponent<GiftRewardText>();
            var ship = Game.Add<PlayerIdle>("Player");
            try
            {
                pulse.RunAnimation(5);
                var largest = 0f;
                var shipHeights = new List<float>();
                // Over 150 frames, records the reward text's largest scale and the player's height
                // on each frame.
                for (var frame = 0; frame < 150; frame++)
                {
                    Game.Step();
                    largest = Mathf.Max(largest, reward.transform.localScale.x);
                    shipHeights.Add(ship.transform.position.y);
                }
                // The pulse peaks at 1.4 and, by the last frame, sits at 0.8.
                Assert.Equal(1.4f, largest);
                Assert.Equal(Vector3.one * 0.8f, reward.transform.localScale);

                // The idle player bobs between -0.2 and 0.2, bottoming out within the first 70
                // frames and peaking after them. The last two heights still differ, so it keeps
                // swinging.
                Assert.Equal(-0.2f, shipHeights.Take(70).Min(), 4);
                Assert.Equal(0.2f, shipHeights.Skip(70).Max(), 4);
                Assert.True(shipHeights[149] < shipHeights[148]);
            }
            finally
            {
                UnityEngine.Object.Destroy(reward);
                UnityEngine.Object.Destroy(ship.gameObject);
                Game.Step();
            }
        }

        [Fact]
        public void MutingMusicSilencesPlayingMusicOnlyAndMutingSoundEffectsTheEffectsOnly()
        {
            Game.Boot();
            // The mute flags are process-wide statics, so they are saved here and restored in
            // finally.
            bool musicWas = AudioPlayer.musicMuted, sfxWas = AudioPlayer.sfxMuted;
            AudioPlayer.SetMusicMuted(false);
            AudioPlayer.SetSfxMuted(false);
            var music = Sounds.MenuMusic.Play();
            var hum = Sounds.SaucerMoving.Play();
            try
            {
                Game.Step();
                Assert.True(music.isPlaying && hum.isPlaying);
                // Set on the handle. Unmuting below restores source.volume to this 0.5, so the
                // handle keeps its own volume apart from the muted source.
                music.volume = 0.5f;

                AudioPlayer.SetMusicMuted(true);
                Assert.Equal(0f, music.source.volume);
                // The hum is a sound effect, so muting music leaves it at full volume.
                Assert.Equal(1f, hum.source.volume);
                AudioPlayer.SetMusicMuted(false);
                Assert.Equal(0.5f, music.source.volume);

                AudioPlayer.SetSfxMuted(true);
                Assert.Equal(0f, hum.source.volume);
                Assert.Equal(0.5f, music.source.volume);
                // A sound effect started while effects are muted begins silent.
                Assert.Equal(0f, Sounds.Hint.Play().source.volume);
            }
            finally
            {
                music.Stop();
                hum.Stop();
                AudioPlayer.SetMusicMuted(musicWas);
                AudioPlayer.SetSfxMuted(sfxWas);
            }
        }

        [Fact]
        public void EveryEasingStartsAndEndsExactlyOnItsEnds()
        {
            // Collects every public static float method with three parameters from Easing and
            // Easing.EasingMethods as EasingMethod delegates.
            var curves = typeof(Easing).GetMethods().Concat(typeof(Easing.EasingMethods).GetMethods())
                .Where(m => m.IsStatic && m.ReturnType == typeof(float) && m.GetParameters().Length == 3)
                .Select(m => (Easing.EasingMethod) m.CreateDelegate(typeof(Easing.EasingMethod))).ToList();
            // Inverse builds its curve at run time, so it isn't among the reflected methods and is
            // added by hand.
            curves.Add(Easing.Inverse(Easing.EaseOutBack));
            // Guards against the reflection filter silently matching nothing.
            Assert.True(curves.Count > 20);
            foreach (var curve in curves)
            {
                // Arguments are start, end and progress. A start above the end must still give
                // exactly 0.3 at progress 0 and -7.1 at progress 1, even for overshooting curves.
                Assert.Equal(0.3f, curve(0.3f, -7.1f, 0f));
                Assert.Equal(-7.1f, curve(0.3f, -7.1f, 1f));
            }
        }

        [Fact]
        public void InterpolatorCapsALongFrameOnlyWhenAskedAndStepsStayWithinItsEnds()
        {
            float capped = 0f, free = 0f;
            // Both interpolators use the default range and easing over 2 s. A 0.5 s frame moves
            // the free one by 0.5 / 2 = 0.25. The capped one moves by MaxDeltaTime / 2, since its
            // frame time is clamped.
            CoroutineRunner.Start(new Interpolator(v => capped = v) { capDeltaTime = true, duration = 2f }.Interpolate());
            CoroutineRunner.Start(new Interpolator(v => free = v) { duration = 2f }.Interpolate());
            // The baselines are read after Start because starting may already have applied a first
            // step.
            float cappedBefore = capped, freeBefore = free;
            try
            {
                EngineHost.Step(0.5f);
                Assert.Equal(Interpolator.MaxDeltaTime / 2f, capped - cappedBefore, 4);
                Assert.Equal(0.25f, free - freeBefore, 4);
            }
            finally
            {
                // Runs both coroutines to completion so they stop writing into this case's locals.
                Game.Run(2.5f);
            }
            Assert.Equal(1f, capped);

            var zoom = 0f;
            var finished = 0;
            var zoomOut = new Interpolator(v => zoom = v)
            {
                start = 1.7f, end = 1f, duration = 0.5f, easingMethod = Easing.EaseInOutQuad, finishedAction = () => finished++
            };
            // Three 0.3 s steps total 0.9 s, past the 0.5 s duration. The value clamps at the end
            // of 1, and finishedAction fires only once.
            zoomOut.Step(0.3f);
            zoomOut.Step(0.3f);
            zoomOut.Step(0.3f);
            Assert.Equal(1f, zoom);
            Assert.Equal(1, finished);
            // A negative 2 s step drives elapsed time below zero, and the value clamps at the
            // start of 1.7.
            zoomOut.Step(-2f);
            Assert.Equal(1.7f, zoom);
        }

        [Fact]
        public void ObservableCallsBackAtOnceThenOnlyOnChanges()
        {
            var seen = new List<int>();
            var coins = new Observable<int>(3);
            coins.Subscribe(seen.Add);
            // Subscribe has already reported 3. Assigning the same 3 is no change and reports
            // nothing; only the 4 follows.
            coins.value = 3;
            coins.value = 4;
            Assert.Equal(new[] { 3, 4 }, seen);
            Assert.Equal(4, coins.value);
        }
    }
}
