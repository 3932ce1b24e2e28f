// Stand-in for Android's android.os.Binder on the device, and for the game's Java plugin class that hands a binder's
// incoming transactions to a C# object (the game's android.os.Binder) through a Java interface proxy.
using System.Security;
using System.Threading;
using UnityEngine;

namespace AndroidDevice
{
    internal abstract class JavaBinder
    {
        const int FLAG_ONEWAY = 1;

        // A one-way transaction goes to the receiving process's binder thread with a copy of its data and returns at
        // once; any other runs now and leaves its reply (or the exception it raised) ready to read.
        public bool transact(int code, JavaParcel data, JavaParcel reply, int flags)
        {
            if ((flags & FLAG_ONEWAY) != 0) {
                JavaParcel sent = data.copy();
                ThreadPool.QueueUserWorkItem(state => {
                    sent.setDataPosition(0);
                    try {
                        onTransact(code, sent, null, flags);
                    } catch (System.Exception e) {
                        Debug.Log("Binder: uncaught exception in one-way transaction " + code + ": " + e);
                    }
                    sent.recycle();
                });
                return true;
            }
            data.setDataPosition(0);
            bool handled;
            try {
                handled = onTransact(code, data, reply, flags);
            } catch (SecurityException e) {
                if (reply == null) throw;
                reply.recycle();
                reply.writeException(e);
                handled = true;
            }
            if (reply != null) reply.setDataPosition(0);
            return handled;
        }

        protected abstract bool onTransact(int code, JavaParcel data, JavaParcel reply, int flags);
    }

    [JavaClass("com.plugin.android.ProxyBinder")]
    internal class ProxyBinder : JavaBinder
    {
        readonly AndroidJavaProxy callback;

        public ProxyBinder(AndroidJavaProxy callback)
        {
            this.callback = callback;
        }

        protected override bool onTransact(int code, JavaParcel data, JavaParcel reply, int flags)
        {
            return (bool)callback.Invoke("onTransact", code, data, reply, flags);
        }
    }
}
