/*
 * Links a patient's ABHA identity to a care context with an external health exchange, and supplies
 * charge, rate and pay-mode lists to reception screens. LinkContextenct first looks for an
 * unexpired link token in a200abdmlinktoken. If there is none, it asks for one through
 * SendHttpRequestAsyncLinkContextenct, then polls the Callbacks table for the reply, stores the
 * token with an expiry date and marks the callback row handled. The token reaches
 * LinkContextenctPriscription through the session key XtokenSessionmastername, so the token step
 * must run first in the same session. The charge helpers pick a SQL query by treatment name and
 * return SelectListItem lists, which the GET actions send back as JSON.
 */
using HtmltoPDF;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
    public partial class ReceptionController : Controller
    {
        /// <summary>
        /// Makes sure a link token for this patient is in the session. It returns nothing, so its
        /// only results are the session value and rows written to a200abdmlinktoken and Callbacks.
        /// The final status text is built but not returned to the caller.
        /// </summary>
        [HttpPost]
        public void LinkContextenct(string abhanumber11, string? abhaaddress, string? patientname, string? gender, string yeaderofdate)
        {
            // "1" means a stored, unexpired token was found and copied to the session. Any other
            // value sends a fresh token request to the exchange.
            string? tokenpriscription = "0";
            SqlCommand cmd;
            string connectionstring = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection conn = new SqlConnection(connectionstring);
            string? valuemonthd1;
            string chekdateformate999 = "{0:yyyy-MM-dd}";
            DateTime adaa1 = DateTime.Now;
            // Parsing the short time string gives today's date at that time, so valuemonthd1 is
            // today's date as yyyy-MM-dd. At 14:05, for example, it yields today's date and drops
            // the time.
            valuemonthd1 = String.Format(chekdateformate999, DateTime.Parse(adaa1.ToShortTimeString())).ToString();
            try
            {
                // A stored token is reused only when address, name, gender and year all match
                // exactly and its validmonth is today or later. A change in any of these fields
                // sends a new request.
                string sql88 = "select linktoken from a200abdmlinktoken where abhaaddress=@abhaaddress and namepatient=@namepatient and gendername=@gendername and years=@years and validmonth>=@validmonth";
                if (conn.State == System.Data.ConnectionState.Closed)
                    conn.Open();
                cmd = new SqlCommand(sql88, conn);
                // The address, name and gender parameters are nullable. A null value throws here,
                // the empty catch swallows it, and tokenpriscription stays "0", so the code goes
                // on to request a new token.
                cmd.Parameters.AddWithValue("@abhaaddress", abhaaddress.ToString());
                cmd.Parameters.AddWithValue("@namepatient", patientname.ToString());
                cmd.Parameters.AddWithValue("@gendername", gender.ToString());
                cmd.Parameters.AddWithValue("@years", yeaderofdate.ToString());
                cmd.Parameters.AddWithValue("@validmonth", valuemonthd1);
                SqlDataAdapter adaptabc = new SqlDataAdapter(cmd);

                System.Data.DataSet ds = new System.Data.DataSet();
                adaptabc.Fill(ds);
                // When several stored tokens match, only the first row the query returns is used.
                if (!(ds == null) && ds.Tables[0].Rows.Count != 0)
                {
                    // A stored unexpired token is copied into the session value that
                    // LinkContextenctPriscription sends as X-LINK-TOKEN. When one exists, no
                    // request goes to the exchange at all.
                    HttpContext.Session.SetString("XtokenSessionmastername", (ds.Tables[0].Rows[0]["linktoken"].ToString()));

                    tokenpriscription = "1";
                }
                else
                {
                    tokenpriscription = "0";
                }
            }
            catch
            {

            }


            // Holds the final status text. It is the success message, or, when it stays empty, the
            // last reply text from resceton.
            string responcetextCSharptoken = "";
            string responcetextCSharptoken1 = "";
            // Last reply from the token sender: "Accepted" on HTTP 202, "" on any other status or
            // when no access token is set, or "Error: " plus an exception message.
            string resceton = "";
            if (tokenpriscription == "1")
            {

                responcetextCSharptoken = "Link Token Generated Successfully";
            }
            else
            {
                string abhanumber111 = abhaaddress;

                // Makes up to 20 attempts with no delay between them and stops at the first
                // "Accepted". Each attempt fetches a new access token and sends a new REQUEST-ID.
                // An exception in one attempt is swallowed and the next attempt starts at once.
                for (int fofffyyc = 0; fofffyyc < 20; fofffyyc++)
                {
                    try
                    {
                        // Task.Run followed by Wait blocks this request thread until the async
                        // sender finishes. An exception from the sender comes out of Wait wrapped
                        // in an AggregateException and is caught below.
                        var task = Task.Run(async () =>
                       {
                           string rascdsc = await SendHttpRequestAsyncLinkContextenct(abhanumber11, abhaaddress, patientname, gender, yeaderofdate);
                           return rascdsc;
                       });
                        task.Wait();
                        resceton = task.Result;

                        if (resceton == "Accepted")
                            break;
                    }
                    catch { }
                }
                // Only an accepted request leads to polling for the callback. Otherwise resceton's
                // text becomes the status at the fallback further down.
                if (resceton == "Accepted")
                {


                    string linktokengenerated = "";
                    try
                    {
                        // Polls with no delay for up to 20000 passes. Only passes that find no
                        // matching unhandled callback count toward the early exit, which comes on
                        // the 1502nd empty read (pl = 1501). Passes that find rows but store no
                        // token can run the loop to its full 20000.
                        for (int pl = 0; pl < 20000; pl++)
                        {
                            try
                            {
                                // Reads unhandled callbacks (status '0') whose raw EventData text
                                // names this address followed by a linkToken key, newest id first.
                                string sql80 = "select id,EventType,EventData,ReceivedAt from Callbacks where status='0' and EventData like @eventpattern order by id desc";
                                string ppddfid = "";
                                cmd = new SqlCommand(sql80, conn);
                                // The pattern matches the exact compact form
                                // "abhaAddress":"<address>","linkToken": with no spaces. For
                                // address abc the pattern is %"abhaAddress":"abc","linkToken":%. A
                                // payload with other key order or spacing is never found, and % or
                                // _ inside the address act as LIKE wildcards.
                                cmd.Parameters.AddWithValue("@eventpattern", "%" + "\"abhaAddress\":\"" + abhaaddress.Trim().ToString() + "\",\"linkToken\":%");

                                if (conn.State == System.Data.ConnectionState.Closed)
                                    conn.Open();

                                SqlDataAdapter adap = new SqlDataAdapter(cmd);
                                System.Data.DataSet ds = new System.Data.DataSet();
                                adap.Fill(ds);
                                if (!(ds == null) && ds.Tables[0].Rows.Count != 0)
                                {

                                    // Rows are tried newest first. The first one whose token is
                                    // stored ends this loop through the break below.
                                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                                    {
                                        try
                                        {
                                            string jsondata1 = ds.Tables[0].Rows[i]["EventData"].ToString().Trim();
                                            JObject jsonObject5 = JObject.Parse(jsondata1);
                                            // A missing linkToken key gives null here, not an
                                            // exception.
                                            string tokenid = jsonObject5["linkToken"]?.ToString();
                                            // The session value is set before the empty check. An empty
                                            // or missing linkToken therefore still replaces the
                                            // token used later as X-LINK-TOKEN.
                                            HttpContext.Session.SetString("XtokenSessionmastername", tokenid ?? "");
                                            // The row id is kept so that only this callback is
                                            // marked handled after its token is saved.
                                            ppddfid = ds.Tables[0].Rows[i]["id"].ToString();
                                            if (!(tokenid == "") && tokenid != null)
                                            {
                                                try
                                                {
                                                    // Global.validmonthlinktoken is the number of months
                                                    // a stored token stays reusable. With 6, validmonth
                                                    // becomes the date six months from now, and the
                                                    // lookup at the top reuses the token until that day
                                                    // has passed.
                                                    int value = Global.validmonthlinktoken;
                                                    string validmonthdate;
                                                    string chekdateformate99 = "{0:yyyy-MM-dd}";
                                                    adaa1 = DateTime.Now;
                                                    adaa1 = adaa1.AddMonths(value);
                                                    // The short-date text is parsed back under the same
                                                    // culture, which keeps only the date part before
                                                    // formatting as yyyy-MM-dd.
                                                    validmonthdate = String.Format(chekdateformate99, DateTime.Parse(adaa1.ToShortDateString())).ToString();
                                                    // Each new token adds a row and older rows stay in
                                                    // place. The lookup at the top uses whichever
                                                    // matching unexpired row the query returns first.
                                                    string sql2 = "insert into a200abdmlinktoken (linktoken,abhaaddress,abhanumber,validmonth,namepatient,gendername,years) values(@linktoken,@abhaaddress,@abhanumber,@validmonth,@namepatient,@gendername,@years)";
                                                    cmd = new SqlCommand(sql2, conn);
                                                    cmd.Parameters.AddWithValue("@linktoken", tokenid);
                                                    cmd.Parameters.AddWithValue("@abhaaddress", abhaaddress.ToString());
                                                    cmd.Parameters.AddWithValue("@abhanumber", abhanumber11.ToString());
                                                    cmd.Parameters.AddWithValue("@validmonth", validmonthdate.ToString());
                                                    cmd.Parameters.AddWithValue("@namepatient", patientname.ToString());
                                                    cmd.Parameters.AddWithValue("@gendername", gender.ToString());
                                                    cmd.Parameters.AddWithValue("@years", yeaderofdate.ToString());

                                                    if (conn.State == System.Data.ConnectionState.Closed)
                                                        conn.Open();
                                                    // If this insert throws, the enclosing catch skips
                                                    // both the marking and the break, so the next, older
                                                    // callback row is tried.
                                                    cmd.ExecuteNonQuery();
                                                    linktokengenerated = "Link Token Generated Successfully";

                                                    try
                                                    {
                                                        // Marking the callback as '1' keeps later polls from
                                                        // picking it up again. A failure here is ignored,
                                                        // because the token is already stored and the loop
                                                        // still ends.
                                                        string sqllinknew = "update Callbacks set status='1' where id=@id";
                                                        if (conn.State == System.Data.ConnectionState.Closed)
                                                            conn.Open();
                                                        cmd = new SqlCommand(sqllinknew, conn);
                                                        cmd.Parameters.AddWithValue("@id", ppddfid);
                                                        cmd.ExecuteNonQuery();
                                                    }
                                                    catch { }
                                                    // This leaves only the row loop. The polling loop
                                                    // ends through the status check below.
                                                    break;
                                                }
                                                catch { }
                                            }
                                        }
                                        catch { }
                                    }
                                }
                                else
                                {
                                    // The 1500 limit counts only passes where the query returned
                                    // no rows at all.
                                    if (pl > 1500)
                                        break;
                                }
                                if (linktokengenerated == "Link Token Generated Successfully")
                                {
                                    break;
                                }

                            }
                            catch { }
                        }
                    }
                    catch { }

                    // If no callback supplied a token, this is "", and the status then falls back
                    // to resceton, which is "Accepted" on this path.
                    responcetextCSharptoken = linktokengenerated;
                }


            }

            if (responcetextCSharptoken.ToString() == "")
            {
                responcetextCSharptoken = resceton.ToString();
            }

            if (!(responcetextCSharptoken.ToString() == "Link Token Generated Successfully"))
            { }
            else
            {
            }

        }



        /// <summary>
        /// Gets an access token, then posts the patient's ABHA number, address, name, gender and
        /// birth year to Global.linktokengenerateapiworkglobal. It returns "Accepted" only for HTTP
        /// 202, "" for any other status or when no access token is set, and "Error: " plus the
        /// message for exceptions caught in the try block.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncLinkContextenct(string abhanumber11, string abhaaddress, string patientname, string gender, string yeaderofdate)
        {
            string responcontddd = "";

            // The access-token call runs synchronously inside this async method and blocks until
            // GetAccessAsync completes.
            var taskzmedc = Task.Run(async () =>
            {
                string responcontdddzmedc = await GetAccessAsync();
                return responcontdddzmedc;
            });
            taskzmedc.Wait();
            string responcontddd86 = taskzmedc.Result;


            // Only a reply whose text contains "accessToken" updates the token. Otherwise
            // Global.Sessionmastername keeps whatever value it already held, and that value is
            // used for the post.
            if (responcontddd86.Contains("accessToken"))
            {

                // This parse sits outside the try block. A reply that contains "accessToken" but
                // is not valid JSON, or that lacks expiresIn, throws out of the method before any
                // request is sent, and the caller's retry loop swallows the exception.
                JObject jsonObjectac = JObject.Parse(responcontddd86);
                var accessTokenac = jsonObjectac["accessToken"];
                string acctezmecjhcd = accessTokenac.ToString();
                Global.Sessionmastername = acctezmecjhcd;
                Sessiontokevalues = acctezmecjhcd;
                var expiresInac = jsonObjectac["expiresIn"];
                string expiredtimedc = expiresInac.ToString();
            }

            try
            {
                // An empty global access token skips the post entirely, and the method returns "".
                if (!(Global.Sessionmastername == ""))
                {
                    Sessiontokevalues = Global.Sessionmastername;
                    Dictionary<string, string> dictRespdd = new Dictionary<string, string>();
                    string linktokengenerateeapi = Global.linktokengenerateapiworkglobal;
                    using (HttpClient clientlinktoken = new HttpClient())
                    {
                        // Null abhaNumber, name or year are serialised as JSON null. A null
                        // address or gender throws on ToString and is returned as an "Error: "
                        // text.
                        string jsonPayloadlinktokenjad = JsonConvert.SerializeObject(new
                        {
                            abhaNumber = abhanumber11,
                            abhaAddress = abhaaddress.ToString(),
                            name = patientname,
                            gender = gender.ToString(),
                            yearOfBirth = yeaderofdate,
                        });
                        clientlinktoken.DefaultRequestHeaders.Add("X-HIP-ID", Global.xhipmasteid.ToString());
                        clientlinktoken.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        // Every attempt carries a new GUID and the current UTC time to the
                        // millisecond with a literal Z suffix.
                        clientlinktoken.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        clientlinktoken.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        clientlinktoken.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Sessiontokevalues);

                        var content = new StringContent(jsonPayloadlinktokenjad, Encoding.UTF8, "application/json");
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
                        HttpResponseMessage responseup = await clientlinktoken.PostAsync(linktokengenerateeapi, content);
                        // Only 202 counts as success; a 200 reply takes the else branch, and the
                        // method returns "". On 202 the body is read and then replaced by the
                        // status name, so the caller compares against "Accepted".
                        if (responseup.StatusCode.Equals(HttpStatusCode.Accepted))
                        {
                            responcontddd = await responseup.Content.ReadAsStringAsync();
                            responcontddd = responseup.StatusCode.ToString();
                        }
                        else
                        {
                            dictRespdd.Add("Error Code:", responseup.StatusCode.ToString());
                            dictRespdd.Add("Erro: ", responseup.ReasonPhrase);
                        }


                    }
                }
            }
            catch (Exception ecc)
            {
                return "Error: " + ecc.Message;
            }
            return responcontddd;

        }



        /// <summary>
        /// Sends the prescription care context for the current patient id and, on acceptance,
        /// clears linktokenvaluesfocontextsession. It has no HTTP verb attribute and returns
        /// nothing.
        /// </summary>
        public void LinkContextenctPriscription(string abhanumber11, string? abhaaddress)
        {
            string? responcontddd = "";
            string? responcontddddiiocert = "";

            var taskoiue = Task.Run(async () =>
            {
                string responcontdddoiue = await SendHttpRequestAsyncLinkContextenctPriscription(abhanumber11, abhaaddress);
                return responcontdddoiue;
            });
            taskoiue.Wait();
            responcontddd = taskoiue.Result;

            // EnsureSuccessStatusCode lets any 2xx through, and the sender returns the status
            // name. A 202 gives "Accepted" and clears the field, while a 200 gives "OK" and leaves
            // it unchanged.
            if (responcontddd.Contains("Accepted"))
            {

                linktokenvaluesfocontextsession = "";
            }
            else
            { }
        }

        /// <summary>
        /// Posts one prescription care context to Global.linkcarecontextapiworkglobal, using the
        /// access token and the session link token. It returns the HTTP status name on any 2xx and
        /// "Error: " plus the message on failure.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncLinkContextenctPriscription(string abhanumber11, string? abhaaddress)
        {
            string? responcontddd = "";

            var taskaitynetuy = Task.Run(async () =>
            {
                string responcontdddaityn = await GetAccessAsync();
                return responcontdddaityn;
            });
            taskaitynetuy.Wait();
            string responcontddd8 = taskaitynetuy.Result;



            // As in the token sender, a reply without "accessToken" leaves the previous global
            // access token in use.
            if (responcontddd8.Contains("accessToken"))
            {

                JObject jsonObjectqqw = JObject.Parse(responcontddd8);
                var accessTokenqqw = jsonObjectqqw["accessToken"];
                string accesstokenzqrz = accessTokenqqw.ToString();
                Global.Sessionmastername = accesstokenzqrz;
                Sessiontokevalues = accesstokenzqrz;
                var expiresInqqw = jsonObjectqqw["expiresIn"];
                string expiredtimeqqw = expiresInqqw.ToString();
            }

            try
            {
                if (!(Global.Sessionmastername == ""))
                {
                    Sessiontokevalues = Global.Sessionmastername;

                    Dictionary<string, string> dictResp1 = new Dictionary<string, string>();

                    string datafoetafzspriscriptionidaftetafer = Global.finalabdpatientmasterid.ToString();

                    // The same id is sent as both the patient reference number and the
                    // care-context reference. It is read from Global.finalabdpatientmasterid, so
                    // the context linked is whichever id was last stored there.
                    string idmedic = Global.finalabdpatientmasterid.ToString();
                    // Fixed values: every call links one context labelled "OPD Prescription" with
                    // hiType Prescription and a count of 1.
                    string display = "OPD Prescription";
                    string hitype = "Prescription";
                    string linkcarrecontext = Global.linkcarecontextapiworkglobal;

                    using (HttpClient client = new HttpClient())
                    {
                        var request = new HttpRequestMessage(HttpMethod.Post, linkcarrecontext);
                        request.Headers.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        request.Headers.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        request.Headers.Add("X-HIP-ID", Global.xhipmasteid.ToString());
                        // This sends whatever token LinkContextenct last placed in the session.
                        // LinkContextenct must run first for this request to carry this patient's
                        // token.
                        request.Headers.Add("X-LINK-TOKEN", HttpContext.Session.GetString("XtokenSessionmastername") ?? "");
                        request.Headers.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        // The bearer token is added as a raw header string, not through the typed
                        // Authorization property.
                        request.Headers.Add("Authorization", "Bearer " + Sessiontokevalues);
                        // The body is built by string concatenation, with the ABHA number and
                        // address escaped as JSON strings. The trailing whitespace after the
                        // closing brace is part of the content.
                        var content = new StringContent("{\r\n    \"abhaNumber\": " + JsonConvert.ToString(abhanumber11) + ",\r\n    \"abhaAddress\": " + JsonConvert.ToString(abhaaddress) + ",\r\n    \"patient\": [\r\n        {\r\n            \"referenceNumber\": \"" + idmedic + "\",\r\n            \"display\": \"" + display + "\",\r\n            \"careContexts\": [\r\n                {\r\n                    \"referenceNumber\": \"" + idmedic + "\",\r\n                    \"display\": \"" + display + "\"\r\n                }\r\n            ],\r\n            \"hiType\": \"" + hitype + "\",\r\n            \"count\": 1\r\n        }\r\n    ]\r\n}\r\n\r\n\r\n ", null, "application/json");
                        request.Content = content;
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
                        var response = await client.SendAsync(request);
                        // A non-2xx reply throws here. The catch below returns "Error: " plus the
                        // exception message, which includes the status code.
                        response.EnsureSuccessStatusCode();
                        string result = await response.Content.ReadAsStringAsync();


                        responcontddd = result;
                        // The response body is discarded in favour of the status name, such as
                        // "Accepted" for 202.
                        responcontddd = response.StatusCode.ToString();
                    }
                }
            }
            catch (Exception eljkskd)
            {
                return "Error: " + eljkskd.Message;
            }
            return responcontddd;

        }

        /// <summary>
        /// Shows the default OPD view with no model.
        /// </summary>
        public IActionResult SaveOPD()
        {
            return View();
        }

        /// <summary>
        /// Checks the anti-forgery token and redirects to Home/MainOpd. The posted model is not
        /// read.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult SaveOPD(Priscription model)
        {
            return RedirectToAction("MainOpd", "Home");
        }





        /// <summary>
        /// Returns id and name pairs for one treatment category, or doctor slots when the name
        /// matches no category. chaecbonchgstatussm is always "N" and filters zipsastatus, or
        /// Status6 for doctor slots.
        /// </summary>
        private List<SelectListItem> Getchargedetailsd(int Patientid, string Treatementmasteiddd)
        {
            string? chaecbonchgstatussm;
            chaecbonchgstatussm = "N";
            string connectionstring = _configuration.GetConnectionString("DatabaseConnection");
            string Treatementname;
            Treatementname = Treatementmasteiddd.ToString();
            List<SelectListItem> userDetails = new List<SelectListItem>();
            using (SqlConnection con = new SqlConnection(connectionstring))
            {
                string query = "";
                // Names are compared exactly and case-sensitively. Pathology reads test_master and
                // Imaging reads tblradiologymaster. The four charge categories read tblchargmaster
                // and differ only in Status1: Post Charge 0, Day Care 1, PhysioTherapy 2, CGHS 4.
                if (Treatementname.ToString() == "Pathology")
                {
                    query = "select   t.status6  as 'codes',t.Test_Id as 'id',t.Test_name as 'Name',t.remark as 'Rate' from test_master t  where t.status=0    and t.zipsastatus='" + chaecbonchgstatussm + "'  order by t.Test_ID asc";
                }
                else if (Treatementname.ToString() == "Imaging")
                {
                    query = "Select distinct   t.status5 as 'codes', t.Id as 'id',t.Radiology as 'Name',t.Rate,t1.Radiologytypemaster as 'kk' from tblradiologymaster t inner join tblradiologytypemaster t1 on(t.Status1=t1.id) where t.Status='1'   and t.zipsastatus='" + chaecbonchgstatussm + "'";
                }
                else if (Treatementname.ToString() == "Post Charge")
                {
                    // Subcategory is aliased as Name so the shared reader loop below can read
                    // every category the same way.
                    query = "select distinct   status5 as 'codes', id,Categoryname,Subcategory  as 'Name',chargname,chargamount as 'Rate',Status5 as 'code' from tblchargmaster where status='0' and Status1='0'   and Status6='1'  and Statusfi1!='0' and zipsastatus='" + chaecbonchgstatussm + "' and Statusdepartment=@department";
                }
                else if (Treatementname.ToString() == "PhysioTherapy")
                {
                    query = "select distinct   status5 as 'codes', id,Categoryname,Subcategory  as 'Name',chargname,chargamount  as 'Rate',Status5 as 'code' from tblchargmaster where status='0' and Status1='2'    and Status6='1'  and Statusfi1!='0' and zipsastatus='" + chaecbonchgstatussm + "' and Statusdepartment=@department";
                }
                else if (Treatementname.ToString() == "Day Care")
                {
                    query = "select distinct  status5 as 'codes', id,Categoryname,Subcategory  as 'Name',chargname,chargamount as 'Rate',Status5 as 'code' from tblchargmaster where status='0' and Status1='1'   and Status6='1'  and Statusfi1!='0' and zipsastatus='" + chaecbonchgstatussm + "' and Statusdepartment=@department";
                }
                else if (Treatementname.ToString() == "CGHS")
                {
                    query = "select distinct  status5 as 'codes', id,Categoryname,Subcategory  as 'Name',chargname,chargamount as 'Rate',Status5 as 'code' from tblchargmaster where status='0' and Status1='4'  and Status6='1'  and Statusfi1!='0' and zipsastatus='" + chaecbonchgstatussm + "' and Statusdepartment=@department";
                }
                else
                {   int patienttreakk = 0;
                    string Treatementmasteid = "";
                    try
                    {
                        patienttreakk = Patientid;


                    }
                    catch
                    {

                    }

                    try
                    {
                        string dayofweekweek = DateTime.Now.DayOfWeek.ToString();
                        System.Data.DataSet ds = new System.Data.DataSet();
                        string checkdatecurrent;
                        string chekdateformate1 = "{0:HH}";
                        checkdatecurrent = String.Format(chekdateformate1, DateTime.Parse(DateTime.Now.ToShortTimeString().ToString())).ToString();
                        // In the fallback branch, Patientid is used as a treatment id. It returns
                        // the mapped doctors' timetable rows for today's English weekday name,
                        // such as "Monday", with Status2 '0', Status6 'N' and mapping type 'O'.
                        query = "select distinct t2.doctortimetableid as 'id',t1.Name as 'Name',t2.Status3 as 'Rate',t2.Status4 as 'Revisit',t2.Status1 as 'RegDay',t2.Status7 as 'Emer' from tbltreatmentmapping t inner join  tblteacherreg t1  on (t.doctorid=t1.RegNO) inner join tbldoctortimetable t2  on(t.doctorid=t2.doctorid) where  t.treatmentid='" + patienttreakk.ToString() + "'  and t2.day='" + dayofweekweek + "'  and t2.Status2='0' and (t2.Status6='" + chaecbonchgstatussm + "') and  t.type='O'";
                    }
                    catch
                    {
                    }
                }
                using (SqlCommand com = new SqlCommand(query))
                {
                    com.Connection = con;
                    // @department is added for every query. The pathology, imaging and doctor
                    // queries simply ignore it, and concatenating with "" turns a null department
                    // into "".
                    com.Parameters.AddWithValue("@department", "" + Global.userdepartmentassigne);
                    if (con.State == System.Data.ConnectionState.Closed)
                        con.Open();
                    using (var reader = com.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Every branch aliases its columns to id and Name, so this one loop
                            // fills the list for all categories.
                            userDetails.Add(new SelectListItem { Text = reader["Name"].ToString(), Value = reader["id"].ToString() });
                        }
                    }
                    con.Close();
                    return userDetails;
                }
            }

        }


        /// <summary>
        /// Uses the same category dispatch as Getchargedetailsd, but Patientid is the id of one
        /// item: a test, a radiology entry, a charge or a doctor timetable slot. It returns that
        /// item's Rate as both text and value.
        /// </summary>
        private List<SelectListItem> Getchargeratedetailsd(int Patientid, string Treatementmasteiddd)
        {
            string? chaecbonchgstatussm;
            chaecbonchgstatussm = "N";
            string connectionstring = _configuration.GetConnectionString("DatabaseConnection");

            List<SelectListItem> userDetails = new List<SelectListItem>();

            string Treatementname;
            Treatementname = Treatementmasteiddd.ToString();
            int patienttreakk = Patientid;
            using (SqlConnection con = new SqlConnection(connectionstring))
            {
                string query = "";
                if (Treatementname.ToString() == "Pathology")
                {
                    query = "select  t.status6  as 'codes',t.Test_Id as 'id',t.Test_name as 'Name',t.remark as 'Rate' from test_master t  where t.status=0 and t.Test_Id='" + patienttreakk.ToString() + "'  and t.zipsastatus='" + chaecbonchgstatussm + "'  order by t.Test_ID asc";
                }
                else if (Treatementname.ToString() == "Imaging")
                {
                    query = "Select distinct t.status5 as 'codes', t.Id as 'id',t.Radiology as 'Name',t.Rate,t1.Radiologytypemaster as 'kk' from tblradiologymaster t inner join tblradiologytypemaster t1 on(t.Status1=t1.id) where t.Status='1' and t.Id='" + patienttreakk.ToString() + "'  and t.zipsastatus='" + chaecbonchgstatussm + "'";
                }
                else if (Treatementname.ToString() == "Post Charge")
                {
                    // Name is not aliased in these charge queries, which works because only Rate
                    // is read below.
                    query = "select distinct status5 as 'codes', id,Categoryname,Subcategory,chargname,chargamount as 'Rate',Status5 as 'code' from tblchargmaster where status='0' and Status1='0' and id='" + patienttreakk.ToString() + "'  and Status6='1'  and Statusfi1!='0' and zipsastatus='" + chaecbonchgstatussm + "' and Statusdepartment=@department";
                }
                else if (Treatementname.ToString() == "PhysioTherapy")
                {
                    query = "select distinct status5 as 'codes', id,Categoryname,Subcategory,chargname,chargamount  as 'Rate',Status5 as 'code' from tblchargmaster where status='0' and Status1='2' and id='" + patienttreakk.ToString() + "'   and Status6='1'  and Statusfi1!='0' and zipsastatus='" + chaecbonchgstatussm + "' and Statusdepartment=@department";
                }
                else if (Treatementname.ToString() == "Day Care")
                {
                    query = "select distinct status5 as 'codes', id,Categoryname,Subcategory,chargname,chargamount as 'Rate',Status5 as 'code' from tblchargmaster where status='0' and Status1='1' and id='" + patienttreakk.ToString() + "'   and Status6='1'  and Statusfi1!='0' and zipsastatus='" + chaecbonchgstatussm + "' and Statusdepartment=@department";
                }
                else if (Treatementname.ToString() == "CGHS")
                {
                    query = "select distinct status5 as 'codes', id,Categoryname,Subcategory,chargname,chargamount as 'Rate',Status5 as 'code' from tblchargmaster where status='0' and Status1='4' and id='" + patienttreakk.ToString() + "'  and Status6='1'  and Statusfi1!='0' and zipsastatus='" + chaecbonchgstatussm + "' and Statusdepartment=@department";
                }
                else
                {
                    // The doctor branch here filters only by timetable id, with no weekday or
                    // status condition. Name joins the doctor name with the slot's start and end
                    // times.
                    query = "select distinct t2.doctortimetableid as 'id',concat(t1.Name,'-',t2.starttime,'-',t2.endtime) as 'Name',t2.Status3 as 'Rate',t2.Status4 as 'Revisit',t2.Status1 as 'RegDay',t2.Status7 as 'Emer' from tbltreatmentmapping t inner join  tblteacherreg t1  on (t.doctorid=t1.RegNO) inner join tbldoctortimetable t2  on(t.doctorid=t2.doctorid) where  t2.doctortimetableid='" + patienttreakk.ToString() + "'";
                }
                using (SqlCommand com = new SqlCommand(query))
                {
                    com.Connection = con;
                    com.Parameters.AddWithValue("@department", "" + Global.userdepartmentassigne);
                    // The connection is new, so it is opened without a state check.
                    con.Open();

                    SqlDataReader myReader5 = com.ExecuteReader();
                    while (myReader5.Read())
                    {
                        // A row with Rate 500 becomes Text "500", Value "500". A null Rate gives
                        // an empty string for both.
                        userDetails.Add(new SelectListItem { Text = myReader5["Rate"].ToString(), Value = myReader5["Rate"].ToString() });
                    }

                    con.Close();
                    return userDetails;
                }
            }

        }

        /// <summary>
        /// Returns the rate list for one item as JSON. The client reads the price from the Text or
        /// Value of the entries.
        /// </summary>
        [HttpGet]
        public JsonResult Getratedetalofchargeno(int Patientid, string Treatementmasteiddd)
        {
            List<SelectListItem> cities = Getchargeratedetailsd(Patientid, Treatementmasteiddd);
            return Json(cities);
        }



        /// <summary>
        /// Returns the full dropdown list for a category, or today's doctor slots, as JSON.
        /// </summary>
        [HttpGet]
        public JsonResult GetCitiesByDepartment(int Patientid, string Treatementmasteiddd)
        {
            List<SelectListItem> cities = Getchargedetailsd(Patientid, Treatementmasteiddd);
            return Json(cities);
        }
        /// <summary>
        /// Inline variant of Getchargedetailsd. For the fixed categories it matches one item id and
        /// caps results at 10. The doctor branch still treats Patientid as a treatment id filtered
        /// by today's weekday, and labels each slot with its doctor name, start time and end time.
        /// </summary>
        [HttpGet]
        public IActionResult GetCitiesByDepartment1(int Patientid, string Treatementmasteiddd)
        {

            string? chaecbonchgstatussm;
            chaecbonchgstatussm = "N";
            string connectionstring = _configuration.GetConnectionString("DatabaseConnection");
            string Treatementname;
            Treatementname = Treatementmasteiddd.ToString();
            List<SelectListItem> userDetails = new List<SelectListItem>();

            using (SqlConnection con = new SqlConnection(connectionstring))
            {
                string query = "";
                if (Treatementname.ToString() == "Pathology")
                {
                    query = "select top 10  t.status6  as 'codes',t.Test_Id as 'id',t.Test_name as 'Name',t.remark as 'Rate' from test_master t  where t.status=0  and t.Test_Id='" + Patientid.ToString() + "'  and t.zipsastatus='" + chaecbonchgstatussm + "'  order by t.Test_ID asc";
                }
                else if (Treatementname.ToString() == "Imaging")
                {
                    query = "Select distinct top 10  t.status5 as 'codes', t.Id as 'id',t.Radiology as 'Name',t.Rate,t1.Radiologytypemaster as 'kk' from tblradiologymaster t inner join tblradiologytypemaster t1 on(t.Status1=t1.id) where t.Status='1' and t.id='" + Patientid.ToString() + "'  and t.zipsastatus='" + chaecbonchgstatussm + "'";
                }
                else if (Treatementname.ToString() == "Post Charge")
                {
                    query = "select distinct top 10  status5 as 'codes', id,Categoryname,Subcategory  as 'Name',chargname,chargamount as 'Rate',Status5 as 'code' from tblchargmaster where status='0' and Status1='0' and id ='" + Patientid.ToString() + "'  and Status6='1'  and Statusfi1!='0' and zipsastatus='" + chaecbonchgstatussm + "' and Statusdepartment=@department";
                }
                else if (Treatementname.ToString() == "PhysioTherapy")
                {
                    query = "select distinct top 10  status5 as 'codes', id,Categoryname,Subcategory  as 'Name',chargname,chargamount  as 'Rate',Status5 as 'code' from tblchargmaster where status='0' and Status1='2' and id ='" + Patientid.ToString() + "'   and Status6='1'  and Statusfi1!='0' and zipsastatus='" + chaecbonchgstatussm + "' and Statusdepartment=@department";
                }
                else if (Treatementname.ToString() == "Day Care")
                {
                    query = "select distinct top 10  status5 as 'codes', id,Categoryname,Subcategory  as 'Name',chargname,chargamount as 'Rate',Status5 as 'code' from tblchargmaster where status='0' and Status1='1' and id ='" + Patientid.ToString() + "'   and Status6='1'  and Statusfi1!='0' and zipsastatus='" + chaecbonchgstatussm + "' and Statusdepartment=@department";
                }
                else if (Treatementname.ToString() == "CGHS")
                {
                    query = "select distinct top 10  status5 as 'codes', id,Categoryname,Subcategory  as 'Name',chargname,chargamount as 'Rate',Status5 as 'code' from tblchargmaster where status='0' and Status1='4' and id ='" + Patientid.ToString() + "'  and Status6='1'  and Statusfi1!='0' and zipsastatus='" + chaecbonchgstatussm + "' and Statusdepartment=@department";
                }
                else
                {
                    int patienttreakk = 0;
                    string Treatementmasteid = "";
                    try
                    {
                        patienttreakk = Patientid;
                    }
                    catch
                    { }

                    try
                    {
                        string dayofweekweek = DateTime.Now.DayOfWeek.ToString();
                        System.Data.DataSet ds = new System.Data.DataSet();
                        string checkdatecurrent;
                        string chekdateformate1 = "{0:HH}";
                        checkdatecurrent = String.Format(chekdateformate1, DateTime.Parse(DateTime.Now.ToShortTimeString().ToString())).ToString();
                        query = "select distinct t2.doctortimetableid as 'id',concat(t1.Name,'-',t2.starttime,'-',t2.endtime) as 'Name',t2.Status3 as 'Rate',t2.Status4 as 'Revisit',t2.Status1 as 'RegDay',t2.Status7 as 'Emer' from tbltreatmentmapping t inner join  tblteacherreg t1  on (t.doctorid=t1.RegNO) inner join tbldoctortimetable t2  on(t.doctorid=t2.doctorid) where  t.treatmentid='" + patienttreakk.ToString() + "'  and t2.day='" + dayofweekweek + "'  and t2.Status2='0' and (t2.Status6='" + chaecbonchgstatussm + "') and  t.type='O'";
                    }
                    catch
                    {
                    }
                }
                using (SqlCommand com = new SqlCommand(query))
                {
                    com.Connection = con;
                    com.Parameters.AddWithValue("@department", "" + Global.userdepartmentassigne);
                    if (con.State == System.Data.ConnectionState.Closed)
                        con.Open();
                    using (var reader = com.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            userDetails.Add(new SelectListItem { Text = reader["Name"].ToString(), Value = reader["id"].ToString() });
                        }
                    }
                    con.Close();
                }
            }
            // Projects each entry to just Text and Value, so this JSON carries two fields per
            // entry. The other two actions serialise whole SelectListItem objects.
            var prices = userDetails.Select(N => new { N.Text, N.Value }).ToList();
            var emirate = new Priscription();
            emirate.Fruitschargename = userDetails;
            return Json(prices);
        }

        /// <summary>
        /// Reads the pay modes of type 'B' as HEAD and id pairs. An exception is swallowed, and
        /// whatever rows were read before it, possibly none, are returned.
        /// </summary>
        private List<SelectListItem> Paymodefunctionferdated()
        {
            string connectionstring = _configuration.GetConnectionString("DatabaseConnection");
            List<SelectListItem> userDetails = new List<SelectListItem>();
            try
            {
                using (SqlConnection con = new SqlConnection(connectionstring))
                {
                    string query = "select id,HEAD from a100paymode where type='B'";
                    using (SqlCommand cmd1132c = new SqlCommand(query))
                    {
                        if (con.State == System.Data.ConnectionState.Closed)
                            con.Open();
                        cmd1132c.Connection = con;
                        using (var reader = cmd1132c.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                userDetails.Add(new SelectListItem { Text = reader["HEAD"].ToString(), Value = reader["id"].ToString() });
                            }
                        }
                        con.Close();
                    }
                }
            }
            catch { }
            return userDetails;
        }



    }
}
