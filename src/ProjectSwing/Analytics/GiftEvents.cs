/*
 * Sends three game events to analytics as named events: gifts gained, gifts opened and mystery
 * boxes opened. The constructor hands Subscribe to D.InvokeWhenInitialized. Each handler builds a
 * Parameter array from its event data and passes it through SendEvent to
 * AnalyticsWrapper.LogEvent. Handlers are attached with += and are not removed in this class.
 */
using Firebase.Analytics;
using GameEvents.EventData;
using ProjectSwing.Initialization;
using UnityEngine.Assertions;

namespace ProjectSwing.Analytics
{
    public class GiftEvents
    {
        public GiftEvents()
        {
            D.InvokeWhenInitialized(Subscribe);
        }

        private void Subscribe()
        {
            // Enum and numeric fields are sent as text through ToString, so a gift amount of 5
            // reaches analytics as the string "5".
            D.gameEvents.giftGained += data =>
            {
                var parameters = new Parameter[]
                {
                    new Parameter("type", data.type.ToString()),
                    new Parameter("amount", data.giftAmount.ToString()),
                };

                SendEvent("gift_gained", parameters);
            };

            D.gameEvents.giftOpened += data =>
            {
                var parameters = new Parameter[]
                {
                    new Parameter("type", data.type.ToString()),
                    new Parameter("reward", data.coinAmount.ToString()),
                };

                SendEvent("gift_opened", parameters);
            };

            D.gameEvents.mysteryBoxOpened += data =>
            {
                var parameters = new Parameter[]
                {
                    new Parameter("cosmetic_id", data.cosmeticId),
                    new Parameter("was_owned", data.wasOwned.ToString()),
                };

                SendEvent("mysterybox_opened", parameters);
            };
        }

        /// <summary>
        /// Because of params, the arrays built by the handlers are passed straight through as the
        /// parameter list.
        /// </summary>
        private void SendEvent(string name, params Parameter[] parameters)
        {
            AnalyticsWrapper.LogEvent(name, parameters);
        }
    }
}
