/*
 * Serves the prescription-update list for OPD visits. The GET action lists today's billed OPD
 * visits, the POST action narrows that list by UHID or phone number, and Regularupdate hands a
 * chosen key on through the session. Both list actions first check
 * Global.sessionstatusactiveandclose. When it is empty or "Ram", they expire the EventChannel
 * cookie, clear the session and redirect to Home/Login. Each list comes from one parameterized SQL
 * query over tblreception, tblreception_detail and tblopdbilling, mapped row by row into
 * Priscription objects and passed to the view in usersinfo. If reading fails, the error is
 * swallowed, usersinfo is left unassigned and the view still renders.
 */
using System;
using System.Collections.Generic;
using Microsoft.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using WebApplication1.Models;
using HtmltoPDF;
using System.Drawing.Imaging;
using System.Net.Mail;
using System.Net.WebSockets;
using static System.Runtime.InteropServices.JavaScript.JSType;
using System.Security.Cryptography;
using Microsoft.AspNetCore.StaticFiles;
using Hl7.Fhir.Model;
using Microsoft.EntityFrameworkCore.Query;
using Newtonsoft.Json;
using Microsoft.Extensions.FileProviders;

namespace WebApplication1.Controllers
{
    [SessionCheck]
    public partial class OPDPriscriptionwController : Controller
    {
       
        /// <summary>
        /// Supplies the "DatabaseConnection" connection string; each list action opens a fresh
        /// SqlConnection with it.
        /// </summary>
        private readonly IConfiguration _configuration;

        private readonly IWebHostEnvironment _webHostEnvironment;

        private string pdfbyteforsavetimepdf = "";
        private string OPDconsultpdfbyteforsavetimepdf = "";
        private string OPDwellnexxpdfbyteforsavetimepdf = "";

        private string Sessiontokevalues = "";

        private string patientname = "Test Patient";
        private string abhanumber11 = "12345678901234";
        private string abhaaddress = "testpatient@sbx";
        private string gender = "M";
        private string yeaderofdate = "1975";
        private string linktokenvaluesfocontextsession = "";


        /// <summary>
        /// Both dependencies come from dependency injection, and the constructor only stores them.
        /// </summary>
        public OPDPriscriptionwController(IWebHostEnvironment webHostEnvironment, IConfiguration configuration)
        {
            _webHostEnvironment = webHostEnvironment;
            _configuration = configuration;
        }

