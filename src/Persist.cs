/*
 * Stores the saved game encrypted and the settings as plain files. SaveGame runs the GameData.Save
 * writer through an AES encrypting stream into savegame.tmp. Only after that write succeeds does
 * it move the file over savegame.dat, keeping the previous file as savegame.old, so a failed write
 * leaves the last good save in place. LoadGame tries savegame.dat, then savegame.tmp (promoting it
 * to savegame.dat when it loads), then savegame.old. Each encrypted file begins with its 16-byte
 * IV in the clear, followed by ciphertext made with the 32-byte key from GetSaveGameCryptoKey.
 */
using System;
using System.IO;
using System.Security.Cryptography;

using UnityEngine;

public static class Persist
{
    /// <summary>
    /// Cached app files directory; while null, GetSaveGamePath asks Android for it, and once
    /// non-null the stored value is used as is.
    /// </summary>
    internal static string savePath = null;

    /// <summary>
    /// The key is kept as two 32-byte arrays that GetSaveGameCryptoKey combines by XOR, rather than
    /// as a single array.
    /// </summary>
    private static Byte[] keyMask = new Byte[]{0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};
    private static Byte[] maskedKey = new Byte[]{0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};

    /// <summary>
    /// Formats each byte as two-digit hex followed by a count, e.g. {0x1A, 0x02} logs "label: 0x1A,
    /// 0x02, (2 bytes)".
    /// </summary>
    private static void LogBuffer(String label, Byte[] buffer)
    {
        String s = String.Empty;
        foreach (Byte b in buffer) {
            s += " 0x" + b.ToString("X2") + ",";
        }

        Debug.Log(label + ":" + s + " (" + buffer.Length + " bytes)");
    }

    #region Encryption key and path
    /// <summary>
    /// XORs the two arrays position by position into a fresh 32-byte array, which gives a 256-bit
    /// key; every call returns a new copy.
    /// </summary>
    private static byte[] GetSaveGameCryptoKey()
    {
        Byte[] trueKey = new Byte[32];

        for (int i = 0; i < 32; ++i) {
            trueKey[i] = (Byte)(maskedKey[i] ^ keyMask[i]);
        }

        return trueKey;
    }

    private static string GetSaveGamePath()
    {
        if (savePath == null) {
            // This is the supported way of getting the app's documents path. There are other ways that return incorrect values on Android, including Application.persistentDataPath and System.Environment.
            using (AndroidJavaClass jcPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
                // Each AndroidJavaObject wraps a Java reference, so the nested using blocks
                // release the class, activity and File handles once the path string has been
                // copied out.
                using (AndroidJavaObject joActivity = jcPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
                    using (AndroidJavaObject joFilesDir = joActivity.Call<AndroidJavaObject>("getFilesDir")) {
                        savePath = joFilesDir.Call<String>("getAbsolutePath");
                    }
                }
            }
        }
        return savePath;
    }
    #endregion

    #region Save and load game
    static public bool SaveGame()
    {

        try {
            // All three save files sit in the same directory, which lets File.Replace swap them.
            string gameDir = GetSaveGamePath();

            // A failed write only leaves a bad savegame.tmp; savegame.dat is untouched because the
            // swap below runs only on success.
            if (SaveDataToPath(gameDir + "/savegame.tmp", GameData.Save)) {
                if (!File.Exists(gameDir + "/savegame.dat")) {
                    File.Move(gameDir + "/savegame.tmp", gameDir + "/savegame.dat");
                } else {
                    // File.Replace puts the new file in place as savegame.dat and moves the
                    // previous one to savegame.old, overwriting any earlier backup.
                    File.Replace(gameDir + "/savegame.tmp", gameDir + "/savegame.dat", gameDir + "/savegame.old");
                }

                return true;
            }
        } catch (Exception e) {
            // Exceptions from the path lookup or from the move or replace are logged, and the
            // method then reports false.
            Analytics.LogException(e, false);
        }

        return false;
    }

    /// <summary>
    /// Writer callback: it writes plaintext, and the stream it receives encrypts on the way to
    /// disk.
    /// </summary>
    public delegate void SaveDataHandler(Stream output);

