using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Math.EC;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.X509;

namespace WebApplication1.Controllers
{
    /// <summary>
    /// The network's record encryption, sender side: an ECDH key pair on Curve25519 (in Weierstrass
    /// form), a 32-byte nonce, and Encrypt: ECDH shared secret, HKDF-SHA256 with the salt from the
    /// nonces' XOR, AES-256-GCM with the IV from it; the inverse of ABDMM3Controller.Decrptiod.
    /// </summary>
    public partial class UploadController
    {
        private static readonly ECDomainParameters Curve25519Domain = new ECDomainParameters(Constants.Curve25519);

        private AsymmetricCipherKeyPair GenerateKeyPair()
        {
            ECKeyPairGenerator generator = new ECKeyPairGenerator("ECDH");
            generator.Init(new ECKeyGenerationParameters(Curve25519Domain, new SecureRandom()));
            return generator.GenerateKeyPair();
        }

        private string GetEncodedPrivateKeyAsBase64Str(AsymmetricKeyParameter privateKey)
        {
            return Convert.ToBase64String(((ECPrivateKeyParameters)privateKey).D.ToByteArray());
        }

        private string GetEncodedPublicKeyAsBase64Str(AsymmetricKeyParameter publicKey)
        {
            return Convert.ToBase64String(((ECPublicKeyParameters)publicKey).Q.GetEncoded(false));
        }

        private string GetX509EncodedPublicKeyAsBase64Str(AsymmetricKeyParameter publicKey)
        {
            return Convert.ToBase64String(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(publicKey).GetEncoded());
        }

        private string GenerateBase64Nonce()
        {
            return Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
        }

        /// <summary>
        /// Encrypts for the receiver: the AES key is HKDF-SHA256(salt, ECDH(sender private, receiver
        /// public)); the result is Base64(ciphertext || 16-byte tag). The receiver's key is either
        /// the raw uncompressed point (88 Base64 characters) or X.509 SubjectPublicKeyInfo.
        /// </summary>
        private string Encrypt(byte[] iv, byte[] salt, string senderPrivateKey, string receiverPublicKey, string plainText)
        {
            ECPrivateKeyParameters privateKey = new ECPrivateKeyParameters(
                new BigInteger(Convert.FromBase64String(senderPrivateKey)), Curve25519Domain);
            byte[] publicKeyBytes = Convert.FromBase64String(receiverPublicKey);
            ECPublicKeyParameters publicKey = receiverPublicKey.Length == 88
                ? new ECPublicKeyParameters(Curve25519Domain.Curve.DecodePoint(publicKeyBytes), Curve25519Domain)
                : (ECPublicKeyParameters)PublicKeyFactory.CreateKey(publicKeyBytes);
            ECDHBasicAgreement agreement = new ECDHBasicAgreement();
            agreement.Init(privateKey);
            string sharedSecret = Convert.ToBase64String(agreement.CalculateAgreement(publicKey).ToByteArray());
            byte[] key = Utils.Sha256Hkdf(salt, sharedSecret, 32);

            byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
            byte[] cipherAndTag = new byte[plainBytes.Length + 16];
            using (AesGcm aesGcm = new AesGcm(key, 16))
            {
                aesGcm.Encrypt(iv, plainBytes, cipherAndTag.AsSpan(0, plainBytes.Length), cipherAndTag.AsSpan(plainBytes.Length));
            }
            return Convert.ToBase64String(cipherAndTag);
        }
    }
}
