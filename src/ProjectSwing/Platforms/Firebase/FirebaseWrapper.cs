/*
 * Sets up Firebase and provides typed reads and raw-JSON writes on the realtime database.
 * Construction checks Firebase dependencies on a task and, on success, queues Initialize.
 * Initialize applies the editor settings, takes the root reference, watches .info/connected to
 * raise the initialized flag, and sets up authentication. Outside the editor, authentication signs
 * into Firebase with a Facebook credential whenever Facebook is logged in but no Firebase user
 * exists, and it records that user's id. Database continuations run on task threads, so results go
 * through EnqeueOnMainThread or D.mainThreadDispatcher instead of being called directly.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using Firebase;
using Firebase.Database;
using JetBrains.Annotations;
using Beldaria.Logging;
using Beldaria.Serialization;
using Beldaria.Threading;
using Beldaria.Utility;
using UnityEngine;
using Firebase.Auth;
using Firebase.Unity.Editor;

namespace ProjectSwing.Platforms.Firebase
{
    using Beldaria.Web.Observables;
    public partial class FirebaseWrapper { 

        /// <summary>
        /// Stays null until Initialize sets it after the dependency check; GetNode starts every
        /// path from it.
        /// </summary>
        public DatabaseReference databaseReference { get; private set; }

        [CanBeNull]
        private string _userId;
        /// <summary>
        /// In the editor the id comes from the editor auth setting applied in Initialize. Elsewhere
        /// it is the id recorded by UpdateUser, which is null until a Firebase user has signed in.
        /// </summary>
        public string userId {
            get
            {
                if (MiscUtil.ThreadSafeIsEditor())
                {
                    return FirebaseApp.DefaultInstance.GetEditorAuthUserId();
                }
                return _userId;
            }
        }
        
        /// <summary>
        /// Becomes true the first time the database reports a connection and is never set back to
        /// false by this class, so a later disconnect leaves it true.
        /// </summary>
        public readonly Observable<bool> _initialized = new Observable<bool>(false);
        public IObservable<bool> initializedObservable => _initialized;

        
        private readonly Observable<bool> _isAuthenticated = new Observable<bool>(false);
        public IObservable<bool> isAuthenticatedObservable => _isAuthenticated;

        /// <summary>
        /// The credential source is fixed to Facebook; the wrapper starts listening to it in
        /// SetupAuth.
        /// </summary>
        private readonly AsyncCredentialProvider _credentialProvider =
            new AsyncCredentialProvider(new FacebookCredentialProvider());

        public FirebaseWrapper()
        {
            FixDependencies(Initialize);
        }

        private void FixDependencies(Action successCallback)
        {
            // The continuation runs on a task thread. On success Initialize is queued; on any
            // other status it never runs, which leaves both flags false.
            FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
                var dependencyStatus = task.Result;
                if (dependencyStatus == DependencyStatus.Available)
                {
                    Log.Info("Firebase dependencies are in order.");
                    successCallback.EnqeueOnMainThread();
                }
                else
                {
                    Log.Error(string.Format(
                        "Could not resolve all Firebase dependencies: {0}", dependencyStatus));
                }
            });
        }

        private void Initialize()
        {
            var settings = D.config.firebaseSettings;
            // These editor settings are applied before the database reference is taken, and
            // authUserId is what userId returns in the editor.
            FirebaseApp.DefaultInstance.SetEditorDatabaseUrl(settings.databaseURL);
            FirebaseApp.DefaultInstance.SetEditorP12FileName(settings.p12FileName);
            FirebaseApp.DefaultInstance.SetEditorServiceAccountEmail(settings.serviceAccountEmail);
            FirebaseApp.DefaultInstance.SetEditorP12Password(settings.p12Password);
            FirebaseApp.DefaultInstance.SetEditorAuthUserId(settings.authUserId);

            databaseReference = FirebaseDatabase.DefaultInstance.RootReference;
        
            // The handler runs on a Firebase thread, so the flag update is queued on the
            // dispatcher. A false value, meaning disconnected, changes nothing.
            databaseReference.Child(".info").Child("connected").ValueChanged += (sender, args) =>
            {
                if (args.DatabaseError != null)
                {
                    Log.Error("Attempt to check connection failed: " + args.DatabaseError.Message);
                    return;
                }
                var isConnected = (bool)args.Snapshot.Value;
                if (isConnected)
                {
                    D.mainThreadDispatcher.Enqueue(() =>
                    {
                        _initialized.value = true;
                    });
                    Log.Info("Firebase connection status: " + isConnected);
                }
            };
            SetupAuth();
        }
        

        /// <summary>
        /// Recomputes the authenticated flag. It is false whenever the credential provider is
        /// logged out, even if a Firebase user remains. Otherwise it is true exactly when Firebase
        /// has a current user, whose id is then stored. The stored id is not cleared on sign-out.
        /// </summary>
        private void UpdateUser()
        {
            if (!_credentialProvider.IsLoggedIn())
            {
                _isAuthenticated.value = false;
                return;
            }
            Log.Info("Firebase user status changed");
            var user = FirebaseAuth.DefaultInstance.CurrentUser;
            if (user != null)
            {
                string message = $"User signed in to Firebase successfully: {user.DisplayName} ({user.UserId})";
                Log.Info(message);
                _userId = user.UserId;
            }
            else
            {
                Log.Info("User signed out");
            }

            _isAuthenticated.value = user != null;
        }

        public void SetupAuth()
        {
            // In the editor, authentication counts as done at once and no Firebase auth listeners
            // are attached.
            if (MiscUtil.ThreadSafeIsEditor())
            {
                _isAuthenticated.value = true;
            }
            else
            {
                // After the listeners are attached, OnCredentialStatusChanged runs once with the
                // current status, so an already logged-in Facebook user triggers sign-in straight
                // away.
                FirebaseAuth.DefaultInstance.StateChanged += (_, __) => UpdateUser();
                UpdateUser();
    
                _credentialProvider.loginStatusChanged += OnCredentialStatusChanged;
                OnCredentialStatusChanged(_credentialProvider.IsLoggedIn());
            }
        }

        private void OnCredentialStatusChanged(bool loggedIn)
        {
            Log.Info("Login status changed for provider");
            UpdateUser();
            // Sign-in is attempted only when Facebook is logged in but UpdateUser found no
            // Firebase user.
            if (loggedIn && !_isAuthenticated.value)
            {
                Log.Info("Retrying authentication with CredentialProvider: " + _credentialProvider);
                Authenticate();
            }
        }

        private void Authenticate ()
        {
            var auth = FirebaseAuth.DefaultInstance;
            // GetCredential may wait on a coroutine until a token exists. The sign-in result is
            // checked on a task thread, and only success queues UpdateUser. Failures are logged,
            // with no further attempt until the next credential status change.
            this._credentialProvider.GetCredential(credential =>
            {
                Log.Info("Retrieved credential from CredentialProvider: " + _credentialProvider);
                auth.SignInWithCredentialAsync(credential).ContinueWith(task => {
                    if (task.IsCanceled) {
                        Log.Error("SignInWithCredentialAsync was canceled.");
                    } else if (task.IsFaulted) {
                        Log.Error("SignInWithCredentialAsync encountered an error: " + task.Exception);
                    } else if (task.IsCompleted) {
                        D.mainThreadDispatcher.Enqueue(UpdateUser);
                        Log.Info("Sign in task completed");
                    }
                });
            });
        }
        /// <summary>
        /// Reads the node at the given path segments and deserializes its raw JSON to T. The
        /// callback gets null for a missing result or empty JSON. errorCallback runs on a faulted
        /// or cancelled read, or on an exception while handling the result. Both are queued rather
        /// than called on the task thread. Example: path "users", "abc" reads users/abc.
        /// </summary>
        public void GetValue<T>(Action<T> callback, Action errorCallback, params string[] path) where T : class
        {
            var nodeRef = GetNode(path);

            var readTask = nodeRef.GetValueAsync().ContinueWith(task =>
            {
                try
                {
                    // A faulted or cancelled read is completed too, but has no result.
                    if(!task.IsFaulted && !task.IsCanceled)
                    {
                        if(task.Result == null)
                        {
                            callback.EnqeueOnMainThread(null);
                            return;
                        }

                        string json = task.Result.GetRawJsonValue();

                        if(string.IsNullOrEmpty(json))
                        {
                            callback.EnqeueOnMainThread(null);
                            return;
                        }

                        T result = json.FromJson<T>();

                        callback.EnqeueOnMainThread(result);
                    }
                    else
                    {
                        Log.Error("Failed to retrieve value for path: " + path.PrettyPrint());
                        D.mainThreadDispatcher.Enqueue(errorCallback);
                    }
                }
                catch(Exception e)
                {
                    // A JSON parse failure is logged and reported through errorCallback.
                    Log.Error("Exception while reading firebase value: " + path.PrettyPrint() + ": " + e);
                    D.mainThreadDispatcher.Enqueue(errorCallback);
                }
            });

            CheckForTaskTimeout(readTask, "Timed out when retrieving value for path: " + path.PrettyPrint(),errorCallback);
        }

        public void SetValue(string json, Action<bool> onFinished, params string[] path)
        {
            Log.Info("Setting data for path: " + path.PrettyPrint());

            var nodeRef = GetNode(path);

            // A faulted or cancelled task reports false.
            var writeTask = nodeRef.SetRawJsonValueAsync(json).ContinueWith(task =>
            {
                if(task.Exception != null || task.IsCanceled)
                {
                    Log.Error(task.Exception);
                    onFinished.EnqeueOnMainThread(false);
                }
                else if(task.IsCompleted)
                {
                    Log.Info("Finished setting data for path: " + path.PrettyPrint());

                    onFinished.EnqeueOnMainThread(true);
                }
            });

            CheckForTaskTimeout(writeTask, 
                                "Timed out when trying to set path: " + path.PrettyPrint() + " to value: " + json, 
                                () => onFinished.EnqeueOnMainThread(false));
        }

        /// <summary>
        /// Calls Child once per segment starting from the root, so an empty path returns the root
        /// reference itself; for example, ["users", "abc"] gives root/users/abc.
        /// </summary>
        private DatabaseReference GetNode(string[] path)
        {
            DatabaseReference nodeRef = databaseReference;

            foreach (var s in path)
            {
                nodeRef = nodeRef.Child(s);
            }

            return nodeRef;
        }

        /// <summary>
        /// Yields one frame at a time until a continuation on the task sets the flag, whatever the
        /// task's outcome.
        /// </summary>
        private IEnumerator WaitForTaskToFinish(Task task)
        {
            bool isFinished = false;
            task.ContinueWith(t => isFinished = true);

            while (!isFinished)
            {
                yield return null;
            }
        }
    }
}
