/*
 * Serves the inpatient discharge search page behind the session check attribute. The GET action
 * first reads a shared static session flag. When the flag is empty or "Ram", it expires the
 * EventChannel cookie, sets the flag to "Ram", clears the session and redirects to the login page;
 * otherwise it lists the matching admitted patients. The POST action narrows the same list by
 * UHID, else by phone, else not at all. Both actions run one five-table join filtered on the
 * remark in typeofpatientremark and the active financial year in Global, map each row into an
 * IPDdischarge, and pass the list to the view.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
    [SessionCheck]
    public partial class DischargewController : Controller
    {
        
        /// <summary>
        /// Supplies the DatabaseConnection connection string that both actions read.
        /// </summary>
        private readonly IConfiguration _configuration;
        private readonly IWebHostEnvironment _webHostEnvironment;
        private string typeofpatientremark = "IPD";
        private string pdfbyteforsavetimepdf = "";
        /// <summary>
        /// The ASP.NET Core container supplies both services when a request is routed to this
        /// controller.
        /// </summary>
        public DischargewController(IWebHostEnvironment webHostEnvironment, IConfiguration configuration)
        {
            _webHostEnvironment = webHostEnvironment;
            _configuration = configuration;

        }
      

        /// <summary>
        /// Shows the full discharge list for the active financial year, unless the shared session
        /// flag sends the user back to the login page.
        /// </summary>
        public IActionResult IndexM()
        {
            // If anything in the logout branch throws, the inner catch rethrows it and this outer
            // catch swallows it, so the action goes on to load the list instead of redirecting.
            try
            {
                // Global.sessionstatusactiveandclose is static, so its value is shared by every
                // request and user rather than held per session. Because this branch sets it to
                // "Ram", the same branch is taken again on later calls for as long as it keeps
                // that value.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        // A past expiry date makes the browser drop the EventChannel cookie; the
                        // empty value only fills the value argument that Append requires.
                        var options = new CookieOptions
                        {
                            Expires = DateTime.Now.AddDays(-1)
                        };

                        Response.Cookies.Append("EventChannel", "", options);
                        Global.sessionstatusactiveandclose = "Ram";
                        // The session is cleared before the redirect, so the login page starts
                        // without any of the old session's values.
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

            Models.IPDdischarge model = new Models.IPDdischarge();
            try
            {
                string connectionstring = _configuration.GetConnectionString("DatabaseConnection");

                // DISTINCT removes a duplicate join row only when every selected column matches,
                // so a patient whose joined rows differ in any selected column still appears more
                // than once. The Status<'6' and t4.Status='0' conditions keep only records in
                // those states.
                string selectque = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate',t3.goudno as 'uh'," +
                    "concat(t1.fax,' ',t1.Patientname) as 'Patientname1',t1.remark as 'Father name',t1.adharcard,t1.phno,t5.roomno as 'Ward/Bed',t3.rep_detailid as 'PatientID',t.RoomCategoryid ," +
                    "t1.address,t1.phno,t4.Status5 as 'dr',t1.address,t1.Sex,t5.id,t4.tpaid,t1.repid as 'un',t4.Status3,t3.opdnoipdno as 'opdnoipdno'," +
                    "concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt',t3.opdnoipdno as 'PatientID1' from tblreception t1 inner join tblreception_detail t3 " +
                    "on (t1.repid=t3.repid) inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) " +
                    "inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) inner join tblroomename t5 on (t.roomno=t5.id)  " +
                    "where t3.remark=@remark  and t3.Status<'6'" +
                    " and t3.FinancialYear=@session and t4.Status='0' ";

                List<Models.IPDdischarge> LD = new List<Models.IPDdischarge>();
                // The using block disposes the connection when the block ends, including when the
                // read or a conversion throws.
                using (SqlConnection con = new SqlConnection(connectionstring))
                {
                    SqlCommand cmd = new SqlCommand(selectque, con);
                    cmd.Parameters.AddWithValue("@remark", typeofpatientremark ?? "");
                    cmd.Parameters.AddWithValue("@session", Convert.ToString(Global.Activesession) ?? "");
                    con.Open();
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        Models.IPDdischarge C = new Models.IPDdischarge();

                        // "un" and "PatientID" must be non-null integers. A null or non-numeric
                        // value throws, which ends the read and fails the request.
                        C.RepmasterID = Convert.ToInt32(dr["un"]);
                        C.PatientID = Convert.ToInt32(dr["PatientID"]);
                        // ToString on a DBNull value gives an empty string, so these text columns
                        // accept nulls without error.
                        C.UHID = dr["uh"].ToString();
                        C.IPDNO = dr["opdnoipdno"].ToString();


                        // Patientname1 is the fax column and the patient name joined by one space;
                        // SQL Server's CONCAT treats a null part as empty, so a missing fax leaves
                        // a leading space.
                        C.PatientName = dr["Patientname1"].ToString();

                        C.GuardianName = dr["Father name"].ToString();
                        C.ABHAno = dr["adharcard"].ToString();
                        C.ContactNo = dr["phno"].ToString();
                        // The query selects address and phno twice; reading by name returns the
                        // first column with that name, and both copies hold the same value.
                        C.Address = dr["address"].ToString();
                        C.sex = dr["Sex"].ToString();
                        LD.Add(C);
                    }
                    // The list is assigned only after every row has been read; a failure fails
                    // the request.
                    model.FillRecordipddischarge = LD;
                }
            }
            catch
            {
                // The catch only rethrows, so database and conversion errors reach the framework's
                // error handling unchanged.
                throw;
            }




            // Any database failure is passed on to the caller; otherwise the page renders from
            // the model as built.
            return View(model);
        }

        /// <summary>
        /// Handles the search form post. It picks one filter from the submitted Priscription model
        /// and returns the same view with the narrowed list.
        /// </summary>
        [HttpPost]
        public ActionResult IndexM(Models.Priscription model)
        {
            string UHIDs = "";
            try
            {
                // A UHID of 0 means none was entered. For example, ComUhidno 1234 gives UHIDs
                // "1234" and selects the UHID query, while 0 leaves UHIDs empty so the phone or
                // unfiltered query runs. If reading the value throws, the catch leaves UHIDs
                // empty.
                if (model.ComUhidno.ToString() == "0")
                {
                    UHIDs = "";
                }
                else
                {
                    UHIDs = model.ComUhidno.ToString();
                }
            }
            catch
            {

            }
            string Phone = "";
            try
            {
                // A null phone number means no phone filter; an empty string also counts as none
                // in the query choice below.
                if(model.PhoneNumber== null)
                {
                    Phone = "";
                }
                else
                {
                    Phone= model.PhoneNumber.ToString();
                }
            }
            catch
            {

            }
            string connectionstring = _configuration.GetConnectionString("DatabaseConnection");
            IPDdischarge model1 = new IPDdischarge();
            string Date1 = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString()));
            string time = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString()));
            try
            {
                string selectque = "";
                // UHID takes priority over phone: when both are given, only t3.goudno is matched
                // and the phone is ignored. When neither is given, the same unfiltered query as
                // the GET action runs.
                if (UHIDs != "")
                {
                    selectque = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate',t3.goudno as 'uh'," +
                   "concat(t1.fax,' ',t1.Patientname) as 'Patientname1',t1.remark as 'Father name',t1.adharcard,t1.phno,t5.roomno as 'Ward/Bed',t3.rep_detailid as 'PatientID',t.RoomCategoryid ," +
                   "t1.address,t1.phno,t4.Status5 as 'dr',t1.address,t1.Sex,t5.id,t4.tpaid,t1.repid as 'un',t4.Status3,t3.opdnoipdno as 'opdnoipdno'," +
                   "concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt',t3.opdnoipdno as 'PatientID1' from tblreception t1 inner join tblreception_detail t3 " +
                   "on (t1.repid=t3.repid) inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) " +
                   "inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) inner join tblroomename t5 on (t.roomno=t5.id)  " +
                   "where t3.remark=@remark  and  t3.goudno=@uhid  and t3.Status<'6'" +
                   " and t3.FinancialYear=@session and t4.Status='0' ";

                }
                else if (Phone != "")
                {
                    // The phone is compared to t1.phno for equality, so only an exact stored
                    // number matches.
                    selectque = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate',t3.goudno as 'uh'," +
                    "concat(t1.fax,' ',t1.Patientname) as 'Patientname1',t1.remark as 'Father name',t1.adharcard,t1.phno,t5.roomno as 'Ward/Bed',t3.rep_detailid as 'PatientID',t.RoomCategoryid ," +
                    "t1.address,t1.phno,t4.Status5 as 'dr',t1.address,t1.Sex,t5.id,t4.tpaid,t1.repid as 'un',t4.Status3,t3.opdnoipdno as 'opdnoipdno'," +
                    "concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt',t3.opdnoipdno as 'PatientID1' from tblreception t1 inner join tblreception_detail t3 " +
                    "on (t1.repid=t3.repid) inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) " +
                    "inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) inner join tblroomename t5 on (t.roomno=t5.id)  " +
                    "where t3.remark=@remark  and t1.phno=@phone  and t3.Status<'6'" +
                    " and t3.FinancialYear=@session and t4.Status='0' ";

                }
                else
                {
                    selectque = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate',t3.goudno as 'uh'," +
                  "concat(t1.fax,' ',t1.Patientname) as 'Patientname1',t1.remark as 'Father name',t1.adharcard,t1.phno,t5.roomno as 'Ward/Bed',t3.rep_detailid as 'PatientID',t.RoomCategoryid ," +
                  "t1.address,t1.phno,t4.Status5 as 'dr',t1.address,t1.Sex,t5.id,t4.tpaid,t1.repid as 'un',t4.Status3,t3.opdnoipdno as 'opdnoipdno'," +
                  "concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt',t3.opdnoipdno as 'PatientID1' from tblreception t1 inner join tblreception_detail t3 " +
                  "on (t1.repid=t3.repid) inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) " +
                  "inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) inner join tblroomename t5 on (t.roomno=t5.id)  " +
                  "where t3.remark=@remark  and t3.Status<'6'" +
                  " and t3.FinancialYear=@session and t4.Status='0' ";

                }

                List<Models.IPDdischarge> LD = new List<Models.IPDdischarge>();
                using (SqlConnection con = new SqlConnection(connectionstring))
                {
                    SqlCommand cmd = new SqlCommand(selectque, con);
                    cmd.Parameters.AddWithValue("@remark", typeofpatientremark ?? "");
                    // All four parameters are added whichever query text was chosen. Each query
                    // refers only to the names it contains, so an empty @uhid or @phone has no
                    // effect when its clause is absent.
                    cmd.Parameters.AddWithValue("@uhid", UHIDs);
                    cmd.Parameters.AddWithValue("@phone", Phone);
                    cmd.Parameters.AddWithValue("@session", Convert.ToString(Global.Activesession) ?? "");
                    con.Open();
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        Models.IPDdischarge C = new Models.IPDdischarge();

                        // The mapping follows the same rules as the GET action: a null or
                        // non-numeric un or PatientID throws and fails the request.
                        C.RepmasterID = Convert.ToInt32(dr["un"]);
                        C.PatientID = Convert.ToInt32(dr["PatientID"]);
                        C.UHID = dr["uh"].ToString();
                        C.IPDNO = dr["opdnoipdno"].ToString();


                        C.PatientName = dr["Patientname1"].ToString();

                        C.GuardianName = dr["Father name"].ToString();
                        C.ABHAno = dr["adharcard"].ToString();
                        C.ContactNo = dr["phno"].ToString();
                        C.Address = dr["address"].ToString();
                        C.sex = dr["Sex"].ToString();
                        LD.Add(C);
                    }
                    model1.FillRecordipddischarge = LD;
                }
            }
            catch
            {
                // Rethrowing passes query and mapping errors to the framework unchanged.
                throw;
            }
            // If the query or mapping fails, the error is passed on to the caller.
            return View(model1);

        }
    }
}
