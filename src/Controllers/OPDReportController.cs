/*
 * Serves OPD patient listings read from SQL Server. Each action first runs the same sign-out check
 * on the shared Global.sessionstatusactiveandclose value. If the session is still open, it turns
 * today or the posted dates into yyyy-MM-dd text and runs a parameterised join of tblreception
 * with tblreception_detail. Each row is copied into a new Priscription, and the list goes into
 * Fillrecordopdcollectionreport for the view. Database failures never reach the user as
 * exceptions: the view gets an empty list and a model-level error instead.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
    /// <summary>
    /// The SessionCheckAttribute filter is applied to every action here, and each action also
    /// repeats its own check on Global.sessionstatusactiveandclose.
    /// </summary>
    [SessionCheckAttribute]
    public class OPDReportController : Controller
    {
        /// <summary>
        /// Read on every report request to fetch the DatabaseConnection connection string, and a
        /// new SqlConnection is opened for each query.
        /// </summary>
        private readonly IConfiguration _configuration;
        private readonly IWebHostEnvironment _webHostEnvironment;
        /// <summary>
        /// ASP.NET Core dependency injection supplies both arguments when it creates the controller
        /// for a request.
        /// </summary>
        public OPDReportController(IWebHostEnvironment webHostEnvironment, IConfiguration configuration)
        {
            _webHostEnvironment = webHostEnvironment;
            _configuration = configuration;
        }
        /// <summary>
        /// GET lists today's visits whose detail row carries both an ABHA number and an ABHA
        /// address. It redirects to login instead when the shared flag says the session is closed.
        /// </summary>
        public IActionResult Index()
        {
            try
            {
                // An empty flag or the value "Ram" counts as a closed session. A null flag matches
                // neither comparison and falls through to the report. Nothing in this controller
                // sets the flag to anything but "Ram", so once it is set, later calls here keep
                // taking this branch.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        // Appending an empty EventChannel cookie whose expiry is a day in the past
                        // makes the browser delete it.
                        var cookieOptions = new CookieOptions();
                        cookieOptions.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", cookieOptions);
                        // The shared flag is set before the session is cleared, so the next action
                        // call in this controller also redirects.
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();
                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception)
                    {
                        // The rethrow is caught by the empty outer catch. If any sign-out step
                        // fails, the method skips the redirect and goes on to build the report.
                        throw;

                    }

                }
            }
            catch { }

            // The model starts without a list. Both the success path and the catch below set
            // Fillrecordopdcollectionreport before the view is returned.
            Priscription Presed = new Priscription();
            // Today is turned into the current culture's short date text and parsed back, which
            // drops the time of day. It is then formatted as a four-digit year, two-digit month
            // and two-digit day joined by dashes.
            string Fromdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            try
            {
                string cs = _configuration.GetConnectionString("DatabaseConnection");
                // DISTINCT removes identical rows that the join produces for one patient on the
                // day. patinetage comes back as age and sex joined by a slash; for example, age 42
                // and sex M give "42/M". The != '' tests also drop rows where either ABHA column
                // is NULL, because a comparison with NULL is never true.
                string q = "select distinct t.[20newrecord5] as 'goudno',t.Patientname,t.address,t.phno,CONCAT(t.patinetage,'/',t.sex) as 'patinetage',t.sex,t.remark,t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on" +
                           " (t.repid=t1.repid)  where t1.currentdate = @Fromdate and (t1.abhanumber != '' and t1.abhaaddress != '')";

                List<Models.Priscription> users = new List<Models.Priscription>();

                // The using block closes the connection whether the read loop finishes or throws,
                // and any exception then reaches the catch below.
                using (SqlConnection con = new SqlConnection(cs))
                {
                    SqlCommand cmd = new SqlCommand(q, con);
                    // The date is passed as a parameter, not pasted into the SQL text.
                    // AddWithValue sends it as a string, and SQL Server converts it for the
                    // comparison with currentdate.
                    cmd.Parameters.AddWithValue("@Fromdate", Fromdate);
                    con.Open();
                    SqlDataReader rdr = cmd.ExecuteReader();
                    // Every column is read through ToString, so a NULL database value becomes an
                    // empty string rather than an error.
                    while (rdr.Read())
                    {

                        Models.Priscription user = new Models.Priscription();
                        user.ComUhidno = rdr["goudno"].ToString();
                        user.ComPatientName = rdr["Patientname"].ToString();
                        user.ComAddress = rdr["address"].ToString();
                        user.ComPhoneno = rdr["phno"].ToString();
                        user.PatientAge = rdr["patinetage"].ToString();
                        // The remark column is copied into Comfathername, abhanumber into
                        // ComABHAAdharcardAddress and abhaaddress into ComABHAAdharcardAddressnew.
                        // Any view that reads these properties must follow this mapping, not the
                        // property names.
                        user.Comfathername = rdr["remark"].ToString();
                        user.Comsex = rdr["sex"].ToString();
                        user.ComABHAAdharcardAddress = rdr["abhanumber"].ToString();
                        user.ComABHAAdharcardAddressnew = rdr["abhaaddress"].ToString();
                        users.Add(user);
                    }
                    // This is only set when the query finishes. If it throws, the catch below
                    // gives the view an empty list and a model error instead.
                    Presed.Fillrecordopdcollectionreport = users;

                }

            }
            catch (Exception)
            {
                Presed.Fillrecordopdcollectionreport = new List<Models.Priscription>();
                // The empty key attaches the message to the model as a whole, so a validation
                // summary can show it.
                ModelState.AddModelError(string.Empty, "The report could not be loaded.");
            }

            return View(Presed);
        }





        /// <summary>
        /// POST lists visits from the posted FirstCurrentdate to secondCurrentdate, both ends
        /// included. It keeps the same ABHA filter as the GET Index.
        /// </summary>
        [HttpPost]
        public IActionResult Index(Models.Priscription model)
        {

                try
                {
                    // This is the same closed-session check and sign-out as in the GET Index, and
                    // a failure inside it is again swallowed so the report is still built.
                    if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                    {
                        try
                        {
                            var cookieOptions = new CookieOptions();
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
                catch { }


                string Fromdate = "";
                try
                {
                    // A missing start date falls back to today. A posted value is turned into text
                    // and parsed again with the current culture. Text that does not parse back, or
                    // a null model, lands in the catch and also becomes today.
                    if (model.FirstCurrentdate == null)
                    {
                        Fromdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
                    }
                    else
                    {
                        string Frombillingtaken = model.FirstCurrentdate.ToString();
                        Fromdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(Frombillingtaken)).ToString();
                    }



                }
                catch
                {
                    Fromdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();

                }


                // The end date is settled on its own by the same rules. A missing or unparsable
                // secondCurrentdate becomes today, whatever happened to the start date, so an
                // empty form lists only today.
                string Toadate = "";
                try
                {
                    if (model.secondCurrentdate == null)
                    {
                        Toadate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
                    }
                    else
                    {
                        string Tobillingtaken = model.secondCurrentdate.ToString();
                        Toadate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(Tobillingtaken)).ToString();
                    }
                }
                catch
                {
                    Toadate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
                }

           
             // Built only after both dates are settled. The list property is set either on success
             // or in the catch before the view is returned.
             Priscription Presed = new Priscription();
                try
                {


                    string cs = _configuration.GetConnectionString("DatabaseConnection");
                    // BETWEEN includes both ends. If the start is after the end, no row matches
                    // and the view gets an empty list with no error.
                    string q = "select distinct t.[20newrecord5] as 'goudno',t.Patientname,t.address,t.phno,CONCAT(t.patinetage,'/',t.sex) as 'patinetage',t.sex,t.remark,t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on" +
                               " (t.repid=t1.repid)  where t1.currentdate between @Fromdate and @Toadate  and(t1.abhanumber != '' and t1.abhaaddress != '')";

                    List<Models.Priscription> users = new List<Models.Priscription>();

                    using (SqlConnection con = new SqlConnection(cs))
                    {
                        SqlCommand cmd = new SqlCommand(q, con);
                        // Both bounds go in as parameters, in the same yyyy-MM-dd form.
                        cmd.Parameters.AddWithValue("@Fromdate", Fromdate);
                        cmd.Parameters.AddWithValue("@Toadate", Toadate);
                        con.Open();
                        SqlDataReader rdr = cmd.ExecuteReader();
                        while (rdr.Read())
                        {

                            Models.Priscription user = new Models.Priscription();
                            user.ComUhidno = rdr["goudno"].ToString();
                            user.ComPatientName = rdr["Patientname"].ToString();
                            user.ComAddress = rdr["address"].ToString();
                            user.ComPhoneno = rdr["phno"].ToString();
                        user.PatientAge = rdr["patinetage"].ToString();
                        user.Comfathername = rdr["remark"].ToString();
                        user.Comsex = rdr["sex"].ToString();
                        user.ComABHAAdharcardAddress = rdr["abhanumber"].ToString();
                        user.ComABHAAdharcardAddressnew = rdr["abhaaddress"].ToString();
                        users.Add(user);
                        }
                        // Reached only after the reader loop ends. A failure mid-read leaves the
                        // model to the catch below rather than to a partial list.
                        Presed.Fillrecordopdcollectionreport = users;

                    }
                }
                catch (Exception)
                {
                    // Any failure, from reading the connection string to reading a column, gives
                    // the view an empty list and a model-level error instead of an exception page.
                    Presed.Fillrecordopdcollectionreport = new List<Models.Priscription>();
                    ModelState.AddModelError(string.Empty, "The report could not be loaded.");
                }





     
            return View(Presed);
        }




        /// <summary>
        /// GET only runs the session check and returns the view with no model, so no list is shown
        /// until the form is posted.
        /// </summary>
        public IActionResult Indexrreport()
        {
                try
                {
                    if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                    {
                        try
                        {
                            var cookieOptions = new CookieOptions();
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
                catch { }


          
                return View();
       
        }
        /// <summary>
        /// POST gives a wider listing for the posted range. It lists every visit in the range, with
        /// or without ABHA values, and adds the OPD/IPD number and the visit date to each row.
        /// </summary>
        [HttpPost]
        public IActionResult Indexrreport(Models.Priscription model)
        {

                try
                {
                    // This repeats the closed-session sign-out; an exception in it is swallowed
                    // and the method carries on to the query.
                    if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                    {
                        try
                        {
                            var cookieOptions = new CookieOptions();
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
                catch { }


                // The start and end dates are resolved exactly as in the POST Index: missing or
                // unparsable values become today.
                string Fromdate = "";
                try
                {
                    if (model.FirstCurrentdate == null)
                    {
                        Fromdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
                    }
                    else
                    {
                        string Frombillingtaken = model.FirstCurrentdate.ToString();
                        Fromdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(Frombillingtaken)).ToString();
                    }
                }
                catch
                {
                    Fromdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();

                }


                string Toadate = "";
                try
                {
                    if (model.secondCurrentdate == null)
                    {
                        Toadate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
                    }
                    else
                    {
                        string Tobillingtaken = model.secondCurrentdate.ToString();
                        Toadate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(Tobillingtaken)).ToString();
                    }
                }
                catch
                {
                    Toadate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
                }

             Priscription Presed = new Priscription();
                try
                {


                    string cs = _configuration.GetConnectionString("DatabaseConnection");
                    // DISTINCT here covers all selected columns, including opdnoipdno and the
                    // formatted date, so one patient appears once per distinct visit row. The
                    // visit date is returned as dd-MM-yyyy text under the alias Currentdate. The
                    // WHERE clause still compares the raw t1.currentdate column, because a SELECT
                    // alias is not visible in WHERE.
                    string q = "select distinct t.[20newrecord5] as 'goudno',t1.opdnoipdno,t.Patientname,t.remark,t.address,t.phno,CONCAT(t.patinetage,'/',t.sex) as 'patinetage',t1.paymenttype,t1.Status2," +
                               "t1.[20newrecord],t1.[20newrecord1],FORMAT(t1.Currentdate,'dd-MM-yyyy') as 'Currentdate' ,t.adharcard,t1.abhanumber,t1.abhaaddress " +

                               "from tblreception t inner join tblreception_detail t1 on" +
                               " (t.repid=t1.repid)  where t1.currentdate between @Fromdate and @Toadate" ;

                    List<Models.Priscription> users = new List<Models.Priscription>();

                    using (SqlConnection con = new SqlConnection(cs))
                    {
                        SqlCommand cmd = new SqlCommand(q, con);
                        // The range bounds are bound as parameters, so only yyyy-MM-dd text built
                        // above ever reaches the query.
                        cmd.Parameters.AddWithValue("@Fromdate", Fromdate);
                        cmd.Parameters.AddWithValue("@Toadate", Toadate);
                        con.Open();
                        SqlDataReader rdr = cmd.ExecuteReader();
                        while (rdr.Read())
                        {

                            Models.Priscription user = new Models.Priscription();
                            user.ComUhidno = rdr["goudno"].ToString();
                            // An empty or non-numeric OPD/IPD number is read as 0 for that row.
                            int.TryParse(rdr["opdnoipdno"].ToString(), out int opdnoipdnovalue);
                            user.OPDOpdno = opdnoipdnovalue;
                            // This holds the dd-MM-yyyy string produced by FORMAT in the query and
                            // is not parsed back into a date.
                            user.Curentdateforreportbilling = rdr["Currentdate"].ToString();
                            user.ComPatientName = rdr["Patientname"].ToString();
                            user.ComAddress = rdr["address"].ToString();
                            user.ComPhoneno = rdr["phno"].ToString();
                            // Unlike the Index actions, this mapping does not copy remark or sex
                            // into the model; sex appears only inside the "age/sex" text.
                            user.PatientAge = rdr["patinetage"].ToString();
                        user.ComABHAAdharcardAddress = rdr["abhanumber"].ToString();
                        user.ComABHAAdharcardAddressnew = rdr["abhaaddress"].ToString();
                        users.Add(user);
                        }
                        Presed.Fillrecordopdcollectionreport = users;
                    }
                }
                catch (Exception)
                {
                    // On any failure the view still gets a non-null, empty list and the
                    // model-level message.
                    Presed.Fillrecordopdcollectionreport = new List<Models.Priscription>();
                    ModelState.AddModelError(string.Empty, "The report could not be loaded.");
                }


            

            // The same view serves success and failure; they differ only in the list contents and
            // the model error.
            return View(Presed);
        }
    }
}
