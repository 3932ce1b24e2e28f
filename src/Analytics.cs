/*
 * Keeps a locked list of formatted event strings; the public event methods append to it, and Flush
 * writes each string to the Unity log and empties the list.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Game events are queued and written out together on Flush (pause and quit); exceptions are
/// written at once.
/// </summary>
public static class Analytics
{
    private static List<string> events = new List<string>();

    private static void AddEvent(string category, string action, string label)
    {
        // Flush locks on the same list object, so an event added from another thread waits until a
        // flush has logged and cleared the list.
        lock (events) {
            events.Add(category + ": " + action + " / " + label);
        }
    }

    public static void AdvertisingEvent(string placement, bool accepted, bool shown)
    {
        // The label joins both flags, as in "Declined, NotShown".
        AddEvent("Advertising", placement, (accepted ? "Accepted" : "Declined") + (shown ? ", Shown" : ", NotShown"));
    }

    public static void CoinEvent(string source, string label, int count)
    {
        AddEvent("Coins", source, label + " " + count);
    }

    public static void LevelEvent(string action)
    {
        // The event is filed under the name of the scene that is loaded when the call is made.
        AddEvent("Level", Application.loadedLevelName, action);
    }

    public static void LevelCompleted()
    {
        AddEvent("Level", Application.loadedLevelName, "Completed");
    }

    public static void IAPEvent(string state, string product)
    {
        AddEvent("IAP", state, product);
    }

    public static void SocialEvent(string network, string action)
    {
        AddEvent("Social", network, action);
    }

    public static void LogException(Exception e, bool fatal)
    {
        Debug.Log("Analytics: " + (fatal ? "fatal " : "") + "exception: " + e);
    }

    public static void Flush()
    {
        lock (events) {
            foreach (string e in events) {
                Debug.Log("Analytics: " + e);
            }
            events.Clear();
        }
    }
}
