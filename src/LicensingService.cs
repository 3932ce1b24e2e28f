/*
 * Binder classes for the store licensing check. LicensingService sends a one-way checkLicense call
 * carrying a nonce, the package name and a listener binder to the remote service. The remote side
 * later calls LicenseResultListener.onTransact, which reads the response code, signed data and
 * signature and passes them to verifyLicense.
 */
using UnityEngine;
using System;
using android.os;

public class LicenseResultListener : Binder
{
	const string DESCRIPTOR = "com.android.vending.licensing.ILicenseResultListener";
	const int TRANSACTION_verifyLicense = 1;
	/// <summary>
	/// Interface query code, answered by writing DESCRIPTOR into the reply.
	/// </summary>
	const int INTERFACE_TRANSACTION = 1598968902;

	Action verifyLicenseHandler;

	public event Action onVerifyLicense { add { verifyLicenseHandler += value; } remove { verifyLicenseHandler -= value; } }

	private int hashCode()
	{
		return GetHashCode();
	}

	protected override bool onTransact(int code, Parcel data, Parcel reply, int flags)
	{
		switch (code)
		{
		case INTERFACE_TRANSACTION:
		{
			reply.writeString(DESCRIPTOR);
			return true;
		}

		case TRANSACTION_verifyLicense:
		{
			// enforceInterface checks the interface token against DESCRIPTOR before the arguments
			// are read in the order they were written.
			data.enforceInterface(DESCRIPTOR);
			var responseCode = data.readInt();
			var signedData = data.readString();
			var signature = data.readString();
			verifyLicense(responseCode, signedData, signature);
			return true;
		}
		}
		// Codes not handled above go to the base Binder handling.
		return base.onTransact(code, data, reply, flags);
	}

	internal void verifyLicense(int responseCode, string signedData, string signature)
	{
		Debug.Log ("### verifyLicense\nresponseCode:" + responseCode + "\nsignedData: " + signedData + "\nsignature: " + signature);

		// With no subscriber nothing is checked. A negative code or missing data fires the handler
		// without running AppKey.Verify; otherwise the signature is verified and logged, and the
		// handler fires whatever the result.
		if (verifyLicenseHandler == null)
			return;

		if (responseCode < 0 || String.IsNullOrEmpty(signedData) || String.IsNullOrEmpty(signature))
		{
			verifyLicenseHandler();
			return;
		}

		// check signature
		bool valid = AppKey.Verify(signedData, signature);

		Debug.Log ("### verifyLicense result: " + valid);

		if (verifyLicenseHandler != null)
			verifyLicenseHandler();
	}
}


public class LicensingService
{
	public const string DESCRIPTOR = "com.android.vending.licensing.ILicensingService";
	public const string PACKAGE = "com.android.vending";
	const int TRANSACTION_checkLicense = 1;
	const int FLAG_ONEWAY = 1;
	IBinder mRemote;

	public LicensingService(IBinder remote)
	{
		mRemote = remote;
	}

	public void checkLicense(long nonce, string packageName, LicenseResultListener listener)
	{
		// The parcel is recycled in finally even if transact throws; FLAG_ONEWAY with a null reply
		// means the call does not wait for a result.
		Parcel data = Parcel.obtain();
		try
		{
			data.writeInterfaceToken(DESCRIPTOR);
			data.writeLong(nonce);
			data.writeString(packageName);
			data.writeStrongBinder(listener);
			mRemote.transact(TRANSACTION_checkLicense, data, null, FLAG_ONEWAY);
		}
		finally
		{
			data.recycle();
		}
	}
}
