/*
 * Links a patient's records to an external gateway through several blocking steps, and also serves
 * a medicine-name autocomplete lookup. Each sender first calls GetAccessAsync. When the reply
 * carries accessToken, the sender stores it in Global.Sessionmastername and Sessiontokevalues and
 * then posts with it as a Bearer token. A link token is taken from a200abdmlinktoken when an
 * unexpired row matches the patient; otherwise LinkContextenct requests one and reads it back from
 * Global.callbackurlstatic. Either way it is kept under the session key XtokenSessionmastername,
 * which the care-context post sends as X-LINK-TOKEN. Patient details come from class fields such
 * as abhaaddress, abhanumber11, patientname, gender and yeaderofdate, not from action parameters.
 */
using System.Data;
using System.Net;
using System.Text;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
    public partial class IPDPrescriptionController : Controller
    {
        /// <summary>
        /// Looks up a stored link token for the patient, puts it in session, then blocks until the
        /// care-context post finishes. linktokenvaluesfocontextsession is set to "Priscription
        /// Done" only when that post answers 202.
        /// </summary>
        public void LinkContextenctPriscription(string abhanumber11, string abhaaddress)
        {
            string ab = "0";
            var connectionString1 = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection conn = new SqlConnection(connectionString1);
            // Parsing a time-only string gives today's date at that time of day, so the yyyy-MM-dd
            // format leaves just today's date.
            string todaydate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortTimeString()));
            try
            {
                // Matches on abhanumber, the same key that LinkContextenct writes when it inserts
                // a token. The validmonth condition keeps only rows whose expiry is not before
                // today.
                string linktoken = "select linktoken from a200abdmlinktoken where abhaaddress=@abhaaddress and abhanumber=@abhanumber and gendername=@gendername and years=@years and validmonth>=@validmonth";
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                SqlCommand cmd15 = new SqlCommand(linktoken, conn);
                cmd15.Parameters.AddWithValue("@abhaaddress", abhaaddress.ToString());
                cmd15.Parameters.AddWithValue("@abhanumber", abhanumber11.ToString());
                cmd15.Parameters.AddWithValue("@gendername", gender.ToString());
                cmd15.Parameters.AddWithValue("@years", yeaderofdate.ToString());
                cmd15.Parameters.AddWithValue("@validmonth", todaydate);
                SqlDataAdapter dR = new SqlDataAdapter(cmd15);
                DataSet dset = new DataSet();
                dR.Fill(dset);

                // Fill creates a first table even when no row matches, so Tables[0] is present and
                // an empty result takes the else branch.
                if (dset != null && dset.Tables[0].Rows.Count > 0)
                {
                    HttpContext.Session.SetString("XtokenSessionmastername", dset.Tables[0].Rows[0]["linktoken"].ToString());
                }
                else
                {
                    // With no stored token the session value becomes empty, and the care-context
                    // post then sends an empty X-LINK-TOKEN header.
                    HttpContext.Session.SetString("XtokenSessionmastername", "");
                }
            }
            catch
            {
            }
            string jsonOutput = "";
            string tok = "";
            // Task.Run plus Wait blocks this request thread until the gateway call and its token
            // request both finish.
            Task<string> task = Task.Run(async () =>
            {
                return await SendHttpRequestAsyncLinkContextenctPriscription(abhanumber11, abhaaddress);
            });

            task.Wait();

            jsonOutput = task.Result;

            // The sender returns the response status name, so only a 202 reply gives "Accepted". A
            // 200 reply gives "OK", and a non-2xx reply gives "Error: ..." text.
            if (jsonOutput.Contains("Accepted"))
            {
                linktokenvaluesfocontextsession = "Priscription Done";
            }
        }
        /// <summary>
        /// Gets an access token, then posts one care context for the patient. It returns the HTTP
        /// status name, "" when Global.Sessionmastername is empty, or "Error: " plus the exception
        /// message.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncLinkContextenctPriscription(string abhanumber11, string abhaaddress)
        {

            string respon = "";

            Task<string> task = Task.Run(async () =>
            {
                return await GetAccessAsync();
            });

            task.Wait();

            string rest = task.Result;
            // GetAccessAsync returns "" on a non-success status. In that case the previous
            // Global.Sessionmastername value is still used below.
            if (rest.Contains("accessToken"))
            {
                JObject jsonObject = JObject.Parse(rest);
                string value = jsonObject["accessToken"].ToString();
                Global.Sessionmastername = value;
                Sessiontokevalues = value;
                string value111 = jsonObject["expiresIn"].ToString();

            }
            try
            {
                // When no access token has ever been stored, no request is sent and the method
                // returns "".
                if (Global.Sessionmastername != "")
                {
                    Sessiontokevalues = Global.Sessionmastername;
                    var dictResp = new Dictionary<string, string>();
                    var requestId12 = Global.finalabdpatientmasterid.ToString();
                    // Global.finalabdpatientmasterid serves as both the patient reference and the
                    // single care-context reference.
                    var patientReferenceNumber = Global.finalabdpatientmasterid.ToString();
                    var caretext = "OPD Prescription";
                    var caretypes = "Prescription";

                    using (var client = new HttpClient())
                    {
                        var requestMessage = new HttpRequestMessage(HttpMethod.Post, Global.linkcarecontextapiworkglobal);
                        requestMessage.Headers.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        requestMessage.Headers.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        requestMessage.Headers.Add("X-HIP-ID", Global.xhipmasteid.ToString());
                        // This header carries the link token that the database lookup or
                        // LinkContextenct left in session.
                        requestMessage.Headers.Add("X-LINK-TOKEN", HttpContext.Session.GetString("XtokenSessionmastername") ?? "");
                        requestMessage.Headers.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        requestMessage.Headers.Add("Authorization", "Bearer " + Sessiontokevalues);
                        // The body is built by string concatenation. JsonConvert.ToString quotes
                        // and escapes the two ABHA values itself, while the other values are
                        // placed between literal quotes. A null encoding means StringContent's
                        // default UTF-8.
                        var content = new StringContent("{\r\n    \"abhaNumber\": " + JsonConvert.ToString(abhanumber11) + ",\r\n    \"abhaAddress\": " + JsonConvert.ToString(abhaaddress) + ",\r\n    \"patient\": [\r\n        {\r\n            \"referenceNumber\": \"" + patientReferenceNumber + "\",\r\n            \"display\": \"" + caretext + "\",\r\n            \"careContexts\": [\r\n                {\r\n                    \"referenceNumber\": \"" + patientReferenceNumber + "\",\r\n                    \"display\": \"" + caretext + "\"\r\n                }\r\n            ],\r\n            \"hiType\": \"" + caretypes + "\",\r\n            \"count\": 1\r\n        }\r\n    ]\r\n}\r\n\r\n\r\n ", null, "application/json");

                        requestMessage.Content = content;
                        HttpResponseMessage response = await client.SendAsync(requestMessage);
                        // A non-2xx status throws here, so the catch turns it into "Error: " plus
                        // the message.
                        response.EnsureSuccessStatusCode();
                        string responseContent = await response.Content.ReadAsStringAsync();

                        respon = responseContent;
                        // The status name replaces the body text, which is why callers compare
                        // against names like Accepted.
                        respon = response.StatusCode.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;
            }


            return respon;
        }

        /// <summary>
        /// Returns at most 10 rows from medicinefeature_master whose Feature_name starts with
        /// prefix and whose status is '0', shaped as objects with label and val both set to the
        /// name.
        /// </summary>
        [HttpGet]
        public JsonResult AutoCompletemedicineComplaint2(string prefix, string prefix1)
        {
            List<SelectListItem> customers = new List<SelectListItem>();
            var connectionString1 = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection conn = new SqlConnection(connectionString1))
            {
                string quey1ry = "";

                // DISTINCT covers Feature_name together with Status5, so one name can appear twice
                // when its Status5 values differ.
                quey1ry = "select distinct top 10 Feature_name,Status5 from medicinefeature_master where status='0' and Feature_name like @prefix + '%'";

                using (SqlCommand cmd = new SqlCommand(quey1ry))
                {
                    cmd.Connection = conn;
                    // A null prefix becomes "", and the pattern then matches every name, so the
                    // first 10 rows are returned.
                    cmd.Parameters.AddWithValue("@prefix", prefix ?? "");
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            customers.Add(new SelectListItem { Text = sdr["Feature_name"].ToString(), Value = sdr["Feature_name"].ToString() });
                        }
                    }
                    conn.Close();
                }
            }
            var customerList = customers
               .Select(N => new { label = N.Text, val = N.Value }).ToList();
            return Json(customerList);
        }
        /// <summary>
        /// Requests an access token by posting a client-credential body to Global.SMSapiworkglobal.
        /// It returns the response body on success, "" on any other status, and "Error: " plus the
        /// message when an exception occurs. Callers test the result for the text accessToken
        /// before parsing.
        /// </summary>
        public async Task<string> GetAccessAsync()
        {
            string responcontddd = "";
            try
            {

                var dictResp = new Dictionary<string, string>();
                var apiUrl = Global.SMSapiworkglobal;
                using (var client = new HttpClient())
                {
                    var requestBody = JsonConvert.SerializeObject(new
                    {
                        clientId = "YOUR_CLIENT_ID",
                        clientSecret = "YOUR_CLIENT_SECRET",
                        grantType = Global.grantTypework
                    });
                    // These headers sit on a client created for this single call, so each request
                    // gets a fresh REQUEST-ID and TIMESTAMP.
                    client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                    client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                    client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                    var content = new StringContent(requestBody, Encoding.UTF8, "application/json");
                    var response = await client.PostAsync(apiUrl, content);


                    if (response.IsSuccessStatusCode)
                    {
                        responcontddd = await response.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        dictResp.Add("Error Code:", response.StatusCode.ToString());
                        dictResp.Add("Erro: ", response.ReasonPhrase);
                    }
                    // The error entries go into a local dictionary only, so a failed status
                    // reaches the caller as "".
                    return responcontddd;
                }
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;
            }
        }

        /// <summary>
        /// Replies with a link-token status text. A stored unexpired token is reused when one
        /// matches the patient. Otherwise a new token is requested, read from the callback URL, and
        /// saved to session and to a200abdmlinktoken.
        /// </summary>
        [HttpPost]
        public IActionResult LinkContextenct(string name, string email)
        {
            string aadhaarNo1 = name;
            string getResp = "0";
            var connectionString1 = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection conn = new SqlConnection(connectionString1);
            string todaydate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortTimeString()));
            try
            {
                // This lookup matches on namepatient, while the prescription lookup matches on
                // abhanumber. The insert below fills both columns, so either lookup can find the
                // row.
                string linktoken = "select linktoken from a200abdmlinktoken where abhaaddress=@abhaaddress and namepatient=@namepatient and gendername=@gendername and years=@years and validmonth>=@validmonth";
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                SqlCommand cmd15 = new SqlCommand(linktoken, conn);
                cmd15.Parameters.AddWithValue("@abhaaddress", abhaaddress.ToString());
                cmd15.Parameters.AddWithValue("@namepatient", patientname.ToString());
                cmd15.Parameters.AddWithValue("@gendername", gender.ToString());
                cmd15.Parameters.AddWithValue("@years", yeaderofdate.ToString());
                cmd15.Parameters.AddWithValue("@validmonth", todaydate);
                SqlDataAdapter dR = new SqlDataAdapter(cmd15);
                DataSet dset = new DataSet();
                dR.Fill(dset);

                if (dset != null && dset.Tables[0].Rows.Count > 0)
                {
                    HttpContext.Session.SetString("XtokenSessionmastername", dset.Tables[0].Rows[0]["linktoken"].ToString());

                    // getResp "1" skips the outbound request entirely and answers with the success
                    // text.
                    getResp = "1";
                }
                else
                {
                    getResp = "0";

                }
            }
            catch
            {
            }




            string jsonOutput = "";
            string tok = "";

            if (getResp == "1")
            {
                jsonOutput = "Link Token Generated Successfully";
            }
            else
            {
                Task<string> task = Task.Run(async () =>
            {
                // The sender builds its body from class fields, so the values passed here do not
                // change the request.
                return await SendHttpRequestAsyncLinkContextenct(aadhaarNo1, "encryptiondsedd");
            });

                task.Wait();

                tok = task.Result;

                // When the reply carries txnId, the txnId is kept in session under
                // oldtxtidSessionmastername and the reply's message becomes the output.
                if (tok.Contains("txnId"))
                {
                    JObject jsonObject = JObject.Parse(tok);
                    string value = jsonObject["txnId"].ToString();
                    HttpContext.Session.SetString("oldtxtidSessionmastername", value);
                    string value111 = jsonObject["message"].ToString();
                    jsonOutput = value111;
                    linktokenvaluesfocontextsession = "";
                }

                // "Accepted" means the gateway took the request with a 202. The token is then read
                // from the callback store at Global.callbackurlstatic.
                if (tok == "Accepted")
                {
                    string linktokenvalues = "";
                    try
                    {
                        try
                        {
                            using (WebClient wc = new WebClient())
                            {
                                string urlres = Global.callbackurlstatic.ToString();
                                linktokenvalues = wc.DownloadString(urlres);
                            }
                        }
                        catch
                        {
                            // Any download failure sets this text, which becomes the reply through
                            // the assignment after this block.
                            linktokenvalues = "Link Token Not Generated";

                        }

                        try
                        {

                            if (linktokenvalues.Contains("linkToken"))
                            {
                                JObject jsonObject = JObject.Parse(linktokenvalues);
                                string value = jsonObject["linkToken"].ToString();
                                HttpContext.Session.SetString("XtokenSessionmastername", value ?? "");
                                // Only this path sets the success text. If the downloaded text
                                // lacks linkToken, that raw text is returned as the reply.
                                linktokenvalues = "Link Token Generated Successfully";

                                try
                                {
                                    int validlinkmonth = Global.validmonthlinktoken;
                                    DateTime now = DateTime.Now;
                                    // The expiry is now plus Global.validmonthlinktoken months.
                                    // AddMonths clamps to a shorter month's last day, so the 31st
                                    // plus one month can land on the 30th.
                                    now = now.AddMonths(+validlinkmonth);
                                    // The short-date round trip through Parse drops the time,
                                    // leaving a yyyy-MM-dd string for the validmonth column.
                                    string validmonth = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(now.ToShortDateString()));
                                    string linstokentableadd = "insert into a200abdmlinktoken (linktoken,abhaaddress,abhanumber,validmonth,namepatient,gendername,years) values(@linktoken,@abhaaddress,@abhanumber,@validmonth,@namepatient,@gendername,@years)";
                                    SqlCommand cmd = new SqlCommand(linstokentableadd, conn);
                                    cmd.Parameters.AddWithValue("@linktoken", value);
                                    cmd.Parameters.AddWithValue("@abhaaddress", abhaaddress.ToString());
                                    cmd.Parameters.AddWithValue("@abhanumber", abhanumber11.ToString());
                                    cmd.Parameters.AddWithValue("@validmonth", validmonth.ToString());
                                    cmd.Parameters.AddWithValue("@namepatient", patientname.ToString());
                                    cmd.Parameters.AddWithValue("@gendername", gender.ToString());
                                    cmd.Parameters.AddWithValue("@years", yeaderofdate.ToString());
                                    // The connection opened for the lookup is normally still open.
                                    // It is reopened here only if that earlier step left it
                                    // closed.
                                    if (conn.State == ConnectionState.Closed)
                                    {
                                        conn.Open();
                                    }
                                    // A failed insert is ignored. The session token and the
                                    // success reply still stand, but the next call will not find a
                                    // stored row.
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
                    jsonOutput = linktokenvalues;
                }
            }

            // An empty output means neither branch produced text, for example when the sender
            // returned "Error: ..." or "". The raw sender result is then sent back.
            if (jsonOutput.ToString() == "")
            {
                jsonOutput = tok.ToString();
            }
            return Content(jsonOutput.ToString());
        }

        /// <summary>
        /// Gets an access token, then posts the patient's details to
        /// Global.devlinktokengenerateapiworkglobal to request a link token. It returns "Accepted"
        /// only on a 202, "" on any other status, and "Error: " plus the message on an exception.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncLinkContextenct(string aadhaarno, string encryptiondsedd)
        {

            string responcontddd = "";

            Task<string> task = Task.Run(async () =>
            {
                return await GetAccessAsync();
            });

            task.Wait();

            string rest = task.Result;
            if (rest.Contains("accessToken"))
            {
                JObject jsonObject = JObject.Parse(rest);
                string value = jsonObject["accessToken"].ToString();
                Global.Sessionmastername = value;
                Sessiontokevalues = value;
                string value111 = jsonObject["expiresIn"].ToString();

            }
            try
            {
                if (Global.Sessionmastername != "")
                {
                    Sessiontokevalues = Global.Sessionmastername;
                    var dictResp = new Dictionary<string, string>();

                    var url = Global.devlinktokengenerateapiworkglobal;
                    using (var client = new HttpClient())
                    {
                        var requestBody = JsonConvert.SerializeObject(new
                        {
                            abhaNumber = abhanumber11,
                            abhaAddress = abhaaddress.ToString(),
                            name = patientname,
                            gender = gender.ToString(),
                            yearOfBirth = yeaderofdate
                        });
                        client.DefaultRequestHeaders.Add("X-HIP-ID", Global.xhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        // Unlike the other senders, this one sets the Bearer token through the
                        // typed Authorization header on the client.
                        client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Sessiontokevalues);
                        var content = new StringContent(requestBody, Encoding.UTF8, "application/json");
                        var respons = await client.PostAsync(url, content);

                        // A 200 or other success code is not treated as accepted and returns "".
                        if (respons.StatusCode == System.Net.HttpStatusCode.Accepted)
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
        /// Runs the on-discover post and replies with either the message from a reply that carries
        /// txnId, or the sender's raw result, such as "Accepted", "OK" or "Error: ...".
        /// </summary>
        [HttpPost]
        public IActionResult LinkContextenctPriscriptionondiscover(string name, string email)
        {
            string aadhaarNo1 = name;
            string jsonOutput = "";
            string tok = "";


            Task<string> task = Task.Run(async () =>
        {
            return await SendHttpRequestAsyncLinkContextenctPriscriptionondiscover(aadhaarNo1, "encryptiondsedd");
        });

            task.Wait();

            jsonOutput = task.Result;

            if (jsonOutput.Contains("txnId"))
            {
                JObject jsonObject = JObject.Parse(jsonOutput);
                string value = jsonObject["txnId"].ToString();
                HttpContext.Session.SetString("oldtxtidSessionmastername", value);
                string value111 = jsonObject["message"].ToString();
                tok = value111;
                linktokenvaluesfocontextsession = "";
            }
            if (tok.ToString() == "")
            {
                tok = jsonOutput.ToString();
            }
            return Content(tok.ToString());
        }

        /// <summary>
        /// Gets an access token, reads the callback text for requestId and transactionId, then
        /// posts a discovery response that echoes them. It returns the status name, "" without an
        /// access token, or "Error: ..." on failure.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncLinkContextenctPriscriptionondiscover(string aadhaarno, string encryptiondsedd)
        {

            string responcontddd = "";

            Task<string> task = Task.Run(async () =>
            {
                return await GetAccessAsync();
            });

            task.Wait();

            string rest = task.Result;
            if (rest.Contains("accessToken"))
            {
                JObject jsonObject = JObject.Parse(rest);
                string value = jsonObject["accessToken"].ToString();
                Global.Sessionmastername = value;
                Sessiontokevalues = value;
                string value111 = jsonObject["expiresIn"].ToString();

            }




            string log = "";
            try
            {
                using (WebClient wc = new WebClient())
                {
                    string urlres = Global.callbackurlstatic.ToString();
                    log = wc.DownloadString(urlres);
                }
            }
            catch
            {
                // This text contains no requestId, so after a failed download id and transid stay
                // "" and the post goes out with empty values.
                log = "Link Token Not Generated";

            }


            string id = "";
            string transid = "";
            try
            {
                // Both identifiers are read from the same parsed callback object. A missing
                // transactionId key throws here and is swallowed, which leaves id set and transid
                // empty.
                if (log.Contains("requestId"))
                {
                    JObject jsonObject = JObject.Parse(log);
                    id = jsonObject["requestId"].ToString();
                    JObject jsonObject1 = JObject.Parse(log);
                    transid = jsonObject["transactionId"].ToString();
                    log = "Link Token Generated Successfully";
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

                    var apiUrl = Global.devlinkcarecontextapiworkglobal;
                    // The patient and care-context reference and display come from these fixed
                    // values, not from request data or class fields.
                    var transactionId = "78858";
                    var requestId12 = "78858";
                    var patientReferenceNumber = "Final Record Last Evening";
                    var caretypes = "OPConsultation";

                    using (var client = new HttpClient())
                    {
                        var requestMessage = new HttpRequestMessage(HttpMethod.Post, Global.devondiscoverapiworkglobal);
                        requestMessage.Headers.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        requestMessage.Headers.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        requestMessage.Headers.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        requestMessage.Headers.Add("Authorization", "Bearer " + Sessiontokevalues);

                        // The body is built by string concatenation. It echoes the callback's
                        // transactionId and requestId and declares one matched care context with a
                        // single matchedBy entry.
                        var content = new StringContent("{\r\n    \"transactionId\": \"" + transid + "\",\r\n    \"patient\": [\r\n        {\r\n            \"referenceNumber\": \"" + requestId12 + "\",\r\n            \"display\": \"" + patientReferenceNumber + "\",\r\n            \"careContexts\": [\r\n                {\r\n                    \"referenceNumber\": \"" + requestId12 + "\",\r\n                    \"display\": \"" + patientReferenceNumber + "\"\r\n                }\r\n            ],\r\n            \"hiType\": \"" + caretypes + "\",\r\n            \"count\": 1\r\n        }\r\n    ],\r\n    \"matchedBy\": [\r\n        \"MR\"\r\n    ],\r\n    \"response\": {\r\n        \"requestId\": \"" + id + "\"\r\n    }\r\n}", null, "application/json");

                        requestMessage.Content = content;
                        HttpResponseMessage response = await client.SendAsync(requestMessage);
                        // A non-2xx reply throws here and is returned as "Error: " plus the
                        // message.
                        response.EnsureSuccessStatusCode();
                        string responseContent = await response.Content.ReadAsStringAsync();

                        responcontddd = responseContent;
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
        /// Its class and action route templates combine to
        /// callback_url/v3/hip/token/on-generate-token. The action forwards a posted token request
        /// to Global.ipdtokenrelayapiworkglobal and passes the outcome back to the caller.
        /// </summary>
        [Route("callback_url/v3/hip/token")]
        public class CallbackController : Controller
        {
            private readonly IHttpClientFactory _httpClientFactory;

            public CallbackController(IHttpClientFactory httpClientFactory)
            {
                _httpClientFactory = httpClientFactory;
            }

            /// <summary>
            /// A missing or unbindable body returns 400. Otherwise the request is reserialized with
            /// System.Text.Json and posted. Upstream success returns 200 with the upstream body, an
            /// upstream failure returns the same status code with a fixed message, and an exception
            /// returns 500.
            /// </summary>
            [HttpPost("on-generate-token")]
            public async Task<IActionResult> OnGenerateTokenAsync([FromBody] TokenRequest tokenRequest)
            {
                if (tokenRequest == null)
                {
                    return BadRequest("Invalid token request.");
                }

                // Each call takes a client from the injected factory instead of creating one
                // directly.
                var httpClient = _httpClientFactory.CreateClient();
                var gatewayServiceUrl = Global.ipdtokenrelayapiworkglobal;
                var content = new StringContent(System.Text.Json.JsonSerializer.Serialize(tokenRequest), Encoding.UTF8, "application/json");

                try
                {
                    var response = await httpClient.PostAsync(gatewayServiceUrl, content);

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
}
