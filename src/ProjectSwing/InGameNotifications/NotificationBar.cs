/*
 * Shows one notification at a time in a bar that slides in, stays for two seconds of real time and
 * slides back out. A notification that arrives while another is showing is queued, highest
 * priority first. Update starts the next queued one once _isShowingNotification clears. Clicking
 * runs the notification's action once and hides the bar early.
 */
using System;
using Beldaria.Tweening.Tweens;
using static Beldaria.Utility.Easing;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ProjectSwing.InGameNotifications
{
	public class NotificationBar : MonoBehaviour, IPointerClickHandler
	{
		private static readonly EasingMethod easing = EaseOutQuart;

		private const float NOTIFICATION_SHOW_DURATION = 2f;
		private const float MAX_QUEUED_NOTIFICATIONS = 3f;
		private const float MOVE_DURATION = 1f;

		[SerializeField]
		private RectTransform _barParent;

		[SerializeField]
		private RawImage _image;
		[SerializeField]
		private Text _mainText;
		[SerializeField]
		private Text _actionText;

		private RenveVex.Tweening.BackAndForthTween _moveInTween;

		private readonly List<Notification> _notificationQueue = new List<Notification>();
		private bool _isShowingNotification;
		private Action _clickAction;

		private void Awake()
		{
			// The tween runs from y = 0 to the bar's layout position, keeping x unchanged.
			var startPos = new Vector2(_barParent.anchoredPosition.x, 0f);
			var endPos = _barParent.anchoredPosition;
			_moveInTween = new RenveVex.Tweening.BackAndForthTween(new AnchoredPosTween()
				.From(startPos)
				.To(endPos)
				.WithTarget(_barParent)
				.InDuration(MOVE_DURATION)
				.WithEasing(easing)
				.CapDeltaTime(), null);
		}

		private void Update()
		{
			if(!_isShowingNotification && _notificationQueue.Count > 0)
			{
				// The flag is false here, so ShowNotification displays this entry directly instead
				// of queuing it again.
				ShowNotification(_notificationQueue[0]);
				_notificationQueue.RemoveAt(0);
			}
		}

		public void ShowNotification(Notification notification)
		{
			if(_isShowingNotification)
			{
				_notificationQueue.Add(notification);
				// Sorted by descending priority; priorities arriving as 1, 5, 3 are shown as 5, 3,
				// 1.
				_notificationQueue.Sort((n1, n2) => n2.priority.CompareTo(n1.priority));

				return;
			}

			_image.texture = notification.image;
			_mainText.text = notification.mainText;
			_actionText.text = notification.actionText;
			_clickAction = notification.action;
			SetBarActive(true);

			StartCoroutine(ShowNotificationCoroutine());
		}

		public void HideNotification()
		{
			// Stopping the show coroutine first keeps its own delayed hide from running as well.
			StopAllCoroutines();
			StartCoroutine(HideNotificationCoroutine());
		}

		private IEnumerator ShowNotificationCoroutine()
		{
			// StartCoroutine runs the body up to its first yield immediately, so the flag is
			// already set when ShowNotification returns.
			_isShowingNotification = true;
			yield return _moveInTween.RunForward();
			yield return new WaitForSecondsRealtime(NOTIFICATION_SHOW_DURATION);
			yield return StartCoroutine(HideNotificationCoroutine());
		}

		private IEnumerator HideNotificationCoroutine()
		{
			yield return _moveInTween.RunBackwards();
			// The flag clears only after the slide-out, so Update waits for the bar to leave
			// before showing the next entry.
			_isShowingNotification = false;
			SetBarActive(false);
		}

		public void HideNotificationInstantly()
		{
			StopAllCoroutines();
			// Jumps the tween to its start state instead of animating the exit.
			_moveInTween.SnapToStart();
			_isShowingNotification = false;
			SetBarActive(false);
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			// The action is cleared after its first run, so repeated clicks, or notifications
			// without an action, do nothing.
			if(_clickAction == null) return;

			_clickAction();
			_clickAction = null;

			HideNotification();
		}

		private void SetBarActive(bool value)
		{
			_barParent.gameObject.SetActive(value);
		}
	}
}