    private static bool SaveDataToPath(string gamePath, SaveDataHandler saveData)
    {
        try {
            // File layout is a 16-byte IV followed by the ciphertext; LoadDataFromPath reads the
            // parts back in the same order.
            using (FileStream gameStream = File.OpenWrite(gamePath)) {
                using (RijndaelManaged cryptoProvider = new RijndaelManaged()) {
                    // RijndaelManaged creates a random IV when first asked; with its default
                    // 128-bit block that IV is 16 bytes, stored unencrypted so the reader can
                    // rebuild the decryptor.
                    gameStream.Write(cryptoProvider.IV, 0, 16);

                    cryptoProvider.Key = GetSaveGameCryptoKey();
                    ICryptoTransform cryptoEncryptor = cryptoProvider.CreateEncryptor(cryptoProvider.Key, cryptoProvider.IV);

                    using (CryptoStream cryptoStream = new CryptoStream(gameStream, cryptoEncryptor, CryptoStreamMode.Write)) {
                        saveData(cryptoStream);
                        // Closing the CryptoStream flushes the final padded block; without this
                        // the last bytes of the save would be missing.
                        cryptoStream.Close();
                    }
                }
            }
        } catch {
            // Any failure, including one thrown by the writer, is swallowed and returned as false,
            // so SaveGame skips the swap.
            return false;
        }

        return true;
    }

    static public bool LoadGame()
    {
        string gameDir = GetSaveGamePath();

        // Fallback order is the current save, then a completed temp file, then the backup.
        if (LoadDataFromPath(gameDir + "/savegame.dat", GameData.Load)) {
            return true;
        } else if (LoadDataFromPath(gameDir + "/savegame.tmp", GameData.Load)) {
            // Reaching this point means savegame.tmp loaded where savegame.dat did not, so it is
            // promoted the same way SaveGame would promote it.
            if (!File.Exists(gameDir + "/savegame.dat")) {
                File.Move(gameDir + "/savegame.tmp", gameDir + "/savegame.dat");
            } else {
                File.Replace(gameDir + "/savegame.tmp", gameDir + "/savegame.dat", gameDir + "/savegame.old");
            }

            return true;
        } else if (LoadDataFromPath(gameDir + "/savegame.old", GameData.Load)) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Reader callback; its return value says whether the data it read was acceptable, and
    /// LoadDataFromPath passes that on.
    /// </summary>
    public delegate bool LoadDataHandler(Stream input);

    private static bool LoadDataFromPath(string gamePath, LoadDataHandler loadData)
    {
        bool readOk = false;
        try {
            // A missing file returns false with nothing logged, so LoadGame quietly moves on to
            // the next candidate.
            if (!File.Exists(gamePath)) {
                return false;
            }

            using (FileStream gameStream = File.OpenRead(gamePath)) {
                using (RijndaelManaged cryptoProvider = new RijndaelManaged()) {
                    Byte[] iv = new Byte[16];
                    // These are the IV bytes that SaveDataToPath wrote first.
                    gameStream.Read(iv, 0, 16);

                    cryptoProvider.Key = GetSaveGameCryptoKey();
                    cryptoProvider.IV = iv;
                    ICryptoTransform cryptoDecryptor = cryptoProvider.CreateDecryptor(cryptoProvider.Key, cryptoProvider.IV);

                    using (CryptoStream cryptoStream = new CryptoStream(gameStream, cryptoDecryptor, CryptoStreamMode.Read)) {
                        // readOk keeps the handler's verdict; exceptions from reading or
                        // decrypting are logged below and give false instead.
                        readOk = loadData(cryptoStream);
                        cryptoStream.Close();
                    }
                }
            }
        } catch (Exception e) {
            Analytics.LogException(e, false);
            return false;
        }

        return readOk;
    }

    #endregion

    #region Save and load settings
    // Settings and other static data are never encrypted
    private static string GetSettingsPath()
    {
        // Settings live under Application.persistentDataPath, not the Android files directory used
        // for the save game.
        return Application.persistentDataPath + "/settings.dat";
    }

    static public void SaveSettings()
    {
        // Any failure is ignored, and the caller gets no result.
        try {
            using (FileStream settingsFile = File.OpenWrite(GetSettingsPath())) {
                GameSettings.Save(settingsFile);
                settingsFile.Close();
            }
        } catch {
        }
    }

    static public bool LoadSettings()
    {
        try {
            string settingsFile = GetSettingsPath();
            // A missing file returns false without logging, so callers can keep their defaults.
            if (!File.Exists(settingsFile)) {
                return false;
            }

            using (FileStream fileStream = File.OpenRead(settingsFile)) {
                GameSettings.Load(fileStream);
                fileStream.Close();
            }
        } catch (Exception e) {
            Analytics.LogException(e, false);
            return false;
        }

        return true;
    }
    #endregion
}
