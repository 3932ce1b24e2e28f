using UnityEngine;
using System;

namespace android.os
{
    /// <summary>
    /// A Java android.os.Parcel reached through the bridge: values are read back in the order they were written.
    /// </summary>
    public class Parcel
    {
        static AndroidJavaClass parcelClass = new AndroidJavaClass("android.os.Parcel");

        internal AndroidJavaObject parcel;

        internal Parcel(AndroidJavaObject parcel)
        {
            this.parcel = parcel;
        }

        public static Parcel obtain()
        {
            return new Parcel(parcelClass.CallStatic<AndroidJavaObject>("obtain"));
        }

        public void recycle()
        {
            parcel.Call("recycle");
            parcel.Dispose();
        }

        public void writeInterfaceToken(string interfaceName)
        {
            parcel.Call("writeInterfaceToken", interfaceName);
        }

        public void enforceInterface(string interfaceName)
        {
            parcel.Call("enforceInterface", interfaceName);
        }

        public void writeInt(int val)
        {
            parcel.Call("writeInt", val);
        }

        public void writeLong(long val)
        {
            parcel.Call("writeLong", val);
        }

        public void writeString(string val)
        {
            parcel.Call("writeString", val);
        }

        public void writeStrongBinder(Binder val)
        {
            parcel.Call("writeStrongBinder", val.token);
        }

        /// <summary>
        /// Throws the exception the remote side wrote in place of its reply, if any.
        /// </summary>
        public void readException()
        {
            parcel.Call("readException");
        }

        public int readInt()
        {
            return parcel.Call<int>("readInt");
        }

        public string readString()
        {
            return parcel.Call<string>("readString");
        }
    }
}
