/*
 * Links a patient's records to an external health gateway over HTTP and keeps link tokens in the
 * database and the session. LinkContextenct reuses a stored, unexpired link token when one matches
 * the patient; otherwise it asks the gateway for one, reads the token back from a callback URL,
 * puts it in the session and saves it with an end date. LinkContextenctPriscription loads the
 * stored token into the session and posts a prescription care context with it. Each gateway call
 * first fetches a bearer token through GetAccessAsync, shared through Global.Sessionmastername.
 * CallbackController relays token callbacks to another URL.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
    public partial class OPDPriscriptionController : Controller
    {
        /// <summary>
        /// Puts the patient's stored link token in the session, then sends one prescription care
        /// context to the gateway. The lookup uses the arguments together with the controller's
        /// gender and yeaderofdate fields, so those must already hold this patient's values. Only a
        /// 202 reply sets linktokenvaluesfocontextsession to "Priscription Done"; any other outcome
        /// leaves that field as it was.
        /// </summary>
        public void LinkContextenctPriscription(string abhanumber11,string abhaaddress)
        {
            string responsetokenstatus = "0";

            SqlCommand cmd3;
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection con = new SqlConnection(connectionString);
            string dateformatchane = "{0:yyyy-MM-dd}";
            DateTime currentDateTime = DateTime.Now;
            // ToShortTimeString gives only the time, and DateTime.Parse of a time alone fills in
            // today's date, so the yyyy-MM-dd format yields today's date. A call at 14:30 parses
            // to today at 14:30 and formats to today's date, so rows whose validmonth lies before
            // today are skipped.
            var currentDate = string.Format(dateformatchane, DateTime.Parse(currentDateTime.ToShortTimeString())).ToString();

            try
            {
                // A stored token must match on all five values; a row for the same ABHA number
                // with a different gender or birth year is not found.
                string query3 = "select linktoken from a200abdmlinktoken where abhaaddress=@abhaaddress and abhanumber=@abhanumber and gendername=@gendername and years=@years and validmonth>=@validmonth";
                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }
                cmd3 = new SqlCommand(query3, con);
                cmd3.Parameters.AddWithValue("@abhaaddress", abhaaddress.ToString());
                cmd3.Parameters.AddWithValue("@abhanumber", abhanumber11.ToString());
                cmd3.Parameters.AddWithValue("@gendername", gender.ToString());
                cmd3.Parameters.AddWithValue("@years", yeaderofdate.ToString());
                cmd3.Parameters.AddWithValue("@validmonth", currentDate);
                SqlDataAdapter da = new SqlDataAdapter(cmd3);
                DataSet ds = new DataSet();
                da.Fill(ds);
                // Only the first matching row is used. With no match, no link token is sent, so
                // a token that an earlier request of this user left in the session is not used
                // for this patient.
                if (ds != null && ds.Tables[0].Rows.Count != 0)
                {
                    HttpContext.Session.SetString("XtokenSessionmastername", ds.Tables[0].Rows[0]["linktoken"].ToString());
                }
                else
                {
                    HttpContext.Session.SetString("XtokenSessionmastername", "");
                }
            }
            catch
            {

            }
            string tokenbLinksstatus = "";
            string tokenbLinksstatustext = "";


            // Runs the gateway call on a pool thread and blocks this request until it ends.
            // Failures inside the helper's try come back as a string starting with "Error: ", not
            // as an exception.
            var SendHttpRequestAsynctaskresultacc = Task.Run(async () =>
            {
                var abhaVerifyResponse = await SendHttpRequestAsyncLinkContextenctPriscription(abhanumber11, abhaaddress);
                return abhaVerifyResponse;
            });
            SendHttpRequestAsynctaskresultacc.Wait();
            tokenbLinksstatus = SendHttpRequestAsynctaskresultacc.Result;


            // The helper returns the reply's status name, so "Accepted" means the gateway answered
            // 202. "OK" from a 200, an empty string or an error string leave the flag unchanged.
            if (tokenbLinksstatus.Contains("Accepted"))
            {
                linktokenvaluesfocontextsession = "Priscription Done";
            }
        }
        /// <summary>
        /// Gets a fresh gateway session, then registers one prescription care context for the
        /// patient. The link token for the X-LINK-TOKEN header is taken from the session.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncLinkContextenctPriscription(string abhanumber11,string abhaaddress)
        {
            string responcontddd = "";

            // Every call asks for a new access token. If the reply has no accessToken,
            // Global.Sessionmastername keeps the value it held before, and that older value is
            // used as the bearer token below.
            var accestoken = Task.Run(async () =>
            {
                var access = await GetAccessAsync();
                return access;
            });
            accestoken.Wait();
            var accestokenToday = accestoken.Result;

            if (accestokenToday.Contains("accessToken"))
            {
                JObject json = JObject.Parse(accestokenToday);
                string tokenshows = json["accessToken"].ToString();
                string expiresIn = json["expiresIn"].ToString();
                // Global.Sessionmastername is a static member, not session state, so the newest
                // token fetched by any request is the one later requests read.
                Global.Sessionmastername = tokenshows;
                Sessiontokevalues = tokenshows;
            }
            try
            {
                // With an empty shared token no request is sent and the method returns "", which
                // the caller treats as not accepted.
                if (Global.Sessionmastername != "")
                {
                    Sessiontokevalues = Global.Sessionmastername;
                    var dictResp = new Dictionary<string, string>();
                    var abdlkurl = Global.linkcarecontextapiworkglobal;
                    var aadhaarNo1 = Global.finalabdpatientmasterid.ToString();
                    var finalabdpatientmasterid = Global.finalabdpatientmasterid.ToString();
                    string referenceNumbervar = "OPD Prescription";
                    string hiTypevar = "Prescription";
                    // The body holds one patient entry with one care context. Both reference
                    // numbers come from Global.finalabdpatientmasterid, so that value must already
                    // identify this visit's record when the method runs.
                    string text = JsonConvert.SerializeObject(new
                    {
                        abhaNumber = abhanumber11,
                        abhaAddress = abhaaddress,
                        patient = new[]
                        {
                            new
                            {
                                referenceNumber = finalabdpatientmasterid,
                                display = referenceNumbervar,
                                careContexts = new[]
                                {
                                    new { referenceNumber = finalabdpatientmasterid, display = referenceNumbervar }
                                },
                                hiType = hiTypevar,
                                count = 1
                            }
                        }
                    });
                    using (var client = new HttpClient())
                    {
                        var request1 = new HttpRequestMessage(HttpMethod.Post, abdlkurl);



                        // REQUEST-ID is a new GUID for each call, and TIMESTAMP is the current UTC
                        // time with milliseconds and a trailing Z.
                        request1.Headers.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        request1.Headers.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        request1.Headers.Add("X-HIP-ID", Global.xhipmasteid.ToString());
                        // If the lookup above found nothing, this is empty.
                        request1.Headers.Add("X-LINK-TOKEN", HttpContext.Session.GetString("XtokenSessionmastername") ?? "");
                        request1.Headers.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        request1.Headers.Add("Authorization", "Bearer " + Sessiontokevalues);
                        var content = new StringContent(text, null, "application/json");
                        request1.Content = content;
                        // ServicePointManager.SecurityProtocol is a static, process-wide setting,
                        // so this assignment applies to the whole process and not just this
                        // request.
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                        var response = await client.SendAsync(request1);
                        // A non-2xx reply throws here, and the catch below turns it into an
                        // "Error: ..." string.
                        response.EnsureSuccessStatusCode();
                        var content1 = await response.Content.ReadAsStringAsync();
                        responcontddd = content1;
                        // The body read above is replaced by the status name, so callers see
                        // "Accepted" or "OK" rather than the gateway's JSON.
                        responcontddd = response.StatusCode.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;
            }
            return responcontddd;
        }
        [HttpGet]
        public JsonResult AutoCompletemedicineComplaint2(string prefix, string prefix1)
        {
            List<SelectListItem> labelList = new List<SelectListItem>();
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");

            using (SqlConnection con = new SqlConnection(connectionString))
            {
                string query = "";
                query = "select distinct top 10 Feature_name,Status5 from medicinefeature_master where status='0' and Feature_name like @prefix";
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = con;
                    cmd.Parameters.AddWithValue("@prefix", prefix + "%");
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            // Text and Value both carry the name, so the value the client picks is
                            // the name itself.
                            labelList.Add(new SelectListItem { Text = sdr["Feature_name"].ToString(), Value = sdr["Feature_name"].ToString() });
                        }
                    }
                    con.Close();
                }
            }


            var content = labelList.Select(N => new { Text = N.Text, Value = N.Value }).ToList();
            return Json(content);
        }


        /// <summary>
        /// Posts the client credentials and Global.grantTypework to Global.SMSapiworkglobal and
        /// returns the raw reply body, which callers search for "accessToken". A non-success status
        /// returns "" and an exception returns "Error: " plus its message, and neither of those
        /// contains accessToken.
        /// </summary>
        public async Task<string> GetAccessAsync()
        {
            var string1 = "YOUR_CLIENT_ID";
            var string2 = "YOUR_CLIENT_SECRET";
            string responcontddd = "";
            try
            {
                var dictResp = new Dictionary<string, string>();
                var SMSapiwork = Global.SMSapiworkglobal;
                using (var client = new HttpClient())
                {
                    var requestData = new { clientId = string1, clientSecret = string2, grantType = Global.grantTypework };
                    var requestDataJointoekn = JsonConvert.SerializeObject(requestData);
                    var url = new Uri($"{SMSapiwork}");
                    // These headers are defaults on a client created for this one call, so they go
                    // out only with this single POST.
                    client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                    client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                    client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                    var content = new StringContent(requestDataJointoekn, Encoding.UTF8, "application/json");

                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    var response = await client.PostAsync(url, content);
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
        /// <summary>
        /// Makes sure a valid link token exists for the patient in the controller's abhaaddress,
        /// patientname, gender and yeaderofdate fields, and returns a status text. A stored,
        /// unexpired token is reused with no gateway call. Otherwise the gateway is asked to
        /// generate a token, and on a 202 the token is read from the callback URL, kept in the
        /// session and saved.
        /// </summary>
        [HttpPost]
        public IActionResult LinkContextenct(string name, string email)
        {
            string aadhaarNo1 = name;
            string responsetokenstatus = "0";

            SqlCommand cmd3;
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection con = new SqlConnection(connectionString);
            string dateformatchane = "{0:yyyy-MM-dd}";
            DateTime currentDateTime = DateTime.Now;
            var currentDate = string.Format(dateformatchane, DateTime.Parse(currentDateTime.ToShortTimeString())).ToString();
            
          
            // If the query throws, responsetokenstatus stays "0", so a database failure leads to a
            // new token request rather than an error.
            try
            {
                // This lookup matches on namepatient, while LinkContextenctPriscription matches on
                // abhanumber. The insert below writes both columns, so one saved row serves both
                // lookups.
                string query3 = "select linktoken from a200abdmlinktoken where abhaaddress=@abhaaddress and namepatient=@namepatient and gendername=@gendername and years=@years and validmonth>=@validmonth";
                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }
                cmd3 = new SqlCommand(query3, con);
                cmd3.Parameters.AddWithValue("@abhaaddress", abhaaddress.ToString());
                cmd3.Parameters.AddWithValue("@namepatient", patientname.ToString());
                cmd3.Parameters.AddWithValue("@gendername", gender.ToString());
                cmd3.Parameters.AddWithValue("@years", yeaderofdate.ToString());
                cmd3.Parameters.AddWithValue("@validmonth", currentDate);
                SqlDataAdapter da = new SqlDataAdapter(cmd3);
                DataSet ds = new DataSet();
                da.Fill(ds);
                if (ds == null || ds.Tables[0].Rows.Count == 0)
                {
                    responsetokenstatus = "0";
                }
                else
                {
                    // A match puts the stored token in the session right away, so a later
                    // prescription link in this session can send it.
                    HttpContext.Session.SetString("XtokenSessionmastername", ds.Tables[0].Rows[0]["linktoken"].ToString());
                    responsetokenstatus = "1";
                }
            }
            catch
            {

            }
            string tokenbLinksstatus = "";
            string tokenbLinksstatustext = "";
            // A found token ends the flow here with a fixed success message.
            if (responsetokenstatus == "1")
            {
                tokenbLinksstatustext = "Link Token Generated Successfully";
            }
            else
            {
                var SendHttpRequestAsynctaskresultacc = Task.Run(async () =>
                {
                    var abhaVerifyResponse = await SendHttpRequestAsyncLinkContextenct(aadhaarNo1, "encryptiondsedd");
                    return abhaVerifyResponse;
                });
                SendHttpRequestAsynctaskresultacc.Wait();
                tokenbLinksstatus = SendHttpRequestAsynctaskresultacc.Result;
                // A txnId in the reply marks a pending transaction. It is kept in the session and the
                // context-session flag is cleared.
                if (tokenbLinksstatus.Contains("txnId"))
                {
                    JObject jsson = JObject.Parse(tokenbLinksstatus);
                    string strtxid = jsson["txnId"].ToString();
                    HttpContext.Session.SetString("oldtxtidSessionmastername", strtxid);
                    tokenbLinksstatustext = jsson["message"].ToString();
                    linktokenvaluesfocontextsession = "";
                }



                // Exact equality with "Accepted" means only a 202 from the generate call goes on
                // to fetch the token. An empty or error result skips to the fallback at the end.
                if (tokenbLinksstatus == "Accepted")// this is done with the help of Link_Token call back api 
                {
                    string checkignvalid = "";

                    try
                    {
                        try
                        {
                            // The callback URL is read with a blocking GET. Any failure, such as a
                            // network error or a non-success reply, makes WebClient throw, and the
                            // text becomes "Link Token Not Generated", which the caller then sees.
                            WebClient webClient = new WebClient();
                            string url = Global.callbackurlstatic.ToString();
                            checkignvalid = webClient.DownloadString(url);
                        }
                        catch
                        {
                            checkignvalid = "Link Token Not Generated";
                        }



                        try
                        {
                            // The text is parsed only when it contains linkToken; otherwise the
                            // downloaded text is returned to the caller unchanged.
                            if (checkignvalid.Contains("linkToken"))
                            {
                                JObject json = JObject.Parse(checkignvalid);
                                string tokenshows = json["linkToken"].ToString();
                                HttpContext.Session.SetString("XtokenSessionmastername", tokenshows ?? "");
                                checkignvalid = "Link Token Generated Successfully";

                                try
                                {
                                    // The saved row's validmonth is today plus
                                    // Global.validmonthlinktoken months, written as yyyy-MM-dd.
                                    // With a value of 6, a token saved today is found by the
                                    // lookups up to and including the same day six months later,
                                    // because they test validmonth >= today. AddMonths clamps the
                                    // day, so the 31st plus one month lands on the last day of a
                                    // shorter month.
                                    var monthtovalid = Global.validmonthlinktoken;
                                    currentDateTime = DateTime.Now;
                                    currentDateTime = currentDateTime.AddMonths(monthtovalid);
                                    string validmonthdate = string.Format(dateformatchane, DateTime.Parse(currentDateTime.ToShortDateString())).ToString();
                                    // If the insert throws, the token is still in the session and
                                    // the caller still sees success. No row is saved, though, so
                                    // the next call asks the gateway again.
                                    string query3 = "insert into a200abdmlinktoken (linktoken,abhaaddress,abhanumber,validmonth,namepatient,gendername,years) values(@linktoken,@abhaaddress,@abhanumber,@validmonth,@namepatient,@gendername,@years)";
                                    cmd3 = new SqlCommand(query3, con);
                                    cmd3.Parameters.AddWithValue("@linktoken", tokenshows);
                                    cmd3.Parameters.AddWithValue("@abhaaddress", abhaaddress.ToString());
                                    cmd3.Parameters.AddWithValue("@abhanumber", abhanumber11.ToString());
                                    cmd3.Parameters.AddWithValue("@validmonth", validmonthdate.ToString());
                                    cmd3.Parameters.AddWithValue("@namepatient", patientname.ToString());
                                    cmd3.Parameters.AddWithValue("@gendername", gender.ToString());
                                    cmd3.Parameters.AddWithValue("@years", yeaderofdate.ToString());
                                    if (con.State == ConnectionState.Closed)
                                    {
                                        con.Open();
                                    }
                                    cmd3.ExecuteNonQuery();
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
                    // The caller gets the success text, the failure text or the raw callback text.
                    tokenbLinksstatustext = checkignvalid;
                }
            }
            // When no message was set, the raw helper result is returned: "" for a non-202 reply
            // or "Error: ..." for an exception.
            if (tokenbLinksstatustext.ToString() == "")
            {
                tokenbLinksstatustext = tokenbLinksstatus.ToString();
            }
            return Content(tokenbLinksstatustext.ToString());
        }
        /// <summary>
        /// Fetches an access token, then posts the ABHA number, address, name, gender and birth
        /// year from the controller's fields to Global.devlinktokengenerateapiworkglobal. It
        /// returns "Accepted" only for a 202. Any other status returns "", and an exception returns
        /// "Error: " plus its message.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncLinkContextenct(string aadhaarno, string encryptiondsedd)
        {
            string responcontddd = "";
            var accestoken = Task.Run(async () =>
            {
                var access = await GetAccessAsync();
                return access;
            });
            accestoken.Wait();
            var accestokenToday = accestoken.Result;

            // As in the prescription helper, a failed token fetch leaves the shared
            // Global.Sessionmastername unchanged, and that value is still sent.
            if (accestokenToday.Contains("accessToken"))
            {
                JObject json = JObject.Parse(accestokenToday);
                string tokenshows = json["accessToken"].ToString();
                string expiresIn = json["expiresIn"].ToString();
                Global.Sessionmastername = tokenshows;
                Sessiontokevalues = tokenshows;
            }
            try
            {
                if (Global.Sessionmastername != "")
                {
                    Sessiontokevalues = Global.Sessionmastername;
                    var dictResp = new Dictionary<string, string>();
                    var abdlkurl = Global.devlinktokengenerateapiworkglobal;
                    using (var client = new HttpClient())
                    {
                       
                        var requestDataJointoekn = JsonConvert.SerializeObject(new { abhaNumber = abhanumber11, abhaAddress = abhaaddress.ToString(), name = patientname, gender = gender.ToString(), yearOfBirth = yeaderofdate });
                        client.DefaultRequestHeaders.Add("X-HIP-ID", Global.xhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);

                        var content = new StringContent(requestDataJointoekn, Encoding.UTF8, "application/json");
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        var respons = await client.PostAsync(abdlkurl, content);
                        // Only a 202 counts. Even a 200 reply yields an empty string, which
                        // LinkContextenct treats as not accepted.
                        if (respons.StatusCode == HttpStatusCode.Accepted)
                        {
                            responcontddd = await respons.Content.ReadAsStringAsync();

                            responcontddd = respons.StatusCode.ToString();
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
            return responcontddd;
        }
        /// <summary>
        /// Sends the discovery reply and returns the gateway's message when the result carries a
        /// txnId; otherwise it returns the raw helper result. A txnId is kept in the session under
        /// oldtxtidSessionmastername, and linktokenvaluesfocontextsession is cleared.
        /// </summary>
        [HttpPost]
        public IActionResult LinkContextenctPriscriptionondiscover(string name, string email)
        {
            string aadhaarNo1 = name;
            string responcontddd1 = "";
            string tokenbLinksstatus = "";

            var SendHttpRequestAsynctaskresultacc = Task.Run(async () =>
            {
                var abhaVerifyResponse = await SendHttpRequestAsyncLinkContextenctPriscriptionondiscover(aadhaarNo1, "encryptiondsedd");
                return abhaVerifyResponse;
            });
            SendHttpRequestAsynctaskresultacc.Wait();
            tokenbLinksstatus = SendHttpRequestAsynctaskresultacc.Result;
            if (tokenbLinksstatus.Contains("txnId"))
            {
                JObject jsson = JObject.Parse(tokenbLinksstatus);
                string strtxid = jsson["txnId"].ToString();
                HttpContext.Session.SetString("oldtxtidSessionmastername", strtxid);
                responcontddd1 = jsson["message"].ToString();
                linktokenvaluesfocontextsession = "";
            }

            if (responcontddd1.ToString() == "")
            {
                responcontddd1 = tokenbLinksstatus.ToString();
            }
            return Content(responcontddd1.ToString());
        }
        /// <summary>
        /// Fetches an access token, reads requestId and transactionId from the callback URL and
        /// posts a discovery reply to Global.devondiscoverapiworkglobal. It returns the status name
        /// on a 2xx reply, "" when the shared token is empty, or "Error: " plus a message on
        /// failure.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncLinkContextenctPriscriptionondiscover(string aadhaarno, string encryptiondsedd)
        {
            string responcontddd = "";
            var accestoken = Task.Run(async () =>
            {
                var access = await GetAccessAsync();
                return access;
            });
            accestoken.Wait();
            var accestokenToday = accestoken.Result;

            if (accestokenToday.Contains("accessToken"))
            {
                JObject json = JObject.Parse(accestokenToday);
                string tokenshows = json["accessToken"].ToString();
                string expiresIn = json["expiresIn"].ToString();
                Global.Sessionmastername = tokenshows;
                Sessiontokevalues = tokenshows;
            }
            // The callback text supplies the request and transaction that this reply answers. If
            // it cannot be read or lacks requestId, both values stay empty and the reply is still
            // sent with them empty. If requestId is present but transactionId is missing, the
            // catch below is reached with requestid already set.
            string checkignvalidold = "";
            try
            {
                WebClient webClient = new WebClient();
                string url = Global.callbackurlstatic.ToString();
                checkignvalidold = webClient.DownloadString(url);
            }
            catch
            {
                checkignvalidold = "Link Token Not Generated";
            }
            string requestid = "";
            string transactionId = "";
            try
            {
                if (checkignvalidold.Contains("requestId"))
                {
                    JObject json = JObject.Parse(checkignvalidold);
                    requestid = json["requestId"].ToString();

                    JObject json1 = JObject.Parse(checkignvalidold);
                    transactionId = json1["transactionId"].ToString();
                    checkignvalidold = "Link Token Generated Successfully";
                }
            }
            catch
            {

            }
            try
            {
                if (Global.Sessionmastername != "")
                {
                    Sessiontokevalues = Global.Sessionmastername;
                    var dictResp = new Dictionary<string, string>();
                    var abdlkurl = Global.devlinkcarecontextapiworkglobal;
                    // The reference numbers and display text are fixed here, so every reply offers
                    // the same single OPConsultation care context, whatever the patient.
                    var finalabdpatientmasterid = "78858";
                    var aadhaarNo1 = "78858";
                    string patientdetails = "Final Record Last Evening";
                    string hiTypes = "OPConsultation";
                    string concatTxt = JsonConvert.SerializeObject(new
                    {
                        transactionId = transactionId,
                        patient = new[]
                        {
                            new
                            {
                                referenceNumber = aadhaarNo1,
                                display = patientdetails,
                                careContexts = new[]
                                {
                                    new { referenceNumber = aadhaarNo1, display = patientdetails }
                                },
                                hiType = hiTypes,
                                count = 1
                            }
                        },
                        matchedBy = new[] { "MR" },
                        response = new { requestId = requestid }
                    });
                    using (var client = new HttpClient())
                    {
                        // Sent with the bearer token and X-CM-ID, but with no X-HIP-ID or
                        // X-LINK-TOKEN header.
                        var request1 = new HttpRequestMessage(HttpMethod.Post, Global.devondiscoverapiworkglobal);
                        request1.Headers.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        request1.Headers.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        request1.Headers.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        request1.Headers.Add("Authorization", "Bearer " + Sessiontokevalues);
                        var content = new StringContent(concatTxt, null, "application/json");
                        request1.Content = content;
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        var response = await client.SendAsync(request1);
                        response.EnsureSuccessStatusCode();
                        var content1 = await response.Content.ReadAsStringAsync();
                        responcontddd = content1;
                        responcontddd = response.StatusCode.ToString();
                    }

                }
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;
            }
            return responcontddd;
        }


        /// <summary>
        /// Carries a concept identifier and its term as two string properties.
        /// </summary>
        public class ConceptItem
        {
            public string conceptId { get; set; }
            public string term { get; set; }
        }
    }

        /// <summary>
        /// The class route and the action route combine, so the action below answers POST
        /// callback_url/v3/hip/token/on-generate-token.
        /// </summary>
        [Route("callback_url/v3/hip/token")]
        public class CallbackController : Controller
        {
            /// <summary>
            /// Supplied through dependency injection; each relay takes its HttpClient from this
            /// factory.
            /// </summary>
            private readonly IHttpClientFactory _httpClientFactory;

            public CallbackController(IHttpClientFactory httpClientFactory)
            {
                _httpClientFactory = httpClientFactory;
            }
            [HttpPost("on-generate-token")]
            public async Task<IActionResult> OnGenerateTokenAsync([FromBody] TokenRequest tokenRequest)
            {
                // A missing or unbindable JSON body arrives as null and gets a 400 before anything
                // is relayed.
                if (tokenRequest == null)
                {
                    return BadRequest("Invalid token request.");
                }
                var client = _httpClientFactory.CreateClient();
                var url = Global.opdtokenrelayapiworkglobal;
                // The bound object is serialized again with System.Text.Json, so the relay
                // receives TokenRequest's serialized form rather than the caller's original text.
                var jsonContent = System.Text.Json.JsonSerializer.Serialize(tokenRequest);
                var httpContent = new StringContent(jsonContent, System.Text.Encoding.UTF8, "application/json");
                try
                {
                    var response = await client.PostAsync(url, httpContent);
                    // A success status passes the relay's body back with 200. A failure keeps the
                    // relay's status code but replaces its body with a fixed message. An
                    // exception, such as an unreachable URL, becomes a 500 carrying the exception
                    // message.
                    if (response.IsSuccessStatusCode)
                    {
                        var responseContent = await response.Content.ReadAsStringAsync();
                        return Ok(responseContent);
                    }
                    else
                    {
                        return StatusCode((int)response.StatusCode, "Failed to generate the token.");
                    }
                }
                catch (Exception ex)
                {
                    return StatusCode(500, "Internal server error: " + ex.Message);
                }
            }
        }
}
