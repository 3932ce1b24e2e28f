using UnityEngine;
using System;

namespace android.os
{
    /// <summary>
    /// A Java-side binder the game holds (such as a bound service's), whose transactions run through the bridge.
    /// </summary>
    public class IBinder
    {
        AndroidJavaObject binder;

        public IBinder(AndroidJavaObject binder)
        {
            this.binder = binder;
        }

        public bool transact(int code, Parcel data, Parcel reply, int flags)
        {
            return binder.Call<bool>("transact", code, data.parcel, (reply != null) ? reply.parcel : null, flags);
        }
    }
}
