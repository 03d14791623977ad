/*
 * Samples 100 runs of 40 segments each on startup and logs the averages of segment difficulty,
 * coin count and gift coins, resetting the segment provider after each run.
 */
using Beldaria.Logging;
using ProjectSwing.Gifts.Backend;
using ProjectSwing.Initialization;
using ProjectSwing.Pickups;
using ProjectSwing.Segments;

namespace ProjectSwing.Tests
{
	public class GameParametersTest : DependentMonoBehaviour
	{
		private int NUM_ROUNDS = 100;
		private int NUM_SEGMENTS = 40;
		
		protected override void DelayedAwake()
		{
			float totalDifficulty = 0;
			float totalCoins = 0;
			float totalGiftCoins = 0;

			for (int i = 0; i < NUM_ROUNDS; i++)
			{
				totalDifficulty += GetDifficultyOfRun();
				var coins = GetCoinsOfRun(out var giftCoins);
				totalCoins += coins;
				totalGiftCoins += giftCoins;
				D.segmentProvider.ResetForTest();
			}

			// Each run's difficulty is already a per-segment mean, so this is a mean of means:
			// runs scoring 2 and 4 average 3.
			var avgDifficulty = totalDifficulty / NUM_ROUNDS;
			var avgCoins = totalCoins / NUM_ROUNDS;
			var avgGiftCoins = totalGiftCoins / NUM_ROUNDS;
			Log.Debug("Average difficulty: " + avgDifficulty);
			Log.Debug("Average coins: " + avgCoins);
			Log.Debug("Average gift coins: " + avgGiftCoins);
		}

		private float GetCoinsOfRun(out float giftCoins)
		{
			giftCoins = 0;
			float totalCoins = 0;
			var giftPickupChance = new GiftPickupChance();
			int lastGiftIndex = 0;
			
			for (int i = 0; i < NUM_SEGMENTS; i++)
			{
				Segment segment = D.segmentProvider.GetSegment(i);
				// Inactive CoinPickup children count too, since the includeInactive flag is true.
				var numCoins = segment.GetComponentsInChildren<CoinPickup>(true).Length;
				totalCoins += numCoins;

				// The chance uses the segment index and the number of segments since the last
				// gift; lastGiftIndex starts at 0, so before any gift that distance equals i.
				var giftPickupChanceForSegment = giftPickupChance.GetChanceAux(i, i - lastGiftIndex);
				if (UnityEngine.Random.value < giftPickupChanceForSegment)
				{
					var giftCoinsForSegment = GiftOpener.GetGiftReward(GiftType.Basic);
					totalCoins += giftCoinsForSegment;
					giftCoins += giftCoinsForSegment;
					lastGiftIndex = i;
				}
			}

			return totalCoins;
		}

		private float GetDifficultyOfRun()
		{
			float totalDifficulty = 0;
			for (int i = 0; i < NUM_SEGMENTS; i++)
			{
				var segment = D.segmentProvider.GetSegment(i);
				totalDifficulty += segment.difficultyScore;
			}
			return totalDifficulty / NUM_SEGMENTS;
		}
	}
}
