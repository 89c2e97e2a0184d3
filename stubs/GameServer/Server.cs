// Stand-in of the game's server: the HTTP loop. A request for /files/<path> gets that file from the
// files folder; any other path is a script: the method marked [Script("<path>")] answers it with
// JSON, the request's token echoed; an unknown script gets an error reply.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace GameServer
{
    public sealed class Server : IDisposable
    {
        const string FilesPrefix = "files/";

        static readonly object gate = new object();
        static Dictionary<string, MethodInfo> scripts;

        readonly HttpListener listener = new HttpListener();

        public int Port { get; private set; }
        public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

        public static Server Start(int port)
        {
            lock (gate)
            {
                if (scripts == null)
                {
                    scripts = new Dictionary<string, MethodInfo>();
                    foreach (Type type in typeof(Server).Assembly.GetTypes())
                    {
                        foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                        {
                            ScriptAttribute script = method.GetCustomAttribute<ScriptAttribute>();
                            if (script != null)
                            {
                                scripts.Add(script.Path, method);
                            }
                        }
                    }
                }
            }
            var server = new Server { Port = port };
            server.listener.Prefixes.Add(server.BaseUrl);
            server.listener.Start();
            Task.Run(server.Loop);
            return server;
        }

        async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/');
            byte[] body;
            if (path.StartsWith(FilesPrefix))
            {
                string file = Path.Combine(Data.Folder("files"), path.Substring(FilesPrefix.Length));
                if (!File.Exists(file))
                {
                    context.Response.StatusCode = 404;
                    body = new byte[0];
                }
                else
                {
                    body = File.ReadAllBytes(file);
                    context.Response.ContentType = "application/octet-stream";
                }
            }
            else
            {
                body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(Run(path, new Request(context.Request))));
                context.Response.ContentType = "application/json";
            }
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        static Dictionary<string, object> Run(string path, Request request)
        {
            Dictionary<string, object> reply;
            MethodInfo method;
            if (!scripts.TryGetValue(path, out method))
            {
                reply = Reply.Error(404, "unknown script " + path);
            }
            else
            {
                // One request at a time, so scripts can keep plain in-memory state.
                lock (gate)
                {
                    reply = (Dictionary<string, object>)method.Invoke(null, new object[] { request });
                }
            }
            if (request["token"] != null)
            {
                reply["token"] = request["token"];
            }
            return reply;
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
