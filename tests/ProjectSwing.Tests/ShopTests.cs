using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameEvents.EventData;
using ProjectSwing.Gifts.UI;
using ProjectSwing.Player;
using ProjectSwing.Shop.Backend;
using ProjectSwing.Shop.UI;
using ProjectSwing.UI;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace ProjectSwing.Tests
{
    public class ShopTests
    {
        static T Set<T>(T target, string field, object value)
        {
            // GetField with DeclaredOnly never returns a base class's private field, so the loop
            // walks each base type in turn to reach fields declared on a parent component.
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    f.SetValue(target, value);
                    return target;
                }
            }
            // A renamed or removed field fails the test here instead of leaving the component half
            // wired.
            throw new MissingFieldException(field);
        }

        static GameObject UI(string name, Transform parent, float w = 100, float h = 100)
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>().sizeDelta = new Vector2(w, h);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        static T UI<T>(string name, Transform parent) where T : Component => UI(name, parent).AddComponent<T>();

        // The shop screen as the menu scene holds it: the two carousels, their purchase buttons, previews and description.
        sealed class ShopScreen : IDisposable
        {
            public readonly GameObject root = UI("ShopCanvas", null);
            public readonly CharacterList characters;
            public readonly SpaceshipList ships;
            public readonly PurchaseButton characterButton, shipButton;
            public readonly CosmeticPreview characterPreview, shipPreview;
            public readonly Text description;

            public ShopScreen()
            {
                root.SetActive(false);
                root.AddComponent<Canvas>();
                var shop = UI("CharacterShop", root.transform);
                shop.AddComponent<CanvasGroup>();
                Set(shop.AddComponent<CharacterShop>(), "_backButtons", new[] { UI<Button>("Back", shop.transform) });
                characters = List<CharacterList>(shop.transform);
                ships = List<SpaceshipList>(shop.transform);
                characterButton = Button("CharacterButton", shop.transform);
                shipButton = Button("SpaceshipButton", shop.transform);
                characterPreview = UI<CosmeticPreview>("CharacterPreview", shop.transform);
                shipPreview = UI<CosmeticPreview>("SpaceshipPreview", shop.transform);
                description = UI<Text>("Description", shop.transform);
                var setup = shop.AddComponent<CurrentSetupPreview>();
                Set(setup, "_characterList", characters);
                Set(setup, "_spaceshipList", ships);
                Set(setup, "_characterButton", characterButton);
                Set(setup, "_spaceshipButton", shipButton);
                Set(setup, "_characterPreview", characterPreview);
                Set(setup, "_spaceshipPreview", shipPreview);
                Set(setup, "_descriptionText", description);
                root.SetActive(true);
                Game.Step();
                D.gameEvents.InvokeOpenedShop();
                Game.Run(0.6f);
            }

            static T List<T>(Transform parent) where T : CosmeticProductList
            {
                var list = UI(typeof(T).Name, parent, 1000, 300).AddComponent<T>();
                var viewport = UI("Viewport", list.transform, 1000, 300).GetComponent<RectTransform>();
                var cell = UI("Cell", list.transform, 200, 200);
                // The template cell is inactive, so the activeInHierarchy filter in Tap never
                // picks it up.
                cell.SetActive(false);
                cell.AddComponent<Button>();
                cell.AddComponent<CosmeticProductItem>().preview = UI<CosmeticPreview>("Preview", cell.transform);
                Set(list, "_Params", new CosmeticListParams { viewport = viewport, contentSpacing = 50, itemPrefab = cell.GetComponent<RectTransform>() });
                return list;
            }

            static PurchaseButton Button(string name, Transform parent)
            {
                var go = UI(name, parent);
                var button = go.AddComponent<PurchaseButton>();
                Set(button, "_button", go.AddComponent<Button>());
                Set(button, "_priceText", UI<Text>("Price", go.transform));
                return button;
            }

            // Taps the visible cell `offset` places right of the centred one, and waits out the snap.
            public void Tap(CosmeticProductList list, int offset)
            {
                var cells = list.GetComponentsInChildren<CosmeticProductItem>().Where(c => c.gameObject.activeInHierarchy)
                    .OrderBy(c => c.transform.position.x).ToList();
                // The centred cell is the one within 1 unit of the list's own x. Cells are sorted
                // left to right, so a negative offset taps a cell to its left.
                int centre = cells.FindIndex(c => Mathf.Abs(c.transform.position.x - list.transform.position.x) < 1f);
                Assert.True(EngineHost.Click(cells[centre + offset].gameObject));
                Game.Run(0.6f);
            }

            public void TapUntil(CosmeticProductList list, string id)
            {
                // Stops after 20 taps so an id the list never reaches fails the assert instead of
                // looping forever.
                for (int i = 0; i < 20 && list.currentProduct.id != id; i++) Tap(list, 1);
                Assert.Equal(id, list.currentProduct.id);
            }

            public void Dispose()
            {
                D.gameEvents.InvokeClosedShop();
                Game.Run(0.6f);
                Object.Destroy(root);
                // Object.Destroy only takes effect at the end of a frame, so this step clears the
                // canvas before the next test builds its own.
                Game.Step();
            }
        }

        // Restores the save's coins, owned and used cosmetics after a test.
        sealed class SaveScope : IDisposable
        {
            /// <summary>
            /// Field initialisers run before the constructor body, so these hold the save as it was
            /// before the constructor overwrites it. Coins are not changed here but are still
            /// restored on Dispose.
            /// </summary>
            readonly int coins = D.saveState.coins;
            readonly string character = D.saveState.usedCharacterId, ship = D.saveState.usedSpaceshipId;
            readonly string[] characters = D.saveState.ownedCharacterIds, ships = D.saveState.ownedSpaceshipIds;

            public SaveScope(params string[] owned)
            {
                // character01 and ship01 are always owned. Extra ids are sorted into characters or
                // ships by their prefix, so "character02" lands only in ownedCharacterIds.
                D.saveState.ownedCharacterIds = new[] { "character01" }.Concat(owned.Where(o => o.StartsWith("character"))).ToArray();
                D.saveState.ownedSpaceshipIds = new[] { "ship01" }.Concat(owned.Where(o => o.StartsWith("ship"))).ToArray();
                D.saveState.usedCharacterId = "character01";
                D.saveState.usedSpaceshipId = "ship01";
            }

            public void Dispose()
            {
                D.saveState.coins = coins;
                D.saveState.usedCharacterId = character;
                D.saveState.usedSpaceshipId = ship;
                D.saveState.ownedCharacterIds = characters;
                D.saveState.ownedSpaceshipIds = ships;
            }
        }

        /// <summary>
        /// Sets the equipped id before the screen is built so the list centres on it. It must come
        /// after SaveScope, whose constructor resets usedCharacterId to character01.
        /// </summary>
        static ShopScreen Equipped(string character)
        {
            D.saveState.usedCharacterId = character;
            return new ShopScreen();
        }

        static ICosmeticProduct Product(string id) => (ICosmeticProduct)D.shop.GetProductFromId(id);

        [Fact]
        public void BrowseListsTheConfigsCosmeticsCentresTheEquippedOneAndThePreviewFollows()
        {
            Game.Boot();
            var ship10 = Product("ship10");
            Assert.Equal(ItemStatus.Secret, ship10.model.status);
            // ship10's prefab is a shared asset, so the renderer added here is removed in the
            // finally block to keep it from leaking into other tests.
            var renderer = ship10.information.prefab.AddComponent<SpriteRenderer>();
            using (new SaveScope("character02"))
            using (var shop = Equipped("character02"))
            {
                try
                {
                    Assert.Equal("character02", shop.characters.currentProduct.id);
                    Assert.Equal("character02", D.saveState.usedCharacterId);
                    Assert.Equal("ship01", shop.ships.currentProduct.id);
                    Assert.Equal(Product("character02").information.description + "\n" + Product("ship01").information.description, shop.description.text);
                    var config = D.gameConfigProvider.configObservable.value.shop.spaceships.Keys;
                    Assert.Equal(config, D.shop.spaceshipProducts.Select(p => p.id));
                    // The list wraps: one step left of ship01 is the last configured ship, and ten
                    // steps right from there visit the first ten ships in config order.
                    shop.Tap(shop.ships, -1);
                    Assert.Equal(config.Last(), shop.ships.currentProduct.id);
                    var seen = new List<string>();
                    for (int i = 0; i < 10; i++)
                    {
                        shop.Tap(shop.ships, 1);
                        seen.Add(shop.ships.currentProduct.id);
                    }
                    Assert.Equal(config.Take(10), seen);
                    Assert.Equal("ship10", seen.Last());
                    // A secret ship shows "???" in place of its description, is drawn with the
                    // spriteSecret material and is never equipped by scrolling.
                    Assert.Equal(Product("character02").information.description + "\n???", shop.description.text);
                    var shown = shop.shipPreview.GetComponentsInChildren<SpriteRenderer>();
                    Assert.Single(shown);
                    Assert.Same(Resources.Load<Material>("Materials/spriteSecret"), shown[0].material);
                    Assert.Equal("ship01", D.saveState.usedSpaceshipId);
                }
                finally
                {
                    Object.Destroy(renderer);
                }
            }
        }

        // The player's visuals as the player prefab holds them: under the body, with the trail beside.
        static PlayerVisuals Player()
        {
            var player = new GameObject("Player");
            // The player stays inactive until the trail and visuals are wired, for the same reason
            // as the shop root.
            player.SetActive(false);
            player.AddComponent<Rigidbody2D>();
            var visuals = Game.Add<PlayerVisuals>("Visuals", player.transform);
            var trail = Game.Add<PlayerTrail>("Trail", player.transform);
            Set(trail, "_defaultTrail", new GameObject("DefaultTrail"));
            Set(visuals, "_trail", trail);
            player.SetActive(true);
            return visuals;
        }

        static GameObject Shown(PlayerVisuals visuals, string id)
        {
            var instances = (Dictionary<string, GameObject>)typeof(PlayerVisuals).GetField("_characterIdToInstance", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(visuals);
            // Returns null both for a character that was never instantiated and for one whose
            // instance is hidden.
            return instances.TryGetValue(id, out var go) && go.activeSelf ? go : null;
        }

        [Fact]
        public void CentringAnOwnedItemOrARandomOneEquipsItAndThePlayerFollowsButScrollingToAnUnownedOneDoesNot()
        {
            Game.Boot();
            using (new SaveScope("character02"))
            using (var shop = new ShopScreen())
            {
                var visuals = Player();
                try
                {
                    Assert.NotNull(Shown(visuals, "character01"));
                    shop.Tap(shop.characters, 1);
                    Assert.Equal("character02", D.saveState.usedCharacterId);
                    Assert.NotNull(Shown(visuals, "character02"));
                    Assert.Null(Shown(visuals, "character01"));

                    // character03 is not owned, so centring it leaves the equipped character02 in
                    // place.
                    shop.Tap(shop.characters, 1);
                    Assert.Equal("character03", shop.characters.currentProduct.id);
                    Assert.Equal("character02", D.saveState.usedCharacterId);

                    // Only character01 and character02 are owned and character02 is equipped, so
                    // the random pick can only be character01. The half-second run lets the list
                    // scroll to it.
                    shop.characters.SelectRandomCosmetic();
                    Assert.Equal("character01", D.saveState.usedCharacterId);
                    Game.Run(0.6f);
                    Assert.Equal("character01", shop.characters.currentProduct.id);
                    Assert.NotNull(Shown(visuals, "character01"));
                }
                finally
                {
                    // The visuals sit under the Player object, so destroying the parent removes
                    // the whole player.
                    Object.Destroy(visuals.transform.parent.gameObject);
                }
            }
        }

        [Fact]
        public void TheBuyButtonBuysAnItemWithEnoughCoinsAndRefusesWithTooFew()
        {
            Game.Boot();
            using (new SaveScope())
            using (var shop = new ShopScreen())
            {
                var price = shop.characterButton.GetComponentInChildren<Text>(true);
                // The button is hidden for an owned item, and character01 is owned from the start.
                Assert.False(shop.characterButton.gameObject.activeSelf);
                shop.Tap(shop.characters, 1);
                Assert.Equal("character02", shop.characters.currentProduct.id);
                Assert.Equal(300, shop.characters.currentProduct.model.price);
                // Coins are set after the tap. The asserts that follow show the button responds to
                // later coin changes. 500 − 300 leaves 200.
                D.saveState.coins = 500;
                Assert.True(shop.characterButton.gameObject.activeSelf);
                Assert.Equal("300", price.text);
                Assert.True(EngineHost.Click(shop.characterButton.gameObject));
                Assert.Equal(200, D.saveState.coins);
                Assert.Contains("character02", D.saveState.ownedCharacterIds);
                Assert.Equal("character02", D.saveState.usedCharacterId);
                Assert.False(shop.characterButton.gameObject.activeSelf);

                shop.Tap(shop.characters, 1);
                // With 100 coins against character03's price, the click goes through but buys
                // nothing and leaves coins and the equipped item as they were.
                D.saveState.coins = 100;
                Assert.True(shop.characterButton.gameObject.activeSelf);
                Assert.True(EngineHost.Click(shop.characterButton.gameObject));
                Assert.Equal(100, D.saveState.coins);
                Assert.DoesNotContain("character03", D.saveState.ownedCharacterIds);
                Assert.Equal("character02", D.saveState.usedCharacterId);
            }
        }

        // The mystery-box window as the menu scene holds it, its box prefab (kept under an inactive holder) and a banner.
        sealed class MysteryBoxScreen : IDisposable
        {
            public readonly GameObject root = UI("MysteryBoxCanvas", null), prefabs = new GameObject("Prefabs");
            public readonly GameObject window, back, banner;
            public readonly List<MysteryBoxEventData> opened = new List<MysteryBoxEventData>();

            public MysteryBoxScreen()
            {
                root.SetActive(false);
                // The holder is inactive, so the box prefab under it never wakes on its own. The
                // smoke sits beside the box, not under it.
                prefabs.SetActive(false);
                root.AddComponent<Canvas>();
                var box = new GameObject("MysteryBox");
                box.transform.SetParent(prefabs.transform, false);
                var mysteryBox = box.AddComponent<MysteryBox>();
                box.AddComponent<OpenableBehaviour>();
                Set(mysteryBox, "_cosmeticShipPreview", Game.Add<CosmeticPreview>("ShipPreview", box.transform));
                Set(mysteryBox, "_cosmeticCharacterPreview", Game.Add<CosmeticPreview>("CharacterPreview", box.transform));
                Set(mysteryBox, "_glass", Game.Add<Transform>("Glass", box.transform).gameObject);
                Set(mysteryBox, "_smokeParticles", Game.Add<ParticleSystem>("Smoke", prefabs.transform));
                Set(mysteryBox, "_countingText", Game.Add<CountingText>("Counter", box.transform));

                window = UI("MysteryBoxWindow", root.transform);
                window.AddComponent<CanvasGroup>();
                window.AddComponent<BoxOpeningWindow>();
                var module = window.AddComponent<MysteryBoxWindow>();
                back = UI("Back", window.transform);
                Set(module, "_mysteryBoxPrefab", mysteryBox);
                Set(module, "_boxSpawnPosition", UI("Spawn", window.transform).transform);
                Set(module, "_boxEndPosition", UI("End", window.transform).GetComponent<RectTransform>());
                Set(module, "_backButton", back.AddComponent<Button>());
                banner = UI("MysteryBoxBanner", root.transform);
                Set(banner.AddComponent<MysteryBoxBanner>(), "_button", banner.AddComponent<Button>());
                root.SetActive(true);
                D.gameEvents.mysteryBoxOpened += opened.Add;
                Game.Step();
            }

            public bool BannerShown => D.bannerProvider.GetBanners().Any(b => b.prefab == Resources.Load<RectTransform>("Banners/MysteryBoxBanner"));

            // Opens a box from the banner, taps it open once it has flown in, and returns the cosmetic it gave.
            public ICosmeticProduct Open()
            {
                int count = opened.Count;
                Assert.True(EngineHost.Click(banner));
                Assert.Equal(count + 1, opened.Count);
                Assert.True(window.activeInHierarchy);
                Assert.False(back.activeSelf);
                // The window is clicked only after the box has flown in. The back button stays
                // hidden until the reveal has finished.
                Game.Run(2.5f);
                Assert.True(EngineHost.Click(window));
                Game.Run(2f);
                Assert.True(back.activeSelf);
                var product = Product(opened.Last().cosmeticId);
                var preview = window.GetComponentsInChildren<CosmeticPreview>().Single(p => p.name == (product is CharacterProduct ? "CharacterPreview" : "ShipPreview"));
                Assert.Equal(1, preview.transform.childCount);
                // Opening removes the glass, and the matching preview holds exactly one child, the
                // cosmetic given.
                Assert.DoesNotContain(window.GetComponentsInChildren<Transform>(), t => t.name == "Glass");
                Assert.True(EngineHost.Click(back));
                Game.Run(0.6f);
                Assert.False(window.activeSelf);
                return product;
            }

            public void Dispose()
            {
                // gameEvents outlives the screen, so the handler is removed to stop later tests
                // adding to this list.
                D.gameEvents.mysteryBoxOpened -= opened.Add;
                Object.Destroy(root);
                Object.Destroy(prefabs);
                Game.Step();
            }
        }

        [Fact]
        public void WithABoxsCoinsTheBannerShowsAndTheWindowSellsAWeightedCosmeticReportingADuplicate()
        {
            Game.Boot();
            using (new SaveScope())
            using (var screen = new MysteryBoxScreen())
            {
                D.saveState.coins = 999;
                Assert.False(screen.BannerShown);
                // The banner appears at exactly 1000 coins, not at 999, and an open then spends
                // all 1000.
                D.saveState.coins = 1000;
                Assert.True(screen.BannerShown);

                var first = screen.Open();
                Assert.Equal(0, D.saveState.coins);
                Assert.False(screen.opened.Last().wasOwned);
                Assert.True(first.IsOwned());
                Assert.False(screen.BannerShown);

                var all = D.shop.allProducts.Select(p => p.id).ToArray();
                D.saveState.ownedCharacterIds = all.Where(id => id.StartsWith("character")).ToArray();
                D.saveState.ownedSpaceshipIds = all.Where(id => id.StartsWith("ship")).ToArray();
                D.saveState.coins = 1000;
                screen.Open();
                Assert.Equal(0, D.saveState.coins);
                Assert.True(screen.opened.Last().wasOwned);
                // A duplicate is reported through wasOwned and adds no id, so the owned total
                // still equals the product count.
                Assert.Equal(all.Length, D.saveState.ownedCharacterIds.Length + D.saveState.ownedSpaceshipIds.Length);
            }
        }

        [Fact]
        public void TheWindowStaysShutWithoutTheBoxsCoinsAndBoxesDrawCosmeticsByWeight()
        {
            Game.Boot();
            using (new SaveScope())
            using (var screen = new MysteryBoxScreen())
            {
                D.saveState.coins = 999;
                // With 999 coins, the open request leaves coins untouched, raises no open event
                // and keeps the window shut.
                D.gameEvents.InvokeOpenedMysteryBoxWindow();
                Game.Step();
                Assert.Equal(999, D.saveState.coins);
                Assert.Empty(screen.opened);
                Assert.False(screen.window.activeSelf);
            }

            var cosmetics = D.shop.allProducts.Where(p => p is ICosmeticProduct).Select(p => p.id).ToArray();
            var draws = Enumerable.Range(0, 3000).Select(_ => MysteryBoxOpener.GetRandomWeightedElement()).ToList();
            Assert.All(draws, id => Assert.Contains(id, cosmetics));
            // The secret ship and the starting character never come out of a box.
            Assert.DoesNotContain("ship10", draws);
            Assert.DoesNotContain("character01", draws);
            // With 3000 draws, character10 must come up about 2/29.8 (≈0.067) of the time, give or
            // take 0.02, so roughly 140 to 260 draws.
            Assert.InRange(draws.Count(id => id == "character10") / 3000f, 2f / 29.8f - 0.02f, 2f / 29.8f + 0.02f);
            // character06 may come up at most about 0.15/29.8 + 0.01 (≈0.015) of the time, roughly
            // 45 draws out of 3000.
            Assert.InRange(draws.Count(id => id == "character06") / 3000f, 0f, 0.15f / 29.8f + 0.01f);
        }

        [Fact]
        public void IAPProductsAreRegisteredByStoreIdListedWithPricesAndAPurchaseAnswersUnpaid()
        {
            Game.Boot();
            var iap = D.shop.allProducts.Where(p => p.model.status == ItemStatus.IAP).ToArray();
            Assert.Equal(new[] { "character15", "ship18" }, iap.Select(p => p.id));
            // Store ids are the application identifier, a dot and the product id.
            Assert.Equal(Application.identifier + ".ship18", D.shop.GetIAPStoreId(iap[1]));
            var test = Game.Add<IAPTest>();
            using (new SaveScope())
            {
                try
                {
                    Game.Step();
                    // IAPTest draws one GUI button per IAP product, labelled as "id | price
                    // currency".
                    Assert.Equal(new[] { "character15 | 0.99 USD", "ship18 | 0.99 USD" }, EngineHost.GuiDrawn);
                    var log = Game.Logged(() =>
                    {
                        EngineHost.GuiPressed = "ship18 | 0.99 USD";
                        // Two frames are stepped so the pressed button's purchase and its failure
                        // callback both run before the log is read.
                        Game.Step(2);
                    });
                    Assert.Contains("IAP Purchase failed. Product: '" + Application.identifier + ".ship18'", log);
                    Assert.False(iap[1].IsOwned());
                    Assert.Equal("ship01", D.saveState.usedSpaceshipId);

                    // Buying a non-IAP product through the store is refused with a log line and
                    // has no store metadata.
                    Assert.Contains("non-IAP item: character02", Game.Logged(() => D.iapStore.BuyProduct(D.shop.GetProductFromId("character02"))));
                    Assert.Null(D.iapStore.GetProductMetadata(D.shop.GetProductFromId("character02")));
                }
                finally
                {
                    Object.Destroy(test.gameObject);
                    Game.Step();
                }
            }
        }

        [Fact]
        public void APaidStorePurchaseGrantsAndEquipsTheProductWithoutTakingCoins()
        {
            Game.Boot();
            using (new SaveScope())
            {
                D.saveState.coins = 50;
                var ship18 = D.shop.GetProductFromId("ship18");
                // A completed store purchase grants and equips ship18 and leaves the 50 coins
                // untouched.
                Assert.Equal(PurchaseProcessingResult.Complete, StandInStore.CompletePurchaseForTest(D.shop.GetIAPStoreId(ship18)));
                Assert.True(ship18.IsOwned());
                Assert.Equal("ship18", D.saveState.usedSpaceshipId);
                Assert.Equal(50, D.saveState.coins);
            }
        }

        [Fact]
        public void TheBuyButtonSellsAStoreItemAtTheStorePriceAndHidesForSecretItems()
        {
            Game.Boot();
            using (new SaveScope())
            using (var shop = new ShopScreen())
            {
                // One step left of character01 wraps to the last character, character15, an IAP
                // item.
                shop.Tap(shop.characters, -1);
                var character15 = shop.characters.currentProduct;
                Assert.Equal("character15", character15.id);
                Assert.True(shop.characterButton.GetComponent<Button>().interactable);
                // An IAP item's button shows the store's localised price, not a coin price.
                Assert.Equal(D.iapStore.GetProductMetadata(character15).localizedPriceString, shop.characterButton.GetComponentInChildren<Text>().text);
                Assert.Contains("IAP Purchase failed", Game.Logged(() =>
                {
                    Assert.True(EngineHost.Click(shop.characterButton.gameObject));
                    Game.Step();
                }));
                Assert.False(character15.IsOwned());

                shop.Tap(shop.ships, -1);
                Assert.Equal("ship18", shop.ships.currentProduct.id);
                Assert.True(shop.shipButton.gameObject.activeSelf);
                shop.TapUntil(shop.ships, "ship10");
                // The buy button is hidden while a secret ship is centred.
                Assert.False(shop.shipButton.gameObject.activeSelf);
            }
        }

        [Fact]
        public void RandomSelectNeedsAnotherOwnedItemAndAnUnknownEquippedIdFallsBackToTheDefault()
        {
            Game.Boot();
            using (new SaveScope())
            using (var shop = new ShopScreen())
            {
                // With character01 as the only owned character, a random pick keeps it.
                shop.characters.SelectRandomCosmetic();
                Game.Run(0.6f);
                Assert.Equal("character01", D.saveState.usedCharacterId);
                Assert.Equal("character01", shop.characters.currentProduct.id);

                // An unknown equipped id falls back to ship01 and is written back to the save.
                D.saveState.usedSpaceshipId = "ship99";
                Assert.Equal("ship01", D.shop.GetEquippedSpaceship().id);
                Assert.Equal("ship01", D.saveState.usedSpaceshipId);
            }
        }

        [Fact]
        public void AConfigProductWithoutItsInformationAssetIsLeftOutOfTheShop()
        {
            Game.Boot();
            var config = (Beldaria.Web.Observables.Observable<Platforms.GameConfigModel>)typeof(Platforms.GameConfigProvider)
                .GetField("_config", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(D.gameConfigProvider);
            var active = config.value;
            var text = System.IO.File.ReadAllText(System.IO.Path.Combine(Application.dataPath, "Resources", "fallbackGameConfig.json"));
            // Anything after the last closing brace in the file is cut off before parsing.
            var json = Newtonsoft.Json.Linq.JObject.Parse(text.Substring(0, text.LastIndexOf('}') + 1));
            // The copied entries get new ids that have no information asset, so the shop must log
            // them and drop them while keeping the rest in config order.
            json["shop"]["spaceships"]["ship99"] = json["shop"]["spaceships"]["ship01"].DeepClone();
            json["shop"]["characters"]["character99"] = json["shop"]["characters"]["character01"].DeepClone();
            try
            {
                string log = Game.Logged(() => config.value = Beldaria.Utility.StringExtensionMethods.FromJson<Platforms.GameConfigModel>(json.ToString()));
                Assert.Contains("ship99 has no matching information object", log);
                Assert.Contains("character99 has no matching information object", log);
                Assert.Equal(config.value.shop.spaceships.Keys.Where(id => id != "ship99"), D.shop.spaceshipProducts.Select(p => p.id));
                Assert.Equal(config.value.shop.characters.Keys.Where(id => id != "character99"), D.shop.characterProducts.Select(p => p.id));
            }
            finally
            {
                // The config is shared across tests, so the original is put back even if an assert
                // fails.
                config.value = active;
            }
        }
    }
}
