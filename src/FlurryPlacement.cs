using UnityEngine;
using System;

/// <summary>
/// Wraps one Flurry full-screen ad space and reports to the caller once whether it was shown.
/// Handlers are attached only while enabled, as in ChartboostPlacement.
/// </summary>
public class FlurryPlacement : MonoBehaviour, IAdPlacement
{
    internal string space;
    private Action<bool> onFinished;

    public void ShowAd(Action<bool> onFinished)
    {
        this.onFinished = onFinished;
        Flurry.fetchAndDisplayAdForSpace(space);
    }

    private void Callback(bool adShown)
    {
        space = null;
        if (onFinished != null)
        {
            Action<bool> finished = onFinished;
            onFinished = null;
            finished(adShown);
        }
    }

    void OnEnable()
    {
        Flurry.spaceDidDismissEvent += spaceDidDismissEvent;
        Flurry.spaceDidFailToReceiveAdEvent += spaceDidFailToReceiveAdEvent;
    }

    void OnDisable()
    {
        Flurry.spaceDidDismissEvent -= spaceDidDismissEvent;
        Flurry.spaceDidFailToReceiveAdEvent -= spaceDidFailToReceiveAdEvent;
    }

    // Called when the user closes the ad of a space
    private void spaceDidDismissEvent(string adSpace)
    {
        Debug.Log("spaceDidDismissEvent: " + adSpace);
        Callback(true);
    }

    // Called when no ad came back for a space
    private void spaceDidFailToReceiveAdEvent(string adSpace)
    {
        Debug.Log("spaceDidFailToReceiveAdEvent: " + adSpace);
        Callback(false);
    }
}
