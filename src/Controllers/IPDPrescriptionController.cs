/*
 * Lists OPD patients registered today who have a billing row, for a prescription screen, and
 * passes a chosen row on to the IPDPrescriptionUpdate action. The GET and POST forms of
 * Indexupdate both first read the static Global.sessionstatusactiveandclose flag, which is shared
 * by every request in the process. If it is empty or "Ram", they expire the EventChannel cookie,
 * clear the session and redirect to login. Otherwise they run one query and map each row into a
 * Priscription placed in the model's usersinfo list. The POST form can narrow that query by UHID
 * or phone number. Regularupdate stores the caller's value in the session and redirects.
 */
using Microsoft.AspNetCore.Mvc;
using WebApplication1.Models;
using Microsoft.Data.SqlClient;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using System.Collections.Generic;
using System;

namespace WebApplication1.Controllers
{
    [SessionCheck]
    public partial class IPDPrescriptionController : Controller
    {
        /// <summary>
        /// Supplies the "DatabaseConnection" connection string read by both Indexupdate actions.
        /// </summary>
        private readonly IConfiguration _configuration;

        private readonly IWebHostEnvironment _webHostEnvironment;
         string pdfbyteforsavetimepdf = "";
        string Sessiontokevalues = "";

        string patientname = "Test Patient";

        string abhanumber11 = "12345678901234";
        string abhaaddress = "testpatient@sbx";


        string gender = "M";

        string yeaderofdate = "1975";
        string linktokenvaluesfocontextsession = "";

        /// <summary>
        /// Both services come from dependency injection and are kept for the controller's lifetime.
        /// </summary>
        public IPDPrescriptionController(IWebHostEnvironment webHostEnvironment, IConfiguration configuration)
        {
            _webHostEnvironment = webHostEnvironment;
            _configuration = configuration;

        }



        public IActionResult Indexupdate()
        {

            try
            {
                // This branch sets the flag to "Ram", so later requests take it too until other
                // code assigns a different value.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {

                        CookieOptions cookiesOption = new CookieOptions();

                        // An expiry in the past makes the browser delete the cookie; appending an
                        // empty value alone would not remove it.
                        cookiesOption.Expires = DateTime.Now.AddDays(-1);
                        //delete cookie
                        Response.Cookies.Append("EventChannel", "", cookiesOption);


                        Global.sessionstatusactiveandclose = "Ram";
                        //deleting all session value
                        HttpContext.Session.Clear();

                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception)
                    {

                        // The rethrown exception is swallowed by the outer catch, so a failure
                        // here falls through to the query and the page renders normally.
                        throw;
                    }


                }
            }
            catch
            {

            }
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            var tblmastsecurity = new Priscription();




            // The Parse of ToShortDateString drops the time of day, leaving only the calendar date
            // as yyyy-MM-dd text. Currentdate is compared against that text.
            string Date1date = DateTime.Parse(DateTime.Now.ToShortDateString()).ToString("yyyy-MM-dd");


            try
            {
                string query = "";

                // Keeps detail rows marked OPD with status 2 for today, joined to their reception
                // and billing rows. Grouping by rep_detailid makes Max(rep_detailid) equal that
                // row's own id. Rows come ordered by OPD number, then by bill number descending
                // within it. The column aliases are the names the reader uses below.
                query = "select t1.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark='OPD') and t1.Currentdate='" + Date1date + "' and t1.status=2  group by t1.rep_detailid,t1.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance order by t1.opdnoipdno,t2.Departmentbillno desc";


                // Stays empty when no rows match, so the view then gets an empty list.
                List<Priscription> users = new List<Priscription>();
                using (SqlConnection connection = new SqlConnection(connectionString))
                {


                    SqlCommand command = new SqlCommand(query, connection);
                    connection.Open();

                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {

                        Priscription users1 = new Priscription();

                        // Convert.ToInt32 throws on a NULL column. That ends the loop and lands in
                        // the catch below before usersinfo is assigned, so rows already read are
                        // not shown.
                        users1.Uhidautoid = Convert.ToInt32(reader["un"]);


                        users1.ComUhidno = reader["uh"].ToString();
                        users1.OPDOpdno = Convert.ToInt32(reader["opdnoipdno"]);

                        users1.OPDBillno = Convert.ToInt32(reader["billno"]);
                        users1.ComPatientName = reader["Patientname1"].ToString();



                        users1.Comfathername = reader["Fathername"].ToString();
                        users1.ComAdharcardno = reader["adharcard"].ToString();

                        users1.ComPhoneno = reader["phno"].ToString();


                        users1.OPDDoctorName = reader["dr"].ToString();
                        users1.ComAddress = reader["address"].ToString();


                        users1.Comsex = reader["Sex"].ToString();


                        users1.Patietnautoid = Convert.ToInt32(reader["PatientID"]);

                        users1.OPDbilautoid = Convert.ToInt32(reader["id"]);

                        // The balance is kept as text; a NULL balance becomes an empty string here
                        // rather than throwing.
                        users1.OPDDue = reader["Due"].ToString();




                        users.Add(users1);



                    }




                    // Assigned only after every row has been read, so the model gets either the
                    // full list or no list from this query.
                    tblmastsecurity.usersinfo = users;
                }







            }

            catch
            {

            }

