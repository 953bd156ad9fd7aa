/*
 * Forwards game messages to Debug.Log unchanged.
 */
using UnityEngine;

public static class DebugUtility
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }
}
