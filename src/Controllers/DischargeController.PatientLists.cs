/*
 * Four controller actions fill discharge-screen patient lists from SQL Server and hand them to
 * their views as one IPDdischarge whose FillRecordipddischarge holds the rows. The Index pair
 * lists admissions whose detail Status is below '6', and the IndexUpdate pair lists those whose
 * Status equals '6'. Both are filtered by the controller's typeofpatientremark and the financial
 * year in Global.Activesession. Each POST narrows its list by UHID first, then by phone number.
 * IndexUpdate's POST, when neither is given, limits rows to discharges dated today. Every action
 * first checks the shared Global.sessionstatusactiveandclose and sends the user to login when it
 * is empty or "Ram".
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
    public partial class DischargeController : Controller
    {
        /// <summary>
        /// GET action that lists every matching admission with detail Status below '6', with no
        /// UHID or phone filter.
        /// </summary>
        public IActionResult Index()
        {
            // auto session out
            try
            {
                // An empty value or "Ram" counts as a closed session; any other value lets the
                // request go on to the query below.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        var cookieOptions = new CookieOptions();
                        // A cookie whose expiry is a day in the past makes the browser delete
                        // EventChannel at once.
                        cookieOptions.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", cookieOptions);
                        // Setting "Ram" keeps the flag in the logged-out state, so later requests
                        // that read it also redirect to login.
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();
                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception ex)
                    {
                        // A failure while clearing is rethrown here, but the empty outer catch
                        // swallows it, so the action then carries on and loads the list instead of
                        // redirecting.
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
            }
            // END

            IPDdischarge objhead = new IPDdischarge();
            try
            {
                string cs = this._configuration.GetConnectionString("DatabaseConnection");
                // Inner joins mean a patient appears only with a detail row, a bed record, a room
                // and a company/TPA row whose Status is '0'. DISTINCT removes repeats across those
                // joins. Only ten of the selected columns are read back below; the rest are
                // ignored.
                string r11 = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate',t3.goudno as 'uh',concat(t1.fax,' ',t1.Patientname) as 'Patientname1',t1.remark as 'Father name',t1.adharcard,t1.phno,t5.roomno as 'Ward/Bed',t3.rep_detailid as 'PatientID',t.RoomCategoryid,t1.address,t1.phno,t4.Status5 as 'dr',t1.address,t1.Sex,t5.id,t4.tpaid,t1.repid as 'un',t4.Status3,t3.opdnoipdno as 'opdnoipdno',concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt',t3.opdnoipdno as 'PatientID1' from tblreception t1 inner join tblreception_detail t3 on (t1.repid=t3.repid) inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) inner join tblroomename t5 on (t.roomno=t5.id)  where t3.remark=@remark  and t3.Status<'6' and t3.FinancialYear=@session and t4.Status='0' ";
                List<IPDdischarge> ListobjSearch = new List<IPDdischarge>();
                using (SqlConnection conn = new SqlConnection(cs))
                {
                    SqlCommand cmd = new SqlCommand(r11, conn);
                    // A null remark is sent as an empty string, which matches only rows whose
                    // remark is itself empty.
                    cmd.Parameters.AddWithValue("@remark", typeofpatientremark ?? "");
                    // Convert.ToString turns a null session into an empty string, so the trailing
                    // ?? "" never applies.
                    cmd.Parameters.AddWithValue("@session", Convert.ToString(Global.Activesession) ?? "");
                    conn.Open();
                    SqlDataReader rdr = cmd.ExecuteReader();
                    // Each row becomes one IPDdischarge entry. An empty result leaves an empty
                    // list, and the view still renders.
                    while (rdr.Read())
                    {
                        IPDdischarge objSearch = new IPDdischarge();
                        // Convert.ToInt32 throws on a NULL repid or rep_detailid. The catch below
                        // rethrows it, so one bad row fails the whole page.
                        objSearch.RepmasterID = Convert.ToInt32(rdr["un"]);
                        objSearch.PatientID = Convert.ToInt32(rdr["PatientID"]);
                        objSearch.UHID = rdr["uh"].ToString();
                        objSearch.IPDNO = rdr["opdnoipdno"].ToString();
                        // Patientname1 is the fax column and the patient name joined by a space,
                        // built in the SQL concat.
                        objSearch.PatientName = rdr["Patientname1"].ToString();
                        // GuardianName comes from the remark column of the reception row, aliased
                        // 'Father name', and ABHAno comes from the adharcard column.
                        objSearch.GuardianName = rdr["Father name"].ToString();
                        objSearch.ABHAno = rdr["adharcard"].ToString();
                        objSearch.ContactNo = rdr["phno"].ToString();
                        objSearch.Address = rdr["address"].ToString();
                        objSearch.sex = rdr["Sex"].ToString();
                        ListobjSearch.Add(objSearch);
                    }
                    // The list is assigned only after every row is read, so the view never sees a
                    // partial list.
                    objhead.FillRecordipddischarge = ListobjSearch;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            return View(objhead);
        }
        
        /// <summary>
        /// POST search over the same admissions as the GET Index. A UHID match wins over a phone
        /// match; with neither, it returns the unfiltered list.
        /// </summary>
        [HttpPost]
        public ActionResult Index(Priscription model)
        {
            // auto session out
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
                    catch (Exception ex)
                    {
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
            }
            // END

            string ccuhid = "";
            try
            {
                // A UHID of 0 means no UHID filter. If reading the value throws, the empty catch
                // leaves ccuhid empty, so the search falls through to phone.
                if (model.ComUhidno.ToString() == "0")
                {
                    ccuhid = "";
                }
                else
                {
                    ccuhid = model.ComUhidno.ToString();
                }
            }
            catch (Exception ex)
            {
            }

            string ccphno = "";
            try
            {
                // A null phone becomes an empty string, which selects the next branch rather than
                // matching rows with no phone.
                if (model.PhoneNumber == null)
                {
                    ccphno = "";
                }
                else
                {
                    ccphno = model.PhoneNumber.ToString();
                }
            }
            catch (Exception ex)
            {
            }

            string cs = this._configuration.GetConnectionString("DatabaseConnection");
            IPDdischarge objhead = new IPDdischarge();
            string curdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string cutime = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                string r11 = "";
                // Exactly one WHERE variant is chosen. With a UHID of 12 and a phone both sent,
                // only t3.goudno=12 is applied and the phone is ignored.
                if (ccuhid!="")
                {
                    r11 = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate',t3.goudno as 'uh',concat(t1.fax,' ',t1.Patientname) as 'Patientname1',t1.remark as 'Father name',t1.adharcard,t1.phno,t5.roomno as 'Ward/Bed',t3.rep_detailid as 'PatientID',t.RoomCategoryid,t1.address,t1.phno,t4.Status5 as 'dr',t1.address,t1.Sex,t5.id,t4.tpaid,t1.repid as 'un',t4.Status3,t3.opdnoipdno as 'opdnoipdno',concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt',t3.opdnoipdno as 'PatientID1' from tblreception t1 inner join tblreception_detail t3 on (t1.repid=t3.repid) inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) inner join tblroomename t5 on (t.roomno=t5.id)  where t3.remark=@remark  and  t3.goudno=@uhid  and t3.Status<'6' and t3.FinancialYear=@session and t4.Status='0' ";
                }
                else if (ccphno!="")
                {
                    r11 = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate',t3.goudno as 'uh',concat(t1.fax,' ',t1.Patientname) as 'Patientname1',t1.remark as 'Father name',t1.adharcard,t1.phno,t5.roomno as 'Ward/Bed',t3.rep_detailid as 'PatientID',t.RoomCategoryid,t1.address,t1.phno,t4.Status5 as 'dr',t1.address,t1.Sex,t5.id,t4.tpaid,t1.repid as 'un',t4.Status3,t3.opdnoipdno as 'opdnoipdno',concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt',t3.opdnoipdno as 'PatientID1' from tblreception t1 inner join tblreception_detail t3 on (t1.repid=t3.repid) inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) inner join tblroomename t5 on (t.roomno=t5.id)  where t3.remark=@remark  and t1.phno=@phno  and t3.Status<'6' and t3.FinancialYear=@session and t4.Status='0' ";
                }
                else
                {
                    r11 = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate',t3.goudno as 'uh',concat(t1.fax,' ',t1.Patientname) as 'Patientname1',t1.remark as 'Father name',t1.adharcard,t1.phno,t5.roomno as 'Ward/Bed',t3.rep_detailid as 'PatientID',t.RoomCategoryid,t1.address,t1.phno,t4.Status5 as 'dr',t1.address,t1.Sex,t5.id,t4.tpaid,t1.repid as 'un',t4.Status3,t3.opdnoipdno as 'opdnoipdno',concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt',t3.opdnoipdno as 'PatientID1' from tblreception t1 inner join tblreception_detail t3 on (t1.repid=t3.repid) inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) inner join tblroomename t5 on (t.roomno=t5.id)  where t3.remark=@remark  and t3.Status<'6' and t3.FinancialYear=@session and t4.Status='0' ";
                }

                List<IPDdischarge> ListobjSearch = new List<IPDdischarge>();
                using (SqlConnection conn = new SqlConnection(cs))
                {
                    SqlCommand cmd = new SqlCommand(r11, conn);
                    // All four parameters are bound whichever text was picked. Values that the
                    // chosen query never references are simply unused, so one command serves every
                    // branch.
                    cmd.Parameters.AddWithValue("@remark", typeofpatientremark ?? "");
                    cmd.Parameters.AddWithValue("@session", Convert.ToString(Global.Activesession) ?? "");
                    cmd.Parameters.AddWithValue("@uhid", ccuhid);
                    cmd.Parameters.AddWithValue("@phno", ccphno);
                    conn.Open();
                    SqlDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        IPDdischarge objSearch = new IPDdischarge();
                        objSearch.RepmasterID = Convert.ToInt32(rdr["un"]);
                        objSearch.PatientID = Convert.ToInt32(rdr["PatientID"]);
                        objSearch.UHID = rdr["uh"].ToString();
                        objSearch.IPDNO = rdr["opdnoipdno"].ToString();
                        objSearch.PatientName = rdr["Patientname1"].ToString();
                        objSearch.GuardianName = rdr["Father name"].ToString();
                        objSearch.ABHAno = rdr["adharcard"].ToString();
                        objSearch.ContactNo = rdr["phno"].ToString();
                        objSearch.Address = rdr["address"].ToString();
                        objSearch.sex = rdr["Sex"].ToString();
                        ListobjSearch.Add(objSearch);
                    }
                    // The result shape matches the GET action, so the same view can render either
                    // response.
                    objhead.FillRecordipddischarge = ListobjSearch;

                  

                }
                
            }
            catch (Exception ex)
            {
                throw;
            }
            return View(objhead);
        }



        /// <summary>
        /// GET counterpart for patients whose detail Status equals '6', again with no UHID or phone
        /// filter and no date limit.
        /// </summary>
        public IActionResult IndexUpdate()
        {

            // auto session out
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
                    catch (Exception ex)
                    {
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
            }
            // END

            IPDdischarge objhead = new IPDdischarge();
            try
            {
                string cs = this._configuration.GetConnectionString("DatabaseConnection");
                // Identical to the Index query except that the Status test is equality with '6'
                // instead of below it.
                string r11 = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate',t3.goudno as 'uh',concat(t1.fax,' ',t1.Patientname) as 'Patientname1',t1.remark as 'Father name',t1.adharcard,t1.phno,t5.roomno as 'Ward/Bed',t3.rep_detailid as 'PatientID',t.RoomCategoryid,t1.address,t1.phno,t4.Status5 as 'dr',t1.address,t1.Sex,t5.id,t4.tpaid,t1.repid as 'un',t4.Status3,t3.opdnoipdno as 'opdnoipdno',concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt',t3.opdnoipdno as 'PatientID1' from tblreception t1 inner join tblreception_detail t3 on (t1.repid=t3.repid) inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) inner join tblroomename t5 on (t.roomno=t5.id)  where t3.remark=@remark  and t3.Status='6' and t3.FinancialYear=@session and t4.Status='0' ";
                List<IPDdischarge> ListobjSearch = new List<IPDdischarge>();
                using (SqlConnection conn = new SqlConnection(cs))
                {
                    SqlCommand cmd = new SqlCommand(r11, conn);
                    cmd.Parameters.AddWithValue("@remark", typeofpatientremark ?? "");
                    cmd.Parameters.AddWithValue("@session", Convert.ToString(Global.Activesession) ?? "");
                    conn.Open();
                    SqlDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        IPDdischarge objSearch = new IPDdischarge();
                        objSearch.RepmasterID = Convert.ToInt32(rdr["un"]);
                        objSearch.PatientID = Convert.ToInt32(rdr["PatientID"]);
                        objSearch.UHID = rdr["uh"].ToString();
                        objSearch.IPDNO = rdr["opdnoipdno"].ToString();
                        objSearch.PatientName = rdr["Patientname1"].ToString();
                        objSearch.GuardianName = rdr["Father name"].ToString();
                        objSearch.ABHAno = rdr["adharcard"].ToString();
                        objSearch.ContactNo = rdr["phno"].ToString();
                        objSearch.Address = rdr["address"].ToString();
                        objSearch.sex = rdr["Sex"].ToString();
                        ListobjSearch.Add(objSearch);
                    }
                    // The rows land in the same FillRecordipddischarge list used by the Index
                    // view.
                    objhead.FillRecordipddischarge = ListobjSearch;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            return View(objhead);
        }

        /// <summary>
        /// POST search over Status '6' patients. With no UHID or phone it narrows to today's
        /// discharges, unlike the GET, which lists all of them.
        /// </summary>
        [HttpPost]
        public ActionResult IndexUpdate(IPDdischarge model)
        {
            // auto session out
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
                    catch (Exception ex)
                    {
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
            }
            // END


            string ccuhid = "";
            try
            {
                // Same rules as the Index POST: 0 or a throwing read means no UHID filter.
                if (model.ComUhidno.ToString() == "0")
                {
                    ccuhid = "";
                }
                else
                {
                    ccuhid = model.ComUhidno.ToString();
                }
            }
            catch (Exception ex)
            {
            }

            string ccphno = "";
            try
            {
                if (model.PhoneNumber == null)
                {
                    ccphno = "";
                }
                else
                {
                    ccphno = model.PhoneNumber.ToString();
                }
            }
            catch (Exception ex)
            {
            }

            // The current date is rendered to a short string, parsed back, then formatted as
            // four-digit year, month and day joined by hyphens. This string is what @curdate
            // compares against currentdiscar in the fallback query.
            string curdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string cutime = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            IPDdischarge objhead = new IPDdischarge();
            try
            {
                string cs = this._configuration.GetConnectionString("DatabaseConnection");
                string r11 = "";
                string typessearch = "N";
                // The UHID and phone branches have no date filter, so a search by either finds a
                // matching patient whatever day the discharge was made.
                if (ccuhid != "")
                {
                    r11 = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate',t3.goudno as 'uh',concat(t1.fax,' ',t1.Patientname) as 'Patientname1',t1.remark as 'Father name',t1.adharcard,t1.phno,t5.roomno as 'Ward/Bed',t3.rep_detailid as 'PatientID',t.RoomCategoryid,t1.address,t1.phno,t4.Status5 as 'dr',t1.address,t1.Sex,t5.id,t4.tpaid,t1.repid as 'un',t4.Status3,t3.opdnoipdno as 'opdnoipdno',concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt',t3.opdnoipdno as 'PatientID1' from tblreception t1 inner join tblreception_detail t3 on (t1.repid=t3.repid) inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) inner join tblroomename t5 on (t.roomno=t5.id)  where t3.remark=@remark and t3.goudno=@uhid  and t3.Status='6' and t3.FinancialYear=@session and t4.Status='0' ";
                    typessearch = "R";
                }
                else if (ccphno != "")
                {
                    r11 = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate',t3.goudno as 'uh',concat(t1.fax,' ',t1.Patientname) as 'Patientname1',t1.remark as 'Father name',t1.adharcard,t1.phno,t5.roomno as 'Ward/Bed',t3.rep_detailid as 'PatientID',t.RoomCategoryid,t1.address,t1.phno,t4.Status5 as 'dr',t1.address,t1.Sex,t5.id,t4.tpaid,t1.repid as 'un',t4.Status3,t3.opdnoipdno as 'opdnoipdno',concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt',t3.opdnoipdno as 'PatientID1' from tblreception t1 inner join tblreception_detail t3 on (t1.repid=t3.repid) inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) inner join tblroomename t5 on (t.roomno=t5.id)  where t3.remark=@remark and t1.phno=@phno  and t3.Status='6' and t3.FinancialYear=@session and t4.Status='0' ";
                    typessearch = "R";
                }
                else
                {
                    // This fallback adds an inner join to tblpatientdischarge, so only patients
                    // with a discharge row for this patient whose currentdiscar equals today's
                    // date are listed. A patient with several discharge rows can repeat only where
                    // other selected columns differ, since DISTINCT folds identical rows.
                    r11 = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate',t3.goudno as 'uh',concat(t1.fax,' ',t1.Patientname) as 'Patientname1',t1.remark as 'Father name',t1.adharcard,t1.phno,t5.roomno as 'Ward/Bed',t3.rep_detailid as 'PatientID',t.RoomCategoryid,t1.address,t1.phno,t4.Status5 as 'dr',t1.address,t1.Sex,t5.id,t4.tpaid,t1.repid as 'un',t4.Status3,t3.opdnoipdno as 'opdnoipdno',concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt',t3.opdnoipdno as 'PatientID1' from tblreception t1 inner join tblreception_detail t3 on (t1.repid=t3.repid) inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) inner join tblroomename t5 on (t.roomno=t5.id) inner join tblpatientdischarge t6 on (t3.rep_detailid=t6.patienthid) where t3.remark=@remark  and t3.Status='6' and t3.FinancialYear=@session and t4.Status='0' and t6.currentdiscar=@curdate ";
                }
               

                List<IPDdischarge> ListobjSearch = new List<IPDdischarge>();
                using (SqlConnection conn = new SqlConnection(cs))
                {
                    SqlCommand cmd = new SqlCommand(r11, conn);
                    cmd.Parameters.AddWithValue("@remark", typeofpatientremark ?? "");
                    cmd.Parameters.AddWithValue("@session", Convert.ToString(Global.Activesession) ?? "");
                    cmd.Parameters.AddWithValue("@uhid", ccuhid);
                    cmd.Parameters.AddWithValue("@phno", ccphno);
                    // @curdate is bound on every branch but only the fallback query reads it.
                    cmd.Parameters.AddWithValue("@curdate", curdate);
                    conn.Open();
                    SqlDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        IPDdischarge objSearch = new IPDdischarge();
                        objSearch.RepmasterID = Convert.ToInt32(rdr["un"]);
                        objSearch.PatientID = Convert.ToInt32(rdr["PatientID"]);
                        objSearch.UHID = rdr["uh"].ToString();
                        objSearch.IPDNO = rdr["opdnoipdno"].ToString();
                        objSearch.PatientName = rdr["Patientname1"].ToString();
                        objSearch.GuardianName = rdr["Father name"].ToString();
                        objSearch.ABHAno = rdr["adharcard"].ToString();
                        objSearch.ContactNo = rdr["phno"].ToString();
                        objSearch.Address = rdr["address"].ToString();
                        objSearch.sex = rdr["Sex"].ToString();
                        ListobjSearch.Add(objSearch);
                    }
                    // An empty list here means no Status '6' patient matched the chosen filter, or
                    // none was discharged today in the fallback case.
                    objhead.FillRecordipddischarge = ListobjSearch;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            // Returns the default view with the filled IPDdischarge. A query or conversion error
            // never reaches this line, because the catch above rethrows it.
            return View(objhead);
        }
    }
}