            // The view is returned even when the query failed, with whatever usersinfo the model
            // then holds.
            return View(tblmastsecurity);
        }



        /// <summary>
        /// Search form post: the same listing as the GET action, filtered by the UHID or phone
        /// number the user entered.
        /// </summary>
        [HttpPost]
        public ActionResult Indexupdate(Priscription model)
        {

            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {

                        CookieOptions cookiesOption = new CookieOptions();

                        cookiesOption.Expires = DateTime.Now.AddDays(-1);
                        //delete cookie
                        Response.Cookies.Append("EventChannel", "", cookiesOption);


                        Global.sessionstatusactiveandclose = "Ram";
                        //deleting all session value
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
            string uhicd = "";
            try
            {
                // A UHID of "0" means no UHID was entered. A null ComUhidno throws in ToString, is
                // caught, and also leaves uhicd empty.
                if (model.ComUhidno.ToString() == "0")
                {
                    uhicd = "";
                }
                else
                {
                    uhicd = model.ComUhidno.ToString();
                }
            }
            catch
            {

            }

            string phno = "";
            try
            {
                // An empty phone number, like a null one, counts as no phone filter, because the
                // query choice below only checks for "".
                if (model.PhoneNumber == null)
                {
                    phno = "";
                }
                else
                {
                    phno = model.PhoneNumber.ToString();
                }
            }
            catch
            {

            }
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            var tblmastsecurity = new Priscription();




            string Date1date = DateTime.Parse(DateTime.Now.ToShortDateString()).ToString("yyyy-MM-dd");


            try
            {
                string query = "";

                // The UHID filter takes precedence: with both a UHID and a phone number entered,
                // only goudno=@uhid is applied. For example, UHID "0" plus a phone number gives
                // uhicd "" and phno set, so the phone query runs.
                if (uhicd != "")
                {
                    query = "select t1.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark='OPD') and t1.goudno=@uhid and t1.Currentdate='" + Date1date + "' and t1.status=2  group by t1.rep_detailid,t1.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance order by t1.opdnoipdno,t2.Departmentbillno desc";
                }
                else if (phno != "")
                {
                    query = "select t1.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark='OPD') and t.phno=@phno and t1.Currentdate='" + Date1date + "' and t1.status=2  group by t1.rep_detailid,t1.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance order by t1.opdnoipdno,t2.Departmentbillno desc";
                }
                else
                {
                    // With neither filter this is the same query as the GET action, listing all of
                    // today's OPD rows.
                    query = "select t1.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark='OPD') and t1.Currentdate='" + Date1date + "' and t1.status=2  group by t1.rep_detailid,t1.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance order by t1.opdnoipdno,t2.Departmentbillno desc";
                }

                List<Priscription> users = new List<Priscription>();
                using (SqlConnection connection = new SqlConnection(connectionString))
                {


                    SqlCommand command = new SqlCommand(query, connection);
                    // Both parameters are added every time so one command works for whichever
                    // query was chosen; a parameter the text does not reference has no effect on
                    // the result.
                    command.Parameters.AddWithValue("@uhid", uhicd);
                    command.Parameters.AddWithValue("@phno", phno);
                    connection.Open();

                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {

                        Priscription users1 = new Priscription();

                        // The mapping is the same as in the GET action, so a NULL in any integer
                        // column likewise leaves usersinfo unassigned.
                        users1.Uhidautoid = Convert.ToInt32(reader["un"]);


                        users1.ComUhidno = reader["uh"].ToString();
                        users1.OPDOpdno = Convert.ToInt32(reader["opdnoipdno"]);

                        users1.OPDBillno = Convert.ToInt32(reader["billno"]);
                        users1.ComPatientName = reader["Patientname1"].ToString();



                        users1.Comfathername = reader["Fathername"].ToString();
                        users1.ComAdharcardno = reader["adharcard"].ToString();

                        users1.ComPhoneno = reader["phno"].ToString();


                        users1.OPDDoctorName = reader["dr"].ToString();
                        users1.ComAddress = reader["address"].ToString();


                        users1.Comsex = reader["Sex"].ToString();


                        users1.Patietnautoid = Convert.ToInt32(reader["PatientID"]);

                        users1.OPDbilautoid = Convert.ToInt32(reader["id"]);

                        users1.OPDDue = reader["Due"].ToString();




                        users.Add(users1);



                    }




                    // Assigned only after the whole result is read, so an empty result still gives
                    // the view an empty list.
                    tblmastsecurity.usersinfo = users;
                }







            }

            catch
            {

            }

            // Re-renders the same view with the filtered list, so the search box and results share
            // one page.
            return View(tblmastsecurity);
        }



        /// <summary>
        /// Called when a row is chosen from the listing; data1 identifies that row.
        /// </summary>
        public IActionResult Regularupdate(string data1)
        {
            try
            {
                // The chosen row's value is passed on only through the session. A null data1
                // throws in SetString and gets 400 Bad Request instead of the redirect.
                HttpContext.Session.SetString("Autopatientpatientopdpriscriot", data1);
            }
            catch
            {
                return BadRequest();
            }
            // IPDPrescriptionUpdate is reached without a route value, so the session entry set
            // above is the only link to the chosen row.
            return RedirectToAction("IPDPrescriptionUpdate");
        }


    }
}
