/*
 * Lists inpatient admissions for the discharge screen, reading them from SQL Server into
 * IPDdischarge objects that are handed to the IndexM view. The GET action first checks the static
 * Global.sessionstatusactiveandclose value. If the check sends the user away, it clears the
 * session and redirects to login. Otherwise it runs a five-table join filtered by the
 * typeofpatientremark field, Global.Activesession and fixed status values. The POST action runs
 * the same query, optionally narrowed by UHID or by phone number, and maps the rows the same way.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using System;
using System.Net.Http;
using System.Security.Claims;
using System.Text.Json;
using Microsoft.AspNetCore.Authentication;
using System.Collections.Concurrent;

using System.Collections.Generic;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
    [SessionCheck]
    public partial class DischargeController : Controller
    {
        /// <summary>
        /// Read only for the "DatabaseConnection" connection string, which both actions fetch on
        /// each call.
        /// </summary>
        private readonly IConfiguration _configuration;
        private readonly IWebHostEnvironment _webHostEnvironment;
        /// <summary>
        /// Used in the t3.remark filter of every query, so only rows whose remark equals "IPD" are
        /// listed.
        /// </summary>
        string typeofpatientremark = "IPD";
        string pdfbyteforsavetimepdf = "";
        /// <summary>
        /// Both dependencies come from ASP.NET Core dependency injection, and the constructor only
        /// stores them.
        /// </summary>
        public DischargeController(IWebHostEnvironment webHostEnvironment, IConfiguration configuration)
        {
            _webHostEnvironment = webHostEnvironment;
            _configuration = configuration;

        }

        public IActionResult IndexM()
        {
            try
            {
                // The flag is a static shared by every request and user. It is set to "Ram" on the
                // redirect path, so once that happens each later GET also redirects until other
                // code changes the flag.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions option = new CookieOptions();
                        // Sending the cookie with an expiry one day in the past makes the browser
                        // delete EventChannel.
                        option.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", option);
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();
                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception)
                    {
                        // The rethrow lands in the empty outer catch, so a failure while
                        // redirecting falls through and the list is loaded and shown anyway.
                        throw;
                    }
                }
            }
            catch
            {

            }

            IPDdischarge rptmodel = new IPDdischarge();
            try
            {
                string connectionString = _configuration.GetConnectionString("DatabaseConnection");

                // DISTINCT compares the whole selected column list, so a patient appears more than
                // once if any joined column differs, for example two rows in t4. t3.Status is
                // compared against the string '6', and FinancialYear must equal the active session
                // value.
                string query = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate',t3.goudno as 'uh',concat(t1.fax,' ',t1.Patientname) as 'Patientname1',t1.remark as 'Father name',t1.adharcard,t1.phno,t5.roomno as 'Ward/Bed',t3.rep_detailid as 'PatientID',t.RoomCategoryid,t1.address,t1.phno,t4.Status5 as 'dr',t1.address,t1.Sex,t5.id,t4.tpaid,t1.repid as 'un',t4.Status3,t3.opdnoipdno as 'opdnoipdno',concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt',t3.opdnoipdno as 'PatientID1' from tblreception t1 inner join tblreception_detail t3 on (t1.repid=t3.repid) inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) inner join tblroomename t5 on (t.roomno=t5.id)  where t3.remark='" + typeofpatientremark + "'  and t3.Status<'6' and t3.FinancialYear='" + Global.Activesession + "' and t4.Status='0' ";
                List<IPDdischarge> response = new List<IPDdischarge>();
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    SqlCommand cmd = new SqlCommand(query, conn);
                    conn.Open();

                    // Rows are read forward only while the connection is open, and the using block
                    // closes the connection when the loop ends.
                    SqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        IPDdischarge res = new IPDdischarge();
                        // Convert.ToInt32 throws on a NULL repid or rep_detailid, which fails the
                        // request.
                        res.RepmasterID = Convert.ToInt32(reader["un"]);
                        res.PatientID = Convert.ToInt32(reader["PatientID"]);
                        // ToString on a DBNull value gives an empty string, so NULL text columns
                        // reach the view as "" rather than null.
                        res.UHID = (reader["uh"]).ToString();
                        res.IPDNO = (reader["opdnoipdno"]).ToString();
                        // Patientname1 is built in SQL by joining t1.fax and t1.Patientname with a
                        // space.
                        res.PatientName = (reader["Patientname1"]).ToString();
                        res.GuardianName = (reader["Father name"]).ToString();
                        res.ABHAno = (reader["adharcard"]).ToString();
                        res.ContactNo = (reader["phno"]).ToString();
                        res.Address = (reader["address"]).ToString();
                        res.sex = (reader["Sex"]).ToString();
                        response.Add(res);
                    }
                    // The list is attached only after every row has been read; a failure fails
                    // the request.
                    rptmodel.FillRecordipddischarge = response;
                }

            }
            catch
            {
                throw;
            }

            // Any loading failure is passed on to the caller; otherwise the view shows the
            // list.
            return View(rptmodel);
        }
        /// <summary>
        /// Posted search form, which reuses the GET query with at most one extra filter, chosen
        /// from the Priscription model fields.
        /// </summary>
        [HttpPost]
        public ActionResult IndexM(Priscription model)
        {
            string cro_no = "";
            try
            {
                // A UHID of "0" means no UHID filter. Any exception while reading the field is
                // swallowed, which also leaves cro_no as "".
                if (model.ComUhidno.ToString() == "0")
                {
                    cro_no = "";
                }
                else
                {
                    cro_no = model.ComUhidno.ToString();
                }
            }
            catch
            {

            }
            string cmbmobileno = "";
            try
            {
                // A null phone number becomes "", which the query choice below treats as no phone
                // filter.
                if (model.PhoneNumber == null)
                {
                    cmbmobileno = "";
                }
                else
                {
                    cmbmobileno = model.PhoneNumber.ToString();
                }
            }
            catch
            {

            }
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            IPDdischarge rptmodel = new IPDdischarge();

            // The value goes through ToShortDateString and back through DateTime.Parse to drop the
            // time part. This relies on the current culture parsing its own short format before it
            // is reformatted as yyyy-MM-dd.
            string dt = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            // The same round trip keeps only hours and minutes, formatted on a 12-hour clock with
            // AM/PM.
            string time = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                string query = "";
                // UHID takes precedence. With ComUhidno 1234 and a phone number both given, only
                // t3.goudno = '1234' filters. With ComUhidno 0 and a phone number, the phone
                // branch is used instead.
                if (cro_no != "")
                {
                    query = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate',t3.goudno as 'uh',concat(t1.fax,' ',t1.Patientname) as 'Patientname1',t1.remark as 'Father name',t1.adharcard,t1.phno,t5.roomno as 'Ward/Bed',t3.rep_detailid as 'PatientID',t.RoomCategoryid,t1.address,t1.phno,t4.Status5 as 'dr',t1.address,t1.Sex,t5.id,t4.tpaid,t1.repid as 'un',t4.Status3,t3.opdnoipdno as 'opdnoipdno',concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt',t3.opdnoipdno as 'PatientID1' from tblreception t1 inner join tblreception_detail t3 on (t1.repid=t3.repid) inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) inner join tblroomename t5 on (t.roomno=t5.id)  where t3.remark='" + typeofpatientremark + "'  and  t3.goudno=@uhid  and t3.Status<'6' and t3.FinancialYear='" + Global.Activesession + "' and t4.Status='0' ";
                }
                else if (cmbmobileno != "")
                {
                    query = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate',t3.goudno as 'uh',concat(t1.fax,' ',t1.Patientname) as 'Patientname1',t1.remark as 'Father name',t1.adharcard,t1.phno,t5.roomno as 'Ward/Bed',t3.rep_detailid as 'PatientID',t.RoomCategoryid,t1.address,t1.phno,t4.Status5 as 'dr',t1.address,t1.Sex,t5.id,t4.tpaid,t1.repid as 'un',t4.Status3,t3.opdnoipdno as 'opdnoipdno',concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt',t3.opdnoipdno as 'PatientID1' from tblreception t1 inner join tblreception_detail t3 on (t1.repid=t3.repid) inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) inner join tblroomename t5 on (t.roomno=t5.id)  where t3.remark='" + typeofpatientremark + "'  and t1.phno=@phno  and t3.Status<'6' and t3.FinancialYear='" + Global.Activesession + "' and t4.Status='0' ";
                }
                else
                {
                    // With neither filter, the query matches the GET list exactly.
                    query = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate',t3.goudno as 'uh',concat(t1.fax,' ',t1.Patientname) as 'Patientname1',t1.remark as 'Father name',t1.adharcard,t1.phno,t5.roomno as 'Ward/Bed',t3.rep_detailid as 'PatientID',t.RoomCategoryid,t1.address,t1.phno,t4.Status5 as 'dr',t1.address,t1.Sex,t5.id,t4.tpaid,t1.repid as 'un',t4.Status3,t3.opdnoipdno as 'opdnoipdno',concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt',t3.opdnoipdno as 'PatientID1' from tblreception t1 inner join tblreception_detail t3 on (t1.repid=t3.repid) inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) inner join tblroomename t5 on (t.roomno=t5.id)  where t3.remark='" + typeofpatientremark + "'  and t3.Status<'6' and t3.FinancialYear='" + Global.Activesession + "' and t4.Status='0' ";
                }
                List<IPDdischarge> response = new List<IPDdischarge>();
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    SqlCommand cmd = new SqlCommand(query, conn);
                    // Both parameters are always added. The query text references at most one of
                    // them, and SQL Server ignores the one it does not use, so a single command
                    // setup serves all three query variants.
                    cmd.Parameters.AddWithValue("@uhid", cro_no);
                    cmd.Parameters.AddWithValue("@phno", cmbmobileno);
                    conn.Open();

                    SqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        IPDdischarge res = new IPDdischarge();
                        // The mapping matches the GET action, so a NULL repid or rep_detailid
                        // fails the request the same way.
                        res.RepmasterID = Convert.ToInt32(reader["un"]);
                        res.PatientID = Convert.ToInt32(reader["PatientID"]);
                        res.UHID = (reader["uh"]).ToString();
                        res.IPDNO = (reader["opdnoipdno"]).ToString();
                        res.PatientName = (reader["Patientname1"]).ToString();
                        res.GuardianName = (reader["Father name"]).ToString();
                        res.ABHAno = (reader["adharcard"]).ToString();
                        res.ContactNo = (reader["phno"]).ToString();
                        res.Address = (reader["address"]).ToString();
                        res.sex = (reader["Sex"]).ToString();
                        response.Add(res);
                    }
                    // The list is assigned only after the reader is exhausted. A mid-read failure
                    // is rethrown below and no partial list reaches the view.
                    rptmodel.FillRecordipddischarge = response;
                }
            }
            catch
            {
                throw;
            }

            // With no view name given, MVC renders the action's view, IndexM, so the filtered
            // results show on the same page as the full list.
            return View(rptmodel);
        }
    }
}
