// Stand-in of the game's server: the core scripts. The status check tells the server's clock and
// whether it is in maintenance (seeded from data/status.json; tests may change it).
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class CoreScripts
    {
        static readonly JObject status = Data.Load("status");

        public static bool IsMaintenance = (bool)status["isMaintenance"];
        public static string MaintenanceMessage = (string)status["maintenanceMessage"];

        [Script("v1.3/core/status.obj")]
        static Dictionary<string, object> Status(Request request)
        {
            Dictionary<string, object> reply = Reply.Ok();
            reply["unixtime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            reply["isMaintenance"] = IsMaintenance;
            if (IsMaintenance)
            {
                reply["maintenanceMessage"] = MaintenanceMessage;
            }
            return reply;
        }
    }
}
