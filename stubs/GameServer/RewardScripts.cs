// Stand-in of the game's server: score submit (once for each play request id the play script
// issued), serial codes, VIP extend and expire, and the store-receipt redeem. Rules and rewards
// come from data/rewards.json; the accounts are TableScripts'. The app store's receipt check is not
// here: a receipt counts as unpaid unless a test's own call sets AcceptReceipts.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class RewardScripts
    {
        static readonly JObject data = Data.Load("rewards");

        /// <summary>Whether the store confirms receipts; only a test sets it.</summary>
        public static bool AcceptReceipts;

        [Script(ServerScripts.Core_ScoreSubmit)]
        static Dictionary<string, object> Score(Request request)
        {
            JObject account = TableScripts.AccountOf(request);
            if (account == null)
            {
                return Reply.Error(401, "unknown account");
            }
            string productId = request["pid"] ?? "";
            int notes = (int?)data["notes"][productId] ?? 0;
            if (notes == 0)
            {
                return Reply.Error(402, "unknown product " + productId);
            }
            JObject issued = (JObject)account["playRequests"];
            if ((string)issued[request["prid"] ?? ""] != productId)
            {
                return Reply.Error(403, "unknown play request");
            }
            issued.Remove(request["prid"]);
            string scoreId = productId + "_" + (request["istm"] == "1" ? "Brivotra" : "Standard") + "_" + request["m"] + "_" + request["d"];
            JObject record = Item(account, "AccountScores", "ScoreId", scoreId);
            Dictionary<string, object> reply = Reply.Ok();
            if (request["isde"] != "1")
            {
                Add(record, "ClearCount", 1);
                Add(record, "AllComboCount", int.Parse(request["sc"]) >= notes ? 1 : 0);
                Add(record, "AllPerfectOrBrivotraCount", int.Parse(request["sp"]) >= notes ? 1 : 0);
                Add(account, "exp", (int)data["expPerClear"]);
                Add(account, "thapCoin", (int)data["coinsPerClear"]);
                OpenPlaylistSlots(account, productId, reply);
            }
            Add(account, "scoresVersion", 1);
            reply["expTotal"] = account["exp"];
            reply["tcTotal"] = account["thapCoin"];
            reply["scores"] = new JArray(record);
            reply["scoresVersion"] = account["scoresVersion"];
            return reply;
        }

        /// <summary>Clearing a song of a playlist opens the slot of the song after it, its next level.</summary>
        static void OpenPlaylistSlots(JObject account, string productId, Dictionary<string, object> reply)
        {
            var maxSlot = new Dictionary<string, int>();
            var nextLevel = new Dictionary<string, string>();
            var vip = new Dictionary<string, string>();
            foreach (JProperty playlist in ((JObject)data["playlists"]).Properties())
            {
                List<string> songs = playlist.Value.Values<string>().ToList();
                int index = songs.IndexOf(productId);
                JObject item = Item(account, "AccountPlaylist", "PlaylistId", playlist.Name);
                if (index < 0 || index + 2 <= ((int?)item["MaxSlot"] ?? 1) || index + 1 >= songs.Count)
                {
                    continue;
                }
                item["MaxSlot"] = index + 2;
                item["NextLevel"] = songs[index + 1];
                item["VIP"] = item["VIP"] ?? "";
                maxSlot[playlist.Name] = index + 2;
                nextLevel[playlist.Name] = (string)item["NextLevel"];
                vip[playlist.Name] = (string)item["VIP"];
            }
            if (maxSlot.Count > 0)
            {
                Add(account, "playlistVersion", 1);
                reply["playlistMaxSlot"] = maxSlot;
                reply["playlistNextLevel"] = nextLevel;
                reply["playlistVIP"] = vip;
                reply["playlistVersion"] = account["playlistVersion"];
            }
        }

        [Script(ServerScripts.Core_SerialSubmit)]
        static Dictionary<string, object> Serial(Request request)
        {
            JObject account = TableScripts.AccountOf(request);
            if (account == null)
            {
                return Reply.Error(401, "unknown account");
            }
            string serial = (request["srl"] ?? "").Trim().ToUpperInvariant();
            JObject reward = data["serials"][serial] as JObject;
            if (reward == null)
            {
                return Rejected("This serial code does not exist.");
            }
            JArray used = (JArray)(account["usedSerials"] ?? (account["usedSerials"] = new JArray()));
            if (used.Values<string>().Contains(serial))
            {
                return Rejected("This serial code has already been used.");
            }
            used.Add(serial);
            string type = (string)reward["type"];
            switch (type)
            {
                case "Coins": Add(account, "thapCoin", (int)reward["value"]); break;
                case "Gems": Add(account, "thapPoint", (int)reward["value"]); break;
                case "TmTicket": Add(account, "tmTicket", (int)reward["value"]); break;
                case "Level": Item(account, "Inventory", "ProductId", (string)reward["value"]); break;
            }
            Dictionary<string, object> reply = Reply.Ok();
            reply["type"] = type;
            reply["value"] = reward["value"];
            reply["serialSuccessMessage"] = "You got " + reward["value"] + " (" + type + ").";
            return reply;
        }

        static Dictionary<string, object> Rejected(string message)
        {
            Dictionary<string, object> reply = Reply.Error(409, message);
            reply["serialErrorMessage"] = message;
            return reply;
        }

        [Script(ServerScripts.Core_VIPExtend)]
        static Dictionary<string, object> VIPExtend(Request request)
        {
            JObject account = TableScripts.AccountOf(request);
            if (account == null)
            {
                return Reply.Error(401, "unknown account");
            }
            JObject conversion = data["vipConversions"][request["cid"] ?? ""] as JObject;
            if (conversion == null)
            {
                return Reply.Error(402, "unknown conversion");
            }
            if ((int)account["thapPoint"] < (int)conversion["thapPoint"])
            {
                return Reply.Error(404, "not enough ThapPoint");
            }
            Add(account, "thapPoint", -(int)conversion["thapPoint"]);
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            long oldExpiry = (long?)account["vipExpiry"] ?? 0;
            long extension = (long)conversion["days"] * 86400;
            account["vipExpiry"] = Math.Max(now, oldExpiry) + extension;
            Dictionary<string, object> reply = Reply.Ok();
            reply["oldExpiryDate"] = oldExpiry;
            reply["newExpiryDate"] = account["vipExpiry"];
            reply["vipTimeRemain"] = (long)account["vipExpiry"] - now;
            reply["extensionTime"] = extension;
            reply["ThapPoint"] = account["thapPoint"];
            return reply;
        }

        [Script(ServerScripts.Core_VIPForceExpire)]
        static Dictionary<string, object> VIPForceExpire(Request request)
        {
            JObject account = TableScripts.AccountOf(request);
            if (account == null)
            {
                return Reply.Error(401, "unknown account");
            }
            account["vipExpiry"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            return Reply.Ok();
        }

        [Script(ServerScripts.Core_Redeem)]
        static Dictionary<string, object> Redeem(Request request)
        {
            return RedeemReceipt(request, "ThapPoint");
        }

        [Script(ServerScripts.Core_VIPRedeem)]
        static Dictionary<string, object> VIPRedeem(Request request)
        {
            return RedeemReceipt(request, "VIP");
        }

        /// <summary>Credits the IAP product of a confirmed receipt once: points, or VIP days.</summary>
        static Dictionary<string, object> RedeemReceipt(Request request, string type)
        {
            JObject account = TableScripts.AccountOf(request);
            if (account == null)
            {
                return Reply.Error(401, "unknown account");
            }
            JToken iap = TableScripts.GameTables["IAP"].FirstOrDefault(i => (string)i["IAPId"] == request["iapid"] && (string)i["Type"] == type);
            if (iap == null)
            {
                return Reply.Error(402, "unknown product " + request["iapid"]);
            }
            if (!AcceptReceipts || string.IsNullOrEmpty(request["rcpt"]))
            {
                return Reply.Error(410, "The store did not confirm this purchase.");
            }
            JArray redeemed = (JArray)(account["redeemed"] ?? (account["redeemed"] = new JArray()));
            if (redeemed.Values<string>().Contains(request["rid"]))
            {
                return Reply.Error(409, "This purchase was redeemed already.");
            }
            redeemed.Add(request["rid"]);
            Dictionary<string, object> reply = Reply.Ok();
            if (type == "VIP")
            {
                long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                account["vipExpiry"] = Math.Max(now, (long?)account["vipExpiry"] ?? 0) + (long)iap["Amount"] * 86400;
                reply["timeRemain"] = (long)account["vipExpiry"] - now;
            }
            else
            {
                Add(account, "thapPoint", (int)iap["Amount"]);
                reply["newThapPoint"] = account["thapPoint"];
            }
            return reply;
        }

        /// <summary>The account's item of that table with that key, made when missing.</summary>
        static JObject Item(JObject account, string table, string keyName, string key)
        {
            JArray items = (JArray)account["tables"][table];
            JObject item = items.OfType<JObject>().FirstOrDefault(i => (string)i[keyName] == key);
            if (item == null)
            {
                item = new JObject { { "AccountId", account["accountId"] }, { keyName, key } };
                items.Add(item);
            }
            return item;
        }

        static void Add(JObject target, string name, int amount)
        {
            target[name] = ((long?)target[name] ?? 0) + amount;
        }
    }
}
