/*
 * Decides when the daily gift may be claimed and records each claim in the save state. The
 * cooldown grows with the number of gifts already received. Time left is measured against server
 * time when the provider has one, and against the local clock otherwise. A per-frame coroutine
 * raises giftCooldownOverChanged when the cooldown runs out, and a handler on that same event
 * refreshes _cooldownWasOver so the coroutine fires once per transition. giftBecameRedeemable
 * fires when an arriving server time turns the gift from unredeemable to redeemable.
 */
using System;
using System.Collections;

using Beldaria.Logging;
using Beldaria.Utility;

namespace ProjectSwing.Gifts.Backend {
	public class DailyGiftGiver {

		/// <summary>
		/// Result of GiftCooldownOver cached at the last giftCooldownOverChanged; it keeps the
		/// polling coroutine from raising the event on every frame.
		/// </summary>
		private bool _cooldownWasOver;

		private DateTime? _lastServerTime;

		private DateTime? currentServerTime {
			get {
				return D.serverTimeProvider.currentServerTime;
			}
		}

		public event Action giftCooldownOverChanged;

		public event Action giftBecameRedeemable;

		public DailyGiftGiver() {
			D.serverTimeProvider.retrievedServerTime += RetrievedServerTime;
			D.saveBroadcaster.saveStateSet += () => {
				giftCooldownOverChanged.SafeInvoke();
			};
			// This handler is added before the coroutine starts, so every raise of the event
			// resets the cache, including raises from a save-state load and from GiveGift.
			giftCooldownOverChanged += () => {
				_cooldownWasOver = GiftCooldownOver();
			};
			CoroutineRunner.Start(UpdateGiftCooldownOver());
		}

		private IEnumerator UpdateGiftCooldownOver() {
			while (true) {
				// Only the not-over to over edge is raised here; the change back to not over is
				// raised by GiveGift.
				if (!_cooldownWasOver && GiftCooldownOver()) {
					giftCooldownOverChanged.SafeInvoke();
				}
				yield return null;
			}
		}
		
		private void RetrievedServerTime(DateTime? previousTime, DateTime? newTime) {
			// Compares the old and new server time, so the event fires only on the edge, not on
			// every time update.
			if (!GiftRedeemable(previousTime) && GiftRedeemable(newTime)) {
				giftBecameRedeemable.SafeInvoke();
			}
			// A null update keeps the last known server time for GiveGift to fall back on.
			if (newTime.HasValue) {
				_lastServerTime = newTime;
			}
		}

		public bool GiftRedeemable() {
			return GiftRedeemable(currentServerTime);
		}

		private bool GiftRedeemable(DateTime? time) {
			// A known server time makes the gift redeemable, and the very first gift is redeemable
			// even without one.
			return time.HasValue || D.saveState.freeGiftsReceived == 0;
		}

		public bool GiftCooldownOver() {
			return GiftCooldownOver(currentServerTime);
		}

		private bool GiftCooldownOver(DateTime? serverTime) {
			return GetTimeLeft(serverTime).TotalSeconds <= 0;
		}

		public void GiveGift() {
			// The provider advances the retrieved time by real time; the last known one stays for when it has none.
			_lastServerTime = currentServerTime ?? _lastServerTime;
			if (!GiftRedeemable(_lastServerTime) || !GiftCooldownOver(_lastServerTime)) {
				Log.Error("Attempting to redeem a gift when it is not available");
				return;
			}

			// When the first gift is claimed with no server time, local DateTime.Now is stored as
			// the server-side stamp.
			if (D.saveState.freeGiftsReceived == 0 && !_lastServerTime.HasValue) {
				D.saveState.lastFreeGiftTimeServer = DateTime.Now;
			}
			else {
				D.saveState.lastFreeGiftTimeServer = _lastServerTime.Value;
			}
			D.saveState.lastFreeGiftTimeLocal = DateTime.Now;
			D.saveState.freeGiftsReceived++;

			ProjectSwing.GameEvents.SaveHelper.AddGifts(GiftType.Daily, 1);
			D.gameEvents.InvokeOpenedGiftWindow(GiftType.Daily);
			// Raised after the count and stamps change, so the cache handler recomputes
			// GiftCooldownOver against the new cooldown and stores false.
			giftCooldownOverChanged.SafeInvoke();
		}

		public TimeSpan GetTimeLeft() {
			return GetTimeLeft(currentServerTime);
		}

		private TimeSpan GetTimeLeft(DateTime? serverTime) {
			// Example: the server stamp is 12:00 and freeGiftsReceived is 2, giving a 6 minute
			// cooldown; at server time 12:04 this returns 2 minutes.
			if (serverTime.HasValue) {
				return (D.saveState.lastFreeGiftTimeServer.Add(GetGiftCooldown())) - serverTime.Value;
			}
			return (D.saveState.lastFreeGiftTimeLocal.Add(GetGiftCooldown())) - DateTime.Now;
		}

		private TimeSpan GetGiftCooldown() {
			// Keyed on gifts already received. After the first gift the next wait is 3 minutes. A
			// count of 0, or any count above 5, gives 6 hours.
			switch(D.saveState.freeGiftsReceived) {
				case 1:
					return new TimeSpan(0, 3, 0);
				case 2:
					return new TimeSpan(0, 6, 0);
				case 3:
					return new TimeSpan(0, 30, 0);
				case 4:
					return new TimeSpan(1, 0, 0);
				case 5:
					return new TimeSpan(3, 0, 0);
				default:
					return new TimeSpan(6, 0, 0);
			}
		}
	}
}
