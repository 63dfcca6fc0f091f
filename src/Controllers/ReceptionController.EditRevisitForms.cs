/*
 * Reception-desk actions in the same controller load an existing patient visit for editing, look
 * visits up by UHID, phone number or today's date, and ask a remote service for an OTP. The
 * Regular, Regularcharge and RegularAdvance actions store a visit detail id in session under
 * Autopatientregularpatient and then redirect, and IndexOPDupdatew and Indexupdate read that key
 * to load one visit's demographics. RegularAdvance can also leave an ABHA address in session,
 * which Indexupdate uses once and then clears. The OTP action and its helper pass a transaction id
 * forward through session, and they share a bearer token through Global and the Sessiontokevalues
 * field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Http;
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
    public partial class ReceptionController : Controller
    {
        /// <summary>
        /// Renders the edit form for the visit whose detail id Regular or Regularcharge last stored
        /// in session, with every dropdown filled even when the visit lookup fails.
        /// </summary>
        public IActionResult IndexOPDupdatew()
        {
            try
            {
                // An empty Global.sessionstatusactiveandclose, or the logout marker value, counts
                // as no active login. When either holds, the request is logged out and sent to the
                // login page instead of loading patient data.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions option = new CookieOptions();
                        // A cookie whose expiry is already past tells the browser to delete
                        // EventChannel.
                        option.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", option);
                        // Writing the marker back means later requests also take this logout
                        // branch until something else changes the global status.
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();
                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception ex)
                    {
                        // The rethrow is caught by the outer empty catch, so if the logout steps
                        // throw, the action goes on and renders the page anyway.
                        throw;
                    }
                }
            }
            catch
            {
            }
            // Dropdowns are filled before the query, so the view still has its lists if the visit
            // lookup throws and usersinfo is left unset.
            Priscription viewModel = new Priscription();
            viewModel.ComDrrefrencedropdown = drrefrencedropdown();
            viewModel.paytenttypelist = Patienttypedropdown();
            viewModel.companynamelist = companynamedropdown();
            viewModel.insurancecompanylist = insurancecompnaydropdown();
            viewModel.tpanamelist = tpamasterdropdown();
            viewModel.Fruits = PopulateFruits();
            viewModel.Fruitschargename = PopulateFruitsnew();
            viewModel.Paymodedetailsdlist = Paymodefunctionferdated();
            viewModel.PatientGender = PatientGenderdetailsd();
            string mc = "";
            string connString = _configuration.GetConnectionString("DatabaseConnection");
            string vd = HttpContext.Session.GetString("Autopatientregularpatient");
            string ad = vd;
            // Today is turned into yyyy-MM-dd by formatting and reparsing the short date string.
            // It is the end point for the age calculation below.
            string zd = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(System.DateTime.Now.ToShortDateString())).ToString();
            string bd = "";
            try
            {
                // The rows are grouped by rep_detailid itself, so Max(rep_detailid) is just that
                // row's id and the query gives at most one row per matching detail record.
                // checkdate is read as the date of birth and formatted yyyy-MM-dd.
                string sqlwt = "select t1.abhanumber,t1.abhaaddress,t.patinetage,t.[20newrecord5] as 'uh',t1.opdnoipdno,t.Patientname as 'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,'' as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t1.abhaaddress as 'voteridcard',t1.abhanumber as 'pancard',t.fname,t.sname,t.lname,t.state,t.distincd,t.pincode,Format(t.checkdate,'yyyy-MM-dd') as 'dateofbirthdae' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  where  t1.rep_detailid=@repdetailid  group by t.patinetage,t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.remark,t.patinetage,t.remark,t1.abhaaddress ,t1.abhanumber,t.fname,t.sname,t.lname,t.state,t.distincd,t.pincode,t.checkdate,t1.abhanumber,t1.abhaaddress order by t1.opdnoipdno desc";
                var settings = new List<Priscription>();
                using (SqlConnection conn = new SqlConnection(connString))
                {
                    SqlCommand cmdwt = new SqlCommand(sqlwt, conn);
                    // With no stored id, an empty string is bound rather than null, so the command
                    // can still run.
                    cmdwt.Parameters.AddWithValue("@repdetailid", ad ?? "");
                    conn.Open();
                    SqlDataReader reader = cmdwt.ExecuteReader();
                    while (reader.Read())
                    {
                        Priscription user = new Priscription();
                        user.firstname = reader["fname"].ToString();
                        user.secondname = reader["sname"].ToString();
                        user.lastname = reader["lname"].ToString();
                        user.dateofbirthabhanew = reader["dateofbirthdae"].ToString();
                        var DateofBirth = reader["dateofbirthdae"].ToString();
                        user.stateNamekddk = reader["state"].ToString();
                        user.districtNamekddk = reader["distincd"].ToString();
                        user.pinCodekddk = reader["pincode"].ToString();
                        // Convert.ToInt32 throws on a DBNull column, and the outer catch then
                        // drops every row read so far.
                        user.Uhidautoid = Convert.ToInt32(reader["un"]);
                        user.ComUhidno = reader["uh"].ToString();
                        user.OPDOpdno = Convert.ToInt32(reader["opdnoipdno"]);
                        user.ComPatientName = reader["Patientname1"].ToString();
                        user.Comfathername = reader["Fathername"].ToString();
                        user.ComAdharcardno = reader["adharcard"].ToString();
                        user.mobilekddk = reader["phno"].ToString();
                        user.OPDDoctorName = reader["dr"].ToString();
                        user.addresdkddk = reader["address"].ToString();
                        user.Comsex = reader["Sex"].ToString();
                        bd = reader["Sex"].ToString();
                        user.Patietnautoid = Convert.ToInt32(reader["PatientID"]);
                        // Every visit loaded here is marked "R", as are the searched rows in
                        // Mainindex.
                        user.patienttyperegularorno = "R";
                        // This second write replaces the Aadhaar value set a few lines up, so
                        // ComAdharcardno ends up holding the ABHA number.
                        user.ComAdharcardno = reader["abhanumber"].ToString();
                        user.ComABHAAdharcardAddress = reader["abhaaddress"].ToString();
                        string agecode = "";
                        try
                        {
                            DateTime date1 = DateTime.Parse(DateofBirth.ToString());
                            DateTime date2 = DateTime.Parse(zd.ToString());
                            TimeSpan difference = date2.Subtract(date1);
                            // Adding the span to DateTime.MinValue turns a day count into calendar
                            // parts, and subtracting 1 from each part gives elapsed years, months
                            // and days. For example, a 40-day span lands on the tenth of the
                            // second month of year 1, which gives 0 years, 1 month and 9 days, so
                            // the text is "1 Months/9 Days".
                            DateTime age = DateTime.MinValue + difference;
                            int years = age.Year - 1;
                            int month = age.Month - 1;
                            int day = age.Day - 1;
                            // Years show only when nonzero, and months likewise. A 365-day span
                            // lands on the first day of year 2, so the text is "1 Yrs/0 Days".
                            if (years != 0)
                            {
                                agecode = years.ToString() + " " + "Yrs";
                            }
                            if (month != 0)
                            {
                                if (agecode == "")
                                {
                                    agecode = month.ToString() + " " + "Months";
                                }
                                else
                                {
                                    agecode = agecode + "/" + month.ToString() + " " + "Months";
                                }
                            }
                            // Both branches append a Days part, so the text always ends with one.
                            // A zero span yields "0 Days".
                            if (day != 0)
                            {
                                if (agecode == "")
                                {
                                    agecode = day.ToString() + " " + "Days";
                                }
                                else
                                {
                                    agecode = agecode + "/" + day.ToString() + " " + "Days";
                                }
                            }
                            else
                            {
                                if (agecode == "")
                                {
                                    agecode = day.ToString() + " " + "Days";
                                }
                                else
                                {
                                    agecode = agecode + "/" + day.ToString() + " " + "Days";
                                }
                            }
                        }
                        catch
                        {
                        }

                        // The text stays empty when the birth date is missing or can't be parsed.
                        // It also stays empty when the birth date is later than today, because
                        // adding a negative span to MinValue throws and the catch swallows it.
                        user.PatientAge = agecode.ToString();
                        // Any sex value other than exactly "Male" maps to id 2. The SelectListItem
                        // list below pairs 1 with Male and 2 with Female.
                        if (bd.ToString() == "Male")
                        {
                            viewModel.gendermasterid = 1;
                        }
                        else
                        {
                            viewModel.gendermasterid = 2;
                        }
                        List<SelectListItem> items2 = new List<SelectListItem>
                          {
                            new SelectListItem{ Text="Male", Value = "1"},
                            new SelectListItem{ Text="Female", Value = "2"}
                        };
                        // A value that is neither "Male" nor "Female" leaves both items
                        // unselected, although gendermasterid is still set to 2.
                        if (bd != null)
                        {
                            if (bd.ToString() == "Male")
                            {
                                items2[0].Selected = true;
                            }
                            else if (bd.ToString() == "Female")
                            {
                                items2[1].Selected = true;
                            }
                        }
                        // This replaces the list from PatientGenderdetailsd on each row read, so
                        // the last row decides the final list.
                        viewModel.PatientGender = items2;
                        settings.Add(user);
                    }
                    viewModel.usersinfo = settings;
                }
            }
            catch
            {

            }
            // If the query failed, usersinfo is never assigned and the view gets only the
            // dropdowns.
            return View(viewModel);
        }

        /// <summary>
        /// Stores the chosen visit detail id for Indexupdate to load. This has to happen before the
        /// redirect, because Indexupdate reads only from session.
        /// </summary>
        public IActionResult Regular(string data1)
        {
            try
            {
                HttpContext.Session.SetString("Autopatientregularpatient", data1);
            }
            catch
            {
                return BadRequest();
            }
            return RedirectToAction("Indexupdate");
        }

        /// <summary>
        /// Works like Regular, but sends the user on to Indexupdatecharge with the same session key
        /// set.
        /// </summary>
        public IActionResult Regularcharge(string data1)
        {
            try
            {
                HttpContext.Session.SetString("Autopatientregularpatient", data1);
            }
            catch
            {
                return BadRequest();
            }
            return RedirectToAction("Indexupdatecharge");
        }

        /// <summary>
        /// data1, data2 and data3 must be non-null, because ToString is called on each before any
        /// try. data3 is stripped of dashes, so "12-34-56" becomes "123456", and is matched against
        /// the stored ABHA number to decide between a new registration and an update.
        /// </summary>
        public IActionResult RegularAdvance(string data1, string data2, string data3)
        {
            string abhadetails = "1";
            // Indexupdate takes this value as the ABHA address in preference to the database
            // value, and clears it after one use.
            HttpContext.Session.SetString("TokenProcessAbhaddress", data1.ToString());
            string Stringdf = "";
            string tr = data3.ToString();
            Stringdf = tr.Replace("-", string.Empty);
            HttpContext.Session.SetString("scaneandsaretokenno", data2.ToString());
            try
            {
                string connstring = _configuration.GetConnectionString("DatabaseConnection");
                using SqlConnection conn = new SqlConnection(connstring);

                // top 1 with a descending rep_detailid order picks the most recent visit for that
                // ABHA number.
                string Sqlcn1234 = "select top 1 t.repid,t1.rep_detailid from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid) where t1.abhanumber=@abhanumber order by t1.rep_detailid desc";
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                SqlCommand cmd12345z = new SqlCommand(Sqlcn1234, conn);
                cmd12345z.Parameters.AddWithValue("@abhanumber", Stringdf.ToString());
                SqlDataAdapter da12345 = new SqlDataAdapter(cmd12345z);
                DataSet dt12345 = new DataSet();
                da12345.Fill(dt12345);
                // TokenProcessDetailsd ends up "1" in both branches. Only abhadetails and the
                // stored visit id differ.
                if (dt12345 == null || dt12345.Tables[0].Rows.Count == 0)
                {
                    abhadetails = "1";
                    HttpContext.Session.SetString("TokenProcessDetailsd", "1");
                }
                else
                {
                    // This is the latest visit's detail id, and Indexupdate will load it through
                    // the Autopatientregularpatient key.
                    var ID = dt12345.Tables[0].Rows[0]["rep_detailid"].ToString();
                    HttpContext.Session.SetString("TokenProcessDetailsd", "1");
                    abhadetails = "2";
                    try
                    {
                        HttpContext.Session.SetString("Autopatientregularpatient", ID);
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            // A query exception also leaves abhadetails at "1", so any failure sends the user to
            // Index as a new patient.
            if (abhadetails == "1")
            {
                return RedirectToAction("Index");
            }
            else
            {
                return RedirectToAction("Indexupdate");
            }
        }

        /// <summary>
        /// Sends an OTP request for the given value and returns the service's message. If the reply
        /// has no txnId or gives an empty message, the raw reply text is returned. A null name
        /// returns an empty response. email is not read.
        /// </summary>
        [HttpPost]
        public IActionResult AlternetsendOTPnew(string name, string email)
        {
            var aadhaarNo1 = name;
            string response1 = "";
            string messageList1 = "";
            if (aadhaarNo1 != null)
            {
                // The async helper is run on the thread pool and waited on synchronously, so the
                // action returns only after the remote call finishes.
                var task1 = Task.Run<string>(async () => await SendHttpRequestAsyncalternetopdnew(aadhaarNo1, "encryptiondsedd"));
                task1.Wait();
                response1 = task1.Result;
                // A quick substring check for txnId comes before JSON parsing, so error text such
                // as a reason phrase is never parsed.
                if (response1.Contains("txnId"))
                {
                    JObject jResult = JObject.Parse(response1);
                    var Otp12345 = (string)jResult["txnId"];
                    // The new transaction id replaces the one the helper just sent, so the next
                    // call chains from this reply.
                    HttpContext.Session.SetString("oldtxtidSessionmastername", Otp12345.ToString());
                    messageList1 = (string)jResult["message"];
                }
            }
            if (messageList1.ToString() == "")
            {
                messageList1 = response1.ToString();
            }
            return Content(messageList1.ToString());
        }
        /// <summary>
        /// Gets a fresh access token, then posts an OTP request carrying the previous transaction
        /// id from session. It returns the response body on success, the reason phrase on an HTTP
        /// error, or "Error: " plus the exception message if it throws.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncalternetopdnew(string aadhaarno, string encryptiondsedd)
        {
            string response = "";
            // GetAccessAsync is waited on synchronously before anything is sent.
            var task2 = Task.Run<string>(async () => await GetAccessAsync());
            task2.Wait();
            var details = task2.Result;
            // When the token reply has no accessToken, the value already in
            // Global.Sessionmastername is used as it stands.
            if (details.Contains("accessToken"))
            {
                JObject jResult = JObject.Parse(details);
                var accesstoken = (string)jResult["accessToken"];
                // The token goes into a Global member and into the controller field, and
                // Sessiontokevalues is copied again from Global before the request is built.
                Global.Sessionmastername = accesstoken.ToString();
                Sessiontokevalues = accesstoken.ToString();
                var expiresIn = (string)jResult["expiresIn"];
            }
            try
            {
                // An empty global token skips the request, and the method returns an empty string.
                if (Global.Sessionmastername != "")
                {
                    string author = Global.publicipaddress;

                    string aadhaarno2 = aadhaarno.ToString();
                    Sessiontokevalues = Global.Sessionmastername;
                    // Valnelor builds the loginId from the input and Global.publicipaddress.
                    var resultregular = Valnelor(aadhaarno2, author);
                    Dictionary<string, string> dictResp = new Dictionary<string, string>();
                    String url2 = Global.requestotpapiworkglobal;
                    using (var client = new HttpClient())
                    {


                        // The txnId comes from the previous step's session value, or is empty on
                        // the first call. The scopes ask for enrolment and mobile verification
                        // with a mobile login hint.
                        var body = JsonConvert.SerializeObject(new
                        {
                            txnId = (HttpContext.Session.GetString("oldtxtidSessionmastername") ?? "").ToString(),
                            scope = new string[] { "abha-enrol", "mobile-verify" },
                            loginHint = "mobile",
                            loginId = resultregular.ToString(),
                            otpSystem = "abdm"

                        });
                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        // Each request gets a new GUID as REQUEST-ID and the current UTC time with
                        // milliseconds, in ISO 8601 form with a Z suffix, as TIMESTAMP.
                        client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Sessiontokevalues);
                        var data = new StringContent(body, Encoding.UTF8, "application/json");
                        // Setting ServicePointManager.SecurityProtocol changes a process-wide
                        // setting, not just this client.
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        HttpResponseMessage response11 = await client.PostAsync(url2, data);
                        if (response11.IsSuccessStatusCode)
                        {
                            string responseBody1 = await response11.Content.ReadAsStringAsync();
                            response = responseBody1;
                            return response;
                        }
                        else
                        {
                            // dictResp is filled but not returned. The caller sees only the reason
                            // phrase.
                            dictResp.Add("Error Code:", response11.StatusCode.ToString());
                            dictResp.Add("Erro: ", response11.ReasonPhrase);
                            response = response11.ReasonPhrase;
                            return response;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;
            }
            // This is reached only when the global token is empty, and it returns the initial
            // empty string.
            return response;
        }

        /// <summary>
        /// Searches visits by UHID first, then by phone number, and otherwise lists all visits
        /// dated today. The rows are shown without the edit dropdowns.
        /// </summary>
        [HttpPost]
        public ActionResult Mainindex(Priscription model)
        {
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions option = new CookieOptions();
                        option.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", option);
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();
                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception ex)
                    {
                        throw;
                    }
                }
            }
            catch
            {

            }
            string UHID = "";
            try
            {
                if (model.ComUhidno == null)
                {
                    UHID = "";
                }
                else
                {
                    // Only the text after the last dash is used, so "ABC-00153" searches for
                    // "00153". A value with no dash is used whole.
                    UHID = model.ComUhidno.ToString().Split('-').Last();
                }
            }
            catch
            {
            }
            string mobilerno = "";
            try
            {
                if (model.PhoneNumber == null)
                {
                    mobilerno = "";
                }
                else
                {
                    mobilerno = model.PhoneNumber.ToString();
                }
            }
            catch
            {
            }
            string connString = _configuration.GetConnectionString("DatabaseConnection");
            Priscription viewModel = new Priscription();
            var zd = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(System.DateTime.Now.ToShortDateString())).ToString();
            var ym = String.Format("{0:hh:mm tt}", DateTime.Parse(System.DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                string sqlwt = "";
                string firstregular = "N";
                // The order of precedence is UHID, then phone, then today. A UHID search takes one
                // row through top 1, while a phone search can return several.
                if (UHID != "")
                {
                    // Rows from a UHID or phone search are marked "R". Rows from today's listing
                    // keep "N".
                    sqlwt = "select top 1 t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)   where   t1.goudno=@uhid  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t1.abhanumber,t1.abhaaddress order by t.repid, t1.opdnoipdno desc ";
                    firstregular = "R";
                }
                else if (mobilerno != "")
                {
                    sqlwt = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)   where   t.phno=@phno  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t1.abhanumber,t1.abhaaddress order by t.repid, t1.opdnoipdno desc ";
                    firstregular = "R";
                }
                else
                {
                    // This branch matches Currentdate against today's yyyy-MM-dd text built above.
                    sqlwt = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)   where t1.Currentdate='" + zd.ToString() + "'  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t1.abhanumber,t1.abhaaddress order by t.repid, t1.opdnoipdno desc ";
                }
                var settings = new List<Priscription>();
                using (SqlConnection conn = new SqlConnection(connString))
                {
                    SqlCommand cmdwt = new SqlCommand(sqlwt, conn);
                    // Both parameters are always added. SQL Server ignores the one the chosen
                    // query does not reference.
                    cmdwt.Parameters.AddWithValue("@uhid", UHID);
                    cmdwt.Parameters.AddWithValue("@phno", mobilerno);
                    conn.Open();
                    SqlDataReader reader = cmdwt.ExecuteReader();
                    while (reader.Read())
                    {
                        Priscription user = new Priscription();
                        user.Uhidautoid = Convert.ToInt32(reader["un"]);
                        user.ComUhidno = reader["uh"].ToString();
                        user.OPDOpdno = Convert.ToInt32(reader["opdnoipdno"]);
                        user.ComPatientName = reader["Patientname1"].ToString();
                        user.Comfathername = reader["Fathername"].ToString();
                        user.ComAdharcardno = reader["adharcard"].ToString();
                        user.ComPhoneno = reader["phno"].ToString();
                        user.OPDDoctorName = reader["dr"].ToString();
                        user.ComAddress = reader["address"].ToString();
                        user.Comsex = reader["Sex"].ToString();
                        user.ABHANumber = reader["abhanumber"].ToString();
                        user.PreferredAbhaAddress = reader["abhaaddress"].ToString();
                        user.Patietnautoid = Convert.ToInt32(reader["PatientID"]);
                        user.patienttyperegularorno = firstregular;
                        settings.Add(user);
                    }
                    // As in the edit actions, a read failure leaves usersinfo unset and the view
                    // is rendered empty.
                    viewModel.usersinfo = settings;
                }
            }
            catch
            {

            }
            return View(viewModel);
        }
        /// <summary>
        /// Loads the visit chosen by Regular or RegularAdvance for editing. It also sets
        /// FirstCurrentdate, and it settles the ABHA address from one-time session values before
        /// the database value.
        /// </summary>
        public IActionResult Indexupdate()
        {
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions option = new CookieOptions();
                        option.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", option);
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();
                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception ex)
                    {
                        throw;
                    }
                }
            }
            catch
            {

            }
            // Today as yyyy-MM-dd serves both as FirstCurrentdate and as the end point of the age
            // calculation.
            string companysetup = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(System.DateTime.Now.ToShortDateString())).ToString();
            Priscription viewModel = new Priscription();
            viewModel.ComDrrefrencedropdown = drrefrencedropdown();
            viewModel.paytenttypelist = Patienttypedropdown();
            viewModel.companynamelist = companynamedropdown();
            viewModel.insurancecompanylist = insurancecompnaydropdown();
            viewModel.tpanamelist = tpamasterdropdown();
            viewModel.Fruits = PopulateFruits();
            viewModel.Fruitschargename = PopulateFruitsnew();
            viewModel.Paymodedetailsdlist = Paymodefunctionferdated();
            viewModel.PatientGender = PatientGenderdetailsd();
            viewModel.FirstCurrentdate = companysetup;
            string mcd = "";
            string connString = _configuration.GetConnectionString("DatabaseConnection");
            string vd = HttpContext.Session.GetString("Autopatientregularpatient");
            string ad = vd;
            string bd = "";
            try
            {
                // This is the same one-visit query as IndexOPDupdatew, keyed by the detail id in
                // session.
                string sqlwt = "select t1.abhanumber,t1.abhaaddress,t.patinetage,t.[20newrecord5] as 'uh',t1.opdnoipdno,t.Patientname as 'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,'' as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t1.abhaaddress as 'voteridcard',t1.abhanumber as 'pancard',t.fname,t.sname,t.lname,t.state,t.distincd,t.pincode,Format(t.checkdate,'yyyy-MM-dd') as 'dateofbirthdae' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  where  t1.rep_detailid=@repdetailid  group by t.patinetage,t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.remark,t.patinetage,t.remark,t1.abhaaddress,t1.abhanumber,t.fname,t.sname,t.lname,t.state,t.distincd,t.pincode,t.checkdate,t1.abhanumber,t1.abhaaddress order by t1.opdnoipdno desc";
                var settings = new List<Priscription>();
                using (SqlConnection conn = new SqlConnection(connString))
                {
                    SqlCommand cmdwt = new SqlCommand(sqlwt, conn);
                    cmdwt.Parameters.AddWithValue("@repdetailid", ad ?? "");
                    conn.Open();
                    SqlDataReader reader = cmdwt.ExecuteReader();
                    while (reader.Read())
                    {
                        Priscription user = new Priscription();
                        user.firstname = reader["fname"].ToString();
                        user.secondname = reader["sname"].ToString();
                        user.lastname = reader["lname"].ToString();
                        user.dateofbirthabhanew = reader["dateofbirthdae"].ToString();
                        var DateofBirth = reader["dateofbirthdae"].ToString();
                        user.stateNamekddk = reader["state"].ToString();
                        user.districtNamekddk = reader["distincd"].ToString();
                        user.pinCodekddk = reader["pincode"].ToString();
                        user.Uhidautoid = Convert.ToInt32(reader["un"]);
                        user.ComUhidno = reader["uh"].ToString();
                        user.OPDOpdno = Convert.ToInt32(reader["opdnoipdno"]);
                        user.ComPatientName = reader["Patientname1"].ToString();
                        user.Comfathername = reader["Fathername"].ToString();
                        user.ComAdharcardno = reader["adharcard"].ToString();
                        user.mobilekddk = reader["phno"].ToString();
                        user.OPDDoctorName = reader["dr"].ToString();
                        user.addresdkddk = reader["address"].ToString();
                        user.Comsex = reader["Sex"].ToString();
                        bd = reader["Sex"].ToString();
                        user.Patietnautoid = Convert.ToInt32(reader["PatientID"]);
                        user.patienttyperegularorno = "R";
                        user.ComAdharcardno = reader["abhanumber"].ToString();
                        // The order of precedence is a non-empty TokenProcessAbhaddress from
                        // RegularAdvance, then a differing pdfABHAAddressid, then the database
                        // value. Each session value is cleared once used, so it applies to one
                        // load only.
                        if ((HttpContext.Session.GetString("TokenProcessAbhaddress") ?? "") == "")
                        {
                            // A session value equal to the stored address changes nothing. It is
                            // only cleared.
                            if (reader["abhaaddress"].ToString() == (HttpContext.Session.GetString("pdfABHAAddressid") ?? ""))
                            {
                                user.ComABHAAdharcardAddress = reader["abhaaddress"].ToString();
                                HttpContext.Session.SetString("pdfABHAAddressid", "");
                            }
                            else if ((HttpContext.Session.GetString("pdfABHAAddressid") ?? "") == "")
                            {
                                user.ComABHAAdharcardAddress = reader["abhaaddress"].ToString();
                            }
                            else
                            {
                                // A differing session address overrides the database value, for
                                // example one chosen after the record was saved.
                                user.ComABHAAdharcardAddress = (HttpContext.Session.GetString("pdfABHAAddressid") ?? "");
                                HttpContext.Session.SetString("pdfABHAAddressid", "");
                            }
                        }
                        else
                        {
                            user.ComABHAAdharcardAddress = (HttpContext.Session.GetString("TokenProcessAbhaddress") ?? "");
                            HttpContext.Session.SetString("TokenProcessAbhaddress", "");
                        }
                        string agecode = "";
                        try
                        {
                            DateTime date1 = DateTime.Parse(DateofBirth.ToString());
                            DateTime date2 = DateTime.Parse(companysetup.ToString());

                            TimeSpan difference = date2.Subtract(date1);

                            // This uses the same MinValue offset method as IndexOPDupdatew. A
                            // 40-day span gives "1 Months/9 Days" and a 365-day span gives "1
                            // Yrs/0 Days".
                            DateTime age = DateTime.MinValue + difference;
                            int years = age.Year - 1;
                            int month = age.Month - 1;
                            int day = age.Day - 1;
                            if (years != 0)
                            {
                                agecode = years.ToString() + " " + "Yrs";
                            }
                            if (month != 0)
                            {
                                if (agecode == "")
                                {
                                    agecode = month.ToString() + " " + "Months";
                                }
                                else
                                {
                                    agecode = agecode + "/" + month.ToString() + " " + "Months";
                                }
                            }
                            if (day != 0)
                            {
                                if (agecode == "")
                                {
                                    agecode = day.ToString() + " " + "Days";
                                }
                                else
                                {
                                    agecode = agecode + "/" + day.ToString() + " " + "Days";
                                }
                            }
                            else
                            {
                                if (agecode == "")
                                {
                                    agecode = day.ToString() + " " + "Days";
                                }
                                else
                                {
                                    agecode = agecode + "/" + day.ToString() + " " + "Days";
                                }
                            }
                        }
                        catch
                        {
                        }
                        user.PatientAge = agecode.ToString();
                        // Unlike IndexOPDupdatew, the list holds only the patient's own sex, with
                        // no selection. Any value other than "Male" becomes the Female item.
                        List<SelectListItem> items2 = new List<SelectListItem>();
                        if (bd.ToString() == "Male")
                        {
                            items2.Add(new SelectListItem
                            {
                                Text = "Male".ToString(),
                                Value = "1".ToString(),
                            });
                        }
                        else
                        {
                            items2.Add(new SelectListItem
                            {
                                Text = "Female".ToString(),
                                Value = "2".ToString(),
                            });
                        }
                        // Each row read replaces the list, so the last row's sex wins.
                        viewModel.PatientGender = items2;
                        settings.Add(user);
                    }
                    viewModel.usersinfo = settings;
                }
            }
            catch
            {

            }
            // The dropdowns are always filled, but usersinfo is missing if the lookup threw.
            return View(viewModel);
        }
        
    }
}
