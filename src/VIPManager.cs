/*
 * Tracks whether VIP is active and how long it has left, and calls the server to extend or
 * force-expire it. UpdateExpireTime stores the remaining seconds with a realtime clock reading,
 * sets active, raises OnVIPEvent and restarts the VIPTimer countdown. When that countdown ends,
 * its timeout callback clears active and raises the event again. Init must run first, because
 * until a timer exists UpdateExpireTime records the values but leaves active and the event
 * untouched. Extend and ForceExpire share the transactioning flag, so while one request is in
 * flight any new call to either is ignored.
 */
using UnityEngine;
using System;

using System.Linq;
using System.Text;

public class VIPManager {
    public event EventHandler<VIPEventArgs> OnVIPEvent;
    private VIPTimer timer;
    private StringBuilder remainTimeText;
    private bool active;
    /// <summary>
    /// Indexed by VipFeatureCategory cast to int. The constructor fills four entries with true and
    /// nothing here changes them, so a category value of 4 or above throws.
    /// </summary>
    private bool[] featureAvailable;
    private bool transactioning;
    public long oldExpiryDate;
    public long newExpiryDate;
    public long vipTimeRemain;
    public long extensionTime;

    /// <summary>
    /// Realtime reading taken when vipTimeRemain was last set; TimeRemain measures elapsed time
    /// from it.
    /// </summary>
    public float timeSinceStartup;

    #region Interface

    public bool IsActive(){
        return active;
    }

    public bool IsFeatureAvailable(VipFeatureCategory feature){
        return featureAvailable[(int)feature];
    }

    #endregion

    #region VIP function

    public VIPManager(){
        active = false;
        transactioning = false;
        featureAvailable = Enumerable.Repeat<bool>(true, 4).ToArray();
        remainTimeText = new StringBuilder();
    }

    /// <summary>
    /// Adds the VIPTimer only once per manager but registers VIPTimeout again on every call; obj
    /// hosts the timer's coroutines.
    /// </summary>
    public void Init(GameObject obj){
        if(timer == null){
            timer = obj.AddComponent<VIPTimer>();
        }
        timer.SetCallback(VIPTimeout);
    }

    public void UpdateExpireTime(long timeRemain){
        vipTimeRemain = timeRemain;
        timeSinceStartup = DateTimeLib.realtimeSinceStartup;
        if(timer != null){
            // Zero or negative marks VIP inactive and starts no new countdown.
            active = timeRemain > 0;
            CreateVIPEvent();
            if(timeRemain > 0){
                timer.UpdateExpireTime(timeRemain);
            }
            VipSprite.UpdateAll();
        }
    }

    public void Extend(string accountId, string conversion)
    {
        if(!transactioning) {
            transactioning = true;

            // Both server calls build the URL from the second resolved endpoint and the script
            // name, with the query arguments appended.
            string requestToken = Guid.NewGuid().ToString();
            string script = ServerScripts.Core_VIPExtend;
            var url = ServerSettings.ResolvedServerEndPoint[1] + "/" + script +
                "?aid=" + accountId +
                "&cid=" + conversion;

            // create the transaction to send to the server
            var extendTransaction = new DatabaseHubTransaction(url, true, null);
            
            // custom response handler, reads the new VIP expiry
            var response = new VIPExtendResponse {
                transaction = extendTransaction,
                requestToken = requestToken,
                script = script
            };

            ActivityView.Show("Extensioning VIP...");
            // Runs when the worker completes the request: it hides the activity view, copies the
            // four values only when parsing succeeds, then disposes the transaction and clears
            // transactioning so later calls can proceed.
            extendTransaction.callback = delegate( DatabaseHubTransaction t ) {
                ActivityView.Hide();

                extendTransaction = null;

                if ( response.ParseTransaction( t ) ) {
                    oldExpiryDate = response.oldExpiryDate.Value;
                    newExpiryDate = response.newExpiryDate.Value;
                    vipTimeRemain = response.vipTimeRemain.Value;
                    extensionTime = response.extensionTime.Value;
                    UpdateExpireTime(vipTimeRemain);
                }

                t.Dispose();
                transactioning = false;
            };

            // Returns right after enqueueing; results arrive only through the callback above.
            DatabaseHubWorker.Enqueue( extendTransaction );
        }
    }

