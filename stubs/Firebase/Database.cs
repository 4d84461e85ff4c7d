// Stands in for Firebase Realtime Database (Firebase.Database), a server: a working tree in memory. Every task is already completed.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        // Settable only as the stand-in's hook: the host or a test puts a new one here for an empty database.
        public static FirebaseDatabase DefaultInstance { get; set; } = new FirebaseDatabase();
        internal object data;

        public DatabaseReference RootReference
        {
            get
            {
                return new DatabaseReference(this, "");
            }
        }
    }

    public static class ServerValue
    {
        public static readonly object Timestamp = new object();
    }

    public class DatabaseReference
    {
        private readonly FirebaseDatabase db;
        private readonly string path;

        internal DatabaseReference(FirebaseDatabase db, string path)
        {
            this.db = db;
            this.path = path;
        }

        public DatabaseReference Child(string pathString)
        {
            return new DatabaseReference(db, path + "/" + pathString);
        }

        /// <summary>
        /// Values are stored as given, so a written int reads back as an int, while Firebase
        /// returns whole numbers as long.
        /// </summary>
        public Task SetValueAsync(object value)
        {
            if (value == ServerValue.Timestamp)
            {
                value = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            }
            db.data = Put(db.data, Keys(path), 0, value);
            return Task.CompletedTask;
        }

        public Task<DataSnapshot> GetValueAsync()
        {
            return Task.FromResult(new DataSnapshot(Find(db.data, path)));
        }

        internal static string[] Keys(string path)
        {
            return path.Split('/', StringSplitOptions.RemoveEmptyEntries);
        }

        internal static object Find(object node, string path)
        {
            foreach (string key in Keys(path))
            {
                node = (node as Dictionary<string, object>)?.GetValueOrDefault(key);
            }
            return node;
        }

        // Copies the nodes on the path, so that a snapshot already taken stays as it was; an emptied node goes.
        private static object Put(object node, string[] keys, int i, object value)
        {
            if (i == keys.Length)
            {
                return value;
            }
            Dictionary<string, object> copy = node is Dictionary<string, object> d ? new Dictionary<string, object>(d) : new Dictionary<string, object>();
            object child = Put(copy.GetValueOrDefault(keys[i]), keys, i + 1, value);
            if (child == null)
            {
                copy.Remove(keys[i]);
            }
            else
            {
                copy[keys[i]] = child;
            }
            return copy.Count == 0 ? null : copy;
        }
    }

    public class DataSnapshot
    {
        internal DataSnapshot(object value)
        {
            Value = value;
        }

        public object Value { get; }

        public DataSnapshot Child(string path)
        {
            return new DataSnapshot(DatabaseReference.Find(Value, path));
        }

        public bool HasChild(string path)
        {
            return Child(path).Value != null;
        }
    }
}
