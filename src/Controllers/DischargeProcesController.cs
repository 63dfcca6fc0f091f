/*
 * Serves the in-patient discharge screens for an ASP.NET Core MVC app and reads everything from
 * SQL Server through the "DatabaseConnection" connection string. GetCitiesByDepartment returns the
 * checkup rows for one reception id as JSON. ProcessdetailsdUpdate keeps a posted value in session
 * and redirects to DischargeProcessUpdate. The two IndexUpdate actions build the same IPDdischarge
 * list: GET lists every matching IPD patient, and POST narrows the list by UHID, then by phone,
 * and otherwise to patients discharged today. Every action except GetCitiesByDepartment first runs
 * the same guard on Global.sessionstatusactiveandclose, and the list queries filter by
 * Global.Activesession as the financial year.
 */
using Microsoft.AspNetCore.Mvc;
using Hl7.Fhir.ElementModel;
using Hl7.Fhir.Rest;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
    [SessionCheck]
    public partial class DischargeProcesController : Controller
    {
        /// <summary>
        /// Only used to fetch the "DatabaseConnection" connection string, which each action reads
        /// again when it runs.
        /// </summary>
        private readonly IConfiguration _configuration;
        private readonly IWebHostEnvironment _webHostEnvironment;
        /// <summary>
        /// Spliced into each IndexUpdate query as the t3.remark filter, so only reception-detail
        /// rows marked "IPD" are listed.
        /// </summary>
        string typeofpatientremark = "IPD";
        string pdfbyteforsavetimepdf = "";
        public DischargeProcesController(IWebHostEnvironment webHostEnvironment, IConfiguration configuration)
        {
            _webHostEnvironment = webHostEnvironment;
            _configuration = configuration;
        }

        /// <summary>
        /// The body is declared dynamic but is used as a System.Text.Json JsonElement, because
        /// TryGetProperty is called with a JsonElement out parameter. The response always has the
        /// shape {data: [...]}.
        /// </summary>
        public JsonResult GetCitiesByDepartment([FromBody] dynamic request)
        {
            string CS = this._configuration.GetConnectionString("DatabaseConnection");
            // A missing or non-string Patientid gives an empty id.
            string patid = request.TryGetProperty("Patientid", out System.Text.Json.JsonElement p) && p.ValueKind == System.Text.Json.JsonValueKind.String ? p.GetString() : "";

            List<ProductModel> lstProduct = new List<ProductModel>();
            // An empty catch wraps the read, so a failed query or connection gives back whatever
            // rows were added before the error, possibly none.
            try
            {
                // Joins the reception's checkup details to the checkup master on Checkupid and
                // keeps only master rows whose Status is '0'. DISTINCT merges identical detail
                // rows for the same checkup.
                string squ = "select distinct t.Checkupid as 'id',t1.Name as 'Name',t.Result,t1.Description,t1.status6,t1.status2 from tblreceptioncheckupdetails t inner join tblcheckup t1 on (t.Checkupid=t1.Id) where t.Recptid=@Recptid and t1.Status='0'";
                using (SqlConnection conn = new SqlConnection(CS))
                {
                    // The connection is created just above, so it is always closed here, and this
                    // check only decides to open it.
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    SqlCommand cmd = new SqlCommand(squ, conn);
                    // patid is never null after the parse above, so the fallback leaves an empty
                    // id as it is, and an empty id matches only rows whose Recptid is empty.
                    cmd.Parameters.AddWithValue("@Recptid", patid ?? "");
                    SqlDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        // Columns land in fields with different names: Description goes to
                        // firstvarlue, status6 to Duration and status2 to secondvalure. Each row
                        // also carries the requested id as Recptid.
                        lstProduct.Add(new ProductModel
                        {
                            Test_id = rdr["id"].ToString(),
                            Actual_value = rdr["Result"].ToString(),
                            Feature_name = rdr["Name"].ToString(),
                            firstvarlue = rdr["Description"].ToString(),
                            Duration = rdr["status6"].ToString(),
                            secondvalure = rdr["status2"].ToString(),
                            Recptid = patid.ToString(),
                        });
                    }
                    rdr.Close();
                }
            }
            catch
            {
            }
            // Passing options replaces MVC's JSON settings, and these options set no naming
            // policy, so properties keep their declared names such as Test_id. Case-insensitivity
            // only affects reading JSON.
            return Json(new { data = lstProduct }, new System.Text.Json.JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }
        /// <summary>
        /// Stores data1 in session under a fixed key so a later request can pick it up, then
        /// redirects to DischargeProcessUpdate.
        /// </summary>
        public IActionResult ProcessdetailsdUpdate(string data1)
        {
            try
            {
                // When the shared status is empty or "Zeno", the steps below expire the
                // EventChannel cookie, set the status to "Zeno", clear the session and redirect to
                // login. The guard sets "Zeno" itself, so it keeps firing on later requests until
                // something else changes the value.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Zeno")
                {
                    try
                    {
                        var cookieOptions = new CookieOptions();
                        // An expiry one day in the past tells the browser to delete the cookie.
                        cookieOptions.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", cookieOptions);
                        Global.sessionstatusactiveandclose = "Zeno";
                        HttpContext.Session.Clear();
                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception)
                    {
                        // The rethrow is caught by the empty outer catch, so a failure inside the
                        // logout steps skips the redirect and the action runs its normal path.
                        throw;
                    }
                }
            }
            catch
            {
            }
            try
            {
                // If storing fails, the action answers 400 instead of redirecting.
                HttpContext.Session.SetString("Autopatientpatientopdpriscriot", data1);
            }
            catch
            {
                return BadRequest();
            }
            return RedirectToAction("DischargeProcessUpdate");
        }
        /// <summary>
        /// GET lists every IPD admission whose detail Status is '6' in the active financial year
        /// and whose patient-type row has Status '0'.
        /// </summary>
        public IActionResult IndexUpdate()
        {
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Zeno")
                {
                    try
                    {
                        var cookieOptions = new CookieOptions();
                        cookieOptions.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", cookieOptions);
                        Global.sessionstatusactiveandclose = "Zeno";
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
            IPDdischarge objpatientsearch = new IPDdischarge();
            try
            {
                string CS = this._configuration.GetConnectionString("DatabaseConnection");
                // Joins the reception master (t1) to its detail rows (t3) by repid, then bed
                // allocation (t), patient type and TPA (t4) and room (t5). DISTINCT covers every
                // selected column, including bed category and room id, so a patient with two bed
                // rows appears twice.
                string SQ = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate',t3.goudno as 'uh',concat(t1.fax,' ',t1.Patientname) as 'Patientname1',t1.remark as 'Father name',t1.adharcard,t1.phno,t5.roomno as 'Ward/Bed',t3.rep_detailid as 'PatientID',t.RoomCategoryid,t1.address,t1.phno,t4.Status5 as 'dr',t1.address,t1.Sex,t5.id,t4.tpaid,t1.repid as 'un',t4.Status3,t3.opdnoipdno as 'opdnoipdno',concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt',t3.opdnoipdno as 'PatientID1',t3.abhanumber,t3.abhaaddress from tblreception t1 inner join tblreception_detail t3 on (t1.repid=t3.repid) inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) inner join tblroomename t5 on (t.roomno=t5.id)  where t3.remark='" + typeofpatientremark + "'  and t3.Status='6' and t3.FinancialYear='" + Global.Activesession + "' and t4.Status='0' ";
                List<IPDdischarge> listmodel = new List<IPDdischarge>();
                using (SqlConnection con = new SqlConnection(CS))
                {
                    SqlCommand cmd = new SqlCommand(SQ, con);
                    con.Open();
                    SqlDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        IPDdischarge objpatientsearch2 = new IPDdischarge();
                        // Convert.ToInt32 throws on a NULL repid or rep_detailid, and the catch
                        // below then drops the whole list.
                        objpatientsearch2.RepmasterID = Convert.ToInt32(rdr["un"]);
                        objpatientsearch2.PatientID = Convert.ToInt32(rdr["PatientID"]);
                        objpatientsearch2.UHID = rdr["uh"].ToString();
                        objpatientsearch2.IPDNO = rdr["opdnoipdno"].ToString();
                        objpatientsearch2.PatientName = rdr["Patientname1"].ToString();
                        // GuardianName comes from t1.remark and ABHAno from the adharcard column;
                        // the separate ABHA number and address come from t3.
                        objpatientsearch2.GuardianName = rdr["Father name"].ToString();
                        objpatientsearch2.ABHAno = rdr["adharcard"].ToString();
                        objpatientsearch2.ContactNo = rdr["phno"].ToString();
                        objpatientsearch2.Address = rdr["address"].ToString();
                        objpatientsearch2.sex = rdr["Sex"].ToString();
                        objpatientsearch2.ABHANumber = rdr["abhanumber"].ToString();
                        objpatientsearch2.PreferredAbhaAddress = rdr["abhaaddress"].ToString();
                        listmodel.Add(objpatientsearch2);
                    }
                    // The list is assigned only after every row has been read, so any error leaves
                    // FillRecordipddischarge unassigned on the model passed to the view.
                    objpatientsearch.FillRecordipddischarge = listmodel;
                }
            }
            catch
            {
            }
            return View(objpatientsearch);
        }
        /// <summary>
        /// POST returns the same list shape as GET but filters by one criterion, in priority order:
        /// UHID, then phone number, then patients discharged today.
        /// </summary>
        [HttpPost]
        public ActionResult IndexUpdate(IPDdischarge model)
        {
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Zeno")
                {
                    try
                    {
                        var cookieOptions = new CookieOptions();
                        cookieOptions.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", cookieOptions);
                        Global.sessionstatusactiveandclose = "Zeno";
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
            string UHIDNO = "";
            try
            {
                // A ComUhidno of "0" counts as no UHID. If model or ComUhidno is null, the
                // exception is swallowed and UHIDNO stays empty, so the search moves on to phone
                // or today's discharges.
                if (model.ComUhidno.ToString() == "0")
                {
                    UHIDNO = "";
                }
                else
                {
                    UHIDNO = model.ComUhidno.ToString();
                }
            }
            catch
            {
            }
            string Mobileno = "";
            try
            {
                // A null phone number gives an empty string, which skips the phone filter.
                if (model.PhoneNumber == null)
                {
                    Mobileno = "";
                }
                else
                {
                    Mobileno = model.PhoneNumber.ToString();
                }
            }
            catch
            {
            }
            // Produces today's date as yyyy-MM-dd. The round trip through ToShortDateString and
            // Parse drops the time of day, and the resulting text is compared directly with
            // tblpatientdischarge.currentdiscar.
            string formattedDate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            String DATE1 = formattedDate;
            string formattedDatetime = String.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            String TIME = formattedDatetime;
            IPDdischarge objpatientsearch = new IPDdischarge();
            try
            {
                string CS = this._configuration.GetConnectionString("DatabaseConnection");
                string SQ = "";
                string formdatetypecheck = "N";
                // Example: a ComUhidno of "0" with a phone number given takes the phone branch.
                // With neither given, the query falls through to today's discharges.
                if (UHIDNO != "")
                {
                    SQ = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate',t3.goudno as 'uh',concat(t1.fax,' ',t1.Patientname) as 'Patientname1',t1.remark as 'Father name',t1.adharcard,t1.phno,t5.roomno as 'Ward/Bed',t3.rep_detailid as 'PatientID',t.RoomCategoryid,t1.address,t1.phno,t4.Status5 as 'dr',t1.address,t1.Sex,t5.id,t4.tpaid,t1.repid as 'un',t4.Status3,t3.opdnoipdno as 'opdnoipdno',concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt',t3.opdnoipdno as 'PatientID1',t3.abhanumber,t3.abhaaddress from tblreception t1 inner join tblreception_detail t3 on (t1.repid=t3.repid) inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) inner join tblroomename t5 on (t.roomno=t5.id)  where t3.remark='" + typeofpatientremark + "' and t3.goudno=@UHIDNO  and t3.Status='6' and t3.FinancialYear='" + Global.Activesession + "' and t4.Status='0' ";
                    formdatetypecheck = "R";
                }
                else if (Mobileno != "")
                {
                    SQ = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate',t3.goudno as 'uh',concat(t1.fax,' ',t1.Patientname) as 'Patientname1',t1.remark as 'Father name',t1.adharcard,t1.phno,t5.roomno as 'Ward/Bed',t3.rep_detailid as 'PatientID',t.RoomCategoryid,t1.address,t1.phno,t4.Status5 as 'dr',t1.address,t1.Sex,t5.id,t4.tpaid,t1.repid as 'un',t4.Status3,t3.opdnoipdno as 'opdnoipdno',concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt',t3.opdnoipdno as 'PatientID1',t3.abhanumber,t3.abhaaddress from tblreception t1 inner join tblreception_detail t3 on (t1.repid=t3.repid) inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) inner join tblroomename t5 on (t.roomno=t5.id)  where t3.remark='" + typeofpatientremark + "' and t1.phno=@Mobileno  and t3.Status='6' and t3.FinancialYear='" + Global.Activesession + "' and t4.Status='0' ";
                    formdatetypecheck = "R";
                }
                else
                {
                    // This branch adds an inner join to tblpatientdischarge, so only patients with
                    // a discharge row stamped today, in the same yyyy-MM-dd text, are listed.
                    SQ = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate',t3.goudno as 'uh',concat(t1.fax,' ',t1.Patientname) as 'Patientname1',t1.remark as 'Father name',t1.adharcard,t1.phno,t5.roomno as 'Ward/Bed',t3.rep_detailid as 'PatientID',t.RoomCategoryid,t1.address,t1.phno,t4.Status5 as 'dr',t1.address,t1.Sex,t5.id,t4.tpaid,t1.repid as 'un',t4.Status3,t3.opdnoipdno as 'opdnoipdno',concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt',t3.opdnoipdno as 'PatientID1',t3.abhanumber,t3.abhaaddress from tblreception t1 inner join tblreception_detail t3 on (t1.repid=t3.repid) inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) inner join tblroomename t5 on (t.roomno=t5.id) inner join tblpatientdischarge t6 on (t3.rep_detailid=t6.patienthid) where t3.remark='" + typeofpatientremark + "'  and t3.Status='6' and t3.FinancialYear='" + Global.Activesession + "' and t4.Status='0' and t6.currentdiscar='" + DATE1 + "' ";
                }
                List<IPDdischarge> listmodel = new List<IPDdischarge>();
                using (SqlConnection con = new SqlConnection(CS))
                {
                    SqlCommand cmd = new SqlCommand(SQ, con);
                    // Both parameters are always added; the chosen query text decides which one,
                    // if any, it references.
                    cmd.Parameters.AddWithValue("@UHIDNO", UHIDNO);
                    cmd.Parameters.AddWithValue("@Mobileno", Mobileno);
                    con.Open();
                    SqlDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        IPDdischarge objpatientsearch2 = new IPDdischarge();
                        // Maps each row the same way as the GET action, so both actions fill the
                        // view with identical fields.
                        objpatientsearch2.RepmasterID = Convert.ToInt32(rdr["un"]);
                        objpatientsearch2.PatientID = Convert.ToInt32(rdr["PatientID"]);
                        objpatientsearch2.UHID = rdr["uh"].ToString();
                        objpatientsearch2.IPDNO = rdr["opdnoipdno"].ToString();
                        objpatientsearch2.PatientName = rdr["Patientname1"].ToString();
                        objpatientsearch2.GuardianName = rdr["Father name"].ToString();
                        objpatientsearch2.ABHAno = rdr["adharcard"].ToString();
                        objpatientsearch2.ContactNo = rdr["phno"].ToString();
                        objpatientsearch2.Address = rdr["address"].ToString();
                        objpatientsearch2.sex = rdr["Sex"].ToString();
                        objpatientsearch2.ABHANumber = rdr["abhanumber"].ToString();
                        objpatientsearch2.PreferredAbhaAddress = rdr["abhaaddress"].ToString();
                        listmodel.Add(objpatientsearch2);
                    }
                    objpatientsearch.FillRecordipddischarge = listmodel;
                }
            }
            catch
            {
            }
            return View(objpatientsearch);
        }
    }
}
