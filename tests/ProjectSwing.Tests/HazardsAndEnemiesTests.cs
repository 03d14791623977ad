/*
 * Exercises the player, hazards, enemies, camera, sky colouring, music and debug key. Each scene
 * object is built by hand, with its private references wired through reflection, inside a Scene.
 * Scene boots the game and records the root objects already present. On Dispose it runs the test's
 * undo action, destroys its own roots and any root that appeared during the test, and starts a new
 * round with the tutorial flag it found. Tests switch the roots on with Start, begin play with
 * NewRound and a Space press, deliver trigger and collision messages through EngineHost, and
 * advance frames before asserting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Beldaria.Audio;
using ProjectSwing.CameraControl;
using ProjectSwing.Effects;
using ProjectSwing.Enemies;
using ProjectSwing.Enemies.EnemyBehaviours;
using ProjectSwing.Platforms;
using ProjectSwing.Player;
using ProjectSwing.Settings;
using ProjectSwing.Sound;
using UnityEngine;
using Xunit;
using static ProjectSwing.GameStateManager.GameState;
using Object = UnityEngine.Object;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

namespace ProjectSwing.Tests
{
    public class HazardsAndEnemiesTests
    {
        // A test's scene content: roots built inactive and wired, switched on as a scene load does, unloaded on Dispose.
        sealed class Scene : IDisposable
        {
            readonly List<GameObject> _roots = new List<GameObject>();
            readonly bool _completed = LocalSettings.completedTutorial;
            /// <summary>
            /// Initializers run in declaration order, so _completed is read before Roots(true)
            /// boots the game and lists the roots that exist before the test adds any.
            /// </summary>
            readonly GameObject[] _before = Roots(true);
            /// <summary>
            /// Tests set this to remove their event handlers or release keys; Dispose runs it
            /// first.
            /// </summary>
            public Action undo = () => { };

            static GameObject[] Roots(bool boot)
            {
                if (boot) Game.Boot();
                return SceneManager.GetActiveScene().GetRootGameObjects();
            }

            /// <summary>
            /// Built inactive so no component starts until Start; components are added in the order
            /// given.
            /// </summary>
            public GameObject Root(string name, params Type[] components)
            {
                var go = new GameObject(name);
                go.SetActive(false);
                foreach (var c in components) go.AddComponent(c);
                _roots.Add(go);
                return go;
            }

            /// <summary>
            /// Roots named "Prefab" stay off, so they remain templates for the game to instantiate.
            /// </summary>
            public void Start() => _roots.Where(g => g.name != "Prefab").ToList().ForEach(g => g.SetActive(true));

            public void Dispose()
            {
                undo();
                // Also destroys roots created during the test, such as spawned particles, by
                // subtracting the list taken at boot.
                foreach (var go in _roots.Concat(Roots(false).Except(_before))) Object.Destroy(go);
                Game.Step();
                // A new round leaves the game in its normal state for the next test.
                NewRound(_completed);
            }
        }

        static GameObject Make(string name, GameObject parent, params Type[] components)
        {
            var go = new GameObject(name);
            // worldPositionStays false puts the child at the parent's origin.
            go.transform.SetParent(parent.transform, false);
            foreach (var c in components) go.AddComponent(c);
            return go;
        }

        /// <summary>
        /// Walks the runtime type and each base type with DeclaredOnly and sets the field on each
        /// level that declares that name, so private fields of base classes are reached. A name
        /// declared nowhere is ignored without error.
        /// </summary>
        static void Set(object target, string field, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType) t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)?.SetValue(target, value);
        }

        /// <summary>
        /// Unlike Set, searches only the runtime type's own non-public instance fields.
        /// </summary>
        static T Get<T>(object target, string field) => (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

        // The restart path: a new round as GameRestarter raises it, then the reloaded game scene.
        static void NewRound(bool completedTutorial)
        {
            LocalSettings.completedTutorial = completedTutorial;
            D.gameEvents.InvokeAboutToStartNewRound();
            D.gameEvents.InvokeLoadedGameScene();
            // 1.5 seconds let the reloaded scene settle before play.
            Game.Run(1.5f);
        }

        // An inactive prefab asset (particles) that the game instantiates.
        static GameObject Prefab(Scene scene) => scene.Root("Prefab", typeof(ParticleSystem));

        // The player as the game scene holds it: body, collider, visuals and trail on the Player layer, its rope and input.
        static PlayerMain Player(Scene scene, Vector3 position)
        {
            // PlayerMain is added last, once trail, visuals, rope and input exist. The rope's
            // _player points back at this object.
            var player = scene.Root("Player", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(PlayerPhysicsTracker), typeof(PlayerExplosion), typeof(PlayerExternalForce));
            player.layer = LayerMask.NameToLayer("Player");
            player.transform.position = position;
            var trail = Make("Trail", player, typeof(PlayerTrail)).GetComponent<PlayerTrail>();
            Set(trail, "_defaultTrail", Make("DefaultTrail", trail.gameObject, typeof(TrailRenderer)));
            var visuals = Make("Visuals", player, typeof(PlayerVisuals));
            // Ship and Visuals get the Player layer as well.
            Make("Ship", visuals, typeof(SpriteRenderer)).layer = visuals.layer = player.layer;
            Set(visuals.GetComponent<PlayerVisuals>(), "_trail", trail);
            Set(player.GetComponent<PlayerExplosion>(), "_explodeParticles", Prefab(scene).GetComponent<ParticleSystem>());
            // The 2-unit upward offset is what the lives test adds to respawnPosition.
            Set(player.GetComponent<PlayerExplosion>(), "_respawnOffset", new Vector3(0f, 2f, 0f));
            var rope = scene.Root("Rope", typeof(Rigidbody2D), typeof(Rope));
            Make("RopeDrawer", rope, typeof(LineRenderer), typeof(RopeDrawer));
            Set(rope.GetComponent<Rope>(), "_player", player);
            var input = scene.Root("PlayerInput", typeof(PlayerInput)).GetComponent<PlayerInput>();
            var main = player.AddComponent<PlayerMain>();
            Set(main, "_rope", rope.GetComponent<Rope>());
            Set(main, "_playerInput", input);
            Set(main, "_trail", trail);
            return main;
        }

        /// <summary>
        /// Visuals is the second child, after Trail, in the order Player makes them.
        /// </summary>
        static GameObject Visuals(PlayerMain player) => player.transform.GetChild(1).gameObject;

        static Collider2D Solid(Scene scene, string name, Vector3 position, string layer = "Default", params Type[] components)
        {
            // BoxCollider2D is added first, so GetComponent<Collider2D> returns the box even when
            // an extra component brings its own collider.
            var go = scene.Root(name, components.Prepend(typeof(BoxCollider2D)).ToArray());
            go.layer = LayerMask.NameToLayer(layer);
            go.transform.position = position;
            return go.GetComponent<Collider2D>();
        }

        // Starts a fresh round (the position tracker finds the player) and starts play with a key.
        static void Play(Scene scene)
        {
            scene.Start();
            NewRound(true);
            // Space held for one frame starts play; the assert fails if the state did not change.
            EngineHost.PressKey(KeyCode.Space, Game.Frame);
            Assert.Equal(Playing, D.gameState.currentState);
        }

        static void Hit(PlayerMain player, Collider2D hazard) => EngineHost.SendTrigger("OnTriggerEnter2D", player.gameObject, hazard);

        static void RunUntil(Func<bool> done, float seconds)
        {
            // Stops as soon as done is true, otherwise after the given seconds counted in
            // Game.Frame steps. It does not fail by itself, so callers assert afterwards.
            for (float t = 0f; t < seconds && !done(); t += Game.Frame) Game.Step();
        }

        static Camera MainCamera(Scene scene)
        {
            var go = scene.Root("Main Camera", typeof(Camera));
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0f, 0f, -10f);
            go.GetComponent<Camera>().orthographicSize = 20f;
            return go.GetComponent<Camera>();
        }

        // The enemy prefab: body and state behaviours on the root; gun with its laser, charge light, arm, "!" and held cereal.
        static EnemyMain Enemy(Scene scene, Vector3 position, bool cerealOwner)
        {
            var enemy = scene.Root("Enemy", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(CheckForPlayerCollision), typeof(PursuePlayer),
                typeof(AvoidOtherEnemies), typeof(KeepUpright), typeof(IdleBehaviour), typeof(PursuingBehaviour), typeof(AimBehaviour),
                typeof(ShootBehaviour), typeof(EnemyExplosion), typeof(HiddenBehaviour), typeof(FlyingAwayBehaviour), typeof(HitByPlayerBehaviour));
            enemy.layer = LayerMask.NameToLayer("Enemy");
            enemy.transform.position = position;
            var gun = Make("Gun", enemy);
            var idle = enemy.GetComponent<IdleBehaviour>();
            // The cereal test passes true here; the ramming test passes false.
            Set(idle, "_isCerealOwner", cerealOwner);
            Set(idle, "_gun", gun);
            Set(idle, "_arm", Make("Arm", enemy).transform);
            Set(idle, "_exclamationMark", Make("Exclamation", enemy, typeof(SpriteRenderer)));
            Set(idle, "_cerealBox", Make("HeldCereal", enemy, typeof(SpriteRenderer)));
            Set(enemy.GetComponent<AimBehaviour>(), "_gun", gun.transform);
            Set(enemy.GetComponent<AimBehaviour>(), "_chargeIndicator", Make("Charge", enemy, typeof(SpriteRenderer), typeof(ChargeIndicator)).GetComponent<ChargeIndicator>());
            Set(enemy.GetComponent<ShootBehaviour>(), "_laser", Laser(gun));
            Set(enemy.GetComponent<EnemyExplosion>(), "_explodeParticles", Prefab(scene).GetComponent<ParticleSystem>());
            // EnemyMain is added last, after every behaviour is wired.
            return enemy.AddComponent<EnemyMain>();
        }

        static EnemyLaser Laser(GameObject parent)
        {
            var laser = Make("Laser", parent, typeof(EnemyLaser)).GetComponent<EnemyLaser>();
            foreach (var part in new[] { "_startTarget", "_scaleTarget", "_moveTarget" })
                Set(laser, part, Make(part, laser.gameObject, typeof(SpriteRenderer)).transform);
            return laser;
        }

        static State StateOf(EnemyMain enemy) => Get<State>(enemy, "_state");

        /// <summary>
        /// Audio sources anywhere in the scene that are playing the configuration's clip.
        /// </summary>
        static IEnumerable<AudioSource> Sources(ClipConfiguration clip) => Object.FindObjectsOfType<AudioSource>().Where(a => a.clip == clip.clip && a.isPlaying);

        /// <summary>
        /// A copy of AudioPlayer's private static Wrappers list, so a later call can be compared
        /// with Except to find what played in between.
        /// </summary>
        static List<AudioSourceWrapper> Played() =>
            ((List<AudioSourceWrapper>)typeof(AudioPlayer).GetField("Wrappers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).ToList();

        [Fact]
        public void ASpikeOrLavaCostsALifeAndThePlayerRespawnsWhileLivesRemain()
        {
            using (var scene = new Scene())
            {
                var player = Player(scene, new Vector3(3f, 40f, 0f));
                var sensor = Make("SpikeDetector", player.gameObject, typeof(CircleCollider2D), typeof(SpikeDetector));
                var spike = Solid(scene, "Spikes", new Vector3(3f, 41f, 0f), "Spikes", typeof(Spike));
                var lava = Solid(scene, "Lava", new Vector3(3f, 39f, 0f), "Default", typeof(Lava));
                Play(scene);
                // Play starts with one life (the D key test reads 1), so this makes two.
                D.gameEvents.InvokePlayerGainedALife();

                // The spike detector child, not the player, meeting spikes only slows time to 0.2
                // and costs no life.
                EngineHost.SendTrigger("OnTriggerEnter2D", sensor, spike);
                Game.Step();
                Assert.Equal((0.2f, 2), ((float)Math.Round(Time.timeScale, 2), D.livesTracker.livesLeft));

                // The player touching spikes loses a life, enters Ressurecting and hides its
                // visuals.
                Hit(player, spike);
                Assert.Equal((1, PlayerMain.State.Ressurecting, false), (D.livesTracker.livesLeft, player.currentState, Visuals(player).activeSelf));
                // While resurrecting, lava and a direct LoseLife cost nothing: lives stay at 1.
                Hit(player, lava);
                player.LoseLife(DeathSource.Enemy);
                Assert.Equal(1, D.livesTracker.livesLeft);

                // After 2.5 seconds the player is alive again at respawnPosition plus the 2-unit
                // offset.
                Game.Run(2.5f);
                Assert.Equal((PlayerMain.State.Alive, true), (player.currentState, Visuals(player).activeSelf));
                Assert.Equal(D.roundProgressTracker.respawnPosition + new Vector3(0f, 2f, 0f), player.transform.position);

                // The last life ends the game.
                Hit(player, lava);
                Assert.Equal((0, PlayerMain.State.Dead, Over), (D.livesTracker.livesLeft, player.currentState, D.gameState.currentState));
            }
        }

        [Fact]
        public void LosingTheLastLifeEndsTheGameAndSavesTheBetterHighscore()
        {
            Game.Boot();
            var old = D.saveState.highscore;
            int ended = 0, lostAll = 0, highscoreWhenEnded = -1;
            Action onEnded = () => { ended++; highscoreWhenEnded = D.saveState.highscore; };
            Action onLostAll = () => lostAll++;
            D.gameEvents.gameEnded += onEnded;
            D.gameEvents.playerLostAllLives += onLostAll;
            try
            {
                // Two runs: a highscore of 1000 that this round does not beat, and one of 10 that
                // it does.
                foreach (var best in new[] { 1000, 10 })
                {
                    using (var scene = new Scene())
                    {
                        var player = Player(scene, new Vector3(0f, 40f, 0f));
                        var spike = Solid(scene, "Spikes", new Vector3(0f, 41f, 0f), "Spikes", typeof(Spike));
                        Play(scene);
                        D.saveState.highscore = best;
                        ended = lostAll = 0;
                        // The round's score here is 15, as the Math.Max assert below shows: 1000
                        // is kept and 10 is replaced.
                        for (int i = 0; i < 3; i++) D.roundProgressTracker.CollectCoin();

                        Hit(player, spike);
                        Assert.Equal((Over, PlayerMain.State.Dead), (D.gameState.currentState, player.currentState));
                        // gameEnded fires once and still sees the old highscore, so the new one is
                        // stored after that event is raised.
                        Assert.Equal((1, 1, best), (ended, lostAll, highscoreWhenEnded));
                        Assert.Equal(Math.Max(best, 15), D.saveState.highscore);
                        // Another lost life after game over neither raises playerLostAllLives
                        // again nor takes lives below zero.
                        D.gameEvents.InvokePlayerLostALife(DeathSource.Lava);
                        Assert.Equal((0, 1), (D.livesTracker.livesLeft, lostAll));
                    }
                }
                // After six seconds the local save on disk holds 15 from the second run.
                Game.Run(6f);
                SaveState saved = null;
                new LocalSaveStorage().LoadSave(s => saved = s);
                Assert.Equal(15, saved.highscore);
            }
            finally
            {
                D.gameEvents.gameEnded -= onEnded;
                D.gameEvents.playerLostAllLives -= onLostAll;
                D.saveState.highscore = old;
            }
        }

        [Fact]
        public void TakingTheCerealWakesTheEnemyWhichPursuesAimsAndShootsThePlayer()
        {
            using (var scene = new Scene())
            {
                MainCamera(scene);
                var player = Player(scene, new Vector3(0f, 10f, 0f));
                var enemy = Enemy(scene, new Vector3(0f, -10f, 0f), true);
                var cereal = scene.Root("CerealBox", typeof(CircleCollider2D), typeof(CerealBox));
                cereal.transform.position = new Vector3(3f, 10f, 0f);
                var deaths = new List<DeathSource>();
                Action<DeathSource> onLost = deaths.Add;
                int took = 0;
                Action onTook = () => took++;
                D.gameEvents.playerLostALife += onLost;
                D.gameEvents.tookCereal += onTook;
                scene.undo = () => { D.gameEvents.playerLostALife -= onLost; D.gameEvents.tookCereal -= onTook; };
                Play(scene);
                Game.Run(1f);
                Assert.Equal(State.Idle, StateOf(enemy));

                // Sent twice, but tookCereal counts only one, and the rope's max range becomes 20.
                EngineHost.SendTrigger("OnTriggerEnter2D", cereal, player.GetComponent<Collider2D>());
                Game.Step();
                EngineHost.SendTrigger("OnTriggerEnter2D", cereal, player.GetComponent<Collider2D>());
                Assert.Equal((20f, 1), (player.rope.maxRange, took));
                // The enemy then moves from Idle to Pursuing to Aiming to Shooting, each change
                // awaited within a bounded time.
                RunUntil(() => StateOf(enemy) != State.Idle, 2f);
                Assert.Equal(State.Pursuing, StateOf(enemy));
                RunUntil(() => StateOf(enemy) == State.Aiming, 3f);
                Assert.Equal(State.Aiming, StateOf(enemy));
                RunUntil(() => StateOf(enemy) == State.Shooting, 5f);
                // At least three seconds of round time pass before the shot, and no life is lost
                // until the laser lands.
                Assert.True(D.timePlayedTracker.timePlayedThisRound >= 3f);
                Assert.Empty(deaths);
                RunUntil(() => deaths.Count > 0, 1f);
                Assert.Equal((DeathSource.Enemy, PlayerMain.State.Dead), (deaths.Single(), player.currentState));
            }
        }

        [Fact]
        public void TheLaserStopsAtAWallAndCostsALifeOnlyWhenItReachesThePlayer()
        {
            using (var scene = new Scene())
            {
                var player = Player(scene, new Vector3(0f, 10f, 0f));
                var gun = scene.Root("Gun");
                gun.transform.position = new Vector3(0f, -10f, 0f);
                // A 90-degree turn about z points the gun's local x straight up, from 10 below the
                // player, through the wall at the origin.
                gun.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
                var laser = Laser(gun);
                var wall = Solid(scene, "Wall", Vector3.zero);
                Play(scene);
                D.gameEvents.InvokePlayerGainedALife();

                laser.StartCoroutine(laser.Shoot());
                Game.Run(1f);
                // With the wall in place the beam's end stops at local x 11.5, and no life is
                // lost.
                Assert.Equal(11.5f, Get<Transform>(laser, "_moveTarget").localPosition.x, 2);
                Assert.Equal((2, PlayerMain.State.Alive), (D.livesTracker.livesLeft, player.currentState));

                // Destroy takes effect at the end of the frame, hence the step before shooting
                // again.
                Object.Destroy(wall.gameObject);
                Game.Step();
                laser.StartCoroutine(laser.Shoot());
                RunUntil(() => D.livesTracker.livesLeft == 1, 2f);
                Assert.Equal((1, PlayerMain.State.Ressurecting), (D.livesTracker.livesLeft, player.currentState));
                // Without the wall the beam reaches 21.5 and the player loses a life.
                Assert.Equal(21.5f, Get<Transform>(laser, "_moveTarget").localPosition.x, 2);
            }
        }

        [Fact]
        public void RammingTheEnemyFastEnoughSendsItFlyingAndAFastWallHitDestroysIt()
        {
            using (var scene = new Scene())
            {
                MainCamera(scene);
                var player = Player(scene, new Vector3(0f, 10f, 0f)).GetComponent<Collider2D>();
                var enemy = Enemy(scene, new Vector3(5f, 0f, 0f), false);
                var wall = Solid(scene, "Wall", Vector3.zero);
                var body = enemy.GetComponent<Rigidbody2D>();
                int deaths = 0;
                Action onDeath = () => deaths++;
                D.gameEvents.enemyDeath += onDeath;
                // Sends OnCollisionEnter2D from the given collider with a relative velocity along
                // x and a contact at the enemy's position, then steps the given number of frames.
                void Collide(Collider2D other, float speed, int frames)
                {
                    EngineHost.SendCollision("OnCollisionEnter2D", enemy.gameObject, new Collision2D(other, new Vector2(speed, 0f), new ContactPoint2D(enemy.transform.position, Vector2.right)));
                    Game.Step(frames);
                }
                scene.undo = () => { D.gameEvents.enemyDeath -= onDeath; };
                Play(scene);
                // A hit at relative speed 10 leaves the enemy Idle.
                Collide(player, 10f, 2);
                Assert.Equal(State.Idle, StateOf(enemy));

                body.velocity = new Vector2(8f, 0f);
                Collide(player, 20f, 2);
                // At speed 20 the enemy is knocked into HitByPlayer, its x velocity goes from 8 to
                // 24, and it moves to the EnemyCollide layer.
                Assert.Equal((State.HitByPlayer, 24f), (StateOf(enemy), body.velocity.x));
                Assert.Equal(LayerMask.NameToLayer("EnemyCollide"), enemy.gameObject.layer);

                // A wall hit at 50 is not enough; at 70 the enemy dies once, goes Hidden and
                // deactivates.
                Collide(wall, 50f, 2);
                Assert.Equal((State.HitByPlayer, 0), (StateOf(enemy), deaths));
                Collide(wall, 70f, 3);
                Assert.Equal((State.Hidden, 1, false), (StateOf(enemy), deaths, enemy.gameObject.activeSelf));

                // Still hidden after nine seconds, it reappears within three more and pursues from
                // its start position.
                Game.Run(9f);
                Assert.False(enemy.gameObject.activeSelf);
                RunUntil(() => enemy.gameObject.activeSelf, 3f);
                Game.Step();
                Assert.Equal((State.Pursuing, new Vector3(5f, 0f, 0f)), (StateOf(enemy), enemy.transform.position));

                body.velocity = new Vector2(8f, 0f);
                Collide(player, 20f, 2);
                Collide(wall, 70f, 3);
                Assert.Equal((State.Hidden, false), (StateOf(enemy), enemy.gameObject.activeSelf));
                // After a lost life and a new round, the hidden enemy is still inactive 11 seconds
                // into play.
                D.gameEvents.InvokePlayerLostALife(DeathSource.Lava);
                NewRound(true);
                EngineHost.PressKey(KeyCode.Space, Game.Frame);
                Assert.Equal(Playing, D.gameState.currentState);
                Game.Run(11f);
                Assert.False(enemy.gameObject.activeSelf);
            }
        }

        [Fact]
        public void APortalTeleportsThePlayerAndTurnsItsVelocityThenItsTargetIsUsedUp()
        {
            using (var scene = new Scene())
            {
                var player = Player(scene, new Vector3(1f, 0f, 0f));
                var from = scene.Root("Portal", typeof(CircleCollider2D), typeof(Portal));
                var to = scene.Root("TargetPortal", typeof(CircleCollider2D), typeof(Portal));
                to.transform.position = new Vector3(10f, 20f, 0f);
                to.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
                Set(from.GetComponent<Portal>(), "_targetPortal", to.GetComponent<Portal>());
                Set(to.GetComponent<Portal>(), "_psPrefab", Prefab(scene));
                Play(scene);
                var body = player.GetComponent<Rigidbody2D>();
                // Moving up at 5 into the source portal. The target is turned 90 degrees, and the
                // player comes out with velocity (5, 0), one unit above the target at (10, 21).
                body.velocity = new Vector2(0f, 5f);

                EngineHost.SendTrigger("OnTriggerEnter2D", from, player.GetComponent<Collider2D>());
                Assert.True(Vector2.Distance(new Vector2(5f, 0f), body.velocity) < 1e-4f);
                Assert.True(Vector3.Distance(new Vector3(10f, 21f, 0f), player.transform.position) < 1e-4f);
                Game.Step();
                // The target portal's object is gone after one frame, so entering the source
                // portal again leaves the player where it was.
                Assert.True(to == null);

                EngineHost.SendTrigger("OnTriggerEnter2D", from, player.GetComponent<Collider2D>());
                Assert.True(Vector3.Distance(new Vector3(10f, 21f, 0f), player.transform.position) < 1e-4f);
            }
        }

        [Fact]
        public void WindPushesAPlayerEnteringAlongItAndFadesAfterASecond()
        {
            using (var scene = new Scene())
            {
                var player = Player(scene, Vector3.zero);
                var wind = scene.Root("WindArea", typeof(BoxCollider2D), typeof(WindArea));
                var area = wind.GetComponent<WindArea>();
                var top = Make("Top", wind).transform;
                top.localPosition = new Vector3(0f, 3f, 0f);
                Set(area, "_topPoint", top);
                Set(area, "_maxEffect", 10f);
                Set(area, "_directed", true);
                // A flat curve at 1, so the push does not change with the player's place in the
                // area.
                Set(area, "_effectCurve", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f)));
                Play(scene);
                var body = player.GetComponent<Rigidbody2D>();
                var collider = player.GetComponent<Collider2D>();
                float Push(string message = "OnTriggerStay2D")
                {
                    var before = body.velocity.y;
                    EngineHost.SendTrigger(message, wind, collider);
                    return body.velocity.y - before;
                }

                body.velocity = new Vector2(0f, 2f);
                // The enter call itself adds nothing. Each stay call adds 0.07 to y velocity while
                // the player moves along the wind.
                Assert.Equal(0f, Push("OnTriggerEnter2D"));
                Assert.Equal(0.07f, Push(), 5);
                // After 1.1 seconds the first stay still adds 0.07; the one after adds 0.995 of
                // that.
                Game.Run(1.1f);
                Assert.Equal(0.07f, Push(), 5);
                Assert.Equal(0.07f * 0.995f, Push(), 5);

                // Entering against the wind gives no push on later stays.
                body.velocity = new Vector2(0f, -2f);
                Push("OnTriggerEnter2D");
                Assert.Equal(0f, Push());
            }
        }

        [Fact]
        public void ADespawningPointExplodesOnReleasePushesThePlayerAndComesBack()
        {
            using (var scene = new Scene())
            {
                var player = Player(scene, new Vector3(0f, 40f, 0f));
                var point = scene.Root("DespawningPoint", typeof(ConnectionPoint), typeof(DespawningPoint));
                point.transform.position = new Vector3(0f, 44f, 0f);
                var shake = Make("Visual", point, typeof(SpriteRenderer)).transform;
                var despawning = point.GetComponent<DespawningPoint>();
                Set(despawning, "_shakeTransform", shake);
                Set(despawning, "_despawnParticlesPrefab", Prefab(scene));
                DespawningPoint exploded = null;
                Action<DespawningPoint> onExploded = p => exploded = p;
                D.gameEvents.connectionPointExploded += onExploded;
                // Releases Space too, so a failing assert does not leave the key held.
                scene.undo = () => { D.gameEvents.connectionPointExploded -= onExploded; EngineHost.SetKey(KeyCode.Space, false); };
                scene.Start();
                NewRound(true);
                // Holding Space starts play and connects the rope to the point.
                EngineHost.SetKey(KeyCode.Space, true);
                Game.Step();
                Assert.Equal((Playing, true), (D.gameState.currentState, player.rope.isConnected));
                Game.Run(0.3f);
                // While connected, the point's visual is shaken away from the point's position.
                Assert.NotEqual(point.transform.position, shake.position);

                // On release the rope detaches, the point deactivates and is reported through
                // connectionPointExploded, and the player gets velocity (0, -25).
                EngineHost.SetKey(KeyCode.Space, false);
                Game.Step();
                Assert.Equal((false, false), (player.rope.isConnected, point.activeSelf));
                Assert.Same(despawning, exploded);
                Assert.True(Vector2.Distance(new Vector2(0f, -25f), player.GetComponent<Rigidbody2D>().velocity) < 1e-3f);
                // Detaching from the now inactive point only logs.
                Assert.Contains("Detach called on inactive DespawningPoint", Game.Logged(despawning.Detached));

                // After 7.2 seconds the point is active again with its visual back at its
                // position.
                Game.Run(7.2f);
                Assert.Equal((true, point.transform.position), (point.activeSelf, shake.position));
            }
        }

        [Fact]
        public void TheCameraFollowsThePlayerWithItsDeadZoneAndHoldsWhileDead()
        {
            using (var scene = new Scene())
            {
                var player = Player(scene, new Vector3(0f, 10f, 0f));
                var spike = Solid(scene, "Spikes", Vector3.zero, "Spikes", typeof(Spike));
                var camera = MainCamera(scene);
                var movement = camera.gameObject.AddComponent<CameraMovement>();
                Set(movement, "_backgroundCamera", Make("BackgroundCamera", camera.gameObject, typeof(Camera)).GetComponent<Camera>());
                Play(scene);
                // Places the player at the given y, runs the given seconds, and checks the
                // camera's y.
                void After(float seconds, float playerY, float low, float high)
                {
                    player.transform.position = new Vector3(0f, playerY, 0f);
                    Game.Run(seconds);
                    Assert.InRange(camera.transform.position.y, low, high);
                }

                // With the player at 10 the camera sits just under 9. A move to -10 leaves it
                // there for half a second, and at -30 it follows to about -10. After death a jump
                // to 30 does not move it.
                After(1.5f, 10f, 8.99f, 9f);
                After(0.5f, -10f, 8.99f, 9f);
                After(1.5f, -30f, -10.01f, -9.99f);
                Hit(player, spike);
                After(0.5f, 30f, -10.01f, -9.99f);

                // StopShake is called twice with the camera moved in between; the second call
                // neither resumes shaking nor moves the camera back from 50.
                var shaker = Get<Shaker>(movement, "_shaker");
                shaker.Shake(1f, 1f, 1f);
                Game.Step();
                shaker.StopShake();
                camera.transform.position = new Vector3(0f, 50f, -10f);
                shaker.StopShake();
                Assert.Equal((false, 50f), (shaker.isShaking, camera.transform.position.y));
            }
        }

        [Fact]
        public void TheSkyGradientBlendsTheBandsAroundTheCameraEvenWhenItStartsAboveTheFirst()
        {
            using (var scene = new Scene())
            {
                // The camera starts at 1500, and the two bands have red and blue bottom colours.
                MainCamera(scene).transform.position = new Vector3(0f, 1500f, -10f);
                var colorer = scene.Root("Gradients", typeof(GradientColorer)).GetComponent<GradientColorer>();
                // Gradient is a private nested type, so the array and its entries are made by
                // reflection and only bottomColor is set.
                var type = typeof(GradientColorer).GetNestedType("Gradient", BindingFlags.NonPublic);
                var gradients = Array.CreateInstance(type, 2);
                for (int i = 0; i < 2; i++)
                {
                    var gradient = Activator.CreateInstance(type);
                    type.GetField("bottomColor").SetValue(gradient, i == 0 ? Color.red : Color.blue);
                    gradients.SetValue(gradient, i);
                }
                Set(colorer, "_gradients", gradients);
                // A delegate for the same instance and method, so undo can remove a matching
                // subscription from loadedGameScene.
                var reset = (Action)Delegate.CreateDelegate(typeof(Action), colorer, "Reset");
                scene.undo = () => D.gameEvents.loadedGameScene -= reset;
                scene.Start();
                Game.Step();

                var bottom = Get<Color>(colorer, "_bottomColor");
                // The bottom colour ends up halfway between red and blue.
                Assert.Equal((0.5f, 0f, 0.5f), (bottom.r, bottom.g, bottom.b));
            }
        }

        [Fact]
        public void ALaterEnemyIsPushedAwayFromACloseOneButNotFromOneOnItsOwnSpot()
        {
            using (var scene = new Scene())
            {
                AvoidOtherEnemies Enemy(float x)
                {
                    var enemy = scene.Root("Enemy", typeof(Rigidbody2D), typeof(AvoidOtherEnemies));
                    enemy.transform.position = new Vector3(x, 0f, 0f);
                    return enemy.GetComponent<AvoidOtherEnemies>();
                }
                var (first, second, third) = (Enemy(0f), Enemy(3f), Enemy(3f));
                scene.Start();
                // Move runs in creation order. The first enemy stays still, the second, 3 units to
                // its right, is pushed right, and the third on the second's spot moves exactly
                // like the second, so the enemy sharing its spot does not push it.
                foreach (var enemy in new[] { first, second, third }) enemy.Move();

                Assert.Equal(Vector2.zero, first.GetComponent<Rigidbody2D>().velocity);
                Assert.True(second.GetComponent<Rigidbody2D>().velocity.x > 0f);
                Assert.Equal(second.GetComponent<Rigidbody2D>().velocity, third.GetComponent<Rigidbody2D>().velocity);
            }
        }

        [Fact]
        public void MusicGoesFromMenuToGameLayersOnStartAndStopsOnALostLife()
        {
            using (var scene = new Scene())
            {
                var player = Player(scene, new Vector3(0f, 10f, 0f));
                var spike = Solid(scene, "Spikes", Vector3.zero, "Spikes", typeof(Spike));
                scene.Root("Music", typeof(MusicController));
                scene.Start();
                NewRound(true);
                Assert.Single(Sources(Sounds.MenuMusic));
                // The first layer's expected volume, 0 when music is muted.
                var audible = AudioPlayer.musicMuted ? 0f : 1f;

                // Once play starts, menu music stops and all three game layers play, with only the
                // first audible.
                EngineHost.PressKey(KeyCode.Space, Game.Frame);
                Game.Run(2f);
                Assert.Empty(Sources(Sounds.MenuMusic));
                var layers = new[] { Sounds.GameMusic1, Sounds.GameMusic2, Sounds.GameMusic3 };
                Assert.Equal(new[] { audible, 0f, 0f }, layers.Select(l => Sources(l).Single().volume));

                D.gameEvents.InvokePlayerGainedALife();
                // The wrappers played so far, so Except finds the ones the hit starts.
                var before = Played();
                Hit(player, spike);
                // Losing a life with one to spare plays the short ending and stops layer 2; after
                // respawn every layer plays again.
                Assert.Contains(Sounds.GameMusicEndShort, Played().Except(before).Select(w => w.configuration));
                Assert.Empty(Sources(Sounds.GameMusic2));
                Game.Run(2.5f);
                Assert.Equal(PlayerMain.State.Alive, player.currentState);
                Assert.All(layers, l => Assert.Single(Sources(l)));

                before = Played();
                Hit(player, spike);
                // The last life plays the long ending, and within 1.6 seconds every layer has
                // stopped.
                Assert.Contains(Sounds.GameMusicEndLong, Played().Except(before).Select(w => w.configuration));
                Game.Run(1.6f);
                Assert.All(layers, l => Assert.Empty(Sources(l)));
            }
        }

        [Fact]
        public void TheDKeyKillsNobodyAndTheSpikeDetectorSlowsTimeForSpikesOnly()
        {
            using (var scene = new Scene())
            {
                var player = Player(scene, new Vector3(0f, 40f, 0f));
                scene.Root("Debug", typeof(KillPlayerWhenDPressed));
                var sensor = Make("SpikeDetector", player.gameObject, typeof(CircleCollider2D), typeof(SpikeDetector));
                var water = Solid(scene, "Water", new Vector3(0f, 41f, 0f), "Water");
                Play(scene);
                Game.Run(1.2f);

                // The D key leaves the single life and the player alive.
                EngineHost.PressKey(KeyCode.D, Game.Frame);
                Assert.Equal((1, PlayerMain.State.Alive), (D.livesTracker.livesLeft, player.currentState));

                // The detector logs a non-spike by its object name and leaves the time scale at 1.
                Assert.Contains("SpikeDetector detected something that is not Spikes: Water", Game.Logged(() => EngineHost.SendTrigger("OnTriggerEnter2D", sensor, water)));
                Game.Step();
                Assert.Equal(1f, Time.timeScale);
            }
        }
    }
}
