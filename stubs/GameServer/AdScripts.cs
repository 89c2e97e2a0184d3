// Stand-in of the game's server: the in-house ad scripts. adrq suggests the first ad of
// data/ads.json booked for the asked location and device type, with the size of its file in
// files/ads/; adrp records the report of a shown ad. Asks and Reports keep what came in (tests
// read them); FileServer is where the suggested files are fetched from (tests may change it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class AdScripts
    {
        static readonly JObject data = Data.Load("ads");

        public static string FileServer = (string)data["fileServer"];
        public static readonly List<Dictionary<string, string>> Asks = new List<Dictionary<string, string>>();
        public static readonly List<Dictionary<string, string>> Reports = new List<Dictionary<string, string>>();

        static JToken Find(Func<JToken, bool> match)
        {
            return data["ads"].FirstOrDefault(match);
        }

        [Script("v1.3/core/adrq.obj")]
        static Dictionary<string, object> Suggest(Request request)
        {
            Asks.Add(request.Query);
            JToken ad = Find(a => (string)a["deviceType"] == request["dty"] && a["locations"].Values<string>().Contains(request["loc"]));
            if (ad == null)
            {
                return Reply.Error(404, "no ad for " + request["loc"] + " on " + request["dty"]);
            }
            string fileName = (string)ad["adFileName"];
            var file = new FileInfo(Path.Combine(Data.Folder("files"), "ads", fileName));
            Dictionary<string, object> reply = Reply.Ok();
            reply["adId"] = (string)ad["adId"];
            reply["adAllocationDateTime"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
            reply["adVersion"] = (string)ad["adVersion"];
            reply["location"] = request["loc"];
            reply["deviceType"] = request["dty"];
            reply["adFileName"] = fileName;
            reply["adFileVersion"] = (string)ad["adFileVersion"];
            reply["adUrl"] = FileServer + fileName;
            reply["sizeInBytes"] = file.Exists ? file.Length : 0;
            return reply;
        }

        [Script("v1.3/core/adrp.obj")]
        static Dictionary<string, object> Report(Request request)
        {
            JToken ad = Find(a => (string)a["adId"] == request["adid"]);
            if (ad == null || (string)ad["adVersion"] != request["advs"])
            {
                return Reply.Error(404, "no ad " + request["adid"] + " version " + request["advs"]);
            }
            Reports.Add(request.Query);
            return Reply.Ok();
        }
    }
}
