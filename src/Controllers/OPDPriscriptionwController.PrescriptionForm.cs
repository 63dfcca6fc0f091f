/*
 * Backs an outpatient prescription workflow: a POST search lists today's OPD visits, Regular
 * stores a chosen visit id in the session and redirects, and OPDPriscription builds the
 * prescription form from that stored id. Both view actions first read the shared static
 * Global.sessionstatusactiveandclose and log the user out when it is empty or "Corwin".
 * OPDPriscription reads the session key that Regular writes, so reaching it without Regular leaves
 * the receipt id null. Every query is parameterized and read row by row into Priscription objects.
 * Database errors are swallowed, so the view always renders with whatever lists were filled before
 * the failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Resources;
using Hl7.Fhir.Model;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using WebApplication1.Models;
using Newtonsoft.Json;

namespace WebApplication1.Controllers
{
    public partial class OPDPriscriptionwController : Controller
    {
        /// <summary>
        /// Search action: picks one of three queries by which filter the form supplied, then maps
        /// every returned row into model.usersinfo.
        /// </summary>
        [HttpPost]
        public ActionResult Index(Priscription model)
        {
            try
            {
                // An empty or "Corwin" status means no active session, so the stale cookie is
                // expired, the session cleared and the user sent to Home/Login.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Corwin")
                {
                    try
                    {
                        CookieOptions options = new CookieOptions();
                        // A cookie whose expiry lies in the past makes the browser delete it,
                        // which is how "EventChannel" is removed here.
                        options.Expires = DateTime.Now.AddDays(-1.0);
                        this.Response.Cookies.Append("EventChannel", "", options);
                        Global.sessionstatusactiveandclose = "Corwin";
                        this.HttpContext.Session.Clear();
                        return this.RedirectToAction("Login", "Home");
                    }
                    catch (Exception ex)
                    {
                        // The rethrown exception is caught by the empty outer catch, so a failed
                        // logout falls through to the search below instead of redirecting.
                        throw;
                    }
                }
            }
            catch
            {

            }
            string patientidfetch = "";
            try
            {
                // "0" is treated as no UHID. A null ComUhidno makes ToString throw, the empty
                // catch absorbs it, and patientidfetch stays "".
                if (model.ComUhidno.ToString() == "0")
                {
                    patientidfetch = "";
                }
                else
                {
                    patientidfetch = model.ComUhidno.ToString();
                }
            }
            catch
            {

            }

            string patientidfetch1 = "";
            try
            {
                // A null phone number also means no phone filter.
                if (model.PhoneNumber == null)
                {
                    patientidfetch1 = "";
                }
                else
                {
                    patientidfetch1 = model.PhoneNumber.ToString();
                }
            }
            catch
            {

            }

            String connectionString = _configuration.GetConnectionString("DatabaseConnection");
            Priscription patientsearch = new Priscription();

            // Round-tripping through the short date string drops the time part, leaving today as a
            // yyyy-MM-dd string that is passed as @currentdate.
            string s3 = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();

            string s4 = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();

            try
            {
                string fetchopdinqorpatients = "";
                // UHID wins over phone: when both are given, only the UHID query runs and the
                // phone number is ignored.
                if (patientidfetch != "")
                {
                    fetchopdinqorpatients = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t "
+
"inner join tblreception_detail t1 on(t.repid=t1.repid) "
+
" inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid) "
+
 " where  (t1.remark='OPD') and t1.goudno=@uhid and t1.Currentdate=@currentdate and t1.status<2 "
+ " group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance "
+ " order by t1.opdnoipdno,t2.Departmentbillno desc";

                }
                else if (patientidfetch1 != "")
                {
                    fetchopdinqorpatients = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t "
+
"inner join tblreception_detail t1 on(t.repid=t1.repid) "
+
" inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid) "
+
 " where  (t1.remark='OPD') and t.phno=@phno and t1.Currentdate=@currentdate and t1.status<2 "
+ " group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance "
+ " order by t1.opdnoipdno,t2.Departmentbillno desc";

                }
                else
                {
                    // With neither filter, every OPD visit dated today with status below 2 is
                    // listed.
                    fetchopdinqorpatients = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t "
+
"inner join tblreception_detail t1 on(t.repid=t1.repid) "
+
" inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid) "
+
 " where  (t1.remark='OPD') and t1.Currentdate=@currentdate and t1.status<2 "
+ " group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance "
+ " order by t1.opdnoipdno,t2.Departmentbillno desc";

                }

                List<Priscription> lststudentinformation = new List<Priscription>();
                using (SqlConnection con = new SqlConnection(connectionString))

                {

                    SqlCommand cmd = new SqlCommand(fetchopdinqorpatients, con);
                    // All three parameters are added whatever query was chosen, so one command
                    // setup serves every variant.
                    cmd.Parameters.AddWithValue("@uhid", patientidfetch);
                    cmd.Parameters.AddWithValue("@phno", patientidfetch1);
                    cmd.Parameters.AddWithValue("@currentdate", s3);
                    con.Open();
                    SqlDataReader rd = cmd.ExecuteReader();

                    while (rd.Read())
                    {

                        Priscription student = new Priscription();
                        // Convert.ToInt32 throws on a NULL column value, which jumps to the outer
                        // catch and discards the rows read so far.
                        student.Uhidautoid = Convert.ToInt32(rd["un"]);
                        student.ComUhidno = rd["uh"].ToString();
                        student.OPDOpdno = Convert.ToInt32(rd["opdnoipdno"]);
                        student.OPDBillno = Convert.ToInt32(rd["billno"]);
                        student.ComPatientName = rd["Patientname1"].ToString();
                        student.Comfathername = rd["Fathername"].ToString();
                        student.ComAdharcardno = rd["adharcard"].ToString();
                        student.ComPhoneno = rd["phno"].ToString();
                        student.OPDDoctorName = rd["dr"].ToString();
                        student.ComAddress = rd["address"].ToString();
                        student.Comsex = rd["Sex"].ToString();
                        student.Patietnautoid = Convert.ToInt32(rd["PatientID"]);
                        student.OPDbilautoid = Convert.ToInt32(rd["id"]);
                        student.OPDDue = rd["Due"].ToString();
                        lststudentinformation.Add(student);
                    }

                    // Assigned only after the loop finishes, so any read or conversion error
                    // leaves usersinfo unassigned here and the view shows no rows.
                    patientsearch.usersinfo = lststudentinformation;

                }
            }
            catch
            {

            }
            return View(patientsearch);
        }
        /// <summary>
        /// Stores the selected visit id in the session under the key OPDPriscription reads, then
        /// redirects there so that action can load the visit.
        /// </summary>
        public IActionResult Regular(string data1)
        {
            try
            {
                HttpContext.Session.SetString("Autopatientpatientopdpriscriot", data1);
            }
            catch
            {
                // If storing the value fails, the client gets a 400 and is not redirected.
                return BadRequest();
            }
            return RedirectToAction("OPDPriscription");
        }

        public IActionResult OPDPriscription()
        {
            try
            {
                // Same session-status check and logout as the search action.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Corwin")
                {
                    try
                    {
                        CookieOptions options = new CookieOptions();
                        options.Expires = DateTime.Now.AddDays(-1.0);
                        this.Response.Cookies.Append("EventChannel", "", options);
                        Global.sessionstatusactiveandclose = "Corwin";
                        this.HttpContext.Session.Clear();
                        return this.RedirectToAction("Login", "Home");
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
            Priscription patientsearch = new Priscription();
            // The dropdown and master lists are filled before, and independently of, the visit
            // query, so they are present even when that query fails.
            patientsearch.COMCHIEFCOMPLAINT = Chiefcomplaintfilldropdown();
            patientsearch.COMPROVISIONALDIAGNOSIS = bindUsingDataReaderdiagnosis();
            patientsearch.COMVITALDETAILSD = bindUsingDataReadervitalsd();
            patientsearch.COMPEXAMFINDINGDETAILSD = bindUsingDataReaderFinding();
            patientsearch.COMINVESTIGATIONDETAILSD = bindUsingDataReaderinvestigationdetaisld();
            patientsearch.COMADVICEDETAILSDIAGNOSIS = bindUsingDataReaderadvicesdetailsd();
            patientsearch.COMpasthistoryDETAILSDIAGNOSIS = bindUsingDataReaderPasthistorydetailsd();
            patientsearch.COMfamiltyAllergyhisotyrDETAILSDIAGNOSIS = bindUsingDataReaderFamilyAllergyhistorydetailsd();
            patientsearch.COMmedicinemasternamedetailsd = bindUsingDataReadermedicinename();
            patientsearch.COMmedicinedosagenamedetailsd = bindUsingDOSAGEmedicine();
            patientsearch.comboboxwayofusedworking = bindUsingwayofusedfinalmedicine();
            string patientsform2 = "";
            String connectionString = _configuration.GetConnectionString("DatabaseConnection");
            // Set by Regular; null when that action was not called in this session.
            String patients1 = HttpContext.Session.GetString("Autopatientpatientopdpriscriot");
            string permentrecptid = patients1;
            try
            {
                patientsform2 = "select treatmentid, doctorid from tblreceptiontreatmentdetails t "
                    + " where Recptid = @recptid and type = 'OPD' and FinancialYear = @financialyear";
                List<Priscription> lststudentinformation = new List<Priscription>();
                using (SqlConnection con = new SqlConnection(connectionString))

                {
                    // A freshly created connection is always closed, so Open always runs here.
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    SqlCommand cmd = new SqlCommand(patientsform2, con);
                    // A missing session value or financial year is sent as an empty string rather
                    // than null.
                    cmd.Parameters.AddWithValue("@recptid", patients1 ?? "");
                    cmd.Parameters.AddWithValue("@financialyear", Global.Activesession ?? "");
                    SqlDataReader rd = cmd.ExecuteReader();

                    while (rd.Read())
                    {

                        Priscription student = new Priscription();
                        // Convert.ToInt32 on a null string gives 0; a non-numeric session value
                        // throws FormatException, which the empty catch swallows, leaving
                        // OPDBILLINGONLYDETAILSD unset.
                        student.Patietnautoid = Convert.ToInt32(patients1);
                        student.treatmentid = Convert.ToInt32(rd["treatmentid"].ToString());
                        student.doctorid = rd["doctorid"].ToString();
                        // Called once per row with the configuration and that row's model, after
                        // treatmentid and doctorid are set on it.
                        VisitAbha.Fill(_configuration, student);
                        lststudentinformation.Add(student);
                    }
                    rd.Close();
                    // Only reached when every row read without error; the list then holds one
                    // entry per treatment/doctor row for the visit.
                    patientsearch.OPDBILLINGONLYDETAILSD = lststudentinformation;

                }
            }
            catch
            {

            }
            return View(patientsearch);
        }
    }
}
