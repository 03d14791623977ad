/*
 * Wires the button so each click disables it and then invokes the callback given to Setup.
 */
using System;
using Beldaria.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace ProjectSwing.Gifts.UI
{
	public class OptInGiftBanner : MonoBehaviour
	{
		[SerializeField]
		private Button _button;

		public void Setup(Action onButtonClicked)
		{
			_button.onClick.AddListener(() =>
			{
				_button.interactable = false;

				onButtonClicked.SafeInvoke();
			});
		}
	}
}