        public IActionResult Indexupdate()
        {
            try
            {
                #region OPD Priscription Update
                try
                {
                    // This branch sets the flag to "Ram", and "Ram" also triggers it, so once the
                    // flag is set every later call keeps redirecting to login until the value
                    // changes.
                    if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                    {
                        try
                        {
                            CookieOptions options = new CookieOptions();
                            // A cookie whose expiry is a day in the past makes the browser delete
                            // EventChannel.
                            options.Expires = DateTime.Now.AddDays(-1);
                            Response.Cookies.Append("EventChannel", "", options);
                            Global.sessionstatusactiveandclose = "Ram";
                            HttpContext.Session.Clear();
                            return RedirectToAction("Login", "Home");
                        }
                        catch (Exception ex)
                        {
                            // The empty outer catch swallows this rethrow. If expiring the cookie
                            // or clearing the session fails, execution falls through to the query
                            // instead of redirecting.
                            throw;
                        }
                    }
                }
                catch
                {
                }

                string constr = _configuration.GetConnectionString("DatabaseConnection");
                Priscription model = new Priscription();

                // Parsing the short date string drops the time of day. The result is a yyyy-MM-dd
                // string bound as @date and compared with t1.Currentdate.
                string date = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
                string time = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
                try
                {
                    // Selects today's status-2 OPD visits with their OPD bill. Because the query
                    // groups on rep_detailid, Max(t1.rep_detailid) is simply that visit's own id.
                    // Rows are ordered by OPD number, then by bill number descending, so an OPD
                    // number with bills 7 and 5 lists bill 7 first.
                    string user = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark='OPD') and t1.Currentdate=@date and t1.status=2  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance order by t1.opdnoipdno,t2.Departmentbillno desc";
                    List<Priscription> listEmp = new List<Priscription>();
                    // Leaving the using block closes the connection, which also ends the open
                    // reader.
                    using (SqlConnection con = new SqlConnection(constr))
                    {
                        SqlCommand cmd = new SqlCommand(user, con);
                        cmd.Parameters.AddWithValue("@date", date);
                        con.Open();
                        SqlDataReader rdr = cmd.ExecuteReader();
                        while (rdr.Read())
                        {

                            Priscription emp = new Priscription();

                            // Convert.ToInt32 throws on a NULL column. That exception leaves the
                            // loop, the empty catch below swallows it, and usersinfo is never
                            // assigned, even for rows already read.
                            emp.Uhidautoid = Convert.ToInt32(rdr["un"]);
                            emp.ComUhidno = rdr["uh"].ToString();
                            emp.OPDOpdno =  Convert.ToInt32(rdr["opdnoipdno"]);
                            emp.OPDBillno = Convert.ToInt32(rdr["billno"]);
                            emp.ComPatientName = rdr["Patientname1"].ToString();
                            emp.Comfathername = rdr["Fathername"].ToString();
                            emp.ComAdharcardno = rdr["adharcard"].ToString();
                            emp.ComPhoneno = rdr["phno"].ToString();
                            emp.OPDDoctorName = rdr["dr"].ToString();
                            emp.ComAddress = rdr["address"].ToString();
                            emp.Comsex = rdr["Sex"].ToString();
                            // PatientID holds the reception-detail row id, while Uhidautoid holds
                            // repid, the id of the reception row.
                            emp.Patietnautoid = Convert.ToInt32(rdr["PatientID"]);
                            emp.OPDbilautoid = Convert.ToInt32(rdr["id"]);
                            emp.OPDDue = rdr["Due"].ToString();
                           
                            listEmp.Add(emp);
                        }
                        // Assigned only after the reader has been fully consumed, so the view gets
                        // either all rows or none.
                        model.usersinfo = listEmp;
                    }
                }
                catch
                {
                }
                #endregion
                // Apart from the login redirect, this is the only return; the outer catch just
                // rethrows.
                return View(model);
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// Handles the search form and reads only ComUhidno and PhoneNumber from the posted model.
        /// </summary>
        [HttpPost]
        public ActionResult Indexupdate(Priscription model)
        {
            try
            {
                #region OPD Priscription Update
                try
                {
                    // Same session gate as the GET action, with the same fall-through when the
                    // redirect steps fail.
                    if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                    {
                        try
                        {
                            CookieOptions options = new CookieOptions();
                            options.Expires = DateTime.Now.AddDays(-1);
                            Response.Cookies.Append("EventChannel", "", options);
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
                catch
                {
                }

                string Uhid = "";
                try
                {
                    // A UHID of "0" counts as no UHID. A null ComUhidno throws here, the catch
                    // swallows it and Uhid stays empty, so the search falls back to phone or date.
                    if (model.ComUhidno.ToString() == "0")
                    {
                        Uhid = "";
                    }
                    else
                    {
                        Uhid = model.ComUhidno.ToString();
                    }
                }
                catch
                {
                }

                string Mobileno = "";
                try
                {
                    // A null phone number becomes empty, which skips the phone branch below.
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

                string constr = _configuration.GetConnectionString("DatabaseConnection");
                Priscription model1 = new Priscription();

                string date = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
                string time = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
                try
                {
                    string user = "";

                    // A UHID takes precedence over a phone number. The UHID query matches
                    // t1.goudno with no date filter, so it returns every status-2 OPD visit for
                    // that value. The phone and default queries stay limited to today. For
                    // example, UHID "0" plus a phone number gives today's visits for that phone.
                    if (Uhid != "")
                    {
                        user = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark='OPD') and t1.goudno=@uhid  and t1.status=2  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance order by t1.opdnoipdno,t2.Departmentbillno desc";
                    }
                    else if(Mobileno !="")
                    {
                        user = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark='OPD') and t.phno=@phno and t1.Currentdate=@date and t1.status=2  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance order by t1.opdnoipdno,t2.Departmentbillno desc";
                    }
                    else
                    {
                        // With neither a UHID nor a phone number, the search returns the same list
                        // as the GET action.
                        user = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark='OPD') and t1.Currentdate=@date and t1.status=2  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance order by t1.opdnoipdno,t2.Departmentbillno desc";
                    }
                    List<Priscription> listEmp = new List<Priscription>();
                    using (SqlConnection con = new SqlConnection(constr))
                    {
                        SqlCommand cmd = new SqlCommand(user, con);
                        // All three parameters are added whichever text was chosen. Each query
                        // uses the ones it names, and the others are sent but not referenced.
                        cmd.Parameters.AddWithValue("@uhid", Uhid);
                        cmd.Parameters.AddWithValue("@phno", Mobileno);
                        cmd.Parameters.AddWithValue("@date", date);
                        con.Open();
                        SqlDataReader rdr = cmd.ExecuteReader();
                        while (rdr.Read())
                        {

                            Priscription emp = new Priscription();

                            // Same column mapping as the GET action; both depend on the same
                            // column aliases in the query texts.
                            emp.Uhidautoid = Convert.ToInt32(rdr["un"]);
                            emp.ComUhidno = rdr["uh"].ToString();
                            emp.OPDOpdno = Convert.ToInt32(rdr["opdnoipdno"]);
                            emp.OPDBillno = Convert.ToInt32(rdr["billno"]);
                            emp.ComPatientName = rdr["Patientname1"].ToString();
                            emp.Comfathername = rdr["Fathername"].ToString();
                            emp.ComAdharcardno = rdr["adharcard"].ToString();
                            emp.ComPhoneno = rdr["phno"].ToString();
                            emp.OPDDoctorName = rdr["dr"].ToString();
                            emp.ComAddress = rdr["address"].ToString();
                            emp.Comsex = rdr["Sex"].ToString();
                            emp.Patietnautoid = Convert.ToInt32(rdr["PatientID"]);
                            emp.OPDbilautoid = Convert.ToInt32(rdr["id"]);
                            emp.OPDDue = rdr["Due"].ToString();

                            listEmp.Add(emp);
                        }
                        // The result goes into a fresh model1, not the posted model, so the search
                        // inputs are not carried back into the view model.
                        model1.usersinfo = listEmp;
                    }
                }
                catch
                {
                }
                #endregion
                // As in the GET action, a failed read still reaches this return with usersinfo
                // unassigned.
                return View(model1);
            }
            catch
            {
                throw;
            }

        }

        #region OPD Priscription Update
        /// <summary>
        /// Stores the chosen visit key under "Autopatientpatientopdpriscriot" in the session. The
        /// editor action reads it from there, so the key must match on both sides. A null data1
        /// makes SetString throw; the catch then returns a bad request instead of redirecting.
        /// </summary>
        public IActionResult Regularupdate(string data1)
        {
            try
            {
                HttpContext.Session.SetString("Autopatientpatientopdpriscriot", data1);
            }
            catch
            {
                return BadRequest();
            }
            // The redirect happens only when the session write succeeded.
            return RedirectToAction("OPDPriscriptionUpdate");
        }
        #endregion
    }

}
