using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Minoza.Scale.Shared;

public static class AuthenticationHelper
{
    [StructLayout(LayoutKind.Explicit, Size = 1024 + 8 + 8 + 8 + 8 + 8 + 8)]
    public struct AuthenticationData
    {
        [FieldOffset(0)]
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
        public byte[] challenge;

        [FieldOffset(1024)]
        unsafe public byte* algorithm;

        [FieldOffset(1032)]
        unsafe public byte* cert;

        [FieldOffset(1024 + 8 + 8)]
        unsafe public byte* app_version_bytes;

        [FieldOffset(1024 + 8 + 8 + 8)]
        unsafe public byte* signature;

        [FieldOffset(1024 + 8 + 8 + 8 + 8)]
        public ulong cert_length;

        [FieldOffset(1024 + 8 + 8 + 8 + 8 + 8)]
        public ulong signature_length;
    }

    const string TROMS_DLL = "TROMS.dll";

    /// <summary>
    /// Creates the signature in the AuthenticationData structure.
    /// </summary>
    /// <param name="authData">The authentication data.</param>
    /// <returns>The challenge and signature in the AuthenticationData structure</returns>
    unsafe public static AuthenticationData CreateSignature(AuthenticationData authData)
    {
        string applicationVersion = @"{""ApplicationVersion"" : ""2.17.0.64307""}";
        var appVersionInByteArray = AddByteToArray(Encoding.ASCII.GetBytes(applicationVersion), 0);

        fixed (byte* pAppVesionByte = appVersionInByteArray)
            authData.app_version_bytes = pAppVesionByte;

        // certificate (with pem)
        var publicKeyPath = AppContext.BaseDirectory + "/sst.cer";
        var privateKeyPath = AppContext.BaseDirectory + "/sst.key.p8.key";
        var certificateWithKey = X509Certificate2.CreateFromPemFile(publicKeyPath, privateKeyPath);

        // Find the certificate. This can be used directly with the Privat and Publickey
        var certificate = certificateWithKey.Export(X509ContentType.Cert);

        fixed (byte* pcert = certificate)
            authData.cert = pcert;

        authData.cert_length = Convert.ToUInt64(certificate.Length);

        // Challenge
        var ms = new MemoryStream();
        ms.Write(authData.challenge, 0, 1024);
        ms.Write(appVersionInByteArray, 0, appVersionInByteArray.Length - 1);

        // Sign the data and attach it to in the AuthenticationData structure
        var RSA = RSACertificateExtensions.GetRSAPrivateKey(certificateWithKey);

        ms.Seek(0, SeekOrigin.Begin);
        var signedData = RSA.SignData(ms, HashAlgorithmName.SHA256, RSASignaturePadding.Pss);

        fixed (byte* psignature = signedData)
            authData.signature = psignature;

        authData.signature_length = Convert.ToUInt64(signedData.Length);

        return authData;
    }

    private static byte[] AddByteToArray(byte[] bArray, byte newByte)
    {
        byte[] newArray = new byte[bArray.Length + 1];
        bArray.CopyTo(newArray, 0);
        newArray[newArray.Length - 1] = newByte;

        return newArray;
    }
}
