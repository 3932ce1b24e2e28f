// Stand-in for the store's licensing service on the device (Binder interface ILicensingService): it answers every
// licence check with a refusal, sent one-way to the caller's result listener.
using System;

namespace AndroidDevice
{
    internal class LicensingServer : JavaBinder
    {
        internal const string DESCRIPTOR = "com.android.vending.licensing.ILicensingService";
        const string LISTENER = "com.android.vending.licensing.ILicenseResultListener";
        const int TRANSACTION_checkLicense = 1, TRANSACTION_verifyLicense = 1, FLAG_ONEWAY = 1;
        const int NOT_LICENSED = 1;

        protected override bool onTransact(int code, JavaParcel data, JavaParcel reply, int flags)
        {
            if (code != TRANSACTION_checkLicense) return false;
            data.enforceInterface(DESCRIPTOR);
            long nonce = data.readLong();
            string packageName = data.readString();
            JavaBinder listener = data.readStrongBinder();

            JavaParcel answer = JavaParcel.obtain();
            answer.writeInterfaceToken(LISTENER);
            answer.writeInt(NOT_LICENSED);
            // The signed data names the response, nonce, package, version code, user and time; with no signing key
            // there is no signature.
            answer.writeString(NOT_LICENSED + "|" + nonce + "|" + packageName + "|1|0|" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
            answer.writeString("");
            listener.transact(TRANSACTION_verifyLicense, answer, null, FLAG_ONEWAY);
            answer.recycle();
            return true;
        }
    }
}
