/*
 * Builds the authentication data that native loadcell code reads: it puts the application-version
 * JSON, the certificate and an RSA-PSS SHA-256 signature into unmanaged memory and stores their
 * pointers and lengths in the struct. The signed message is the 1024-byte challenge followed by
 * the version JSON. CreateSignature only fills the struct and returns it. The caller must pass
 * that same struct to FreeSignature once native code has read it.
 */
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Minoza.Scale.Hardware.Loadcell;

public static class AuthenticationHelper
{
    /// <summary>
    /// The explicit layout fixes a 1024-byte challenge, then four pointers spaced 8 bytes apart
    /// (1024, 1032, 1040, 1048), then two 64-bit lengths at 1056 and 1064, for 1072 bytes in total.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 1072)]
    public struct AuthenticationData
    {
        [FieldOffset(0)]
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)] public byte[] challenge;

        [FieldOffset(1024)] public unsafe byte* algorithm;

        [FieldOffset(1032)] public unsafe byte* cert;

        [FieldOffset(1040)] public unsafe byte* app_version_bytes;

        [FieldOffset(1048)] public unsafe byte* signature;

        [FieldOffset(1056)] public ulong cert_length;

        [FieldOffset(1064)] public ulong signature_length;
    }

    public static AuthenticationData CreateSignature(AuthenticationData authData)
    {
        var appVersionJson = "{\"ApplicationVersion\" : \"2.17.0.64307\"}";
        var appVersionBytes = AddByteToArray(Encoding.ASCII.GetBytes(appVersionJson), 0x00);

        unsafe //required to obtain the pointer
        {
            // Copied to unmanaged memory, which does not move, because native code reads it after this
            // method returns; FreeSignature releases it.
            authData.app_version_bytes = (byte*)Marshal.AllocHGlobal(appVersionBytes.Length);
            Marshal.Copy(appVersionBytes, 0, (IntPtr)authData.app_version_bytes, appVersionBytes.Length);
        }

        var certificate =
            X509Certificate2.CreateFromPemFile(AppContext.BaseDirectory + "/sst.cer",
                AppContext.BaseDirectory + "/sst.key.p8.key");
        var cert = certificate.Export(X509ContentType.Cert);
        unsafe
        {
            authData.cert = (byte*)Marshal.AllocHGlobal(cert.Length);
            Marshal.Copy(cert, 0, (IntPtr)authData.cert, cert.Length);
        }

        authData.cert_length = Convert.ToUInt64(cert.Length);

        var hashdata = new MemoryStream();
        // Writes exactly 1024 challenge bytes and then the JSON without its terminator. A
        // challenge array shorter than 1024 bytes makes this Write throw.
        hashdata.Write(authData.challenge, 0, 1024);
        hashdata.Write(appVersionBytes, 0, appVersionBytes.Length - 1);

        var rsaKey = certificate.GetRSAPrivateKey();
        // SignData hashes from the stream's current position, so without rewinding it would sign
        // an empty stream.
        hashdata.Seek(0, SeekOrigin.Begin);

        // 2. Calculate the signature
        var rsasignature = rsaKey.SignData(hashdata, HashAlgorithmName.SHA256, RSASignaturePadding.Pss);
        unsafe
        {
            // required to obtain the pointer
            authData.signature = (byte*)Marshal.AllocHGlobal(rsasignature.Length);
            Marshal.Copy(rsasignature, 0, (IntPtr)authData.signature, rsasignature.Length);
        }

        // The signature is as long as the RSA modulus, e.g. 256 bytes for a 2048-bit key.
        authData.signature_length = Convert.ToUInt64(rsasignature.Length);

        return authData;
    }

    /// <summary>Releases the unmanaged copies that CreateSignature made, once native code has read them.</summary>
    public static unsafe void FreeSignature(AuthenticationData authData)
    {
        // Frees all three buffers CreateSignature allocated; calling it twice with the same struct
        // would free them twice.
        Marshal.FreeHGlobal((IntPtr)authData.app_version_bytes);
        Marshal.FreeHGlobal((IntPtr)authData.cert);
        Marshal.FreeHGlobal((IntPtr)authData.signature);
    }

    /// <summary>
    /// Returns a new array one byte longer, e.g. 5 bytes plus 0x00 gives 6 bytes.
    /// </summary>
    private static byte[] AddByteToArray(byte[] bArray, byte newByte)
    {
        var newArray = new byte[bArray.Length + 1];
        bArray.CopyTo(newArray, 0);
        newArray[newArray.Length - 1] = newByte;
        return newArray;
    }
}
