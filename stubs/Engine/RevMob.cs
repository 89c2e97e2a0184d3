// Stand-in of the RevMob plug-in (not the SDK): its native side sends the listener calls
// (IRevMobListener's methods) to the object named at Start, answering through AdPlugins.
using System.Collections.Generic;
using UnityEngine;

public class RevMob
{
    readonly string listenerObjectName;

    RevMob(string listenerObjectName)
    {
        this.listenerObjectName = listenerObjectName;
    }

    public static RevMob Start(Dictionary<string, string> appIds, string gameObjectName)
    {
        return new RevMob(gameObjectName);
    }

    public void ShowFullscreen(string placementId)
    {
        AdPlugins.Request("RevMob", placementId, true,
            () => Send("AdDidFail"),
            () =>
            {
                Send("AdDidReceive");
                Send("AdDisplayed");
            },
            () => Send("UserClosedTheAd"));
    }

    void Send(string listenerCall)
    {
        GameObject listener = GameObject.Find(listenerObjectName);
        if (listener != null)
        {
            listener.SendMessage(listenerCall, "Fullscreen");
        }
    }
}
