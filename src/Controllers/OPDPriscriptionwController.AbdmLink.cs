/*
 * Handles ABDM-style linking for OPD prescriptions, plus a medicine-name autocomplete lookup. Link
 * tokens are cached in the a200abdmlinktoken table and copied into the session key
 * XtokenSessionmastername; when a new one is needed, a token request is sent and the token is then
 * read from the URL in Global.callbackurlstatic. Every outbound call first gets a bearer token
 * through GetAccessAsync and stores it in Global.Sessionmastername and Sessiontokevalues, then
 * sends a request stamped with a fresh REQUEST-ID and a UTC TIMESTAMP. The async senders are run
 * synchronously with Task.Run(...).Wait(), and they report success as an HTTP status name such as
 * "Accepted". A nested CallbackController takes token posts and relays them to the URL in
 * Global.opdwtokenrelayapiworkglobal.
 */
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using Microsoft.Extensions.Configuration;
using System.Text;
using System.Net.Http;
using System.Net;
using System.Collections.Generic;
using Microsoft.Data.SqlClient;
using System.Data;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Linq;
using Microsoft.AspNetCore.DataProtection.KeyManagement;
using System.Net.Http.Headers;
using static WebApplication1.Controllers.OPDPriscriptionwController;
using Microsoft.AspNetCore.Http;
using System.Threading.Tasks;
using WebApplication1.Models;
namespace WebApplication1.Controllers
{
    public partial class OPDPriscriptionwController : Controller
    {

        /// <summary>
        /// Loads a cached, unexpired link token into the session, then links the prescription care
        /// context. On an "Accepted" reply it sets linktokenvaluesfocontextsession to "Priscription
        /// Done". The parameters abhanumber11 and abhaaddress hide the class members of the same
        /// names, while gender and yeaderofdate here come from class members.
        /// </summary>
        public  void LinkContextenctPriscription(string abhanumber11,string abhaaddress)
        {
            string res = "0";
            SqlCommand cmd;
            string _connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection sqlCon = new SqlConnection(_connectionString);
            // Parsing a time-only string gives today's date at that time, so f is today's date as
            // yyyy-MM-dd. A row matches only if its validmonth is today or later.
            string f = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                // All five values must match for a cached token to be reused. The lookup goes by
                // ABHA number, while LinkContextenct looks up by patient name.
                string strr1986 = "select linktoken from a200abdmlinktoken where abhaaddress=@abhaaddress and abhanumber=@abhanumber and gendername=@gendername and years=@years and validmonth>=@validmonth";
                if (sqlCon.State == System.Data.ConnectionState.Closed)
                    sqlCon.Open();
                cmd = new SqlCommand(strr1986, sqlCon);
                cmd.Parameters.AddWithValue("@abhaaddress", abhaaddress.ToString());
                cmd.Parameters.AddWithValue("@abhanumber", abhanumber11.ToString());
                cmd.Parameters.AddWithValue("@gendername", gender.ToString());
                cmd.Parameters.AddWithValue("@years", yeaderofdate.ToString());
                cmd.Parameters.AddWithValue("@validmonth", f);
                SqlDataAdapter da1986 = new SqlDataAdapter(cmd);
                DataSet tg1986 = new DataSet();
                da1986.Fill(tg1986);
                // When several rows match, the first row returned is used.
                if (tg1986 != null && tg1986.Tables[0].Rows.Count > 0)
                {
                    HttpContext.Session.SetString("XtokenSessionmastername", tg1986.Tables[0].Rows[0]["linktoken"].ToString());
                }
                else
                {
                    // The session is cleared so that a token from another patient is not sent. If
                    // the query throws before this point, the empty catch leaves the previous
                    // session value as it was.
                    HttpContext.Session.SetString("XtokenSessionmastername", "");
                }
            }
            catch
            {
            }
            string GetAccessResult_K11 = "";
            string RespResult_K11 = "";
            // Blocks the request thread until the HTTP call finishes. The sender turns most
            // failures into an "Error: ..." string instead of throwing.
            Task<string> generateCareContextTask_K11 = Task.Run(async () => await SendHttpRequestAsyncLinkContextenctPriscription(abhanumber11, abhaaddress));
            generateCareContextTask_K11.Wait();
            GetAccessResult_K11 = generateCareContextTask_K11.Result;
            // The sender returns the response status name, so a 202 reply gives "Accepted". A 200
            // reply gives "OK" and does not set the flag.
            if (GetAccessResult_K11.Contains("Accepted"))
            {
                linktokenvaluesfocontextsession = "Priscription Done";
            }
        }

