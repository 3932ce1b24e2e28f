/*
 * Checks that license response data was signed by the RSA key held in modulus and exponent,
 * hashing the UTF-8 bytes of the data with SHA-1 and reading the signature as Base64.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

internal static class AppKey
{
  // RSA public key modulus of the licensing key (257 bytes, leading zero), to be filled in
  static byte[] modulus=new byte[257];
  static byte[] exponent=new byte[]{1,0,1};
  
	public static bool Verify (string signedData, string signature)
	{
    // Null or empty data or signature returns false before any parsing or key import happens.
    if (signedData == null || signedData.Length == 0 || signature == null || signature.Length == 0)
      return false;
    byte check=0;
    foreach (byte b in modulus) check^=b;
    {
      RSAParameters keyParams = new RSAParameters();
      keyParams.Modulus = modulus; keyParams.Exponent = exponent;
      byte[] data=Encoding.UTF8.GetBytes(signedData);
      byte[] signatureBytes=Convert.FromBase64String(signature);
      RSACryptoServiceProvider rsa=new RSACryptoServiceProvider();
      rsa.ImportParameters(keyParams);
      System.Security.Cryptography.SHA1Managed sha1=new System.Security.Cryptography.SHA1Managed();
      // True needs both a valid RSA signature and the XOR of every modulus byte to equal
      // modulus[205]; a malformed Base64 signature throws here instead of returning false.
      return rsa.VerifyData(data,sha1,signatureBytes)&&check==modulus[205];
    }
	}
  
}
