// Stand-in of the game's server: completing an account's achievement (AchievementCompleteDialog).
// Works on the accounts and the Achievements table of TableScripts: marks the account's
// achievement completed and, the first time only, adds the achievement's rewards to the balances.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class AchievementScripts
    {
        static readonly Dictionary<string, string> balances = new Dictionary<string, string>
        {
            { "ThapPoint", "thapPoint" }, { "ThapCoin", "thapCoin" }, { "TmTicket", "tmTicket" }
        };

        [Script(AchievementCompleteDialog.Script)]
        static Dictionary<string, object> Complete(Request request)
        {
            JObject account = TableScripts.AccountOf(request);
            if (account == null)
            {
                return Reply.Error(404, "unknown account");
            }
            JObject achievement = null;
            foreach (JObject item in TableScripts.GameTables["Achievements"])
            {
                if ((string)item["AchievementId"] == request["achid"])
                {
                    achievement = item;
                }
            }
            if (achievement == null)
            {
                return Reply.Error(404, "unknown achievement");
            }
            JArray done = (JArray)account["tables"]["AccountAchievements"];
            JObject entry = null;
            foreach (JObject item in done)
            {
                if ((string)item["AccountAchievementId"] == request["acid"])
                {
                    entry = item;
                }
            }
            if (entry == null)
            {
                entry = new JObject { ["AccountId"] = account["accountId"], ["AccountAchievementId"] = request["acid"] };
                done.Add(entry);
            }
            bool isJustCompleted = (string)entry["IsCompleted"] != "Yes";
            JObject rewards = new JObject();
            if (isJustCompleted)
            {
                entry["IsCompleted"] = "Yes";
                JToken given = achievement["Rewards"];
                if (given != null)
                {
                    rewards = given.Type == JTokenType.String ? JObject.Parse((string)given) : (JObject)given;
                }
                foreach (JProperty reward in rewards.Properties())
                {
                    string field = balances[reward.Name];
                    account[field] = (int)account[field] + (int)reward.Value;
                }
            }
            Dictionary<string, object> reply = Reply.Ok();
            reply["isJustCompleted"] = isJustCompleted;
            reply["rewards"] = rewards;
            foreach (string field in balances.Values)
            {
                reply[field] = account[field];
            }
            return reply;
        }
    }
}
