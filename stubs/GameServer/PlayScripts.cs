// Stand-in of the game's server: play requests and purchases. Prices come from the Products table
// of data/tables.json (TableScripts.GameTables); balances, inventory and today's plays from the
// account TableScripts keeps in memory. A play is answered with a new play request id and its
// playCode = EncodeHelper.SimpleHash(id); an unknown product or a short balance is an error reply.
// Currency "fsd" is taken only for the free song of the day (TableScripts.FSD), within its limit.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class PlayScripts
    {
        /// <summary>Tests set it to get replies whose play code does not match the play request id.</summary>
        public static bool ForgePlayCode;

        /// <summary>Record versions grow with every change, so the client never drops a newer record.</summary>
        static long version;

        [Script(ServerScripts.Core_ProductPlayRequest)]
        static Dictionary<string, object> PlayRequest(Request request)
        {
            JObject account;
            JObject product;
            Dictionary<string, object> error = Find(request, out account, out product);
            if (error != null)
            {
                return error;
            }
            if ((string)product["ProductType"] != "Level")
            {
                return Reply.Error(204, "Invalid product to play");
            }
            string currency = request["ccy"];
            JObject plays = TodaysPlays(account, request["pid"]);
            string kind;
            if (currency == "tp" || currency == "tc" || currency == "tmticket")
            {
                string balance = currency == "tp" ? "thapPoint" : currency == "tc" ? "thapCoin" : "tmTicket";
                int price = currency == "tp" ? Discounted(product, "ArcadeThapPoint") : Int(product, currency == "tc" ? "ArcadeThapCoin" : "BrivotraModeTicket");
                error = Charge(account, balance, price);
                if (error != null)
                {
                    return error;
                }
                kind = currency == "tp" ? "TPPlay" : currency == "tc" ? "TCPlay" : "TicketPlay";
            }
            else if (Owned(account, request["pid"]) != null)
            {
                kind = "PurchasedPlay";
            }
            else if (HasPass(account, product) && Int(plays, "PassPlay") < Int(product, "PassDailyLimit"))
            {
                kind = "PassPlay";
            }
            else if (currency == "fsd" ? request["pid"] == (string)TableScripts.FSD["fsdId"] && Int(plays, "FreePlay") < Int(TableScripts.FSD, "fsdLimit") : (string)product["FreeForever"] == "Yes" || Int(plays, "FreePlay") < Int(product, "FreeDailyLimit"))
            {
                kind = "FreePlay";
            }
            else
            {
                return Reply.Error(211, "No free play left today");
            }
            plays[kind] = Int(plays, kind) + 1;

            string playRequestId = Guid.NewGuid().ToString("N");
            account["playRequests"][playRequestId] = request["pid"];
            Dictionary<string, object> reply = Reply.Ok();
            reply["productId"] = request["pid"];
            reply["playRequestId"] = playRequestId;
            reply["playCode"] = EncodeHelper.SimpleHash(ForgePlayCode ? playRequestId + "x" : playRequestId);
            reply["currentThapPoint"] = account["thapPoint"];
            reply["currentThapCoin"] = account["thapCoin"];
            reply["currentTmTicket"] = account["tmTicket"];
            reply["plays"] = new JArray(plays);
            reply["playsVersion"] = ++version;
            reply["playedDate"] = plays["PlayedDate"];
            return reply;
        }

        [Script(ServerScripts.Core_ProductPurchase)]
        static Dictionary<string, object> Purchase(Request request)
        {
            JObject account;
            JObject product;
            Dictionary<string, object> error = Find(request, out account, out product);
            if (error != null)
            {
                return error;
            }
            if (Owned(account, request["pid"]) != null)
            {
                return Reply.Error(407, "Product already owned");
            }
            // Levels are bought with TP; a skin with coins when it has a coin price, else with TP.
            bool coins = (string)product["ProductType"] == "Skin" && Int(product, "PurchaseThapCoin") > 0;
            int price = coins ? Int(product, "PurchaseThapCoin") : (string)product["ProductType"] == "Level" ? Discounted(product, "PurchaseThapPoint") : Int(product, "PurchaseThapPoint");
            error = Charge(account, coins ? "thapCoin" : "thapPoint", price);
            if (error != null)
            {
                return error;
            }
            JObject item = new JObject { { "AccountId", account["accountId"] }, { "ProductId", request["pid"] }, { "PurchaseDate", Today() } };
            ((JArray)account["tables"]["Inventory"]).Add(item);

            Dictionary<string, object> reply = Reply.Ok();
            reply["currentBalance"] = account[coins ? "thapCoin" : "thapPoint"];
            reply["typeBalance"] = coins ? "ThapCoin" : "ThapPoint";
            reply["inventory"] = new JArray(item);
            reply["inventoryVersion"] = ++version;
            return reply;
        }

        static Dictionary<string, object> Find(Request request, out JObject account, out JObject product)
        {
            product = null;
            account = TableScripts.AccountOf(request);
            if (account == null)
            {
                return Reply.Error(301, "Unknown account");
            }
            foreach (JObject known in (JArray)TableScripts.GameTables["Products"])
            {
                if ((string)known["ProductId"] == request["pid"])
                {
                    product = known;
                }
            }
            return product == null ? Reply.Error(402, "Unknown product") : null;
        }

        static Dictionary<string, object> Charge(JObject account, string balance, int price)
        {
            if (price <= 0)
            {
                return Reply.Error(403, "Product has no price in this currency");
            }
            if ((int)account[balance] < price)
            {
                return Reply.Error(404, "Not enough " + balance);
            }
            account[balance] = (int)account[balance] - price;
            return null;
        }

        static JObject Owned(JObject account, string productId)
        {
            foreach (JObject item in (JArray)account["tables"]["Inventory"])
            {
                if ((string)item["ProductId"] == productId)
                {
                    return item;
                }
            }
            return null;
        }

        static bool HasPass(JObject account, JObject product)
        {
            foreach (JToken pass in (JArray)account["passes"])
            {
                if ((string)pass == "all" || (string)pass == (string)product["LabelId"])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The account's plays record of the product, its counts started again on a new day.</summary>
        static JObject TodaysPlays(JObject account, string productId)
        {
            JArray all = (JArray)account["tables"]["AccountPlays"];
            JObject plays = null;
            foreach (JObject item in all)
            {
                if ((string)item["ProductId"] == productId)
                {
                    plays = item;
                }
            }
            if (plays != null && (string)plays["PlayedDate"] != Today())
            {
                all.Remove(plays);
                plays = null;
            }
            if (plays == null)
            {
                plays = new JObject { { "AccountId", account["accountId"] }, { "ProductId", productId }, { "PlayedDate", Today() } };
                all.Add(plays);
            }
            return plays;
        }

        static string Today()
        {
            return DateTime.UtcNow.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        static int Int(JObject item, string name)
        {
            int value;
            return int.TryParse((string)item[name], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        /// <summary>The price less the product's discount percent, as the game shows it.</summary>
        static int Discounted(JObject product, string name)
        {
            return Int(product, name) * (100 - Int(product, "DiscountPercent")) / 100;
        }
    }
}
