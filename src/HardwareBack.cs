using System;
using System.Collections.Generic;

/// <summary>
/// The handlers of the device's back button. A back press goes to the one with the highest
/// priority, the latest registered among equals; one registered as oneShot is removed when it
/// answers.
/// </summary>
public static class HardwareBack
{
    class Handler
    {
        public Action action;
        public int priority;
        public bool oneShot;
    }

    static readonly List<Handler> handlers = new List<Handler>();

    public static void Register(Action action, int priority, bool oneShot)
    {
        handlers.Add(new Handler { action = action, priority = priority, oneShot = oneShot });
    }

    public static void Unregister(Action action)
    {
        handlers.RemoveAll(h => h.action == action);
    }

    /// <summary>A back press, as the device reports it.</summary>
    public static void Press()
    {
        Handler top = null;
        foreach (Handler h in handlers)
        {
            if (top == null || h.priority >= top.priority)
            {
                top = h;
            }
        }
        if (top == null)
        {
            return;
        }
        if (top.oneShot)
        {
            handlers.Remove(top);
        }
        top.action();
    }
}
