/*
 * Serves consent-request pages and relays calls to an external health-ID gateway. Index and
 * SendRequestIndex first check a Global session marker and, when it shows no active login, delete
 * the EventChannel cookie, clear the session and redirect to the login page. Index then runs two
 * passes that mark overdue consent requests as Expired, and loads requests in a date window into
 * the model for the view. The POST actions call async helpers and block on them. Each helper first
 * calls GetAccessAsync for a bearer token, which it stores in Global.Sessionmastername and the
 * controller's Sessiontokevalues member. Most helpers also RSA-encrypt their input with Valnelor
 * before posting to an endpoint URL read from Global. Results come back as raw text: a response
 * body, a status marker, or "Error: " plus an exception message. Some actions store values in the
 * HTTP session for later steps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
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
        /// Lists consent requests for the view, after expiring overdue ones. The posted model's
        /// FirstCurrentdate and secondCurrentdate choose the date window, and the same model object
        /// is returned with Fillrecordopdcollectionreport filled in.
        /// </summary>
        public IActionResult Index(Priscription fruit)
        {
            try
            {
                // An empty marker, or the value this branch writes below, counts as logged out, so
                // every later visit also redirects until something else changes the marker.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {

                        CookieOptions cookieOptions = new CookieOptions();
                        // A cookie whose expiry is already in the past makes the browser delete
                        // it, so EventChannel is cleared along with the server session.
                        cookieOptions.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", cookieOptions);
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();
                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception)
                    {
                        // The rethrown exception is swallowed by the outer empty catch, so a
                        // failure while logging out falls through and the page is rendered instead
                        // of redirecting.
                        throw;
                    }
                }
            }
            catch
            {

            }

            // Normalises the requested start date to yyyy-MM-dd. A null value, or text that
            // DateTime.Parse rejects under the current culture, falls back to today.
            string fromDatesd = "";
            try
            {


                if (fruit.FirstCurrentdate == null)
                {
                    // Formatting through ToShortDateString and parsing it back drops the time of
                    // day, leaving midnight of the current date.
                    fromDatesd = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
                }
                else
                {
                    var paraasasasasssasasasa = fruit.FirstCurrentdate.ToString();
                    fromDatesd = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(paraasasasasssasasasa)).ToString();
                }
            }
            catch
            {
                fromDatesd = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            }

            // Same normalisation for the end date, with the same fallback to today on null or
            // unparsable input.
            string toDatesdsas = "";
            try
            {

                if (fruit.secondCurrentdate == null)
                {
                    toDatesdsas = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
                }
                else
                {
                    var paraasasasasssasasasa = fruit.secondCurrentdate.ToString();
                    toDatesdsas = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(paraasasasasssasasasa)).ToString();
                }
            }
            catch
            {
                toDatesdsas = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            }

            // First expiry pass: it uses the expiry time stored in the joined
            // a19abhanumberconsentrequestsecond rows to find consents that have run out.
            try
            {
                // The sortable yyyy-MM-dd HH:mm:ss form is passed as a string and compared against
                // TRY_CONVERT(datetime, ...) in SQL.
                var nownow2 = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                string startDatetosecond = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();

                string connnectionnnss = _configuration.GetConnectionString("DatabaseConnection");
                // Only rows with status '0', '1' or '2', a finaltoday on or before today, and a
                // second-table expiry at or before now are selected. Rows already marked Expired
                // or REVOKED are left out. TRY_CONVERT returns NULL for expiry text it cannot
                // parse, so such rows fail the comparison and are never expired here. A consent
                // with several second-table rows can appear more than once; repeating the update
                // leaves the same result.
                string drtytui = "select distinct TRY_CONVERT(datetime, t1.expiredatef),t.id, t.patientname,t.abhaaddress,t.statusd,t.hip,t.requestedby,t.expiredatef,t.consentid,t.fromdate,t.todated,t.contentrec,CONCAT(CONVERT(varchar, DATEADD(SECOND, DATEDIFF(SECOND, t.times, SYSDATETIME()), 0), 108),' ','Hours') AS 'Time' from a19abhanumberconsentrequest t inner join a19abhanumberconsentrequestsecond t1 on (t.consentid=t1.consentid)   where (t.status='0' or t.status='1' or t.status='2') and t.finaltoday<=@today and TRY_CONVERT(datetime, t1.expiredatef)<=@now and t.statusd!='Expired' and t.statusd!='REVOKED'";


                var ur11Values1 = new List<Priscription>();
                using (SqlConnection connection12 = new SqlConnection(connnectionnnss))
                {
                    SqlCommand cmd12 = new SqlCommand(drtytui, connection12);
                    cmd12.Parameters.AddWithValue("@today", startDatetosecond);
                    cmd12.Parameters.AddWithValue("@now", nownow2);
                    connection12.Open();
                    // The open reader keeps connection12 busy, so each update goes through its own
                    // connection13.
                    SqlDataReader r111 = cmd12.ExecuteReader();

                    while (r111.Read())
                    {

                        // Errors are caught per row: a failed update skips only that request, and
                        // the loop continues with the next one.
                        try
                        {
                            // Sets status '8' with statusd 'Expired'. The listing query below also
                            // includes status '8', so expired rows stay visible.
                            var rambuspgetdetails = "update a19abhanumberconsentrequest set status='8',statusd='Expired' where id=@id";


                            if (connection12.State == ConnectionState.Closed)
                            {
                                connection12.Open();
                            }
                            using SqlConnection connection13 = new SqlConnection(connnectionnnss);
                            connection13.Open();
                            cmd12 = new SqlCommand(rambuspgetdetails, connection13);
                            cmd12.Parameters.AddWithValue("@id", r111["id"].ToString());
                            cmd12.ExecuteNonQuery();
                        }
                        catch
                        {

                        }
                    }
                    r111.Close();
                }
            }
            catch
            {
            }
            // Second expiry pass: it uses the consent table's own expiredatef for rows whose
            // artifact column is null, and the same status filters and update as the first pass.
            // Rows the first pass already expired are skipped by the statusd filter.
            try
            {
                var nownow2 = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                string startDatetosecond = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();

                string connnectionnnss = _configuration.GetConnectionString("DatabaseConnection");
                string drtytui = "select t.id, t.patientname,t.abhaaddress,t.statusd,t.hip,t.requestedby,t.expiredatef,t.consentid,t.fromdate,t.todated,t.contentrec,CONCAT(CONVERT(varchar, DATEADD(SECOND, DATEDIFF(SECOND, t.times, SYSDATETIME()), 0), 108),' ','Hours') AS 'Time' from a19abhanumberconsentrequest t  where (t.status='0' or t.status='1' or t.status='2') and t.finaltoday<=@today and TRY_CONVERT(datetime, t.expiredatef)<=@now and t.statusd!='Expired' and t.statusd!='REVOKED' and artifact is null";


                var ur11Values1 = new List<Priscription>();
                using (SqlConnection connection12 = new SqlConnection(connnectionnnss))
                {
                    SqlCommand cmd12 = new SqlCommand(drtytui, connection12);
                    cmd12.Parameters.AddWithValue("@today", startDatetosecond);
                    cmd12.Parameters.AddWithValue("@now", nownow2);
                    connection12.Open();
                    SqlDataReader r111 = cmd12.ExecuteReader();

                    while (r111.Read())
                    {

                        try
                        {
                            var rambuspgetdetails = "update a19abhanumberconsentrequest set status='8',statusd='Expired' where id=@id";


                            if (connection12.State == ConnectionState.Closed)
                            {
                                connection12.Open();
                            }
                            using SqlConnection connection13 = new SqlConnection(connnectionnnss);
                            connection13.Open();
                            cmd12 = new SqlCommand(rambuspgetdetails, connection13);
                            cmd12.Parameters.AddWithValue("@id", r111["id"].ToString());
                            cmd12.ExecuteNonQuery();
                        }
                        catch
                        {

                        }
                    }
                    r111.Close();
                }
            }
            catch
            {
            }
            // Loads the listing. By default the window is the last 15 days up to today, matched
            // against finaltoday.
            try
            {
                var nownow7 = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
                string endDatetodd = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();

                DateTime dated = DateTime.Parse(DateTime.Now.ToShortDateString());
                string startDateto1d = string.Format("{0:yyyy-MM-dd}", dated.AddDays(-15)).ToString();
                // A custom window is used only when the start date differs from today. With no
                // posted dates, both dates equal today, so the window is 15 days back through
                // today. If the start date is today and the end date is something else, the posted
                // end date is ignored and the default window applies.
                if (fromDatesd != endDatetodd)
                {
                    startDateto1d = fromDatesd;
                    endDatetodd = toDatesdsas;
                }

                string connnectionnnss = _configuration.GetConnectionString("DatabaseConnection");
                // BETWEEN includes both ends of the window. Newest ids come first. The Time column
                // is the elapsed time since the times column, formatted as hh:mm:ss (style 108)
                // followed by the word Hours.
                string drtytuibtgw = "select FORMAT(times,'yyyy-MM-dd')as 'dtime',checkbutton,id, patientname,abhaaddress,statusd,hip,requestedby,expiredatef,consentid,fromdate,todated,contentrec,CONCAT(CONVERT(varchar, DATEADD(SECOND, DATEDIFF(SECOND, times, SYSDATETIME()), 0), 108),' ','Hours') AS 'Time' from a19abhanumberconsentrequest where (status='0' or status='1' or status='2' or status='8') and finaltoday BETWEEN @fromdate and @todate order by id desc";

                var ur11Values1w = new List<Priscription>();
                using (SqlConnection connection1 = new SqlConnection(connnectionnnss))
                {
                    SqlCommand cmd1 = new SqlCommand(drtytuibtgw, connection1);
                    cmd1.Parameters.AddWithValue("@fromdate", startDateto1d);
                    cmd1.Parameters.AddWithValue("@todate", endDatetodd);
                    connection1.Open();
                    SqlDataReader r11 = cmd1.ExecuteReader();

                    // Each row becomes one Priscription item for the view table. The dtime column
                    // carries the request date as yyyy-MM-dd in todayfinaldatework.
                    while (r11.Read())
                    {
                        var ur11Values11 = new Priscription();

                        // A non-numeric id makes Convert.ToInt32 throw, which ends the loop
                        // through the outer catch before the list is assigned to the model.
                        ur11Values11.ABHAautoidName = Convert.ToInt32(r11["id"].ToString());
                        ur11Values11.ABHAName = r11["patientname"].ToString();
                        ur11Values11.ABHANumberabha = r11["abhaaddress"].ToString();
                        ur11Values11.ABHAStatus = r11["statusd"].ToString();
                        ur11Values11.ABHAHIP = r11["hip"].ToString();
                        ur11Values11.ABHARequestby = r11["requestedby"].ToString();
                        ur11Values11.ABHAExpiry = r11["fromdate"].ToString();
                        ur11Values11.ABHAConsentid = r11["consentid"].ToString();
                        ur11Values11.ABHAFrom = r11["fromdate"].ToString();
                        ur11Values11.ABHAtodateExpiry = r11["todated"].ToString();
                        ur11Values11.ABHAhittypename = r11["contentrec"].ToString();
                        ur11Values11.Lastupdaetm3 = r11["Time"].ToString();
                        ur11Values11.checkbuttonstatus = r11["checkbutton"].ToString();
                        ur11Values11.todayfinaldatework = r11["dtime"].ToString();
                        ur11Values1w.Add(ur11Values11);
                    }
                    // The list is attached only after every row has been read, so a failure
                    // partway through leaves Fillrecordopdcollectionreport as it was posted.
                    fruit.Fillrecordopdcollectionreport = ur11Values1w;
                    r11.Close();
                }

            }
            catch
            {
            }


            return View(fruit);
        }
        /// <summary>
        /// Shows the form for sending a new consent request, behind the same logout guard as Index,
        /// prefilled with dates and a purpose-of-use list.
        /// </summary>
        public IActionResult SendRequestIndex()
        {

            try
            {


                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {

                        CookieOptions cookieOptions = new CookieOptions();
                        cookieOptions.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", cookieOptions);
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();
                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
            catch
            {
            }
            string fromDatesd = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            // Tomorrow as yyyy-MM-dd, placed in Curentdateforreportbilling.
            string curenddfff = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.AddDays(1).ToShortDateString())).ToString();
            // The time four hours from now, stored in secondCurrentdate as HH:mm:ss with no date
            // part. The short time pattern usually drops seconds, so at 10:25:40 this gives
            // 14:25:00, and at 22:30 it wraps to 02:30:00 with no day carried over.
            string toDatesdsas = string.Format("{0:HH:mm:ss}", DateTime.Parse(DateTime.Now.AddHours(4).ToShortTimeString())).ToString();
            Priscription ddd = new Priscription();


            // The purpose options travel to the view in the PatientGender property of the model.
            ddd.PatientGender = Purposeofrequestdetailsd();

            ddd.FirstCurrentdate = fromDatesd;
            ddd.Curentdateforreportbilling = curenddfff;
            ddd.secondCurrentdate = toDatesdsas;


            return View(ddd);
        }
        /// <summary>
        /// Builds the six fixed purpose-of-use choices in display order. Text is shown to the user
        /// and Value is the code posted back. Each loop index from 1 to 6 adds exactly one item.
        /// </summary>
        private static List<SelectListItem> Purposeofrequestdetailsd()
        {
            var items = new List<SelectListItem>();
            try
            {



                for (int i = 1; i < 7; i++)
                {
                    if (i == 1)
                    {
                        items.Add(new SelectListItem()
                        {
                            Text = "Care Management".ToString(),
                            Value = "CAREMGT".ToString()
                        });
                    }


                    else if (i == 2)
                    {
                        items.Add(new SelectListItem()
                        {
                            Text = "Break the Glass".ToString(),
                            Value = "BTG".ToString()
                        });
                    }
                    else if (i == 3)
                    {
                        items.Add(new SelectListItem()
                        {
                            Text = "Public Health".ToString(),
                            Value = "PUBHLTH".ToString()
                        });
                    }
                    else if (i == 4)
                    {
                        items.Add(new SelectListItem()
                        {
                            Text = "Healthcare Payment".ToString(),
                            Value = "HPAYMT".ToString()
                        });
                    }
                    else if (i == 5)
                    {
                        items.Add(new SelectListItem()
                        {
                            Text = "Disease Specific Healthcare Research".ToString(),
                            Value = "DSRCH".ToString()
                        });
                    }
                    else if (i == 6)
                    {
                        items.Add(new SelectListItem()
                        {
                            Text = "Self Requested".ToString(),
                            Value = "PATRQT".ToString()
                        });
                    }

                }
            }
            catch
            {

            }

            return items;
        }
        /// <summary>
        /// Requests an Aadhaar OTP for the number posted in name. On success it returns the
        /// gateway's message as plain text and keeps the transaction id in session key
        /// oldtxtidSessionmastername for the later verification step.
        /// </summary>
        [HttpPost]
        public IActionResult SearchPatientname1(string name, string email)
        {

            string aadhaarNo1 = name;
            string contentformessage = "";
            string responcontddd = "";

            string donestatus = "";


            if (aadhaarNo1 != null)
            {
                // Runs the async helper on the thread pool and blocks until it finishes, because
                // this action is synchronous.
                var task = Task.Run<string>(async () => await
                SendHttpRequestAsyncsendopd(aadhaarNo1, "encryptiondsedd"));
                task.Wait();
                string unreadCount = task.Result;

                responcontddd = unreadCount;

                // Success is detected by the substring txnId in the body. Only then is the body
                // parsed as JSON, and the message is also put in TempData for the next page.
                if (responcontddd.Contains("txnId"))
                {


                    JObject obj = JObject.Parse(responcontddd);


                    var getvalue = (obj["txnId"]).ToString();
                    donestatus = "Done";
                    contentformessage = (obj["message"]).ToString();

                    HttpContext.Session.SetString("oldtxtidSessionmastername", getvalue);
                    TempData["Messageotp"] = contentformessage.ToString();
                }


            }
            // When no message was extracted, the two failure markers become a fixed invalid-number
            // text. Any other result is passed through as is, for example TooManyRequests, an
            // "Error: ..." text, or an empty string when name was null.
            if (contentformessage.ToString() == "")
            {
                if (responcontddd.ToString() == "BadRequest" || responcontddd.ToString() == "Not")
                {
                    contentformessage = "Aadhaar Number is Not valid";
                    donestatus = "Not";
                }
                else
                {
                    contentformessage = responcontddd.ToString();
                }
            }

            return Content(contentformessage.ToString());
        }
        /// <summary>
        /// Sends the Aadhaar OTP request for enrolment. It fetches a token first, then posts the
        /// encrypted Aadhaar number with scope abha-enrol to Global.requestotpapiworkglobal.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncsendopd(string aadhaarno, string encryptiondsedd)
        {
            string contentformessage1 = "";

            var task = Task.Run<string>(async () => await
                GetAccessAsync());
            task.Wait();
            string unreadCount = task.Result;


            // The stored token is replaced only when the token response contains accessToken.
            // Otherwise the value already in Global.Sessionmastername is used for the request
            // below.
            if (unreadCount.Contains("accessToken"))
            {


                JObject obj = JObject.Parse(unreadCount);
                var getvalue = (obj["accessToken"]).ToString();
                Global.Sessionmastername = getvalue;
                Sessiontokevalues = getvalue;


                var getValueExpi = (obj["expiresIn"]).ToString();

            }

            try
            {
                if (Global.Sessionmastername != "")
                {


                    string getpublicip = Global.publicipaddress;
                    String strData = aadhaarno.ToString();
                    Sessiontokevalues = Global.Sessionmastername;

                    // Global.publicipaddress is used as the base64 public key, so the Aadhaar
                    // number is sent only in RSA-encrypted form as loginId.
                    string urValuessss = Valnelor(strData, getpublicip);
                    Dictionary<string, string> dictResp1 = new Dictionary<string, string>();


                    string getpublicipworkk = Global.requestotpapiworkglobal;



                    using (var client = new HttpClient())
                    {

                        var valuesRegisterDevice = new
                        {
                            scope = new[] { "abha-enrol" },
                            loginHint = "aadhaar",
                            loginId = urValuessss.ToString(),
                            otpSystem = "aadhaar"
                        };

                        var content = JsonConvert.SerializeObject(valuesRegisterDevice);
                        // The X-CM-ID header and Bearer token go on this client's default headers;
                        // a fresh REQUEST-ID GUID and a UTC millisecond TIMESTAMP are added per
                        // call.
                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);

                        var inputMessage1 = new StringContent(content, Encoding.UTF8, "application/json");
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        HttpResponseMessage response11;

                        var response = await client.PostAsync(getpublicipworkk, inputMessage1);

                        response11 = response;



                        if (response11.IsSuccessStatusCode)
                        {

                            var responseString = await response11.Content.ReadAsStringAsync();
                            contentformessage1 = responseString.ToString(); ;

                        }
                        else
                        {
                            // Non-success status codes collapse to the marker Not, except
                            // TooManyRequests, which is kept so the caller can show it as is.
                            contentformessage1 = response11.StatusCode.ToString();

                            if (contentformessage1 != "TooManyRequests")
                            {
                                contentformessage1 = "Not";
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from encryption, the network or the token step become "Error: " plus
                // the message, which SearchPatientname1 passes straight to the client.
                return "Error: " + ex.Message;
            }

            return contentformessage1;
        }
        /// <summary>
        /// Obtains a gateway session token by posting the client credentials and
        /// Global.grantTypework to Global.SMSapiworkglobal. It returns the raw JSON body on
        /// success, an empty string on a non-success status, and "Error: " plus the message on an
        /// exception. Callers test the result for the substring accessToken before parsing it.
        /// </summary>
        public async Task<string> GetAccessAsync()
        {
            string responcontddd = "";

            try
            {
                Dictionary<string, string> dictResp = new Dictionary<string, string>();

                string getpublicipwork = Global.SMSapiworkglobal;

                using (var client = new HttpClient())

                {

                    var valuesRegisterDevice = new
                    {
                        clientId = "YOUR_CLIENT_ID",
                        clientSecret = "YOUR_CLIENT_SECRET",
                        grantType = Global.grantTypework
                    };





                    var content = JsonConvert.SerializeObject(valuesRegisterDevice);
                    client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                    client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                    client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());

                    var inputMessage2 = new StringContent(content, Encoding.UTF8, "application/json");

                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                    HttpResponseMessage response1;





                    var response = await client.PostAsync(getpublicipwork, inputMessage2);

                    response1 = response;



                    if (response1.IsSuccessStatusCode)
                    {

                        responcontddd = await response1.Content.ReadAsStringAsync();

                    }
                    else
                    {
                        // The status details are collected only in a local dictionary, so a caller
                        // sees just the empty string.
                        dictResp.Add("Error Code:", response1.StatusCode.ToString());
                        dictResp.Add("Erro: ", response1.ReasonPhrase);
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
        /// Encrypts str with the base64 public key in secondstr and returns the ciphertext as
        /// base64. With a 2048-bit key the ciphertext is 256 bytes, which is 344 base64 characters.
        /// </summary>
        public static string Valnelor(string str, string secondstr)
        {




            string publicKey = secondstr;

            byte[] encrRes = Encrypt(str, publicKey);

            return Convert.ToBase64String(encrRes).ToString();
        }
        public static byte[] Encrypt(string data, string publicKey)
        {
            using (RSA rsa = RSA.Create())
            {

                // The key must be DER SubjectPublicKeyInfo in base64. Bad base64 throws
                // FormatException and a wrong structure throws CryptographicException, and the
                // helper callers turn either into an "Error: " result.
                rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKey), out _);
                // OAEP with SHA-1 adds random padding, so the same input gives a different
                // ciphertext on each call. With a 2048-bit key the input can be at most 214 UTF-8
                // bytes.
                var value = rsa.Encrypt(Encoding.UTF8.GetBytes(data), RSAEncryptionPadding.OaepSHA1);
                return value;
            }
        }
        [HttpPost]
        public IActionResult verifySendabhaREQUESTOTPaddressfirst(string name, string email)
        {
            string aadhaarNo1 = name + "@abdm";
            name = aadhaarNo1;
            string contentformessage = "";
            string responcontddd = "";

            string connnectionnnss = _configuration.GetConnectionString("DatabaseConnection");
            SqlConnection consd = new SqlConnection(connnectionnnss);
            int addMIS4Log = 0;
            string fetchFullName = "";
            string healthIdNo = "";
            string fullname = "";
            try
            {

                var task = Task.Run<string>(async () => await
                Abhaaddresssurecrdsrecodkdworking(aadhaarNo1, "encryptiondsedd"));
                task.Wait();
                responcontddd = task.Result;

                // A body that is not JSON, or that lacks healthIdNumber or fullName, throws here.
                // The catch then leaves contentformessage empty.
                JObject obj = JObject.Parse(responcontddd);
                healthIdNo = (obj["healthIdNumber"]).ToString();
                fetchFullName = (obj["fullName"]).ToString();
                contentformessage = fetchFullName;
                fullname = contentformessage;

            }
            catch
            {
            }

            // success is true in every case, so the client must treat an empty contentformessage
            // as a failed lookup.
            return Json(new { success = true, contentformessage });
        }
        /// <summary>
        /// Searches the gateway for an ABHA address after fetching a token. It posts the address as
        /// plain JSON to Global.phrabhasearchapiworkglobal with its own request headers.
        /// </summary>
        private async Task<string> Abhaaddresssurecrdsrecodkdworking(string aadhaarno, string encryptiondsedd)
        {
            string contentformessage1 = "";

            var task = Task.Run<string>(async () => await
                GetAccessAsync());
            task.Wait();
            string unreadCount = task.Result;


            if (unreadCount.Contains("accessToken"))
            {


                JObject obj = JObject.Parse(unreadCount);
                var getvalue = (obj["accessToken"]).ToString();
                Global.Sessionmastername = getvalue;
                Sessiontokevalues = getvalue;


                var getValueExpi = (obj["expiresIn"]).ToString();

            }

            try
            {
                if (Global.Sessionmastername != "")
                {


                    string getpublicip = Global.publicipaddress;
                    String strData = aadhaarno.ToString();
                    Sessiontokevalues = Global.Sessionmastername;

                    // The encryption still runs even though the body below sends strData. A
                    // malformed Global key therefore throws and yields an "Error: " result.
                    var urValuessss = Valnelor(strData, getpublicip);
                    Dictionary<string, string> dictResp1 = new Dictionary<string, string>();

                    string getpublicipworkk = Global.abhaaddressverifyusingaadharcardnootpapi;



                    var client = new HttpClient();
                    var request = new HttpRequestMessage(HttpMethod.Post, Global.phrabhasearchapiworkglobal);

                    request.Headers.Add("REQUEST-ID", Guid.NewGuid().ToString());
                    request.Headers.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                    // The Authorization header is added as raw text here, instead of through an
                    // AuthenticationHeaderValue.
                    request.Headers.Add("Authorization", "Bearer " + Sessiontokevalues);
                    var mgm = JsonConvert.SerializeObject(new { abhaAddress = strData.ToString() }, Formatting.Indented);
                    var content = new StringContent(mgm, null, "application/json");
                    request.Content = content;
                    HttpResponseMessage response11;

                    response11 = await client.SendAsync(request); ;



                    if (response11.IsSuccessStatusCode)
                    {


                        var responseString = await response11.Content.ReadAsStringAsync();
                        contentformessage1 = responseString.ToString(); ;

                    }
                    else
                    {
                        dictResp1.Add("Error Code:", response11.StatusCode.ToString());
                        dictResp1.Add("Erro: ", response11.ReasonPhrase);
                        // On failure the reason phrase is returned. The caller cannot parse it as
                        // JSON, so it shows an empty name.
                        contentformessage1 = response11.ReasonPhrase;
                    }


                }
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;
            }

            return contentformessage1;
        }
        /// <summary>
        /// Requests an OTP for logging in with an ABHA address and verifying a mobile number. It
        /// posts the encrypted address with scopes abha-address-login and mobile-verify and
        /// otpSystem abdm to Global.abhaaddressverifyusingaadharcardnootpapi. A non-success status
        /// gives an empty string.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncverifySendabhaREQUESTOTPaddressfirst(string aadhaarno, string encryptiondsedd)
        {
            string responcontddd = "";

            var task = Task.Run<string>(async () => await
                GetAccessAsync());
            task.Wait();
            string unreadCount = task.Result;


            if (unreadCount.Contains("accessToken"))
            {


                JObject obj = JObject.Parse(unreadCount);
                var getvalue = (obj["accessToken"]).ToString();
                Global.Sessionmastername = getvalue;
                Sessiontokevalues = getvalue;


                var getValueExpi = (obj["expiresIn"]).ToString();

            }

            try
            {
                if (Global.Sessionmastername != "")
                {


                    string getpublicip = Global.publicipaddress;
                    String strData = aadhaarno.ToString();
                    Sessiontokevalues = Global.Sessionmastername;

                    var urValuessss = Valnelor(strData, getpublicip);
                    Dictionary<string, string> dictResp = new Dictionary<string, string>();

                    string getpublicipworkk = Global.abhaaddressverifyusingaadharcardnootpapi;



                    using (var client = new HttpClient())
                    {

                        var valuesRegisterDevice = new
                        {
                            scope = new[] { "abha-address-login", "mobile-verify" },
                            loginHint = "abha-address",
                            loginId = urValuessss.ToString(),
                            otpSystem = "abdm"
                        };

                        var content = JsonConvert.SerializeObject(valuesRegisterDevice);
                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);

                        var inputMessage1 = new StringContent(content, Encoding.UTF8, "application/json");
                        // Unlike the other helpers, this one limits the process-wide
                        // ServicePointManager setting to TLS 1.2 alone.
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12; // Force TLS 1.2
                        HttpResponseMessage response11;

                        var response = await client.PostAsync(getpublicipworkk, inputMessage1);

                        response11 = response;



                        if (response11.IsSuccessStatusCode)
                        {

                            responcontddd = await response11.Content.ReadAsStringAsync();


                        }
                        else
                        {
                            dictResp.Add("Error Code:", response11.StatusCode.ToString());
                            dictResp.Add("Erro: ", response11.ReasonPhrase);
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
        /// Verifies the posted value through the helper below and returns its message text, or the
        /// raw response when there is no message.
        /// </summary>
        [HttpPost]
        public IActionResult verifyadharcardrequestOTPVarifysecondfirastdetailsd(string name, string email)
        {

            string aadhaarNo1 = name;
            string contentformessage = "";
            string responcontddd = "";



            if (aadhaarNo1 != null)
            {
                var task = Task.Run<string>(async () => await
                SendHttpRequestAsyncverifyverifyverifyadharcardrequestOTPVarifysecondfirastdetailsd(aadhaarNo1, "encryptiondsedd"));
                task.Wait();
                string unreadCount = task.Result;

                responcontddd = unreadCount;

                // When message appears, the whole raw response is kept in session key
                // finalrecordvaluetakeintextbox for a later page, and only its message field is
                // returned.
                if (responcontddd.Contains("message"))
                {

                    HttpContext.Session.SetString("finalrecordvaluetakeintextbox", responcontddd.ToString());
                    JObject obj = JObject.Parse(responcontddd);


                    contentformessage = (obj["message"]).ToString();



                }


            }
            // An empty result, or any response without message, is returned unchanged as the
            // content body.
            if (contentformessage.ToString() == "")
            {
                contentformessage = responcontddd.ToString();
            }

            return Content(contentformessage.ToString());
        }
    }
}
