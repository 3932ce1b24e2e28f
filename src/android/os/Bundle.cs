/*
 * Wraps a Java android.os.Bundle in an AndroidJavaObject and forwards each method to the Java
 * method of the same name, converting string arrays to and from java.util.ArrayList.
 */
using UnityEngine;
using System;

namespace android.os
{
    /// <summary>
    /// A Java android.os.Bundle reached through the bridge; string lists cross as java.util.ArrayList.
    /// </summary>
    public class Bundle
    {
        AndroidJavaObject bundle;

        public Bundle()
        {
            bundle = new AndroidJavaObject("android.os.Bundle");
        }

        public static Bundle createFromParcel(Parcel source)
        {
            Bundle result = new Bundle();
            // The new bundle reads from the parcel's current position, so the parcel must be
            // positioned where a bundle was written.
            result.bundle.Call("readFromParcel", source.parcel);
            return result;
        }

        public void writeToParcel(Parcel dest, int flags)
        {
            bundle.Call("writeToParcel", dest.parcel, flags);
        }

        public void putStringArrayList(string key, string[] value)
        {
            using (AndroidJavaObject list = new AndroidJavaObject("java.util.ArrayList"))
            {
                // ArrayList.add returns a boolean, which is why the typed call is used; a null
                // value array throws here.
                foreach (string item in value)
                    list.Call<bool>("add", item);
                bundle.Call("putStringArrayList", key, list);
            }
        }

        public string[] getStringArrayList(string key)
        {
            // A key with no list gives a Java null, which is returned here as null rather than as
            // an empty array.
            using (AndroidJavaObject list = bundle.Call<AndroidJavaObject>("getStringArrayList", key))
            {
                if (list == null)
                    return null;
                string[] result = new string[list.Call<int>("size")];
                for (int i = 0; i < result.Length; i++)
                    result[i] = list.Call<string>("get", i);
                return result;
            }
        }

        public string getString(string key)
        {
            return bundle.Call<string>("getString", key);
        }

        public bool containsKey(string key)
        {
            return bundle.Call<bool>("containsKey", key);
        }

        public AndroidJavaObject getParcelable(string key)
        {
            return bundle.Call<AndroidJavaObject>("getParcelable", key);
        }

        /// <summary>
        /// The store's answer code, RESPONSE_CODE.
        /// </summary>
        public int getResponseCode()
        {
            // Android's getInt gives 0 for a missing key, which is the same value the billing
            // service uses for OK.
            return bundle.Call<int>("getInt", "RESPONSE_CODE");
        }
    }
}
