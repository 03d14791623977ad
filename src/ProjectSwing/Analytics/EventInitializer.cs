/*
 * Constructs each analytics event class without keeping the instances. Their constructors register
 * deferred subscriptions whose handlers reference them.
 */
using Beldaria.Web.Observables;

namespace ProjectSwing.Analytics {
    public static class EventInitializer {
        public static void Initialize() {
            new SegmentEvents();
            new FlowEvents();
            new ShopEvents();
            new AdEvents();
            new StandardFirebaseEvents();
            new EnemyEvents();
            new MiscEvents();
            new GiftEvents();
        }
    }
}