        /// <summary>
        /// Sends a link-care-context request for the current patient record. It returns the HTTP
        /// status name on a 2xx reply, "" when no bearer token is held, or "Error: " plus the
        /// message when an exception is caught.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncLinkContextenctPriscription(string abhanumber11,string abhaaddress)
        {
            string responcontddd3321 = "";
                // Gets a fresh access token on every call. If the reply has no "accessToken", the
                // value already in Global.Sessionmastername is used below.
                Task<string> ts1 = Task.Run(async () => await GetAccessAsync());
                ts1.Wait();
                string GetAccessResult2s1 = ts1.Result;
                if (GetAccessResult2s1.Contains("accessToken"))
                {
                    // This parse sits outside the try, so a reply that contains "accessToken" but
                    // is not valid JSON faults the task, and the caller's Wait throws.
                    JObject extrect1s1 = JObject.Parse(GetAccessResult2s1);
                    string accessTokens1 = ((JValue)extrect1s1["accessToken"]).ToString();
                    Global.Sessionmastername = accessTokens1;
                    Sessiontokevalues = accessTokens1;
                    string expiresIns = ((JValue)extrect1s1["expiresIn"]).ToString();
                }
                try
                {
                    // Only an empty stored token skips the request, and then the method returns
                    // "".
                    if (Global.Sessionmastername != "")
                    {
                    Sessiontokevalues = Global.Sessionmastername;

                    Dictionary<string, string> dictRespOnlineLinking = new Dictionary<string, string>();
                    string rr887 = Global.finalabdpatientmasterid.ToString();
                    // The patient master id is used as the reference number for both the patient
                    // entry and its single care context.
                    string rr88732 = Global.finalabdpatientmasterid.ToString();
                    string ff0 = "OPD Prescription";
                    string dd0 = "Prescription";
                    using (HttpClient client = new HttpClient())
                        {
                            var request = new HttpRequestMessage(HttpMethod.Post, Global.linkcarecontextapiworkglobal);
                        request.Headers.Add("REQUEST-ID", System.Guid.NewGuid().ToString());
                        request.Headers.Add("TIMESTAMP", System.DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        request.Headers.Add("X-HIP-ID", Global.xhipmasteid.ToString());
                        // Sends the link token that the caller put in the session, or an empty
                        // header when there is none.
                        request.Headers.Add("X-LINK-TOKEN", HttpContext.Session.GetString("XtokenSessionmastername") ?? "");
                        request.Headers.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        request.Headers.Add("Authorization", "Bearer " + Sessiontokevalues);
                        // JsonConvert.ToString quotes and escapes the ABHA values. The reference
                        // number and display text are spliced in raw, so they must not contain
                        // quotes or backslashes.
                        var content = new StringContent("{\r\n    \"abhaNumber\": " + JsonConvert.ToString(abhanumber11) + ",\r\n    \"abhaAddress\": " + JsonConvert.ToString(abhaaddress) + ",\r\n    \"patient\": [\r\n        {\r\n            \"referenceNumber\": \"" + rr88732 + "\",\r\n            \"display\": \"" + ff0 + "\",\r\n            \"careContexts\": [\r\n                {\r\n                    \"referenceNumber\": \"" + rr88732 + "\",\r\n                    \"display\": \"" + ff0 + "\"\r\n                }\r\n            ],\r\n            \"hiType\": \"" + dd0 + "\",\r\n            \"count\": 1\r\n        }\r\n    ]\r\n}\r\n\r\n\r\n ", null, "application/json");
                            request.Content = content;
                        // This is a process-wide static setting, and it is set again before each
                        // send.
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                        var response = await client.SendAsync(request);
                        // Any non-2xx status throws here and becomes an "Error: ..." result in the
                        // catch.
                        response.EnsureSuccessStatusCode();
                        var responnseToken = await response.Content.ReadAsStringAsync();
                            responcontddd3321 = responnseToken.ToString();
                            // The response body is replaced by the status name, because callers
                            // only test for "Accepted".
                            responcontddd3321 = response.StatusCode.ToString();
                           
                        }
                    }
                }
                catch (Exception ex)
                {
                    return "Error: " + ex.Message;
                }
                return responcontddd3321;

        }

        [HttpGet]
        public JsonResult AutoCompletemedicineComplaint2(string prefix, string prefix1)
        {
            List<SelectListItem> customers2 = new List<SelectListItem>();
            string constr = _configuration.GetConnectionString("DatabaseConnection");

            using (SqlConnection con = new SqlConnection(constr))
            {
                string query12 = "";
              
                // DISTINCT covers both Feature_name and Status5, so one name can appear twice if
                // its Status5 values differ.
                query12 = "select distinct top 10 Feature_name,Status5 from medicinefeature_master where status='0' and Feature_name like @prefix + '%'";
              
                using (SqlCommand cmd = new SqlCommand(query12))
                {
                    cmd.Connection = con;
                    // A null prefix becomes "", and the LIKE then matches every active name, still
                    // capped at ten.
                    cmd.Parameters.AddWithValue("@prefix", prefix ?? "");
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            customers2.Add(new SelectListItem { Text = sdr["Feature_name"].ToString(), Value = sdr["Feature_name"].ToString() });
                        }
                    }
                    con.Close();
                }
            }
            // Reduces the items to plain Text/Value pairs so the JSON carries only those two
            // fields.
            var customers23 = customers2.Select(N => new { Text = N.Text, Value = N.Value }).ToList();
            return Json(customers23);
        }

        /// <summary>
        /// Requests a gateway access token from Global.SMSapiworkglobal. On success it returns the
        /// raw JSON body, on a non-success status it returns "", and on an exception it returns
        /// "Error: " plus the message. Callers detect success by searching the text for
        /// "accessToken".
        /// </summary>
        public async Task<string> GetAccessAsync()
        {
            var responcontddd = "";
            try
            {
                Dictionary<string, string> dictResp = new Dictionary<string, string>();
                string url = Global.SMSapiworkglobal;
                using (HttpClient client = new HttpClient())
                {
                    // The body carries client credentials and the grant type from
                    // Global.grantTypework.
                    var requestBodyObj = new
                    {
                        clientId = "YOUR_CLIENT_ID",
                        clientSecret = "YOUR_CLIENT_SECRET",
                        grantType = Global.grantTypework
                    };
                    var jsonString = JsonConvert.SerializeObject(requestBodyObj);
                    // Default headers are safe to add here because each call creates its own
                    // HttpClient.
                    client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                    client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                    client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                    var content = new StringContent(jsonString, Encoding.UTF8, "application/json");
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                    var response = await client.PostAsync(url, content);
                    // A failed status leaves responcontddd empty, so callers see "" rather than an
                    // error text.
                    if (response.IsSuccessStatusCode)
                    {
                        responcontddd = await response.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        dictResp.Add("Error Code:", response.StatusCode.ToString());
                        dictResp.Add("Erro: ", response.ReasonPhrase);
                    }
                    return responcontddd;
                }
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;
            }
        } 

        [HttpPost]
        public IActionResult LinkContextenct(string name, string email)
        {
            string aadhaarNo1 = name;
            string res = "0";
            SqlCommand cmd;
            string _connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection sqlCon = new SqlConnection(_connectionString);
            // Today's date as yyyy-MM-dd, the same way as in LinkContextenctPriscription.
            string f = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortTimeString()));
            try
            {
                // This cache lookup matches on the patient name instead of the ABHA number.
                string strr1986 = "select linktoken from a200abdmlinktoken where abhaaddress=@abhaaddress and namepatient=@namepatient and gendername=@gendername and years=@years and validmonth>=@validmonth";
                if (sqlCon.State == System.Data.ConnectionState.Closed)
                    sqlCon.Open();
                cmd = new SqlCommand(strr1986, sqlCon);
                cmd.Parameters.AddWithValue("@abhaaddress", abhaaddress.ToString());
                cmd.Parameters.AddWithValue("@namepatient", patientname.ToString());
                cmd.Parameters.AddWithValue("@gendername", gender.ToString());
                cmd.Parameters.AddWithValue("@years", yeaderofdate.ToString());
                cmd.Parameters.AddWithValue("@validmonth", f);
                SqlDataAdapter da1986 = new SqlDataAdapter(cmd);
                DataSet tg1986 = new DataSet();
                da1986.Fill(tg1986);
                if (tg1986 != null && tg1986.Tables[0].Rows.Count > 0)
                {
                    HttpContext.Session.SetString("XtokenSessionmastername", tg1986.Tables[0].Rows[0]["linktoken"].ToString());
                    // res becomes "1" only when a cached row is found. A failed query leaves it
                    // "0", so a new token is requested.
                    res = "1";
                }
            }
            catch
            {
            }
            string GetAccessResult_K11 = "";
            string RespResult_K11 = "";
            // A cached token skips all network calls.
            if (res == "1")
            {
                GetAccessResult_K11 = "Link Token Generated Successfully";
            }
            else
            {
                // aadhaarNo1 and the fixed string are passed in, but the request body is built
                // from class members.
                Task<string> generateCareContextTask_K11 = Task.Run(async () => await SendHttpRequestAsyncLinkContextenct(aadhaarNo1, "encryptiondsedd"));
                generateCareContextTask_K11.Wait();
                RespResult_K11 = generateCareContextTask_K11.Result;
                // Handles a JSON reply that carries txnId and message. The transaction id is kept
                // in the session under oldtxtidSessionmastername.
                if (RespResult_K11.Contains("txnId"))
                {
                    JObject o1_K11 = JObject.Parse(RespResult_K11);
                    string oldtxtid_K11 = ((JValue)o1_K11["txnId"]).ToString();
                    HttpContext.Session.SetString("oldtxtidSessionmastername", oldtxtid_K11);
                    GetAccessResult_K11 = ((JValue)o1_K11["message"]).ToString();
                    linktokenvaluesfocontextsession = "";
                }
                // "Accepted" means the token request took a 202. The token itself is then fetched
                // from the URL in Global.callbackurlstatic.
                if (RespResult_K11 == "Accepted")
                {
                    string GetAccessResult2_801k = "";
                    try
                    {
                        try
                        {
                            WebClient client904k = new WebClient();
                            string apiLink = Global.callbackurlstatic.ToString();
                            // A synchronous GET of whatever the callback URL currently serves.
                            GetAccessResult2_801k = client904k.DownloadString(apiLink);
                        }
                        catch
                        {
                            // A failed download gives this message, and it becomes the final
                            // response text.
                            GetAccessResult2_801k = "Link Token Not Generated";
                        }
                        try
                        {
                            // If the downloaded text has no linkToken, that raw text is returned
                            // to the client unchanged.
                            if (GetAccessResult2_801k.Contains("linkToken"))
                            {
                                JObject extrect6821k = JObject.Parse(GetAccessResult2_801k);
                                string linktoken = ((JValue)extrect6821k["linkToken"]).ToString();
                                HttpContext.Session.SetString("XtokenSessionmastername", linktoken ?? "");
                                GetAccessResult2_801k = "Link Token Generated Successfully";
                                try
                                {
                                    int validmonths = Global.validmonthlinktoken;
                                    // Sets the expiry to the date this many months from today, as
                                    // yyyy-MM-dd. With a setting of 6, lookups treat the row as
                                    // valid until six months from now.
                                    string validmonth = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.AddMonths(validmonths).ToShortDateString())).ToString();
                                    // Caches the new token under the same patient values that both
                                    // lookups match on.
                                    string strinsert = "insert into a200abdmlinktoken (linktoken,abhaaddress,abhanumber,validmonth,namepatient,gendername,years) values(@linktoken,@abhaaddress,@abhanumber,@validmonth,@namepatient,@gendername,@years)";
                                    cmd = new SqlCommand(strinsert, sqlCon);
                                    cmd.Parameters.AddWithValue("@linktoken", linktoken);
                                    cmd.Parameters.AddWithValue("@abhaaddress", abhaaddress.ToString());
                                    cmd.Parameters.AddWithValue("@abhanumber", abhanumber11.ToString());
                                    cmd.Parameters.AddWithValue("@validmonth", validmonth.ToString());
                                    cmd.Parameters.AddWithValue("@namepatient", patientname.ToString());
                                    cmd.Parameters.AddWithValue("@gendername", gender.ToString());
                                    cmd.Parameters.AddWithValue("@years", yeaderofdate.ToString());
                                    // The connection normally stays open from the lookup. It is
                                    // reopened only if the lookup failed before opening it.
                                    if (sqlCon.State == System.Data.ConnectionState.Closed)
                                        sqlCon.Open();
                                    cmd.ExecuteNonQuery();
                                }
                                catch
                                {
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    catch
                    {
                    }
                    // Overrides any txnId message with the outcome of the callback step.
                    GetAccessResult_K11 = GetAccessResult2_801k;
                }
            }
            // With no message from either branch, the raw sender result is returned, for example
            // "" or "Error: ...".
            if (GetAccessResult_K11.ToString() == "")
            {
                GetAccessResult_K11 = RespResult_K11.ToString();
            }
        
            return Content(GetAccessResult_K11.ToString());
        }

        /// <summary>
        /// Posts a link-token generation request for the current patient to
        /// Global.devlinktokengenerateapiworkglobal. It returns "Accepted" only on a 202 reply, ""
        /// on any other status or when no bearer token is held, and "Error: " plus the message on
        /// an exception.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncLinkContextenct(string aadhaarno,string encryptiondsedd)
        {   //for creating link token
            string responcontddd3321 = "";
                Task<string> ts1 = Task.Run(async () => await GetAccessAsync());
                ts1.Wait();
                string GetAccessResult2s1 = ts1.Result;
                if (GetAccessResult2s1.Contains("accessToken"))
                {
                    // Same token handling as in the prescription sender: a parse failure here is
                    // outside the try and faults the calling task.
                    JObject extrect1s1 = JObject.Parse(GetAccessResult2s1);
                    string accessTokens1 = ((JValue)extrect1s1["accessToken"]).ToString();
                    Global.Sessionmastername = accessTokens1;
                    Sessiontokevalues = accessTokens1;
                    string expiresIns = ((JValue)extrect1s1["expiresIn"]).ToString();
                }
                try
                {
                    if (Global.Sessionmastername != "")
                    {
                        string url = Global.devlinktokengenerateapiworkglobal;  
                        Sessiontokevalues = Global.Sessionmastername;
                        Dictionary<string, string> dictResp = new Dictionary<string, string>();
                        using (HttpClient client = new HttpClient())
                        {
                            // Built from class members: the ABHA number as id, the ABHA address as
                            // referenceNumber, the patient name as display, plus gender and year
                            // of birth.
                            var requestBodyObj = new
                            {
                                id = abhanumber11,
                                referenceNumber = abhaaddress.ToString(),
                                display = patientname,
                                gender = gender.ToString(),
                                yearOfBirth = yeaderofdate
                            };

                            var jsonString = JsonConvert.SerializeObject(requestBodyObj);
                            client.DefaultRequestHeaders.Add("X-HIP-ID", Global.xhipmasteid.ToString());
                            client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                            client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                            client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                            // On a shared DefaultRequestHeaders, the bearer token is taken from
                            // Sessiontokevalues, which was set from Global.Sessionmastername just
                            // above.
                            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Sessiontokevalues);

                            var content = new StringContent(jsonString, Encoding.UTF8, "application/json");
                            ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                            var respons = await client.PostAsync(url, content);
                            // Only 202 counts as success, and the caller compares the result to
                            // exactly "Accepted". A 200 reply returns "".
                            if (respons.StatusCode == HttpStatusCode.Accepted)
                            {
                                responcontddd3321 = await respons.Content.ReadAsStringAsync();
                                responcontddd3321 = respons.StatusCode.ToString();
                            }
                            else
                            {
                                dictResp.Add("Error Code:", respons.StatusCode.ToString());
                                dictResp.Add("Erro: ", respons.ReasonPhrase);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    return "Error: " + ex.Message;
                }
                return responcontddd3321;
        }

        [HttpPost]
        public IActionResult LinkContextenctPriscriptionondiscover(string name, string email)
        {
            string aadhaarNo1 = name;
            string GetAccessResult_K11 = "";
            string RespResult_K11 = "";
            // Blocks until the discover reply finishes. The two arguments are not used to build
            // the request.
            Task<string> generateCareContextTask_K11 = Task.Run(async () => await SendHttpRequestAsyncLinkContextenctPriscriptionondiscover(aadhaarNo1, "encryptiondsedd"));
            generateCareContextTask_K11.Wait();
            RespResult_K11 = generateCareContextTask_K11.Result;
            if (RespResult_K11.Contains("txnId"))
            {
                JObject o1_K11 = JObject.Parse(RespResult_K11);
                string oldtxtid_K11 = ((JValue)o1_K11["txnId"]).ToString();
                HttpContext.Session.SetString("oldtxtidSessionmastername", oldtxtid_K11);
                GetAccessResult_K11 = ((JValue)o1_K11["message"]).ToString();
                linktokenvaluesfocontextsession = "";
            }

            // Because the sender returns status names or error text, this usually returns that
            // text directly.
            if (GetAccessResult_K11.ToString() == "")
            {
                GetAccessResult_K11 = RespResult_K11.ToString();
            }
            return Content(GetAccessResult_K11.ToString());

        }
      
        /// <summary>
        /// Answers a discover request. It gets an access token, reads requestId and transactionId
        /// from the callback URL, and posts a care-context match to
        /// Global.devondiscoverapiworkglobal. It returns the status name on 2xx, "" with no bearer
        /// token, or "Error: ..." on an exception.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncLinkContextenctPriscriptionondiscover(string aadhaarno, string encryptiondsedd)
        {
            string responcontddd3323k = "";
            Task<string> ts1 = Task.Run(async () => await GetAccessAsync());
            ts1.Wait();
            string GetAccessResult2s1 = ts1.Result;
            if (GetAccessResult2s1.Contains("accessToken"))
            {
                JObject extrect1s1 = JObject.Parse(GetAccessResult2s1);
                string accessTokens1 = ((JValue)extrect1s1["accessToken"]).ToString();
                Global.Sessionmastername = accessTokens1;
                Sessiontokevalues = accessTokens1;
                string expiresIns = ((JValue)extrect1s1["expiresIn"]).ToString();
            }
            //********code for get request response
            string GetAccessResult2_801k = "";
            try
            {
                // The discover request's ids come from the text served at the callback URL. A
                // failed download leaves both ids empty.
                WebClient client904k = new WebClient();
                string apiLink = Global.callbackurlstatic.ToString();
                GetAccessResult2_801k = client904k.DownloadString(apiLink);
            }
            catch
            {
                GetAccessResult2_801k = "Link Token Not Generated";
            }
            //********code for get request response
            string requestId = "";
            string transactionId = "";            
            //********code for get request id & transition id
            try
            {
                // If the text has no requestId, both ids stay "" and are still sent in the body
                // below.
                if (GetAccessResult2_801k.Contains("requestId"))
                {
                    JObject extrect6821k = JObject.Parse(GetAccessResult2_801k);
                    requestId = ((JValue)extrect6821k["requestId"]).ToString();
                    JObject extrect68212k = JObject.Parse(GetAccessResult2_801k);
                    // Both ids are read from the same parsed object.
                    transactionId = ((JValue)extrect6821k["transactionId"]).ToString();
                    GetAccessResult2_801k = "Link Token Generated Successfully";
                }
            }
            catch
            {     
            }
            //********code for get request id & transition id
            try
            {
                if (Global.Sessionmastername != "")
                {
                    Sessiontokevalues = Global.Sessionmastername;

                    Dictionary<string, string> dictResp = new Dictionary<string, string>();
                    string url = Global.devlinkcarecontextapiworkglobal;
                    // The reference number, display text and hiType are fixed values, so every
                    // discover reply offers the same single care context.
                    string orderid = "78858";
                    string reqid = "78858";

                    string rr887 = "Final Record Last Evening";
                    string ff = "OPConsultation";
                    using (HttpClient client = new HttpClient())
                    {
                        // The post goes to the on-discover URL. The request carries no X-HIP-ID or
                        // X-LINK-TOKEN header.
                        var request = new HttpRequestMessage(HttpMethod.Post, Global.devondiscoverapiworkglobal);
                        request.Headers.Add("REQUEST-ID", System.Guid.NewGuid().ToString());
                        request.Headers.Add("TIMESTAMP", System.DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));                       
                        request.Headers.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        request.Headers.Add("Authorization", "Bearer " + Sessiontokevalues);

                        // Echoes transactionId and requestId so the reply can be matched to the
                        // discover request. The matchedBy value is the fixed "MR".
                        var content = new StringContent("{\r\n    \"transactionId\": \"" + transactionId + "\",\r\n    \"patient\": [\r\n        {\r\n            \"referenceNumber\": \"" + orderid + "\",\r\n            \"display\": \"" + rr887 + "\",\r\n            \"careContexts\": [\r\n                {\r\n                    \"referenceNumber\": \"" + orderid + "\",\r\n                    \"display\": \"" + rr887 + "\"\r\n                }\r\n            ],\r\n            \"hiType\": \"" + ff + "\",\r\n            \"count\": 1\r\n        }\r\n    ],\r\n    \"matchedBy\": [\r\n        \"MR\"\r\n    ],\r\n    \"response\": {\r\n        \"requestId\": \"" + requestId + "\"\r\n    }\r\n}", null, "application/json");

                        request.Content = content;
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

                        var response = await client.SendAsync(request);
                        // Any non-2xx status throws here and is returned as "Error: ..." text.
                        response.EnsureSuccessStatusCode();
                        var responnseToken = await response.Content.ReadAsStringAsync();
                        responcontddd3323k = responnseToken.ToString();
                        // Returns the status name instead of the body, as the other senders do.
                        responcontddd3323k = response.StatusCode.ToString();
                    }

                }
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;
            }

            return responcontddd3323k;
        
        }

        /// <summary>
        /// The class-level route prefixes the action below, giving the path
        /// callback_url/v3/hip/token/on-generate-token.
        /// </summary>
        [Route("callback_url/v3/hip/token")] 
        public class CallbackController : Controller
        {
            /// <summary>
            /// Clients come from the injected factory rather than being created per call.
            /// </summary>
            private readonly IHttpClientFactory _httpClientFactory;

            public CallbackController(IHttpClientFactory httpClientFactory)
            {
                _httpClientFactory = httpClientFactory;
            }

            [HttpPost("on-generate-token")]
            public async Task<IActionResult> OnGenerateTokenAsync([FromBody] TokenRequest tokenRequest)
            {
                // A missing body, or one that cannot be bound to TokenRequest, gets a 400 without
                // any relay call.
                if (tokenRequest == null)
                {
                    return BadRequest("Invalid token request.");
                }

                var client = _httpClientFactory.CreateClient();
                var sourceUrl = Global.opdwtokenrelayapiworkglobal;

                // Re-serializes the bound object with System.Text.Json, so only the TokenRequest
                // members that bind are forwarded.
                var jsonPayload = System.Text.Json.JsonSerializer.Serialize(tokenRequest);
                var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                try
                {
                    var response = await client.PostAsync(sourceUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        var responseData = await response.Content.ReadAsStringAsync();
                        // Returns 200 with the relay's response text.
                        return Ok(responseData);
                    }
                    else
                    {
                        // Passes the relay's failing status code through, with a fixed message
                        // instead of its body.
                        return StatusCode((int)response.StatusCode, "Failed to generate the token.");
                    }
                }
                catch (Exception e)
                {
                    // Network or send failures become a 500 that includes the exception message.
                    return StatusCode(500, "Internal server error: " + e.Message);
                }
            }
        }
    }
}
