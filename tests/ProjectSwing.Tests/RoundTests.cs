/*
 * Plays rounds of the game end to end as xunit facts: the segment order from the provider,
 * spawning and culling of segments as the camera moves, scoring on the way up, score markers,
 * pickups reaching the player's collector, input that starts and pauses a round, and rope
 * attachment. A module initializer registers three segment scenes by name before any test runs,
 * and each scene is built from name, difficulty and coin tuples. Every fact calls Game.Boot,
 * builds its objects through the helpers below, and advances time with Game.Step or Game.Run.
 * Shared state, such as the tutorial flag, the saved highscore and event handlers, is captured
 * first and put back in finally blocks or in Round.Dispose.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using ProjectSwing.Pickups;
using ProjectSwing.Player;
using ProjectSwing.Segments;
using ProjectSwing.Settings;
using UnityEngine;
using Xunit;
using static ProjectSwing.GameStateManager.GameState;
using Object = UnityEngine.Object;

namespace ProjectSwing.Tests
{
    public class RoundTests
    {
        /// <summary>
        /// Every test segment is 30 units tall, so the segment at index k sits at y = k * 30
        /// (checked in the spawner test), and moving to i * Height + 1 puts the player just above
        /// the bottom of segment i.
        /// </summary>
        const float Height = 30f;
        /// <summary>
        /// Used both to name the reward scene's segments and to leave reward segments out of the
        /// no-repeat check in the first test.
        /// </summary>
        static readonly string[] Rewards = { "Treasure", "Hoard" };

        // The three segment scenes, as the game's build would hold them; the provider loads them at boot.
        [ModuleInitializer]
        internal static void SupplySegmentScenes()
        {
            // Each tuple is (name, difficulty, coins), and the three keys are the scene names the
            // provider asks for.
            EngineHost.SceneContent["FirstSegment"] = () => SegmentScene(("First", 1, 1));
            // All six main segments have difficulty 2 or 3, so Pay gives each of them 140 or 180.
            EngineHost.SceneContent["MainSegments"] = () => SegmentScene(("Arch", 2, 2), ("Zig", 2, 1), ("Hook", 2, 3), ("Wall", 3, 2), ("Drop", 3, 1), ("Gap", 3, 2));
            EngineHost.SceneContent["RewardSegments"] = () => SegmentScene((Rewards[0], 2, 6), (Rewards[1], 3, 8));
        }

        /// <summary>
        /// Builds every segment under a shared "Segments" root with one connection point at (4,
        /// 15), a column of coins on the left, one Spike and one gift at (4, 25). For example, 3
        /// coins are placed at y 3, 6 and 9.
        /// </summary>
        static void SegmentScene(params (string name, int difficulty, int coins)[] segments)
        {
            var root = new GameObject("Segments").transform;
            foreach (var (name, difficulty, coins) in segments)
            {
                var segment = Game.Add<Segment>(name, root);
                segment.difficultyScore = difficulty;
                segment.height = Height;
                Game.Add<ConnectionPoint>("Point", segment.transform).transform.localPosition = new Vector3(4, 15, 0);
                for (int i = 0; i < coins; i++) Coin(new Vector3(-4, 3 + 3 * i, 0), segment.transform);
                Game.Add<BoxCollider2D>("Spikes", segment.transform).gameObject.AddComponent<Spike>();
                Pickup<GiftPickup>(new Vector3(4, 25, 0), segment.transform);
            }
        }

        /// <summary>
        /// Places a free coin in the scene when no parent is given, as the pickup tests do.
        /// </summary>
        static CoinPickup Coin(Vector3 at, Transform parent = null) => Pickup<CoinPickup>(at, parent);

        /// <summary>
        /// Gives each pickup a CircleCollider2D named after its component type, which lets Touch
        /// find a Collider2D on it. With a null parent, the local position is also the world
        /// position.
        /// </summary>
        static T Pickup<T>(Vector3 at, Transform parent = null) where T : Component
        {
            var pickup = Game.Add<CircleCollider2D>(typeof(T).Name, parent);
            pickup.transform.localPosition = at;
            return pickup.gameObject.AddComponent<T>();
        }

        /// <summary>
        /// Delivers the trigger message straight to the collector's object. The step that follows
        /// lets Unity's deferred Destroy take effect, so a collected pickup then compares equal to
        /// null.
        /// </summary>
        static void Touch(Collector collector, Component pickup)
        {
            EngineHost.SendTrigger("OnTriggerEnter2D", collector.gameObject, pickup.GetComponent<Collider2D>());
            Game.Step();
        }

        /// <summary>
        /// Matches public and non-public instance fields. A misspelled name makes GetField return
        /// null, and SetValue then throws.
        /// </summary>
        static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

        /// <summary>
        /// Only non-public fields are found here, so it reads private serialized references such as
        /// the score markers.
        /// </summary>
        static T Get<T>(object target, string field) =>
            (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

        /// <summary>
        /// The flag is written before the events are raised, so anything that reads it while
        /// handling them sees the new value. The 1.5 seconds of run time then let the new round
        /// settle before a test continues.
        /// </summary>
        static void Restart(bool completedTutorial)
        {
            LocalSettings.completedTutorial = completedTutorial;
            D.gameEvents.InvokeAboutToStartNewRound();
            D.gameEvents.InvokeLoadedGameScene();
            Game.Run(1.5f);
        }

        // The player as the game scene holds it: the ship with its parts, its rope, and the full-screen touch area.
        static (PlayerMain player, PlayerInput input, Collector collector) BuildPlayer(Vector3 at)
        {
            // The touch area is a separate root object and not a child of the player.
            var input = Game.Add<PlayerInput>("TouchArea");
            var go = new GameObject("Player");
            // The object stays inactive while parts are added and wired through reflection. Unity
            // delays Awake and OnEnable until activation, so they run only after every private
            // reference is set.
            go.SetActive(false);
            go.transform.position = at;
            go.AddComponent<Rigidbody2D>();
            go.AddComponent<CircleCollider2D>();
            go.AddComponent<PlayerPhysicsTracker>();
            var trail = Game.Add<PlayerTrail>("Trail", go.transform);
            // The trail reaches its default TrailRenderer through a private field, and Set fills
            // that field before the object is activated.
            Set(trail, "_defaultTrail", Game.Add<TrailRenderer>("DefaultTrail", trail.transform).gameObject);
            Set(Game.Add<PlayerVisuals>("Visuals", go.transform), "_trail", trail);
            // The returned collector is this child trigger, which Touch sends pickup messages to.
            var collector = Game.Add<CircleCollider2D>("Collector", go.transform).gameObject.AddComponent<Collector>();
            Set(go.AddComponent<PlayerExplosion>(), "_explodeParticles", Game.Add<ParticleSystem>("ExplosionParticles", go.transform));

            var ropeGo = new GameObject("Rope");
            ropeGo.SetActive(false);
            // The rope body is kinematic because it later becomes the connectedBody of the
            // player's HingeJoint2D, as the rope test checks.
            ropeGo.AddComponent<Rigidbody2D>().isKinematic = true;
            Game.Add<LineRenderer>("RopeDrawer", ropeGo.transform).gameObject.AddComponent<RopeDrawer>().steps = 10;
            var rope = ropeGo.AddComponent<Rope>();
            Set(rope, "_player", go);

            // PlayerMain is added after the rope, input and trail it is wired to, so the three Set
            // calls below find those objects already built.
            var player = go.AddComponent<PlayerMain>();
            Set(player, "_rope", rope);
            Set(player, "_playerInput", input);
            Set(player, "_trail", trail);
            go.AddComponent<PlayerPhysicsRotation>();
            // The rope is activated before the player, so the rope is already awake when the
            // player's components wake.
            ropeGo.SetActive(true);
            go.SetActive(true);
            return (player, input, collector);
        }

        static Camera AddCamera()
        {
            var camera = Game.Add<Camera>("Main Camera");
            camera.gameObject.tag = "MainCamera";
            // When the camera is at y 250, this size puts its bottom edge at 250 - 20 = 230, the
            // figure the spawner test works from.
            camera.orthographicSize = 20;
            return camera;
        }

        static void Destroy(params Object[] objects)
        {
            // Null entries are skipped, and Unity's equality also treats objects that are already
            // destroyed as null. A component takes its whole GameObject with it.
            foreach (var o in objects) if (o != null) Object.Destroy(o is Component c ? c.gameObject : o);
            Game.Step();
        }

        /// <summary>
        /// Counts the attach and detach callbacks on a connection point, so a test can check that
        /// holding the rope fires Attached only once.
        /// </summary>
        class AttachProbe : MonoBehaviour, IAttachListener
        {
            public int attached, detached;
            public void Attached() => attached++;
            public void Detached() => detached++;
        }

        /// <summary>
        /// Asks the provider for indices 0 to count - 1 in order, so two calls within one round can
        /// be compared element by element.
        /// </summary>
        static List<Segment> Run(int count) => Enumerable.Range(0, count).Select(D.segmentProvider.GetSegment).ToList();

        [Fact]
        public void SegmentsComeFirstSegmentFirstRepeatableNotWithinFourAndReseededEachRound()
        {
            Game.Boot();
            var run = Run(40);
            Assert.Equal("First", run[0].prefabName);
            // A second pass in the same round must return the very same Segment objects in the
            // same order.
            Assert.Equal(run, Run(40));
            // Each non-reward segment must differ from the up to four segments before it. At i =
            // 2, only indices 0 and 1 are checked.
            for (int i = 1; i < run.Count; i++)
                if (!Rewards.Contains(run[i].prefabName))
                    for (int j = Math.Max(0, i - 4); j < i; j++) Assert.NotEqual(run[j].prefabName, run[i].prefabName);
            // At least one segment must come back in its mirrored form.
            Assert.Contains(run, s => s.name.EndsWith("_mirrored"));

            // A new round gives a new order that still starts with the same first segment.
            D.gameEvents.InvokeAboutToStartNewRound();
            var next = Run(40);
            Assert.Same(run[0], next[0]);
            Assert.NotEqual(run, next);
        }

        // The scene of a round: camera, player and the segment spawner, with the segments it spawned.
        sealed class Round : IDisposable
        {
            /// <summary>
            /// Field initializers run before the constructor body, so the camera exists before
            /// Restart and before the player is built.
            /// </summary>
            public readonly Camera camera = AddCamera();
            public readonly PlayerMain player;
            public readonly PlayerInput input;
            public readonly SegmentSpawner spawner;
            public readonly Dictionary<int, Segment> spawned = new Dictionary<int, Segment>();
            /// <summary>
            /// The flag is read here, before the constructor calls Restart(true), so Dispose puts
            /// back the caller's value and not the forced one.
            /// </summary>
            readonly bool _completed = LocalSettings.completedTutorial;

            public Round()
            {
                Restart(true);
                (player, input, _) = BuildPlayer(new Vector3(0, -5));
                // The handler is subscribed before the spawner is added, so segments spawned on
                // its first step are recorded too.
                D.gameEvents.segmentSpawned += OnSpawned;
                spawner = Game.Add<SegmentSpawner>();
                Game.Step();
            }

            /// <summary>
            /// A later spawn at the same index overwrites the entry, so segments spawned again
            /// after moving back down replace the destroyed ones.
            /// </summary>
            void OnSpawned(int index, Segment segment) => spawned[index] = segment;

            // The camera follows smoothly in the game, so both move at most 5 units a frame.
            public void MoveTo(float y, float? cameraY = null)
            {
                float from = player.transform.position.y, cameraFrom = camera.transform.position.y, cameraTo = cameraY ?? y;
                // Both the player and the camera must move less than 5 units per step. Going from
                // y 1 to 31 gives ceil(30 / 5) + 1 = 7 steps of about 4.3 units each. The + 1 also
                // guarantees at least one step when nothing moves.
                int steps = (int)Math.Ceiling(Math.Max(Math.Abs(y - from), Math.Abs(cameraTo - cameraFrom)) / 5f) + 1;
                for (int i = 1; i <= steps; i++)
                {
                    player.transform.position = new Vector3(0, Mathf.Lerp(from, y, i / (float)steps));
                    // A z of -10 keeps the camera in front of the scene, which lies at z 0.
                    camera.transform.position = new Vector3(0, Mathf.Lerp(cameraFrom, cameraTo, i / (float)steps), -10);
                    Game.Step();
                }
            }

            public void Dispose()
            {
                // The handler is removed before the objects are destroyed, so the teardown cannot
                // add to the dictionary.
                D.gameEvents.segmentSpawned -= OnSpawned;
                // Segments that were already culled are skipped by Destroy's null check.
                Destroy(new Object[] { camera, player, input, spawner }.Concat(spawned.Values).ToArray());
                Restart(_completed);
            }
        }

        [Fact]
        public void SpawnerStacksSegmentsAboveTheCameraAndRemovesThemFarBelow()
        {
            Game.Boot();
            using (var round = new Round())
            {
                // At the start of a round only segments 0 and 1 exist.
                Assert.Equal(new[] { 0, 1 }, round.spawned.Keys.OrderBy(k => k));
                // The player stays at -5 while the camera climbs to 250, so the spawner reacts to
                // the camera. Segment 9 starts at 270, above the view.
                round.MoveTo(-5, 250);
                Assert.Equal(Enumerable.Range(0, 10), round.spawned.Keys.OrderBy(k => k));
                // 230 is the camera's bottom: past 150 below it a segment goes, past 50 it is only hidden.
                Assert.True(round.spawned[0] == null && round.spawned[1] == null);
                Assert.False(round.spawned[2].gameObject.activeSelf || round.spawned[4].gameObject.activeSelf);
                Assert.True(round.spawned[5].gameObject.activeSelf);

                // When the camera returns to 0, the upper segments are removed. Keys 0 to 5 are
                // read without a null check, so those segments must have been spawned again.
                round.MoveTo(-5, 0);
                Assert.True(round.spawned[9] == null && round.spawned[6] == null);
                foreach (var pair in round.spawned.Where(p => p.Key < 6))
                {
                    Assert.Equal(pair.Key < 3, pair.Value.gameObject.activeSelf);
                    Assert.Equal(pair.Key * Height, pair.Value.transform.position.y);
                    Assert.Equal(D.segmentProvider.GetSegment(pair.Key).name + "(Clone)", pair.Value.name);
                    // Segment 1 is the only one expected to have no Spike, inactive spikes
                    // included.
                    Assert.Equal(pair.Key == 1 ? 0 : 1, pair.Value.GetComponentsInChildren<Spike>(true).Length);
                }
            }
        }

        /// <summary>
        /// A segment pays 100 plus 40 for each point of difficulty above 1, so difficulty 1 pays
        /// 100 and difficulty 3 pays 180.
        /// </summary>
        static int Pay(Segment segment) => 100 + 40 * Math.Max(0, segment.difficultyScore - 1);

        [Fact]
        public void RisingAboveASegmentPaysThePreviousOneOnce()
        {
            Game.Boot();
            using (var round = new Round())
            {
                var tracker = D.roundProgressTracker;
                var highscore = D.saveState.highscore;
                var completed = new List<int>();
                // Records the position of each completed segment, to show that every segment
                // completes at most once.
                Action<global::GameEvents.EventData.SegmentEventData> onCompleted = e => completed.Add(e.position);
                D.gameEvents.segmentCompleted += onCompleted;
                try
                {
                    // At y 1 the player is still inside segment 0, so nothing is paid yet.
                    round.MoveTo(1);
                    Assert.Equal(0, tracker.score);
                    round.MoveTo(31);
                    Assert.Equal(100, tracker.score);
                    // Entering segment 2 pays segment 1 and moves the respawn point to segment 2's
                    // origin.
                    round.MoveTo(61);
                    Assert.Equal(100 + Pay(round.spawned[1]), tracker.score);
                    Assert.Equal(round.spawned[2].transform.position, tracker.respawnPosition);
                    // Dropping back to y 10 and climbing again to 65 must not pay segments 0 or 1
                    // a second time.
                    round.MoveTo(10);
                    round.MoveTo(65);
                    Assert.Equal(100 + Pay(round.spawned[1]), tracker.score);
                    Assert.Equal(new[] { 0, 1 }, completed);

                    // After a lost life, climbing into segment 3 at y 95 adds no score, and
                    // furthestReachedSegment stays at 2.
                    round.player.LoseLife(DeathSource.Spikes);
                    round.MoveTo(95);
                    Assert.Equal(100 + Pay(round.spawned[1]), tracker.score);
                    Assert.Equal(2, tracker.furthestReachedSegment);
                }
                finally
                {
                    D.saveState.highscore = highscore;
                    D.gameEvents.segmentCompleted -= onCompleted;
                }
            }
        }

        [Fact]
        public void ScoreMarkersStandAtTheFirstSegmentThatBeatsTheirScoreAndPlayWhenPassed()
        {
            Game.Boot();
            var highscore = D.saveState.highscore;
            // With a highscore of 200, segment 0 pays 100 and segment 1 pays at least 140, so the
            // score first passes 200 at segment 2, at y 60.
            D.saveState.highscore = 200;
            try
            {
                // The round before scores 10: the last-score marker shows, 190 below the highscore.
                Restart(true);
                D.roundProgressTracker.CollectCoin();
                D.roundProgressTracker.CollectCoin();
                using (var round = new Round())
                {
                    var best = Get<ScoreMarker>(D.roundProgressTracker, "_highscoreMarker");
                    var last = Get<ScoreMarker>(D.roundProgressTracker, "_lastScoreMarker");
                    Assert.Equal("Highscore", Get<UnityEngine.UI.Text>(best, "_titleText").text);
                    // The markers are placed after one more step, and the check waits for it.
                    Game.Step();
                    Assert.True(last.gameObject.activeSelf);
                    Assert.Equal(0f, last.transform.position.y);
                    Assert.False(best.gameObject.activeSelf);

                    round.MoveTo(1);
                    Assert.True(last.wasPassed);
                    Assert.False(Get<UnityEngine.UI.Text>(last, "_titleText").gameObject.activeSelf);
                    // The passed last-score marker is gone before the highscore marker is due.
                    D.gameEvents.InvokePlayerInputHappened();
                    // The 5.1 seconds cover the time the passed marker needs to destroy itself.
                    Game.Run(5.1f);
                    Assert.True(last == null);
                    // The highscore marker appears only once the player is in segment 1, and it is
                    // not yet passed below its own height.
                    round.MoveTo(31);
                    Game.Step();
                    Assert.True(best.gameObject.activeSelf);
                    Assert.Equal(2 * Height, best.transform.position.y);
                    Assert.False(best.wasPassed);
                    round.MoveTo(2 * Height);
                    Assert.True(best.wasPassed);
                    // A passed highscore marker is destroyed in the same way as the last-score
                    // marker.
                    Game.Run(5.1f);
                    Assert.True(best == null);
                }
            }
            finally
            {
                D.saveState.highscore = highscore;
            }
        }

        [Fact]
        public void FlyingThroughACoinCollectsItUnlessThePlayerIsDead()
        {
            Game.Boot();
            var completed = LocalSettings.completedTutorial;
            var highscore = D.saveState.highscore;
            Restart(true);
            var (player, input, collector) = BuildPlayer(Vector3.zero);
            // Both coins sit on the player's spawn point, and the second one is kept for the check
            // made after death.
            CoinPickup coin = Coin(Vector3.zero), second = Coin(Vector3.zero);
            // The starting values are recorded so the checks work on top of whatever earlier tests
            // left behind.
            int score = D.roundProgressTracker.score, coins = D.saveState.coins, total = D.saveState.totalCoinsCollected;
            try
            {
                // This one step lets the freshly activated player wake up before any trigger
                // arrives.
                Game.Step();
                Touch(collector, coin);
                Assert.True(coin == null);
                Assert.Equal(score + 5, D.roundProgressTracker.score);
                Assert.Equal(coins + 1, D.saveState.coins);
                Assert.Equal(total + 1, D.saveState.totalCoinsCollected);

                // A dead player's collector must leave the second coin in place and change neither
                // counter.
                player.LoseLife(DeathSource.Spikes);
                Assert.True(player.isDead);
                Touch(collector, second);
                Assert.False(second == null);
                Assert.Equal(coins + 1, D.saveState.coins);
                Assert.Equal(score + 5, D.roundProgressTracker.score);
            }
            finally
            {
                Destroy(player, input, second);
                D.saveState.highscore = highscore;
                Restart(completed);
            }
        }

        [Fact]
        public void FlyingThroughAHeartGivesALifeSoTheNextHitRespawnsInsteadOfEndingTheRound()
        {
            Game.Boot();
            var completed = LocalSettings.completedTutorial;
            Restart(true);
            var (player, input, collector) = BuildPlayer(Vector3.zero);
            var heart = Pickup<HeartPickup>(Vector3.zero);
            try
            {
                Game.Step();
                // A round started by Restart begins with one life.
                Assert.Equal(1, D.livesTracker.livesLeft);
                Touch(collector, heart);
                Assert.True(heart == null);
                Assert.Equal(2, D.livesTracker.livesLeft);

                player.LoseLife(DeathSource.Spikes);
                // Losing one of two lives respawns the player instead of ending the round.
                Assert.Equal((1, PlayerMain.State.Ressurecting), (D.livesTracker.livesLeft, player.currentState));
                Assert.NotEqual(Over, D.gameState.currentState);
            }
            finally
            {
                Destroy(player, input);
                Restart(completed);
            }
        }

        [Fact]
        public void FlyingThroughAGiftAddsABasicGiftAndADeadPlayerCollectsNeitherPickup()
        {
            Game.Boot();
            var completed = LocalSettings.completedTutorial;
            Restart(true);
            var (player, input, collector) = BuildPlayer(Vector3.zero);
            GiftPickup gift = Pickup<GiftPickup>(Vector3.zero), second = Pickup<GiftPickup>(Vector3.zero);
            var heart = Pickup<HeartPickup>(Vector3.zero);
            // Returns 0 when no Basic gift entry exists yet.
            int Basic() => D.saveState.ownedGifts.TryGetValue(Gifts.Backend.GiftType.Basic, out var n) ? n : 0;
            int basic = Basic();
            try
            {
                Game.Step();
                Touch(collector, gift);
                Assert.True(gift == null);
                Assert.Equal(basic + 1, Basic());

                // With no heart collected, the single life is spent, so livesLeft drops to 0 and
                // the later pickups are refused.
                player.LoseLife(DeathSource.Spikes);
                Touch(collector, second);
                Touch(collector, heart);
                Assert.False(second == null || heart == null);
                Assert.Equal((basic + 1, 0), (Basic(), D.livesTracker.livesLeft));
            }
            finally
            {
                Destroy(player, input, second, heart);
                Restart(completed);
            }
        }

        [Fact]
        public void SpawnedSegmentsKeepTheirGiftByChanceCountedFromSegmentZeroEachRound()
        {
            Game.Boot();
            var highscore = D.saveState.highscore;
            // The indices of the spawned segments whose gift stayed, over one round of 40 segments.
            List<int> Kept()
            {
                var kept = new SortedSet<int>();
                using (var round = new Round())
                {
                    for (int i = 1; i <= 40; i++)
                    {
                        // After each climb, every surviving segment, inactive ones included, is
                        // scanned. The SortedSet drops repeat indices and keeps them in order.
                        round.MoveTo(i * Height + 1);
                        foreach (var pair in round.spawned)
                            if (pair.Value != null && pair.Value.GetComponentInChildren<GiftPickup>(true) != null) kept.Add(pair.Key);
                    }
                }
                return kept.ToList();
            }
            try
            {
                var first = Kept();
                var second = Kept();
                foreach (var kept in new[] { first, second })
                {
                    Assert.NotEmpty(kept);
                    // The first kept gift comes at index 5 or later, and consecutive kept gifts
                    // are at least 5 apart. The list is printed when a check fails.
                    Assert.True(kept[0] >= 5, string.Join(",", kept));
                    Assert.All(kept.Zip(kept.Skip(1), (a, b) => b - a), gap => Assert.True(gap >= 5, string.Join(",", kept)));
                }
                // Without a new count each round, the second round's first gift would come after the first round's last.
                Assert.True(second[0] < first.Last() + 5, string.Join(",", first) + " / " + string.Join(",", second));
            }
            finally
            {
                D.saveState.highscore = highscore;
            }
        }

        [Fact]
        public void GameParametersTestAveragesGeneratedRuns()
        {
            Game.Boot();
            var console = Console.Out;
            // Console output is captured only while the component is added, so the averages must
            // be written during Game.Add.
            var output = new StringWriter();
            Console.SetOut(output);
            GameParametersTest test;
            try
            {
                test = Game.Add<GameParametersTest>();
            }
            finally
            {
                // The console is put back in finally, so a throwing Add cannot leave it redirected
                // for other tests.
                Console.SetOut(console);
            }
            Destroy(test);
            // Reads the first "Average <what>: value" match and parses it with the current
            // culture.
            float Average(string what) =>
                float.Parse(Regex.Match(output.ToString(), "Average " + what + ": (\\S+)").Groups[1].Value, CultureInfo.CurrentCulture);
            // Test segments have difficulty 1, 2 or 3, so the average must fall within that range.
            Assert.InRange(Average("difficulty"), 1f, 3f);
            Assert.InRange(Average("gift coins"), 1f, Average("coins"));
            // Every segment holds one to eight coins, counted though the provider keeps its segments inactive.
            Assert.InRange(Average("coins") - Average("gift coins"), 40f, 320f);
        }

        [Fact]
        public void PointerDownStartsTheRoundOnceAndInputWhilePausedOrOverDoesNotRestart()
        {
            Game.Boot();
            var completed = LocalSettings.completedTutorial;
            Restart(true);
            var input = Game.Add<PlayerInput>("TouchArea");
            int started = 0, inputs = 0;
            Action onStarted = () => started++, onInput = () => inputs++;
            D.gameEvents.gameStarted += onStarted;
            D.gameEvents.playerInputHappened += onInput;
            try
            {
                Game.Step();
                // A single click must raise two input events and start the round exactly once.
                EngineHost.Click(input.gameObject);
                Assert.Equal(2, inputs);
                Assert.Equal(1, started);
                Assert.Equal(Playing, D.gameState.currentState);
                Game.Step(2);
                // Two steps after the start, time runs at full speed.
                Assert.Equal(1f, Time.timeScale);

                D.gameState.PauseGame();
                // A click while paused neither resumes the game nor restarts time.
                EngineHost.Click(input.gameObject);
                Game.Step(2);
                Assert.Equal(Paused, D.gameState.currentState);
                Assert.Equal(0f, Time.timeScale);

                D.gameState.UnpauseGame();
                // A lost life with one life left ends the round, and a click afterwards must not
                // start another one.
                D.gameEvents.InvokePlayerLostALife(DeathSource.Spikes);
                EngineHost.Click(input.gameObject);
                Assert.Equal(Over, D.gameState.currentState);
                Assert.Equal(1, started);
            }
            finally
            {
                D.gameEvents.gameStarted -= onStarted;
                D.gameEvents.playerInputHappened -= onInput;
                Destroy(input);
                Restart(completed);
            }
        }

        [Fact]
        public void HoldingAttachesTheRopeToTheNearestPointInRangeAndReleasingDetaches()
        {
            Game.Boot();
            var completed = LocalSettings.completedTutorial;
            Restart(true);
            // At y -6.3 the near point is 15.3 units away, and holding there attaches nothing.
            var (player, input, _) = BuildPlayer(new Vector3(3, -6.3f));
            var near = Game.Add<ConnectionPoint>("Point");
            near.transform.position = new Vector3(3, 9);
            var probe = near.gameObject.AddComponent<AttachProbe>();
            var farther = Game.Add<ConnectionPoint>("Point");
            farther.transform.position = new Vector3(0, 12);
            var body = player.GetComponent<Rigidbody2D>();
            RopeDrawer drawer = null;
            PlayerRopeIndicator indicator = null;
            try
            {
                EngineHost.SetKey(KeyCode.Space, true);
                Game.Step(2);
                Assert.False(player.rope.isConnected);
                EngineHost.SetKey(KeyCode.Space, false);
                Game.Step();

                // From the origin the near point is about 9.5 units away and the farther one 12,
                // so near is the one chosen.
                player.transform.position = Vector3.zero;
                body.velocity = new Vector2(0, -30);
                EngineHost.SetKey(KeyCode.Space, true);
                Game.Step();
                Assert.Same(near, player.connectedPoint);
                // Attaching moves the rope body onto the point and joins player and rope with
                // hinge joints.
                Assert.Equal(near.transform.position, player.rope.transform.position);
                Assert.Equal(1, probe.attached);
                var joint = player.GetComponent<HingeJoint2D>();
                Assert.NotNull(joint);
                Assert.Same(player.rope.GetComponent<Rigidbody2D>(), joint.connectedBody);
                Assert.NotNull(player.rope.GetComponent<HingeJoint2D>());
                // Holding for ten more steps must not fire Attached again.
                Game.Step(10);
                Assert.Equal(1, probe.attached);

                // Releasing removes both hinge joints and fires Detached once.
                EngineHost.SetKey(KeyCode.Space, false);
                Game.Step();
                Assert.False(player.rope.isConnected);
                Assert.Null(player.connectedPoint);
                Assert.Equal(1, probe.detached);
                Assert.Null(player.GetComponent<HingeJoint2D>());
                Assert.Null(player.rope.GetComponent<HingeJoint2D>());

                drawer = Game.Add<LineRenderer>("Drawer").gameObject.AddComponent<RopeDrawer>();
                drawer.steps = 10;
                drawer.SetAnchors(Vector3.zero, new Vector3(4, 2));
                // Ten points run from the first anchor to the second, so the last one lands on x
                // 4.
                Assert.Equal((10, 4f), (drawer.Points().Length, drawer.Points()[9].x));
                indicator = Game.Add<PlayerRopeIndicator>("Indicator");
                indicator.transform.position = new Vector3(0, 0, -1);
                indicator.SetTarget(near.transform);
                Game.Step();
                // The indicator takes its target's x and y but keeps its own z of -1.
                Assert.Equal(new Vector3(3, 9, -1), indicator.transform.position);
            }
            finally
            {
                // The key is released first, so a held Space cannot carry over into later tests.
                EngineHost.SetKey(KeyCode.Space, false);
                Destroy(player, input, near, farther, drawer, indicator);
                Restart(completed);
            }
        }
    }
}
