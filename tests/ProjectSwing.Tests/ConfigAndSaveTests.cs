/*
 * Tests how the configuration is selected, which game config provider wins, and how saves persist.
 * Each case runs against the shared booted Game host and real files under Application.dataPath and
 * persistentDataPath. Cases overwrite shipped resources, D's static properties, the remote
 * "config" entry and the save file, and rely on their finally blocks to put them back. StepUntil
 * polls asynchronous work by stepping the host. Retire and LoadedOnStart create extra
 * SaveStateManagers to watch loading and merging, then stop them from writing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Beldaria.Files;
using Beldaria.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ProjectSwing.Configuration;
using ProjectSwing.GameEvents;
using ProjectSwing.Gifts.Backend;
using ProjectSwing.Platforms;
using UnityEngine;
using Xunit;

namespace ProjectSwing.Tests
{
    public class ConfigAndSaveTests
    {
        static string Resource(string name) => Path.Combine(Application.dataPath, "Resources", name);
        static string LocalConfigCopy => Path.Combine(Application.persistentDataPath, "gameConfig.json");

        /// <summary>
        /// Steps up to 400 times, sleeping 2 ms each time so background callbacks can land. The
        /// final assert fails the case if the condition never became true.
        /// </summary>
        static void StepUntil(Func<bool> done)
        {
            for (int i = 0; i < 400 && !done(); i++)
            {
                Game.Step();
                System.Threading.Thread.Sleep(2);
            }
            Assert.True(done());
        }

        /// <summary>
        /// Swaps a static property on D by reflection; callers restore the old value in finally.
        /// </summary>
        static void SetD(string member, object value) => typeof(D).GetProperty(member).SetValue(null, value);

        /// <summary>
        /// Returns only what the provider supplies synchronously, and null if its callback comes
        /// later.
        /// </summary>
        static GameConfigModel ConfigOf(IGameConfigProvider provider)
        {
            GameConfigModel config = null;
            provider.GetConfig(c => config = c);
            return config;
        }

        // The tool never unsubscribes; a destroyed one would rewrite the fallback whenever Firebase comes up again.
        static void Forget(object observable, object subscriber)
        {
            // Rebuilds the private _changed delegate without any handler whose target is the given
            // subscriber.
            var field = observable.GetType().GetField("_changed", BindingFlags.NonPublic | BindingFlags.Instance);
            field.SetValue(observable, Delegate.Combine(((Delegate)field.GetValue(observable)).GetInvocationList().Where(h => h.Target != subscriber).ToArray()));
        }

        [Fact]
        public void SelectedConfigRoundTripsAndFallsBackToReleaseOnAMissingFileABadTypeOrABadChecksum()
        {
            var path = Resource("selected-config.txt");
            var shipped = File.ReadAllBytes(path);
            // Runs Get while capturing the log, requires the ReleaseConfig fallback, and requires
            // the given message in the log.
            void Fails(string log) => Assert.Contains(log, Game.Logged(() => Assert.IsType<ReleaseConfig>(new SelectedConfig(true).Get())));
            try
            {
                Assert.IsType<ReleaseConfig>(new SelectedConfig(true).Get());
                // Set writes the selection, and a new instance reads it back as DevelopmentConfig.
                new SelectedConfig(false).Set(typeof(DevelopmentConfig));
                Assert.IsType<DevelopmentConfig>(new SelectedConfig(true).Get());

                new SelectedConfig(false).Set(typeof(ReleaseConfig));
                // The raw text is edited without updating its checksum, so the read fails and
                // falls back.
                File.WriteAllText(path, File.ReadAllText(path).Replace("ReleaseConfig", "DevelopmentConfig"));
                Fails("Problem reading selected configuration");
                // A type that isn't a configuration, here xUnit's FactAttribute, is refused with
                // the same message.
                new SelectedConfig(false).Set(typeof(FactAttribute));
                Fails("Problem reading selected configuration");
                File.Delete(path);
                Fails("Could not find selected configuration");
            }
            finally
            {
                // Restores the shipped bytes even after the delete above.
                File.WriteAllBytes(path, shipped);
            }
        }

        [Fact]
        public void GameConfigTakesFirebaseBeforeTheLocalCopyDFollowsAndTheFallbackToolWritesIt()
        {
            Game.Boot();
            StepUntil(() => D.firebaseWrapper.initializedObservable.value);
            var active = D.gameConfigProvider.configObservable.value;
            // D.gameSettings is the very object held by the active config, not a copy of it.
            Assert.Same(active.gameSettings, D.gameSettings);
            // The shop's product ids are exactly the character keys plus the spaceship keys.
            Assert.Equal(active.shop.characters.Keys.Concat(active.shop.spaceships.Keys).OrderBy(k => k),
                D.shop.allProducts.Select(p => p.id).OrderBy(k => k));

            var remote = JObject.Parse(JsonConvert.SerializeObject(active));
            // 77 marks the remote copy, so later reads show which source a provider used.
            remote["gameSettings"]["secondsBetweenAds"] = 77;
            var seeded = false;
            D.firebaseWrapper.SetValue(remote.ToString(), ok => seeded = ok, "config");
            StepUntil(() => seeded);

            var fallbackPath = Resource("fallbackGameConfig.json");
            var shippedFallback = File.ReadAllBytes(fallbackPath);
            BaseConfig config = D.config;
            var provider = D.gameConfigProvider;
            GameObject tool = null;
            try
            {
                // Under ReleaseConfig, a new provider waits until it has taken the remote value.
                SetD("config", new ReleaseConfig());
                var release = new GameConfigProvider();
                StepUntil(() => release.configObservable.value?.gameSettings.secondsBetweenAds == 77);
                // A new local provider also sees 77, so fetching the remote value stored it
                // locally as well.
                Assert.Equal(77, ConfigOf(new LocalGameConfigProvider()).gameSettings.secondsBetweenAds);
                SetD("gameConfigProvider", release);
                Assert.Equal(77, D.gameSettings.secondsBetweenAds);

                tool = Game.Add<UpdateFallbackGameConfig>().gameObject;
                // With the local copy gone, the 77 must come from the fallback file, which the
                // tool has rewritten.
                File.Delete(LocalConfigCopy);
                Assert.Equal(77, ConfigOf(new LocalGameConfigProvider()).gameSettings.secondsBetweenAds);

                SetD("config", new DevelopmentConfig());
                var development = new GameConfigProvider();
                // DevelopmentConfig lists only the debug provider, whose settings give 60.
                Assert.IsType<DebugGameConfigProvider>(D.config.gameConfigProviders.Single());
                Assert.Equal(60, development.configObservable.value.gameSettings.secondsBetweenAds);
            }
            finally
            {
                if (tool != null)
                {
                    // Unhooked before Destroy so the destroyed tool can't rewrite the fallback
                    // later.
                    Forget(D.firebaseWrapper.initializedObservable, tool.GetComponent<UpdateFallbackGameConfig>());
                    UnityEngine.Object.Destroy(tool);
                }
                SetD("config", config);
                SetD("gameConfigProvider", provider);
                File.WriteAllBytes(fallbackPath, shippedFallback);
                File.Delete(LocalConfigCopy);
                seeded = false;
                // Writes JSON null over the remote entry and waits for confirmation, so later
                // cases don't race against the write.
                D.firebaseWrapper.SetValue("null", ok => seeded = ok, "config");
                StepUntil(() => seeded);
            }
        }

        [Fact]
        public void LocalConfigReadsItsCopyElseTheFallbackAndRefusesATamperedOrIncompleteCopy()
        {
            Game.Boot();
            // Deleting the copy first makes this read return the fallback's value as the baseline.
            File.Delete(LocalConfigCopy);
            var fallback = ConfigOf(new LocalGameConfigProvider()).gameSettings.secondsBetweenAds;
            try
            {
                // Stores the debug provider's config, with 60, as the local copy.
                LocalGameConfigProvider.SavePersistentDatabase(new DebugGameConfigProvider());
                Assert.Equal(60, ConfigOf(new LocalGameConfigProvider()).gameSettings.secondsBetweenAds);

                // Changing 60 to 61 breaks the checksum. The provider logs "tampered", uses the
                // fallback, and still reports itself initialized.
                File.WriteAllText(LocalConfigCopy, File.ReadAllText(LocalConfigCopy).Replace("60", "61"));
                LocalGameConfigProvider local = null;
                Assert.Contains("tampered", Game.Logged(() => local = new LocalGameConfigProvider()));
                Assert.Equal(fallback, ConfigOf(local).gameSettings.secondsBetweenAds);
                Assert.True(local.initializedObservable.value);

                // A correctly checksummed copy still needs both sections. Settings without a shop,
                // and a shop without settings, are each logged as invalid JSON and replaced by the
                // fallback.
                new ChecksumFile(LocalConfigCopy, "GAME_CONFIG_CHECKSUM_SECRET_PLACEHOLDER").WriteAllText(
                    "{\"gameSettings\":{\"secondsPlayedBeforeAds\":1,\"secondsBetweenAds\":1,\"secondsSinceStartupBeforeAds\":1,\"secondsBetweenOptInGifts\":1}}");
                Assert.Contains("invalid JSON", Game.Logged(() => local = new LocalGameConfigProvider()));
                Assert.Equal(fallback, ConfigOf(local).gameSettings.secondsBetweenAds);
                new ChecksumFile(LocalConfigCopy, "GAME_CONFIG_CHECKSUM_SECRET_PLACEHOLDER").WriteAllText("{\"shop\":{\"characters\":{},\"spaceships\":{}}}");
                Assert.Contains("invalid JSON", Game.Logged(() => local = new LocalGameConfigProvider()));
                Assert.Equal(fallback, ConfigOf(local).gameSettings.secondsBetweenAds);
            }
            finally
            {
                File.Delete(LocalConfigCopy);
            }
        }

        // A second manager, joined as the initializer joins it, then left with no storage so it writes nothing more.
        static SaveStateManager Retire(SaveStateManager manager)
        {
            // Replaces the private storage list with an empty array so this manager saves nowhere
            // from now on.
            typeof(SaveStateManager).GetField("_saveStorages", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, new ISaveStorage[0]);
            return manager;
        }

        static SaveState OnDisk()
        {
            SaveState state = null;
            // Yields the state only if LoadSave calls back synchronously, and null otherwise.
            new LocalSaveStorage().LoadSave(s => state = s);
            return state;
        }

        static void Write(SaveState state) => new LocalSaveStorage().WriteSave(state, ok => Assert.True(ok));

        /// <summary>
        /// Writes the given save, then builds a retired manager that loads and merges it during
        /// construction, and returns the merged state.
        /// </summary>
        static ISaveState LoadedOnStart(SaveState onDisk)
        {
            Write(onDisk);
            return Retire(new SaveStateManager()).saveBroadcaster.currentSaveState;
        }

        [Fact]
        public void SaveIsWrittenEveryFiveSecondsAndLoadedAndRewrittenByANewManager()
        {
            Game.Boot();
            var path = LocalSaveStorage.SAVE_LOCATION;
            var old = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // The highscore bump is undone in finally and written back.
            D.saveState.highscore += 1;
            try
            {
                // Backdating the file means a newer write time can only come from the periodic
                // save.
                File.SetLastWriteTimeUtc(path, old);
                StepUntil(() => File.GetLastWriteTimeUtc(path) > old);
                Assert.Equal(D.saveState.ToJson(), OnDisk().ToJson());

                Write(new SaveState { coins = 55, totalCoinsCollected = 123456, highscore = 3 });
                File.SetLastWriteTimeUtc(path, old);
                var manager = new SaveStateManager();
                // The new manager has already loaded the 55 coins by the end of its constructor.
                Assert.Equal(55, manager.saveBroadcaster.currentSaveState.coins);
                Game.Step();
                // Retired after one step; the file's newer time and its 123456 total show the
                // manager rewrote the file in that step.
                Retire(manager);
                Assert.True(File.GetLastWriteTimeUtc(path) > old);
                Assert.Equal(123456, OnDisk().totalCoinsCollected);
            }
            finally
            {
                D.saveState.highscore -= 1;
                Write((SaveState)D.saveState);
            }
        }

        [Fact]
        public void LoadedSaveMergesByTotalCoinsThenCharactersThenCoinsKeepsTheBestHighscoreAndIgnoresATamperedFile()
        {
            Game.Boot();
            var current = (SaveState)D.saveState;
            try
            {
                // Each case writes a save, has a new manager load it, and checks what the merge
                // kept against the live save.
                Assert.Equal(10, LoadedOnStart(new SaveState { totalCoinsCollected = 10, coins = 3 }).totalCoinsCollected);
                Assert.Equal(2, LoadedOnStart(new SaveState { ownedCharacterIds = new[] { "character01", "character02" }, coins = -5 }).ownedCharacterIds.Length);
                Assert.Equal(4, LoadedOnStart(new SaveState { coins = 4 }).coins);
                // A lower total loses despite more coins and characters, so the merged coins are
                // 0.
                var fewerTotal = LoadedOnStart(new SaveState { totalCoinsCollected = -1, coins = 100, ownedCharacterIds = new[] { "character01", "character02" } });
                Assert.Equal(0, fewerTotal.coins);
                // The higher highscore of 9 is kept, but the loaded usedCharacterId is not.
                var tie = LoadedOnStart(new SaveState { highscore = 9, usedCharacterId = "character02" });
                Assert.Equal(9, tie.highscore);
                Assert.Equal("character01", tie.usedCharacterId);

                Write(new SaveState { coins = 50, totalCoinsCollected = 50 });
                // Turning 50 into 51 breaks the checksum, so the manager logs "tampered" and
                // ignores the file.
                File.WriteAllText(LocalSaveStorage.SAVE_LOCATION, File.ReadAllText(LocalSaveStorage.SAVE_LOCATION).Replace("50", "51"));
                SaveStateManager manager = null;
                Assert.Contains("tampered", Game.Logged(() => manager = Retire(new SaveStateManager())));
                Assert.Equal(0, manager.saveBroadcaster.currentSaveState.coins);

                var editor = new EditorSaveStorage();
                var results = new List<object>();
                editor.LoadSave(s => results.Add(s));
                editor.WriteSave(current, ok => results.Add(ok));
                // EditorSaveStorage loads null and reports every write as failed.
                Assert.Equal(new object[] { null, false }, results);
            }
            finally
            {
                Write(current);
            }
        }

        [Fact]
        public void SaveHelperChangesTheSaveAndRaisesItsEvents()
        {
            Game.Boot();
            var raised = new List<string>();
            var b = D.saveBroadcaster;
            Action coins = () => raised.Add("coins"), save = () => raised.Add("save"), gifts = () => raised.Add("gifts");
            Action<int> gained = n => raised.Add("gained " + n), used = n => raised.Add("used " + n);
            Action<global::GameEvents.EventData.GiftEventData> gift = g => raised.Add("gift " + g.type + " " + g.giftAmount);
            b.coinsChanged += coins; b.saveChanged += save; b.ownedGiftsChanged += gifts;
            D.gameEvents.currencyGained += gained; D.gameEvents.currencyUsed += used; D.gameEvents.giftGained += gift;
            int coinsBefore = D.saveState.coins, totalBefore = D.saveState.totalCoinsCollected;
            int giftsBefore = D.saveState.ownedGifts.TryGetValue(GiftType.Basic, out var n) ? n : 0;
            try
            {
                SaveHelper.EarnCurrency(5);
                SaveHelper.UseCurrency(3);
                // EarnCurrency raises coinsChanged, saveChanged twice, then currencyGained.
                // UseCurrency raises coinsChanged, saveChanged, then currencyUsed.
                Assert.Equal(new[] { "coins", "save", "save", "gained 5", "coins", "save", "used 3" }, raised);
                Assert.Equal(coinsBefore + 2, D.saveState.coins);
                Assert.Equal(totalBefore + 5, D.saveState.totalCoinsCollected);

                raised.Clear();
                SaveHelper.AddGifts(GiftType.Basic, 2);
                SaveHelper.RemoveGift(GiftType.Basic);
                Assert.Equal(giftsBefore + 1, D.saveState.ownedGifts[GiftType.Basic]);
                // Adding gifts raises ownedGiftsChanged, saveChanged, then giftGained with the
                // type and amount. Removing one raises no gift event.
                Assert.Equal(new[] { "gifts", "save", "gift Basic 2", "gifts", "save" }, raised);
            }
            finally
            {
                b.coinsChanged -= coins; b.saveChanged -= save; b.ownedGiftsChanged -= gifts;
                D.gameEvents.currencyGained -= gained; D.gameEvents.currencyUsed -= used; D.gameEvents.giftGained -= gift;
                D.saveState.coins = coinsBefore;
                D.saveState.totalCoinsCollected = totalBefore;
                // Removes the one gift left over from adding 2 and removing 1, restoring the
                // count.
                SaveHelper.RemoveGift(GiftType.Basic);
            }
        }
    }
}
