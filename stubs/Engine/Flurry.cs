// Stand-in of the Flurry ads plug-in (not the SDK): fetchAndDisplayAdForSpace answers through
// AdPlugins with the dismiss event once the shown ad is closed, or the fail event.
using System;

public static class Flurry
{
    public static event Action<string> spaceDidDismissEvent;
    public static event Action<string> spaceDidFailToReceiveAdEvent;

    public static void fetchAndDisplayAdForSpace(string space)
    {
        AdPlugins.Request("Flurry", space, true,
            () => spaceDidFailToReceiveAdEvent?.Invoke(space),
            null,
            () => spaceDidDismissEvent?.Invoke(space));
    }
}