    public float TimeRemain(){
        // Seconds still left are the stored remainder minus realtime elapsed since it was set,
        // floored at zero. Example: 3600 stored at 100 s and read at 400 s gives 3300.
        float remain = timeSinceStartup + vipTimeRemain -  DateTimeLib.realtimeSinceStartup;
        return (remain > 0f) ? remain : 0f;
    }

    /// <summary>
    /// Builds a d/h/m/s string that omits leading zero units. 90061 seconds gives "1d 1h 1m 1s" and
    /// 3600 gives "1h 0s". Anything under a minute gives an empty string, because seconds appear
    /// only after a larger unit.
    /// </summary>
    public string TimeRemainText(){
        int remain = (int) TimeRemain();
        remainTimeText = new StringBuilder();
        remainTimeText.Append( (remain >= 86400) ? remain/86400 + "d " : string.Empty );
        remain = remain % 86400;
        remainTimeText.Append( (remain >= 3600) ? remain/3600 + "h " : string.Empty );
        remain = remain % 3600;
        remainTimeText.Append( (remain >= 60) ? remain/60 + "m " : string.Empty );
        remain = remain % 60;
        remainTimeText.Append( (remainTimeText.Length > 0) ? remain + "s" : string.Empty );

        return remainTimeText.ToString();
    }

    /// <summary>
    /// Follows the same flow as Extend but reuses VIPExtendResponse. On success it sets the
    /// remaining time to zero, and it invokes callback with the response after the flag resets,
    /// even when parsing fails.
    /// </summary>
    public void ForceExpire(string accountId, Action<ResponseBase> callback = null)
    {
        if(!transactioning) {
            transactioning = true;

            string requestToken = Guid.NewGuid().ToString();
            string script = ServerScripts.Core_VIPForceExpire;
            var url = ServerSettings.ResolvedServerEndPoint[1] + "/" + script +
                "?aid=" + accountId;

            // create the transaction to send to the server
            var expireTransaction = new DatabaseHubTransaction(url, true, null);
            
            // custom response handler for the expiry result
            var response = new VIPExtendResponse {
                transaction = expireTransaction,
                requestToken = requestToken,
                script = script
            };

            ActivityView.Show("Expiring VIP...");
            expireTransaction.callback = delegate( DatabaseHubTransaction t ) {
                ActivityView.Hide();

                expireTransaction = null;

                if ( response.ParseTransaction( t ) ) {
                    UpdateExpireTime(0);
                }

                t.Dispose();
                transactioning = false;

                if ( callback != null ) {
                    callback( response );
                }
            };

            DatabaseHubWorker.Enqueue( expireTransaction );
        }
    }

    #endregion

    #region private

    /// <summary>
    /// Timer callback: marks VIP inactive without touching vipTimeRemain.
    /// </summary>
    private void VIPTimeout(){
        active = false;
        CreateVIPEvent();
    }

    /// <summary>
    /// Sends the current active state to subscribers, then refreshes VipSprite; UpdateExpireTime
    /// calls VipSprite.UpdateAll again right after this.
    /// </summary>
    private void CreateVIPEvent(){
        VIPEventArgs e = new VIPEventArgs();
        e.active = active;
        VIPEvent(e);
        VipSprite.UpdateAll();
    }

    /// <summary>
    /// Copying the event to a local before the null check keeps an unsubscribe between the check
    /// and the call from invoking null.
    /// </summary>
    private void VIPEvent(VIPEventArgs e){
        EventHandler<VIPEventArgs> handler = OnVIPEvent;
        if(handler != null){
            handler(this, e);
        }
    }

    #endregion
}

#region Event

/// <summary>
/// Event payload carrying the active state at the moment the event is raised.
/// </summary>
public class VIPEventArgs:EventArgs
{
    public bool active{get; set;}
}

#endregion
