/*
 * Builds and sends consent requests to a consent manager's HTTP APIs, then matches the
 * asynchronous callback and records the outcome in SQL Server tables. sendrequestPatientname is
 * the entry point: it turns form date and time parts into timestamps and calls
 * Sendrequedstdetaisldwoerkdidkd, which posts the consent request and stores its REQUEST-ID in
 * finalrequestdetailsforpatient and its outcome in errorabdmworkding. It then polls the Callbacks
 * table for a row carrying that request id and checks the consent status through
 * Sendrequedstdetaisldwoerkdidkdsecondapirecord. On an "Accepted" result it writes one master row
 * and one detail row per health-information type. The methods share the bearer token through
 * Global.Sessionmastername and Sessiontokevalues, and they also read values from the HTTP session
 * and Global. GetPatientInfo and SendCallback stand apart, reading patient fields from session
 * JSON and posting a fixed test payload.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebApplication1.Models;
namespace WebApplication1.Controllers
{
    public partial class ABDMM3Controller : Controller
    {
        /// <summary>
        /// Posts an OTP login body for an ABHA address and returns the raw response body on
        /// success. It returns an empty string when Global.Sessionmastername is empty or the status
        /// is non-success, and "Error: " plus the message if anything throws. Callers therefore
        /// cannot tell a non-success reply from the no-token case.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncverifyverifyverifyadharcardrequestOTPVarifysecondfirastdetailsd(string aadhaarno, string encryptiondsedd)
        {
            string responcontddd = "";
            try
            {



                // An empty global token skips the whole call, and responcontddd stays "".
                if (Global.Sessionmastername != "")
                {
                    var ipaddress = Global.publicipaddress;
                    var aadhaarNo = aadhaarno.ToString();
                    Sessiontokevalues = Global.Sessionmastername;
                    // The value that Valnelor returns for the number and public IP is sent below
                    // as otpValue.
                    var cms_Id = Valnelor(aadhaarNo, ipaddress);
                    var dictResp = new Dictionary<string, string>();
                    var url = Global.verifyabhaaddressverifyusingaadharcardnootpapi;
                    using (var client = new HttpClient())
                    {


                        // txnId comes from the "oldtxtidSessionmastername" session key, so an
                        // earlier step must have stored the OTP transaction id there, or an empty
                        // txnId is sent.
                        string jsonContent = JsonConvert.SerializeObject(new
                        {
                            scope = new string[] { "abha-address-login", "mobile-verify" },
                            authData = new
                            {
                                authMethods = new string[] { "otp" },
                                otp = new
                                {
                                    txnId = (HttpContext.Session.GetString("oldtxtidSessionmastername") ?? ""),
                                    otpValue = cms_Id.ToString()
                                }
                            }
                        });
                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        // The timestamp is UTC with millisecond precision, for example
                        // 10:30:05.123 becomes "...T10:30:05.123Z".
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        // The bearer token is the global token copied into Sessiontokevalues
                        // above.
                        client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Sessiontokevalues);

                        var content = new StringContent(jsonContent, System.Text.Encoding.UTF8, "application/json");

                        // This sets a process-wide static, not a per-client setting, so it affects
                        // every later ServicePointManager-based connection in the process.
                        System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                        var httpResponseMessage = await client.PostAsync(url, content);
                        // On failure the status and reason are collected in a local dictionary
                        // that is never returned, so the caller only sees the empty string.
                        if (httpResponseMessage.IsSuccessStatusCode)
                        {
                            responcontddd = await httpResponseMessage.Content.ReadAsStringAsync();
                        }
                        else
                        {
                            dictResp.Add("Error Code:", httpResponseMessage.StatusCode.ToString());
                            dictResp.Add("Erro: ", httpResponseMessage.ReasonPhrase);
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
        /// Returns name, ABHA number and ABHA address for the patient whose search result JSON is
        /// stored in the session under "finalrecordvaluetakeintextbox". The patientId argument does
        /// not influence the lookup.
        /// </summary>
        public JsonResult GetPatientInfo(int patientId)
        {
            var fialselelctvalues = HttpContext.Session.GetString("finalrecordvaluetakeintextbox") ?? "";
            string aadhaarNumber = "";
            string abhaAddress = "";
            string fullName = "";
            string Gender = "";
            string Dob = "";
            try
            {
                // The raw text is checked for "accounts" before "users", so text containing both
                // words takes the accounts branch.
                if (fialselelctvalues.Contains("accounts"))
                {
                    var jsonObj = JObject.Parse(fialselelctvalues);
                    string usersData = jsonObj["accounts"].ToString();
                    // Only the first account is used, and this branch reads PreferredAbhaAddress
                    // and Name, whereas the users branch reads abhaAddress and fullName from the
                    // same Priscription model.
                    var summarizList = JsonConvert.DeserializeObject<List<Priscription>>(usersData);
                    if (summarizList != null && summarizList.Count > 0)
                    {
                        var user = summarizList[0];
                        aadhaarNumber = user.ABHANumber;
                        abhaAddress = user.PreferredAbhaAddress;
                        fullName = user.Name;
                        Gender = user.Gender;
                        Dob = user.Dob;
                    }

                }
                else if (fialselelctvalues.Contains("users"))
                {
                    var jsonObj = JObject.Parse(fialselelctvalues);
                    string usersData = jsonObj["users"].ToString();
                    var summarizList = JsonConvert.DeserializeObject<List<Priscription>>(usersData);
                    if(summarizList!=null && summarizList.Count>0)
                    {
                        var user = summarizList[0];
                        aadhaarNumber = user.ABHANumber;
                        abhaAddress = user.abhaAddress;
                        fullName= user.fullName;
                        Gender = user.Gender;
                        Dob = user.Dob;
                    }
                    
                }
            }
            catch { }


            return Json(new
            {
                success = true,
                name = fullName,
                aadhaar = aadhaarNumber,
                abha = abhaAddress
            });
        }

        /// <summary>
        /// Posts a fixed sample JSON event to the configured callback test URL and echoes the HTTP
        /// status and response body back as plain text.
        /// </summary>
        public async Task<ActionResult> SendCallback()
        {
            string json = @"{
            ""event_type"": ""test_event"",
            ""timestamp"": ""2025-05-30T13:09:17"",
            ""data"": {""message"": ""Hello from callback!""}
        }";

            // Certificates are accepted when there are no policy errors, or when the request URI
            // is a loopback address regardless of any errors.
            var handler = new HttpClientHandler
            {
                ServerCertificateCustomValidationCallback = (HttpRequestMessage message, System.Security.Cryptography.X509Certificates.X509Certificate2 cert, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors) => { return errors == System.Net.Security.SslPolicyErrors.None || (message.RequestUri != null && message.RequestUri.IsLoopback); }
            };
            using (var client = new HttpClient(handler))
            {
                client.DefaultRequestHeaders.UserAgent.ParseAdd("TestAgent");
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

                var response = await client.PostAsync(Global.callbacktestapiworkglobal, content);
                var result = await response.Content.ReadAsStringAsync();

                // For example, a 200 reply with body "ok" yields "Status: OK, Response: ok".
                return Content($"Status: {response.StatusCode}, Response: {result}");
            }
        }

        /// <summary>
        /// Form action that creates a consent request. name/email, name1/email1 and name2/email2
        /// are the date and time parts of the from, to and expiry timestamps. filaceckeckd is a
        /// comma-separated list of health-information types, and typeofconsee is the purpose label.
        /// It returns plain text: a success message, an error string, or "Request Not Send
        /// Successfully".
        /// </summary>
        [HttpPost]
        public IActionResult sendrequestPatientname(string abhaaddress, string name, string email, string name1, string email1, string name2, string email2, string namefirst, string filaceckeckd, string typeofconsee)
        {
            // The form supplies only the part before the suffix, so "someone" becomes
            // "someone@abdm" and is sent as the patient id.
            abhaaddress = abhaaddress + "@abdm";
            // The from-date string doubles as the first helper argument. A null value skips the
            // request entirely, because of the check further down.
            string aadhaarNo1 = name;

            // Today's date at midnight, formatted as yyyy-MM-dd and stored as finaltoday on the
            // inserted rows.
            var dates = DateTime.Parse(DateTime.Now.ToShortDateString());

            string todate = string.Format("{0:yyyy-MM-dd}", dates).ToString();

            string orignaltimerecordview = name + "T" + email;

            // Date and time are joined with "T" and parsed with the current culture. Unparseable
            // input throws out of the action, since this line is outside any try.
            var updatedTime = Convert.ToDateTime(orignaltimerecordview);

            string fromdatedkd = "";
            try
            {
                // The literal Z is appended to local wall-clock time without conversion, so
                // "T10:30" becomes "T10:30:00.000Z". The helper later shifts this value by its own
                // fixed offset.
                fromdatedkd = string.Format("{0:yyyy-MM-ddTHH:mm:ss.fffZ}", DateTime.Parse(updatedTime.ToString())).ToString();
            }
            catch
            {

            }

            try
            {
                if (fromdatedkd == "")
                {
                    DateTime dateTime = DateTime.SpecifyKind(updatedTime, DateTimeKind.Utc);
                }
            }
            catch
            {

            }

            string orignaltimerecordview1 = name1 + "T" + email1;

            // Unlike the from date, the to and expiry conversions are not wrapped in try, so bad
            // input there throws.
            var updatedTime1 = Convert.ToDateTime(orignaltimerecordview1);

            string toddatedkd = string.Format("{0:yyyy-MM-ddTHH:mm:ss.fffZ}", DateTime.Parse(updatedTime1.ToString())).ToString();
            string orignaltimerecordview2 = name2 + "T" + email2;

            var updatedTime2 = Convert.ToDateTime(orignaltimerecordview2);

            string expisredate = string.Format("{0:yyyy-MM-ddTHH:mm:ss.fffZ}", DateTime.Parse(updatedTime2.ToString())).ToString();

            // The same comma-separated type list is sent as hiTypes, stored whole on the master
            // row, and split into one detail row per type.
            string fialselelctvalues = filaceckeckd.ToString();
            string valuesfornowd = "N";
            var _connectionson = _configuration.GetConnectionString("DatabaseConnection");

            // The connection is opened lazily before each command that needs it, and it stays open
            // for the rest of the action.
            using (SqlConnection conn = new SqlConnection(_connectionson))
            {
               


            int ij = 0;

            // Clears a shared static, visible to every request in the process.
            Global.Publicconsentmasteid = "";

            string fromdate = "";

            string linktokenvalues = "";

            string stausforreq = "";
            // Reset so the "Belderen" test below reflects only the helper call about to run.
            errorabdmworkding = "";
            if (aadhaarNo1 != null)
            {


                try
                {
                    // Runs the consent POST on the thread pool and blocks until it finishes. The
                    // helper returns "" normally or "Error: ..." on an exception, and it reports
                    // success separately by setting errorabdmworkding to "Belderen".
                    Task<string> responsecomd = Task.Run(async () =>
                        await Sendrequedstdetaisldwoerkdidkd(aadhaarNo1, abhaaddress, expisredate, fromdatedkd, toddatedkd, fialselelctvalues, typeofconsee));
                     responsecomd.Wait();
                    var result = responsecomd.Result; // No deadlock now
                    fromdate = result.ToString();
                }
                catch
                {

                }

                // Success path: poll the Callbacks table, up to 10000 passes with no delay between
                // them, for an unprocessed callback carrying this request's REQUEST-ID.
                if (errorabdmworkding == "Belderen")
                {
                    string belderen = "";
                    string conseedndid = "";
                    for (int ij1 = 0; ij1 < 10000; ij1++)
                    {
                        try
                        {

                            // Only rows with status '0' are considered, newest first, so a
                            // callback already marked '1' is never matched twice.
                            var selecd = "SELECT id, EventData, ReceivedAt " +
                                                                "FROM Callbacks WHERE status = '0' AND EventData LIKE @requestpattern ORDER BY id DESC";
                            if (conn.State == ConnectionState.Closed)
                            {
                                conn.Open();
                            }
                            using SqlCommand cmd = new SqlCommand(selecd, conn);
                            // finalrequestdetailsforpatient was set by the helper just before its
                            // POST. The pattern matches EventData containing "requestId":"<that
                            // guid>" followed by anything.
                            cmd.Parameters.AddWithValue("@requestpattern", "%\"requestId\":\"" + finalrequestdetailsforpatient + "%");
                             SqlDataAdapter da = new SqlDataAdapter(cmd);
                            System.Data.DataSet ds = new System.Data.DataSet();
                            da.Fill(ds);
                            string counterd = "";
                            if (ds != null)
                            {
                                if (ds.Tables[0].Rows.Count > 0)
                                {
                                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                                    {
                                        // Remembers this row's id so that exactly this callback
                                        // can be marked processed after the inserts.
                                        counterd = ds.Tables[0].Rows[i]["id"].ToString();
                                        string jsonText = ds.Tables[0].Rows[i]["EventData"].ToString();
                                        var data = JsonConvert.DeserializeObject<RootObjectCallback>(jsonText);

                                        // Extract data
                                        conseedndid = data.ConsentRequest?.Id;
                                        // The consent request id read from the callback is what
                                        // the status API is queried with, and what is stored as
                                        // consentid.
                                        var requestId = data.Response?.RequestId;

                                            try
                                            {
                                                // Queries consent status and gets back the HTTP
                                                // reason phrase, or "Error: ..." if the call fails.
                                                Task<string> response = Task.Run(async () =>
                                                    await Sendrequedstdetaisldwoerkdidkdsecondapirecord(conseedndid, "encryptiondsedd"));
                                                response.Wait();
                                                var result11 = response.Result; // No deadlock now
                                                linktokenvalues = result11;


                                                // "Accepted" is the reason phrase of an HTTP 202
                                                // reply, so rows are written only when the status
                                                // API answers 202.
                                                if (linktokenvalues == "Accepted")
                                                {
                                                    if (conseedndid != "")
                                                    {
                                                        if (conseedndid != null)
                                                        {
                                                            // Master row: one per accepted consent, with status
                                                            // 'Requested' and an empty requestedby.
                                                            var insertdatacoldsd = "insert into a19abhanumberconsentrequest (patientname,abhaaddress,statusd,hip,requestedby,consentid,fromdate,todated,expiredatef,finaltoday,contentrec,abhanumber,linktoken) values(@patientname,@abhaaddress,'Requested',@hip,'',@consentid,@fromdate,@todated,@expiredatef,@finaltoday,@contentrec,@abhanumber,@linktoken)";

                                                            SqlCommand cmdd = new SqlCommand(insertdatacoldsd, conn);
                                                            cmdd.Parameters.AddWithValue("@patientname", namefirst ?? "");
                                                            cmdd.Parameters.AddWithValue("@abhaaddress", abhaaddress);
                                                            cmdd.Parameters.AddWithValue("@hip", Global.xsmdidhiuname.ToString());
                                                            cmdd.Parameters.AddWithValue("@consentid", conseedndid);
                                                            cmdd.Parameters.AddWithValue("@fromdate", fromdatedkd);
                                                            cmdd.Parameters.AddWithValue("@todated", toddatedkd);
                                                            cmdd.Parameters.AddWithValue("@expiredatef", expisredate);
                                                            cmdd.Parameters.AddWithValue("@finaltoday", todate);
                                                            cmdd.Parameters.AddWithValue("@contentrec", fialselelctvalues);
                                                            cmdd.Parameters.AddWithValue("@abhanumber", Global.abhanumberglobalvalues ?? "");
                                                            // The link token comes from the session and is
                                                            // cleared right after these inserts, so it is
                                                            // attached to only one request.
                                                            cmdd.Parameters.AddWithValue("@linktoken", HttpContext.Session.GetString("XtokenSessionmastername") ?? "");

                                                            if (conn.State == ConnectionState.Closed)
                                                            {
                                                                conn.Open();
                                                            }

                                                            cmdd.ExecuteNonQuery();


                                                            try
                                                            {
                                                                string selectmaxidppis = "";
                                                                try
                                                                {

                                                                    // The highest id is read back as the id of the row
                                                                    // just inserted, and it becomes ramid on every
                                                                    // detail row.
                                                                    var selecds = "select max(id) as 'id' from a19abhanumberconsentrequest";

                                                                    if (conn.State == ConnectionState.Closed)
                                                                    {
                                                                        conn.Open();
                                                                    }


                                                                    using  SqlCommand cmdds = new SqlCommand(selecds, conn);

                                                                    SqlDataAdapter das = new SqlDataAdapter(cmdds);
                                                                    System.Data.DataSet dss = new System.Data.DataSet();
                                                                    das.Fill(dss);
                                                                    if (dss == null || dss.Tables[0].Rows.Count == 0)
                                                                    {
                                                                        // Fallback ramid used when the query returns no row.
                                                                        selectmaxidppis = "1";
                                                                    }
                                                                    else
                                                                    {
                                                                        selectmaxidppis = dss.Tables[0].Rows[0]["id"].ToString();
                                                                    }
                                                                }
                                                                catch { }

                                                                // For example "TypeA,TypeB" produces two detail rows
                                                                // that share consentid and ramid, each with its own
                                                                // contentrec. Each insert failure is swallowed
                                                                // independently.
                                                                List<string> result1 = fialselelctvalues.Split(',').ToList();
                                                                foreach (var item in result1)
                                                                {
                                                                    try
                                                                    {
                                                                        var insertdatacoldsdc = "insert into a19abhanumberconsentrequestfirst (patientname,abhaaddress,statusd,hip,requestedby,consentid,fromdate,todated,expiredatef,finaltoday,contentrec,abhanumber,linktoken,ramid) values(@patientname,@abhaaddress,'Requested',@hip,'',@consentid,@fromdate,@todated,@expiredatef,@finaltoday,@contentrec,@abhanumber,@linktoken,@ramid)";

                                                                        SqlCommand cmdddc = new SqlCommand(insertdatacoldsdc, conn);
                                                                        cmdddc.Parameters.AddWithValue("@patientname", namefirst ?? "");
                                                                        cmdddc.Parameters.AddWithValue("@abhaaddress", abhaaddress);
                                                                        cmdddc.Parameters.AddWithValue("@hip", Global.xsmdidhiuname.ToString());
                                                                        cmdddc.Parameters.AddWithValue("@consentid", conseedndid);
                                                                        cmdddc.Parameters.AddWithValue("@fromdate", fromdatedkd);
                                                                        cmdddc.Parameters.AddWithValue("@todated", toddatedkd);
                                                                        cmdddc.Parameters.AddWithValue("@expiredatef", expisredate);
                                                                        cmdddc.Parameters.AddWithValue("@finaltoday", todate);
                                                                        cmdddc.Parameters.AddWithValue("@contentrec", item.ToString());
                                                                        cmdddc.Parameters.AddWithValue("@abhanumber", Global.abhanumberglobalvalues ?? "");
                                                                        cmdddc.Parameters.AddWithValue("@linktoken", HttpContext.Session.GetString("XtokenSessionmastername") ?? "");
                                                                        cmdddc.Parameters.AddWithValue("@ramid", selectmaxidppis ?? "");

                                                                        if (conn.State == ConnectionState.Closed)
                                                                        {
                                                                            conn.Open();
                                                                        }

                                                                        cmdddc.ExecuteNonQuery();
                                                                    }
                                                                    catch { }
                                                                }



                                                            }
                                                            catch { }


                                                            // Set after the master insert, even if some detail
                                                            // inserts failed.
                                                            stausforreq = "Request Send Successfully";

                                                            HttpContext.Session.SetString("XtokenSessionmastername", "");
                                                            // Cleared so that the next consent request does not
                                                            // reuse this patient's ABHA number.
                                                            Global.abhanumberglobalvalues = "";


                                                            if (conseedndid != "")
                                                            {
                                                                if (conseedndid != null)
                                                                {
                                                                    try
                                                                    {
                                                                        // Marks the matched callback row processed so that
                                                                        // later polls skip it.
                                                                        var insertdatacol = "update Callbacks set status='1' where id=@id";

                                                                        SqlCommand cmdd2 = new SqlCommand(insertdatacol, conn);
                                                                        cmdd2.Parameters.AddWithValue("@id", counterd);

                                                                        if (conn.State == ConnectionState.Closed)
                                                                        {
                                                                            conn.Open();
                                                                        }

                                                                        cmdd2.ExecuteNonQuery();
                                                                    }
                                                                    catch { }


                                                                    // Leaves the row loop; the check below then ends the
                                                                    // polling loop.
                                                                    break;
                                                                }
                                                            }

                                                        }
                                                    }
                                                }

                                            }
                                            catch
                                            {

                                            }

                                    }
                                    // Polling stops as soon as a matched row yields a non-empty
                                    // consent id, even if the status call did not return
                                    // "Accepted". In that case stausforreq stays empty.
                                    if (conseedndid != "")
                                    {
                                        if (conseedndid != null)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                }
                else
                {
                    // Failure path: the helper's return value is used, which is "" or an "Error:
                    // ..." message. The API's error body stays in errorabdmworkding.
                    stausforreq = fromdate.ToString();
                }
            }

            // An empty status, which covers a non-success API reply and polling that found nothing
            // accepted, is turned into the fixed failure message.
            if (stausforreq.ToString() == "" || stausforreq.ToString() == "True" || stausforreq.ToString() == "true")
            {
                stausforreq = "Request Not Send Successfully".ToString();
            }


            return Content(stausforreq.ToString());

            }
        }

       
       

        /// <summary>
        /// Posts a consent request. encryptiondsedd is the patient's ABHA address, expirtedkdkdk,
        /// fromdate and todatesd are "...Z" timestamps from the caller, and fialselelctvalues lists
        /// the HI types. It refreshes the token first and stores a new REQUEST-ID in
        /// finalrequestdetailsforpatient for the caller's callback lookup. It sets
        /// errorabdmworkding to "Belderen" on success or to the error body otherwise, and it
        /// returns "" unless an exception occurs.
        /// </summary>
        private async Task<string> Sendrequedstdetaisldwoerkdidkd(string aadhaarno, string encryptiondsedd, string expirtedkdkdk, string fromdate, string todatesd, string fialselelctvalues, string typeofconsee)
        {
            string responcontddd = "";
            // Blocks on GetAccessAsync. A reply containing "accessToken" replaces the shared
            // global token and Sessiontokevalues, and otherwise the previous global token stays in
            // use.
            Task<string> response = Task.Run(async () =>
                  await GetAccessAsync());
            response.Wait();
            var result11 = response.Result; // No deadlock now
            string responsess = result11.ToString();
            if (responsess.Contains("accessToken"))
            {
                var jsonObj = JObject.Parse(responsess);
                string accessToken = jsonObj["accessToken"].ToString();
                Global.Sessionmastername = accessToken;
                Sessiontokevalues = accessToken;
                string expiresIn = jsonObj["expiresIn"].ToString();
            }

            try
            {
                // With no token at all the POST is skipped and errorabdmworkding stays "", which
                // the caller treats as failure.
                if (Global.Sessionmastername != "")
                {
                    var ipaddress = Global.publicipaddress;
                    var aadhaarNo = aadhaarno.ToString();
                    Sessiontokevalues = Global.Sessionmastername;
                    var dictResp = new Dictionary<string, string>();



                    var dates = DateTime.Parse(DateTime.Now.ToShortDateString());

                    string todate = string.Format("{0:yyyy-MM-dd}", dates).ToString();

                    var time = DateTime.Now;
                    time = time.AddHours(6);

                    var time1 = DateTime.Parse(time.ToLongTimeString());

                    string todatetime = string.Format("{0:HH:mm:ss}", time1).ToString();

                    string orignaltimerecord = todate + "T" + todatetime;

                    var updatedTime = Convert.ToDateTime(orignaltimerecord);

                    string todate11 = "";
                    try
                    {
                        todate11 = string.Format("{0:yyyy-MM-ddTHH:mm:ss.fffZ}", DateTime.Parse(updatedTime.ToString())).ToString();
                    }
                    catch
                    {

                    }

                    var request = new HttpRequestMessage(HttpMethod.Post, Global.Firstapim3workistatus1);
                    // This guid is both the REQUEST-ID header and the key the caller searches for
                    // in callback EventData.
                    finalrequestdetailsforpatient = Guid.NewGuid().ToString();
                    request.Headers.Add("REQUEST-ID", finalrequestdetailsforpatient);
                    request.Headers.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                    request.Headers.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                    request.Headers.Add("Authorization", "Bearer " + Sessiontokevalues);

                    // RoundtripKind reads the trailing Z as UTC. Each of the three timestamps is
                    // then moved back 5 hours 30 minutes, so "...T10:30:00.000Z" is sent as
                    // "...T05:00:00.000Z".
                    DateTime fromdated = DateTime.Parse(fromdate, null, System.Globalization.DateTimeStyles.RoundtripKind);
                    var from1 = fromdated.AddHours(-5);
                    var from = from1.AddMinutes(-30);
                    DateTime todated = DateTime.Parse(todatesd, null, System.Globalization.DateTimeStyles.RoundtripKind);
                    var toda1 = todated.AddHours(-5);
                    var toda = toda1.AddMinutes(-30);
                    DateTime expirydated = DateTime.Parse(expirtedkdkdk, null, System.Globalization.DateTimeStyles.RoundtripKind);
                    var expiryda1 = expirydated.AddHours(-5);
                    var expiryda = expiryda1.AddMinutes(-30);
                    var expirydateso = expiryda;

                    string typeofpurpose = "";
                    // Maps the purpose label to its code. An unrecognised label leaves code empty
                    // while the label is still sent as text.
                    if (typeofconsee == "Care Management")
                    {
                        typeofpurpose = "CAREMGT";
                    }
                    else if (typeofconsee == "Break the Glass")
                    {
                        typeofpurpose = "BTG";
                    }
                    else if (typeofconsee == "Public Health")
                    {
                        typeofpurpose = "PUBHLTH";
                    }
                    else if (typeofconsee == "Healthcare Payment")
                    {
                        typeofpurpose = "HPAYMT";
                    }
                    else if (typeofconsee == "Disease Specific Healthcare Research")
                    {
                        typeofpurpose = "DSRCH";
                    }
                    else if (typeofconsee == "Self Requested")
                    {
                        typeofpurpose = "PATRQT";
                    }

                    // A fresh guid fills both the requester identifier type and value on every
                    // request.
                    var getsesionid = Guid.NewGuid().ToString();
                    string q = "";

                    var requestBody = new
                    {
                        consent = new
                        {
                            purpose = new
                            {
                                text = typeofconsee,
                                code = typeofpurpose,
                                refUri = "www.abdm.gov.in"
                            },
                            patient = new { id = encryptiondsedd.ToString() },
                            hiu = new { id = Global.xhiUmasteid.ToString() },
                            hip = (object)null,
                            careContexts = (object)null,
                            requester = new
                            {
                                name = Global.xsmdidhiuname.ToString(),
                                identifier = new
                                {
                                    type = getsesionid,
                                    value = getsesionid,
                                    system = "https://www.mciindia.org",
                                }
                            },
                            hiTypes = fialselelctvalues.Split(','),
                            permission = new
                            {
                                accessMode = "VIEW",
                                dateRange = new
                                {
                                    from = from.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'"),
                                    to = toda.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'")
                                },
                                frequency = new { unit = "HOUR", value = 0, repeats = 0 },
                                dataEraseAt = expirydateso.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'")
                            }
                        }
                    };


                    string json = Newtonsoft.Json.JsonConvert.SerializeObject(requestBody);


                    request.Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

                    var client1 = new HttpClient();


                    using HttpResponseMessage response1 = await client1.SendAsync(request);
                    // The error body is kept for diagnostics and written to the console. Since it
                    // is never "Belderen", the caller takes its failure path.
                    if (!response1.IsSuccessStatusCode)
                    {
                        errorabdmworkding = "";
                        errorabdmworkding = await response1.Content.ReadAsStringAsync();
                        Console.WriteLine($"Status: {response1.StatusCode}\nError Body:\n{errorabdmworkding}");
                    }
                    else
                    {
                        errorabdmworkding = "Belderen";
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
        /// Asks the consent status API about one consent request. The aadhaarno parameter carries
        /// the consent request id, and encryptiondsedd is not used. It returns the HTTP reason
        /// phrase on success, "" when no token is available, or "Error: " plus the message, which
        /// includes the case where a non-success status throws.
        /// </summary>
        private async Task<string> Sendrequedstdetaisldwoerkdidkdsecondapirecord(string aadhaarno, string encryptiondsedd)
        {
            string responcontddd = "";
            // Same token refresh as the request helper: a successful fetch overwrites the shared
            // global token before this call.
            Task<string> response = Task.Run(async () =>
                  await GetAccessAsync());
            response.Wait();
            var result11 = response.Result; // No deadlock now
            string responsess = result11.ToString();
            if (responsess.Contains("accessToken"))
            {
                var jsonObj = JObject.Parse(responsess);
                string accessToken = jsonObj["accessToken"].ToString();
                Global.Sessionmastername = accessToken;
                Sessiontokevalues = accessToken;
                string expiresIn = jsonObj["expiresIn"].ToString();
            }

            try
            {
                if (Global.Sessionmastername != "")
                {
                    var ipaddress = Global.publicipaddress;
                    var aadhaarNo = aadhaarno.ToString();
                    Sessiontokevalues = Global.Sessionmastername;
                    var dictResp = new Dictionary<string, string>();
                    using (var client1 = new HttpClient())
                    {


                        var request = new HttpRequestMessage(HttpMethod.Post, Global.consentstatusapiworkglobal);
                        request.Headers.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        request.Headers.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        request.Headers.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        // Unlike the consent POST, this call also sends the HIU id header.
                        request.Headers.Add("X-HIU-ID", Global.xhiUmasteid.ToString());
                        request.Headers.Add("Authorization", "Bearer " + Sessiontokevalues);
                        // The JSON body is built by string concatenation, so the id is inserted
                        // verbatim: "abc" yields {"consentRequestId": "abc"}.
                        var content = new StringContent("{\r\n    \"consentRequestId\": \"" + aadhaarno + "\"\r\n}", null, "application/json");

                        request.Content = content;
                        var response12 = await client1.SendAsync(request);
                        // Any non-success status throws here, lands in the catch, and returns
                        // "Error: ...", so the caller never sees "Accepted" for a failed call.
                        response12.EnsureSuccessStatusCode();

                        if (response12.IsSuccessStatusCode)
                        {
                            responcontddd = await response12.Content.ReadAsStringAsync();
                            // The body read just before is replaced by the reason phrase, so a 202
                            // reply returns "Accepted" and a 200 reply returns "OK".
                            responcontddd = response12.ReasonPhrase;
                        }
                        else
                        {
                            dictResp.Add("Error Code:", response12.StatusCode.ToString());
                            dictResp.Add("Erro: ", response12.ReasonPhrase);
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
    }
}
