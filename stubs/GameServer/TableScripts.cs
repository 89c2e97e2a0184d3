// Stand-in of the game's server: the account fetch (with the free song of the day and the VIP time
// left) and the table scans. The game's tables and the start of every new account come from
// data/tables.json; accounts live in memory, one per device id. Account tables are kept in each account's "tables" with AccountId on each item.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class TableScripts
    {
        static readonly JObject data = Data.Load("tables");

        /// <summary>Tables the game shares by all accounts (Products, IAP, Achievements, Ads...).</summary>
        public static readonly JObject GameTables = (JObject)data["tables"];

        /// <summary>The free song of the day and its daily limit of plays.</summary>
        public static readonly JObject FSD = (JObject)data["fsd"];

        /// <summary>Accounts by account id.</summary>
        public static readonly Dictionary<string, JObject> Accounts = new Dictionary<string, JObject>();

        /// <summary>The account of the request's aid; null for an unknown one.</summary>
        public static JObject AccountOf(Request request)
        {
            JObject account;
            return Accounts.TryGetValue(request["aid"] ?? "", out account) ? account : null;
        }

        [Script("v1.3/core/account.obj")]
        static Dictionary<string, object> Account(Request request)
        {
            string deviceId = request["did"];
            if (string.IsNullOrEmpty(deviceId))
            {
                return Reply.Error(400, "no device id");
            }
            JObject account = null;
            foreach (JObject known in Accounts.Values)
            {
                if ((string)known["deviceId"] == deviceId)
                {
                    account = known;
                }
            }
            if (account == null)
            {
                account = (JObject)data["newAccount"].DeepClone();
                account["accountId"] = "A" + (Accounts.Count + 1).ToString("D6");
                account["deviceId"] = deviceId;
                foreach (JProperty table in ((JObject)account["tables"]).Properties())
                {
                    foreach (JObject item in (JArray)table.Value)
                    {
                        item["AccountId"] = account["accountId"];
                    }
                }
                Accounts.Add((string)account["accountId"], account);
            }
            Dictionary<string, object> reply = Reply.Ok();
            foreach (string field in new[] { "accountId", "facebookId", "level", "exp", "thapPoint", "thapCoin", "tmTicket", "passes" })
            {
                reply[field] = account[field];
            }
            reply["fsdId"] = FSD["fsdId"];
            reply["fsdLimit"] = FSD["fsdLimit"];
            reply["vipTimeRemain"] = Math.Max(0, ((long?)account["vipExpiry"] ?? 0) - DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            return reply;
        }

        [Script(ServerScripts.Core_GenericQuery)]
        static Dictionary<string, object> Query(Request request)
        {
            return Items(request);
        }

        [Script("v1.3/core/scn.obj")]
        static Dictionary<string, object> Scan(Request request)
        {
            return Items(request);
        }

        /// <summary>The items of table tn: a game table, or the table of account aid.</summary>
        static Dictionary<string, object> Items(Request request)
        {
            JObject account;
            string tableName = request["tn"] ?? string.Empty;
            JToken items = GameTables[tableName];
            if (items == null && request["aid"] != null && Accounts.TryGetValue(request["aid"], out account))
            {
                items = account["tables"][tableName];
            }
            if (items == null)
            {
                return Reply.Error(404, "unknown table " + tableName);
            }
            Dictionary<string, object> reply = Reply.Ok();
            reply["items"] = items;
            return reply;
        }
    }
}
