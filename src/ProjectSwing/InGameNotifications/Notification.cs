/*
 * Plain data for one notification; a higher priority is queued ahead.
 */
using System;
using UnityEngine;

namespace ProjectSwing.InGameNotifications
{
	public class Notification
	{
		public Texture image;
		public string mainText;
		public string actionText;
		public Action action;
		public int priority;
	}
}
