// Stand-in for the Apsalar analytics SDK, which can't be had here: an event goes to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Apsalar
{
    public static void SendEvent(Dictionary<string, object> args, string eventName)
    {
        Debug.Log("Apsalar event " + eventName + ": " + string.Join(", ", args.Select(p => p.Key + " = " + p.Value)));
    }
}
