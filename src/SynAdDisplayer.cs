/*
 * Unity component that turns ad sessions into player objects and removes them once they end.
 * RegisterToDisplay picks a player component type from the creative format, creates a GameObject
 * under the session's object, gives the player to the session and starts it; a format with no
 * player ends the session at once. Update moves newly registered players to the active list and
 * destroys the GameObject of each player that reports it has ended.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SynAdDisplayer : MonoBehaviour
{
    public SynAdDisplayer ()
    {        
    }

    #region Pending server will hold displaying a bit for use to caching

    private List<SynAdPlayer> pendingPlayers = new List<SynAdPlayer> ();
    private List<SynAdPlayer> activePlayers = new List<SynAdPlayer> ();
    private Queue<SynAdPlayer> removingPlayers = new Queue<SynAdPlayer> ();

    public void RegisterToDisplay (SynAdSession session)
    {
        var player = AttachPlayer (session);

        if (player == null) {
            session.ForceEndSession ();
            return;
        }

        pendingPlayers.Add (player);
    }
    #endregion

    #region Player
    private SynAdPlayer AttachPlayer (SynAdSession session)
    {        
        // Requires the session's creative and its server targeting to be set.
        var type = GetPlayerType (session.AdCreative.ServerTargeting.CreativeFormat);
        if (type == null)
            return null;

        GameObject playerGo = new GameObject ();

        SynAdPlayer player = playerGo.AddComponent (type) as SynAdPlayer;
        playerGo.name = type.Name;

        playerGo.transform.SetParent (session.gameObject.transform);

        session.AdPlayer = player;
        player.Play (session);

        return player;
    }

    private Type GetPlayerType (SynAdCreativeFormat creativeFormat)
    {
        // Only the two interstitial formats have players; native and any other formats give null.
        switch (creativeFormat) {
            case SynAdCreativeFormat.InterstitialImage:
                return typeof(SynAdImagePlayer);

            case SynAdCreativeFormat.InterstitialVideo:
                return typeof(SynAdVideoPlayer);

            default:
                return null;
        }
    }

    #endregion
    #region Updating

    void Update ()
    {
        // * Moving item in pending -> active

        foreach (var p in pendingPlayers) {
            activePlayers.Add (p);
            // Players leave the list through a queue after the loop, since a List cannot be
            // changed while foreach walks it; the same queue is emptied before its reuse below.
            removingPlayers.Enqueue (p);
        }

        while (removingPlayers.Count > 0) {
            pendingPlayers.Remove (removingPlayers.Dequeue ());
        }

        // * Remove inactive player

        foreach (var p in activePlayers) {
            if (p.IsPlayerEnded) {
                removingPlayers.Enqueue (p);
            }
        }

        while (removingPlayers.Count > 0) {
            var p = removingPlayers.Dequeue ();
            // A GameObject already destroyed elsewhere is skipped, but the player still leaves the
            // active list.
            if (!p.IsGameObjectDestroyed)
                Destroy (p.gameObject);
            activePlayers.Remove (p);
        }
    }
    #endregion
}
