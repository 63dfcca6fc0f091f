/*
 * Decrypts payloads using ECDH key agreement, a key-derivation helper and AES-GCM, and serves
 * consent-detail views from SQL tables. Decrptiod turns two Base64 nonces into an IV and a salt.
 * Decrypt gets its secret from ComputeSharedSecret, which reads a raw private scalar and one of
 * two public key formats into BouncyCastle parameters. The consent actions look up a consent id in
 * the a19abhanumberconsentrequest, ...first and ...second tables and return the rows to the client
 * as JSON lists of ABDMfinal. ViewConsentDetails stores an ABHA address in session, and
 * ViewConsentDetails1 reads it back for most statuses, so the first must run earlier in the same
 * session. The remaining actions store ids in session and then redirect or render the bundle
 * field.
 */
using Hl7.Fhir.Model;
using Hl7.Fhir.Serialization;
using HtmltoPDF;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Newtonsoft.Json;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.EC;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math.EC;
using Org.BouncyCastle.Security;
using System;
using System.Dynamic;
using System.IO.Pipelines;
using System.Security.Cryptography;
using System.Text.Json;
using Hl7.Fhir.Rest;
using System.Net.Http.Headers;
using System.Net.Http;
using Microsoft.Extensions.Http;
using System.Text;
using Microsoft.AspNetCore.Http;
using Org.BouncyCastle.Asn1.Mozilla;
using WebApplication1.Models;
using System.Linq;
using Microsoft.AspNetCore.Identity;
namespace WebApplication1.Controllers
{
    [SessionCheck]
    public partial class ABDMM3Controller : Controller
    {
        /// <summary>
        /// Supplies the "DatabaseConnection" connection string, which each consent query method
        /// reads when it runs.
        /// </summary>
        private readonly IConfiguration _configuration;
        /// <summary>
        /// FHIR Bundle that ViewRecordAll hands to its view. As an instance field, it lasts only as
        /// long as this controller instance.
        /// </summary>
        private Bundle bundle;
        /// <summary>
        /// Turns the two Base64 nonces into an AES-GCM IV and a salt, then hands off to Decrypt.
        /// Returns the UTF-8 plaintext, or an empty string when Decrypt's Base64 decoding or
        /// authenticated decryption fails.
        /// </summary>
        public string Decrptiod(string encryptedData, string requesterNonce, string senderNonce, string requesterPrivateKey, string senderPublicKey)
        {
            // XOR of the sender and requester nonces. The IV and the salt are both cut from this
            // one buffer, so it must hold at least 20 bytes or one of the copies below throws.
            byte[] hkdfSalt = Utils.CalculateXorOfBytes(Utils.DecodeBase64ToBytes(senderNonce), Utils.DecodeBase64ToBytes(requesterNonce));
            byte[] iv = new byte[12];
            // The IV is the last 12 bytes, the nonce size AesGcm accepts. Example: a 32-byte XOR
            // result gives an iv made of indexes 20 to 31.
            Array.Copy(hkdfSalt, hkdfSalt.Length - 12, iv, 0, 12);
            byte[] salt = new byte[20];
            // The salt is the first 20 bytes, indexes 0 to 19. With 32 bytes the two slices don't
            // overlap; with fewer than 32 they share bytes.
            Array.Copy(hkdfSalt, 0, salt, 0, 20);
            // Key-parsing errors inside Decrypt are not caught there, so they reach the caller of
            // this method.
            string decryptedData = Decrypt(iv, salt, requesterPrivateKey, senderPublicKey, encryptedData);
            return decryptedData;
        }
        /// <summary>
        /// Derives a 32-byte key from the ECDH secret, then decrypts and checks data whose last 16
        /// bytes are the GCM tag.
        /// </summary>
        private string Decrypt(byte[] iv, byte[] salt, string requesterPrivateKey, string senderPublicKey, string encryptedDataAsBase64Str)
        {
            // This call runs outside the try block, so malformed keys throw to the caller instead
            // of producing an empty string.
            string computedSecret = ComputeSharedSecret(requesterPrivateKey, senderPublicKey);
            // The secret is passed as its Base64 text with a requested length of 32. AesGcm
            // accepts only 16-, 24- or 32-byte keys.
            byte[] hkdf = Utils.Sha256Hkdf(salt, computedSecret, 32);
            try
            {
                byte[] encryptedDataAsBytes = Utils.DecodeBase64ToBytes(encryptedDataAsBase64Str);
                int TAG_LENGTH = 16;
                // The input is ciphertext followed by the tag. Example: 100 decoded bytes give 84
                // bytes of ciphertext and a 16-byte tag. With fewer than 16 bytes this index is
                // negative, the allocation throws, and the catch returns empty.
                int lastTagIndex = encryptedDataAsBytes.Length - TAG_LENGTH;
                byte[] newArr = new byte[lastTagIndex];
                byte[] tag = new byte[TAG_LENGTH];
                Array.Copy(encryptedDataAsBytes, 0, newArr, 0, lastTagIndex);
                Array.Copy(encryptedDataAsBytes, lastTagIndex, tag, 0, TAG_LENGTH);
                // GCM adds no padding, so the plaintext is exactly as long as the ciphertext.
                byte[] decryptedData = new byte[newArr.Length];
                using (AesGcm aesGcm = new AesGcm(hkdf))
                {
                    // Null associated data means only the ciphertext is authenticated. A wrong
                    // key, a wrong IV or a changed byte makes the tag check throw a
                    // CryptographicException.
                    aesGcm.Decrypt(iv, newArr, tag, decryptedData, null);
                }
                return Encoding.UTF8.GetString(decryptedData);
            }
            catch (Exception ex)
            {
                // Failures are only written to the console. The caller gets string.Empty, the same
                // value an empty plaintext would give.
                Console.WriteLine(ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// Computes the ECDH shared secret from a Base64 private scalar and a Base64 peer public
        /// key, and returns it Base64-encoded. Both keys must lie on the same curve for the
        /// agreement to succeed.
        /// </summary>
        public static string ComputeSharedSecret(string base64PrivateKey, string base64PublicKey)
        {
            // Decode the Base64-encoded private and public keys
            byte[] privateKeyBytes = Convert.FromBase64String(base64PrivateKey);
            byte[] publicKeyBytes = Convert.FromBase64String(base64PublicKey);
            // Convert the private key bytes to a BigInteger
            ECPrivateKeyParameters privateKey = GenerateECPrivateKeyFromBase64Str(base64PrivateKey);
            ECPublicKeyParameters publicKey;
            // The string length picks the public key format. 88 Base64 characters decode to 64 to
            // 66 bytes, for example a 65-byte uncompressed point, which is read as a raw encoded
            // point. Any other length is parsed as a DER SubjectPublicKeyInfo.
            if (base64PublicKey.Length == 88)
            {
                publicKey = GenerateECPublicKeyFromBase64Str(base64PublicKey);
            }
            else
            {
                publicKey = GenerateX509PublicKeyFromBase64Str(base64PublicKey);
            }
            // Compute the shared secret
            ECDHBasicAgreement basicAgreement = new ECDHBasicAgreement();
            basicAgreement.Init(privateKey);
            // The basic agreement returns the x-coordinate of the private scalar times the peer
            // point, as a BigInteger. It throws when the result is not a valid point.
            Org.BouncyCastle.Math.BigInteger sharedSecretBigInteger = basicAgreement.CalculateAgreement(publicKey);
            // Convert the shared secret to a Base64-encoded string
            byte[] sharedSecretBytes = sharedSecretBigInteger.ToByteArray();
            // ToByteArray gives the minimal signed big-endian form, so the byte count follows the
            // value: leading zero bytes are dropped, and a sign byte is added when the top bit is
            // set. The peer must encode the secret the same way to derive the same key.
            return Convert.ToBase64String(sharedSecretBytes);
        }
        /// <summary>
        /// Builds BouncyCastle public key parameters from a Base64 encoded point on the curve named
        /// by Constants.CURVE, or on Curve25519 when that name is not found.
        /// </summary>
        private static ECPublicKeyParameters GenerateECPublicKeyFromBase64Str(string base64PublicKey)
        {

            byte[] publicKeyBytes = DecodeBase64ToBytes(base64PublicKey);
            Org.BouncyCastle.Asn1.X9.X9ECParameters ecSpec = CustomNamedCurves.GetByName(Constants.CURVE) ?? Curve25519;
            ECDomainParameters domainParameters = new ECDomainParameters(
              ecSpec.Curve, ecSpec.G, ecSpec.N, ecSpec.H, ecSpec.GetSeed());
            // DecodePoint reads the SEC point encoding, compressed or uncompressed, and throws if
            // the bytes don't form a point on this curve.
            Org.BouncyCastle.Math.EC.ECPoint point = ecSpec.Curve.DecodePoint(publicKeyBytes);
            ECPublicKeyParameters publicKeyParameters = new ECPublicKeyParameters(point, domainParameters);

          
            return publicKeyParameters;
        }
        /// <summary>
        /// Thin wrapper over Convert.FromBase64String; input that is not valid Base64 throws
        /// FormatException.
        /// </summary>
        public static byte[] DecodeBase64ToBytes(string value)
        {
            return Convert.FromBase64String(value);
        }
        /// <summary>
        /// Imports a DER SubjectPublicKeyInfo into a .NET ECDsa object. Malformed or non-EC data
        /// makes ImportSubjectPublicKeyInfo throw a CryptographicException. The caller owns the
        /// returned object.
        /// </summary>
        public static ECDsa LoadECPublicKey(byte[] publicKeyBytes)
        {
            ECDsa ecDsa = ECDsa.Create();
            ecDsa.ImportSubjectPublicKeyInfo(publicKeyBytes, out _);
            return ecDsa;
        }
        /// <summary>
        /// Converts a DER SubjectPublicKeyInfo key into BouncyCastle parameters by importing it
        /// into .NET, exporting it again and parsing that with PublicKeyFactory.
        /// </summary>
        private static ECPublicKeyParameters GenerateX509PublicKeyFromBase64Str(string base64PublicKey)
        {
            byte[] someBytes = Convert.FromBase64String(base64PublicKey);
            byte[] keyDataBytes = Convert.FromBase64String(base64PublicKey);
            ECDsa ec = LoadECPublicKey(keyDataBytes);
            if (ec == null)
                throw new Exception("ECDsa public key not found.");
            // The exported DER carries the key's own curve, so the result uses that curve rather
            // than Constants.CURVE, and it must match the private key's curve for the agreement.
            byte[] bytes = ec.ExportSubjectPublicKeyInfo();
            // The cast throws InvalidCastException when the decoded key is not an EC public key.
            ECPublicKeyParameters pub = (ECPublicKeyParameters)PublicKeyFactory.CreateKey(bytes);
            return pub;
        }
        /// <summary>
        /// Builds private key parameters from a Base64 raw scalar on the same curve lookup as
        /// GenerateECPublicKeyFromBase64Str, so raw-point public keys share its domain.
        /// </summary>
        private static ECPrivateKeyParameters GenerateECPrivateKeyFromBase64Str(string base64PrivateKey)
        {

            byte[] privateKeyBytes = DecodeBase64ToBytes(base64PrivateKey);
            Org.BouncyCastle.Asn1.X9.X9ECParameters ec = CustomNamedCurves.GetByName(Constants.CURVE) ?? Curve25519;
            ECDomainParameters domainParameters = new ECDomainParameters(
                    ec.Curve, ec.G, ec.N, ec.H, ec.GetSeed());
            // This constructor reads the bytes as a signed big-endian two's-complement number. The
            // input must therefore be the bare scalar, not a PKCS#8 or other wrapped key.
            Org.BouncyCastle.Math.BigInteger D = new Org.BouncyCastle.Math.BigInteger(privateKeyBytes);
            return new ECPrivateKeyParameters(D, domainParameters);
        }
        /// <summary>
        /// Stores the consent id and the date in session under fixed keys, then redirects to
        /// IndexAll. A null argument throws NullReferenceException at ToString before anything is
        /// stored.
        /// </summary>
        public IActionResult ReceivedViewrecord(string abhaautoid, string curentdate)
        {
            HttpContext.Session.SetString("automasteidviewrecordworkigfirststepkd", abhaautoid.ToString());
            HttpContext.Session.SetString("currentdatefinalactual", curentdate.ToString());
            return RedirectToAction("IndexAll");
        }
        [HttpGet]
        public JsonResult ViewConsentDetails(string abhaautoid)
        {
            // Each query below opens its own connection from this connection string.
            string connectionStringd = _configuration.GetConnectionString("DatabaseConnection");
            string hip = "";
            string times = "";
            // Records which lookups found rows: "1" for none, "2" for a second-stage row, "3" for
            // only an expired row, "23" for both.
            string asdf = "1";
            try
            {
                // Without ORDER BY, top 1 returns an arbitrary matching row. Style 120 formats the
                // time as yyyy-mm-dd hh:mi:ss, 19 characters. Errors are swallowed and leave asdf
                // at "1".
                string query4 = "select distinct top 1 hip,contentrec,CONVERT(varchar(19), times, 120) as 'times' from a19abhanumberconsentrequestsecond where consentid=@consentid";
                using (SqlConnection connection = new SqlConnection(connectionStringd))
                {
                    using (SqlCommand command = new SqlCommand(query4, connection))
                    {
                        command.Parameters.AddWithValue("@consentid", abhaautoid ?? "");
                        connection.Open();
                        SqlDataReader dr3 = command.ExecuteReader();
                        while (dr3.Read())
                        {
                            asdf = "2";
                            hip = dr3["hip"].ToString();
                            times = dr3["times"].ToString();
                        }
                        dr3.Close();
                    }
                }
            }
            catch { }
            string stasa1 = "";
            string stasa2 = "";
            try
            {
                // Finds an expired request in the base table: status '8' together with statusd
                // 'Expired'. Errors are swallowed and leave asdf unchanged.
                string query29 = "select statusd, status from a19abhanumberconsentrequest where consentid = @consentid and status = '8' AND statusd = 'Expired'";
                using (SqlConnection connection = new SqlConnection(connectionStringd))
                {
                    using (SqlCommand command = new SqlCommand(query29, connection))
                    {
                        command.Parameters.AddWithValue("@consentid", abhaautoid ?? "");
                        connection.Open();
                        SqlDataReader dr3 = command.ExecuteReader();
                        while (dr3.Read())
                        {
                            // Example: a second-stage row plus an expired row gives "23"; an
                            // expired row alone gives "3".
                            if (asdf == "2")
                            {
                                asdf = "23";
                            }
                            else
                            {
                                asdf = "3";
                            }
                            stasa1 = dr3["statusd"].ToString();
                            stasa2 = dr3["status"].ToString();


                        }
                        dr3.Close();
                    }
                }
            }
            catch { }
            // Maps the flag to the H5 code sent to the client: "1" when nothing was found, "2" for
            // both rows, "3" for a second-stage row only, "4" for expired only.
            string showhereactual = "1";
            if (asdf == "1")
            {
                showhereactual = "1";
            }
            else if (asdf == "23")
            {
                showhereactual = "2";
            }
            else if (asdf == "2")
            {
                showhereactual = "3";
            }
            else if (asdf == "3")
            {
                showhereactual = "4";
            }
            // This query sits outside any try, so database errors propagate. TRY_CONVERT with
            // style 127 parses ISO 8601 text and yields NULL on bad input. The NULL reaches the
            // client as an empty string, because DBNull.ToString() returns empty.
            List<ABDMfinal> response = new List<ABDMfinal>(); string query = "select deniedstatu,deniedtime,requestedby,abhaaddress,statusd,hip,consentid,CONVERT(varchar(19), TRY_CONVERT(datetime, fromdate, 127), 120)  as 'fromdate',CONVERT(varchar(19), TRY_CONVERT(datetime, todated, 127), 120)  as 'todated',CONVERT(varchar(19), TRY_CONVERT(datetime, expiredatef, 127), 120)  as 'expiredatef',contentrec,CONVERT(varchar(19), times, 120) as 'times' from a19abhanumberconsentrequestfirst where consentid=@consentid";
            using (SqlConnection connection = new SqlConnection(connectionStringd))
            {
                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@consentid", abhaautoid ?? "");
                    connection.Open();
                    SqlDataReader dr1 = command.ExecuteReader();
                    while (dr1.Read())
                    {
                        var iop = dr1["deniedstatu"].ToString();
                        string kdkkdkdk;
                        // Only the exact text "1" means denied. Anything else, including NULL or
                        // empty, is shown as "Granted".
                        if (iop == "1")
                        {
                            kdkkdkdk = "Denied";
                        }
                        else
                        {
                            kdkkdkdk = "Granted";
                        }
                        // This is overwritten for each row, so with several rows the last address
                        // wins. ViewConsentDetails1 reads this key in its non-DENIED branches, so
                        // if this action has not run in the session those branches get null.
                        HttpContext.Session.SetString("globalabhaaddresdnew", dr1["abhaaddress"].ToString());

                        response.Add(new ABDMfinal
                        {
                            ABHANumberabha = dr1["abhaaddress"].ToString(),
                            ABHAConsentid = dr1["consentid"].ToString(),
                            ABHAStatus = dr1["statusd"].ToString(),
                            ABHAHIP = dr1["hip"].ToString(),
                            ABHAFrom = dr1["fromdate"].ToString(),
                            ABDMrequestedby = dr1["requestedby"].ToString(),
                            ABHATo = dr1["todated"].ToString(),
                            ABHAtodateExpiry = dr1["expiredatef"].ToString(),
                            abhaAddresskddk = dr1["times"].ToString(),
                            denimestatuskd = dr1["deniedstatu"].ToString(),
                            denimedtimeandkdk = dr1["deniedtime"].ToString(),
                            H1 = "View",
                            H2 = "Requested",
                            H3 = kdkkdkdk,
                            H5 = showhereactual,
                            Hospitalnameconsentdetailsd = dr1["contentrec"].ToString(),
                        });
                    }
                    dr1.Close();
                }
            }

            // A new options object replaces the app's default JSON options, so properties keep
            // their C# names such as ABHAStatus. Case-insensitivity only affects reading JSON, not
            // writing it.
            return Json(new { list = response }, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }
        /// <summary>
        /// Returns consent rows shaped by a status label from the client. The label picks the table
        /// to read and which fields come from earlier lookups or from session.
        /// </summary>
        public JsonResult ViewConsentDetails1(string abhaautoid, string statuskkkww)
        {
            List<ABDMfinal> response = new List<ABDMfinal>();
            string hip = "";
            string kdkkdkdac = "";
            try
            {
                string connectionStringd = _configuration.GetConnectionString("DatabaseConnection");
                // Fills hip and kdkkdkdac from one second-stage row. With no row, or on an error,
                // both stay empty.
                string query4 = "select distinct top 1 hip,contentrec,CONVERT(varchar(19), times, 120) as 'times' from a19abhanumberconsentrequestsecond where consentid=@consentid";
                using (SqlConnection connection = new SqlConnection(connectionStringd))
                {
                    using (SqlCommand command = new SqlCommand(query4, connection))
                    {
                        command.Parameters.AddWithValue("@consentid", abhaautoid ?? "");
                        connection.Open();
                        SqlDataReader dr3 = command.ExecuteReader();
                        while (dr3.Read())
                        {
                            hip = dr3["hip"].ToString();
                            kdkkdkdac = dr3["times"].ToString();
                        }
                        dr3.Close();
                    }
                }
            }
            catch { }
            string stasa1 = "";
            string stasa2 = "";
            // The expired check runs only when no hip was found, so stasa2 can be "8" only for
            // consents without a second-stage hip.
            if (hip == "")
            {
                string connectionStringd = _configuration.GetConnectionString("DatabaseConnection");
                try
                {
                    string query29 = "select statusd, status from a19abhanumberconsentrequest where consentid = @consentid and status = '8' AND statusd = 'Expired'";
                    using (SqlConnection connection = new SqlConnection(connectionStringd))
                    {
                        using (SqlCommand command = new SqlCommand(query29, connection))
                        {
                            command.Parameters.AddWithValue("@consentid", abhaautoid ?? "");
                            connection.Open();
                            SqlDataReader dr3 = command.ExecuteReader();
                            while (dr3.Read())
                            {
                                stasa1 = dr3["statusd"].ToString();
                                stasa2 = dr3["status"].ToString();
                            }
                            dr3.Close();
                        }
                    }
                }
                catch { }
            }

            // Labels are matched case-sensitively: "DENIED" and "REVOKED" in upper case, "Expired"
            // in mixed case. Example: "EXPIRED" matches none of them and falls to the last branch,
            // which shows the stored statusd.
            if (statuskkkww == "DENIED")
            {
                string connectionStringd = _configuration.GetConnectionString("DatabaseConnection");
                // Denied rows come from the first-stage table with the status forced to "DENIED".
                // Their hip comes from the lookup above, not from the row.
                string query = "select distinct deniedstatu,deniedtime,requestedby,abhaaddress,statusd,hip,consentid,CONVERT(varchar(19), TRY_CONVERT(datetime, fromdate, 127), 120)  as 'fromdate',CONVERT(varchar(19), TRY_CONVERT(datetime, todated, 127), 120)  as 'todated',CONVERT(varchar(19), TRY_CONVERT(datetime, expiredatef, 127), 120)  as 'expiredatef',contentrec,CONVERT(varchar(19), times, 120) as 'times' from a19abhanumberconsentrequestfirst where consentid=@consentid";
                using (SqlConnection connection = new SqlConnection(connectionStringd))
                {
                    using (SqlCommand command = new SqlCommand(query, connection))
                    {
                        command.Parameters.AddWithValue("@consentid", abhaautoid ?? "");
                        connection.Open();
                        SqlDataReader dr1 = command.ExecuteReader();
                        while (dr1.Read())
                        {
                            var iop = dr1["deniedstatu"].ToString();

                            response.Add(new ABDMfinal
                            {
                                ABHANumberabha = dr1["abhaaddress"].ToString(),
                                ABHAConsentid = dr1["consentid"].ToString(),
                                ABHAStatus = "DENIED",
                                ABHAHIP = hip,
                                ABHAFrom = dr1["fromdate"].ToString(),
                                ABDMrequestedby = dr1["requestedby"].ToString(),
                                ABHATo = dr1["todated"].ToString(),
                                ABHAtodateExpiry = dr1["expiredatef"].ToString(),
                                abhaAddresskddk = dr1["times"].ToString(),
                                denimestatuskd = dr1["deniedstatu"].ToString(),
                                denimedtimeandkdk = dr1["deniedtime"].ToString(),
                                H1 = "View",
                                Hospitalnameconsentdetailsd = dr1["contentrec"].ToString(),
                            });
                        }
                        dr1.Close();
                    }
                }
            }
            else if (statuskkkww == "REVOKED")
            {
                string connectionStringd = _configuration.GetConnectionString("DatabaseConnection");
                // Revoked rows come from the second-stage table. The address comes from session,
                // the revoke time from the deniedtime column and the request time from the first
                // lookup.
                string query = "select distinct deniedtime,requestedby,abhaaddress,statusd,consentid,CONVERT(varchar(19), TRY_CONVERT(datetime, fromdate, 127), 120)  as 'fromdate',CONVERT(varchar(19), TRY_CONVERT(datetime, todated, 127), 120)  as 'todated',CONVERT(varchar(19), TRY_CONVERT(datetime, expiredatef, 127), 120)  as 'expiredatef',contentrec from a19abhanumberconsentrequestsecond where consentid=@consentid";
                using (SqlConnection connection = new SqlConnection(connectionStringd))
                {
                    using (SqlCommand command = new SqlCommand(query, connection))
                    {
                        command.Parameters.AddWithValue("@consentid", abhaautoid ?? "");
                        connection.Open();
                        SqlDataReader dr1 = command.ExecuteReader();
                        while (dr1.Read())
                        {

                            response.Add(new ABDMfinal
                            {
                                ABHANumberabha = HttpContext.Session.GetString("globalabhaaddresdnew"),
                                ABHAConsentid = dr1["consentid"].ToString(),
                                ABHAStatus = "REVOKED",
                                ABHAHIP = hip,
                                ABHAFrom = dr1["fromdate"].ToString(),
                                ABDMrequestedby = dr1["requestedby"].ToString(),
                                ABHATo = dr1["todated"].ToString(),
                                ABHAtodateExpiry = dr1["expiredatef"].ToString(),
                                abhaAddresskddk = kdkkdkdac,
                                H1 = "View",
                                REVOKEDtimeandkdk = dr1["deniedtime"].ToString(),
                                Hospitalnameconsentdetailsd = dr1["contentrec"].ToString(),
                            });
                        }
                        dr1.Close();
                    }
                }
            }
            else if (statuskkkww == "Expired")
            {
                string query = "";
                string connectionStringd = _configuration.GetConnectionString("DatabaseConnection");
                // "8" means the earlier expired check matched. In that case the first-stage row is
                // read with its own times; otherwise the second-stage row is read with the time
                // from the first lookup.
                if (stasa2 == "8")
                {
                    query = "select distinct deniedtime,requestedby,abhaaddress,statusd,consentid,CONVERT(varchar(19), TRY_CONVERT(datetime, fromdate, 127), 120)  as 'fromdate',CONVERT(varchar(19), TRY_CONVERT(datetime, todated, 127), 120)  as 'todated',CONVERT(varchar(19), TRY_CONVERT(datetime, expiredatef, 127), 120)  as 'expiredatef',contentrec,CONVERT(varchar(19), times, 120) as 'times' from a19abhanumberconsentrequestfirst where consentid=@consentid";
                    using (SqlConnection connection = new SqlConnection(connectionStringd))
                    {
                        using (SqlCommand command = new SqlCommand(query, connection))
                        {
                            command.Parameters.AddWithValue("@consentid", abhaautoid ?? "");
                            connection.Open();
                            SqlDataReader dr1 = command.ExecuteReader();
                            while (dr1.Read())
                            {
                                response.Add(new ABDMfinal
                                {
                                    ABHANumberabha = HttpContext.Session.GetString("globalabhaaddresdnew"),
                                    ABHAConsentid = dr1["consentid"].ToString(),
                                    ABHAStatus = "EXPIRED",
                                    ABHAHIP = hip,
                                    ABHAFrom = dr1["fromdate"].ToString(),
                                    ABDMrequestedby = dr1["requestedby"].ToString(),
                                    ABHATo = dr1["todated"].ToString(),
                                    ABHAtodateExpiry = dr1["expiredatef"].ToString(),
                                    abhaAddresskddk = dr1["times"].ToString(),
                                    H1 = "View",
                                    REVOKEDtimeandkdk = dr1["expiredatef"].ToString(),
                                    Hospitalnameconsentdetailsd = dr1["contentrec"].ToString(),
                                });
                            }
                            dr1.Close();
                        }
                    }
                }
                else
                {
                    // Same fields as the revoked branch, except that REVOKEDtimeandkdk carries the
                    // expiry date and the status is forced to "EXPIRED".
                    query = "select distinct deniedtime,requestedby,abhaaddress,statusd,consentid,CONVERT(varchar(19), TRY_CONVERT(datetime, fromdate, 127), 120)  as 'fromdate',CONVERT(varchar(19), TRY_CONVERT(datetime, todated, 127), 120)  as 'todated',CONVERT(varchar(19), TRY_CONVERT(datetime, expiredatef, 127), 120)  as 'expiredatef',contentrec from a19abhanumberconsentrequestsecond where consentid=@consentid";

                    using (SqlConnection connection = new SqlConnection(connectionStringd))
                    {
                        using (SqlCommand command = new SqlCommand(query, connection))
                        {
                            command.Parameters.AddWithValue("@consentid", abhaautoid ?? "");
                            connection.Open();
                            SqlDataReader dr1 = command.ExecuteReader();
                            while (dr1.Read())
                            {
                                response.Add(new ABDMfinal
                                {
                                    ABHANumberabha = HttpContext.Session.GetString("globalabhaaddresdnew"),
                                    ABHAConsentid = dr1["consentid"].ToString(),
                                    ABHAStatus = "EXPIRED",
                                    ABHAHIP = hip,
                                    ABHAFrom = dr1["fromdate"].ToString(),
                                    ABDMrequestedby = dr1["requestedby"].ToString(),
                                    ABHATo = dr1["todated"].ToString(),
                                    ABHAtodateExpiry = dr1["expiredatef"].ToString(),
                                    abhaAddresskddk = kdkkdkdac,
                                    H1 = "View",
                                    REVOKEDtimeandkdk = dr1["expiredatef"].ToString(),
                                    Hospitalnameconsentdetailsd = dr1["contentrec"].ToString(),
                                });
                            }
                            dr1.Close();
                        }
                    }
                }
            }
            else
            {
                string connectionStringd = _configuration.GetConnectionString("DatabaseConnection");
                // Any other label, including null, reads the second-stage table and reports its
                // statusd unchanged.
                string query = "select distinct requestedby,abhaaddress,statusd,consentid,CONVERT(varchar(19), TRY_CONVERT(datetime, fromdate, 127), 120)  as 'fromdate',CONVERT(varchar(19), TRY_CONVERT(datetime, todated, 127), 120)  as 'todated',CONVERT(varchar(19), TRY_CONVERT(datetime, expiredatef, 127), 120)  as 'expiredatef',contentrec from a19abhanumberconsentrequestsecond where consentid=@consentid";
                using (SqlConnection connection = new SqlConnection(connectionStringd))
                {
                    using (SqlCommand command = new SqlCommand(query, connection))
                    {
                        command.Parameters.AddWithValue("@consentid", abhaautoid ?? "");
                        connection.Open();
                        SqlDataReader dr1 = command.ExecuteReader();
                        while (dr1.Read())
                        {

                            response.Add(new ABDMfinal
                            {
                                ABHANumberabha = HttpContext.Session.GetString("globalabhaaddresdnew"),
                                ABHAConsentid = dr1["consentid"].ToString(),
                                ABHAStatus = dr1["statusd"].ToString(),
                                ABHAHIP = hip,
                                ABHAFrom = dr1["fromdate"].ToString(),
                                ABDMrequestedby = dr1["requestedby"].ToString(),
                                ABHATo = dr1["todated"].ToString(),
                                ABHAtodateExpiry = dr1["expiredatef"].ToString(),
                                abhaAddresskddk = kdkkdkdac,
                                H1 = "View",
                                Hospitalnameconsentdetailsd = dr1["contentrec"].ToString(),
                            });
                        }
                        dr1.Close();
                    }
                }
            }
            // Uses the same serializer options as ViewConsentDetails. A consent id with no
            // matching rows yields an empty list.
            return Json(new { list = response }, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }
        /// <summary>
        /// Stores the numeric id in session as text, where ViewRecordAll reads it, then redirects
        /// to ViewRecord with the id as a route value.
        /// </summary>
        public IActionResult ReceivedViewrecordAll(int abhaautoid)
        {
            HttpContext.Session.SetString("automasteidviewrecordworkig", abhaautoid.ToString());
            return RedirectToAction("ViewRecord", new { id = abhaautoid });
        }
        public IActionResult ViewRecordAll()
        {
            // The result of ViewRecord is discarded, so the view gets whatever the bundle field
            // holds after this call. A missing session key passes null.
            ViewRecord(HttpContext.Session.GetString("automasteidviewrecordworkig"));
            return View(bundle);
        }
    }
}
