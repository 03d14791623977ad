/*
 * Sends product purchases and product uses to analytics. Both carry the product id and type, and
 * the price is added only when the event data has one. Both subscriptions are made in Subscribe,
 * which the constructor hands to D.InvokeWhenInitialized.
 */
using Firebase.Analytics;
using GameEvents.EventData;
using ProjectSwing.Initialization;
using System.Collections.Generic;

namespace ProjectSwing.Analytics
{
    public class ShopEvents
    {
        public ShopEvents()
        {
            D.InvokeWhenInitialized(Subscribe);
        }

        private void Subscribe()
        {
            D.gameEvents.productPurchased += s =>
                {
                    SendEvent("product_purchased", s);
                };
            
            D.gameEvents.productUsed += s =>
                {
                    SendEvent("product_used", s);
                };
        }

        private static void SendEvent(string eventName, ShopEventData data)
        {
            var parameters = new List<Parameter>()
            {
                new Parameter("product_id", data.productId),
                new Parameter("product_type", data.productType.ToString())
            };

            // An event whose price is null is logged with only the product id and type.
            if(data.price != null)
                parameters.Add(new Parameter("price", data.price.Value));

            AnalyticsWrapper.LogEvent(eventName, parameters.ToArray());
        }
    }
}
