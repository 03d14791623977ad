/*
 * Starts a Google Play Games login on Awake and, once the callback reports, shows the result every
 * frame, plus whether a saved-game client exists after a successful login.
 */
using GooglePlayGames.BasicApi;
using ProjectSwing.Platforms.Google;
using UnityEngine;
using UnityEngine.UI;

public class AndroidSavedGameTest : MonoBehaviour
{
	[SerializeField]
	private Text _textField;

	/// <summary>
	/// Null until the login callback runs.
	/// </summary>
	private bool? _loginStatus;

	// Use this for initialization
	void Awake()
	{
		var loginService = new GoogleLoginService();
		loginService.Login(OnLoggedIn);
	}

	private void OnLoggedIn(bool success)
	{
		_loginStatus = success;
	}

	private void Update()
	{
		if (_loginStatus != null)
		{
			_textField.text = "Login status: " + _loginStatus;
			if (_loginStatus.Value)
			{
				_textField.text += "\n Saved data retreived: " + (GooglePlayGames.PlayGamesPlatform.Instance.SavedGame != null);
			}
		}
	}
}
