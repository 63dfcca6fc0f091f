/*
 * Turns FHIR record data into text, downloadable files and JSON for the ABDM record views. ViewPdf
 * reads a stored bundle by a session id and returns the attachment of the DocumentReference whose
 * Id matches the request. If no reference matches, it returns the data of the bundle's Binary
 * resource as a PDF. GetCitiesByDepartmentm3record lists consent rows filtered by session values
 * and a posted id. The small helpers format observation values and map content types to file
 * extensions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Hl7.Fhir.Model;
using Hl7.Fhir.Serialization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
    public partial class ABDMM3Controller : Controller
    {
        /// <summary>
        /// Gives "" for a null observation or value, for example a Quantity of 5.4 with unit mmol/L
        /// becomes "5.4 mmol/L", and types not matched below fall back to ToString.
        /// </summary>
        private string GetObservationValueText(Observation obs)
        {
            if (obs?.Value == null) return "";

            // Handle different value types
            if (obs.Value is Quantity q)
                return $"{q.Value} {q.Unit}";
            // A CodeableConcept yields only its Text, so a concept with codes but no Text gives
            // null.
            if (obs.Value is CodeableConcept cc)
                return cc.Text;
            if (obs.Value is FhirString fs)
                return fs.Value;

            return obs.Value.ToString();
        }
        // Helper method
        private object GetQuantityValue(Observation obs)
        {
            // Returns an anonymous object with Value and Unit for Quantity values and null for
            // every other value type.
            if (obs.Value is Quantity q)
                return new { q.Value, q.Unit };
            return null;
        }
        /// <summary>
        /// The id argument only selects the DocumentReference; the database row is chosen by the
        /// "automasteidviewrecordworkig" session value.
        /// </summary>
        public FileResult ViewPdf(string id)
        {
            string dddd = "";
            try
            {
                string DatabaseConnection = _configuration.GetConnectionString("DatabaseConnection");
                using SqlConnection conn3 = new SqlConnection(DatabaseConnection);
                if (conn3.State == System.Data.ConnectionState.Closed)
                {
                    conn3.Open();
                }
                try
                {
                    string Query = @"select id,masterid,contenddetailsd,uploadid from [abdmtblaccessuhidfinal] where  id=@id ";
                    DataSet ds = new DataSet();
                    using SqlConnection conn = new SqlConnection(DatabaseConnection);
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    using SqlCommand cmda = new SqlCommand(Query, conn);
                    // A missing session value is sent as an empty string, which leaves dddd empty
                    // when no row matches.
                    cmda.Parameters.AddWithValue("@id", HttpContext.Session.GetString("automasteidviewrecordworkig") ?? "");
                    using SqlDataAdapter sda = new SqlDataAdapter(cmda);
                    sda.Fill(ds);
                    if (ds != null)
                    {
                        if (ds.Tables[0].Rows.Count != 0)
                        {
                            // contenddetailsd holds the bundle JSON; only the first returned row
                            // is used.
                            dddd = ds.Tables[0].Rows[0]["contenddetailsd"].ToString();


                        }
                    }
                }
                catch { }
                string jsonString = dddd;

                var parser = new FhirJsonParser();
                // The parsed bundle goes to the controller's bundle field, and any read or parse
                // error is swallowed by the outer catch.
                bundle = parser.Parse<Bundle>(jsonString);
            }
            catch
            {

            }
            // The bundle's entries are searched for the first DocumentReference whose Id equals
            // the id argument; a null bundle gives null here.
            DocumentReference docRef = bundle?.Entry
      .Select(e => e.Resource)
      .OfType<DocumentReference>()
      .FirstOrDefault(d => d.Id == id);
            string Filetypedata = "";
            string Fileext = "";
            byte[] imagedata = null;
            if (docRef == null)
            {
                // Fallback path: the raw JSON is walked directly to find Binary resources.
                JsonNode root = JsonNode.Parse(dddd);
                JsonArray entries = root["entry"].AsArray();
                string base64Data = "";

                foreach (JsonNode entry in entries)
                {
                    JsonNode resource = entry["resource"];

                    // When several Binary entries exist, the later one overwrites the earlier, so
                    // the last one wins.
                    if (resource?["resourceType"]?.ToString() == "Binary")
                    {
                        Fileext = resource["contentType"]?.ToString();
                        base64Data = resource["data"]?.ToString();
                    }
                    
                }

                // Returning null here and below means no file is sent when no data is found.
                if (string.IsNullOrEmpty(base64Data))
                    return null;

                imagedata = Convert.FromBase64String(base64Data);
                // The Binary's own contentType is replaced, so this path always answers as
                // application/pdf named document.pdf.
                Fileext = "application/pdf";
                Filetypedata = "document.pdf";
            }
            else
            {
                Attachment attachment = docRef?.Content?.FirstOrDefault()?.Attachment;
                if (attachment == null || attachment.Data == null)
                    return null;
                imagedata = attachment.Data;
                // Missing content types default to application/octet-stream, which maps to ".bin"
                // below.
                Fileext = attachment.ContentType ?? "application/octet-stream";
                // A title "scan" with type image/png gives the file name "scan.png"; no title
                // gives "attachment" plus the extension.
                Filetypedata = (attachment.Title ?? "attachment") + GetFileExtensionFromContentType(Fileext);
            }
            return File(imagedata, Fileext, Filetypedata);
        }
        /// <summary>
        /// Only the five listed types map to real extensions, and any other value, including null,
        /// gives ".bin".
        /// </summary>
        private string GetFileExtensionFromContentType(string contentType)
        {
            return contentType switch
            {
                "application/pdf" => ".pdf",
                "image/png" => ".png",
                "image/jpeg" => ".jpg",
                "application/msword" => ".doc",
                "application/vnd.openxmlformats-officedocument.wordprocessingml.document" => ".docx",
                _ => ".bin"
            };

        }
        public JsonResult GetCitiesByDepartmentm3record([FromBody] dynamic request)
        {

            string Regularpath = HttpContext.Session.GetString("Regularpath");

            JsonElement idsElement = default;
            // Treatementmasteiddd is read only when it is a JSON string; otherwise it stays "".
            request.TryGetProperty("Treatementmasteiddd", out idsElement);
            // This value is matched against abdmtblaccessuhid.second2, the HIP column.
            string Treatementmasteiddd = idsElement.ValueKind == System.Text.Json.JsonValueKind.String ? idsElement.GetString() : "";

            string Regularpathsex = HttpContext.Session.GetString("Regularpathsex");

            string conString = _configuration.GetConnectionString("DatabaseConnection");
            string Currdateedu;
            Currdateedu = string.Format("{0:yyyy-MM-dd}", System.DateTime.Parse(System.DateTime.Now.ToShortDateString())).ToString();
            string Currdatedu;
            Currdatedu = string.Format("{0:hh:mm tt}", System.DateTime.Parse(System.DateTime.Now.ToShortTimeString())).ToString();
            string VistDuration = "0";
            string Dname = "";
            string Mobile1 = "";
            List<ProductModel> Productlist = new List<ProductModel>();
            try
            {
                string datess = HttpContext.Session.GetString("currentdatefinalactual");

                // Rows must have request status 1 and access status 4, match the session's date
                // and consent id, and the private key row is found through masterid plus consentid
                // equal to publickeys.
                string qu2 = "select  t2.privatekey,t2.id, t.patientname,t.abhaaddress,t.statusd,t1.second2 as 'hip',t.requestedby,t.expirydate,t.consentid,t.fromdate,t.todated,t1.masterid " +
"from a19abhanumberconsentrequest t inner join abdmtblaccessuhid t1 on(t.consentid = t1.consentid) inner join  abdmtblaccessuhidfinal t2 on(t1.masterid = t2.masterid and t1.consentid=t2.publickeys)  " +

 " where t.status='1' and t1.status='4' and t.finaltoday=@finaltoday and t.consentid=@consentid AND t1.second2 =@hip";

                List<Priscription> priscList = new List<Priscription>();
                using (SqlConnection con = new SqlConnection(conString))
                {
                    SqlCommand cmd = new SqlCommand(qu2, con);
                    cmd.Parameters.AddWithValue("@finaltoday", datess ?? "");
                    cmd.Parameters.AddWithValue("@consentid", HttpContext.Session.GetString("automasteidviewrecordworkigfirststepkd") ?? "");
                    cmd.Parameters.AddWithValue("@hip", Treatementmasteiddd ?? "");
                    con.Open();
                    SqlDataReader rdr = cmd.ExecuteReader();
                    {
                        int GGG = 0;
                        while (rdr.Read())
                        {
                            // GGG numbers rows from 1 in read order and is stored as Recptid.
                            GGG = GGG + 1;
                            // Columns are packed into the generic ProductModel fields, for example
                            // patientname into Actual_value and masterid into Duration, and
                            // fromdate fills both Status1 and Status2.
                            Productlist.Add(new ProductModel { Test_id = rdr["id"].ToString(), Actual_value = rdr["patientname"].ToString(), Feature_name = rdr["abhaaddress"].ToString(), Min_value = rdr["statusd"].ToString(), Max_value = rdr["hip"].ToString(), unit = rdr["requestedby"].ToString(), Status2 = rdr["fromdate"].ToString(), Status3 = rdr["consentid"].ToString(), Status1 = rdr["fromdate"].ToString(), Formula = rdr["todated"].ToString(), Duration = rdr["masterid"].ToString(), remark = "", Recptid = GGG.ToString() });
                        }
                        rdr.Close();
                    }
                }
            }
            catch { }

            // Any database error leaves Productlist empty, so the client receives an empty list
            // rather than an error.
            return Json(new { Productlist }, new System.Text.Json.JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });


        }
    }
}
