/*
 * Loads the scene named by _sceneName when the Button on the same object is clicked; the object
 * needs that Button.
 */
using Beldaria.Logging;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ProjectSwing.Tests
{
	public class SceneSwitchingButton : MonoBehaviour
	{
		[SerializeField] private string _sceneName;

		// Use this for initialization
		void Awake()
		{
			GetComponent<Button>().onClick.AddListener(OnClicked);
		}

		void OnClicked()
		{
			SceneManager.LoadScene(_sceneName);
		}
	}
}
