/*
 * Stores the sound, music and recording flags and the steering mode as static bitfields, and reads
 * and writes them as a versioned binary record. The static constructor sets the defaults
 * (recording on, swipe steering) and then calls Persist.LoadSettings.
 */
using System;
using System.IO;

public static class GameSettings {
    private const uint VERSION_NUMBER = 1;
    private static uint flags;
    private static uint steering;

    static GameSettings() {
        GameSettings.flags = 0 | (uint)Flag.RecordingEnabled;
        GameSettings.steering = (uint)SteeringControl.Swipe;

        Persist.LoadSettings();
    }

    [System.Flags]
    public enum Flag : uint {
        None = 0,
        SoundDisabled = 0x00000001,
        MusicDisabled = 0x00000002,
        RecordingEnabled = 0x00000004,
    }

    public enum SteeringControl : uint {
        Unspecified = 0,
        Swipe,
        Tilt,
        Buttons,
    }

    public static bool GetFlag(Flag flag) {
        // Every bit of the mask must be set. For example, with flags 0x5, SoundDisabled is true
        // and MusicDisabled is false; Flag.None always gives true.
        return (flags & (uint)flag) == (uint)flag;
    }

    public static void SetFlag(Flag flag, bool state) {
        if (state == true)
            flags |= (uint)flag;
        else
            flags &= ~(uint)flag;
    }

    public static SteeringControl GetSteeringControl() {
        return (SteeringControl)steering;
    }

    public static void SetSteeringControl(SteeringControl control) {
        GameSettings.steering = (uint)control;
    }

    /// <summary>
    /// The record is three uint32 values in order: version, flags, steering. Load reads them in the
    /// same order.
    /// </summary>
    public static void Save(Stream output) {
        BinaryWriter writer = new BinaryWriter(output);
        writer.Write(VERSION_NUMBER);
        writer.Write(flags);
        writer.Write(steering);
    }

    public static bool Load(Stream input) {
        BinaryReader reader = new BinaryReader(input);

        uint version = reader.ReadUInt32();
        // A newer version is rejected before anything is read into the fields, so the current
        // settings stay in place.
        if (version > VERSION_NUMBER) 
            return false;

        GameSettings.flags = reader.ReadUInt32();
        // prior to version 1 there was no steering setting
        GameSettings.steering = (version < 1) ? 0 : reader.ReadUInt32();

        return true;
    }
}
