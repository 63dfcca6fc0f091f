/*
 * Serves the OPD prescription screens from the "DatabaseConnection" SQL Server database. Two JSON
 * endpoints return checkup items: either all active ones with blank results, or those already
 * stored for one reception id together with their results. The GET and POST Indexupdate actions
 * first run the same Global session-status check, which can expire the EventChannel cookie, clear
 * the session and redirect to login. Otherwise they read OPD visits from the reception,
 * reception-detail and OPD-billing tables into a Priscription model for the view. Regularupdate
 * stores the visit the user picked in the session and redirects to OPDPriscriptionUpdate.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Routing;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using WebApplication1.Models;
using Controller = Microsoft.AspNetCore.Mvc.Controller;

namespace WebApplication1.Controllers
{
    /// <summary>
    /// Controller responsible for managing OPD prescriptions.
    /// </summary>
    [SessionCheck]
    public partial class OPDPriscriptionController : Controller
    {
        private readonly IConfiguration _configuration;
        private readonly IWebHostEnvironment _webHostEnvironment;
        /// <summary>
        /// These per-instance strings start with fixed values on every request, because ASP.NET
        /// Core builds a new controller instance for each request, so nothing assigned to them
        /// carries over to the next request.
        /// </summary>
        string pdfbyteforsavetimepdf = "";
        string OPDconsultpdfbyteforsavetimepdf = "";
        string OPDwellnexxpdfbyteforsavetimepdf = "";
        string Sessiontokevalues = "";
        string patientname = "Test Patient";
        string abhanumber11 = "12345678901234";
        string abhaaddress = "testpatient01@sbx";
        string gender = "M";
        string yeaderofdate = "1975";
        string linktokenvaluesfocontextsession = "";

        /// <summary>
        /// Both dependencies come from dependency injection; _configuration supplies the connection
        /// string that every query in this controller reads.
        /// </summary>
        public OPDPriscriptionController(IWebHostEnvironment webHostEnvironment, IConfiguration configuration)
        {
            _webHostEnvironment = webHostEnvironment;
            _configuration = configuration;
        }
        /// <summary>
        /// Retrieves all active checkup items for a patient.
        /// </summary>
        /// <param name="request">The request containing the patient id.</param>
        /// <returns>A JSON result containing the checkup items.</returns>
        public JsonResult GetCitiesByDepartment([FromBody] object request)
        {

            string SqlCon = _configuration.GetConnectionString("DatabaseConnection");

            // The body is bound as object, which System.Text.Json turns into a JsonElement, so
            // TryGetProperty is resolved at run time on that element.
            dynamic data = request; // Assuming request has properties like Patientid
            System.Text.Json.JsonElement rid;

            var res = data.TryGetProperty("Patientid", out rid);
            // Only a JSON string is accepted: {"Patientid":"42"} gives "42", while
            // {"Patientid":42} or a missing property gives "" because ValueKind is Number or
            // Undefined.
            string RepId = rid.ValueKind == System.Text.Json.JsonValueKind.String ? rid.GetString() : "";
            List<ProductModel> OPDDoctortlist = new List<ProductModel>();
            try
            {

                // The empty 'Result' column gives every active item a blank Actual_value, so the
                // list is a fresh form with nothing filled in; the reception id is copied onto
                // each item only as Recptid.
                string Query = "select id,Name,'' as 'Result',Description,status6,status2 from tblcheckup where Status='0'";
                using (SqlConnection Conn = new SqlConnection(SqlCon))
                {

                    if (Conn.State == System.Data.ConnectionState.Closed)
                    {
                        Conn.Open();
                    }
                    SqlCommand cmd = new SqlCommand(Query, Conn);
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        OPDDoctortlist.Add(new ProductModel
                        {
                            Test_id = dr["id"].ToString(),
                            Actual_value = dr["Result"].ToString(),
                            Feature_name = dr["Name"].ToString(),
                            firstvarlue = dr["Description"].ToString(),
                            Duration = dr["status6"].ToString(),
                            secondvalure = dr["status2"].ToString(),
                            Recptid = RepId.ToString()


                        });
                    }
                    // This closes the reader explicitly; disposing the connection when the using
                    // block ends also closes it.
                    dr.Close();

                }
            }
            catch
            {

            }

            // If the query fails partway, the catch leaves in the list the rows read before the
            // failure, and those are still returned; a failure before the first row returns an
            // empty list.
            j<List<ProductModel>> jj = new j<List<ProductModel>>(OPDDoctortlist);
            return Json(jj, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }
        /// <summary>
        /// Retrieves the checkup items and stored results recorded for a reception.
        /// </summary>
        /// <param name="request">The request containing the patient id.</param>
        /// <returns>A JSON result containing the checkup items with their results.</returns>
        public JsonResult GetCitiesByDepartmentupdate([FromBody] object request)
        {

            string SqlCon = _configuration.GetConnectionString("DatabaseConnection");

            dynamic data = request; // Assuming request has properties like Patientid
            System.Text.Json.JsonElement rid;

            var res = data.TryGetProperty("Patientid", out rid);
            string RepId = rid.ValueKind == System.Text.Json.JsonValueKind.String ? rid.GetString() : "";
            List<ProductModel> OPDDoctortlist = new List<ProductModel>();
            try
            {

                // This joins the stored per-reception results to the checkup master and keeps only
                // items still marked Status '0'. DISTINCT merges rows that repeat the same checkup
                // with the same result and columns.
                string Query = "select distinct t.Checkupid as 'id',t1.Name as 'Name',t.Result,t1.Description,t1.status6,t1.status2 from tblreceptioncheckupdetails t inner join tblcheckup t1 "
                    + "on (t.Checkupid=t1.Id) where t.Recptid=@Recptid and t1.Status='0'";


                using (SqlConnection Conn = new SqlConnection(SqlCon))
                {

                    if (Conn.State == System.Data.ConnectionState.Closed)
                    {
                        Conn.Open();
                    }
                    SqlCommand cmd = new SqlCommand(Query, Conn);
                    // RepId is never null at this point, because GetString on a String element
                    // returns a string and every other kind already produced "". An empty id
                    // simply matches no rows.
                    cmd.Parameters.AddWithValue("@Recptid", RepId ?? "");
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        OPDDoctortlist.Add(new ProductModel
                        {
                            Test_id = dr["id"].ToString(),
                            Actual_value = dr["Result"].ToString(),
                            Feature_name = dr["Name"].ToString(),
                            firstvarlue = dr["Description"].ToString(),
                            Duration = dr["status6"].ToString(),
                            secondvalure = dr["status2"].ToString(),
                            Recptid = RepId.ToString()


                        });
                    }
                    dr.Close();

                }
            }
            catch
            {

            }

            j<List<ProductModel>> jj = new j<List<ProductModel>>(OPDDoctortlist);
            return Json(jj, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }
        /// <summary>
        /// Displays the index view for updating priscriptions.
        /// </summary>
        /// <returns>The index view.</returns>
        public IActionResult Indexupdate()
        {
            try
            {

                // Both an empty status and the "Ram" value count as a closed session. The status
                // is set back to "Ram", so later checks take this branch again until other code
                // changes Global.sessionstatusactiveandclose.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {

                        var options = new CookieOptions();
                        // An expiry date one day in the past makes the browser delete the
                        // EventChannel cookie instead of keeping an empty value.
                        options.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", options);
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();
                        return RedirectToAction("Login", "Home");
                    }
                    catch (System.Exception)
                    {
                        // The rethrown exception is caught by the outer empty catch, so a failure
                        // while logging out falls through and the page loads as if the session
                        // were active.
                        throw;
                    }
                }
            }
            catch
            {

            }


            string SqlCon = _configuration.GetConnectionString("DatabaseConnection");

            Models.Priscription usersinfo = new Models.Priscription();

            // Formatting the parsed short date as yyyy-MM-dd gives the same value that the query
            // compares with t1.Currentdate as text, so only visits registered today are listed.
            string fromdatetimePicker11 = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            // The current time is formatted in 12-hour form, so 14:07 becomes "02:07 PM".
            string fromdatetimePicker22 = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();


            try
            {


                // Grouping by t1.rep_detailid makes Max(t1.rep_detailid) equal that id, so the
                // result has one row per visit detail and bill pair. Rows are sorted by OPD number
                // ascending, then bill number descending.
                string query = "select t.[20newrecord5] as  'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid) " +
                    " inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark='OPD') and t1.Currentdate='" + fromdatetimePicker11 + "' and t1.status=2 " +

                    " group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance,t1.abhanumber,t1.abhaaddress order by t1.opdnoipdno,t2.Departmentbillno desc";

                List<Models.Priscription> XYZ = new List<Models.Priscription>();
                using (SqlConnection conn = new SqlConnection(SqlCon))
                {


                    SqlCommand cmd = new SqlCommand(query, conn);
                    conn.Open();
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        Models.Priscription online = new Models.Priscription();

                        online.Uhidautoid = Convert.ToInt32(dr["un"]);
                        online.ComUhidno = dr["uh"].ToString();
                        online.OPDOpdno = Convert.ToInt32(dr["opdnoipdno"]);
                        online.OPDBillno = Convert.ToInt32(dr["billno"]);
                        online.ComPatientName = dr["Patientname1"].ToString();
                        online.Comfathername = dr["Fathername"].ToString();
                        online.ComAdharcardno = dr["adharcard"].ToString();
                        online.ComPhoneno = dr["phno"].ToString();
                        online.OPDDoctorName = dr["dr"].ToString();
                        online.ComAddress = dr["address"].ToString();
                        online.Comsex = dr["Sex"].ToString();
                        online.ABHANumber = dr["abhanumber"].ToString();
                        online.PreferredAbhaAddress = dr["abhaaddress"].ToString();
                        online.Patietnautoid = Convert.ToInt32(dr["PatientID"]);
                        online.OPDbilautoid = Convert.ToInt32(dr["id"]);
                        online.OPDDue = dr["Due"].ToString();



                        XYZ.Add(online);
                    }

                    // The list is attached only after every row has been read, so the view never
                    // gets a partly built list.
                    usersinfo.usersinfo = XYZ;
                }
            }
            catch { }





            return View(usersinfo);

        }
        /// <summary>
        /// Searches the OPD visits by UHID or phone number.
        /// </summary>
        /// <param name="model">The priscription model.</param>
        /// <returns>The action result.</returns>
        [HttpPost]
        public ActionResult Indexupdate(Models.Priscription model)
        {
            try
            {

                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {

                        var options = new CookieOptions();
                        options.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", options);
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();
                        return RedirectToAction("Login", "Home");
                    }
                    catch (System.Exception)
                    {
                        throw;
                    }
                }
            }
            catch
            {

            }

            string Patientuhid = "";
            try
            {
                // A UHID of "0" is treated as no UHID. If ComUhidno is null, ToString throws, the
                // catch leaves Patientuhid as "", and the search falls through to the phone number
                // or to today's list.
                if (model.ComUhidno.ToString() == "0")
                {

                    Patientuhid = "";
                }
                else
                {
                    Patientuhid = model.ComUhidno.ToString();
                }
            }
            catch
            {

            }

            string phoneno = "";
            try
            {
                if (model.PhoneNumber == null)
                {
                    phoneno = "";
                }
                else
                {
                    phoneno = model.PhoneNumber.ToString();
                }
            }
            catch
            {

            }
            string SqlCon = _configuration.GetConnectionString("DatabaseConnection");

            Models.Priscription usersinfo = new Models.Priscription();

            string fromdatetimePicker11 = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string fromdatetimePicker22 = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();


            try
            {
                string query = "";
                // UHID takes priority over phone number. The UHID search matches t1.goudno and has
                // no date limit, so it returns that patient's visits from every day. The phone
                // search and the fallback both stay limited to today.
                if (Patientuhid != "")
                {


                    query = "select t.[20newrecord5] as  'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid) " +
                    " inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark='OPD') and t1.goudno=@uhid  and t1.status=2 " +

                    " group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance,t1.abhanumber,t1.abhaaddress order by t1.opdnoipdno,t2.Departmentbillno desc";





                }
                else if (phoneno != "")
                {
                    query = "select t.[20newrecord5] as  'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid) " +
                   " inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark='OPD') and t.phno=@phno and t1.Currentdate='" + fromdatetimePicker11 + "' and t1.status=2 " +

                   " group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance,t1.abhanumber,t1.abhaaddress order by t1.opdnoipdno,t2.Departmentbillno desc";


                }
                else
                {
                    query = "select t.[20newrecord5] as  'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid) " +
                    " inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark='OPD') and t1.Currentdate='" + fromdatetimePicker11 + "' and t1.status=2 " +

                    " group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance,t1.abhanumber,t1.abhaaddress order by t1.opdnoipdno,t2.Departmentbillno desc";


                }

                List<Models.Priscription> XYZ = new List<Models.Priscription>();
                using (SqlConnection conn = new SqlConnection(SqlCon))
                {


                    SqlCommand cmd = new SqlCommand(query, conn);
                    // Both parameters are added whatever branch chose the query. SQL Server
                    // ignores a declared parameter that the statement text does not use, so one
                    // command setup serves all three queries.
                    cmd.Parameters.AddWithValue("@uhid", Patientuhid);
                    cmd.Parameters.AddWithValue("@phno", phoneno);
                    conn.Open();
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        Models.Priscription online = new Models.Priscription();

                        // This mapping matches GET Indexupdate field for field, only assigned in a
                        // different order, so both actions give the view the same model shape.
                        online.Uhidautoid = Convert.ToInt32(dr["un"]);
                        online.ComUhidno = dr["uh"].ToString();
                        online.OPDOpdno = Convert.ToInt32(dr["opdnoipdno"]);
                        online.OPDBillno = Convert.ToInt32(dr["billno"]);
                        online.ComPatientName = dr["Patientname1"].ToString();
                        online.Comfathername = dr["Fathername"].ToString();
                        online.ComAdharcardno = dr["adharcard"].ToString();
                        online.ComPhoneno = dr["phno"].ToString();
                        online.OPDDoctorName = dr["dr"].ToString();
                        online.ComAddress = dr["address"].ToString();
                        online.Comsex = dr["Sex"].ToString();



                        online.Patietnautoid = Convert.ToInt32(dr["PatientID"]);
                        online.ABHANumber = dr["abhanumber"].ToString();
                        online.PreferredAbhaAddress = dr["abhaaddress"].ToString();
                        online.OPDbilautoid = Convert.ToInt32(dr["id"]);
                        online.OPDDue = dr["Due"].ToString();



                        XYZ.Add(online);
                    }

                    // As in the GET action, a conversion failure on any row skips this assignment,
                    // and the view receives a Priscription with no list.
                    usersinfo.usersinfo = XYZ;
                }
            }
            catch { }






            return View(usersinfo);

        }
        /// <summary>
        /// Stores the selected visit in the session and opens the prescription update page.
        /// </summary>
        /// <param name="data1">The selected visit data.</param>
        /// <returns>The redirected action.</returns>
        public IActionResult Regularupdate(string data1)
        {
            // Session access throws if no session is available. SetString also throws when data1
            // is null, because it encodes the value as UTF-8 first. Either failure returns 400
            // instead of redirecting.
            try
            {

                // Storing data in Session
                HttpContext.Session.SetString("Autopatientpatientopdpriscriot", data1);
            }
            catch
            {
                return BadRequest();
            }

            // The redirect happens only when storing data1 succeeded.
            return RedirectToAction("OPDPriscriptionUpdate");

        }

    }
}
