/*
 * Boots the game once, waits for its Firebase connection, then drives it frame by frame through
 * Game and checks what lands in the database, in the local config file and in the analytics log.
 * Node, Read, ReadAt and Write resolve child paths from the wrapper's databaseReference and move
 * raw JSON, with reads blocking the test thread. Private fields of game objects are read and set
 * by reflection. The booted game is shared by every test, so each test puts back in finally blocks
 * what it changed: login state, event handlers, config chain fields, the local config file and the
 * database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Beldaria.Utility;
using Facebook.Unity;
using Firebase;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Unity.Editor;
using GameEvents.EventData;
using Newtonsoft.Json.Linq;
using ProjectSwing.Achievements;
using ProjectSwing.Ads;
using ProjectSwing.GameEvents;
using ProjectSwing.Gifts.Backend;
using ProjectSwing.Platforms;
using ProjectSwing.Platforms.Firebase;
using ProjectSwing.Settings;
using ProjectSwing.Shop.Backend;
using ProjectSwing.UI;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

namespace ProjectSwing.Tests
{
    /// <summary>
    /// Boot must run before any helper touches D, because every helper reaches the game through it.
    /// </summary>
    public class FirebaseTests
    {
        /// <summary>
        /// Events measures this file's length before and after an action, so only lines appended
        /// meanwhile count.
        /// </summary>
        static string AnalyticsLog => Path.Combine(Game.DataPath, "analytics.log");
        /// <summary>
        /// The remote config test saves this file's text and puts it back afterwards, deleting it
        /// if it did not exist before.
        /// </summary>
        static string LocalConfigFile => Path.Combine(Game.DataPath, "gameConfig.json");

        // Frames paced near real time, so the game's Firebase timeout (10 s of engine time) doesn't outrun the stand-in.
        static void Run(float seconds) => Game.RunUntil(() => false, seconds);

        // The booted game, once its Firebase connection is up (it comes after D's own initialization).
        static void Boot()
        {
            // Game.Boot returns at once after its first call, so later tests reuse the same game;
            // the assertion then waits up to the default 5 s of frames.
            Game.Boot();
            Assert.True(Game.RunUntil(() => D.firebaseWrapper.initializedObservable.value), "Firebase did not connect");
        }

        /// <summary>
        /// Aggregate starts at root and takes one Child per key: ("users", uid) gives
        /// root/users/uid, and no keys give root itself.
        /// </summary>
        static DatabaseReference Node(DatabaseReference root, params string[] path) =>
            path.Aggregate(root, (n, key) => n.Child(key));

        static JObject Read(params string[] path) => ReadAt(D.firebaseWrapper.databaseReference, path);

        static JObject ReadAt(DatabaseReference root, params string[] path)
        {
            // Result blocks until the read finishes; an empty node gives null raw JSON, so callers
            // use ?. on the answer.
            var json = Node(root, path).GetValueAsync().Result.GetRawJsonValue();
            return json == null ? null : JObject.Parse(json);
        }

        /// <summary>
        /// Wait blocks until the write is done; cleanup passes null json to empty a node.
        /// </summary>
        static void Write(string json, params string[] path) =>
            Node(D.firebaseWrapper.databaseReference, path).SetRawJsonValueAsync(json).Wait();

        static void LogIn()
        {
            // Login runs only when Facebook is not yet logged in; either way the test waits for
            // Firebase authentication, which follows it.
            if (!FB.IsLoggedIn) D.facebookLoginService.Login(null);
            Assert.True(Game.RunUntil(() => D.firebaseWrapper.isAuthenticatedObservable.value), "not authenticated");
        }

        // The login service polls Facebook every 0.5 s: a change it never saw is no change.
        static void LogOut()
        {
            // 0.6 s is one poll interval plus a margin, so the service has seen the current login
            // before Logout changes it.
            Run(0.6f);
            D.facebookLoginService.Logout();
            Assert.True(Game.RunUntil(() => !D.firebaseWrapper.isAuthenticatedObservable.value), "still authenticated");
        }

        /// <summary>
        /// Only instance non-public fields are searched; a misspelled name makes GetField return
        /// null and GetValue throw.
        /// </summary>
        static object Field(object o, string name) =>
            o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        static Text BarText => (Text)Field(D.notificationBar, "_mainText");

        static void ClearBar()
        {
            // Waits up to 10 s for a showing notification to end, then blanks the text, so later
            // checks of "Synced with cloud" or "" see only new messages.
            Assert.True(Game.RunUntil(() => !(bool)Field(D.notificationBar, "_isShowingNotification"), 10f));
            BarText.text = "";
        }

        static JObject SaveJson(Action<JObject> change)
        {
            // Serializing the live save gives a cloud copy in the same shape; change edits this
            // parsed copy, never D.saveState.
            var save = JObject.Parse(D.saveState.ToJson());
            change(save);
            return save;
        }

        // Events the stand-in logged while `act` ran.
        static List<JObject> Events(Action act)
        {
            // Offset 0 when the log is missing, so a log first created by act is read from its
            // start.
            long start = File.Exists(AnalyticsLog) ? new FileInfo(AnalyticsLog).Length : 0;
            act();
            if (!File.Exists(AnalyticsLog)) return new List<JObject>();
            using var stream = File.OpenRead(AnalyticsLog);
            stream.Seek(start, SeekOrigin.Begin);
            // Each non-empty line is one event object with a name and params.
            return new StreamReader(stream).ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries)
                .Select(JObject.Parse).ToList();
        }

        /// <summary>
        /// Single throws when no event or more than one event has the name, so each call also
        /// asserts that exactly one was logged.
        /// </summary>
        static JObject Params(List<JObject> events, string name) => (JObject)events.Single(e => (string)e["name"] == name)["params"];

        /// <summary>
        /// JObject.Parse accepts the single-quoted JSON the tests write; on failure the message
        /// shows the actual JSON.
        /// </summary>
        static void Same(string expected, JObject actual) =>
            Assert.True(JToken.DeepEquals(JObject.Parse(expected), actual), actual?.ToString());

        [Fact]
        public void CloudSave_LoginMergesANewerCloudSave_WritesUsersNode_AndSaysSynced()
        {
            Boot();
            // Remembered so cleanup logs out only when the test itself logged in.
            bool wasLoggedIn = FB.IsLoggedIn;
            LogIn();
            string uid = D.firebaseWrapper.userId;
            LogOut();
            // Traced: local highscore is high, cloud gets high - 10, coins + 700 and total + 1000;
            // after the merge local coins and total take the cloud's values while highscore stays
            // at high.
            D.saveState.highscore += 10;
            int coins = D.saveState.coins, total = D.saveState.totalCoinsCollected, high = D.saveState.highscore;
            Write(SaveJson(s =>
            {
                s["coins"] = coins + 700;
                s["totalCoinsCollected"] = total + 1000;
                s["highscore"] = high - 10;
            }).ToString(), "users", uid);

            // Counts savedDataInCloud raises, so the test can wait for the merged save to be
            // written.
            int cloudSaves = 0;
            Action onSaved = () => cloudSaves++;
            D.saveStateManager.savedDataInCloud += onSaved;
            // The game-over checkmark as its scene holds it: a RectTransform, the module, an obscuring graphic.
            var indicator = new GameObject("CloudSavedIndicator");
            indicator.AddComponent<RectTransform>();
            var module = indicator.AddComponent<CloudSavedIndicator>();
            // Set by reflection because no scene wires the obscuring graphic here.
            typeof(CloudSavedIndicator).GetField("_checkmarkObscurer", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(module, new GameObject("Obscurer").AddComponent<Image>());
            try
            {
                ClearBar();
                // Armed while logged out, so the announcement must come from the save that the
                // login below causes.
                D.saveNotifier.NotifyOnNextCloudSave();
                LogIn();
                Assert.Equal(uid, D.firebaseWrapper.userId);
                Assert.True(Game.RunUntil(() => cloudSaves > 0));

                Assert.Equal(coins + 700, D.saveState.coins);
                Assert.Equal(total + 1000, D.saveState.totalCoinsCollected);
                Assert.Equal(high, D.saveState.highscore);
                // The cloud node now holds the merged save, with coins from the cloud and
                // highscore from local.
                var cloud = Read("users", uid);
                Assert.Equal(coins + 700, (int)cloud["coins"]);
                Assert.Equal(high, (int)cloud["highscore"]);
                Assert.Equal("Synced with cloud", BarText.text);

                // Hidden until the player loses all lives, shown then, and hidden again within the
                // 5 s run that follows.
                Assert.False(indicator.activeSelf);
                D.gameEvents.InvokePlayerLostAllLives();
                Assert.True(indicator.activeSelf);
                Run(5);
                Assert.False(indicator.activeSelf);
            }
            finally
            {
                D.saveStateManager.savedDataInCloud -= onSaved;
                // Ends the game-over reached above, so later tests start from a new round.
                D.gameEvents.InvokeAboutToStartNewRound();
                UnityEngine.Object.Destroy(indicator);
                if (!wasLoggedIn) LogOut();
                // One frame lets Destroy take effect before the next test.
                Game.Step();
            }
        }

        [Fact]
        public void CloudSave_LoggedOutWritesNothing_OlderCloudSaveLoses_TieGoesToMoreCharacters_LateSaveIsNotAnnounced()
        {
            Boot();
            bool wasLoggedIn = FB.IsLoggedIn;
            // Preset so the finally block can restore even when a step before fails.
            int coins = 0;
            string[] owned = null;
            try
            {
                LogIn();
                string uid = D.firebaseWrapper.userId;
                // Waits for the login to have written the user's node, which the next check reads.
                Assert.True(Game.RunUntil(() => Read("users", uid) != null));
                LogOut();
                SaveHelper.EarnCurrency(3);
                // Six seconds give any write a chance; cloud coins differing from local coins
                // shows nothing was written while logged out.
                Run(6);
                Assert.NotEqual(D.saveState.coins, (int)Read("users", uid)["coins"]);

                coins = D.saveState.coins;
                int total = D.saveState.totalCoinsCollected;
                // Cloud gets coins + 50 but total - 1, so it counts as older: local coins stay,
                // and the cloud's total is overwritten with the local total.
                Write(SaveJson(s => { s["coins"] = coins + 50; s["totalCoinsCollected"] = total - 1; }).ToString(), "users", uid);
                ClearBar();
                D.saveNotifier.NotifyOnNextCloudSave();
                // Nine seconds pass before the login, so the save that follows comes late and the
                // bar must stay empty.
                Run(9);
                LogIn();
                Assert.True(Game.RunUntil(() => (int)Read("users", uid)["totalCoinsCollected"] == total));
                Assert.Equal(coins, D.saveState.coins);
                Assert.Equal("", BarText.text);

                owned = D.saveState.ownedCharacterIds;
                LogOut();
                // Total is copied unchanged, a tie; the cloud's extra character wins, bringing its
                // coins - 1 along with it.
                Write(SaveJson(s => { s["ownedCharacterIds"] = new JArray(owned.Append("character02")); s["coins"] = coins - 1; }).ToString(), "users", uid);
                LogIn();
                Assert.True(Game.RunUntil(() => D.saveState.ownedCharacterIds.Length == owned.Length + 1));
                Assert.Equal(coins - 1, D.saveState.coins);
            }
            finally
            {
                if (owned != null) D.saveState.ownedCharacterIds = owned;
                // Max keeps whichever coin count is higher after the test.
                D.saveState.coins = Math.Max(coins, D.saveState.coins);
                if (!wasLoggedIn) LogOut();
            }
        }

        static void SetField(object o, string name, object value) =>
            o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);

        // D's config chain as it stood before Firebase came up (local best, nothing read), then Firebase comes up.
        static void Reconnect(IGameConfigProvider remote)
        {
            // With the cache cleared, the next GetConfig reads the database again.
            SetField(remote, "_cachedConfig", null);
            // The chain's best provider goes back to the last one listed, as before any remote
            // answer.
            SetField(D.gameConfigProvider, "_bestProviderSoFar", D.config.gameConfigProviders.Last());
            D.firebaseWrapper._initialized.value = false;
            // Dropping to false and rising again makes the initialized value change to true, as at
            // start-up.
            D.firebaseWrapper._initialized.value = true;
        }

        static int Price(string id) => D.shop.GetProductFromId(id).model.price;

        [Fact]
        public void RemoteConfig_DatabaseConfigWinsAndIsSavedLocally_ConfigWithoutShopOrAFailedReadIsRefused()
        {
            Boot();
            // The release config lists the Firebase provider first; the test takes it from there.
            Assert.IsType<Configuration.ReleaseConfig>(D.config);
            var remote = Assert.IsType<FirebaseGameConfigProvider>(D.config.gameConfigProviders[0]);
            var chain = D.gameConfigProvider;
            // The active config and best provider are kept for the finally block to restore.
            var (active, best) = (chain.configObservable.value, Field(chain, "_bestProviderSoFar"));
            string before = File.Exists(LocalConfigFile) ? File.ReadAllText(LocalConfigFile) : null;
            var text = File.ReadAllText(Path.Combine(Application.dataPath, "Resources", "fallbackGameConfig.json"));
            // Cuts the text after its last closing brace before parsing.
            var config = JObject.Parse(text.Substring(0, text.LastIndexOf('}') + 1));
            config["shop"]["characters"]["character02"]["price"] = 4321;
            try
            {
                Write(config.ToString(), "config");
                Reconnect(remote);
                // Waits for the chain to publish a config other than the one active before.
                Assert.True(Game.RunUntil(() => chain.configObservable.value != active));
                var used = chain.configObservable.value;
                Assert.Equal(4321, used.shop.characters["character02"].price);
                Assert.Equal(4321, Price("character02"));
                // The accepted remote config is also saved locally; LocalGameConfigProvider
                // reading 4321 back proves it.
                Assert.True(Game.RunUntil(() => File.Exists(LocalConfigFile) && File.ReadAllText(LocalConfigFile) != before));
                GameConfigModel local = null;
                new LocalGameConfigProvider().GetConfig(c => local = c);
                Assert.Equal(4321, local.shop.characters["character02"].price);

                config.Remove("shop");
                Write(config.ToString(), "config");
                string saved = File.ReadAllText(LocalConfigFile);
                Reconnect(remote);
                var answers = new List<GameConfigModel>();
                remote.GetConfig(answers.Add);
                // Twelve seconds is past the 10 s Firebase timeout, so any late answer would have
                // arrived.
                Run(12);
                // A config without a shop is answered with one null, and the active config, price
                // and saved file all stay as they were.
                Assert.Equal(new GameConfigModel[] { null }, answers);
                Assert.Same(used, chain.configObservable.value);
                Assert.Equal(4321, Price("character02"));
                Assert.Equal(saved, File.ReadAllText(LocalConfigFile));

                // The database's private file path is read by reflection so the stored data can be
                // corrupted and restored.
                var database = (string)typeof(FirebaseDatabase).GetProperty("FilePath", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(FirebaseDatabase.DefaultInstance);
                var stored = File.ReadAllText(database);
                try
                {
                    // An unparsable "{" makes the next read fail, which must answer null and log
                    // the failure.
                    File.WriteAllText(database, "{");
                    var log = Game.Logged(() =>
                    {
                        remote.GetConfig(answers.Add);
                        Assert.True(Game.RunUntil(() => answers.Count == 2));
                    });
                    Assert.Null(answers[1]);
                    Assert.Contains("Failed to retrieve value for path", log);
                }
                finally
                {
                    File.WriteAllText(database, stored);
                }
            }
            finally
            {
                // Cleanup empties the config node, clears the cache and puts back the chain's
                // provider, config and local file.
                Write(null, "config");
                SetField(remote, "_cachedConfig", null);
                SetField(chain, "_bestProviderSoFar", best);
                ((Beldaria.Web.Observables.Observable<GameConfigModel>)Field(chain, "_config")).value = active;
                if (before == null) File.Delete(LocalConfigFile);
                else File.WriteAllText(LocalConfigFile, before);
            }
        }

        [Fact]
        public void TaskTimeout_AnUnfinishedTaskIsLoggedAndCalledBackOnTheMainThreadAfterTenRealSeconds()
        {
            Boot();
            // The private timeout check is invoked directly, once with a task that never finishes
            // and once with a finished one.
            var check = typeof(FirebaseWrapper).GetMethod("CheckForTaskTimeout", BindingFlags.NonPublic | BindingFlags.Instance);
            int main = Thread.CurrentThread.ManagedThreadId;
            var calls = new List<string>();
            // Each callback records its label and whether it ran on the test thread.
            Action Callback(string name) => () => calls.Add(name + (Thread.CurrentThread.ManagedThreadId == main ? " on main" : " elsewhere"));
            var (console, log) = (Console.Out, new StringWriter());
            Console.SetOut(log);
            try
            {
                // Calling from a pool thread shows that the callback is moved back to the main
                // thread.
                Task.Run(() =>
                {
                    check.Invoke(D.firebaseWrapper, new object[] { new TaskCompletionSource<bool>().Task, "pending timed out", Callback("pending") });
                    check.Invoke(D.firebaseWrapper, new object[] { Task.CompletedTask, "done timed out", Callback("done") });
                }).Wait();
                // At 9.8 s nothing has fired; 0.4 s more makes 10.2 s, past the timeout, so only
                // the pending task's callback runs.
                Game.Run(9.8f);
                Assert.Empty(calls);
                Game.Run(0.4f);
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Equal(new[] { "pending on main" }, calls);
            Assert.Contains("pending timed out", log.ToString());
            // The finished task logs nothing and calls nothing.
            Assert.DoesNotContain("done timed out", log.ToString());
        }

        [Fact]
        public void Analytics_GameEventsLandAsFirebaseEventsWithTheirParameters()
        {
            Boot();
            bool tutorialDone = LocalSettings.completedTutorial;
            // Set for the test and restored afterwards.
            LocalSettings.completedTutorial = true;
            try
            {
                // Starts a fresh round before the measured window.
                D.gameEvents.InvokeAboutToStartNewRound();
                var events = Events(() =>
                {
                    D.gameEvents.InvokePlayerInputHappened();
                    // One second between input and losing all lives makes flow_game_ended's
                    // duration positive.
                    Run(1);
                    D.gameEvents.InvokePlayerLostAllLives();
                    D.gameEvents.InvokeSegmentReached(new SegmentEventData { name = "Cave", position = 3 });
                    D.gameEvents.InvokeProductPurchased(new ShopEventData { productType = ProductType.Character, productId = "character02", price = 300 });
                    D.gameEvents.InvokeGiftGained(new GiftEventData { type = GiftType.Daily, giftAmount = 2 });
                    D.gameEvents.InvokeAdFinished(new AdEventData { type = AdType.OptIn, result = ShowResult.Finished });
                    D.gameEvents.InvokeAchievementUnlocked(new Achievement { googleResourceId = "ach_first_flight" });
                });
                Assert.Contains(events, e => (string)e["name"] == "flow_game_started");
                Assert.True((double)Params(events, "flow_game_ended")["duration"] > 0);
                Same("{'name':'Cave','position':3}", Params(events, "segment_reached"));
                Same("{'product_id':'character02','product_type':'Character','price':300}", Params(events, "product_purchased"));
                // A purchase also logs spend_virtual_currency, with the price as value and coin as
                // currency.
                Same("{'item_name':'character02','virtual_currency_name':'coin','value':300}", Params(events, "spend_virtual_currency"));
                // Gift amount is logged as a string, '2', not a number.
                Same("{'type':'Daily','amount':'2'}", Params(events, "gift_gained"));
                Same("{'status':'Finished','type':'OptIn'}", Params(events, "ad_finished"));
                Assert.Equal("ach_first_flight", (string)Params(events, "unlock_achievement")["achievement_id"]);

                // Lets any earlier currency batch flush before measuring.
                Run(10.1f);
                events = Events(() =>
                {
                    SaveHelper.EarnCurrency(5);
                    SaveHelper.EarnCurrency(7);
                    Run(10.1f);
                });
                // Earnings of 5 and 7 within 10.1 s arrive as one event of 12; Params also proves
                // there is only one.
                Assert.Equal(12, (int)Params(events, "earn_virtual_currency")["value"]);
            }
            finally
            {
                D.gameEvents.InvokeAboutToStartNewRound();
                LocalSettings.completedTutorial = tutorialDone;
            }
        }

        [Fact]
        public void Analytics_DropsEventsBeforeFirebaseIsReady_AndSkipsSegmentOne()
        {
            Boot();
            List<JObject> events;
            try
            {
                events = Events(() =>
                {
                    // With initialized false, every event in this window is dropped, including the
                    // 9 coins earned.
                    D.firebaseWrapper._initialized.value = false;
                    D.gameEvents.InvokeEnemyDeath();
                    D.gameEvents.InvokeProductPurchased(new ShopEventData { productType = ProductType.Ship, productId = "ship02", price = 90 });
                    SaveHelper.EarnCurrency(9);
                    Run(10.1f);
                });
            }
            finally
            {
                // Restored in finally so a failure here cannot leave Firebase marked down for
                // later tests.
                D.firebaseWrapper._initialized.value = true;
            }
            Assert.Empty(events);
            events = Events(() =>
            {
                // Another 10.1 s shows the 9 coins earned while not ready were not kept for later
                // either.
                Run(10.1f);
                // Segment position 1 is skipped, while position 0 is logged with its death source.
                D.gameEvents.InvokeSegmentReached(new SegmentEventData { name = "One", position = 1 });
                D.gameEvents.InvokeSegmentDeath(new SegmentEventData { name = "Zero", position = 0, duration = 2.5 }, Player.DeathSource.Spikes);
                D.gameEvents.InvokeProductUsed(new ShopEventData { productType = ProductType.Ship, productId = "ship02" });
            });
            Assert.DoesNotContain(events, e => (string)e["name"] == "earn_virtual_currency" || (string)e["name"] == "segment_reached");
            Same("{'name':'Zero','position':0,'duration':2.5,'death_source':'Spikes'}", Params(events, "segment_death"));
            Same("{'product_id':'ship02','product_type':'Ship'}", Params(events, "product_used"));
            // Using a product also logs select_content with its type and id.
            Same("{'content_type':'Ship','item_id':'ship02'}", Params(events, "select_content"));
        }

        [Fact]
        public void FirebaseTestScript_SignsInWithFacebookAndWritesItsData()
        {
            Boot();
            bool wasLoggedIn = FB.IsLoggedIn;
            // Adds the script on a new GameObject, where it signs in and writes its own data.
            var script = Game.Add<FirebaseTest>();
            try
            {
                // It points the app at its own database URL, so its data lands in that database's file.
                JObject data = null;
                // Waits for a signed-in user whose node in the script's database holds the field
                // it writes.
                Assert.True(Game.RunUntil(() => FirebaseAuth.DefaultInstance.CurrentUser != null &&
                    (data = ReadAt(FirebaseDatabase.DefaultInstance.RootReference, "users", FirebaseAuth.DefaultInstance.CurrentUser.UserId))?["ownedSpaceshipIdsd"] != null));
                var uid = FirebaseAuth.DefaultInstance.CurrentUser.UserId;
                Assert.Equal(360, (int)data["highscore"]);
                Assert.Equal("test1", (string)data["ownedSpaceshipIdsd"][0]);
                // The game's own database lacks that field, showing the script wrote to its own
                // database.
                Assert.Null(Read("users", uid)?["ownedSpaceshipIdsd"]);
            }
            finally
            {
                // Points the app back at the configured database URL for the tests that follow.
                FirebaseApp.DefaultInstance.SetEditorDatabaseUrl(D.config.firebaseSettings.databaseURL);
                UnityEngine.Object.Destroy(script.gameObject);
                if (!wasLoggedIn) LogOut();
                Game.Step();
            }
        }
    }
}
