// Stand-in of the SynAd ad server (not the real one): answers SynAdConfig.ServerUrl + "requests"
// with the creatives of data/synad.json that fit the posted targeting (the first one, or all of
// them in data order for "isScan"; no "creatives" key when none fits), each content given the real
// size of the file it names under files/, and takes "events" posts. What was posted is kept for tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class SynAdScripts
    {
        static readonly JArray creatives = (JArray)Data.Load("synad")["creatives"];

        /// <summary>The targetings posted to "requests", oldest first.</summary>
        public static readonly List<JObject> Targetings = new List<JObject>();

        /// <summary>The event records posted to "events", oldest first.</summary>
        public static readonly List<JToken> Events = new List<JToken>();

        [Script("synad/requests")]
        static Dictionary<string, object> Requests(Request request)
        {
            JObject body = request.Body.Length > 0 ? JObject.Parse(request.Body) : new JObject();
            JObject target = JObject.Parse((string)body["target"] ?? "{}");
            Targetings.Add(target);

            var placements = (target["pid"] ?? new JArray()).Select(p => (string)p).ToList();
            var fitting = creatives.Where(c =>
            {
                JToken st = c["st"];
                return (string)st["fmt"] == (string)target["fmt"]
                    && (st["pid"] == null || st["pid"].Any(p => placements.Contains((string)p)));
            }).ToList();
            if ((string)body["isScan"] != "true")
            {
                fitting = fitting.Take(1).ToList();
            }

            Dictionary<string, object> reply = Reply.Ok();
            if (fitting.Count > 0)
            {
                reply["creatives"] = fitting.Select(WithFileSizes).ToList();
            }
            return reply;
        }

        [Script("synad/events")]
        static Dictionary<string, object> PostEvents(Request request)
        {
            string list = (string)JObject.Parse(request.Body)["EventList"];
            if (list == null)
            {
                return Reply.Error(400, "no EventList");
            }
            Events.AddRange(JArray.Parse(list));
            return Reply.Ok();
        }

        static JToken WithFileSizes(JToken creative)
        {
            JToken copy = creative.DeepClone();
            foreach (JToken content in copy["con"])
            {
                string file = Path.Combine(Data.Folder("files"), new Uri((string)content["url"]).AbsolutePath.Substring("/files/".Length));
                content["size"] = new FileInfo(file).Length;
            }
            return copy;
        }
    }
}
