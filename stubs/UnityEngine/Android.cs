// Stand-in for the phone's Java bridge: it keeps what an intent is given, and a share intent that
// reaches startActivity is printed to standard output as the share sheet.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal string className;
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            if (args.Length > 0) values["value"] = args[0];
        }

        /// <summary>
        /// Only setAction, setType and putExtra are recorded, and every call returns this object
        /// itself; the real bridge invokes the Java method and returns its result.
        /// </summary>
        public T Call<T>(string method, params object[] args)
        {
            if (method == "setAction") values["action"] = args[0];
            else if (method == "setType") values["type"] = args[0];
            else if (method == "putExtra") values[(string)args[0]] = args[1];
            return (T)(object)this;
        }

        /// <summary>
        /// Every method but startActivity is ignored here.
        /// </summary>
        public void Call(string method, params object[] args)
        {
            if (method != "startActivity") return;
            var chooser = (AndroidJavaObject)args[0];
            var intent = (AndroidJavaObject)chooser.values["intent"];
            string Get(string k) => intent.values.TryGetValue(k, out var v) ? (v as AndroidJavaObject)?.values["value"]?.ToString() ?? v?.ToString() : "";
            Console.WriteLine("[share sheet] " + chooser.values["title"] + " | action: " + Get("action") + " | type: " + Get("type")
                + " | text: " + Get("android.intent.extra.TEXT").Replace("\n", "\\n") + " | stream: " + Get("android.intent.extra.STREAM"));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        public T GetStatic<T>(string field)
        {
            object v = field switch
            {
                "ACTION_SEND" => "android.intent.action.SEND",
                "EXTRA_TEXT" => "android.intent.extra.TEXT",
                "EXTRA_STREAM" => "android.intent.extra.STREAM",
                "currentActivity" => new AndroidJavaObject("activity"),
                _ => null
            };
            return (T)v;
        }

        public T CallStatic<T>(string method, params object[] args)
        {
            var o = new AndroidJavaObject(className);
            if (method == "parse") o.values["value"] = args[0];
            if (method == "createChooser") { o.values["intent"] = args[0]; o.values["title"] = args[1]; }
            return (T)(object)o;
        }
    }
}
