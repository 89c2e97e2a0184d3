// Stand-in of the game's server: what a script sees and gives back. Each area adds its own file
// with static methods marked [Script("v1.3/core/xxx.obj")] taking a Request and returning a reply
// from Reply.Ok()/Reply.Error(), and keeps its seed state in data/<area>.json (Data.Load).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ScriptAttribute : Attribute
    {
        public ScriptAttribute(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }

    public sealed class Request
    {
        public Request(HttpListenerRequest request)
        {
            Query = Parse(request.Url.Query.TrimStart('?'));
            using (var reader = new StreamReader(request.InputStream))
            {
                Body = reader.ReadToEnd();
            }
            Form = Body.TrimStart().StartsWith("{") ? new Dictionary<string, string>() : Parse(Body);
        }

        public Dictionary<string, string> Query { get; private set; }
        public Dictionary<string, string> Form { get; private set; }
        public string Body { get; private set; }

        /// <summary>A query value, else a form value; null when neither has the key.</summary>
        public string this[string key]
        {
            get
            {
                string value;
                return Query.TryGetValue(key, out value) || Form.TryGetValue(key, out value) ? value : null;
            }
        }

        static Dictionary<string, string> Parse(string text)
        {
            var fields = new Dictionary<string, string>();
            foreach (string pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split(new[] { '=' }, 2);
                fields[Uri.UnescapeDataString(parts[0].Replace('+', ' '))] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1].Replace('+', ' ')) : string.Empty;
            }
            return fields;
        }
    }

    public static class Reply
    {
        public static Dictionary<string, object> Ok()
        {
            return new Dictionary<string, object> { { "ok", true } };
        }

        public static Dictionary<string, object> Error(int errorcode, string errorMessage)
        {
            return new Dictionary<string, object> { { "error", true }, { "errorcode", errorcode }, { "errorMessage", errorMessage } };
        }
    }

    public static class Data
    {
        public static string Folder(string name)
        {
            return Path.Combine(AppContext.BaseDirectory, name) + Path.DirectorySeparatorChar;
        }

        /// <summary>The seed state in data/&lt;name&gt;.json.</summary>
        public static JObject Load(string name)
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(Folder("data"), name + ".json")));
        }
    }
}
