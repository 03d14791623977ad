/*
 * Defines the achievements as shared read-only Achievement instances, each carrying only its
 * Google Play Games resource ID. The unlockers pass these instances to D.achievements, and
 * GoogleAchievementsPlatform uses googleResourceId to address the achievement in each Play Games
 * call. The fields are static readonly references, so the same instance is used wherever an
 * achievement is named.
 */
namespace ProjectSwing.Achievements {
    public static class AchievementList {
        /// <summary>
        /// googleResourceId is the only data set on each entry. It must match the ID registered
        /// with Play Games. An ID that Play Games cannot find makes GoogleAchievementsPlatform
        /// report the achievement as locked, and percentage updates on it fail.
        /// </summary>
        public static readonly Achievement TestAchievement = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQDg",
        };

        /// <summary>
        /// This is the first of five coin tiers. PickupAchievementUnlocker raises each tier to the
        /// saved total coins divided by 1000, 5000, 10000, 25000 and 100000 respectively.
        /// </summary>
        public static readonly Achievement CrystalCatcher = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQBA",
        };

        public static readonly Achievement NoviceCrystalCatcher = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQBQ",
        };

        public static readonly Achievement SkilledCrystalCatcher = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQBg",
        };

        public static readonly Achievement ExpertCrystalCatcher = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQBw",
        };

        public static readonly Achievement MasterCrystalCatcher = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQCA",
        };

        /// <summary>
        /// There are six heart achievements. PickupAchievementUnlocker gives each of them one step
        /// whenever the player gains a life. How many steps each one needs is defined in Play
        /// Games, not here.
        /// </summary>
        public static readonly Achievement HeartToCatch = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQCQ",
        };

        public static readonly Achievement Heartwarming = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQCg",
        };

        public static readonly Achievement StolenHeart = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQCw",
        };

        public static readonly Achievement HeartBreaker = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQDA",
        };

        public static readonly Achievement LotsOfLove = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQDQ",
        };

        public static readonly Achievement ThousandHearts = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQDg",
        };

        /// <summary>
        /// There are six score tiers, driven by the saved highscore in ScoreAchievementUnlocker at
        /// 1000, 2500, 5000, 10000, 15000 and 30000 points.
        /// </summary>
        public static readonly Achievement GoodPoint = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQDw",
        };

        public static readonly Achievement Survivor = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQEA",
        };

        public static readonly Achievement HardToKill = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQEQ",
        };

        public static readonly Achievement SpaceInvader = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQEg",
        };

        public static readonly Achievement ExtremeSurvivor = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQEw",
        };

        public static readonly Achievement SpaceMarine = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQFA",
        };

        /// <summary>
        /// These are the character collection tiers. CosmeticAchievementUnlocker unlocks them at 2,
        /// 6 and 11 owned characters, because its check subtracts one from the owned count.
        /// GottaCatchEmAll unlocks once the owned count equals the number of character products.
        /// </summary>
        public static readonly Achievement NewInClass = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQFQ",
        };

        public static readonly Achievement CoolCrew = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQFg",
        };

        public static readonly Achievement TheGang = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQFw",
        };

        public static readonly Achievement GottaCatchEmAll = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQGQ",
        };

        /// <summary>
        /// The ship collection tiers use the same rule as the character tiers, counted against
        /// owned spaceships and spaceship products.
        /// </summary>
        public static readonly Achievement NewRide = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQGg",
        };

        public static readonly Achievement ShinyRides = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQGw",
        };

        public static readonly Achievement ShipCollector = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQHA",
        };

        public static readonly Achievement FullGarage = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQHQ",
        };

        /// <summary>
        /// Each of these four achievements is incremented by one whenever a shrinking point is
        /// passed.
        /// </summary>
        public static readonly Achievement CloseCall = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQHg",
        };

        public static readonly Achievement Flyby = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQHw",
        };

        public static readonly Achievement VacuumCleaner = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQIA",
        };

        public static readonly Achievement AntiGravity = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQIQ",
        };

        /// <summary>
        /// Each of these four achievements is incremented by one whenever a connection point
        /// explodes.
        /// </summary>
        public static readonly Achievement Boom = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQIg",
        };

        public static readonly Achievement MineSweeper = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQIw",
        };

        public static readonly Achievement ExplosivesExpert = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQJA",
        };

        public static readonly Achievement Bomberman = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQJQ",
        };

        /// <summary>
        /// Unlocked when the round score rises 1000 points above its value at the last collision or
        /// lost life.
        /// </summary>
        public static readonly Achievement Untouchable = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQJg",
        };

        /// <summary>
        /// These are the playtime tiers, set from saved seconds played at each game end. The
        /// targets are 1200, 3600, 18000, 54000 and 180000 seconds, which is 20 minutes, 1, 5, 15
        /// and 50 hours.
        /// </summary>
        public static readonly Achievement MadnessMinutes = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQJw",
        };

        public static readonly Achievement PowerHour = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQKA",
        };

        public static readonly Achievement LongTrip = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQKQ",
        };

        public static readonly Achievement Starlord = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQKg",
        };

        public static readonly Achievement SpaceGod = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQKw",
        };

        /// <summary>
        /// Loyal and Veteran unlock at 7 and 30 whole days since first boot. They are checked only
        /// when PlayAchievementUnlocker initializes.
        /// </summary>
        public static readonly Achievement Loyal = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQLA",
        };

        public static readonly Achievement Veteran = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQLQ",
        };

        /// <summary>
        /// Each of these five achievements is incremented by one per opened gift.
        /// </summary>
        public static readonly Achievement Unwrapped = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQLg",
        };

        public static readonly Achievement LuckyYou = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQLw",
        };

        public static readonly Achievement HereForAnother = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQMA",
        };

        public static readonly Achievement WhatCanIGetYou = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQMQ",
        };

        public static readonly Achievement BestBirthdayEver = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQMg",
        };

        /// <summary>
        /// Each of these five achievements is incremented by one per opened mystery box.
        /// </summary>
        public static readonly Achievement WhatsInside = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQMw",
        };

        public static readonly Achievement MoreIsBetter = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQNA",
        };

        public static readonly Achievement SoMuchStuff = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQNQ",
        };

        public static readonly Achievement WeAreOpen = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQNg",
        };

        public static readonly Achievement GrandOpening = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQNw",
        };

        /// <summary>
        /// ImSorry is unlocked on any enemy death. CerealKiller is incremented on every enemy
        /// death, while HungryFella is incremented when cereal is taken.
        /// </summary>
        public static readonly Achievement ImSorry = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQOA",
        };

        public static readonly Achievement CerealKiller = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQOQ",
        };

        public static readonly Achievement HungryFella = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQOg",
        };

        /// <summary>
        /// These five loadout achievements unlock at game start when the equipped character and
        /// ship match a fixed pair in CosmeticAchievementUnlocker.
        /// </summary>
        public static readonly Achievement StinkyHands = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQOw",
        };

        public static readonly Achievement BirdyIsHome = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQPA",
        };

        public static readonly Achievement BigFish = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQPQ",
        };

        public static readonly Achievement DoubleUnicorn = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQPg",
        };

        public static readonly Achievement SpecialDelivery = new Achievement() {
            googleResourceId = "CgkIm-_98MQTEAIQPw",
        };
    }
}
