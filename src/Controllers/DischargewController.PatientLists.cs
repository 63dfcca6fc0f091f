/*
 * Serves the inpatient discharge screens. The two Index actions list admissions for the active
 * financial year whose reception-detail status is below '6', and the two IndexUpdate actions list
 * those whose status is exactly '6'. The GET actions and the IndexUpdate POST first check a shared
 * Global marker; when it calls for it, they clear the session, expire the EventChannel cookie and
 * redirect to the Home login. The POST actions narrow the list by UHID, else by phone number, else
 * fall back to an unfiltered list; IndexUpdate's fallback keeps only patients with a discharge row
 * dated today. Every action runs the same five-table join, filtered by the controller's
 * typeofpatientremark and Global.Activesession, and maps the rows into IPDdischarge items set on
 * FillRecordipddischarge for the view.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
    public partial class DischargewController : Controller
    {
        /// <summary>
        /// GET list of admissions still below status '6'. No search filter applies, so every
        /// admission matching the remark and the active year is returned.
        /// </summary>
        public IActionResult Index()
        {
            // The gate redirects to login when the Global marker is empty or holds the other
            // marker value tested below. Any other value lets the request go on to the query. The
            // catch swallows exceptions, so a failure inside the gate also falls through to the
            // query instead of redirecting.
            try
            {
                if (Global.sessionstatusactiveandclose == "")
                {
                    // Sending the EventChannel cookie again with an expiry one day in the past
                    // tells the browser to delete it.
                    Response.Cookies.Append("EventChannel", "", new CookieOptions
                    {
                        Expires = DateTime.Now.AddDays(-1)
                    });
                    // After this assignment the marker holds the value the else-if branch matches.
                    // Every later request through this gate then redirects as well, until other
                    // code sets the marker to something else.
                    Global.sessionstatusactiveandclose = "Ram";
                    // Clearing removes every key stored in this user's session before the
                    // redirect, so the login page starts from an empty session.
                    HttpContext.Session.Clear();
                    return RedirectToAction("Login", "Home");
                }
                else if (Global.sessionstatusactiveandclose == "Ram")
                {
                    // Handled the same way as the empty marker: expire the cookie, keep the
                    // marker, clear the session and go to login.
                    Response.Cookies.Append("EventChannel", "", new CookieOptions
                    {
                        Expires = DateTime.Now.AddDays(-1)
                    });
                    Global.sessionstatusactiveandclose = "Ram";
                    HttpContext.Session.Clear();
                    return RedirectToAction("Login", "Home");
                }
            }
            catch
            {
            }
            // The model starts with no list. FillRecordipddischarge is assigned only after the
            // reader loop finishes, so an exception never sends a half-built list to the view.
            IPDdischarge pr = new IPDdischarge();
            try
            {
                string connectionstring = _configuration.GetConnectionString("DatabaseConnection");
                string sql = "";
                // The inner joins keep an admission only if it has reception, bed, company/TPA and
                // room rows. DISTINCT compares all twenty selected columns, so one admission can
                // still give several rows, for example when it has two bed rows pointing to
                // different rooms. Only the columns read in the loop below reach the view.
                sql = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate'," +
                    "t3.goudno as 'uh'," +
                    "concat(t1.fax,' ',t1.Patientname) as 'Patientname1'," +
                    "t1.remark as 'Father name'," +
                    "t1.adharcard," +
                    "t1.phno,t5.roomno as 'Ward/Bed'," +
                    "t3.rep_detailid as 'PatientID'," +
                    "t.RoomCategoryid," +
                    "t1.address," +
                    "t1.phno," +
                    "t4.Status5 as 'dr'," +
                    "t1.address," +
                    "t1.Sex," +
                    "t5.id," +
                    "t4.tpaid," +
                    "t1.repid as 'un'," +
                    "t4.Status3," +
                    "t3.opdnoipdno as 'opdnoipdno'," +
                    "concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt'," +
                    "t3.opdnoipdno as 'PatientID1' " +
                    "from tblreception t1 " +
                    "inner join tblreception_detail t3 on (t1.repid=t3.repid) " +
                    "inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) " +
                    "inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) " +
                    "inner join tblroomename t5 on (t.roomno=t5.id)  " +
                    "where t3.remark=@remark " +
                    " and t3.Status<'6' and t3.FinancialYear=@session and t4.Status='0' ";
                // Rows are appended in the order the reader returns them. The query has no ORDER
                // BY, so the order the view shows is whatever SQL Server produces.
                List<IPDdischarge> mylist = new List<IPDdischarge>();

                // Disposing the connection at the end of this block closes it, and with it the
                // reader opened on it.
                using (SqlConnection a = new SqlConnection(connectionstring))
                {
                    SqlCommand cmd = new SqlCommand(sql, a);
                    // A null typeofpatientremark is sent as an empty string, because a parameter
                    // whose value is null fails with a "parameter not supplied" error. An empty
                    // remark then matches only rows whose t3.remark is empty.
                    cmd.Parameters.AddWithValue("@remark", typeofpatientremark ?? "");
                    // The financial-year filter comes from the shared Global.Activesession, so
                    // this list follows whatever year is currently set there.
                    cmd.Parameters.AddWithValue("@session", Convert.ToString(Global.Activesession) ?? "");
                    a.Open();
                    // The reader is forward-only: each Read moves to the next row and returns
                    // false once the rows run out.
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        IPDdischarge nn = new IPDdischarge();
                        // "un" is the alias for t1.repid and "PatientID" for t3.rep_detailid.
                        // Convert.ToInt32 throws on DBNull, and that exception reaches the
                        // rethrowing catch, so the whole request fails instead of skipping the
                        // row.
                        nn.RepmasterID = Convert.ToInt32(dr["un"]);
                        nn.PatientID = Convert.ToInt32(dr["PatientID"]);
                        // "uh" is t3.goudno, the same column the POST searches compare with @uhid.
                        nn.UHID = dr["uh"].ToString();
                        nn.IPDNO = dr["opdnoipdno"].ToString();
                        // The name is built in SQL as fax, a space, then Patientname. CONCAT turns
                        // NULL parts into empty strings, so a null fax gives a name with a leading
                        // space rather than a null result.
                        nn.PatientName = dr["Patientname1"].ToString();
                        nn.GuardianName = dr["Father name"].ToString();
                        nn.ABHAno = dr["adharcard"].ToString();
                        // phno is selected twice. The name lookup returns the first matching
                        // column, and both copies come from t1.phno, so the value is the same. The
                        // same holds for address below.
                        nn.ContactNo = dr["phno"].ToString();
                        nn.Address = dr["address"].ToString();
                        nn.sex = dr["Sex"].ToString();
                        mylist.Add(nn);
                    }
                    pr.FillRecordipddischarge = mylist;
                }
            }
            catch
            {
                // A bare throw rethrows with the original stack trace, so database and conversion
                // errors reach the framework unchanged.
                throw;
            }
            // The view gets the model with the filled list, which is empty when nothing matched.
            return View(pr);
        }

        /// <summary>
        /// POST search over admissions below status '6'. Unlike the GET, it runs no session gate
        /// before querying.
        /// </summary>
        [HttpPost]
        public ActionResult Index(Priscription model)
        {
            // uhid and ContactNo hold the two search filters. An empty string means that filter is
            // off.
            String uhid = "";

            try
            {
                // A ComUhidno that prints as "0" counts as no UHID entered. If reading it throws,
                // the empty catch leaves uhid empty, and the search moves on to the phone filter.
                if (model.ComUhidno.ToString() == "0")
                {
                    uhid = "";
                }
                else
                {
                    uhid = model.ComUhidno.ToString();
                }
            }
            catch
            {
            }
            String ContactNo = "";
            try
            {
                // A null PhoneNumber leaves the phone filter off. A non-null empty value also ends
                // up off, because the branch check below compares against the empty string.
                if (model.PhoneNumber == null)
                {
                    ContactNo = "";
                }
                else
                {
                    ContactNo = model.PhoneNumber.ToString();
                }
            }
            catch
            {
            }
            string connectionstring = _configuration.GetConnectionString("DatabaseConnection");
            IPDdischarge pr = new IPDdischarge();
            // Formatting Now as a short date string and parsing it back gives today at midnight in
            // the server's culture. That value is then written as year-month-day with four, two
            // and two digits. optime does the same for the time in 12-hour hh:mm form with an
            // AM/PM marker.
            var opdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            var optime = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            try
            {

                string sql = "";
                // The filters are exclusive and tried in order, so a UHID wins over a phone
                // number. Example: with UHID 1234 and a phone both posted, only t3.goudno=@uhid
                // applies and the phone is ignored.
                if (uhid != "")
                {
                    sql = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate'," +
                   "t3.goudno as 'uh'," +
                   "concat(t1.fax,' ',t1.Patientname) as 'Patientname1'," +
                   "t1.remark as 'Father name'," +
                   "t1.adharcard," +
                   "t1.phno,t5.roomno as 'Ward/Bed'," +
                   "t3.rep_detailid as 'PatientID'," +
                   "t.RoomCategoryid," +
                   "t1.address," +
                   "t1.phno," +
                   "t4.Status5 as 'dr'," +
                   "t1.address," +
                   "t1.Sex," +
                   "t5.id," +
                   "t4.tpaid," +
                   "t1.repid as 'un'," +
                   "t4.Status3," +
                   "t3.opdnoipdno as 'opdnoipdno'," +
                   "concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt'," +
                   "t3.opdnoipdno as 'PatientID1' " +
                   "from tblreception t1 " +
                   "inner join tblreception_detail t3 on (t1.repid=t3.repid) " +
                   "inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) " +
                   "inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) " +
                   "inner join tblroomename t5 on (t.roomno=t5.id)  " +
                   "where t3.remark=@remark " +
                   " and  t3.goudno=@uhid " +
                   " and t3.Status<'6' and t3.FinancialYear=@session and t4.Status='0' ";
                }
                else if (ContactNo != "")
                {
                    // The phone branch needs t1.phno to equal the posted text exactly; no partial
                    // or reformatted match is attempted.
                    sql = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate'," +
                    "t3.goudno as 'uh'," +
                    "concat(t1.fax,' ',t1.Patientname) as 'Patientname1'," +
                    "t1.remark as 'Father name'," +
                    "t1.adharcard," +
                    "t1.phno,t5.roomno as 'Ward/Bed'," +
                    "t3.rep_detailid as 'PatientID'," +
                    "t.RoomCategoryid," +
                    "t1.address," +
                    "t1.phno," +
                    "t4.Status5 as 'dr'," +
                    "t1.address," +
                    "t1.Sex," +
                    "t5.id," +
                    "t4.tpaid," +
                    "t1.repid as 'un'," +
                    "t4.Status3," +
                    "t3.opdnoipdno as 'opdnoipdno'," +
                    "concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt'," +
                    "t3.opdnoipdno as 'PatientID1' " +
                    "from tblreception t1 " +
                    "inner join tblreception_detail t3 on (t1.repid=t3.repid) " +
                    "inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) " +
                    "inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) " +
                    "inner join tblroomename t5 on (t.roomno=t5.id)  " +
                    "where t3.remark=@remark " +
                  " and t1.phno=@phno " +
                  " and t3.Status<'6' and t3.FinancialYear=@session and t4.Status='0' ";

                }
                else
                {
                    // With neither filter set, the text matches the GET action's query, so the
                    // result is the full list for the remark and year.
                    sql = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate'," +
                   "t3.goudno as 'uh'," +
                   "concat(t1.fax,' ',t1.Patientname) as 'Patientname1'," +
                   "t1.remark as 'Father name'," +
                   "t1.adharcard," +
                   "t1.phno,t5.roomno as 'Ward/Bed'," +
                   "t3.rep_detailid as 'PatientID'," +
                   "t.RoomCategoryid," +
                   "t1.address," +
                   "t1.phno," +
                   "t4.Status5 as 'dr'," +
                   "t1.address," +
                   "t1.Sex," +
                   "t5.id," +
                   "t4.tpaid," +
                   "t1.repid as 'un'," +
                   "t4.Status3," +
                   "t3.opdnoipdno as 'opdnoipdno'," +
                   "concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt'," +
                   "t3.opdnoipdno as 'PatientID1' " +
                   "from tblreception t1 " +
                   "inner join tblreception_detail t3 on (t1.repid=t3.repid) " +
                   "inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) " +
                   "inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) " +
                   "inner join tblroomename t5 on (t.roomno=t5.id)  " +
                   "where t3.remark=@remark " +
                   " and t3.Status<'6' and t3.FinancialYear=@session and t4.Status='0' ";
                }

                List<IPDdischarge> mylist = new List<IPDdischarge>();

                using (SqlConnection a = new SqlConnection(connectionstring))
                {
                    // All four parameters are bound whatever branch built the text. SQL Server
                    // accepts declared parameters that the statement never references, so one
                    // binding block serves all three query shapes.
                    SqlCommand cmd = new SqlCommand(sql, a);
                    cmd.Parameters.AddWithValue("@remark", typeofpatientremark ?? "");
                    cmd.Parameters.AddWithValue("@session", Convert.ToString(Global.Activesession) ?? "");
                    // An empty uhid or ContactNo is still sent, but only the branch that
                    // references that parameter compares against it.
                    cmd.Parameters.AddWithValue("@uhid", uhid);
                    cmd.Parameters.AddWithValue("@phno", ContactNo);
                    a.Open();
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        IPDdischarge nn = new IPDdischarge();
                        // Same mapping as the GET action; a DBNull in repid or rep_detailid aborts
                        // the whole search through the rethrowing catch.
                        nn.RepmasterID = Convert.ToInt32(dr["un"]);
                        nn.PatientID = Convert.ToInt32(dr["PatientID"]);
                        nn.UHID = dr["uh"].ToString();
                        nn.IPDNO = dr["opdnoipdno"].ToString();
                        nn.PatientName = dr["Patientname1"].ToString();
                        nn.GuardianName = dr["Father name"].ToString();
                        nn.ABHAno = dr["adharcard"].ToString();
                        nn.ContactNo = dr["phno"].ToString();
                        nn.Address = dr["address"].ToString();
                        nn.sex = dr["Sex"].ToString();
                        mylist.Add(nn);
                    }
                    // An empty list is assigned when the filter matched no row, so the view always
                    // gets a non-null list on success.
                    pr.FillRecordipddischarge = mylist;
                }
            }
            catch
            {
                // Rethrown unchanged, so a failed search surfaces as an error rather than an empty
                // list.
                throw;
            }
            return View(pr);
        }

        /// <summary>
        /// GET list of admissions at status exactly '6' for the active year and the controller's
        /// remark, behind the same session gate as Index.
        /// </summary>
        public IActionResult IndexUpdate()
        {
            try
            {
                // Same gate as Index: an empty marker or the other tested value sends the user to
                // login after clearing the session and cookie.
                if (Global.sessionstatusactiveandclose == "")
                {
                    Response.Cookies.Append("EventChannel", "", new CookieOptions
                    {
                        Expires = DateTime.Now.AddDays(-1)
                    });
                    Global.sessionstatusactiveandclose = "Ram";
                    HttpContext.Session.Clear();
                    return RedirectToAction("Login", "Home");
                }
                else if (Global.sessionstatusactiveandclose == "Ram")
                {
                    Response.Cookies.Append("EventChannel", "", new CookieOptions
                    {
                        Expires = DateTime.Now.AddDays(-1)
                    });
                    Global.sessionstatusactiveandclose = "Ram";
                    HttpContext.Session.Clear();
                    return RedirectToAction("Login", "Home");
                }
            }
            catch
            {
            }
            // As in Index, the list is attached only after every row has been read.
            IPDdischarge pr = new IPDdischarge();
            try
            {
                string connectionstring = _configuration.GetConnectionString("DatabaseConnection");
                string sql = "";
                // Differs from the Index query only in t3.Status='6' instead of below '6'. No
                // discharge-date limit applies here, unlike the POST fallback.
                sql = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate'," +
                                    "t3.goudno as 'uh'," +
                                    "concat(t1.fax,' ',t1.Patientname) as 'Patientname1'," +
                                    "t1.remark as 'Father name'," +
                                    "t1.adharcard," +
                                    "t1.phno,t5.roomno as 'Ward/Bed'," +
                                    "t3.rep_detailid as 'PatientID'," +
                                    "t.RoomCategoryid," +
                                    "t1.address," +
                                    "t1.phno," +
                                    "t4.Status5 as 'dr'," +
                                    "t1.address," +
                                    "t1.Sex," +
                                    "t5.id," +
                                    "t4.tpaid," +
                                    "t1.repid as 'un'," +
                                    "t4.Status3," +
                                    "t3.opdnoipdno as 'opdnoipdno'," +
                                    "concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt'," +
                                    "t3.opdnoipdno as 'PatientID1' " +
                                    "from tblreception t1 " +
                                    "inner join tblreception_detail t3 on (t1.repid=t3.repid) " +
                                    "inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) " +
                                    "inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) " +
                                    "inner join tblroomename t5 on (t.roomno=t5.id)  " +
                                    "where t3.remark=@remark " +
                                    " and t3.Status='6' and t3.FinancialYear=@session and t4.Status='0' ";
                List<IPDdischarge> mylist = new List<IPDdischarge>();

                using (SqlConnection a = new SqlConnection(connectionstring))
                {
                    SqlCommand cmd = new SqlCommand(sql, a);
                    // The remark and year parameters work as in Index; a null remark becomes an
                    // empty string.
                    cmd.Parameters.AddWithValue("@remark", typeofpatientremark ?? "");
                    cmd.Parameters.AddWithValue("@session", Convert.ToString(Global.Activesession) ?? "");
                    a.Open();
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        IPDdischarge nn = new IPDdischarge();
                        // A DBNull repid or rep_detailid throws here and fails the request through
                        // the rethrow.
                        nn.RepmasterID = Convert.ToInt32(dr["un"]);
                        nn.PatientID = Convert.ToInt32(dr["PatientID"]);
                        nn.UHID = dr["uh"].ToString();
                        nn.IPDNO = dr["opdnoipdno"].ToString();
                        nn.PatientName = dr["Patientname1"].ToString();
                        nn.GuardianName = dr["Father name"].ToString();
                        nn.ABHAno = dr["adharcard"].ToString();
                        nn.ContactNo = dr["phno"].ToString();
                        nn.Address = dr["address"].ToString();
                        nn.sex = dr["Sex"].ToString();
                        mylist.Add(nn);
                    }
                    // Assigned after the loop, so the view sees either the full result or, on
                    // error, nothing at all.
                    pr.FillRecordipddischarge = mylist;
                }
            }
            catch
            {
                throw;
            }
            return View(pr);
        }

        /// <summary>
        /// POST search over status-'6' admissions. Unlike the Index POST, it runs the session gate
        /// before reading the filters.
        /// </summary>
        [HttpPost]
        public ActionResult IndexUpdate(IPDdischarge model)
        {
            try
            {
                // An empty marker or the other tested value redirects to login, so no search runs
                // for that request.
                if (Global.sessionstatusactiveandclose == "")
                {
                    Response.Cookies.Append("EventChannel", "", new CookieOptions
                    {
                        Expires = DateTime.Now.AddDays(-1)
                    });
                    Global.sessionstatusactiveandclose = "Ram";
                    HttpContext.Session.Clear();
                    return RedirectToAction("Login", "Home");
                }
                else if (Global.sessionstatusactiveandclose == "Ram")
                {
                    Response.Cookies.Append("EventChannel", "", new CookieOptions
                    {
                        Expires = DateTime.Now.AddDays(-1)
                    });
                    Global.sessionstatusactiveandclose = "Ram";
                    HttpContext.Session.Clear();
                    return RedirectToAction("Login", "Home");
                }
            }
            catch
            {
            }

            // Filters are read as in the Index POST: a UHID printing as "0", a null value or a
            // failed read leaves the UHID filter off.
            String uhid = "";
            try
            {
                if (model.ComUhidno.ToString() == "0")
                {
                    uhid = "";
                }
                else
                {
                    uhid = model.ComUhidno.ToString();
                }
            }
            catch
            {
            }
            String ContactNo = "";
            try
            {
                // A null phone leaves ContactNo empty, and the empty check below then skips the
                // phone branch.
                if (model.PhoneNumber == null)
                {
                    ContactNo = "";
                }
                else
                {
                    ContactNo = model.PhoneNumber.ToString();
                }
            }
            catch
            {
            }
            // opdate is bound below as @opdate, and only the fallback query compares it with
            // t6.currentdiscar. A row matches only when the stored discharge date equals today's
            // date in this year-month-day form.
            var opdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            var optime = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            IPDdischarge pr = new IPDdischarge();
            try
            {
                string connectionstring = _configuration.GetConnectionString("DatabaseConnection");
                string sql = "";
                // typeofupdate starts as "N" and changes to "R" when a UHID or phone filter picks
                // the query.
                string typeofupdate = "N";
                // A UHID wins over a phone number. Either filter searches all status-'6'
                // admissions of the year regardless of discharge date, while the fallback limits
                // the list to today.
                if (uhid != "")
                {
                    // "t3.remark=@remark" has no trailing space, but the next piece begins with
                    // one, so the joined SQL stays valid.
                    sql = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate'," +
                                    "t3.goudno as 'uh'," +
                                    "concat(t1.fax,' ',t1.Patientname) as 'Patientname1'," +
                                    "t1.remark as 'Father name'," +
                                    "t1.adharcard," +
                                    "t1.phno,t5.roomno as 'Ward/Bed'," +
                                    "t3.rep_detailid as 'PatientID'," +
                                    "t.RoomCategoryid," +
                                    "t1.address," +
                                    "t1.phno," +
                                    "t4.Status5 as 'dr'," +
                                    "t1.address," +
                                    "t1.Sex," +
                                    "t5.id," +
                                    "t4.tpaid," +
                                    "t1.repid as 'un'," +
                                    "t4.Status3," +
                                    "t3.opdnoipdno as 'opdnoipdno'," +
                                    "concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt'," +
                                    "t3.opdnoipdno as 'PatientID1' " +
                                    "from tblreception t1 " +
                                    "inner join tblreception_detail t3 on (t1.repid=t3.repid) " +
                                    "inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) " +
                                    "inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) " +
                                    "inner join tblroomename t5 on (t.roomno=t5.id)  " +
                                    "where t3.remark=@remark" +
                                    " and t3.goudno=@uhid " +
                                    " and t3.Status='6' and t3.FinancialYear=@session and t4.Status='0' ";
                    typeofupdate = "R";
                }
                else if (ContactNo != "")
                {
                    // The phone branch needs an exact t1.phno match, as in the Index POST.
                    sql = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate'," +
                    "t3.goudno as 'uh'," +
                    "concat(t1.fax,' ',t1.Patientname) as 'Patientname1'," +
                    "t1.remark as 'Father name'," +
                    "t1.adharcard," +
                    "t1.phno,t5.roomno as 'Ward/Bed'," +
                    "t3.rep_detailid as 'PatientID'," +
                    "t.RoomCategoryid," +
                    "t1.address," +
                    "t1.phno," +
                    "t4.Status5 as 'dr'," +
                    "t1.address," +
                    "t1.Sex," +
                    "t5.id," +
                    "t4.tpaid," +
                    "t1.repid as 'un'," +
                    "t4.Status3," +
                    "t3.opdnoipdno as 'opdnoipdno'," +
                    "concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt'," +
                    "t3.opdnoipdno as 'PatientID1' " +
                    "from tblreception t1 " +
                    "inner join tblreception_detail t3 on (t1.repid=t3.repid) " +
                    "inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) " +
                    "inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) " +
                    "inner join tblroomename t5 on (t.roomno=t5.id)  " +
                    "where t3.remark=@remark" +
                    " and t1.phno=@phno " +
                    " and t3.Status='6' and t3.FinancialYear=@session and t4.Status='0' ";
                    typeofupdate = "R";
                }
                else
                {
                    // The extra inner join to tblpatientdischarge on patienthid keeps only
                    // admissions that have a discharge row dated today. No t6 column is selected,
                    // so several such rows for one admission collapse under DISTINCT when the
                    // other columns agree.
                    sql = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate'," +
                    "t3.goudno as 'uh'," +
                    "concat(t1.fax,' ',t1.Patientname) as 'Patientname1'," +
                    "t1.remark as 'Father name'," +
                    "t1.adharcard," +
                    "t1.phno,t5.roomno as 'Ward/Bed'," +
                    "t3.rep_detailid as 'PatientID'," +
                    "t.RoomCategoryid," +
                    "t1.address," +
                    "t1.phno," +
                    "t4.Status5 as 'dr'," +
                    "t1.address," +
                    "t1.Sex," +
                    "t5.id," +
                    "t4.tpaid," +
                    "t1.repid as 'un'," +
                    "t4.Status3," +
                    "t3.opdnoipdno as 'opdnoipdno'," +
                    "concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt'," +
                    "t3.opdnoipdno as 'PatientID1' " +
                    "from tblreception t1 " +
                    "inner join tblreception_detail t3 on (t1.repid=t3.repid) " +
                    "inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) " +
                    "inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) " +
                    "inner join tblroomename t5 on (t.roomno=t5.id) " +
                    "inner join tblpatientdischarge t6 on (t3.rep_detailid=t6.patienthid) " +
                    "where t3.remark=@remark " +
                    " and t3.Status='6' and t3.FinancialYear=@session and t4.Status='0' and t6.currentdiscar=@opdate ";
                }

                List<IPDdischarge> mylist = new List<IPDdischarge>();

                using (SqlConnection a = new SqlConnection(connectionstring))
                {
                    // All five parameters are bound for every branch. Statements that don't
                    // reference @uhid, @phno or @opdate ignore them.
                    SqlCommand cmd = new SqlCommand(sql, a);
                    cmd.Parameters.AddWithValue("@remark", typeofpatientremark ?? "");
                    cmd.Parameters.AddWithValue("@session", Convert.ToString(Global.Activesession) ?? "");
                    cmd.Parameters.AddWithValue("@uhid", uhid);
                    cmd.Parameters.AddWithValue("@phno", ContactNo);
                    // opdate is text, so the comparison with currentdiscar follows SQL Server's
                    // conversion between that text and the column's type.
                    cmd.Parameters.AddWithValue("@opdate", opdate);
                    a.Open();
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        IPDdischarge nn = new IPDdischarge();
                        // Same mapping as the other actions; any DBNull in the integer columns
                        // fails the whole request.
                        nn.RepmasterID = Convert.ToInt32(dr["un"]);
                        nn.PatientID = Convert.ToInt32(dr["PatientID"]);
                        nn.UHID = dr["uh"].ToString();
                        nn.IPDNO = dr["opdnoipdno"].ToString();
                        nn.PatientName = dr["Patientname1"].ToString();
                        nn.GuardianName = dr["Father name"].ToString();
                        nn.ABHAno = dr["adharcard"].ToString();
                        nn.ContactNo = dr["phno"].ToString();
                        nn.Address = dr["address"].ToString();
                        nn.sex = dr["Sex"].ToString();
                        mylist.Add(nn);
                    }
                    // The view gets an empty list when no admission matched the chosen filter.
                    pr.FillRecordipddischarge = mylist;
                }
            }
            catch
            {
                throw;
            }
            // The same IPDdischarge model shape serves every action, so one view layout can show
            // the results from any of these queries.
            return View(pr);
        }
    }
}
