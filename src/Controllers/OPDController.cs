/*
 * Serves outpatient (OPD) screens: a date-range collection listing, search lists for reprinting a
 * card or a bill, and generation of a printable OPD card and OPD receipt. Each listing action
 * first runs the same expiry check against a marker kept on Global. It then queries SQL Server
 * through the "DatabaseConnection" connection string and maps the rows into Priscription objects
 * that go to its view. The two report actions read lab profile, patient, doctor and billing rows,
 * build one HTML string, convert it to PDF bytes with a logo, and store the bytes in the session
 * under "opdcard.pdf" or "opdbill.pdf" before redirecting to Printcard or PrintPdf. OpdcardPdf and
 * OpdbillPdf then stream those stored bytes, so a report action must have run earlier in the same
 * session. Query failures are caught and give empty lists or blank fields rather than error
 * responses.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using System.Data;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
    [SessionCheck]
    public class OPDController : Controller
    {
        /// <summary>
        /// Source of the "DatabaseConnection" string; every query action reads it afresh rather
        /// than caching it.
        /// </summary>
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Read only by the two report actions, which take WebRootPath from it to combine an image
        /// path under the web root.
        /// </summary>
        private readonly IWebHostEnvironment _webHostEnvironment;
        /// <summary>
        /// Both services come from ASP.NET Core dependency injection. A controller instance is
        /// created per request, so these fields live only for one request.
        /// </summary>
        public OPDController(IWebHostEnvironment webHostEnvironment, IConfiguration configuration)
        {
            _webHostEnvironment = webHostEnvironment;
            _configuration = configuration;
        }
        /// <summary>
        /// Renders its view with no model and runs no expiry check and no query.
        /// </summary>
        public IActionResult ExportExcel()
        {
            return View();
        }
        /// <summary>
        /// The GET form of the collection report. It only runs the expiry check and renders the
        /// view without a model; rows appear only after the filter form is posted to the overload
        /// below.
        /// </summary>
        public IActionResult Index()
        {
            // An exception thrown inside this try, including the rethrow from the inner catch, is
            // swallowed by the empty outer catch, so the action falls through to View() instead of
            // failing.
            try
            {


                // The session counts as expired when the Global marker is empty or holds the value
                // this block writes itself. Because the marker is kept on Global and not in the
                // session, once it holds that value every action using this check keeps
                // redirecting to login for as long as it stays unchanged.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {

                    // Your custom code to execute when the session expires
                    try
                    {
                        // A cookie with an expiry in the past tells the browser to delete it.
                        // Appending an empty value under the same name this way removes the
                        // client's EventChannel cookie.
                        CookieOptions option = new CookieOptions();
                        option.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", option);
                        // Sets the marker so that later requests also take this branch without
                        // re-evaluating anything else.
                        Global.sessionstatusactiveandclose = "Ram";
                        // Clearing the session also throws away any PDF bytes stored under
                        // "opdcard.pdf" or "opdbill.pdf", so Printcard and PrintPdf return
                        // NotFound after this.
                        HttpContext.Session.Clear();
                        // Returning here skips everything below, so no database work happens for
                        // an expired session.
                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception)
                    {
                        // The rethrow never leaves the action, because the outer empty catch
                        // absorbs it and execution continues at the normal path.
                        throw;
                    }
                }
            }
            catch
            {
            }
            // Only reached when the marker holds some other value, or when the expiry branch
            // itself threw.
            return View();
        }

        /// <summary>
        /// Builds the collection listing for a posted date range. The two dates are normalised to
        /// yyyy-MM-dd text, spliced into one query over reception, visit detail, billing and user
        /// rows, and the mapped rows are attached to a fresh Priscription that becomes the view
        /// model.
        /// </summary>
        [HttpPost]
        public IActionResult Index(WebApplication1.Models.Priscription model)
        {
            try
            {


                // Same expiry check as the GET action; an expired session redirects before the
                // dates are read.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {

                    // Your custom code to execute when the session expires
                    try
                    {
                        CookieOptions option = new CookieOptions();
                        option.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", option);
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
            // Holds the lower bound as yyyy-MM-dd text so it can be placed straight into the SQL
            // literal below.
            string firstdate = "";
            try
            {
                // A null start date defaults to today. Going through ToShortDateString and back
                // through DateTime.Parse strips the time part, so only the calendar day reaches
                // the format.
                if (model.FirstCurrentdate == null)
                {
                    firstdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
                }
                else
                {
                    // The posted value is turned into text and re-parsed with the current culture.
                    // The format then pads month and day to two digits, so a single-digit month 3
                    // becomes "03".
                    string dt = model.FirstCurrentdate.ToString();
                    firstdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(dt)).ToString();
                }

            }
            catch
            {
                // Any parse failure in the lines above lands here, so an unreadable start date
                // silently becomes today instead of raising a validation error.
                firstdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            }

            // The upper bound follows exactly the same rules. With both fields empty the range is
            // today to today.
            string seconddate = "";
            try
            {
                if (model.secondCurrentdate == null)
                {
                    seconddate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
                }
                else
                {
                    string dt = model.secondCurrentdate.ToString();
                    seconddate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(dt)).ToString();
                }
            }
            catch
            {
                seconddate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            }
            // The view model is created before the query so the view still gets an object when the
            // query or the mapping throws.
            WebApplication1.Models.Priscription obj=new WebApplication1.Models.Priscription();            
            try
            {
                string conString = this._configuration.GetConnectionString("DatabaseConnection");
                // BETWEEN is inclusive at both ends. If the start date is later than the end date,
                // no row matches and the list is empty. Age and sex are joined as "age/sex" in
                // SQL, and the billing date is preformatted as dd-MM-yyyy text for display.
                string strqurey1 = "select t1.rep_detailid,t2.Departmentbillno, t.[20newrecord5] as 'goudno',t1.opdnoipdno,t.Patientname,t.remark,t.address,t.phno,CONCAT(t.patinetage,'/',t.sex) as 'patinetage',t2.androidstatus4,t2.toalreceive,t2.Discount,t2.totalbalance,t2.Paymod,t1.paymenttype,t1.Status2,t1.[20newrecord],t1.[20newrecord1],FORMAT(t2.currentdate,'dd-MM-yyyy') as 'Currentdate',t3.UID,t.adharcard,t2.ReturnAmount from tblreception t inner join tblreception_detail t1 on (t.repid=t1.repid) inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid) inner join tbllab t3 on (t2.userid=t3.id) where t1.currentdate between '" + firstdate + "' and '" + seconddate + "'";

                // Rows collect here first and are only published to the model after the whole
                // reader has been consumed.
                List<WebApplication1.Models.Priscription> li = new List<WebApplication1.Models.Priscription>();
                // The using block disposes the connection when the loop ends or when an exception
                // leaves it.
                using (SqlConnection scn = new SqlConnection(conString))
                {
                    SqlCommand sqlComm = new SqlCommand(strqurey1, scn);
                    scn.Open();
                    SqlDataReader dr = sqlComm.ExecuteReader();
                    while (dr.Read())
                    {
                        WebApplication1.Models.Priscription obj2=new WebApplication1.Models.Priscription();
                        // Convert.ToInt32 on a DBNull value throws. The outer catch then drops
                        // every row read so far, not just the bad one.
                        obj2.Uhidautoid = Convert.ToInt32(dr["rep_detailid"]);
                        // The bill number goes through ToString first, so a NULL becomes an empty
                        // string and int parsing throws a FormatException, with the same effect of
                        // losing the whole list.
                        obj2.OPDBillno = Convert.ToInt32(dr["Departmentbillno"].ToString());
                        obj2.ComUhidno = dr["goudno"].ToString();
                        obj2.OPDOpdno = Convert.ToInt32(dr["opdnoipdno"]);
                        // Already formatted by the query, so it is stored as text and not as a
                        // DateTime.
                        obj2.Curentdateforreportbilling = dr["Currentdate"].ToString();
                        obj2.ComPatientName = dr["Patientname"].ToString();
                        obj2.ComAddress = dr["address"].ToString();
                        obj2.ComPhoneno = dr["phno"].ToString();
                        obj2.PatientAge = dr["patinetage"].ToString();
                        obj2.Totalamount = Convert.ToDouble(dr["androidstatus4"].ToString());
                        obj2.Totalreceiveamount = Convert.ToDouble(dr["toalreceive"].ToString());
                        obj2.Totaldiscountamount = Convert.ToDouble(dr["Discount"].ToString());
                        obj2.Totalbalanceamount = Convert.ToDouble(dr["totalbalance"].ToString());
                        obj2.Totalreturnamount = Convert.ToDouble(dr["ReturnAmount"].ToString());
                        // The payment mode is copied as text with no lookup or validation.
                        obj2.paymodename = dr["Paymod"].ToString();
                        li.Add(obj2);
                    }
                    // Assigned only after a full read, so the view sees either every row or none
                    // of them.
                    obj.Fillrecordopdcollectionreport = li;
                }
            }
            catch
            {

            }
            // When the query failed, Fillrecordopdcollectionreport is left at whatever default
            // Priscription gives it.
            return View(obj);
        }




        /// <summary>
        /// Lists today's non-IPD visits so a duplicate OPD card can be picked and reprinted. No
        /// filter input is taken; the date always comes from the server clock.
        /// </summary>
        public IActionResult IndexDuplicateCard()
        {

            try
            {


                // Same expiry check as in Index.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {

                    // Your custom code to execute when the session expires
                    try
                    {
                        CookieOptions option = new CookieOptions();
                        option.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", option);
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
            string conString = this._configuration.GetConnectionString("DatabaseConnection");
            Priscription obj = new Priscription();
            // Today's date in yyyy-MM-dd, used as a string literal in the query.
            string todaydate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string currenttime = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                // Only visits whose detail remark is not 'IPD' and whose visit date equals today
                // are listed. Because rep_detailid is itself in the GROUP BY, Max(t1.rep_detailid)
                // returns that row's own id. The displayed name is fax and Patientname joined with
                // a space. The column aliased 'Due' here carries the patient's age, not a balance.
                // Rows are ordered by OPD number and then by bill number descending.
                string strqurey1 = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t.patinetage as 'Due'  from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark!='IPD') and t1.Currentdate='" + todaydate + "'  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t.patinetage,t1.[20newrecord1] order by t1.opdnoipdno,t2.Departmentbillno desc";

                List<WebApplication1.Models.Priscription> li = new List<WebApplication1.Models.Priscription>();
                using (SqlConnection scn = new SqlConnection(conString))
                {
                    SqlCommand sqlComm = new SqlCommand(strqurey1, scn);
                    scn.Open();
                    SqlDataReader dr = sqlComm.ExecuteReader();
                    while (dr.Read())
                    {
                        Priscription obj2 = new Priscription();
                        // Uhidautoid takes the reception id (repid) and not the UHID text, which
                        // goes into ComUhidno on the next line.
                        obj2.Uhidautoid = Convert.ToInt32(dr["un"]);
                        obj2.ComUhidno = dr["uh"].ToString();
                        obj2.OPDOpdno = Convert.ToInt32(dr["opdnoipdno"]);
                        obj2.OPDBillno = Convert.ToInt32(dr["billno"]);
                        obj2.ComPatientName = dr["Patientname1"].ToString();
                        obj2.Comfathername = dr["Fathername"].ToString();
                        obj2.ComAdharcardno = dr["adharcard"].ToString();
                        obj2.ComPhoneno = dr["phno"].ToString();
                        obj2.OPDDoctorName = dr["dr"].ToString();
                        obj2.ComAddress = dr["address"].ToString();
                        obj2.Comsex = dr["Sex"].ToString();
                        // PatientID is the visit detail id and id is the billing row id.
                        // ReportBillprocessdetiasd matches its data1 against rep_detailid and its
                        // data2 against the billing ID, so these two fields are the keys those
                        // lookups use.
                        obj2.Patietnautoid = Convert.ToInt32(dr["PatientID"]);
                        obj2.OPDbilautoid = Convert.ToInt32(dr["id"]);
                        // OPDDue is filled with the age text from the 'Due' alias above.
                        obj2.OPDDue = dr["Due"].ToString();
                        li.Add(obj2);
                    }
                    // Published only after all rows are read; one failing conversion leaves
                    // usersinfo unset.
                    obj.usersinfo = li;

                }
            }
            catch
            {

            }


            // The model is returned even when empty, so the view must cope with a missing or empty
            // usersinfo.
            return View(obj);
        }



        /// <summary>
        /// Searches for a card to reprint by UHID or by phone number, and falls back to today's
        /// list when neither is given. A UHID takes priority over a phone number when both are
        /// filled.
        /// </summary>
        [HttpPost]
        public ActionResult IndexDuplicateCard(Priscription model)
        {
            try
            {


                // Same expiry check as in Index.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {

                    // Your custom code to execute when the session expires
                    try
                    {
                        CookieOptions option = new CookieOptions();
                        option.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", option);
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
            // Empty means "no UHID filter". The branch choice below depends only on whether this
            // stays empty.
            string uhd = "";
            try
            {
                // A UHID of "0" is treated as no UHID. A null ComUhidno throws on ToString, the
                // empty catch absorbs it, and uhd stays empty.
                if (model.ComUhidno.ToString() == "0")
                {
                    uhd = "";
                }
                else
                {
                    uhd = model.ComUhidno.ToString(); ;
                }

            }
            catch
            {

            }
            string mobile = "";
            try
            {
                // A null phone number gives an empty filter. Any other value is used exactly as
                // posted, with no trimming.
                if (model.PhoneNumber == null)
                {
                    mobile = "";
                }
                else
                {
                    mobile = model.PhoneNumber.ToString(); ;
                }

            }
            catch
            {

            }

            string conString = this._configuration.GetConnectionString("DatabaseConnection");
            Priscription obj = new Priscription();
            // Used only by the fallback query, which matches visit dates to today.
            string todaydate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string currenttime = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                string strqurey1 = "";
                string filtercondition = "N";
                // The first non-empty filter wins: UHID, then phone, then today's visits.
                if (uhd != "")
                {
                    // Matches on the visit detail's goudno, while the UHID shown in each row comes
                    // from the reception table's column. Results are capped at the 10 highest bill
                    // numbers.
                    strqurey1 = "select distinct top 10 t.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t.patinetage as 'Due' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark!='IPD') and t1.goudno=@uhd  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t.patinetage,t1.[20newrecord1] order by t2.Departmentbillno desc";
                    filtercondition = "R";
                }                
                else if (mobile != "")
                {
                    // Exact equality on the stored phone text, so a number typed with extra spaces
                    // or a country prefix finds nothing. It is also capped at 10 rows.
                    strqurey1 = "select distinct top 10 t.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t.patinetage as 'Due' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark!='IPD') and t.phno=@mobile  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t.patinetage,t1.[20newrecord1] order by t2.Departmentbillno desc";
                    filtercondition = "R";
                }                
                else
                {
                    // Same as the GET list except for the ordering, which here is by bill number
                    // descending only.
                    strqurey1 = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t.patinetage as 'Due' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark!='IPD') and t1.Currentdate='" + todaydate + "'  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t.patinetage,t1.[20newrecord1] order by t2.Departmentbillno desc";
                }

                List<WebApplication1.Models.Priscription> li = new List<WebApplication1.Models.Priscription>();
                using (SqlConnection scn = new SqlConnection(conString))
                {
                    SqlCommand sqlComm = new SqlCommand(strqurey1, scn);
                    // Both parameters are always added. A query that does not reference one of
                    // them, such as the fallback, still runs, because SQL Server ignores
                    // parameters the text does not use.
                    sqlComm.Parameters.AddWithValue("@uhd", uhd);
                    sqlComm.Parameters.AddWithValue("@mobile", mobile);
                    scn.Open();
                    SqlDataReader dr = sqlComm.ExecuteReader();
                    // Row mapping is the same as in the GET action, including the age carried in
                    // OPDDue.
                    while (dr.Read())
                    {
                        Priscription obj2 = new Priscription();
                        obj2.Uhidautoid = Convert.ToInt32(dr["un"]);
                        obj2.ComUhidno = dr["uh"].ToString();
                        obj2.OPDOpdno = Convert.ToInt32(dr["opdnoipdno"]);
                        obj2.OPDBillno = Convert.ToInt32(dr["billno"]);
                        obj2.ComPatientName = dr["Patientname1"].ToString();
                        obj2.Comfathername = dr["Fathername"].ToString();
                        obj2.ComAdharcardno = dr["adharcard"].ToString();
                        obj2.ComPhoneno = dr["phno"].ToString();
                        obj2.OPDDoctorName = dr["dr"].ToString();
                        obj2.ComAddress = dr["address"].ToString();
                        obj2.Comsex = dr["Sex"].ToString();
                        obj2.Patietnautoid = Convert.ToInt32(dr["PatientID"]);
                        obj2.OPDbilautoid = Convert.ToInt32(dr["id"]);
                        obj2.OPDDue = dr["Due"].ToString();
                        li.Add(obj2);
                    }
                    // As in the GET action, a failure during the read leaves usersinfo unset
                    // rather than partly filled.
                    obj.usersinfo = li;

                }
            }
            catch
            {

            }


            // The search result reuses the same view as the GET action.
            return View(obj);
        }

        /// <summary>
        /// Builds the OPD card PDF for one visit. data1 is the visit detail id (rep_detailid). It
        /// runs three lookups on one connection (lab profile, patient and vitals, then doctor and
        /// department), renders them into HTML, converts that to PDF bytes and hands off through
        /// the session. A null data1 throws at the ToString below, before any query.
        /// </summary>
        public IActionResult Reportprocessdetiasd(string data1)
        {
            string conString = this._configuration.GetConnectionString("DatabaseConnection");
            string pdf = "";
            // The id travels as a string and is bound as a parameter, so SQL Server converts it
            // when comparing it with the numeric key columns.
            string oppno = data1.ToString();
            string strquery = "";

            DataSet ds = new DataSet();
            DataSet ds1 = new DataSet();
            DataSet ds2 = new DataSet();

            string labname = "";
            string statusf1 = "";
            string address = "";
            string phone = "";
            string email = "";
            string website = "";

            using SqlConnection scn = new SqlConnection(conString);
            // A placeholder; each lookup block replaces it with a new command on the shared
            // connection.
            SqlCommand sqlComm = new SqlCommand();

            try
            {

                // Reads the header details of the lab profile whose Statusofdepartment is 'ALL';
                // only the first returned row is used. In SQL Server CONCAT treats NULL as empty
                // and adds no separator, so street "A" and city "B" print as "AB".
                strquery = "SELECT t.Lab_name,concat(t.street,t.city,t.state,t.pincode) as 'address',concat(t.Phone,t.Mobile) as 'phone',t.email as 'email',t.web_site, t.Statusofdepartment, t.Statusfi1, t.[20newrecord5], t.Hospitalregtationno, t.Panno, t.[20newrecord1], t.logo_image, t.nabhlogo FROM   tbllab_profile t where Statusofdepartment='ALL'";
                // The connection is opened lazily, so each block works whether or not an earlier
                // block left it open.
                if (scn.State == ConnectionState.Closed)
                {
                    scn.Open();
                }
                sqlComm = new SqlCommand(strquery, scn);
                SqlDataAdapter da = new SqlDataAdapter(sqlComm);
                da.Fill(ds);
                // Fill creates a table even when no row matches, so Tables[0] exists. Zero rows
                // simply leaves the header fields empty.
                if (ds != null && ds.Tables[0].Rows.Count != 0)
                {
                    labname = ds.Tables[0].Rows[0]["Lab_name"].ToString();
                    // The query returns Statusfi1. The lower-case lookup still finds it because
                    // DataRow column lookup falls back to a case-insensitive match.
                    statusf1 = ds.Tables[0].Rows[0]["statusfi1"].ToString();
                    address = ds.Tables[0].Rows[0]["address"].ToString();
                    phone = ds.Tables[0].Rows[0]["phone"].ToString();
                    email = ds.Tables[0].Rows[0]["email"].ToString();
                    website = ds.Tables[0].Rows[0]["web_site"].ToString();
                }
                // Closed here, so the next block's state check reopens it. If the query threw
                // first, the connection stays as it was and is disposed at the end of the method.
                scn.Close();
            }
            catch
            {
            }

            string gouuid = "";
            string patientname = "";
            string tday = "";
            string phnno = "";
            string ageg = "";
            string adress = "";
            string oppnum = "";
            string sefno = "";
            string remarkpat = "";
            string weight = "";
            string bp = "";
            string temp = "";
            string pulse = "";

            string o2 = "";
            string hpr = "";
            string abha = "";

            try
            {

                // Joins the visit detail to its reception row. Age and sex are combined as
                // "age/sex", and the visit date is formatted as dd-MM-yyyy, which is also the date
                // shown on the card.
                strquery = "select t1.voteridcard,t1.pancard,t.weight,t.statusn3,t.statusn4,t.statusn5,t.statusb1,statusn1,t1.adharcard,t.opdnoipdno,t.Status2,t1.remark,t.goudno,FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',t1.Patientname,t1.phno,t1.address,CONCAT(t1.patinetage,'/',t1.sex) as 'age' from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@oppno";
                if (scn.State == ConnectionState.Closed)
                {
                    scn.Open();
                }
                sqlComm = new SqlCommand(strquery, scn);
                sqlComm.Parameters.AddWithValue("@oppno", oppno);
                SqlDataAdapter da = new SqlDataAdapter(sqlComm);
                da.Fill(ds1);
                if (ds1 != null && ds1.Tables[0].Rows.Count != 0)
                {
                    // The card's "ABHA No." cell shows the pancard column and "ABHA Address" shows
                    // the voteridcard column.
                    hpr = ds1.Tables[0].Rows[0]["pancard"].ToString();
                    abha = ds1.Tables[0].Rows[0]["voteridcard"].ToString();
                    gouuid = ds1.Tables[0].Rows[0]["goudno"].ToString();
                    patientname = ds1.Tables[0].Rows[0]["Patientname"].ToString();
                    tday = ds1.Tables[0].Rows[0]["dated"].ToString();
                    phnno = ds1.Tables[0].Rows[0]["phno"].ToString();
                    ageg = ds1.Tables[0].Rows[0]["age"].ToString();
                    adress = ds1.Tables[0].Rows[0]["address"].ToString();
                    oppnum = ds1.Tables[0].Rows[0]["opdnoipdno"].ToString();
                    sefno = ds1.Tables[0].Rows[0]["Status2"].ToString();
                    remarkpat = ds1.Tables[0].Rows[0]["remark"].ToString();
                    weight = ds1.Tables[0].Rows[0]["weight"].ToString();
                    // The vitals come from the statusn3, statusn4, statusn5 and statusb1 columns,
                    // which are printed as BP, Temp, Pulse and O2 in the vitals row below.
                    bp = ds1.Tables[0].Rows[0]["statusn3"].ToString();
                    temp = ds1.Tables[0].Rows[0]["statusn4"].ToString();
                    pulse = ds1.Tables[0].Rows[0]["statusn5"].ToString();

                    o2 = ds1.Tables[0].Rows[0]["statusb1"].ToString();

                }
            }
            catch
            {
            }

            string doctoename = "";
            string doctorqulif = "";
            string doctorrgno = "";
            string treatmentname = "";


            DataSet ds3 = new DataSet();
            try
            {

                // Treatment details are keyed by Recptid against the same visit id. Only the first
                // row is read, and without an ORDER BY, SQL Server does not fix which row comes
                // first when a visit has several doctors or treatments.
                strquery = "select t1.Name,t1.Eduquali,t1.Registrationno,t2.Treatmentname from tblreceptiontreatmentdetails t inner join tblteacherreg t1 on (t.doctorid=t1.RegNO) inner join tbltreatmentmaster t2 on (t.treatmentid=t2.Id) where t.Recptid=@oppno";
                // The connection is normally still open from the previous block, which does not
                // close it, so Open is skipped here.
                if (scn.State == ConnectionState.Closed)
                {
                    scn.Open();
                }
                sqlComm = new SqlCommand(strquery, scn);
                sqlComm.Parameters.AddWithValue("@oppno", oppno);
                SqlDataAdapter da = new SqlDataAdapter(sqlComm);
                da.Fill(ds3);
                // The registration number is read here but is not printed on the card.
                if (ds3 != null && ds3.Tables[0].Rows.Count != 0)
                {
                    doctoename = ds3.Tables[0].Rows[0]["Name"].ToString();
                    doctorqulif = ds3.Tables[0].Rows[0]["Eduquali"].ToString();
                    doctorrgno = ds3.Tables[0].Rows[0]["Registrationno"].ToString();
                    treatmentname = ds3.Tables[0].Rows[0]["Treatmentname"].ToString();

                }
            }
            catch
            {
            }

            // From here on the card is assembled as a single HTML string. Every value is inserted
            // as raw text, so a value containing markup characters becomes part of the page
            // markup.
            pdf = "<html xmlns='http://www.w3.org/1999/xhtml'><head id='Head1' runat='server'>    <title>Untitled Page</title>";
            pdf += "<link rel='stylesheet' href='Stylesheets/bootstrap.min.css'></link>";
            pdf += "<style type='text/css'> .normal   { font-variant: normal;  font-family:Arial; font-size: 12px; font-weight: normal; } .normal1 { font-variant: normal; font-family:Arial;  font-size: 15px; font-weight: bold;                } </style>";
            pdf += "</head>";
            pdf += "<body> <form id='form1' runat='server'>   <div class='container-fluid'>";
            pdf += "<div class='bluediv'>";
            pdf += "<table style='width:100%; margin-left: 3%'> <thead>";
            pdf += "<tr> <td colspan='4'> <table  border='0' style='width:100%'>";
            pdf += "<tbody> <tr> ";
            string webRootPath = _webHostEnvironment.WebRootPath;
            string imagePath = System.IO.Path.Combine(webRootPath, "mainimage", "logoc.png");


            // The header rows are centred: lab name in large bold type, followed by the Statusfi1
            // line, address, phone, email and website.
            pdf = pdf + "<td style='text-align:center; width:80%; Color:#7B1113;'><font face='Arial' size='6'><b>" + labname + "</b></font></td></tr>";
            pdf = pdf + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + statusf1 + "</font></td></tr>";
            pdf = pdf + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + address + "</font></td></tr>";
            pdf = pdf + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + phone + "</font></td></tr>";
            pdf = pdf + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + email + "</font></td></tr>";
            pdf = pdf + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + website + "</font></td></tr>";
            pdf += "  </tbody></table></td></tr>";
            pdf += " <tr><td colspan='4'><table style='width:100%;' class='patient_details' border='0'><tbody>";
            // The title cell spans all four columns of the details table that opens on the line
            // above.
            pdf += "<tr><td style='text-align:center;padding:6px; color:#0000FF;' colspan='4' ><span> OPD Card</span></td></tr>";
            pdf += "<tr> <td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
            // Each detail row has four cells, label and value on the left, label and value on the
            // right, using the normal1 (bold label) and normal (value) style classes defined in
            // the head.
            pdf = pdf + "<tr> <td style='width:17%' class='normal1'>UHID:</td><td style='text-align:left; width:40%' class='normal'>" + gouuid + "</td> <td style='width:18%' class='normal1'>OPD No.: </td><td style='text-align:left; width:28%' class='normal'> " + oppnum + "</td></tr>";
            pdf = pdf + "<tr> <td style='width:17%' class='normal1'>Patient Name:</td><td style='text-align:left; width:40%' class='normal'>" + patientname + "</td> <td style='width:18%' class='normal1'>Sr No.: </td><td style='text-align:left; width:28%' class='normal'> " + sefno + "</td></tr>";
            pdf = pdf + "<tr> <td style='width:17%' class='normal1'>Guardian:</td><td style='text-align:left; width:40%' class='normal'>" + remarkpat + "</td> <td style='width:18%' class='normal1'>Date: </td><td style='text-align:left; width:28%' class='normal'>" + tday + "</td></tr>";
            pdf = pdf + "<tr> <td style='width:17%' class='normal1'>Address:</td><td style='text-align:left; width:40%' class='normal'>" + adress + "</td><td style='width:18%' class='normal1'>Age / Gender:</td><td style='text-align:left; width:28%' class='normal'> " + ageg + "</td></tr>";
            
            // The doctor and qualification come from the treatment lookup and are blank when that
            // lookup found no row.
            pdf = pdf + "<tr> <td style='width:17%' class='normal1'>Doctor:</td><td style='text-align:left; width:40%' class='normal'>" + doctoename + "</td><td style='width:18%' class='normal1'>Contact No:</td><td style='text-align:left; width:28%' class='normal'> " + phnno + "</td></tr>";
            pdf = pdf + "<tr> <td style='width:17%' class='normal1'>Qualification:</td><td style='text-align:left; width:40%' class='normal'>" + doctorqulif + "</td><td style='width:18%' class='normal1'>Department:</td><td style='text-align:left; width:28%' class='normal'> " + treatmentname + "</td></tr>";
            pdf = pdf + "<tr> <td style='width:17%' class='normal1'>ABHA No.:</td><td style='text-align:left; width:40%' class='normal'>" + hpr + "</td><td style='width:18%' class='normal1'>ABHA Address:</td><td style='text-align:left; width:28%' class='normal'> " + abha + "</td></tr>";

            pdf += "<tr> <td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
            pdf += "<tr><td colspan='4'><table style='width:100%;' border='0'> ";
            pdf += "<tbody>";
            pdf += "<tr>";
            // The vitals are printed in one row of a nested table as five label and value pairs.
            pdf = pdf + "<td style='text-align:left; width:7%'>Weight</td><td style='text-align:left; width:10%' class='normal'>" + weight + "</td><td style='text-align:left; width:5%'>BP</td><td style='text-align:left; width:10%' class='normal'>" + bp + "</td><td style='text-align:left; width:5%'>Temp</td><td style='text-align:left; width:10%' class='normal'>" + temp + "</td><td style='text-align:left; width:5%'>Pulse</td><td style='text-align:left; width:10%' class='normal'>" + pulse + "</td><td style='text-align:left; width:5%'>O2</td><td style='text-align:left; width:10%' class='normal'>" + o2 + "</td>";
            pdf += "</tr>";
            pdf += "</tbody>";
            pdf += "</table>";
            pdf += "</td>";
            pdf += "</tr>";
            pdf += "<tr> <td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
            // This closing sequence balances the tables, divs and form opened above. Changing the
            // nesting on one side without the other breaks the layout that the PDF converter sees.
            pdf += "</tbody></table></td></tr>";            
            pdf += " </thead></table>  </div></div>    </form></body></html>";

            // The logo passed in comes from a base64 string held on Global, not from the image
            // path combined above.
            byte[] bytes = HtmltoPDF.ValnelorPDF.GeneratePdfwithlogo(pdf, Global.logoimagebase64stringfinald);

            // Kept in this user's session for OpdcardPdf
            HttpContext.Session.Set("opdcard.pdf", bytes);
            // Redirects instead of returning the file, so the browser lands on Printcard, which
            // checks for the stored bytes.
            return RedirectToAction("Printcard");



        }



        /// <summary>
        /// The bill counterpart of the card list. Today's non-IPD entries are selected by billing
        /// date (t2.Currentdate), and 'Due' is the bill's totalbalance instead of the patient's
        /// age.
        /// </summary>
        public IActionResult IndexDuplicatebill()
        {

            try
            {


                // Same expiry check as in Index.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {

                    // Your custom code to execute when the session expires
                    try
                    {
                        CookieOptions option = new CookieOptions();
                        option.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", option);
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
            string conString = this._configuration.GetConnectionString("DatabaseConnection");
            Priscription obj = new Priscription();
            string todaydate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string currenttime = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                // Compared with the card list, the 'Due' alias and the grouping use
                // t2.totalbalance, and the date filter applies to the billing row, so a visit
                // billed on another day is listed on the day it was billed.
                string strqurey1 = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark!='IPD') and t2.Currentdate='" + todaydate + "'  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance,t1.[20newrecord1] order by t1.opdnoipdno,t2.Departmentbillno desc";

                List<WebApplication1.Models.Priscription> li = new List<WebApplication1.Models.Priscription>();
                using (SqlConnection scn = new SqlConnection(conString))
                {
                    SqlCommand sqlComm = new SqlCommand(strqurey1, scn);
                    scn.Open();
                    SqlDataReader dr = sqlComm.ExecuteReader();
                    while (dr.Read())
                    {
                        Priscription obj2 = new Priscription();
                        // Row mapping matches the card list. PatientID and id supply the visit id
                        // and billing id that ReportBillprocessdetiasd needs.
                        obj2.Uhidautoid = Convert.ToInt32(dr["un"]);
                        obj2.ComUhidno = dr["uh"].ToString();
                        obj2.OPDOpdno = Convert.ToInt32(dr["opdnoipdno"]);
                        obj2.OPDBillno = Convert.ToInt32(dr["billno"]);
                        obj2.ComPatientName = dr["Patientname1"].ToString();
                        obj2.Comfathername = dr["Fathername"].ToString();
                        obj2.ComAdharcardno = dr["adharcard"].ToString();
                        obj2.ComPhoneno = dr["phno"].ToString();
                        obj2.OPDDoctorName = dr["dr"].ToString();
                        obj2.ComAddress = dr["address"].ToString();
                        obj2.Comsex = dr["Sex"].ToString();
                        obj2.Patietnautoid = Convert.ToInt32(dr["PatientID"]);
                        obj2.OPDbilautoid = Convert.ToInt32(dr["id"]);
                        // Holds the balance text exactly as SQL Server renders it, with no numeric
                        // formatting.
                        obj2.OPDDue = dr["Due"].ToString();
                        li.Add(obj2);
                    }
                    // Left unset when any row fails to convert.
                    obj.usersinfo = li;

                }
            }
            catch
            {

            }


            return View(obj);
        }

        /// <summary>
        /// Bill search by UHID or phone, with the same priority and top-10 limit as the card
        /// search.
        /// </summary>
        [HttpPost]
        public ActionResult IndexDuplicatebill(Priscription model)
        {
            try
            {


                // Same expiry check as in Index.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {

                    // Your custom code to execute when the session expires
                    try
                    {
                        CookieOptions option = new CookieOptions();
                        option.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", option);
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
            string uhd = "";
            try
            {
                // "0" or a null UHID both leave the UHID filter empty, the null case through the
                // swallowed exception.
                if (model.ComUhidno.ToString() == "0")
                {
                    uhd = "";
                }
                else
                {
                    uhd = model.ComUhidno.ToString(); ;
                }

            }
            catch
            {

            }
            string mobile = "";
            try
            {
                // A null phone number gives an empty filter.
                if (model.PhoneNumber == null)
                {
                    mobile = "";
                }
                else
                {
                    mobile = model.PhoneNumber.ToString(); ;
                }

            }
            catch
            {

            }

            string conString = this._configuration.GetConnectionString("DatabaseConnection");
            Priscription obj = new Priscription();
            string todaydate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string currenttime = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                string strqurey1 = "";
                string filtercondition = "N";
                // UHID is checked first, then phone, then the fallback list.
                if (uhd != "")
                {
                    // Matches goudno on the visit detail and returns the 10 highest bill numbers
                    // with their balances.
                    strqurey1 = "select distinct top 10 t.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark!='IPD') and t1.goudno=@uhd  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance,t1.[20newrecord1] order by t2.Departmentbillno desc";
                    filtercondition = "R";
                }
                else if (mobile != "")
                {
                    // Exact phone match, capped at 10 rows.
                    strqurey1 = "select distinct top 10 t.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark!='IPD') and t.phno=@mobile  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance,t1.[20newrecord1] order by t2.Departmentbillno desc";
                    filtercondition = "R";
                }
                else
                {
                    // The fallback filters on the visit date (t1.Currentdate), whereas the GET
                    // list filters on the billing date. The two lists can differ on the same day
                    // when a visit and its bill carry different dates.
                    strqurey1 = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark!='IPD') and t1.Currentdate='" + todaydate + "'  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance,t1.[20newrecord1] order by t1.opdnoipdno,t2.Departmentbillno desc";
                }

                List<WebApplication1.Models.Priscription> li = new List<WebApplication1.Models.Priscription>();
                using (SqlConnection scn = new SqlConnection(conString))
                {
                    SqlCommand sqlComm = new SqlCommand(strqurey1, scn);
                    // Both parameters are bound regardless of the query chosen.
                    sqlComm.Parameters.AddWithValue("@uhd", uhd);
                    sqlComm.Parameters.AddWithValue("@mobile", mobile);
                    scn.Open();
                    SqlDataReader dr = sqlComm.ExecuteReader();
                    while (dr.Read())
                    {
                        Priscription obj2 = new Priscription();
                        obj2.Uhidautoid = Convert.ToInt32(dr["un"]);
                        obj2.ComUhidno = dr["uh"].ToString();
                        obj2.OPDOpdno = Convert.ToInt32(dr["opdnoipdno"]);
                        obj2.OPDBillno = Convert.ToInt32(dr["billno"]);
                        obj2.ComPatientName = dr["Patientname1"].ToString();
                        obj2.Comfathername = dr["Fathername"].ToString();
                        obj2.ComAdharcardno = dr["adharcard"].ToString();
                        obj2.ComPhoneno = dr["phno"].ToString();
                        obj2.OPDDoctorName = dr["dr"].ToString();
                        obj2.ComAddress = dr["address"].ToString();
                        obj2.Comsex = dr["Sex"].ToString();
                        obj2.Patietnautoid = Convert.ToInt32(dr["PatientID"]);
                        obj2.OPDbilautoid = Convert.ToInt32(dr["id"]);
                        obj2.OPDDue = dr["Due"].ToString();
                        li.Add(obj2);
                    }
                    // Published only after a complete read.
                    obj.usersinfo = li;

                }
            }
            catch
            {

            }


            return View(obj);
        }

        /// <summary>
        /// Builds the OPD receipt PDF. data1 is the visit detail id and data2 the billing row id.
        /// It reads the lab header, the patient and visit, the doctor and department, the bill
        /// totals and the billed line items, in that order on one connection, renders them into
        /// HTML, stores the PDF bytes under "opdbill.pdf" and redirects to PrintPdf.
        /// </summary>
        public IActionResult ReportBillprocessdetiasd(string data1,string data2)
        {
					try
						{

						// Same expiry check as the listing actions; an expired session gets no
						// PDF.
						if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
						{

							// Your custom code to execute when the session expires
							try
								{
								CookieOptions option = new CookieOptions();
								option.Expires = DateTime.Now.AddDays(-1);
								Response.Cookies.Append("EventChannel", "", option);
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
			
			
			
			
			string conString = this._configuration.GetConnectionString("DatabaseConnection");
            string pdf = "";
            // A null data1 or data2 throws here, outside any try, so the request fails instead of
            // producing an empty receipt.
            string oppno = data1.ToString();
            string opdbillid = data2.ToString();            
            string strquery = "";
            DataSet ds = new DataSet();
            DataSet ds1 = new DataSet();
            DataSet ds2 = new DataSet();

            string labname = "";
            string statusf1 = "";
            string address = "";
            string phone = "";
            string email = "";
            string website = "";

            using SqlConnection scn = new SqlConnection(conString);
            SqlCommand sqlComm = new SqlCommand();

            try
            {

                // Same lab profile lookup as the card; only the first row is used.
                strquery = "SELECT t.Lab_name,concat(t.street,t.city,t.state,t.pincode) as 'address',concat(t.Phone,t.Mobile) as 'phone',t.email as 'email',t.web_site, t.Statusofdepartment, t.Statusfi1, t.[20newrecord5], t.Hospitalregtationno, t.Panno, t.[20newrecord1], t.logo_image, t.nabhlogo FROM   tbllab_profile t where Statusofdepartment='ALL'";
                if (scn.State == ConnectionState.Closed)
                {
                    scn.Open();
                }
                sqlComm = new SqlCommand(strquery, scn);
                SqlDataAdapter da = new SqlDataAdapter(sqlComm);
                da.Fill(ds);
                // Zero rows leaves the header strings empty. The receipt is still produced.
                if (ds != null && ds.Tables[0].Rows.Count != 0)
                {
                    labname = ds.Tables[0].Rows[0]["Lab_name"].ToString();
                    statusf1 = ds.Tables[0].Rows[0]["statusfi1"].ToString();
                    address = ds.Tables[0].Rows[0]["address"].ToString();
                    phone = ds.Tables[0].Rows[0]["phone"].ToString();
                    email = ds.Tables[0].Rows[0]["email"].ToString();
                    website = ds.Tables[0].Rows[0]["web_site"].ToString();
                }
                // Closed so the next block reopens it through its state check.
                scn.Close();
            }
            catch
            {
            }

            string gouuid = "";
            string patientname = "";
            string tday = "";
            string phnno = "";
            string ageg = "";
            string adress = "";
            string oppnum = "";
            string sefno = "";
            string department = "";
            string consulant = "";
            string refby = "";
            string remark = "";
            string referredby = "";
            string adharcard = "";
            string billno = "";
            string hpr = "";
            string abha = "";
            string weight = "";
            string bp = "";
            string temp = "";
            string pulse = "";
            string o2 = "";

            try
            {

                // Besides the card fields, this also reads the department (20newrecord) and doctor
                // name (20newrecord1) stored on the visit detail row.
                strquery = "select t.[20newrecord] as 'department',t.[20newrecord1] as 'doctorename',t1.voteridcard,t1.pancard,t.weight,t.statusn3,t.statusn4,t.statusn5,t.statusb1,statusn1,t1.adharcard,t.opdnoipdno,t.Status2,t1.remark,t.goudno,FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',t1.Patientname,t1.phno,t1.address,CONCAT(t1.patinetage,'/',t1.sex) as 'age' from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@oppno";
                if (scn.State == ConnectionState.Closed)
                {
                    scn.Open();
                }
                sqlComm = new SqlCommand(strquery, scn);
                sqlComm.Parameters.AddWithValue("@oppno", oppno);
                SqlDataAdapter da = new SqlDataAdapter(sqlComm);
                da.Fill(ds1);
                if (ds1 != null && ds1.Tables[0].Rows.Count != 0)
                {
                    hpr = ds1.Tables[0].Rows[0]["pancard"].ToString();
                    abha = ds1.Tables[0].Rows[0]["voteridcard"].ToString();
                    gouuid = ds1.Tables[0].Rows[0]["goudno"].ToString();
                    patientname = ds1.Tables[0].Rows[0]["Patientname"].ToString();
                    tday = ds1.Tables[0].Rows[0]["dated"].ToString();
                    phnno = ds1.Tables[0].Rows[0]["phno"].ToString();
                    ageg = ds1.Tables[0].Rows[0]["age"].ToString();
                    adress = ds1.Tables[0].Rows[0]["address"].ToString();
                    oppnum = ds1.Tables[0].Rows[0]["opdnoipdno"].ToString();
                    sefno = ds1.Tables[0].Rows[0]["Status2"].ToString();
                    remark = ds1.Tables[0].Rows[0]["remark"].ToString();
                    // The "Ref By" cell prints this statusn1 value.
                    referredby = ds1.Tables[0].Rows[0]["statusn1"].ToString();
                    adharcard = ds1.Tables[0].Rows[0]["adharcard"].ToString();
                    weight = ds1.Tables[0].Rows[0]["weight"].ToString();
                    bp = ds1.Tables[0].Rows[0]["statusn3"].ToString();
                    temp = ds1.Tables[0].Rows[0]["statusn4"].ToString();
                    pulse = ds1.Tables[0].Rows[0]["statusn5"].ToString();
                    o2 = ds1.Tables[0].Rows[0]["statusb1"].ToString();
                    // These two act only as defaults. The treatment lookup below overwrites both
                    // when it returns a row.
                    consulant = ds1.Tables[0].Rows[0]["doctorename"].ToString();
                    department = ds1.Tables[0].Rows[0]["department"].ToString();
                }
                // Closed again; the next block reopens.
                scn.Close();
            }
            catch
            {
            }

            string doctoename = "";
            string doctorqulif = "";
            string doctorrgno = "";
            string treatmentname = "";


            DataSet ds3 = new DataSet();
            try
            {

                // Same treatment lookup as the card, using the first row of an unordered result.
                strquery = "select t1.Name,t1.Eduquali,t1.Registrationno,t2.Treatmentname from tblreceptiontreatmentdetails t inner join tblteacherreg t1 on (t.doctorid=t1.RegNO) inner join tbltreatmentmaster t2 on (t.treatmentid=t2.Id) where t.Recptid=@oppno";
                if (scn.State == ConnectionState.Closed)
                {
                    scn.Open();
                }
                sqlComm = new SqlCommand(strquery, scn);
                sqlComm.Parameters.AddWithValue("@oppno", oppno);
                SqlDataAdapter da = new SqlDataAdapter(sqlComm);
                da.Fill(ds3);
                if (ds3 != null && ds3.Tables[0].Rows.Count != 0)
                {
                    // When a treatment row exists, its doctor name and treatment name replace the
                    // values taken from the visit detail.
                    consulant = ds3.Tables[0].Rows[0]["Name"].ToString();
                    // Eduquali lands in refby. The Ref By cell shows referredby, so this value
                    // does not reach the page.
                    refby = ds3.Tables[0].Rows[0]["Eduquali"].ToString();
                    doctorrgno = ds3.Tables[0].Rows[0]["Registrationno"].ToString();
                    department = ds3.Tables[0].Rows[0]["Treatmentname"].ToString();

                }
            }
            catch
            {
            }


            DataSet ds6 = new DataSet();
            // Totals stay at 0 and the payment mode stays empty when the bill row is missing or
            // unreadable, so the receipt then prints zeros.
            double totamount = 0;
            double receiveamount = 0;
            double balanceamount = 0;
            string paymentname = "";
            DataSet ds7 = new DataSet();

            try
            {
                // Both ids must match the same billing row. A billing id belonging to another
                // visit returns nothing, and the totals stay zero.
                strquery = "select Paymod,androidstatus4, toalreceive,totalbalance,Departmentbillno  from tblopdbilling where patienthid=@oppno and ID=@opdbillid ";
                if (scn.State == ConnectionState.Closed)
                {
                    scn.Open();
                }
                sqlComm = new SqlCommand(strquery, scn);
                sqlComm.Parameters.AddWithValue("@oppno", oppno);
                sqlComm.Parameters.AddWithValue("@opdbillid", opdbillid);
                SqlDataAdapter da = new SqlDataAdapter(sqlComm);
                da.Fill(ds7);
                if (ds7 != null && ds7.Tables[0].Rows.Count != 0)
                {
                    // The fields are assigned in order inside one try. A conversion failure keeps
                    // the values already set and skips the rest. For example, a NULL total receive
                    // leaves the balance at 0 and the bill number empty, while the payment mode
                    // and total amount are already filled.
                    try
                    {


                        paymentname = ds7.Tables[0].Rows[0]["Paymod"].ToString();
                        // The totals are parsed from text with the current culture. A stored
                        // 450.50 becomes 450.5, since double keeps no trailing zeros.
                        totamount = Convert.ToDouble(ds7.Tables[0].Rows[0]["androidstatus4"].ToString());
                        receiveamount = Convert.ToDouble(ds7.Tables[0].Rows[0]["toalreceive"].ToString());
                        balanceamount = Convert.ToDouble(ds7.Tables[0].Rows[0]["totalbalance"].ToString());
                        billno = ds7.Tables[0].Rows[0]["Departmentbillno"].ToString();
                    }
                    catch
                    {

                    }

                }
            }
            catch
            {
            }

            // Receipt HTML begins here. It uses the same head and style classes as the card so the
            // two documents print alike.
            pdf = "<html xmlns='http://www.w3.org/1999/xhtml'><head id='Head1' runat='server'>    <title>Untitled Page</title>";
            pdf += "<link rel='stylesheet' href='Stylesheets/bootstrap.min.css'></link>";
            pdf += "<style type='text/css'> .normal   { font-variant: normal;  font-family:Arial; font-size: 12px; font-weight: normal; } .normal1 { font-variant: normal; font-family:Arial;  font-size: 15px; font-weight: bold;                } </style>";
            pdf += "</head>";
            pdf += "<body> <form id='form1' runat='server'>   <div class='container-fluid'>";
            pdf += "<div class='bluediv'>";
            pdf += "<table style='width:100%; margin-left: 3%'> <thead>";
            pdf += "<tr> <td colspan='4'> <table  border='0' style='width:100%'>";
            pdf += "<tbody> <tr>";
            string webRootPath = _webHostEnvironment.WebRootPath;
            string imagePath = System.IO.Path.Combine(webRootPath, "newlogo", "logo.png");



            pdf = pdf + "<td style='text-align:center; width:80%; Color:#7B1113;'><font face='Arial' size='6'><b>" + labname + "</b></font></td></tr>";
            pdf = pdf + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + statusf1 + "</font></td></tr>";
            pdf = pdf + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + address + "</font></td></tr>";
            pdf = pdf + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + phone + "</font></td></tr>";
            pdf = pdf + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + email + "</font></td></tr>";
            pdf = pdf + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + website + "</font></td></tr>";
            pdf += "  </tbody></table></td></tr>";
            pdf += " <tr><td colspan='4'><table style='width:100%;' border='0'><tbody>";
            // The title spans the four columns of the patient details table.
            pdf += "<tr><td style='text-align:center;padding:6px; color:#0000FF;' colspan='4' ><span><b>OPD RECEIPT</b></span></td></tr>";
            pdf += "<tr> <td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
            // The right-hand label column is 23% wide here against 18% on the card, so the four
            // widths sum to more than 100% and the browser or converter scales them.
            pdf = pdf + "<tr> <td style='width:17%' class='normal1'>UHID:</td><td style='text-align:left; width:40%' class='normal'>" + gouuid + "</td> <td style='width:23%' class='normal1'>OPD No.: </td><td style='text-align:left; width:28%' class='normal'> " + oppnum + "</td></tr>";
            pdf = pdf + "<tr> <td style='width:17%' class='normal1'>Patient Name:</td><td style='text-align:left; width:40%' class='normal'>" + patientname + "</td> <td style='width:23%' class='normal1'>Sr No.: </td><td style='text-align:left; width:28%' class='normal'> " + sefno + "</td></tr>";
            // The Doctor Name cell prints the consultant value, from the treatment lookup when it
            // found a row and otherwise from the visit detail.
            pdf = pdf + "<tr> <td style='width:17%' class='normal1'>Guardian:</td><td style='text-align:left; width:40%' class='normal'>" + remark + "</td> <td style='width:23%' class='normal1'>Doctor Name: </td><td style='text-align:left; width:28%' class='normal'>" + consulant + "</td></tr>";
            pdf = pdf + "<tr> <td style='width:17%' class='normal1'>Address:</td><td style='text-align:left; width:40%' class='normal'>" + adress + "</td><td style='width:23%' class='normal1'>Department:</td><td style='text-align:left; width:28%' class='normal'> " + department + "</td></tr>";
            pdf = pdf + "<tr> <td style='width:17%' class='normal1'>Age / Gender:</td><td style='text-align:left; width:40%' class='normal'>" + ageg + "</td><td style='width:23%' class='normal1'>Ref By:</td><td style='text-align:left; width:28%' class='normal'> " + referredby + "</td></tr>";
            // The bill number is the Departmentbillno text from the totals lookup, empty if that
            // lookup failed partway.
            pdf = pdf + "<tr> <td style='width:17%' class='normal1'>Contact No:</td><td style='text-align:left; width:40%' class='normal'>" + phnno + "</td><td style='width:23%' class='normal1'>Bill No:</td><td style='text-align:left; width:28%' class='normal'> " + billno + "</td></tr>";
            pdf = pdf + "<tr> <td style='width:17%' class='normal1'>ABHA No.</td><td style='text-align:left; width:40%' class='normal'>" + hpr + "</td><td style='width:23%' class='normal1'>ABHA Address:</td><td style='text-align:left; width:28%' class='normal'> " + abha + " </td></tr>";

            pdf += "<tr> <td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
            pdf += "<tr><td colspan='4'> <div>";
            pdf += "<table style='width:100%;' border='0'><tbody>";
            // The line-item header has five columns: code, account head, unit, rate and total.
            pdf += "<tr><td style='width:12%'><b>Code</b></td><td style='width:40%'><b>Account Head</b></td><td style='width:12%'><b >Unit</b></td><td style='width:12%'><b>Rate</b></td><td style='width:40%'><b>Total Amount</b></td></tr>";
            try
            {

                

                // A department assignment of "ALL" followed by zero to four dots sees every billed
                // line. Any other value, including null, selects the filtered query below.
                // "ALL....." with five dots is therefore treated as a department name.
                if (Global.userdepartmentassigne == "ALL" || Global.userdepartmentassigne == "ALL." || Global.userdepartmentassigne == "ALL.." || Global.userdepartmentassigne == "ALL..." || Global.userdepartmentassigne == "ALL....")
                {
                    // The account head ('dd') is chosen by the line's type. R gives the radiology
                    // name, P the test name, S, PT, PS, S1, OTH and SV give the charge master
                    // Subcategory, and C gives Consultation, ReVisit or Emergency for Status5 0, 1
                    // or 2. Any other type gives 'Name not Found'. 'toal' is status1n minus
                    // status1. DISTINCT merges lines that are identical in every selected column.
                    strquery = "select distinct t.head1, t.testid,t.type, t.currentdate,t.codes, t.id,t.opdmasteid,t.Status1,t.status2,t.status1,t.status1n as 'Rate',(t.status1n-t.status1) as 'toal',FORMAT(t.currentdate,'yyyy-M-d') as 'Date',FORMAT(t.currentdate,'yyyy-M-d') as 'Date1',Case  WHEN t.type='R'  THEN  (select t1.Radiologytypemaster from tblradiologymaster t2 inner join tblradiologytypemaster t1 on(t2.Status1=t1.id) where t.testid=t2.Id)when t.type='P' then (select tbg.Groupname from test_master tt1 inner join  tblgroup tbg on(tt1.groupid=tbg.id) where (t.testid=tt1.Test_Id))when (t.type='S' or t.type='PT' or t.type='PS' or t.type='OTH' or t.type='SV') then (select Categoryname from tblchargmaster where t.testid=id)when t.type='S1' then (select Categoryname from tblchargmaster where t.testid=id) when t.type='C' then (case when  t.Status5='0' then 'Consultation' when t.status5='1' then 'ReVisit'  when t.Status5='2' then 'Emergency' else '' end)ELSE 'Name not Found' end as 'Categoryname',case when t.type='R' then (select Radiology from tblradiologymaster where t.testid=Id)  when t.type='P' then (select Test_name from test_master where t.testid=Test_Id) when (t.type='S' or t.type='PT' or t.type='PS') then (select Subcategory from tblchargmaster where t.testid=id) when t.type='S1' then (select Subcategory from tblchargmaster where t.testid=id) when t.type='OTH' then (select Subcategory from tblchargmaster where t.testid=id) when t.type='SV' then (select Subcategory from tblchargmaster where t.testid=id) when t.type='C' then (case when  t.Status5='0' then 'Consultation' when t.status5='1' then 'ReVisit'  when t.Status5='2' then 'Emergency' else '' end)ELSE 'Name not Found' end as 'dd',case when t.type='R' then (select t1.Radiologytypemaster from tblradiologymaster t2 inner join tblradiologytypemaster t1 on(t2.Status1=t1.id) where t.testid=t2.Id)when t.type='P' then 'Pathology' when t.type='S' then 'PostCharge' when t.type='S1' then 'Day Care' when t.type='PT' then 'Therapy' when t.type='PS' then 'Package' when t.type='OTH' then 'CGHS' when t.type='C' then (select distinct top 1 t19.Treatmentname from tblreceptiondetails t9 inner join  tbltreatmentmaster t19 on (t9.treatmentid=t19.Id) inner join tbldoctortimetable t29 on(t9.doctorid=t29.doctorid) where t29.doctortimetableid=t.testid and t9.Recptid=t.patienthid ) ELSE 'Name not Found' end as 'dd1'from tblopdbillingdetails  t where t.patienthid=@oppno and t.opdmasteid=@opdbillid order by t.currentdate";
                }
                else
                {
                    // Identical to the query above except for the extra Statusdepartment filter. A
                    // user whose department matches no line gets an empty item table but the same
                    // totals block.
                    strquery = "select distinct t.head1, t.testid,t.type,t.currentdate,t.codes, t.id,t.opdmasteid,t.Status1,t.status2,t.status1,t.status1n as 'Rate',(t.status1n-t.status1) as 'toal',FORMAT(t.currentdate,'yyyy-M-d') as 'Date',FORMAT(t.currentdate,'yyyy-M-d') as 'Date1',Case  WHEN t.type='R'  THEN  (select t1.Radiologytypemaster from tblradiologymaster t2 inner join tblradiologytypemaster t1 on(t2.Status1=t1.id) where t.testid=t2.Id)when t.type='P' then (select tbg.Groupname from test_master tt1 inner join  tblgroup tbg on(tt1.groupid=tbg.id) where (t.testid=tt1.Test_Id))when (t.type='S' or t.type='PT' or t.type='PS'  or t.type='OTH' or t.type='SV') then (select Categoryname from tblchargmaster where t.testid=id)when t.type='S1' then (select Categoryname from tblchargmaster where t.testid=id) when t.type='C' then (case when  t.Status5='0' then 'Consultation' when t.status5='1' then 'ReVisit'  when t.Status5='2' then 'Emergency' else '' end)ELSE 'Name not Found' end as 'Categoryname',case when t.type='R' then (select Radiology from tblradiologymaster where t.testid=Id)  when t.type='P' then (select Test_name from test_master where t.testid=Test_Id) when (t.type='S' or t.type='PT' or t.type='PS') then (select Subcategory from tblchargmaster where t.testid=id) when t.type='S1' then (select Subcategory from tblchargmaster where t.testid=id) when t.type='OTH' then (select Subcategory from tblchargmaster where t.testid=id) when t.type='SV' then (select Subcategory from tblchargmaster where t.testid=id) when t.type='C' then (case when  t.Status5='0' then 'Consultation' when t.status5='1' then 'ReVisit'  when t.Status5='2' then 'Emergency' else '' end)ELSE 'Name not Found' end as 'dd',case when t.type='R' then (select t1.Radiologytypemaster from tblradiologymaster t2 inner join tblradiologytypemaster t1 on(t2.Status1=t1.id) where t.testid=t2.Id)when t.type='P' then 'Pathology' when t.type='S' then 'PostCharge' when t.type='S1' then 'Day Care' when t.type='PT' then 'Therapy' when t.type='PS' then 'Package' when t.type='OTH' then 'CGHS' when t.type='C' then (select distinct top 1 t19.Treatmentname from tblreceptiondetails t9 inner join  tbltreatmentmaster t19 on (t9.treatmentid=t19.Id) inner join tbldoctortimetable t29 on(t9.doctorid=t29.doctorid) where t29.doctortimetableid=t.testid and t9.Recptid=t.patienthid ) ELSE 'Name not Found' end as 'dd1'from tblopdbillingdetails  t  where t.patienthid=@oppno and t.opdmasteid=@opdbillid and Statusdepartment=@department order by t.currentdate";
                }
                DataSet ds9 = new DataSet();

                if (scn.State == ConnectionState.Closed)
                {
                    scn.Open();
                }
                sqlComm = new SqlCommand(strquery, scn);
                sqlComm.Parameters.AddWithValue("@oppno", oppno);
                sqlComm.Parameters.AddWithValue("@opdbillid", opdbillid);
                // A null department is sent as an empty string. The unfiltered query does not
                // reference it, and an unreferenced parameter is ignored.
                sqlComm.Parameters.AddWithValue("@department", Global.userdepartmentassigne ?? "");
                SqlDataAdapter da = new SqlDataAdapter(sqlComm);
                da.Fill(ds9);
                if (ds9 != null && ds9.Tables[0].Rows.Count != 0)
                {
                    // Each row becomes one table row, in the currentdate order set by the query.
                    for (int i = 0; i < ds9.Tables[0].Rows.Count; i++)
                    {
                        // The total cell shows Rate minus status1. For example, a rate of 500 with
                        // status1 of 50 prints 450. Unit comes from status2, and all values are
                        // printed as SQL Server returns them.
                        pdf = pdf + " <tr><td style='width:12%'>" + ds9.Tables[0].Rows[i]["codes"].ToString() + "</td><td style='width:40%'>" + ds9.Tables[0].Rows[i]["dd"].ToString() + "</td><td style='width:12%'>" + ds9.Tables[0].Rows[i]["status2"].ToString() + "</td><td style='width:12%'>" + ds9.Tables[0].Rows[i]["Rate"].ToString() + "</td><td style='width:40%'>" + ds9.Tables[0].Rows[i]["toal"].ToString() + "</td></tr>";
                    }

                }
            }
            catch
            {
            }
            // A ruled row spanning the five item columns closes the item table.
            pdf += " <tr><td colspan=5 style='border-bottom:1px solid black; text-align:center; width:60px;'><b></b></td>";
            pdf += "</tr> </tbody></table></div></td></tr>";
            pdf += "</tbody></table></td></tr>";

            pdf += "<tr><td colspan='4'><div><table style='width:100%;' border='0'><tbody>";
            pdf += "<tr><td style='text-align:left;' width='20%'><b>Total Amount</b></td>";
            // The totals come from the bill header row, not from a sum of the printed lines, so
            // filtering by department does not change them.
            pdf = pdf + "<td style='text-align:left;' width='8%'>" + totamount.ToString() + "</td>";
            pdf += "  <td  style='text-align:left;' width='20%'><b>Receive Amount</b></td>";
            pdf = pdf + "<td style='text-align:left;' width='8%'>" + receiveamount.ToString() + "</td><td  style='text-align:left;' width='20%'><b>Balance Amount</b></td>";
            pdf = pdf + "<td style='text-align:left;' width='8%'>" + balanceamount.ToString() + "</td></tr>";
            // The payment mode text is printed as stored, across three columns.
            pdf = pdf + "<tr><td style='text-align:left;' width='20%'><b>Paymode</b></td><td style='text-align:left;' width='20%' colspan='3'>" + paymentname + "</td></tr>";
            pdf += "<tr><td colspan=6 style='border-bottom:1px solid black; text-align:center; width:60px;'><b></b></td> </tr>";
            pdf += "</tbody></table></div></td></tr>";

            pdf += "<tr><td colspan='4'><div><table style='width:100%;' border='0'><tbody>";
            // The terms are fixed text, the same on every receipt.
            pdf += "<tr><td style='text-align:left;' width='10%' colspan='2' class='normal1'>Terms & Conditions</td></tr>";
            pdf += "<tr><td style='text-align:left;' width='10%' colspan='2' class='normal1'>1. OPD Slip Valid for 5 days Only</td></tr>";
            pdf += "<tr><td style='text-align:left;' width='10%' colspan='2' class='normal1'>2. Payment can be done in Cash/Credit Card/Debit\u00A0Card/UPI</td></tr>";
            // The preparer's name comes from Global, not from the session or the bill row.
            pdf = pdf + "<tr><td style='text-align:left;' width='20%' class='normal1'> Prepared By: "+ Global.User_FullName + "</td><td style='text-align:center;' width='80%' class='normal1'> For "+ labname + "</td></tr>";
            // The footer date is the visit date from the patient lookup, not the date the receipt
            // was printed.
            pdf = pdf + "<tr><td style='text-align:left;' width='10%' colspan='2' class='normal1'>Date:"+ tday + "</td></tr>";
            pdf += "</tbody></table></div></td></tr>";
            pdf += " </thead></table>  </div></div>    </form></body></html>";

            // Converts the finished HTML with the Global logo. This call is outside any try, so a
            // conversion failure ends the request with an exception.
            byte[] bytes = HtmltoPDF.ValnelorPDF.GeneratePdfwithlogo(pdf, Global.logoimagebase64stringfinald);

            // Kept in this user's session for OpdbillPdf
            HttpContext.Session.Set("opdbill.pdf", bytes);
            // The browser is sent to PrintPdf, which serves only when the bytes were stored.
            return RedirectToAction("PrintPdf");
        }

        /// <summary>
        /// Renders the Printcard view only when card bytes exist in the current session. A cleared
        /// or different session gets 404.
        /// </summary>
        public IActionResult Printcard()
        {
            if (HttpContext.Session.TryGetValue("opdcard.pdf", out _))
            {
                return View("Printcard");
            }
            else
            {
                return NotFound();
            }
        }
        /// <summary>
        /// Same guard for the receipt bytes under "opdbill.pdf".
        /// </summary>
        public IActionResult PrintPdf()
        {
            if (HttpContext.Session.TryGetValue("opdbill.pdf", out _))
            {
                return View("PrintPdf");
            }
            else
            {
                return NotFound();
            }
        }
        /// <summary>
        /// Streams the stored card bytes. They stay in the session, so repeated requests return the
        /// same PDF until a new card replaces it or the session is cleared.
        /// </summary>
        public IActionResult OpdcardPdf()
        {
            byte[] pdf = HttpContext.Session.Get("opdcard.pdf");
            // Session.Get returns null when the key is absent, which maps to 404.
            return pdf == null ? NotFound() : File(pdf, "application/pdf");
        }
        /// <summary>
        /// The receipt counterpart, reading "opdbill.pdf" and returning 404 when nothing was
        /// stored.
        /// </summary>
        public IActionResult OpdbillPdf()
        {
            byte[] pdf = HttpContext.Session.Get("opdbill.pdf");
            return pdf == null ? NotFound() : File(pdf, "application/pdf");
        }
    }
}
