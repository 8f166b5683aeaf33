// Stand-in for Firebase (Auth, Database, Analytics): anonymous sign-in succeeds; the database is
// the JSON file that the FIREBASE_DATABASE setting names (empty without it); LogEvent prints the
// event.
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Firebase.Auth
{
    public class FirebaseUser { }

    public class FirebaseAuth
    {
        public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();
        /// <summary>For tests only: sign-in is refused, as when the service can't be reached.</summary>
        public static bool RefusedForTest;
        public Task<FirebaseUser> SignInAnonymouslyAsync() =>
            RefusedForTest ? Task.FromException<FirebaseUser>(new Exception("sign-in refused")) : Task.FromResult(new FirebaseUser());
    }
}

namespace Firebase.Database
{
    public class DataSnapshot
    {
        readonly JToken value;
        internal DataSnapshot(JToken value) { this.value = value; }
        public string GetRawJsonValue() => value?.ToString(Newtonsoft.Json.Formatting.None);
    }

    public class DatabaseReference
    {
        readonly string path;
        internal DatabaseReference(string path) { this.path = path; }

        public Task<DataSnapshot> GetValueAsync()
        {
            var held = FirebaseDatabase.HeldForTest;
            return held == null ? Task.FromResult(Read()) : held.ContinueWith(_ => Read(), TaskScheduler.Default);
        }

        DataSnapshot Read()
        {
            var file = Environment.GetEnvironmentVariable("FIREBASE_DATABASE");
            JToken node = string.IsNullOrEmpty(file) || !File.Exists(file) ? null : JToken.Parse(File.ReadAllText(file));
            foreach (var part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
                node = (node as JObject)?[part];
            return new DataSnapshot(node);
        }
    }

    public class FirebaseDatabase
    {
        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();
        /// <summary>For tests only: reads answer once this task ends, as over a slow connection.</summary>
        public static Task HeldForTest;
        public DatabaseReference GetReference(string path) => new DatabaseReference(path);
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, string parameterName, long value) =>
            Console.WriteLine("[firebase analytics] " + name + " " + parameterName + " = " + value);
    }
}
