using System.Security.Cryptography;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Math.EC;
using Org.BouncyCastle.Utilities.Encoders;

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

        /// <summary>
        /// Curve25519 in Weierstrass form, the network's curve, for where
        /// CustomNamedCurves.GetByName(CURVE) finds nothing: the BouncyCastle release in use no
        /// longer serves that named curve.
        /// </summary>
        public static readonly X9ECParameters Curve25519 = MakeCurve25519();

        private static X9ECParameters MakeCurve25519()
        {
            BigInteger n = new BigInteger("1000000000000000000000000000000014DEF9DEA2F79CD65812631A5CF5D3ED", 16);
            var curve = new FpCurve(new BigInteger("7FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFED", 16),
                new BigInteger("2AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA984914A144", 16),
                new BigInteger("7B425ED097B425ED097B425ED097B425ED097B425ED097B4260B5E9C7710C864", 16), n, BigInteger.ValueOf(8));
            return new X9ECParameters(curve, new X9ECPoint(curve, Hex.Decode("04"
                + "2AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAD245A"
                + "20AE19A1B8A086B4E01EDD2C7748D14C923D4D7E6D7C61B229E9C5A27ECED3D9")), n, BigInteger.ValueOf(8));
        }
    }
}
