/*
 * Handles the inpatient prescription screens in two steps. The POST Index action searches admitted
 * IPD patients by UHID, else by phone number, else by today's admission date, and returns the
 * matches as the model's usersinfo list. Regular stores a chosen patient id in session and
 * redirects to IPDPrescription, which reads that id back to load the treatment rows and fills the
 * form's dropdown lists. Both views first check the shared static
 * Global.sessionstatusactiveandclose value and send the user to login when it marks the session as
 * closed. Query or conversion failures are swallowed, so the view then gets a model without those
 * rows.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System.Data;

using System.Data.SqlTypes;
using WebApplication1.Models;
using System.Linq;



namespace WebApplication1.Controllers
{
    public partial class IPDPrescriptionController : Controller
    {
        [HttpPost]
        public ActionResult Index(Priscription model)
        {
            try
            {
                // An empty status or the sentinel value counts as logged out: the EventChannel
                // cookie is expired, the sentinel is stored, the session is cleared and the user
                // is redirected to Home/Login. The rethrow below lands in the outer empty catch,
                // so a failure here falls through to the normal search.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Kiran")
                {
                    try
                    {
                        
                        CookieOptions options = new CookieOptions();
                        options.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", options);
                        
                        
                        Global.sessionstatusactiveandclose = "Kiran";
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
            string UHID = "";
            try
            {
                // A UHID of "0" means no UHID was entered. If ComUhidno is null, ToString throws,
                // the catch absorbs it and UHID stays empty, so the phone or date search is used
                // instead.
                if(model.ComUhidno.ToString() == "0")
                {
                    UHID = "";
                }
                else
                {
                    UHID = model.ComUhidno.ToString();
                }
            }
            catch { }
            string phone = "";
            try
            {
                if(model.PhoneNumber == null)
                {
                    phone = "";
                }
                else
                {
                    phone = model.PhoneNumber.ToString();
                }
            }
            catch { }
            string cs = _configuration.GetConnectionString("DatabaseConnection");
            Priscription p = new Priscription();
            // Today's date is rebuilt as yyyy-MM-dd, for example 2024-03-05, to match the
            // Currentdate column in the date-only branch.
            string todaysdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string currenttime = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                string strdepartments = "";
                // The search is chosen by priority: UHID first, then phone, and only when both are
                // empty, admissions whose Currentdate is today. Every branch keeps IPD detail rows
                // with status below 5 that have a discharge doctor and treatment row.
                if (UHID != "")
                {
                    // rep_detailid is both grouped on and taken as Max, so each reception detail
                    // yields one row even when the join to dischargedoctorandtreatment matches
                    // several rows. Newest IPD numbers come first.
                    strdepartments = "select t1.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard," +
                   "t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID'" +
                   " from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)" +
                   "   inner join dischargedoctorandtreatment t2 on (t1.rep_detailid=t2.Recptid)" +
                   "  where  t1.remark='IPD'  and t1.status<5 and t1.goudno=@uhid " +
                   " group by t1.rep_detailid,t1.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark order by t1.opdnoipdno desc";
                }
                else if (phone != "")
                {
                    strdepartments = "select t1.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)   inner join dischargedoctorandtreatment t2 on (t1.rep_detailid=t2.Recptid)  where  t1.remark='IPD'  and t1.status<5 and t.phno=@phone " +
                                  " group by t1.rep_detailid,t1.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark" +
                                  " order by t1.opdnoipdno desc";
                }
                else
                {

                    strdepartments = "select t1.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)   inner join dischargedoctorandtreatment t2 on (t1.rep_detailid=t2.Recptid)  where  t1.remark='IPD'  and t1.status<5  and t1.Currentdate=@todaysdate  group by t1.rep_detailid,t1.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark order by t1.opdnoipdno desc";
                }
                List<Priscription> listst = new List<Priscription>();
                using (SqlConnection conn = new SqlConnection(cs))
                {
                    SqlCommand cmddepartment = new SqlCommand(strdepartments, conn);
                    // All three parameters are always supplied so whichever query text was chosen
                    // finds the one it references.
                    cmddepartment.Parameters.AddWithValue("@uhid", UHID);
                    cmddepartment.Parameters.AddWithValue("@phone", phone);
                    cmddepartment.Parameters.AddWithValue("@todaysdate", todaysdate);
                    conn.Open();
                    SqlDataReader rdrdepartment = cmddepartment.ExecuteReader();
                    while (rdrdepartment.Read())
                    {
                        Priscription entityd = new Priscription();
                        // Convert.ToInt32 throws on a NULL or non-numeric un, opdnoipdno or
                        // PatientID. The outer catch then skips assigning usersinfo, so the view
                        // shows no rows at all rather than a partial list.
                        entityd.Uhidautoid = Convert.ToInt32(rdrdepartment["un"]);
                        entityd.ComUhidno = rdrdepartment["uh"].ToString();
                        entityd.OPDOpdno = Convert.ToInt32(rdrdepartment["opdnoipdno"]);
                        entityd.ComPatientName = rdrdepartment["Patientname1"].ToString();
                        entityd.Comfathername = rdrdepartment["Fathername"].ToString();
                        entityd.ComAdharcardno = rdrdepartment["adharcard"].ToString();
                        entityd.ComPhoneno = rdrdepartment["phno"].ToString();
                        entityd.OPDDoctorName = rdrdepartment["dr"].ToString();
                        entityd.ComAddress = rdrdepartment["address"].ToString();
                        entityd.Comsex = rdrdepartment["Sex"].ToString();
                        entityd.Patietnautoid= Convert.ToInt32(rdrdepartment["PatientID"]);
                        listst.Add(entityd);
                    }
                    // The list is attached only after every row has been read.
                    p.usersinfo = listst;
                }
            }
            catch
            {
            }
            return View(p);
        }
        /// <summary>
        /// Keeps the selected patient detail id in session under the key that IPDPrescription
        /// reads. If storing the value fails, a 400 response is returned instead of the redirect.
        /// </summary>
        public IActionResult Regular(string data1)
        {
            try
            {
                HttpContext.Session.SetString("Autopatientpatientopdpriscriot", data1);
            }
            catch
            {
                return BadRequest();
            }
            return RedirectToAction("IPDPrescription");
        }
        public IActionResult IPDPrescription()
        {
            try
            {
                // Same logged-out check as Index: the cookie is expired, the session cleared and
                // the user redirected to login.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Kiran")
                {
                    try
                    {
                        CookieOptions options = new CookieOptions();
                        options.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", options);
                        Global.sessionstatusactiveandclose = "Kiran";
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
            Priscription p = new Priscription();
            // Each dropdown and detail collection of the form is filled by its own helper before
            // the patient-specific query runs.
            p.COMCHIEFCOMPLAINT = Chiefcomplaintfilldropdown();
            p.COMPROVISIONALDIAGNOSIS = bindUsingDataReaderdiagnosis();
            p.COMVITALDETAILSD = bindUsingDataReadervitalsd();
            p.COMPEXAMFINDINGDETAILSD = bindUsingDataReaderFinding();
            p.COMINVESTIGATIONDETAILSD = bindUsingDataReaderinvestigationdetaisld();
            p.COMADVICEDETAILSDIAGNOSIS = bindUsingDataReaderadvicesdetailsd();
            p.COMpasthistoryDETAILSDIAGNOSIS = bindUsingDataReaderPasthistorydetailsd();
            p.COMfamiltyAllergyhisotyrDETAILSDIAGNOSIS = bindUsingDataReaderFamilyAllergyhistorydetailsd();
            p.COMmedicinemasternamedetailsd = bindUsingDataReadermedicinename();
            p.COMmedicinedosagenamedetailsd = bindUsingDOSAGEmedicine();
            p.comboboxwayofusedworking = bindUsingwayofusedfinalmedicine();
            string cs2 = "";
            string cs = _configuration.GetConnectionString("DatabaseConnection");
            // This is the id Regular saved. Without a prior call to Regular it is null.
            string tmpdata = HttpContext.Session.GetString("Autopatientpatientopdpriscriot");
            string tmpopdno = tmpdata;
            try
            {
                // Treatment rows are limited to IPD entries for this reception detail in the
                // active financial year held in Global.Activesession.
                cs2 = "select treatmentid, doctorid from tblreceptiontreatmentdetails t where Recptid = @recptid and type = 'IPD' and FinancialYear = @financialyear";
                List<Priscription> lstrecpd = new List<Priscription>();
                using (SqlConnection conn = new SqlConnection(cs))
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    SqlCommand cmdrecpd = new SqlCommand(cs2, conn);
                    // A null session value or year is sent as DBNull, so the equality test matches
                    // nothing and the treatment list comes back empty.
                    cmdrecpd.Parameters.AddWithValue("@recptid", (object)tmpdata ?? DBNull.Value);
                    cmdrecpd.Parameters.AddWithValue("@financialyear", (object)Global.Activesession ?? DBNull.Value);
                    SqlDataReader rdrrecpd = cmdrecpd.ExecuteReader();
                    while (rdrrecpd.Read())
                    {
                        Priscription entitydrecpd = new Priscription();
                        // The session string is converted once per row. A non-numeric value
                        // throws, the catch swallows it, and OPDBILLINGONLYDETAILSD stays unset.
                        entitydrecpd.Patietnautoid = Convert.ToInt32(tmpdata);
                        entitydrecpd.treatmentid = Convert.ToInt32(rdrrecpd["treatmentid"].ToString());
                        entitydrecpd.doctorid = rdrrecpd["doctorid"].ToString();
                        // VisitAbha.Fill receives the configuration and each row's entity before
                        // it is added to the list.
                        VisitAbha.Fill(_configuration, entitydrecpd);
                        lstrecpd.Add(entitydrecpd);
                    }
                    // The reader is closed before the list is attached, and the using block then
                    // disposes the connection.
                    rdrrecpd.Close();
                    p.OPDBILLINGONLYDETAILSD = lstrecpd;
                }
            }
            catch
            {
            }
            return View(p);
        }
    }
}
