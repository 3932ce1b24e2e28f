// Stand-in for Everyplay (video recording SDK): the recording state, its length (unscaled time while
// recording and not paused) and metadata; the sharing screen is a log line.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Everyplay
{
    private static bool disableSingleCoreDevices = false;
    private static bool recording = false;
    private static float recordedSeconds = 0.0f;
    private static float segmentStart = -1.0f;  // when the running part began, -1 while paused or stopped
    private static Dictionary<string, object> metadata = new Dictionary<string, object>();

    // Recording is ready from the start, so each handler is called once, on the main thread, after it
    // is added (with false only where recording is not supported); no handler is kept.
    public static event Action<bool> ReadyForRecording
    {
        add { EngineHost.Post(() => value(IsRecordingSupported())); }
        remove { }
    }

    public static void SetDisableSingleCoreDevices(bool disable)
    {
        disableSingleCoreDevices = disable;
    }

    public static bool IsRecordingSupported()
    {
        return !(disableSingleCoreDevices && Environment.ProcessorCount < 2);
    }

    public static bool IsRecording()
    {
        return recording;
    }

    public static void StartRecording()
    {
        recording = true;
        recordedSeconds = 0.0f;
        segmentStart = Time.unscaledTime;
        metadata.Clear();
    }

    public static void StopRecording()
    {
        PauseRecording();
        recording = false;
    }

    public static void PauseRecording()
    {
        if (segmentStart >= 0.0f) {
            recordedSeconds += Time.unscaledTime - segmentStart;
            segmentStart = -1.0f;
        }
    }

    public static void ResumeRecording()
    {
        if (recording && segmentStart < 0.0f) {
            segmentStart = Time.unscaledTime;
        }
    }

    public static void SetMetadata(string key, object value)
    {
        metadata[key] = value;
    }

    public static void ShowSharingModal()
    {
        Debug.Log("Everyplay sharing a " + recordedSeconds.ToString("F1") + " s video: " + string.Join(", ", metadata.Select(m => m.Key + "=" + m.Value).ToArray()));
    }
}
