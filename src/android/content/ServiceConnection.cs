/*
 * Implements the Java android.content.ServiceConnection interface as an AndroidJavaProxy, so C#
 * code can bind to an Android service and receive its connect and disconnect callbacks as C#
 * events. Bind finds and binds the service, and Unbind releases it once.
 */
using UnityEngine;
using System;
using System.Runtime.CompilerServices;

namespace android.content
{
    public class ServiceConnection : AndroidJavaProxy
    {
        const int BIND_AUTO_CREATE = 1;

        bool bound;
        static bool thatWasMe;

        public ServiceConnection() : base("android.content.ServiceConnection")
        {

        }


        public event Action onDisconnected;

        public event Action<android.os.IBinder> onConnected;

        /// <summary>
        /// Called from Java by name through the proxy, so these lowercase names must match the Java
        /// interface methods.
        /// </summary>
        void onServiceDisconnected(AndroidJavaObject name)
        {
            if (onDisconnected != null)
                onDisconnected();
        }

        void onServiceConnected(AndroidJavaObject name, AndroidJavaObject binder)
        {
            if (onConnected != null)
                onConnected(new android.os.IBinder(binder));
        }
        

        string toString()
        {
            return ToString();
        }
        int hashCode()
        {
            thatWasMe = true;
            return GetHashCode();
        }

        /// <summary>
        /// Asks o for its hashCode. Only when that call lands in a proxy of this class does
        /// hashCode set the static flag, so the result shows whether o is backed by such a proxy.
        /// </summary>
        bool equals(AndroidJavaObject o)
        {
            thatWasMe = false;
            o.Call<int>("hashCode");
            return thatWasMe;
        }


        public bool Bind(AndroidJavaObject activity, string intentName, string intentPackageName)
        {
            var intent = new AndroidJavaObject("android.content.Intent", intentName);
            intent.Call<AndroidJavaObject>("setPackage", intentPackageName);

            var pm = activity.Call<AndroidJavaObject>("getPackageManager");
            var list = pm.Call<AndroidJavaObject>("queryIntentServices", intent, 0);

            // If no installed service matches the intent, returns false without binding.
            if (list.Call<bool>("isEmpty"))
            {
                intent.Dispose();
                return false;
            }

            // BIND_AUTO_CREATE (1) asks Android to create the service if it is not already
            // running.
            bound = activity.Call<bool>("bindService", intent, this, BIND_AUTO_CREATE);

            intent.Dispose();

            return bound;
        }
        /// <summary>
        /// The caller keeps ownership of serviceIntent; it is not disposed here.
        /// </summary>
        public bool Bind(AndroidJavaObject activity, AndroidJavaObject serviceIntent, int flags)
        {
            bound = activity.Call<bool>("bindService", serviceIntent, this, flags);
            return bound;
        }
        public void Unbind(AndroidJavaObject activity)
        {
            // Does nothing unless a bind succeeded, so repeated calls are harmless.
            if (!bound) return;

            activity.Call("unbindService", this);
            bound = false;
        }
    }
}
