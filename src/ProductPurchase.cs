/*
 * Decides whether a product can be bought, walks the player through a buy dialog, and sends the
 * purchase to the server on endpoint set 1. In DoClientBuy's dialog, the Buy button runs
 * ValidateBuyable against local balances and then Purchase. Purchase queues a
 * DatabaseHubTransaction; its reply is parsed, applied to balances, inventory and play records in
 * Handle, then passed to the caller. Only one purchase may be pending: currentTransaction is set
 * just before queueing and cleared first in the reply callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class ProductPurchase
{
    private static DatabaseHubTransaction currentTransaction;

    static void SendAnalytic(string action, string productId, SongPurchaseLocation location)
    {
        MeldaniaAnalyticsTagManager.TrackEventSongPurchaseAction(action, productId, location);
    }

    public static bool IsTransactioning
    {
        get
        {
            return currentTransaction != null;
        }
    }

    /// <summary>
    /// Rejects in order level products, mode-exclusive, unreleased and expired ones, then predicts
    /// the play mode. Outside Brivotra mode a "Free" product counts as buyable only while its free
    /// daily limit is above zero; any other product is buyable only when the predicted mode is
    /// "Arcade" or "DcArcade".
    /// </summary>
    public static bool IsBuyable(bool isBrivotraMode, string productId)
    {
        if (ProductsTable.Instance.IsLevelProduct(productId))
        {
            return false;
        }
        else if (ProductsTable.Instance.IsBrivotraModeExclusive(productId))
        {
            return false;
        }
        else if (!ProductsTable.Instance.IsReleased(isBrivotraMode, productId))
        {
            return false;
        }
        else if (ProductsTable.Instance.IsExpired(isBrivotraMode, productId, false))
        {
            return false;
        }
        
        string mode = PlayRequest.PredictPlayMode(isBrivotraMode, productId);

        if (!isBrivotraMode && mode == "Free")
        {
            int quota = ProductsTable.Instance.GetFreeDailyLimit(productId);
            return quota > 0;
        }

        return mode == "Arcade" || mode == "DcArcade";
    }

    /// <summary>
    /// Shows one OK box titled "[code] topic", e.g. "[401] " plus the connection-failed text; the
    /// body is the cannot-buy text with XXXXX replaced by the code, followed by the support
    /// message, and onOk runs when the box is closed.
    /// </summary>
    static void DoClientBuyError(string topic, int errorcode, bool isclient, string errormessage, Action onOk)
    {
        string message;

        message = Locale.Strings.unableToBuySong.Replace("XXXXX", errorcode.ToString());
        message += "\n" + ClientSettings.SupportMessage;

        MsgBox.OK("[" + errorcode + "] " + topic, message, onOk);
    }

    /// <summary>
    /// Nothing is bought until the player picks Buy; level products skip the dialog and go straight
    /// to onInvalid. onPurchasing receives whatever Purchase returns, which is null when Purchase
    /// refused the request locally.
    /// </summary>
    public static void DoClientBuy(string productId, Action<DatabaseHubTransaction> onPurchasing, Action onInvalid, Action onSuccess, Action onCancel, Action onError, SongPurchaseLocation location = SongPurchaseLocation.None, bool allowSuggestFreePlay = true, Texture2D iconTexture = null)
    {
        // no buy confirm for level
        if (ProductsTable.Instance.IsLevelProduct(productId))
        {
            if (onInvalid != null)
            {
                onInvalid();
            }
            return;
        }

        // XXXXX becomes the quoted name and YYYYY the discounted price with " TP"; ZZZZZ and WWWWW
        // are filled only during a discount. With base 100, discounted 80 and 20 percent, the text
        // gets "80 TP", "20" and "100 TP".
        string songName = '"' + ProductsTable.Instance.GetDisplayName(productId) + '"';
        int purchaseTP = ProductsTable.Instance.GetDiscountedPurchaseThapPoint(productId);
        bool discounting = ProductsTable.Instance.IsDiscounting(productId);
        string message = discounting ? Locale.Strings.buySongConfirmDiscounting : Locale.Strings.buySongConfirm;
        message = message.Replace("XXXXX", songName);
        message = message.Replace("YYYYY", purchaseTP.ToString() + " TP");
        if (discounting)
        {
            message = message.Replace("ZZZZZ", ProductsTable.Instance.GetDiscountPercentInt(productId).ToString());
            message = message.Replace("WWWWW", ProductsTable.Instance.GetBasePurchaseThapPoint(productId).ToString() + " TP");
        }

        // Try is offered only when the caller allows it and the product has a valid trial, is free
        // forever or still has free quota.
        bool usageTry = allowSuggestFreePlay && (PlayRequest.IsTrialValid(TheGame.IsBrivotraMode, productId) || ProductsTable.Instance.IsFreeForeverOrHasFreeQuotaLeft(productId));
        // options and actions are parallel lists: button i runs actions[i], so Cancel, Buy and the
        // optional Try must be added to both in the same order.
        List<string> options = new List<string>();
        options.Add(Locale.Strings.buySongCancel);
        options.Add("[AAFC57]" + Locale.Strings.buySongOk);
        if (usageTry)
        {
            options.Add(Locale.Strings.buySongTry);
        }

        List<Action> actions = new List<Action>();
        actions.Add(() =>
        {
            SendAnalytic("CancelClick", productId, location);
            if (onCancel != null)
            {
                onCancel();
            }
        });

        actions.Add(() =>
        {
            SendAnalytic("BuyClick", productId, location);
            string errorMessage;
            bool isNotEnoughCurrency;
            int price;
            int errorcode;

            // validate purchase
            if (!ValidateBuyable(productId, out price, out errorMessage, out errorcode, out isNotEnoughCurrency))
            {
                // A currency shortage gets a prompt offering the shop; every validation failure
                // then calls onInvalid right away, not when the prompt closes, and sends no
                // request.
                if (isNotEnoughCurrency)
                {
                    SendAnalytic("NotEnoughTP", productId, location);
                    string message2 = Locale.Strings.buySongNotEnoughTP;
                    message2 = message2.Replace("XXXXX", songName);
                    MsgBox.TwoOptions("TP", message2, Locale.Strings.buySongBuyTP, "[BDBDBD]"+ Locale.Strings.cancel, () =>
                    {
                        EasyShopDialog.Show(EasyShopType.IAP, null, null, false);
                    }, null);
                }
                if (onInvalid != null)
                {
                    onInvalid();
                }
                return;
            }

            // Purchase validates again and may answer at once with a client error, e.g. code 4001
            // when another purchase is pending, which takes the error branch below.
            DatabaseHubTransaction transaction = Purchase(productId, (r) =>
            {
                if (r.ok)
                {
                    SendAnalytic("PurchaseSuccess", productId, location);
                    MeldaniaAnalyticsTagManager.TrackScreenSongPurchaseSuccess();
                    CurrencyWidget.SyncAllWidgets();
                    CurrencyAmount.SyncAllWidgets();
                    if (onSuccess != null)
                    {
                        onSuccess();
                    }
                }
                else if (r.error)
                {
                    // Code 0 is shown as 401 under the connection-failed topic; other codes keep
                    // their value and are labelled client or server errors by isclienterror. A
                    // reply with neither ok nor error set shows nothing and calls no outcome
                    // callback.
                    int actualerrcode = r.errorcode;
                    string errortopic = String.Empty;
                    if (actualerrcode == 0)
                    {
                        actualerrcode = 401;
                        errortopic = Locale.Strings.connectionFailed;
                    }
                    else
                    {
                        errortopic = r.isclienterror ? Locale.Strings.clientError : Locale.Strings.serverError;
                    }

                    SendAnalytic("PurchaseFail", productId, location);
                    DoClientBuyError(errortopic, actualerrcode, r.isclienterror, r.errorMessage, () =>
                    {
                        if (onError != null)
                        {
                            onError();
                        }
                    });
                }
            });

            if (onPurchasing != null)
            {
                onPurchasing(transaction);
            }

        });

        if (usageTry)
        {
            actions.Add(() =>
            {
                SendAnalytic("TryFreeClick", productId, location);
                PreGameDialog.Show(productId, TheGame.IsBrivotraMode);
            });
        }

        SendAnalytic("ShowDialog", productId, location);
        MsgBox.Show(Locale.Strings.buy, message, options.ToArray(), actions.ToArray(), iconTexture:iconTexture);
    }

    /// <summary>
    /// Returns null for an unknown or already owned product, otherwise "Purchase"; it is sent as
    /// expc, where string concatenation turns null into an empty value.
    /// </summary>
    public static string PredictPurchaseMode(string productId)
    {
        DdbItem product = ProductsTable.Instance.GetProduct(productId);
        if (product == null)
        {
            return null;
        }
        else if (InventoryTable.Instance.HasProduct(productId))
        {
            return null;
        }
        else
        {
            return "Purchase";
        }
    }

    /// <summary>
    /// Checks only locally known balances and assigns every out value on each path. Codes: 402
    /// unknown product, 403 level with non-positive price, 404 level short on TP, 405 skin short on
    /// TC, 406 skin short on TP. Products that are neither levels nor skins, and skins purchasable
    /// with neither currency, pass with price 0.
    /// </summary>
    public static bool ValidateBuyable(string productId, out int price, out string errorMessage, out int errorcode, out bool notEnoughCurrency)
    {
        notEnoughCurrency = false;
        errorcode = 0;
        price = 0;
        DdbItem product = ProductsTable.Instance.GetProduct(productId);
        if (product == null)
        {
            errorMessage = "Unable to find product";
            errorcode = 402;
            return false;
        }

        price = 0;

        // on level buy
        if (ProductsTable.Instance.IsLevelProduct(productId))
        {
            price = ProductsTable.Instance.GetDiscountedPurchaseThapPoint(productId);
            if (price <= 0)
            {
                errorMessage = "Invalid product purchase thappoint";
                errorcode = 403;
                return false;
            }

            // The bias is added to the balance: price 120 against 100 TP with bias 30 compares 120
            // with 130 and passes.
            if (price > AccountPortal.CurrentAccountThapPoint + AccountPortal.CurrentAccountThapPointTempBias)
            {
                notEnoughCurrency = true;
                errorMessage = "You don't have enough Thappoint";
                errorcode = 404;
                return false;
            }

        }
        // on skin buy
        else if (ProductsTable.Instance.IsSkinProduct(productId))
        {
            // A skin purchasable with both currencies is priced in TC, since that test comes
            // first.
            if (ProductsTable.Instance.IsTCPurchasableSkin(productId))
            {
                price = ProductsTable.Instance.GetSkinPurchaseTCPrice(productId);
                if (price > AccountPortal.CurrentAccountThapCoin + AccountPortal.CurrentAccountThapCoinTempBias)
                {
                    notEnoughCurrency = true;
                    errorMessage = "You don't have enough Thapcoin";
                    errorcode = 405;
                    return false;
                }
            }
            else if (ProductsTable.Instance.IsTPPurchasableSkin(productId))
            {
                price = ProductsTable.Instance.GetSkinPurchaseTPPrice(productId);
                if (price > AccountPortal.CurrentAccountThapPoint + AccountPortal.CurrentAccountThapPointTempBias)
                {
                    notEnoughCurrency = true;
                    errorMessage = "You don't have enough Thappoint";
                    errorcode = 406;
                    return false;
                }
            }
        }

        errorMessage = null;
        return true;
    }

    /// <summary>
    /// Returns the queued transaction, or null without contacting the server when validation fails
    /// or a purchase is pending; in those cases callback gets an immediate response with error and
    /// isclienterror set and the validation code, or 4001.
    /// </summary>
    public static DatabaseHubTransaction Purchase(string productId, Action<ProductPurchaseResponse> callback)
    {
        string errorMessage = null;
        int errorCode;
        bool isNotEnoughCurrency;
        int price;
        bool valid = ValidateBuyable(productId, out price, out errorMessage, out errorCode, out isNotEnoughCurrency);
        // check if transaction is pending
        if (valid && IsTransactioning)
        {
            // another transaction is pending, return invalid request response
            valid = false;
            errorCode = 4001;
        }

        if (!valid)
        {
            // invalid purchase, return a invalid request response
            if (callback != null)
            {
                ProductPurchaseResponse invalidResponse = new ProductPurchaseResponse();
                invalidResponse.error = true;
                invalidResponse.errorcode = errorCode;
                invalidResponse.isclienterror = true;
                invalidResponse.errorMessage = errorMessage;
                callback(invalidResponse);
            }
            return null;
        }

        // generate a request token
        string token = Guid.NewGuid().ToString();

        string script;
        string finalurl;

        // build url
        script = ServerScripts.Core_ProductPurchase;
        finalurl = ServerSettings.ResolvedServerEndPoint[1] + "/" + script;

        // The query sends the account ids, the product, both balances as the client sees them, the
        // validated price as extp and extc, the predicted mode, and a fresh GUID token that the
        // response also keeps as requestToken.
        finalurl += "?aid=" + AccountPortal.CurrentAccountID +
                    "&fid=" + AccountPortal.CurrentAccountConnectedFacebookID +
                    "&pid=" + productId +
                    "&crtp=" + AccountPortal.CurrentAccountThapPoint +
                    "&crtc=" + AccountPortal.CurrentAccountThapCoin +
                    "&extp=" + price +
                    "&extc=" + price +
                    "&expc=" + PredictPurchaseMode(productId) +
                    "&token=" + token;
        DatabaseHubTransaction purchaseTransaction =
            new DatabaseHubTransaction(finalurl, true);
        ProductPurchaseResponse response = new ProductPurchaseResponse();
        response.transaction = purchaseTransaction;
        response.requestToken = token;
        response.script = script;
        // Both references are cleared before parsing, so IsTransactioning is already false inside
        // Handle and the caller's callback. Handle runs only for a parsed reply; the caller is
        // called either way, then the transaction is disposed and the activity indicator hidden.
        purchaseTransaction.callback = (t) =>
        {
            purchaseTransaction = null;
            currentTransaction = null;
            if (response.ParseTransaction(t))
            {
                // handle purchase changes
                Handle(response);
            }
            else
            {
                // interrput
            }

            // pass
            if (callback != null)
            {
                callback(response);
            }

            t.Dispose();

            ActivityView.Hide();
        };
        // Set before queueing, so a purchase started while this one is queued or running is
        // refused with 4001.
        currentTransaction = purchaseTransaction;
        DatabaseHubWorker.Enqueue(purchaseTransaction);

        ActivityView.Show(String.Empty);
        return purchaseTransaction;

    }

    /// <summary>
    /// currentBalance replaces the TP or TC balance when typeBalance is "ThapPoint" or "ThapCoin";
    /// other types or a missing value change neither. The reply json then updates inventory with
    /// inventoryVersion and play records with playsVersion and playedDate.
    /// </summary>
    static void Handle(ProductPurchaseResponse response)
    {
        if (response.currentBalance.HasValue && response.typeBalance == "ThapPoint")
        {
            AccountPortal.CurrentAccountThapPoint = response.currentBalance.Value;
        }
        if (response.currentBalance.HasValue && response.typeBalance == "ThapCoin")
        {
            AccountPortal.CurrentAccountThapCoin = response.currentBalance.Value;
        }
        InventoryTable.Instance.AddInventory(response.json, response.inventoryVersion);

        AccountPlaysTable.Instance.SetRecordLocal(response.json, response.playsVersion, response.playedDate);
    }
}
