/*
 * Runs the gift, banner, ad and notification features end to end through the booted game. Each
 * test boots, opens a Scope that snapshots the save, local settings and time provider, changes
 * that state directly, and advances frames with Game.Step or Game.Run. It then asserts on save
 * fields, raised gift and ad events, and UI objects. Private fields are read and wired through the
 * reflection helpers, and UI parts are built by hand in the shape the scene holds them. Disposing
 * Scope puts the snapshotted values back; tests that swap scene content or the tutorial flag
 * restore those in finally blocks.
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
using GameEvents.EventData;
using ProjectSwing.Ads;
using ProjectSwing.GameEvents;
using ProjectSwing.Gifts.Backend;
using ProjectSwing.Gifts.UI;
using ProjectSwing.InGameNotifications;
using ProjectSwing.Platforms;
using ProjectSwing.SceneSwitching;
using ProjectSwing.Settings;
using ProjectSwing.UI;
using ProjectSwing.UI.Banners;
using ProjectSwing.UI.Buttons;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace ProjectSwing.Tests
{
    public class GiftsAndBannersTests
    {
        /// <summary>
        /// Looks up a non-public instance field on the object's runtime type only. A private field
        /// declared on a base class is not found, so Get and Set then fail on a null FieldInfo.
        /// </summary>
        static FieldInfo Field(object o, string name) => o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
        static T Get<T>(object o, string field) => (T)Field(o, field).GetValue(o);
        static void Set(object o, string field, object value) => Field(o, field).SetValue(o, value);
        static T Add<T>(string name, Component parent) where T : Component => Game.Add<T>(name, parent.transform);
        /// <summary>
        /// A gift type missing from the dictionary counts as zero owned.
        /// </summary>
        static int Gifts(GiftType type) => D.saveState.ownedGifts.TryGetValue(type, out var n) ? n : 0;
        /// <summary>
        /// The dictionary is assigned back through the ownedGifts setter after the edit. The change
        /// then goes through the property and not only through the dictionary the getter handed
        /// out.
        /// </summary>
        static void SetGifts(GiftType type, int n)
        {
            var gifts = D.saveState.ownedGifts;
            gifts[type] = n;
            D.saveState.ownedGifts = gifts;
        }

        /// <summary>
        /// Banners are compared by their prefab names, which is what the presence and order asserts
        /// check.
        /// </summary>
        static string[] Names(IEnumerable<Banner> banners) => banners.Select(b => b.prefab.name).ToArray();

        // Records gift events; on Dispose puts back the save, local settings and ads stand-in, closes the gift
        // windows left open and destroys the objects made.
        sealed class Scope : IDisposable
        {
            /// <summary>
            /// Every GiftEventData raised through giftOpened, in order; tests sum its coin amounts
            /// against the saved coins.
            /// </summary>
            public readonly List<GiftEventData> paid = new List<GiftEventData>();
            /// <summary>
            /// Gift types passed to openedGiftWindow, in the order the windows opened.
            /// </summary>
            public readonly List<GiftType> opened = new List<GiftType>();
            public readonly List<Object> made = new List<Object>();
            /// <summary>
            /// Windows opened minus windows closed, so Dispose knows how many close events are
            /// still owed.
            /// </summary>
            int open;
            static ISaveState S => D.saveState;
            /// <summary>
            /// Field initializers run when the Scope is constructed, so these hold the values from
            /// before the test changes anything. Dispose assigns them back in the same tuple order.
            /// </summary>
            readonly (int, int, int, DateTime, DateTime, double) save = (S.coins, S.totalCoinsCollected, S.freeGiftsReceived,
                S.lastFreeGiftTimeServer, S.lastFreeGiftTimeLocal, S.secondsPlayed);
            /// <summary>
            /// Copied into a new dictionary, so later edits to the save's dictionary do not reach
            /// the snapshot.
            /// </summary>
            readonly Dictionary<GiftType, int> gifts = new Dictionary<GiftType, int>(S.ownedGifts);
            readonly (DateTime, float) local = (LocalSettings.lastOptInGiftTime, LocalSettings.lastAdTime);
            /// <summary>
            /// The array reference is kept as it is; UseNewTimeProvider assigns a new array instead
            /// of editing this one, so the kept reference still holds the old URLs.
            /// </summary>
            readonly string[] urls = ServerTimeProvider.timeServerUrls;
            readonly ServerTimeProvider time = D.serverTimeProvider;

            /// <summary>
            /// Subscribes before the test body runs; Dispose removes each of these handlers again.
            /// </summary>
            public Scope()
            {
                D.gameEvents.giftOpened += paid.Add;
                D.gameEvents.openedGiftWindow += OnOpened;
                D.gameEvents.closedGiftWindow += OnClosed;
            }

            void OnOpened(GiftType type) { opened.Add(type); open++; }
            void OnClosed() => open--;

            public void Dispose()
            {
                D.gameEvents.giftOpened -= paid.Add;
                D.gameEvents.openedGiftWindow -= OnOpened;
                while (open > 0) D.gameEvents.InvokeClosedGiftWindow();
                // Removed only after the loop above, which relies on OnClosed lowering open on
                // each forced close. Unsubscribing first would leave open above zero and the loop
                // would never end.
                D.gameEvents.closedGiftWindow -= OnClosed;
                // Components are destroyed through their GameObject so the whole hierarchy the
                // helpers built goes with them.
                made.ForEach(o => Object.Destroy(o is Component c ? c.gameObject : o));
                // The ad flags are reset to ready and Finished rather than to snapshotted values,
                // so tests that change them leave these two settings behind.
                Advertisement.StandInReady = true;
                Advertisement.StandInResult = ShowResult.Finished;
                (S.coins, S.totalCoinsCollected, S.freeGiftsReceived, S.lastFreeGiftTimeServer, S.lastFreeGiftTimeLocal, S.secondsPlayed) = save;
                S.ownedGifts = gifts;
                (LocalSettings.lastOptInGiftTime, LocalSettings.lastAdTime) = local;
                ServerTimeProvider.timeServerUrls = urls;
                // serverTimeProvider is set by reflection on the static property, the same way
                // UseNewTimeProvider replaced it, putting the provider from before the test back.
                typeof(D).GetProperty(nameof(D.serverTimeProvider)).SetValue(null, time);
                // One frame lets the Destroy calls and the restored state take effect before the
                // next test.
                Game.Step();
            }
        }

        /// <summary>
        /// Makes the save look as if no daily gift was ever taken: zero received and both last-gift
        /// times at DateTime.MinValue, then one frame.
        /// </summary>
        static void FreshDailyGift()
        {
            D.saveState.freeGiftsReceived = 0;
            D.saveState.lastFreeGiftTimeServer = D.saveState.lastFreeGiftTimeLocal = DateTime.MinValue;
            Game.Step();
        }

        // The banner prefabs hold their component, as the game's prefabs do.
        static void LoadBannerPrefabs()
        {
            // The returned prefabs are discarded; callers need only the loading done before
            // banners are instantiated.
            Resources.Load<DailyGiftBanner>("Banners/DailyGiftBanner");
            Resources.Load<OptInGiftBanner>("Banners/OptInGiftBanner");
        }

        // What BannerShower does with a banner: instantiate its prefab and set it up.
        static T Show<T>(Banner banner, Scope scope) where T : Component
        {
            LoadBannerPrefabs();
            var instance = Object.Instantiate(banner.prefab);
            // Registered before setup runs, so Dispose destroys the instance even if setup throws.
            scope.made.Add(instance);
            banner.setup(instance);
            // Returns the T on the instance's root, which is where tests read private fields such
            // as _button and _text.
            return instance.GetComponent<T>();
        }

        /// <summary>
        /// Clicks the GameObject behind the private _button field; callers assert the bool
        /// EngineHost.Click returns.
        /// </summary>
        static bool Press(Component owner) => EngineHost.Click(Get<Button>(owner, "_button").gameObject);

        // The gift window as the game scene holds it: box-opening window, buttons, reward text, double button.
        static GiftWindow NewGiftWindow(Scope scope)
        {
            // Built inactive so none of the components start before every private field below is
            // wired.
            var go = new GameObject("GiftWindow");
            go.SetActive(false);
            go.AddComponent<CanvasGroup>();
            go.AddComponent<BoxOpeningWindow>();
            var window = go.AddComponent<GiftWindow>();
            var reward = Add<GiftRewardText>("RewardText", window);
            Add<Text>("Amount", reward);
            var dbl = Add<DoubleGiftButton>("DoubleGiftButton", window);
            Set(dbl, "_button", Add<Button>("Button", dbl));
            // One particle asset serves both the confetti and the coin explosion fields.
            var particles = Resources.Load<ParticleSystem>("Particles/GiftParticles");
            // Each pair is a private GiftWindow field name and the object assigned to it. A
            // misspelt name makes Field return null and Set throw.
            foreach (var (field, value) in new (string, object)[] { ("_giftSpawnPositions", new[] { Add<RectTransform>("Spawn", window).transform }),
                ("_giftEndPosition", Add<RectTransform>("End", window)), ("_backButton", Add<Button>("Back", window)), ("_playButton", Add<Button>("Play", window)),
                ("_rewardText", reward), ("_confettiParticles", particles), ("_coinExplosionParticles", particles),
                ("_tapToOpen", Add<Image>("TapToOpen", window)), ("_doubleGiftButton", dbl) })
                Set(window, field, value);
            // Activated only after every field is set and before the caller uses it.
            go.SetActive(true);
            scope.made.Add(go);
            return window;
        }

        // Waits for the gift to fly in, taps it open and lets the reward show.
        static void TapOpen(GiftWindow window)
        {
            // 2.5 seconds covers the fly-in before the tap, and the click must land on the window
            // object itself.
            Game.Run(2.5f);
            Assert.True(EngineHost.Click(window.gameObject));
            // 1.5 more seconds let the reward finish showing before callers read coins and counts.
            Game.Run(1.5f);
        }

        /// <summary>
        /// Points the time lookup at one URL, builds a provider, installs it as
        /// D.serverTimeProvider by reflection and steps frames until retrievedServerTime fires. The
        /// wait is bounded at 400 rounds of one step plus a 5 ms sleep, at least two seconds in
        /// all. The event is asserted even for an unreachable URL, as in the offline case, where it
        /// fires without a server time.
        /// </summary>
        static void UseNewTimeProvider(string url)
        {
            ServerTimeProvider.timeServerUrls = new[] { url };
            var provider = new ServerTimeProvider();
            bool answered = false;
            provider.retrievedServerTime += (previous, time) => answered = true;
            typeof(D).GetProperty(nameof(D.serverTimeProvider)).SetValue(null, provider);
            for (int i = 0; i < 400 && !answered; i++)
            {
                Game.Step();
                Thread.Sleep(5);
            }
            Assert.True(answered);
        }

        [Fact]
        public void DailyGiftIsFreeAtFirstThenWaitsAGrowingCooldownByServerTime()
        {
            Game.Boot();
            var giver = D.dailyGiftGiver;
            // A server time days ahead of the device clock, so asserts can tell a server stamp
            // from a local one.
            var serverNow = DateTime.Now.Date.AddDays(3).AddHours(5);
            using (var server = Game.TimeServer(Game.FreeUrl(), () => serverNow))
            using (var scope = new Scope())
            {
                // Without server time the first gift is free; a later one asks for the internet.
                UseNewTimeProvider("http://127.0.0.1:1/");
                // Port 1 on the loopback address does not answer, so the provider reports back
                // with no time.
                Assert.Null(D.serverTimeProvider.currentServerTime);
                FreshDailyGift();
                // A fresh save is redeemable and off cooldown even without server time.
                Assert.True(giver.GiftRedeemable() && giver.GiftCooldownOver());
                // With one gift already taken and no server time to measure the wait, the banner
                // must show its internet notice and make its button non-interactable.
                D.saveState.freeGiftsReceived = 1;
                var offline = Show<DailyGiftBanner>(D.bannerProvider.GetBanners()[0], scope);
                Assert.True(Get<GameObject>(offline, "_internetRequired").activeSelf);
                Assert.False(Get<Button>(offline, "_button").GetComponent<CanvasGroup>().interactable);

                // The first prefix of the local time server; after this, currentServerTime equals
                // serverNow exactly.
                UseNewTimeProvider(server.Prefixes.First());
                Assert.Equal(serverNow, D.serverTimeProvider.currentServerTime);
                Game.Run(5);

                // The redeem banner's button gives the gift: both times stamped, a Daily gift, the window.
                FreshDailyGift();
                // Daily count before the press, so the assert checks an increase of exactly one.
                int daily = Gifts(GiftType.Daily);
                var redeem = Show<DailyGiftBanner>(D.bannerProvider.GetBanners()[0], scope);
                Assert.True(Press(redeem));
                // The server stamp equals the provider's time, while the local stamp lies within
                // the last two seconds of the device clock.
                Assert.Equal(D.serverTimeProvider.currentServerTime, D.saveState.lastFreeGiftTimeServer);
                Assert.InRange(D.saveState.lastFreeGiftTimeLocal, DateTime.Now.AddSeconds(-2), DateTime.Now);
                Assert.Equal((1, daily + 1), (D.saveState.freeGiftsReceived, Gifts(GiftType.Daily)));
                Assert.Equal(new[] { GiftType.Daily }, scope.opened);
                // After redeeming, the same banner's button is no longer interactable.
                Assert.False(Get<Button>(redeem, "_button").GetComponent<CanvasGroup>().interactable);

                // Redeeming early logs and changes nothing.
                Assert.False(giver.GiftCooldownOver());
                // Game.Logged captures the log output of the call. The message must contain "not
                // available", and the assert after it shows the save unchanged.
                Assert.Contains("not available", Game.Logged(giver.GiveGift));
                Assert.Equal((1, daily + 1), (D.saveState.freeGiftsReceived, Gifts(GiftType.Daily)));

                // The wait after the n-th gift, by server time only (the device clock says it is over).
                var minutes = new[] { 3, 6, 30, 60, 180, 360, 360 };
                // minutes[n - 1] is the wait expected after the n-th gift. For n = 3 the server
                // stamp is set 30 minutes less one second back, so GetTimeLeft is 1 second (to
                // three decimals) and the cooldown holds; moving the stamp to exactly 30 minutes
                // back ends it. The local stamp is reset to MinValue on each round, so only the
                // server stamp can hold the wait.
                for (int n = 1; n <= minutes.Length; n++)
                {
                    var now = D.serverTimeProvider.currentServerTime.Value;
                    D.saveState.freeGiftsReceived = n;
                    D.saveState.lastFreeGiftTimeLocal = DateTime.MinValue;
                    D.saveState.lastFreeGiftTimeServer = now.AddMinutes(-minutes[n - 1]).AddSeconds(1);
                    Assert.Equal(1, giver.GetTimeLeft().TotalSeconds, 3);
                    Assert.False(giver.GiftCooldownOver());
                    D.saveState.lastFreeGiftTimeServer = now.AddMinutes(-minutes[n - 1]);
                    Assert.True(giver.GiftCooldownOver());
                }
            }
        }

        [Fact]
        public void GiftWindowOpensOwnedBasicGiftsOneTapEachAndTheGiftButtonCountsThem()
        {
            Game.Boot();
            using (var scope = new Scope())
            {
                // Two Basic gifts: the first opens on the first tap round, the second through the
                // later taps.
                SetGifts(GiftType.Basic, 2);
                var window = NewGiftWindow(scope);
                // The button is built inactive and switched on after its fields are set. The
                // assert right after shows its text already reads the owned count.
                var go = new GameObject("GiftButton");
                go.SetActive(false);
                var giftButton = go.AddComponent<GiftButton>();
                scope.made.Add(go);
                Set(giftButton, "_amountText", Add<Text>("Amount", giftButton));
                Set(giftButton, "_background", go.AddComponent<Image>());
                Set(giftButton, "_icon", Add<Image>("Icon", giftButton));
                go.AddComponent<Button>();
                go.SetActive(true);
                var amount = Get<Text>(giftButton, "_amountText");
                Assert.Equal("2", amount.text);
                // The window starts hidden; clicking the gift button is what shows it.
                Assert.False(window.gameObject.activeSelf);

                Assert.True(EngineHost.Click(go));
                Assert.True(window.gameObject.activeSelf);
                int coins = D.saveState.coins;
                TapOpen(window);
                Assert.Equal(GiftType.Basic, scope.paid.Single().type);
                // Basic rewards lie in 50 to 200 coins, the range
                // GiftRewardsCoverTheirWholeRangeAndNothingOutside also checks.
                Assert.InRange(scope.paid[0].coinAmount, 50, 200);
                Assert.Equal(coins + scope.paid[0].coinAmount, D.saveState.coins);
                Assert.Equal(1, Gifts(GiftType.Basic));
                // The button's text follows the owned count down.
                Assert.Equal("1", amount.text);

                // The next gift comes on a tap; a tap during its fly-in only hurries it, the one after opens it.
                Assert.True(EngineHost.Click(window.gameObject));
                Game.Run(0.1f);
                Assert.True(EngineHost.Click(window.gameObject));
                Game.Run(0.5f);
                // Still one payment after the tap during the fly-in, so that tap did not open the
                // gift.
                Assert.Single(scope.paid);
                Assert.True(EngineHost.Click(window.gameObject));
                Game.Run(0.5f);
                // Coins grew by the sum of both payments.
                Assert.Equal(coins + scope.paid.Sum(p => p.coinAmount), D.saveState.coins);
                Assert.Equal(0, Gifts(GiftType.Basic));
                // With no Basic gifts left, the gift button hides itself.
                Assert.False(go.activeSelf);

                // Back closes the window; one second covers its hiding.
                Assert.True(EngineHost.Click(Get<Button>(window, "_backButton").gameObject));
                Game.Run(1);
                Assert.False(window.gameObject.activeSelf);
            }
        }

        [Fact]
        public void AfterTheLastDailyGiftAFinishedAdGivesOneMore()
        {
            Game.Boot();
            using (var scope = new Scope())
            {
                // None owned before the grant, so after opening the one given the count is back to
                // zero, the state in which the double button appears.
                SetGifts(GiftType.Daily, 0);
                var window = NewGiftWindow(scope);
                var dbl = Get<DoubleGiftButton>(window, "_doubleGiftButton");
                FreshDailyGift();
                D.dailyGiftGiver.GiveGift();
                // Hidden while the granted gift is still unopened.
                Assert.False(dbl.gameObject.activeSelf);
                TapOpen(window);
                Assert.InRange(scope.paid.Single().coinAmount, 400, 600);
                Assert.Equal(0, Gifts(GiftType.Daily));
                // Shown once the last Daily gift has been opened.
                Assert.True(dbl.gameObject.activeSelf);

                // With the ad ready and Finished as Scope's defaults, the press plays the ad and
                // one more Daily gift is owned within two frames.
                Assert.True(Press(dbl));
                Game.Step(2);
                Assert.Equal(1, Gifts(GiftType.Daily));
                TapOpen(window);
                // Two Daily payments in the Daily range: the original one and the one the ad gave.
                // The button then hides again.
                Assert.Equal(2, scope.paid.Count(p => p.type == GiftType.Daily && p.coinAmount >= 400 && p.coinAmount <= 600));
                Assert.False(dbl.gameObject.activeSelf);
            }
        }

        [Fact]
        public void OptInGiftBannerShowsWhenDueAndReadyAndOnlyAFinishedAdGivesTheGift()
        {
            Game.Boot();
            using (var scope = new Scope())
            {
                var interval = D.gameSettings.secondsBetweenOptInGifts;
                // Three resets clear any postponement left from earlier tests, which
                // PostponedBannersComeBackAfterTwoResets shows takes two resets.
                for (int i = 0; i < 3; i++) D.bannerProvider.ResetBanners();
                // Ten seconds short of the interval, the opt-in gift is not yet due.
                LocalSettings.lastOptInGiftTime = DateTime.Now.AddSeconds(10 - interval);
                Assert.DoesNotContain("OptInGiftBanner", Names(D.bannerProvider.GetBanners()));
                // Ten seconds past the interval but with no ad ready, the banner is still absent:
                // it needs to be both due and ready.
                LocalSettings.lastOptInGiftTime = DateTime.Now.AddSeconds(-10 - interval);
                Advertisement.StandInReady = false;
                Assert.DoesNotContain("OptInGiftBanner", Names(D.bannerProvider.GetBanners()));
                Advertisement.StandInReady = true;
                var banner = D.bannerProvider.GetBanners().Single(b => b.prefab.name == "OptInGiftBanner");

                int gifts = Gifts(GiftType.OptIn);
                // A skipped ad gives no gift and opens no window, and the banner stays on offer.
                Advertisement.StandInResult = ShowResult.Skipped;
                Assert.True(Press(Show<OptInGiftBanner>(banner, scope)));
                Game.Step(2);
                Assert.Equal(gifts, Gifts(GiftType.OptIn));
                Assert.Empty(scope.opened);
                Assert.Contains("OptInGiftBanner", Names(D.bannerProvider.GetBanners()));

                Advertisement.StandInResult = ShowResult.Finished;
                Assert.True(Press(Show<OptInGiftBanner>(banner, scope)));
                Game.Step(2);
                Assert.Equal(gifts + 1, Gifts(GiftType.OptIn));
                Assert.Equal(new[] { GiftType.OptIn }, scope.opened);
                // Only a finished ad stamps lastOptInGiftTime, which then keeps the banner away
                // until the interval passes again.
                Assert.InRange(LocalSettings.lastOptInGiftTime, DateTime.Now.AddSeconds(-2), DateTime.Now);
                Assert.DoesNotContain("OptInGiftBanner", Names(D.bannerProvider.GetBanners()));
            }
        }

        // Loads the game scene as SceneSwitcher does; the scene holds a TimedAdStarter.
        static List<AdEventData> LoadGameScene()
        {
            // Swaps what EngineHost builds for the game scene for a lone TimedAdStarter and waits
            // out the ads start-up delay. It then switches scenes and collects adFinished events
            // for three seconds. The finally block restores the original scene content, or removes
            // the entry when there was none, unsubscribes, and destroys every TimedAdStarter so
            // the next call starts with none.
            var scene = SceneEnum.GameScene.ToSceneName();
            EngineHost.SceneContent.TryGetValue(scene, out var content);
            EngineHost.SceneContent[scene] = () => Game.Add<TimedAdStarter>();
            var ads = new List<AdEventData>();
            Action<AdEventData> onFinished = ads.Add;
            D.gameEvents.adFinished += onFinished;
            try
            {
                // Waits until secondsSinceStartupBeforeAds plus one second have passed since
                // startup, or not at all if they already have. For example, a setting of 30 with
                // 12 seconds elapsed runs 19 seconds.
                Game.Run(Math.Max(0f, D.gameSettings.secondsSinceStartupBeforeAds + 1 - Time.realtimeSinceStartup));
                SceneSwitcher.Instance.SwitchToScene(SceneEnum.GameScene);
                Game.Run(3);
                return ads;
            }
            finally
            {
                D.gameEvents.adFinished -= onFinished;
                if (content != null) EngineHost.SceneContent[scene] = content;
                else EngineHost.SceneContent.Remove(scene);
                // Found by type rather than kept by reference, since the scene switch created the
                // starter.
                foreach (var starter in Object.FindObjectsOfType<TimedAdStarter>()) Object.Destroy(starter.gameObject);
                Game.Step();
            }
        }

        [Fact]
        public void LoadingTheGameSceneAfterEnoughPlayShowsAVideoAndStoresItsTime()
        {
            Game.Boot();
            var settings = D.gameSettings;
            using (new Scope())
            {
                // lastAdTime 0, so the gap since the last ad counts from the start of play.
                LocalSettings.lastAdTime = 0;
                // Ten seconds short of the play needed before any ad, so no ad shows.
                D.saveState.secondsPlayed = settings.secondsPlayedBeforeAds - 10;
                Assert.Empty(LoadGameScene());

                // Ten seconds past both thresholds: one Normal ad that finishes, after which
                // lastAdTime equals secondsPlayed.
                D.saveState.secondsPlayed = settings.secondsPlayedBeforeAds + settings.secondsBetweenAds + 10;
                var ad = LoadGameScene().Single();
                Assert.Equal(AdType.Normal, ad.type);
                Assert.Equal(ShowResult.Finished, ad.result);
                Assert.Equal((float)D.saveState.secondsPlayed, LocalSettings.lastAdTime);

                // The gap since lastAdTime is now secondsBetweenAds minus 10, short of the gap
                // required, so no ad shows.
                D.saveState.secondsPlayed += settings.secondsBetweenAds - 10;
                Assert.Empty(LoadGameScene());
            }
        }

        [Fact]
        public void WithoutAReadyAdNoneShowsAndAFailedTimedAdIsLoggedButStillResetsTheGap()
        {
            Game.Boot();
            var settings = D.gameSettings;
            using (var scope = new Scope())
            {
                LocalSettings.lastAdTime = 0;
                D.saveState.secondsPlayed = settings.secondsPlayedBeforeAds + settings.secondsBetweenAds + 10;
                // With no ad ready nothing shows, and lastAdTime stays at 0.
                Advertisement.StandInReady = false;
                Assert.Empty(LoadGameScene());
                Assert.Equal(0, LocalSettings.lastAdTime);

                // The double button stays hidden after the last Daily gift.
                var window = NewGiftWindow(scope);
                FreshDailyGift();
                D.dailyGiftGiver.GiveGift();
                TapOpen(window);
                Assert.Single(scope.paid);
                // The same steps show the button in AfterTheLastDailyGiftAFinishedAdGivesOneMore;
                // the difference here is that no ad is ready.
                Assert.False(Get<DoubleGiftButton>(window, "_doubleGiftButton").gameObject.activeSelf);

                Advertisement.StandInReady = true;
                Advertisement.StandInResult = ShowResult.Failed;
                List<AdEventData> ads = null;
                // A failed show is logged with its type and reported through adFinished as Failed,
                // and it still stamps lastAdTime.
                Assert.Contains("Failed to show ad of type: Normal", Game.Logged(() => ads = LoadGameScene()));
                Assert.Equal(ShowResult.Failed, ads.Single().result);
                Assert.Equal((float)D.saveState.secondsPlayed, LocalSettings.lastAdTime);
            }
        }

        [Fact]
        public void GiftRewardsCoverTheirWholeRangeAndNothingOutside()
        {
            Game.Boot();
            foreach (var (type, min, max) in new[] { (GiftType.Basic, 50, 200), (GiftType.Daily, 400, 600), (GiftType.OptIn, 200, 250) })
            {
                // 5000 draws per type against ranges of at most 151 values make both ends appear.
                // An off-by-one at either end changes the min or the max.
                var rewards = Enumerable.Range(0, 5000).Select(_ => GiftOpener.GetGiftReward(type)).ToList();
                Assert.Equal(min, rewards.Min());
                Assert.Equal(max, rewards.Max());
            }
        }

        /// <summary>
        /// Names the banners under _bannerParent from top to bottom by anchored y, dropping the
        /// "(Clone)" suffix that instantiation adds so the names match the prefabs.
        /// </summary>
        static string[] Shown(BannerShower shower) =>
            Get<RectTransform>(shower, "_bannerParent").Cast<Transform>().Select(t => (RectTransform)t)
                .OrderByDescending(t => t.anchoredPosition.y).Select(t => t.name.Replace("(Clone)", "")).ToArray();

        [Fact]
        public void AtGameOverTheShowerStacksTheBannersInOrderAndHoldsUpdatesWhileAWindowIsOpen()
        {
            Game.Boot();
            // The tutorial flag is set to true below and put back in the finally block.
            var completed = LocalSettings.completedTutorial;
            using (var scope = new Scope())
            {
                try
                {
                    LoadBannerPrefabs();
                    FreshDailyGift();
                    LocalSettings.lastOptInGiftTime = DateTime.MinValue;
                    // 1500 coins bring in MysteryBoxBanner; spending them later removes it.
                    D.saveState.coins = 1500;
                    for (int i = 0; i < 3; i++) D.bannerProvider.ResetBanners();
                    var go = new GameObject("BannerShower");
                    go.SetActive(false);
                    var shower = go.AddComponent<BannerShower>();
                    scope.made.Add(go);
                    Set(shower, "_bannerParent", Add<RectTransform>("Banners", shower));
                    Set(shower, "_spacing", 10f);
                    go.SetActive(true);
                    LocalSettings.completedTutorial = true;
                    // A freshly loaded game scene hides the shower until the player loses all
                    // lives.
                    D.gameEvents.InvokeLoadedGameScene();
                    Game.Step();
                    Assert.False(go.activeSelf);

                    D.gameEvents.InvokePlayerLostAllLives();
                    Game.Run(2);
                    // Top to bottom: daily gift, opt-in gift, mystery box.
                    Assert.Equal(new[] { "DailyGiftBanner", "OptInGiftBanner", "MysteryBoxBanner" }, Shown(shower));

                    // While the shop is open the shower keeps all three banners even though the
                    // coins are spent. The update comes after the shop closes.
                    D.gameEvents.InvokeOpenedShop();
                    SaveHelper.UseCurrency(D.saveState.coins);
                    Game.Run(2);
                    Assert.Equal(3, Shown(shower).Length);
                    D.gameEvents.InvokeClosedShop();
                    Game.Run(2);
                    Assert.Equal(new[] { "DailyGiftBanner", "OptInGiftBanner" }, Shown(shower));

                    // The opt-in instance is found by name, which starts with its prefab name.
                    var optIn = Get<RectTransform>(shower, "_bannerParent").Cast<Transform>().Single(t => t.name.StartsWith("OptIn"));
                    Assert.True(Press(optIn.GetComponent<OptInGiftBanner>()));
                    Game.Run(2);
                    // Pressing opens a gift window, and both banners stay while it is open.
                    // Closing the window lets the opt-in banner go.
                    Assert.Equal(2, Shown(shower).Length);
                    D.gameEvents.InvokeClosedGiftWindow();
                    Game.Run(2);
                    Assert.Equal(new[] { "DailyGiftBanner" }, Shown(shower));

                    // A newly loaded game scene clears the shown banners.
                    D.gameEvents.InvokeLoadedGameScene();
                    Game.Step();
                    Assert.Empty(Shown(shower));
                    D.saveState.coins = 1500;
                    D.gameEvents.InvokePlayerLostAllLives();
                    // The opt-in banner does not return because its gift was just taken, and the
                    // mystery box goes once the coins are spent.
                    Game.Step(3);
                    SaveHelper.UseCurrency(D.saveState.coins);
                    Game.Run(2);
                    Assert.Equal(new[] { "DailyGiftBanner" }, Shown(shower));
                }
                finally
                {
                    // A new round and a reloaded scene, so the shower and game state are not left
                    // at game over for the next test.
                    D.gameEvents.InvokeAboutToStartNewRound();
                    D.gameEvents.InvokeLoadedGameScene();
                    Game.Run(1.5f);
                    LocalSettings.completedTutorial = completed;
                }
            }
        }

        [Fact]
        public void PostponedBannersComeBackAfterTwoResetsAndSignInBannersFillInOnlyWhenNoOtherIsThere()
        {
            Game.Boot();
            using (var scope = new Scope())
            {
                LoadBannerPrefabs();
                FreshDailyGift();
                LocalSettings.lastOptInGiftTime = DateTime.MinValue;
                // Spending every coin keeps MysteryBoxBanner out, leaving only the two gift
                // banners.
                SaveHelper.UseCurrency(D.saveState.coins);
                // After clearing resets, the opt-in banner drops out on the reset after it was
                // offered and returns on the next one, while the daily banner stays on each call.
                for (int i = 0; i < 3; i++) D.bannerProvider.ResetBanners();
                var both = new[] { "DailyGiftBanner", "OptInGiftBanner" };
                Assert.Equal(both, Names(D.bannerProvider.GetBanners()));
                D.bannerProvider.ResetBanners();
                Assert.Equal(new[] { "DailyGiftBanner" }, Names(D.bannerProvider.GetBanners()));
                D.bannerProvider.ResetBanners();
                Assert.Equal(both, Names(D.bannerProvider.GetBanners()));
                D.bannerProvider.ResetBanners();
                D.bannerProvider.ResetBanners();
                // On its turn, but with no ad ready, the opt-in banner is still absent.
                Advertisement.StandInReady = false;
                Assert.Equal(new[] { "DailyGiftBanner" }, Names(D.bannerProvider.GetBanners()));

                // After a gift the timer shows once, then waits; with no other banner the sign-in ones fill in.
                D.dailyGiftGiver.GiveGift();
                var banners = D.bannerProvider.GetBanners();
                Assert.Equal(new[] { "DailyGiftBanner" }, Names(banners));
                // Assert.Matches treats the text as a pattern, so [23] accepts 2 or 3. That covers
                // the 3-minute wait after the first gift having just begun to run down.
                Assert.Matches("FREE LOOT IN [23] MINUTES", Get<Text>(Show<DailyGiftBanner>(banners[0], scope), "_text").text);
                D.bannerProvider.ResetBanners();
                var signIn = new List<string>();
                // Which sign-in banners appear depends on the login services' state, so the
                // expected list is built from them and must not be empty.
                if (!D.facebookLoginService.IsLoggedIn()) signIn.Add("CloudSyncBanner");
                if (!D.googleLoginService.IsLoggedIn()) signIn.Add("AchievementsBanner");
                Assert.NotEmpty(signIn);
                Assert.Equal(signIn, Names(D.bannerProvider.GetBanners()));
            }
        }

        [Fact]
        public void NotificationBarShowsNoticesInTurnByPriorityAndATapRunsTheActionAndHidesIt()
        {
            Game.Boot();
            var bar = D.notificationBar;
            var text = Get<Text>(bar, "_mainText");
            var shown = Get<RectTransform>(bar, "_barParent").gameObject;
            try
            {
                // Starts from an empty bar.
                bar.HideNotificationInstantly();
                bar.ShowNotification(new Notification { mainText = "first", priority = 0 });
                bar.ShowNotification(new Notification { mainText = "low", priority = 1 });
                bar.ShowNotification(new Notification { mainText = "high", priority = 5 });
                var seen = new List<string>();
                // Runs 900 frames and records each new text as it appears.
                for (int i = 0; i < 60 * 15; i++)
                {
                    Game.Step();
                    // A text is recorded once per showing, however many frames it stays visible.
                    // Two equal texts in a row would merge into one entry.
                    if (shown.activeSelf && (seen.Count == 0 || seen.Last() != text.text)) seen.Add(text.text);
                }
                // "first" was already showing when the others arrived, so it keeps its turn; the
                // rest go by priority, 5 before 1. The bar is hidden at the end.
                Assert.Equal(new[] { "first", "high", "low" }, seen);
                Assert.False(shown.activeSelf);

                // A notice without an action ignores the tap and is still up 1.2 seconds later.
                bar.ShowNotification(new Notification { mainText = "plain" });
                Game.Run(0.5f);
                Assert.True(EngineHost.Click(shown));
                Game.Run(1.2f);
                Assert.True(shown.activeSelf);
                bar.HideNotificationInstantly();

                int ran = 0;
                // With an action, the tap runs it exactly once and the bar is hidden 1.2 seconds
                // later.
                bar.ShowNotification(new Notification { mainText = "tap", action = () => ran++ });
                Game.Run(0.5f);
                Assert.True(EngineHost.Click(shown));
                Assert.Equal(1, ran);
                Game.Run(1.2f);
                Assert.False(shown.activeSelf);
            }
            finally
            {
                // Leaves the shared bar empty whatever the asserts did.
                bar.HideNotificationInstantly();
            }
        }
    }
}
