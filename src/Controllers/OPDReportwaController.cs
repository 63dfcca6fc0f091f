/*
 * Builds OPD patient listings from SQL Server. Each action first checks the shared
 * Global.sessionstatusactiveandclose flag and signs out to Home/Login when the flag marks the
 * session closed. Otherwise it turns today or the posted dates into yyyy-MM-dd text and runs a
 * parameterised query joining tblreception to tblreception_detail. It then fills
 * Fillrecordopdcollectionreport with one Priscription per row. Only the GET Index requires both
 * ABHA columns to be non-empty; the posted range queries list every visit in the range. Query
 * errors become an empty list plus a model error.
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
    /// SessionCheckAttribute wraps every action, and each action also runs the Global flag check in
    /// its own body.
    /// </summary>
    [SessionCheckAttribute]
    public class OPDReportwaController : Controller
    {
        /// <summary>
        /// Used only to look up the DatabaseConnection connection string, which is read afresh on
        /// each report request.
        /// </summary>
        private readonly IConfiguration _configuration;
        private readonly IWebHostEnvironment _webHostEnvironment;
        /// <summary>
        /// Both services are supplied by ASP.NET Core dependency injection for each controller
        /// instance.
        /// </summary>
        public OPDReportwaController(IWebHostEnvironment webHostEnvironment, IConfiguration configuration)
        {
            _webHostEnvironment = webHostEnvironment;
            _configuration = configuration;
        }
        /// <summary>
        /// GET lists today's visits that carry both an ABHA number and an ABHA address, unless the
        /// session flag sends the user to login.
        /// </summary>
        public IActionResult Index()
        {
            try
            {
                // The session counts as closed when the flag is empty or "Ram"; a null flag passes
                // neither test and the report is built. This controller only ever writes "Ram" to
                // the flag, so once it is closed here it stays closed for later calls until other
                // code changes it.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        // An empty cookie whose expiry is a day in the past tells the browser to
                        // drop EventChannel.
                        var cookieOptions = new CookieOptions();
                        cookieOptions.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", cookieOptions);
                        // The flag is marked closed first, so the redirect is repeated on the next
                        // call even though the session is cleared after it.
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();
                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception)
                    {
                        // The empty catch around this block absorbs the rethrow, so a failed
                        // sign-out falls through to the report instead of redirecting.
                        throw;

                    }

                }
            }
            catch { }

            // Each path below, the success path or the catch, sets the list before the view is
            // returned.
            Priscription Presed = new Priscription();
            // Parsing the culture's short date string of now gives midnight today, which is then
            // written as yyyy-MM-dd, so no time part reaches the query.
            string Fromdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            try
            {
                string cs = _configuration.GetConnectionString("DatabaseConnection");
                // Rows with an empty or NULL abhanumber or abhaaddress are excluded, since NULL !=
                // '' is not true. CONCAT returns age and sex with a slash between them, for
                // example 35 and F become "35/F". DISTINCT folds identical joined rows into one.
                string q = "select distinct t.[20newrecord5] as 'goudno',t.Patientname,t.address,t.phno,CONCAT(t.patinetage,'/',t.sex) as 'patinetage',t.sex,t.remark,t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on" +
                           " (t.repid=t1.repid)  where t1.currentdate = @Fromdate and (t1.abhanumber != '' and t1.abhaaddress != '')";

                List<Models.Priscription> users = new List<Models.Priscription>();

                // Leaving the using block closes the connection even when reading throws, before
                // the catch runs.
                using (SqlConnection con = new SqlConnection(cs))
                {
                    SqlCommand cmd = new SqlCommand(q, con);
                    // The date is sent as a string parameter, and SQL Server converts it when
                    // comparing with currentdate.
                    cmd.Parameters.AddWithValue("@Fromdate", Fromdate);
                    con.Open();
                    SqlDataReader rdr = cmd.ExecuteReader();
                    // ToString on each column turns a NULL value into an empty string, so missing
                    // data never stops the loop.
                    while (rdr.Read())
                    {

                        Models.Priscription user = new Models.Priscription();
                        user.ComUhidno = rdr["goudno"].ToString();
                        user.ComPatientName = rdr["Patientname"].ToString();
                        user.ComAddress = rdr["address"].ToString();
                        user.ComPhoneno = rdr["phno"].ToString();
                        user.PatientAge = rdr["patinetage"].ToString();
                        // remark lands in Comfathername, and the ABHA number and address land in
                        // ComABHAAdharcardAddress and ComABHAAdharcardAddressnew; views reading
                        // them rely on this mapping.
                        user.Comfathername = rdr["remark"].ToString();
                        user.Comsex = rdr["sex"].ToString();
                        user.ComABHAAdharcardAddress = rdr["abhanumber"].ToString();
                        user.ComABHAAdharcardAddressnew = rdr["abhaaddress"].ToString();
                        users.Add(user);
                    }
                    // This is assigned only after every row has been read. On any failure, the
                    // catch below gives the view an empty list and a model error instead.
                    Presed.Fillrecordopdcollectionreport = users;

                }

            }
            catch (Exception)
            {
                Presed.Fillrecordopdcollectionreport = new List<Models.Priscription>();
                // A message with an empty key belongs to the whole model and shows in a validation
                // summary, not beside a field.
                ModelState.AddModelError(string.Empty, "The report could not be loaded.");
            }

            return View(Presed);
        }





        /// <summary>
        /// POST lists visits from FirstCurrentdate to secondCurrentdate, both included. Unlike the
        /// GET Index, its query has no ABHA filter, so every visit in the range is listed.
        /// </summary>
        [HttpPost]
        public IActionResult Index(Models.Priscription model)
        {

                try
                {
                    // Same closed-session sign-out as in the GET Index; a failure in it is
                    // swallowed.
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
                    // A null start date means today. Otherwise the value is printed and parsed
                    // again with the current culture. A parse failure, or a null model throwing
                    // here, is caught and also gives today.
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


                // The end date is resolved separately with the same fallback, so a bad end date
                // does not affect a good start date.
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

           
             // Created once both bounds are known; the try below assigns its list on success or in
             // the catch.
             Priscription Presed = new Priscription();
                try
                {


                    string cs = _configuration.GetConnectionString("DatabaseConnection");
                    // BETWEEN is inclusive at both ends. A start later than the end simply matches
                    // nothing, and the view shows an empty list without an error.
                    string q = "select distinct t.[20newrecord5] as 'goudno',t.Patientname,t.address,t.phno,CONCAT(t.patinetage,'/',t.sex) as 'patinetage',t.sex,t.remark,t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on" +
                               " (t.repid=t1.repid)  where t1.currentdate between @Fromdate and @Toadate" ;

                    List<Models.Priscription> users = new List<Models.Priscription>();

                    using (SqlConnection con = new SqlConnection(cs))
                    {
                        SqlCommand cmd = new SqlCommand(q, con);
                        // Both bounds are bound as yyyy-MM-dd strings.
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
                        // Assigned only after the last row is read, so a read error leaves the
                        // catch to supply the list.
                        Presed.Fillrecordopdcollectionreport = users;

                    }
                }
                catch (Exception)
                {
                    // Any failure while connecting, querying or reading yields an empty list and a
                    // model-level error rather than an exception page.
                    Presed.Fillrecordopdcollectionreport = new List<Models.Priscription>();
                    ModelState.AddModelError(string.Empty, "The report could not be loaded.");
                }





     
            return View(Presed);
        }




        /// <summary>
        /// GET only checks the session and renders the view without a model, so no list exists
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
        /// POST returns every visit in the posted range, without the ABHA filter, and adds the
        /// OPD/IPD number and the visit date for each row.
        /// </summary>
        [HttpPost]
        public IActionResult Indexrreport(Models.Priscription model)
        {

                try
                {
                    // The closed-session sign-out is repeated here, with any exception inside it
                    // swallowed.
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


                // Start and end dates follow the POST Index rules: a null or unparsable value
                // becomes today, each end on its own.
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
                    // FORMAT returns the visit date as dd-MM-yyyy text aliased Currentdate, while
                    // WHERE filters on the raw t1.currentdate column, since a SELECT alias cannot
                    // be used in WHERE. With opdnoipdno and the date in the select list, DISTINCT
                    // keeps one row per distinct visit, not per patient.
                    string q = "select distinct t.[20newrecord5] as 'goudno',t1.opdnoipdno,t.Patientname,t.remark,t.address,t.phno,CONCAT(t.patinetage,'/',t.sex) as 'patinetage',t1.paymenttype,t1.Status2," +
                               "t1.[20newrecord],t1.[20newrecord1],FORMAT(t1.Currentdate,'dd-MM-yyyy') as 'Currentdate' ,t.adharcard,t1.abhanumber,t1.abhaaddress " +

                               "from tblreception t inner join tblreception_detail t1 on" +
                               " (t.repid=t1.repid)  where t1.currentdate between @Fromdate and @Toadate" ;

                    List<Models.Priscription> users = new List<Models.Priscription>();

                    using (SqlConnection con = new SqlConnection(cs))
                    {
                        SqlCommand cmd = new SqlCommand(q, con);
                        // The two bounds come from the date handling above and are passed as
                        // parameters, not joined into the SQL.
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
                            // Stored as the dd-MM-yyyy string from the query, not converted back
                            // to a date.
                            user.Curentdateforreportbilling = rdr["Currentdate"].ToString();
                            user.ComPatientName = rdr["Patientname"].ToString();
                            user.ComAddress = rdr["address"].ToString();
                            user.ComPhoneno = rdr["phno"].ToString();
                            // remark and sex are not copied into the model here as they are in the
                            // Index actions; sex is visible only inside the age text.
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
                    // The view still receives a non-null empty list together with the model-level
                    // message.
                    Presed.Fillrecordopdcollectionreport = new List<Models.Priscription>();
                    ModelState.AddModelError(string.Empty, "The report could not be loaded.");
                }


            

            // Success and failure render the same view and differ only in the list and the model
            // error.
            return View(Presed);
        }
    }
}
