// Stand-in for Firebase.Database: a JSON tree kept in a file under persistentDataPath, picked by the configured database URL; no network.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        private static readonly object Lock = new object();
        private static FirebaseDatabase _default;
        private readonly string _url;
        private readonly string _fileName;

        private FirebaseDatabase(string url)
        {
            _url = url;
            string host = url ?? "";
            host = host.Substring(host.IndexOf("://") < 0 ? 0 : host.IndexOf("://") + 3).Split('/')[0];
            host = new string(host.Select(c => char.IsLetterOrDigit(c) || c == '.' || c == '-' ? c : '_').ToArray());
            _fileName = "firebase-" + (host.Length == 0 ? "default" : host) + ".json";
        }

        public static FirebaseDatabase DefaultInstance
        {
            get
            {
                string url = FirebaseApp.DefaultInstance.databaseUrl;
                if (_default == null || _default._url != url)
                {
                    _default = new FirebaseDatabase(url);
                }
                return _default;
            }
        }

        public DatabaseReference RootReference => new DatabaseReference(this, new string[0]);

        private string FilePath => Path.Combine(Application.persistentDataPath, _fileName);

        private JToken Load()
        {
            string text = File.Exists(FilePath) ? File.ReadAllText(FilePath) : "";
            return text.Trim().Length == 0 ? null : JToken.Parse(text);
        }

        internal JToken Read(string[] path)
        {
            if (path.Length > 0 && path[0] == ".info")
            {
                // Here .info/connected is always true, whereas Firebase reports the live
                // connection state.
                return path.Length == 2 && path[1] == "connected" ? new JValue(true) : null;
            }
            lock (Lock)
            {
                JToken node = Load();
                foreach (var key in path)
                {
                    node = (node as JObject)?[key];
                }
                return node;
            }
        }

        internal void Write(string[] path, JToken value)
        {
            if (value != null && value.Type == JTokenType.Null)
            {
                value = null;
            }
            lock (Lock)
            {
                JToken root = Load();
                if (path.Length == 0)
                {
                    root = value;
                }
                else
                {
                    if (!(root is JObject))
                    {
                        root = new JObject();
                    }
                    var parent = (JObject)root;
                    for (int i = 0; i < path.Length - 1; i++)
                    {
                        if (!(parent[path[i]] is JObject child))
                        {
                            parent[path[i]] = child = new JObject();
                        }
                        parent = child;
                    }
                    if (value == null)
                    {
                        parent.Remove(path[path.Length - 1]);
                    }
                    else
                    {
                        parent[path[path.Length - 1]] = value;
                    }
                }
                Directory.CreateDirectory(Application.persistentDataPath);
                string tmp = FilePath + ".tmp";
                File.WriteAllText(tmp, root == null ? "" : root.ToString(Formatting.Indented));
                File.Move(tmp, FilePath, true);
            }
        }
    }

    public class Query
    {
        internal readonly FirebaseDatabase database;
        internal readonly string[] path;

        internal Query(FirebaseDatabase database, string[] path)
        {
            this.database = database;
            this.path = path;
        }

        public Task<DataSnapshot> GetValueAsync()
        {
            return Attempt(() => new DataSnapshot(database.Read(path)));
        }

        // Subscribing answers the node's current value once, as the first event of a listener does.
        public event EventHandler<ValueChangedEventArgs> ValueChanged
        {
            // Later writes never raise the event here, and removing a handler does nothing.
            // Firebase calls a listener on every change until it is removed.
            add { value?.Invoke(this, new ValueChangedEventArgs(new DataSnapshot(database.Read(path)), null)); }
            remove { }
        }

        internal static Task<T> Attempt<T>(Func<T> work)
        {
            try
            {
                // The work runs on the caller's thread, so the task is already complete when it is
                // returned. Firebase's tasks finish later.
                return Task.FromResult(work());
            }
            catch (Exception e)
            {
                return Task.FromException<T>(e);
            }
        }
    }

    public class DatabaseReference : Query
    {
        internal DatabaseReference(FirebaseDatabase database, string[] path) : base(database, path)
        {
        }

        public DatabaseReference Child(string pathString)
        {
            // Keys are split on '/' without checking for characters Firebase rejects in keys, such
            // as '.', '#', '$', '[' and ']'.
            var keys = pathString.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            return new DatabaseReference(database, path.Concat(keys).ToArray());
        }

        public Task SetRawJsonValueAsync(string jsonValue)
        {
            return Attempt(() =>
            {
                database.Write(path, jsonValue == null ? null : JToken.Parse(jsonValue));
                return true;
            });
        }
    }

    public class DataSnapshot
    {
        private readonly JToken _token;

        internal DataSnapshot(JToken token)
        {
            _token = token;
        }

        public object Value => ToValue(_token);

        public string GetRawJsonValue()
        {
            return _token?.ToString(Formatting.None);
        }

        private static object ToValue(JToken token)
        {
            switch (token)
            {
                case null: return null;
                case JValue v: return v.Value;
                case JObject o: return o.Properties().ToDictionary(p => p.Name, p => ToValue(p.Value));
                default: return token.Select(ToValue).ToList();
            }
        }
    }

    public class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(DataSnapshot snapshot, DatabaseError error)
        {
            Snapshot = snapshot;
            DatabaseError = error;
        }

        public DataSnapshot Snapshot { get; }
        public DatabaseError DatabaseError { get; }
    }

    public class DatabaseError
    {
        public string Message { get; internal set; }
    }
}
