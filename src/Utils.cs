using System.Security.Cryptography;

namespace WebApplication1
{
    /// <summary>
    /// Byte helpers of the network's record encryption: the nonce XOR that gives salt and IV, and
    /// the HKDF that turns the ECDH shared secret into the AES key.
    /// </summary>
    public static class Utils
    {
        public static byte[] CalculateXorOfBytes(byte[] first, byte[] second)
        {
            byte[] result = new byte[Math.Min(first.Length, second.Length)];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = (byte)(first[i] ^ second[i]);
            }
            return result;
        }

        public static byte[] DecodeBase64ToBytes(string value) => Convert.FromBase64String(value);

        public static byte[] Sha256Hkdf(byte[] salt, string initialKeyMaterialBase64, int length) =>
            HKDF.DeriveKey(HashAlgorithmName.SHA256, Convert.FromBase64String(initialKeyMaterialBase64), length, salt);
    }

    public static class Constants
    {
        public const string CURVE = "curve25519";
    }
}
