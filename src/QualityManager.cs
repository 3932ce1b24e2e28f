/*
 * Adjusts rendering quality and resolution at run time from measured frame times. Eight modes,
 * ordered from cheapest to richest, pair a QualitySettings level with a screen-scale index, and
 * Awake starts at mode 5. Update averages batches of eight frame times. It steps down after four
 * slow batches in a row, and steps up after a streak of fast batches whose required length grows
 * each time a mode proves too slow. Every mode change pauses measuring for two seconds, and
 * onQualityLevelChanged listeners are told when the quality level changes.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class QualityManager : MonoBehaviour
{
    private const int BATCH_SIZE = 8;
    private const float CHANGE_DELAY = 2.0f;

    private const int SOLID_TARGET_INITITAL = 7;
    private const int SOLID_TARGET_MIN = 5;
    private const int SOLID_TARGET_MAX = 16;

    public static QualityManager instance;
    public static Action onQualityLevelChanged;

    /// <summary>
    /// Effective dpi, scaled along with the render resolution; PlayerInput uses it to size the
    /// swipe joystick.
    /// </summary>
    public static float dpi = Screen.dpi;
    private static int screenWidth;
    private static int screenHeight;
    private static float screenScale = 1.0f;
    private static float[] SCREEN_SCALE = new float[]{ 0.5f, 0.625f, 0.75f, 1.0f, };

    private int qualityLevel = 0;

    private List<float> times = new List<float>(BATCH_SIZE);

    private int solidCount = 0;
    private int slowCount = 0;
    /// <summary>
    /// Per-mode exponent: reaching mode m needs a solidCount of at least 2^solidTarget[m] fast
    /// batches, so the initial 7 means 128 batches, or 1024 frames.
    /// </summary>
    private int[] solidTarget;
    private float changeDelay = 0;

    // index of [qualitylevel, scalelevel],
    private static int[][] qualityModes = new int[][]{ new int[]{0, 1}, new int[]{1, 1}, new int[]{2, 1}, new int[]{2, 2}, new int[]{3, 2}, new int[]{3, 3}, new int[]{4, 3}, new int[]{5, 3}, };

    /// <summary>
    /// Stays -1 until Awake sets a mode.
    /// </summary>
    private static int qualityMode = -1;
    private static bool managementEnabled = false;
    private static bool increaseEnabled = false;

    /// <summary>
    /// Clearing the batch drops any frame times gathered before management was switched on.
    /// </summary>
    public static void EnableManagement(bool enable, bool allowIncrease = true)
    {
        managementEnabled = enable;
        increaseEnabled = allowIncrease;

        if (managementEnabled && instance != null) {
            instance.times.Clear();
        }
    }
    static int GetTargetFrameRateForQuality(int quality)
    {
        return (quality == 0) ? 30 : 60;
    }

    public static float GetScreenScale()
    {
        return screenScale;
    }

    public static void SetScreenScale(float scale)
    {
        screenScale = scale;

        // Sizes come from the native size captured in Awake: 2560x1440 at 0.75 gives 1920x1080.
        int width = Mathf.RoundToInt(screenWidth * screenScale);
        int height = Mathf.RoundToInt(screenHeight * screenScale);

        Screen.SetResolution(width, height, true);

        dpi = Screen.dpi * screenScale;
    }

    void SetQualityMode(int mode, bool applyExpensiveChanges)
    {
        qualityMode = mode;

        int newQuality = qualityModes[mode][0];
        float newScreenScale = SCREEN_SCALE[qualityModes[mode][1]];

        // Screen scale and quality are only applied when they differ from the current values.
        if (screenScale != newScreenScale) {
            SetScreenScale(newScreenScale);
        }

        if (qualityLevel != newQuality) {
            QualitySettings.SetQualityLevel(newQuality, applyExpensiveChanges);
            qualityLevel = newQuality;
            QualityLevelChanged();
        }

        // Each mode change pauses measuring, so frames from the switch itself are not counted.
        changeDelay = CHANGE_DELAY;
    }

    void Awake()
    {
        instance = this;
        solidTarget = new int[qualityModes.Length];
        for (int i = 0; i < qualityModes.Length; i++) {
            solidTarget[i] = SOLID_TARGET_INITITAL;
        }

        dpi = Screen.dpi;
        screenWidth = Screen.width;
        screenHeight = Screen.height;

        // On largest screens reduce the maximum screen resolution by one level
        if (Screen.width > 1920) {
            // This shifts the scale index of every mode down by one; since the array is static,
            // running Awake again would shift it again.
            for (int i = 0; i < qualityModes.Length; i++) {
                qualityModes[i][1]--;
            }
        }

        qualityLevel = QualitySettings.GetQualityLevel();
        Application.targetFrameRate = GetTargetFrameRateForQuality(qualityLevel);

        // Mode 5 is quality level 3 with scale index 3 (full resolution), or 0.75 after the shift
        // above.
        SetQualityMode(5, true);
    }

    void OnLevelWasLoaded(int level)
    {
        // A pending upgrade is applied at scene load even when increases are disabled, with
        // expensive changes applied at that point.
        if (qualityMode < qualityModes.Length - 1 && solidCount >= (1 << solidTarget[qualityMode + 1])) {
            solidCount = 0;
            SetQualityMode(qualityMode + 1, true);
        } else {
            // Otherwise the current level is re-applied together with its expensive changes.
            QualitySettings.SetQualityLevel(QualitySettings.GetQualityLevel(), true);
        }
    }

    void QualityLevelChanged()
    {
        Application.targetFrameRate = GetTargetFrameRateForQuality(qualityLevel);

        if (onQualityLevelChanged != null) {
            onQualityLevelChanged();
        }
    }

    void Update()
    {
        var newQuality = QualitySettings.GetQualityLevel();
        // A level change made elsewhere is adopted and the frame-rate target updated before
        // anything is measured.
        if (qualityLevel != newQuality) {
            qualityLevel = newQuality;
            QualityLevelChanged();
            return;
        }

        if (changeDelay > 0.0f) {
            // Capping each step at 0.1 second means the wait lasts at least 20 frames, even after
            // a long hitch.
            changeDelay -= Mathf.Min(Time.unscaledDeltaTime, 0.1f);
            return;
        }

        if (!managementEnabled) {
            return;
        }

        times.Add(Time.unscaledDeltaTime);

        if (times.Count < BATCH_SIZE)
            return;

        // Sorting and then averaging indices 2 to 5 drops the two fastest and the two slowest of
        // the eight frames.
        times.Sort();

        float total = 0;

        for (int i = 2; i < 6; ++i) {
            total += times[i];
        }

        float average = total / 4;

        times.Clear();

        float targetDurationLow = 1.0f / GetTargetFrameRateForQuality(qualityLevel);

        // A batch faster than a tenth of the target frame time counts toward an upgrade and makes
        // the current mode easier to return to, never below 5; lower modes are capped at the same
        // value.
        if (average < targetDurationLow * 0.1f) {
            solidCount++;

            if (qualityMode > 0 && solidTarget[qualityMode] > 0) {
                solidTarget[qualityMode] = Mathf.Max(solidTarget[qualityMode] - 1, SOLID_TARGET_MIN);

                // Only allow zooming out to be this easy
                for (int i = qualityMode - 1; i >= 0; --i) {
                    solidTarget[i] = Mathf.Min(solidTarget[i], solidTarget[qualityMode]);
                }
            }
        } else {
            solidCount = 0;
        }

        // Slow means longer than 4/3 of the target frame time, which is about 22.2 ms at 60 fps.
        if (average > targetDurationLow * (4.0f / 3.0f)) {
            slowCount++;
        } else {
            slowCount = 0;
        }

        // Four slow batches in a row drop one mode and raise that mode's exponent by 2, up to 16,
        // so climbing back takes four times as many fast batches.
        if (qualityMode > 0 && slowCount >= 4) {
            slowCount = 0;
            solidTarget[qualityMode] = Mathf.Min(solidTarget[qualityMode] + 2, SOLID_TARGET_MAX);
            SetQualityMode(qualityMode - 1, false);
        }

        if (!increaseEnabled) {
            return;
        }

        if (qualityMode < qualityModes.Length - 1 && solidCount >= (1 << solidTarget[qualityMode + 1])) {
            solidCount = 0;
            SetQualityMode(qualityMode + 1, false);
        }
    }
}
