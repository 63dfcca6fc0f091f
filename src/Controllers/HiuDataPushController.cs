using System.Text.Json;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;

namespace WebApplication1.Controllers
{
    /// <summary>
    /// The address a provider pushes the health information of a consent to (the dataPushUrl of
    /// the hospital's health-information requests, ABDMM3Controller). Each entry is decrypted with
    /// the key pair of the request (ABDMM3Controller.Decrptiod) and stored where the received-record
    /// pages read it: a row of abdmtblaccessuhidfinal for the care context, that care context marked
    /// received (status '4') and its consent request marked as holding data (status '1'). The
    /// network calls it, so it has no session check.
    /// </summary>
    public class HiuDataPushController : Controller
    {
        private readonly IConfiguration _configuration;

        public HiuDataPushController(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        [HttpPost("hiu/data/push")]
        public IActionResult Receive([FromBody] JsonElement push)
        {
            string transactionId = push.GetProperty("transactionId").GetString();
            JsonElement keyMaterial = push.GetProperty("keyMaterial");
            string senderPublicKey = keyMaterial.GetProperty("dhPublicKey").GetProperty("keyValue").GetString();
            string senderNonce = keyMaterial.GetProperty("nonce").GetString();
            using SqlConnection connection = new SqlConnection(_configuration.GetConnectionString("DatabaseConnection"));
            connection.Open();

            // The gateway's on-request callback names the request this transaction answers.
            SqlCommand find = new SqlCommand("select EventData from Callbacks where EventData like @transaction", connection);
            find.Parameters.AddWithValue("@transaction", "%\"transactionId\":\"" + transactionId + "\"%");
            string requestId = find.ExecuteScalar() is string onRequest ? (string)JObject.Parse(onRequest)["response"]?["requestId"] : null;
            if (requestId == null || !ABDMM3Controller.HiuKeyMaterial.TryGetValue(requestId, out string[] keys))
            {
                return BadRequest("Unknown transaction");
            }
            string consentId = keys[0], privateKey = keys[1], nonce = keys[2];

            // The care contexts stored for the consent artefact (first1) by ReceivedRequest.
            var careContexts = new List<(string Id, string Masterid, string Consentid)>();
            SqlCommand rows = new SqlCommand("select id, masterid, consentid from abdmtblaccessuhid where first1=@consent", connection);
            rows.Parameters.AddWithValue("@consent", consentId);
            using (SqlDataReader reader = rows.ExecuteReader())
            {
                while (reader.Read())
                {
                    careContexts.Add((reader["id"].ToString(), reader["masterid"].ToString(), reader["consentid"].ToString()));
                }
            }
            if (careContexts.Count == 0)
            {
                return BadRequest("Unknown consent");
            }

            foreach (JsonElement entry in push.GetProperty("entries").EnumerateArray())
            {
                string bundle = new ABDMM3Controller().Decrptiod(entry.GetProperty("content").GetString(), nonce, senderNonce, privateKey, senderPublicKey);
                if (bundle == "")
                {
                    return BadRequest("Entry could not be decrypted");
                }
                string reference = entry.TryGetProperty("careContextReference", out JsonElement r) ? r.GetString() : "";
                var careContext = careContexts.FirstOrDefault(c => c.Masterid == reference);
                if (careContext.Id == null)
                {
                    careContext = careContexts[0];
                }

                // The record type the record page reads (publickeyx509), from the composition's type.
                JToken composition = JObject.Parse(bundle)["entry"]?.Select(e => e["resource"]).FirstOrDefault(e => (string)e?["resourceType"] == "Composition");
                string recordType = (string)composition?["type"]?["coding"]?[0]?["code"] switch
                {
                    "440545006" => "Prescription",
                    "721981007" => "DiagnosticReport",
                    "371530004" => "OPConsultation",
                    "373942005" => "DischargeSummary",
                    "41000179103" => "ImmunizationRecord",
                    "419891008" => "HealthDocumentRecord",
                    "225337009" => "WellnessRecord",
                    _ => ((string)composition?["title"] ?? "").Contains("Invoice") ? "Invoice" : ""
                };

                SqlCommand insert = new SqlCommand("insert into abdmtblaccessuhidfinal (masterid, contenddetailsd, uploadid, privatekey, publickeys, publickeyx509) values (@masterid, @contenddetailsd, @uploadid, '', @publickeys, @publickeyx509)", connection);
                insert.Parameters.AddWithValue("@masterid", careContext.Masterid);
                insert.Parameters.AddWithValue("@contenddetailsd", bundle);
                insert.Parameters.AddWithValue("@uploadid", transactionId);
                insert.Parameters.AddWithValue("@publickeys", careContext.Consentid);
                insert.Parameters.AddWithValue("@publickeyx509", recordType);
                insert.ExecuteNonQuery();
                SqlCommand received = new SqlCommand("update abdmtblaccessuhid set status='4' where id=@id", connection);
                received.Parameters.AddWithValue("@id", Convert.ToInt32(careContext.Id));
                received.ExecuteNonQuery();
                SqlCommand request = new SqlCommand("update a19abhanumberconsentrequest set status='1' where consentid=@consentid", connection);
                request.Parameters.AddWithValue("@consentid", careContext.Consentid);
                request.ExecuteNonQuery();
            }
            return Ok();
        }
    }
}
