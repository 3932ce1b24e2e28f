using UnityEngine;
using System;

namespace android.os
{
    /// <summary>
    /// A binder implemented in C#: its token is the Java-side binder handed to Java, and the transactions Java sends
    /// to the token come back through a Java interface proxy to onTransact.
    /// </summary>
    public class Binder
    {
        public readonly AndroidJavaObject token;

        public Binder()
        {
            token = new AndroidJavaObject("com.plugin.android.ProxyBinder", new TransactionProxy(this));
        }

        protected virtual bool onTransact(int code, Parcel data, Parcel reply, int flags)
        {
            return false;
        }

        class TransactionProxy : AndroidJavaProxy
        {
            Binder owner;

            public TransactionProxy(Binder owner) : base("com.plugin.android.ProxyBinder$Callback")
            {
                this.owner = owner;
            }

            bool onTransact(int code, AndroidJavaObject data, AndroidJavaObject reply, int flags)
            {
                return owner.onTransact(code, new Parcel(data), (reply != null) ? new Parcel(reply) : null, flags);
            }
        }
    }
}
