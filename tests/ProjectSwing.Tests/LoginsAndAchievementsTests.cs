/*
 * Tests the Facebook and Play Games login buttons and services, Firebase sign-in and save sync,
 * and the achievement unlockers, all against one booted game reached through the static `D`
 * services. Each test boots with `Game.Boot` or `FirebaseBoot`, signs in or out with the helpers
 * below, raises game events, and then steps frames so that callbacks and unlockers can react. The
 * helpers wait past the login services' 0.5 s polling, so a login or logout is seen before
 * anything is asserted. Since every test shares that global state, each one records what it
 * changes (save state, `LocalSettings`, login state, static flags on the SDK classes) and puts it
 * back in a `finally` block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Facebook.Unity;
using Firebase.Auth;
using GameEvents.EventData;
using GooglePlayGames;
using Newtonsoft.Json.Linq;
using ProjectSwing.Achievements;
using ProjectSwing.Achievements.Unlockers;
using ProjectSwing.GameEvents;
using ProjectSwing.Platforms;
using ProjectSwing.Platforms.Banners;
using ProjectSwing.Platforms.Firebase;
using ProjectSwing.Settings;
using ProjectSwing.UI.Banners;
using ProjectSwing.UI.Buttons;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using A = ProjectSwing.Achievements.AchievementList;

namespace ProjectSwing.Tests
{
    public class LoginsAndAchievementsTests
    {
        /// <summary>
        /// Reaches the private instance fields the tests write directly, such as `_loginText`,
        /// `_type` and `_backupProviders`.
        /// </summary>
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// `GetField` returns null for a name the runtime type does not declare, so a misspelled
        /// field name throws here instead of being skipped.
        /// </summary>
        static void Set(object o, string field, object value) => o.GetType().GetField(field, Private).SetValue(o, value);

        /// <summary>
        /// Tests that log in to Facebook or read the database need the wrapper's initialized flag
        /// first; `RunUntil` returning false fails the test with the message.
        /// </summary>
        static void FirebaseBoot()
        {
            Game.Boot();
            Assert.True(Game.RunUntil(() => D.firebaseWrapper.initializedObservable.value), "Firebase did not connect");
        }

        // A login button as its scene holds it: the module, a child Button, the login and logout labels.
        static (GameObject root, GameObject button, GameObject login, GameObject logout) LoginButton<T>() where T : Component
        {
            // The root is created inactive so that the module is not activated until both label
            // fields are set; Unity defers a component's activation code while its object is
            // inactive, and this root is only activated after the labels are assigned.
            var root = new GameObject(typeof(T).Name);
            root.SetActive(false);
            var button = new GameObject("Button");
            button.transform.SetParent(root.transform, false);
            button.AddComponent<Button>();
            var login = new GameObject("LoginText");
            var logout = new GameObject("LogoutText");
            login.transform.SetParent(button.transform, false);
            logout.transform.SetParent(button.transform, false);
            // The module goes on the root, while the clickable `Button` sits on the child that the
            // tests click.
            var module = root.AddComponent<T>();
            Set(module, "_loginText", login);
            Set(module, "_logoutText", logout);
            root.SetActive(true);
            return (root, button, login, logout);
        }

        // The login services poll every 0.5 s of real time: a change they never saw is no change.
        static void FacebookOut()
        {
            // The first 0.6 s lets the service notice any earlier change before the logout. The
            // second 0.6 s, longer than the 0.5 s poll, lets it notice the logout itself.
            Game.Run(0.6f);
            D.facebookLoginService.Logout();
            Game.Run(0.6f);
        }

        static void GoogleIn()
        {
            // Logs in only when needed, then waits one poll interval and requires the service to
            // report the login.
            if (!D.googleLoginService.IsLoggedIn()) D.googleLoginService.Login(null);
            Game.Run(0.6f);
            Assert.True(D.googleLoginService.IsLoggedIn());
        }

        static void GoogleOut()
        {
            if (D.googleLoginService.IsLoggedIn()) D.googleLoginService.Logout();
            Game.Run(0.6f);
        }

        // Runs `body` signed in to Play Games, then signs out and restores what LocalSettings remembered.
        static void SignedIn(Action body)
        {
            Game.Boot();
            // `GoogleIn` and `GoogleOut` rewrite `loggedInToGPGS` (the Google button test shows
            // login sets it and logout clears it), so the earlier value is captured before them
            // and written back last.
            bool remembered = LocalSettings.loggedInToGPGS;
            try
            {
                GoogleIn();
                body();
            }
            finally
            {
                GoogleOut();
                LocalSettings.loggedInToGPGS = remembered;
            }
        }

        /// <summary>
        /// Reads an achievement's state from the Play Games platform by its Google resource id;
        /// `Steps` and `Unlocked` build on it, so they report what the platform holds, not what the
        /// game thinks.
        /// </summary>
        static GooglePlayGames.BasicApi.Achievement Stored(Achievement a) => PlayGamesPlatform.Instance.GetAchievement(a.googleResourceId);
        static int Steps(Achievement a) => Stored(a).CurrentSteps;
        static bool Unlocked(Achievement a) => Stored(a).IsUnlocked;

        // The achievements freshly unlocked while `act` ran (their callbacks come on the next frame).
        static List<string> Unlocks(Action act)
        {
            // Collects the resource ids raised through `achievementUnlocked`. The handler is
            // removed in `finally`, so a failing `act` does not leave it attached to later tests.
            var ids = new List<string>();
            Action<Achievement> h = a => ids.Add(a.googleResourceId);
            D.gameEvents.achievementUnlocked += h;
            try
            {
                act();
                // One frame is needed because the unlock callbacks arrive on the next frame;
                // without it the list would come back empty.
                Game.Step();
            }
            finally { D.gameEvents.achievementUnlocked -= h; }
            return ids;
        }

        /// <summary>
        /// Scales a count to the platform's step total and rounds it. For example, (600, 3600)
        /// gives 0.1667 × `DefaultTotalSteps`, rounded to the nearest int; the `float` cast keeps
        /// 600 / 3600 from being integer division, which would give 0.
        /// </summary>
        static int Percent(int current, int needed) => Mathf.RoundToInt(PlayGamesPlatform.DefaultTotalSteps * ((float)current / needed));

        [Fact]
        public void FacebookLoginButton_SignsInToFirebase_SyncsTheSave_GivesShip10Once_AndLogsOut()
        {
            FirebaseBoot();
            // A Facebook session left over from another test is ended first, so the new button
            // starts on its login label; it is restored at the end if it was there.
            bool was = FB.IsLoggedIn;
            if (was) FacebookOut();
            // The owned ships are kept so they can be put back. `ship10` is then removed, so the
            // grant on login can be seen and counted.
            var ships = D.saveState.ownedSpaceshipIds;
            var (root, button, login, logout) = LoginButton<FacebookLoginButton>();
            try
            {
                Assert.True(login.activeSelf);
                Assert.False(logout.activeSelf);
                // Removing `ship10` must come after the button is built and before the click, so
                // that the login is what gives it back.
                D.saveState.ownedSpaceshipIds = ships.Where(s => s != "ship10").ToArray();
                // This device's save is the newer one, so the merge keeps it.
                SaveHelper.EarnCurrency(1);

                EngineHost.Click(button);
                // The click only starts the Facebook login; Firebase authenticates later, so the
                // test waits on the observable.
                Assert.True(Game.RunUntil(() => D.firebaseWrapper.isAuthenticatedObservable.value), "not authenticated");
                string uid = D.firebaseWrapper.userId;
                Assert.Equal(FirebaseAuth.DefaultInstance.CurrentUser.UserId, uid);
                JObject cloud = null;
                // Polls `users/<uid>` in the database until the cloud copy holds the local coin
                // count and `ship10`. `.Result` blocks on each read; a missing node yields null
                // JSON and another try.
                Assert.True(Game.RunUntil(() =>
                {
                    var json = D.firebaseWrapper.databaseReference.Child("users").Child(uid).GetValueAsync().Result.GetRawJsonValue();
                    cloud = json == null ? null : JObject.Parse(json);
                    return cloud != null && (int)cloud["coins"] == D.saveState.coins && cloud["ownedSpaceshipIds"].Values<string>().Contains("ship10");
                }), "the save did not reach the cloud");
                // Exactly one `ship10` shows that the merge did not give the ship twice.
                Assert.Equal(1, D.saveState.ownedSpaceshipIds.Count(s => s == "ship10"));
                Assert.False(login.activeSelf);
                Assert.True(logout.activeSelf);

                // The second click logs out. `FB.IsLoggedIn` drops at once, while the Firebase
                // flag is cleared later, hence the wait.
                EngineHost.Click(button);
                Assert.False(FB.IsLoggedIn);
                Assert.True(Game.RunUntil(() => !D.firebaseWrapper.isAuthenticatedObservable.value), "still authenticated");
                Assert.True(login.activeSelf);
                Assert.False(logout.activeSelf);
            }
            finally
            {
                // Cleanup order matters: destroy the button, end any session the test left,
                // restore the ships, and only then log back in if a session existed before.
                UnityEngine.Object.Destroy(root);
                if (FB.IsLoggedIn) FacebookOut();
                D.saveState.ownedSpaceshipIds = ships;
                if (was) D.facebookLoginService.Login(null);
                Game.Run(0.6f);
            }
        }

        [Fact]
        public void FacebookLogin_Declined_LeavesEverythingSignedOut()
        {
            FirebaseBoot();
            bool was = FB.IsLoggedIn;
            if (was) FacebookOut();
            var ships = D.saveState.ownedSpaceshipIds;
            var (root, button, login, _) = LoginButton<FacebookLoginButton>();
            // With `StandInAcceptsLogin` false the login attempt is declined, which is the case
            // under test.
            FB.StandInAcceptsLogin = false;
            try
            {
                D.saveState.ownedSpaceshipIds = ships.Where(s => s != "ship10").ToArray();
                EngineHost.Click(button);
                // `RunUntil` with a 1.5 s limit is expected to return false: neither Facebook nor
                // Firebase may become signed in within that time.
                Assert.False(Game.RunUntil(() => FB.IsLoggedIn || D.firebaseWrapper.isAuthenticatedObservable.value, 1.5f));
                Assert.True(login.activeSelf);
                Assert.DoesNotContain("ship10", D.saveState.ownedSpaceshipIds);
            }
            finally
            {
                // The flag is reset first so that the re-login below can succeed.
                FB.StandInAcceptsLogin = true;
                UnityEngine.Object.Destroy(root);
                D.saveState.ownedSpaceshipIds = ships;
                if (was) D.facebookLoginService.Login(null);
                Game.Run(0.6f);
            }
        }

        [Fact]
        public void FacebookLogin_IsKept_SoTheNextStartAuthenticatesToFirebaseWithoutANewLogin()
        {
            FirebaseBoot();
            bool was = FB.IsLoggedIn;
            var service = D.facebookLoginService;
            // `D.facebookLoginService` is replaced through its property setter by reflection, so
            // the next service can be swapped in and the original put back.
            void SetD(object value) => typeof(D).GetProperty(nameof(D.facebookLoginService)).SetValue(null, value);
            try
            {
                // A login must exist so that its saved token is there for the simulated restart to
                // use.
                if (!was) D.facebookLoginService.Login(null);
                Assert.True(Game.RunUntil(() => D.firebaseWrapper.isAuthenticatedObservable.value), "not authenticated");
                string uid = D.firebaseWrapper.userId;
                // A new start of the app: what the SDKs held in memory is gone, their files stay.
                typeof(FB).GetProperty(nameof(FB.IsInitialized)).SetValue(null, false);
                typeof(AccessToken).GetProperty(nameof(AccessToken.CurrentAccessToken)).SetValue(null, null);
                typeof(FirebaseAuth).GetProperty(nameof(FirebaseAuth.CurrentUser)).SetValue(FirebaseAuth.DefaultInstance, null);
                // A fresh service and a fresh wrapper stand for the next start. The wrapper must
                // authenticate from the kept login alone, and to the same user id as before.
                SetD(new Platforms.Facebook.FacebookLoginService());
                var next = new FirebaseWrapper();
                Assert.True(Game.RunUntil(() => next.isAuthenticatedObservable.value), "the next start did not authenticate");
                Assert.Equal(uid, next.userId);
            }
            finally
            {
                // The original service goes back before any logout, so the logout runs on the
                // service the rest of the tests use.
                SetD(service);
                if (!was) FacebookOut();
            }
        }

        [Fact]
        public void FacebookCredential_ExpiredTokenGivesNoneUntilRefreshed_ThenACredential()
        {
            Game.Boot();
            bool was = FB.IsLoggedIn;
            // The wait for a credential runs in scaled time, as during a round.
            var running = D.timeManager.AddUpdater(-1);
            // A time scale of 1 makes the updater's scaled time advance with `Game.Run`.
            running.timeScale = 1f;
            try
            {
                if (!was)
                {
                    D.facebookLoginService.Login(null);
                    // One frame lets the login take effect before the token is read.
                    Game.Step();
                }
                var token = AccessToken.CurrentAccessToken;
                // Dating the expiry one minute back makes the current token expired, which forces
                // a refresh.
                token.ExpirationTime = DateTime.Now.AddMinutes(-1);
                // Joined as the Firebase wrapper joins them.
                var provider = new AsyncCredentialProvider(new FacebookCredentialProvider());
                Credential credential = null;
                // No credential may arrive at once, and the token must still be the old one: an
                // expired token gives nothing until it is refreshed.
                provider.GetCredential(c => credential = c);
                Assert.Null(credential);
                Assert.Same(token, AccessToken.CurrentAccessToken);

                // After 0.2 s the refresh has happened. The callback now holds a credential, and
                // the current token is a different, unexpired one.
                Game.Run(0.2f);
                Assert.NotNull(credential);
                Assert.NotEqual(token.TokenString, AccessToken.CurrentAccessToken.TokenString);
                Assert.True(AccessToken.CurrentAccessToken.ExpirationTime > DateTime.Now);
            }
            finally
            {
                D.timeManager.RemoveUpdater(running);
                if (!was) D.facebookLoginService.Logout();
                Game.Run(0.6f);
            }
        }

        [Fact]
        public void GoogleLoginButton_TogglesLoginAndLabels_AndLocalSettingsRemembersIt()
        {
            Game.Boot();
            bool remembered = LocalSettings.loggedInToGPGS;
            // The button must start signed out so that its first click is a login.
            GoogleOut();
            var (root, button, login, logout) = LoginButton<GoogleLoginButton>();
            try
            {
                Assert.True(login.activeSelf);
                EngineHost.Click(button);
                // Each click is followed by 0.6 s so the service's poll sees the change before the
                // labels and `LocalSettings` are checked.
                Game.Run(0.6f);
                Assert.True(D.googleLoginService.IsLoggedIn());
                Assert.True(LocalSettings.loggedInToGPGS);
                Assert.False(login.activeSelf);
                Assert.True(logout.activeSelf);

                EngineHost.Click(button);
                Game.Run(0.6f);
                Assert.False(D.googleLoginService.IsLoggedIn());
                Assert.False(LocalSettings.loggedInToGPGS);
                Assert.True(login.activeSelf);
                Assert.False(logout.activeSelf);
            }
            finally
            {
                UnityEngine.Object.Destroy(root);
                GoogleOut();
                LocalSettings.loggedInToGPGS = remembered;
            }
        }

        [Fact]
        public void GoogleLoginService_NextStartSignsInSilentlyOnlyWhenTheLoginWasRemembered()
        {
            Game.Boot();
            bool remembered = LocalSettings.loggedInToGPGS;
            // A new start of the app: the plugin's instance is gone, its file stays.
            void Restart() => typeof(PlayGamesPlatform).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            try
            {
                GoogleIn();
                Restart();
                // Right after a login, a new service reports itself signed in without any login
                // call.
                Assert.True(new Platforms.Google.GoogleLoginService().IsLoggedIn());

                // Logging out clears the remembered login, so the next new service must report
                // itself signed out.
                D.googleLoginService.Logout();
                Restart();
                Assert.False(new Platforms.Google.GoogleLoginService().IsLoggedIn());
            }
            finally
            {
                GoogleOut();
                LocalSettings.loggedInToGPGS = remembered;
            }
        }

        [Fact]
        public void PickupUnlocker_CrystalsReportPercentages_HeartsIncrement()
        {
            SignedIn(() =>
            {
                // The heart count is read first, since this achievement only increments and
                // earlier tests may have added steps.
                int hearts = Steps(A.HeartToCatch);
                SaveHelper.EarnCurrency(5);
                D.gameEvents.InvokePlayerGainedALife();
                // One frame lets the unlockers react to the earned coins and the gained life.
                Game.Step();
                int total = D.saveState.totalCoinsCollected;
                // Novice is the lifetime coin total as a share of 5000, capped at 100; Master is
                // the same total as a share of 100000.
                Assert.Equal(Math.Min(100, Percent(total, 5000)), Steps(A.NoviceCrystalCatcher));
                Assert.Equal(Percent(total, 100000), Steps(A.MasterCrystalCatcher));
                Assert.Equal(hearts + 1, Steps(A.HeartToCatch));
                D.gameEvents.InvokeLoadedGameScene();
            });
        }

        [Fact]
        public void ScoreUnlocker_HighscoreNeverGoesDown_UntouchableNeedsAThousandWithoutAHit()
        {
            Game.Boot();
            int highscore = D.saveState.highscore;
            bool completed = LocalSettings.completedTutorial;
            SignedIn(() =>
            {
                try
                {
                    // The unlocker reacts to the highscore on the next frame, hence `Game.Step`. A
                    // highscore of 600 puts GoodPoint at 60 and Survivor at 24.
                    D.saveState.highscore = 600;
                    Game.Step();
                    Assert.Equal(60, Steps(A.GoodPoint));
                    Assert.Equal(24, Steps(A.Survivor));
                    // A lower highscore must leave GoodPoint at 60, because its steps never go
                    // down.
                    D.saveState.highscore = 300;
                    Game.Step();
                    Assert.Equal(60, Steps(A.GoodPoint));

                    // With the tutorial done, a new round and a loaded scene let the round tracker
                    // count coins.
                    LocalSettings.completedTutorial = true;
                    D.gameEvents.InvokeAboutToStartNewRound();
                    D.gameEvents.InvokeLoadedGameScene();
                    void Coins(int n) { for (int i = 0; i < n; i++) D.roundProgressTracker.CollectCoin(); }
                    Coins(199);
                    // A hit after 199 coins; by these counts, 199 more coins after it do not
                    // unlock Untouchable, and 2 beyond that (201 since the hit) do.
                    D.gameEvents.InvokePlayerCollided(5f);
                    Assert.DoesNotContain(A.Untouchable.googleResourceId, Unlocks(() => Coins(199)));
                    Assert.False(Unlocked(A.Untouchable));
                    Assert.Single(Unlocks(() => Coins(2)), A.Untouchable.googleResourceId);

                    // Game over saves the round's 2000 as the highscore.
                    Assert.Single(Unlocks(() => D.gameEvents.InvokePlayerLostAllLives()), A.GoodPoint.googleResourceId);
                    Assert.Equal(80, Steps(A.Survivor));
                }
                finally
                {
                    // A clean round is started before the saved values come back, so the round's
                    // score is not left pending.
                    D.gameEvents.InvokeAboutToStartNewRound();
                    D.gameEvents.InvokeLoadedGameScene();
                    LocalSettings.completedTutorial = completed;
                    D.saveState.highscore = highscore;
                    Game.Step();
                }
            });
        }

        [Fact]
        public void CosmeticUnlocker_OwnedCounts_CombosAtRoundStart_BoxesAndGifts()
        {
            Game.Boot();
            var chars = D.saveState.ownedCharacterIds;
            var ships = D.saveState.ownedSpaceshipIds;
            string usedChar = D.saveState.usedCharacterId, usedShip = D.saveState.usedSpaceshipId;
            bool completed = LocalSettings.completedTutorial;
            SignedIn(() =>
            {
                try
                {
                    // Two owned characters make one new; every ship makes the full garage.
                    D.saveState.ownedCharacterIds = D.shop.characterProducts.Take(2).Select(p => p.id).ToArray();
                    D.saveState.ownedSpaceshipIds = D.shop.spaceshipProducts.Select(p => p.id).ToArray();
                    Game.Step();
                    Assert.True(Unlocked(A.NewInClass));
                    Assert.False(Unlocked(A.CoolCrew));
                    Assert.True(Unlocked(A.FullGarage));

                    // These two used cosmetics with the tutorial done make the round start unlock
                    // only StinkyHands; SpecialDelivery must stay locked.
                    D.saveState.usedCharacterId = "character12";
                    D.saveState.usedSpaceshipId = "ship16";
                    LocalSettings.completedTutorial = true;
                    Assert.Single(Unlocks(() => D.gameEvents.InvokeGameStarted()), A.StinkyHands.googleResourceId);
                    Assert.False(Unlocked(A.SpecialDelivery));

                    // One baseline serves each pair (WhatsInside with GrandOpening, Unwrapped with
                    // BestBirthdayEver), so each pair must start at equal steps.
                    int box = Steps(A.WhatsInside), gift = Steps(A.Unwrapped);
                    D.gameEvents.InvokeMysteryBoxOpened(new MysteryBoxEventData { cosmeticId = "ship02" });
                    D.gameEvents.InvokeGiftOpened(new GiftEventData { coinAmount = 10 });
                    Assert.Equal(box + 1, Steps(A.WhatsInside));
                    Assert.Equal(box + 1, Steps(A.GrandOpening));
                    Assert.Equal(gift + 1, Steps(A.Unwrapped));
                    Assert.Equal(gift + 1, Steps(A.BestBirthdayEver));
                }
                finally
                {
                    // The tutorial flag and the owned and used cosmetics are restored, and a frame
                    // lets the unlocker see the original state again.
                    LocalSettings.completedTutorial = completed;
                    D.saveState.ownedCharacterIds = chars;
                    D.saveState.ownedSpaceshipIds = ships;
                    D.saveState.usedCharacterId = usedChar;
                    D.saveState.usedSpaceshipId = usedShip;
                    Game.Step();
                }
            });
        }

        [Fact]
        public void PlayUnlocker_MinesPlayTimeDaysEnemiesAndCereal_FreshUnlockIsLoggedOnce()
        {
            FirebaseBoot();
            double seconds = D.saveState.secondsPlayed;
            // The private `_firstBootTime` field is set directly further down to age the save.
            var firstBoot = typeof(SaveState).GetField("_firstBootTime", Private);
            var booted = D.saveState.firstBootTime;
            // The analytics log in the game's data folder is read further down to count unlock
            // entries.
            var log = Path.Combine(Game.DataPath, "analytics.log");
            SignedIn(() =>
            {
                try
                {
                    // Baselines first, since these achievements only add steps.
                    int boom = Steps(A.Boom), cereal = Steps(A.HungryFella), kills = Steps(A.CerealKiller);
                    D.gameEvents.InvokeConnectionPointExploded(null);
                    D.gameEvents.InvokeTookCereal();
                    Assert.Equal(boom + 1, Steps(A.Boom));
                    // Bomberman is compared against Boom's baseline, so the two must start at
                    // equal steps.
                    Assert.Equal(boom + 1, Steps(A.Bomberman));
                    Assert.Equal(cereal + 1, Steps(A.HungryFella));

                    D.saveState.secondsPlayed = 600.9;
                    D.gameEvents.InvokeGameEnded();
                    Assert.Equal(50, Steps(A.MadnessMinutes));
                    // The expectation uses the 600 whole seconds of the 600.9 played.
                    Assert.Equal(Percent(600, 3600), Steps(A.PowerHour));

                    // Checked once at start: a save first booted 8 days ago is loyal, not yet a veteran.
                    firstBoot.SetValue(D.saveState, DateTime.Now.AddDays(-8));
                    // `CheckLoyalAndVeteran` is private and runs once at start, so it is invoked
                    // by reflection on a new unlocker after the boot time has been moved back.
                    var check = typeof(PlayAchievementUnlocker).GetMethod("CheckLoyalAndVeteran", Private);
                    Assert.Equal(new[] { A.Loyal.googleResourceId }, Unlocks(() => check.Invoke(new PlayAchievementUnlocker(), null)));
                    Assert.False(Unlocked(A.Veteran));

                    // The first enemy death unlocks ImSorry, and a second death unlocks nothing
                    // new, yet both add steps to CerealKiller.
                    Assert.Equal(new[] { A.ImSorry.googleResourceId }, Unlocks(() => D.gameEvents.InvokeEnemyDeath()));
                    Assert.Empty(Unlocks(() => D.gameEvents.InvokeEnemyDeath()));
                    Assert.Equal(kills + 2, Steps(A.CerealKiller));
                    // Exactly one `unlock_achievement` line for ImSorry shows that only the fresh
                    // unlock was logged.
                    Assert.Single(File.ReadAllLines(log), l => l.Contains("unlock_achievement") && l.Contains(A.ImSorry.googleResourceId));
                }
                finally
                {
                    D.saveState.secondsPlayed = seconds;
                    firstBoot.SetValue(D.saveState, booted);
                }
            });
        }

        [Fact]
        public void Achievements_SignedOut_NothingReachesThePlatform()
        {
            Game.Boot();
            // The test needs a signed-out player. `SignedIn` reads the baseline and then signs out
            // again on its way out.
            GoogleOut();
            var watched = new[] { A.HeartToCatch, A.HungryFella, A.CerealKiller, A.WhatsInside, A.Boom };
            int[] before = null;
            SignedIn(() => before = watched.Select(Steps).ToArray());
            // While signed out, none of these events may raise an unlock, and ImSorry must stay
            // locked in the game's own achievements.
            var unlocked = Unlocks(() =>
            {
                D.gameEvents.InvokePlayerGainedALife();
                D.gameEvents.InvokeTookCereal();
                D.gameEvents.InvokeEnemyDeath();
                D.gameEvents.InvokeMysteryBoxOpened(new MysteryBoxEventData { cosmeticId = "ship02" });
                D.gameEvents.InvokeConnectionPointExploded(null);
                Assert.False(D.achievements.IsUnlocked(A.ImSorry));
            });
            Assert.Empty(unlocked);
            D.gameEvents.InvokeLoadedGameScene();
            // Signing back in must show the platform's steps exactly as they were, so nothing was
            // queued and sent later.
            SignedIn(() => Assert.Equal(before, watched.Select(Steps).ToArray()));
        }

        [Fact]
        public void ShowPlayGamesUIButton_ShowsWhenSignedIn_SignsInFirst_AndAFailedSignInDoesNothing()
        {
            Game.Boot();
            bool remembered = LocalSettings.loggedInToGPGS;
            GoogleOut();
            // Each button is built inactive so that its private `_type` is set, parsed from the
            // given name into the field's enum, before the module activates.
            GameObject Make(string type)
            {
                var go = new GameObject(type + "Button");
                go.SetActive(false);
                go.AddComponent<Button>();
                var module = go.AddComponent<ShowPlayGamesUIButton>();
                var field = module.GetType().GetField("_type", Private);
                field.SetValue(module, Enum.Parse(field.FieldType, type));
                go.SetActive(true);
                return go;
            }
            var achievements = Make("Achievements");
            var leaderboard = Make("Leaderboard");
            try
            {
                // With sign-in failing, a click must neither show the achievements UI nor leave
                // the player signed in.
                PlayGamesPlatform.SignInSucceeds = false;
                Assert.DoesNotContain("the achievements UI", Game.Logged(() => { EngineHost.Click(achievements); Game.Step(); }));
                Assert.False(D.googleLoginService.IsLoggedIn());

                PlayGamesPlatform.SignInSucceeds = true;
                // A click while signed out signs in first and then shows the leaderboard; the step
                // lets the sign-in finish.
                Assert.Contains("showing the leaderboard", Game.Logged(() => { EngineHost.Click(leaderboard); Game.Step(); }));
                Assert.True(D.googleLoginService.IsLoggedIn());
                // Once signed in, the click shows the UI at once, with no frame needed.
                Assert.Contains("showing the achievements UI", Game.Logged(() => EngineHost.Click(achievements)));
            }
            finally
            {
                PlayGamesPlatform.SignInSucceeds = true;
                UnityEngine.Object.Destroy(achievements);
                UnityEngine.Object.Destroy(leaderboard);
                GoogleOut();
                LocalSettings.loggedInToGPGS = remembered;
            }
        }

        [Fact]
        public void AchievementsBanner_OfferedWhileSignedOut_ItsButtonSignsIn()
        {
            Game.Boot();
            bool remembered = LocalSettings.loggedInToGPGS;
            GoogleOut();
            // The achievements banner is found among the banner provider's private backup
            // providers; `Single` requires exactly one of them.
            var provider = ((IBannerProvider[])D.bannerProvider.GetType().GetField("_backupProviders", Private).GetValue(D.bannerProvider))
                .OfType<AchievementsBannerProvider>().Single();
            // Counts the `bannerUpdated` events, so that every sign-in change is seen to raise
            // exactly one.
            int updates = 0;
            Action updated = () => updates++;
            provider.bannerUpdated += updated;
            // The banner as the list shows it: its prefab's instance holds a button.
            var view = new GameObject("AchievementsBanner").AddComponent<RectTransform>();
            var button = new GameObject("Button");
            button.transform.SetParent(view, false);
            button.AddComponent<Button>();
            try
            {
                var banner = provider.GetBanner();
                Assert.NotNull(banner);
                // Setup ties the banner to this view, whose child button is clicked next.
                banner.setup(view);
                EngineHost.Click(button);
                Game.Run(0.6f);
                Assert.True(D.googleLoginService.IsLoggedIn());
                // Once signed in, the provider offers no banner and has raised one update; signing
                // out offers it again and raises a second.
                Assert.Null(provider.GetBanner());
                Assert.Equal(1, updates);

                GoogleOut();
                Assert.NotNull(provider.GetBanner());
                Assert.Equal(2, updates);
            }
            finally
            {
                provider.bannerUpdated -= updated;
                UnityEngine.Object.Destroy(view.gameObject);
                GoogleOut();
                LocalSettings.loggedInToGPGS = remembered;
            }
        }

        [Fact]
        public void AndroidSavedGameTest_ShowsItsLoginStatus()
        {
            Game.Boot();
            bool remembered = LocalSettings.loggedInToGPGS;
            GoogleOut();
            Text Show()
            {
                var go = new GameObject("AndroidSavedGameTest");
                go.SetActive(false);
                var text = new GameObject("Text").AddComponent<Text>();
                Set(go.AddComponent<AndroidSavedGameTest>(), "_textField", text);
                go.SetActive(true);
                // Two frames let the component start and write its status. Both objects are then
                // destroyed and the returned `Text` is read.
                Game.Step(2);
                UnityEngine.Object.Destroy(go);
                UnityEngine.Object.Destroy(text.gameObject);
                return text;
            }
            try
            {
                // A failed sign-in shows only the login status. A successful one also reports
                // whether saved data was retrieved.
                PlayGamesPlatform.SignInSucceeds = false;
                Assert.Equal("Login status: False", Show().text);
                PlayGamesPlatform.SignInSucceeds = true;
                Assert.Equal("Login status: True\n Saved data retreived: False", Show().text);
            }
            finally
            {
                PlayGamesPlatform.SignInSucceeds = true;
                GoogleOut();
                LocalSettings.loggedInToGPGS = remembered;
            }
        }
    }
}
