/*
 * Shop catalog read from JSON, with characters and spaceships each keyed by product id; both keys
 * are Required.Always, so deserialization fails when either is missing.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace ProjectSwing.Shop.Backend
{
	public class ShopModel
	{
		public							class ShopItem
		{
			/// <summary>
			/// JsonProperty lets Newtonsoft fill these private setters.
			/// </summary>
			[JsonProperty] public		int price { get; private set; }

			[JsonProperty] public		ItemStatus status { get; private set; }
		}

		[JsonProperty("characters", Required = Required.Always)]
		public	Dictionary<string, ShopItem>	characters { get; private set; }

		[JsonProperty("spaceships", Required = Required.Always)]
		public	Dictionary<string, ShopItem>	spaceships { get; private set; }

		
	}
}
