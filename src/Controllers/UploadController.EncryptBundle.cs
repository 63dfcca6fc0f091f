/*
 * Builds an encrypted record from a given string, using a fresh local key pair and nonce together
 * with a receiver nonce and public key already held in controller fields. The local public key and
 * nonce are copied into shared fields so they can travel with the record. The two nonces are
 * XORed, slices of the result go with the keys and payload to Encrypt, and the output is stored in
 * finalencryptionrecord. The receiver fields must be filled before this runs.
 */
using Hl7.Fhir.Utility;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using System.Dynamic;
using System.Net.Http.Headers;
using System.Net.WebSockets;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.X509;
using System.Net.Http;
using Hl7.Fhir.Utility;
using Org.BouncyCastle.Crypto.Parameters;
using System.Security.Cryptography;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using System.Security.Cryptography.X509Certificates;

namespace WebApplication1.Controllers
{
    public partial class UploadController : Controller
    {
        /// <summary>
        /// Every failure is swallowed, so on error the final record field is cleared
        /// and nothing else is reported.
        /// </summary>
        public void createencrypdetaldsd(string encrypstindetiasld)
        {
            try
            {
                // The input is stored before anything that can throw, so the field keeps it even
                // when encryption fails.
                encryptionrecrodfrombundales = encrypstindetiasld;
                string reciev_nonce = receivephrbundaleReceivnnonceapiworkglobal;
                string reciev_pub = receivephrbundalereceivepublkicapiworkglobal;
                // A new key pair and nonce are generated on every call, so no two records share
                // local key material.
                var keyPair = GenerateKeyPair();
                string base64JWEEncodedPrivateKey = GetEncodedPrivateKeyAsBase64Str(keyPair.Private);
                string base64JWECompactEncodedPublicKey = GetEncodedPublicKeyAsBase64Str(keyPair.Public);
                string base64JWECompactEncodedeB64PublicKey = GetX509EncodedPublicKeyAsBase64Str(keyPair.Public);
                string base64JWECompactEncodedNonce0 = GenerateBase64Nonce();
                string jsjsjs = encryptionrecrodfrombundales;
                
                string apjwenonceappart = "";
                string apjweprivateappart = "";
                apjwenonceappart = base64JWECompactEncodedNonce0;
                apjweprivateappart = base64JWEEncodedPrivateKey;
                // These two fields are set before the XOR and Encrypt steps. If a later step
                // throws, they keep this call's values while the final record is cleared.
                x5009publickeyusedforsendrecrodphr = base64JWECompactEncodedeB64PublicKey;
                noncepublickeyusedforsendrecrodphr = base64JWECompactEncodedNonce0;

                byte[] xorOfBytes = Utils.CalculateXorOfBytes(
                      Utils.DecodeBase64ToBytes(apjwenonceappart),
                      Utils.DecodeBase64ToBytes(reciev_nonce)
                );
                // Example: with a 32-byte XOR result, this takes bytes 20–31 and the next line
                // takes bytes 0–19. With fewer than 12 bytes, Skip gets a negative count and skips
                // nothing, so the whole array is used.
                byte[] nextEightBytes = xorOfBytes.Skip(xorOfBytes.Length - 12).Take(12).ToArray();
                byte[] ivakshkey1 = xorOfBytes.Take(20).ToArray();
                // The private key is passed as its Base64 form, together with the receiver's
                // public key, and the record string is the payload.
                string enccryped = Encrypt(nextEightBytes, ivakshkey1, apjweprivateappart, reciev_pub, jsjsjs);
                finalencryptionrecord = enccryped;
            }
            catch
            {
                finalencryptionrecord = "";
            }
            }
    }
}
