// Stand-in of the game's server: the push table. A call with subscribe=1 records the push id as
// subscribed with the account and regions that sent it, one without it records it unsubscribed,
// and filter=status answers the record (subscribe "No" when there is none).
using System.Collections.Generic;

namespace GameServer
{
    public static class NotiScripts
    {
        static readonly Dictionary<string, Dictionary<string, object>> records = new Dictionary<string, Dictionary<string, object>>();

        [Script(ServerScripts.Core_NotiTable)]
        static Dictionary<string, object> Noti(Request request)
        {
            string oneSigId = request["onesigid"];
            if (string.IsNullOrEmpty(oneSigId))
            {
                return Reply.Error(400, "onesigid missing");
            }
            Dictionary<string, object> reply = Reply.Ok();
            Dictionary<string, object> record;
            if (request["filter"] != "status")
            {
                record = new Dictionary<string, object>
                {
                    { "subscribe", request["subscribe"] == "1" ? "Yes" : "No" },
                    { "accountId", request["aid"] },
                    { "appRegionId", request["appregionid"] },
                    { "userRegionId", request["userregionid"] },
                };
                records[oneSigId] = record;
            }
            else if (!records.TryGetValue(oneSigId, out record))
            {
                record = new Dictionary<string, object> { { "subscribe", "No" } };
            }
            foreach (KeyValuePair<string, object> field in record)
            {
                reply[field.Key] = field.Value;
            }
            return reply;
        }
    }
}
