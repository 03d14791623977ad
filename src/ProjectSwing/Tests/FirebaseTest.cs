/*
 * Chains Firebase and Facebook setup, then writes a sample profile. Start polls every half second
 * of real time until the dependency check reports Available, configures editor database access,
 * takes the root reference, and initializes the Facebook SDK. After login, Authenticate exchanges
 * the Facebook token for a Firebase sign-in, and WriteSomeData stores a JSON dictionary under
 * users and the user id.
 */
using System.Collections;
using System.Collections.Generic;
using Firebase.Auth;
using Beldaria.Logging;
using Beldaria.Utility;
using Newtonsoft.Json;
using Firebase;
using Facebook.Unity;
using Firebase.Unity.Editor;
using Firebase.Database;
using UnityEngine;
using UnityEngine.UI;
using Credential = Firebase.Auth.Credential;
using Debug = UnityEngine.Debug;
using Task = System.Threading.Tasks.Task;

namespace ProjectSwing.Tests
{
	public class FirebaseTest : MonoBehaviour
	{
		[SerializeField] private Text _textField;
		private DatabaseReference _databaseReference;

		// Use this for initialization
		IEnumerator Start()
		{
			// Wait for Firebase to be ready
			bool readyToUse = false;
			// The check finishes asynchronously; readyToUse is the only signal the polling loop
			// below sees.
			Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
			{
				var dependencyStatus = task.Result;
				if (dependencyStatus == DependencyStatus.Available)
				{
					readyToUse = true;
				}
				else
				{
					Debug.LogError(
						string.Format("Could not resolve all Firebase dependencies: {0}",
							dependencyStatus));
				}
			});
			while (!readyToUse)
			{
				yield return new WaitForSecondsRealtime(0.5f);
			}

			// Initialize Firebase
			FirebaseEditorExtensions.SetEditorDatabaseUrl(Firebase.FirebaseApp.DefaultInstance, "https://your-project-id.firebaseio.com/");
			FirebaseEditorExtensions.SetEditorP12FileName(Firebase.FirebaseApp.DefaultInstance, "your-service-account-key.p12");
			FirebaseEditorExtensions.SetEditorServiceAccountEmail(Firebase.FirebaseApp.DefaultInstance, "service-account@your-project-id.iam.gserviceaccount.com");
			FirebaseEditorExtensions.SetEditorP12Password(Firebase.FirebaseApp.DefaultInstance, "YOUR_P12_PASSWORD");
			_databaseReference = FirebaseDatabase.DefaultInstance.RootReference;

			// Facebook authentication
			yield return null;
			FB.Init(OnInit);
		}

		private void OnInit()
		{
			if (FB.IsInitialized)
			{
				// Signal an app activation App Event
				FB.ActivateApp();
				Log.Info("Facebook SDK initialized succesfully");
				Log.Info("Starting Facebook authentication");
				// The callback starts Authenticate whatever the login result; Authenticate itself
				// stops when no access token is present.
				FB.LogInWithReadPermissions(new List<string> { "public_profile", "email" },
					result => { StartCoroutine(Authenticate()); });
			}
			else
			{
				Log.Error("Failed to initialize Facebook SDK");
			}
		}

		private IEnumerator Authenticate()
		{
			if (AccessToken.CurrentAccessToken == null) {
				Log.Error("Access token is null");
				yield break;
			}

			//Firebase authentication
			string tokenString = AccessToken.CurrentAccessToken.TokenString;
			var auth = FirebaseAuth.DefaultInstance;
			Credential credential =
				FacebookAuthProvider.GetCredential(tokenString);
			auth.SignInWithCredentialAsync(credential).ContinueWith(task => {
				// Canceled and faulted sign-ins log and return before task.Result is read.
				if (task.IsCanceled) {
					Debug.LogError("SignInWithCredentialAsync was canceled.");
					return;
				}
				if (task.IsFaulted) {
					Debug.LogError("SignInWithCredentialAsync encountered an error: " + task.Exception);
					return;
				}

				FirebaseUser newUser = task.Result;
				Debug.LogFormat("User signed in successfully: {0} ({1})",
					newUser.DisplayName, newUser.UserId);
				WriteSomeData(newUser);
			});
		}

		private void WriteSomeData(FirebaseUser user)
		{
			Dictionary<string, object> data = new Dictionary<string, object>
			{
				{ "highscore", 360 },
				{ "coins", 100 },
				{ "usedCharacterId", "test1" },
				{ "usedSpaceshipId", "test1" },
				{ "ownedCharacterIds", new string[] { "test1" } },
				{ "ownedSpaceshipIdsd", new string[] { "test1" } },
			};
			// The dictionary is serialized with Json.NET so it can be set as raw JSON on the node.
			var json = JsonConvert.SerializeObject(data);
			Log.Info("Writing json: " + json);
			// Keys the record by the signed-in user's id, so each user gets a separate node.
			var path = new[] { "users", user.UserId };
			var node = GetNode(path);

			Log.Info("Saving at path: " + path.PrettyPrint());

			// Writes the JSON at the node; an exception is logged, otherwise completion is.
			node.SetRawJsonValueAsync(json).ContinueWith(task => {
				if (task.Exception != null)
				{
					Log.Error(task.Exception);
				}
				else if (task.IsCompleted)
				{
					Log.Info("Finished setting data for path: " + path.PrettyPrint());
				}
			});
		}

		private DatabaseReference GetNode(string[] path)
		{
			// Walks one Child per path segment from the root: {"users","abc"} gives
			// root.Child("users").Child("abc"), and an empty path returns the root.
			var node = _databaseReference;
			foreach (var s in path)
			{
				node = node.Child(s);
			}

			return node;
		}
	}
}
