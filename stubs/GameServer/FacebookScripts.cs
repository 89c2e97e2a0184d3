// Stand-in of the game's server: linking a Facebook user to an account and unlinking it, on the
// accounts TableScripts keeps. A Facebook user is linked to one account at most.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class FacebookScripts
    {
        [Script("v1.3/core/fblogin.obj")]
        static Dictionary<string, object> FacebookLogin(Request request)
        {
            JObject account = TableScripts.AccountOf(request);
            string facebookId = request["fid"];
            if (account == null)
            {
                return Reply.Error(404, "unknown account");
            }
            if (string.IsNullOrEmpty(facebookId) || string.IsNullOrEmpty(request["fbtoken"]))
            {
                return Reply.Error(400, "no Facebook id or access token");
            }
            foreach (JObject other in TableScripts.Accounts.Values)
            {
                if (other != account && (string)other["facebookId"] == facebookId)
                {
                    return Reply.Error(409, "this Facebook user is linked to another account");
                }
            }
            account["facebookId"] = facebookId;
            Dictionary<string, object> reply = Reply.Ok();
            reply["facebookId"] = facebookId;
            return reply;
        }

        [Script("v1.3/core/fblogout.obj")]
        static Dictionary<string, object> Logout(Request request)
        {
            JObject account = TableScripts.AccountOf(request);
            if (account == null)
            {
                return Reply.Error(404, "unknown account");
            }
            account["facebookId"] = string.Empty;
            return Reply.Ok();
        }
    }
}
