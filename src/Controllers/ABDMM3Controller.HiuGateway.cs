using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto.EC;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Math.EC;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;

namespace WebApplication1.Controllers
{
    /// <summary>
    /// What the other pieces of ABDMM3Controller use and none of them held: the constructors, the
    /// state of one exchange, the gateway calls of the hospital as health-information user
    /// (acknowledging a consent notification, fetching a consent artefact, asking for the health
    /// information of a consent) and the IndexAll page that ReceivedViewrecord leads to.
    /// </summary>
    public partial class ABDMM3Controller : Controller
    {
        /// <summary>For the helper instances ReceivedRequest makes: no settings, no request.</summary>
        public ABDMM3Controller()
        {
        }

        [ActivatorUtilitiesConstructor]
        public ABDMM3Controller(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        private string Sessiontokevalues = "";
        private string errorabdmworkding = "";
        private string finalrequestdetailsforpatient = "";

        // State ReceivedRequest sets on its helper instances before their gateway calls.
        private string date1, date2, date3;
        private string Requestmasteidkd, Requestmasteidkd111, consentRequestId, conseedndid;
        private string abhaaddress, abhanumber11, patientReference1, kdkdkdkdkdkdkkd, patientmasteid, consentmasteid;

        /// <summary>
        /// Key material of the health-information requests sent, by their REQUEST-ID: the consent
        /// artefact id, this side's private key and nonce. The receiver of the pushed data
        /// (HiuDataPushController) decrypts with them.
        /// </summary>
        internal static readonly ConcurrentDictionary<string, string[]> HiuKeyMaterial = new ConcurrentDictionary<string, string[]>();

        private static readonly X9ECParameters Curve25519 = Constants.Curve25519;

        // Consent artefact flow: the consent request's status, the acknowledgement of the
        // notification (the {status, consentId} list in kdkdkdkdkdkdkkd), the fetch of artefact
        // patientReference1 and the request for its health information.
        private Task<string> PostResponseByGatewaysd() => Sendrequedstdetaisldwoerkdidkdsecondapirecord(conseedndid, "encryptiondsedd");
        private Task<string> PostResponseByGatewaysdhiType() => SendHttpRequestAsyncconsentmasteridsendthirdrecod(kdkdkdkdkdkdkkd, Requestmasteidkd111);
        private Task<string> PostResponseByGatewaysdha() => PostResponseByGatewaysdhiType();
        private Task<string> PostResponseByGatewaysds() => SendHttpRequestAsynccFincalychecikfeatch(patientReference1, "Requestmasteidkd");
        private Task<string> PostResponseByGatewaysdh() => PostResponseByGatewaysds();
        private Task<string> PostResponseByGatewaysdnotify() => SendHttpRequestAsyncHiuhealthinformationrequest(patientReference1, "consentmasteid", date1, date2, date3);
        private Task<string> PostResponseByGatewaysdabha() => Abhaaddresssurecrdsrecodkdworking(abhanumber11, "encryptiondsedd");

        // Fallback over the stored care contexts: acknowledge consent Requestmasteidkd, fetch it,
        // ask for the status of a row's consent request (consentmasteid) and for the health
        // information of the consent.
        private Task<string> PostResponseByGatewaysdiyd() => SendHttpRequestAsyncconsentmasteridsendthirdrecod(JsonConvert.SerializeObject(new { status = "Ok", consentId = Requestmasteidkd }), consentRequestId);
        private Task<string> PostResponseByGatewaysdiydff() => SendHttpRequestAsynccFincalychecikfeatch(Requestmasteidkd, "Requestmasteidkd");
        private Task<string> PostResponseByGatewaysdiyf() => Sendrequedstdetaisldwoerkdidkdsecondapirecord(consentmasteid, "encryptiondsedd");
        private Task<string> PostResponseByGatewaysdiydf5() => Sendrequedstdetaisldwoerkdidkdsecondapirecord(consentmasteid, "encryptiondsedd");
        private Task<string> PostResponseByGatewaysdiydf() => SendHttpRequestAsyncHiuhealthinformationrequest(Requestmasteidkd, "consentmasteid", date1, date2, date3);

        /// <summary>The health-information user's notice that the data of a consent arrived.</summary>
        private Task<string> SendHttpRequestAsyncLastAPISend(string consentId, string name) =>
            PostGateway("data-flow/v3/health-information/notify", Guid.NewGuid().ToString(), JsonConvert.SerializeObject(new
            {
                notification = new
                {
                    consentId,
                    doneAt = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                    notifier = new { type = "HIU", id = Global.xhiUmasteid },
                    statusNotification = new { sessionStatus = "TRANSFERRED" }
                }
            }));

        /// <summary>Acknowledges a consent notification: the comma-joined {status, consentId} list
        /// and the request id of the notification.</summary>
        private Task<string> SendHttpRequestAsyncconsentmasteridsendthirdrecod(string acknowledgements, string requestId) =>
            PostGateway("consent/v3/request/hiu/on-notify", Guid.NewGuid().ToString(),
                "{\"acknowledgement\":[" + acknowledgements + "],\"response\":{\"requestId\":" + JsonConvert.ToString(requestId) + "}}");

        /// <summary>Asks for consent artefact consentId; the gateway answers with the on-fetch callback.</summary>
        private Task<string> SendHttpRequestAsynccFincalychecikfeatch(string consentId, string name) =>
            PostGateway("consent/v3/fetch", Guid.NewGuid().ToString(), JsonConvert.SerializeObject(new { consentId }));

        /// <summary>
        /// Asks for the health information of consent artefact consentId from date from to date
        /// to, pushed to the hospital's receiver (Global.callbackurlfinalhiushowrecordlink) and
        /// encrypted for a fresh ECDH key pair on Constants.CURVE that expires at expiry.
        /// </summary>
        private Task<string> SendHttpRequestAsyncHiuhealthinformationrequest(string consentId, string name, string from, string to, string expiry)
        {
            var ec = CustomNamedCurves.GetByName(Constants.CURVE) ?? Curve25519;
            var generator = new ECKeyPairGenerator();
            generator.Init(new ECKeyGenerationParameters(new ECDomainParameters(ec.Curve, ec.G, ec.N, ec.H, ec.GetSeed()), new SecureRandom()));
            var keyPair = generator.GenerateKeyPair();
            string privateKey = Convert.ToBase64String(((ECPrivateKeyParameters)keyPair.Private).D.ToByteArray());
            string publicKey = Convert.ToBase64String(((ECPublicKeyParameters)keyPair.Public).Q.GetEncoded(false));
            string nonce = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
            string requestId = Guid.NewGuid().ToString();
            HiuKeyMaterial[requestId] = new[] { consentId, privateKey, nonce };
            return PostGateway("data-flow/v3/health-information/request", requestId, JsonConvert.SerializeObject(new
            {
                hiRequest = new
                {
                    consent = new { id = consentId },
                    dateRange = new { from, to },
                    dataPushUrl = Global.callbackurlfinalhiushowrecordlink,
                    keyMaterial = new
                    {
                        cryptoAlg = "ECDH",
                        curve = "Curve25519",
                        dhPublicKey = new { expiry, parameters = "Curve25519/32byte random key", keyValue = publicKey },
                        nonce
                    }
                }
            }));
        }

        /// <summary>
        /// POSTs one JSON body to the gateway (the host of Global.SMSapiworkglobal) with a fresh
        /// access token. Returns the reason phrase of a success ("Accepted"), else the reply's body.
        /// </summary>
        private async Task<string> PostGateway(string path, string requestId, string json)
        {
            try
            {
                JObject token = JObject.Parse(await GetAccessAsync());
                using (var client = new HttpClient())
                using (var request = new HttpRequestMessage(HttpMethod.Post, Global.SMSapiworkglobal.Replace("gateway/v3/sessions", path)))
                {
                    request.Headers.Add("REQUEST-ID", requestId);
                    request.Headers.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                    request.Headers.Add("X-CM-ID", Global.xsmdidhipmasteid);
                    request.Headers.Add("X-HIU-ID", Global.xhiUmasteid);
                    request.Headers.Add("Authorization", "Bearer " + token["accessToken"]);
                    request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await client.SendAsync(request))
                    {
                        return response.IsSuccessStatusCode ? response.ReasonPhrase : await response.Content.ReadAsStringAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;
            }
        }

        /// <summary>
        /// The records received for the consent in session "automasteidviewrecordworkigfirststepkd" (set by
        /// ReceivedViewrecord): the page lists the providers (hip) of its care contexts and loads
        /// each one's records through GetCitiesByDepartmentm3record.
        /// </summary>
        public IActionResult IndexAll()
        {
            var hips = new List<string>();
            using (SqlConnection connection = new SqlConnection(_configuration.GetConnectionString("DatabaseConnection")))
            {
                SqlCommand command = new SqlCommand("select distinct second2 from abdmtblaccessuhid where consentid=@consentid and second2 is not null", connection);
                command.Parameters.AddWithValue("@consentid", HttpContext.Session.GetString("automasteidviewrecordworkigfirststepkd") ?? "");
                connection.Open();
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        hips.Add(reader["second2"].ToString());
                    }
                }
            }
            return View(hips);
        }
    }
}
