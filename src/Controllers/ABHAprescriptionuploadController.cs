/*
 * Serves an OPD workflow from one controller. Index lists the current day's billed non-IPD visits,
 * and OPDPrescription turns one visit's stored records into an HTML prescription that it returns
 * as a PDF download. LinkContextenct runs a consent and data-request exchange with an external
 * gateway. That exchange polls a callback URL, keeps request, consent and transaction ids in
 * values on Global, and fetches a bearer token through GetAccessAsync before each post.
 * LinkContextenctrecevierecorddd runs only after the consent post returns Accepted, and it passes
 * its outcome back through Global.checkglobalstatusdoneornot.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Data.SqlClient;
using HtmltoPDF;
using WebApplication1.Models;


namespace WebApplication1.Controllers
{
    [SessionCheck]
    public class ABHAprescriptionuploadController : Controller
    {
        /// <summary>
        /// Read only for the DatabaseConnection connection string, which each action uses to open
        /// its own SqlConnection.
        /// </summary>
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Supplies WebRootPath, which OPDPrescription uses to build file-system paths for the logo
        /// and barcode images in the PDF HTML.
        /// </summary>
        private readonly IWebHostEnvironment _webHostEnvironment;
        /// <summary>
        /// Set back to empty when LinkContextenct finds a txnId in the gateway reply; the methods
        /// here never read it.
        /// </summary>
        private string linktokenvaluesfocontextsession = "";
        /// <summary>
        /// Holds the bearer token copied from Global.Sessionmastername just before each gateway
        /// post. ASP.NET Core creates a new controller instance for each request by default, so
        /// this field starts empty on every request, and the token reaches later requests only
        /// through Global.
        /// </summary>
        private string Sessiontokevalues = "";

        /// <summary>
        /// Both dependencies come from the framework's dependency injection and are kept for the
        /// lifetime of this controller instance.
        /// </summary>
        public ABHAprescriptionuploadController(IWebHostEnvironment webHostEnvironment, IConfiguration configuration)
        {
            _webHostEnvironment = webHostEnvironment;
            _configuration = configuration;
        }
        /// <summary>
        /// Either ends the session and redirects to login, or loads the day's visit list into a
        /// Priscription model for the Index view. The redirect branch is taken whenever
        /// Global.sessionstatusactiveandclose is empty or "Ram".
        /// </summary>
        public IActionResult Index()
        {

            try
            {
                // This branch sets the flag to "Ram" itself. A later call therefore finds "Ram"
                // again and also redirects, unless code elsewhere changes the flag.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {



                    try
                    {
                        CookieOptions option = new CookieOptions();
                        // An expiry one day in the past makes the browser delete the EventChannel
                        // cookie instead of storing the empty value.
                        option.Expires = new DateTimeOffset(DateTime.Now.AddDays(-1));
                        Response.Cookies.Append("EventChannel", "", option);
                        Global.sessionstatusactiveandclose = "Ram";
                        // Clearing the session removes every key, including
                        // oldtxtidSessionmastername, which LinkContextenct writes.
                        HttpContext.Session.Clear();
                        return RedirectToAction("Login", "Home");


                    }
                    catch
                    {
                        // The rethrown exception lands in the empty outer catch. If the logout
                        // steps fail, the method therefore falls through and loads the visit list
                        // instead of redirecting.
                        throw;
                    }




                }






            }
            catch
            {

            }


            // The connection string is read on each request. If the name is missing, the value is
            // null and the SqlConnection below cannot connect, which ends up in the empty catch.
            String connectionstring = _configuration.GetConnectionString("DatabaseConnection");

            // An empty model is created up front, so the view always receives a model even when
            // the query fails. In that case usersinfo keeps whatever default Priscription gives
            // it.
            Priscription chiefcmplainas = new Priscription();

            // The round trip through ToShortDateString and DateTime.Parse drops the time of day.
            // The result is today's date as a four-digit year, two-digit month and two-digit day,
            // which is the text bound to @date below.
            var a1new = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            // Formats the current time as a 12-hour clock with an AM/PM marker.
            var timeschedule = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            try
            {

                // Joins reception, reception detail and OPD billing rows for the given date,
                // excludes rows whose detail remark is IPD, and keeps status 2. Grouping includes
                // rep_detailid, so Max(rep_detailid) simply equals that group's detail id. One row
                // is produced per detail and bill, ordered by OPD number and then by bill number
                // descending.
                var selct = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark!='IPD') and t1.Currentdate=@date and t1.status=2  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance order by t1.opdnoipdno,t2.Departmentbillno desc";

                List<Priscription> l11 = new List<Priscription>();

                using (SqlConnection conn = new SqlConnection(connectionstring))
                {
                    SqlCommand cmd = new SqlCommand(selct, conn);
                    // The date is sent as a string parameter, and SQL Server converts it when
                    // comparing with Currentdate. The yyyy-MM-dd shape is needed for that
                    // conversion to match.
                    cmd.Parameters.AddWithValue("@date", a1new);
                    // Open connection.
                    conn.Open();
                    // The reader is not in its own using block. Disposing the connection at the
                    // end of the using block closes it.
                    SqlDataReader dg = cmd.ExecuteReader();
                    while (dg.Read())
                    {
                        Priscription users = new Priscription();

                        users.Uhidautoid = Convert.ToInt32(dg["un"]);
                        users.ComUhidno = dg["uh"].ToString();
                        users.OPDOpdno = Convert.ToInt32(dg["opdnoipdno"]);
                        users.OPDBillno = Convert.ToInt32(dg["billno"]);

                        users.ComPatientName = dg["Patientname1"].ToString();
                        users.Comfathername = dg["Fathername"].ToString();
                        users.ComAdharcardno = dg["adharcard"].ToString();
                        users.ComPhoneno = dg["phno"].ToString();
                        users.OPDDoctorName = dg["dr"].ToString();
                        users.ComAddress = dg["address"].ToString();
                        users.Comsex = dg["Sex"].ToString();
                        // PatientID is the grouped rep_detailid. OPDPrescription later uses this
                        // kind of detail id as its data1 argument.
                        users.Patietnautoid = Convert.ToInt32(dg["PatientID"]);
                        users.OPDbilautoid = Convert.ToInt32(dg["id"]);
                        // The due balance is kept as text, so a NULL balance becomes an empty
                        // string instead of throwing.
                        users.OPDDue = dg["Due"].ToString();
                        l11.Add(users);
                    }

                    // The list is attached only after every row has been read, so a single bad row
                    // discards all rows.
                    chiefcmplainas.usersinfo = l11;


                }







            }
            catch
            {

            }
            return View(chiefcmplainas);
        }
        public IActionResult OPDPrescription(string data1)
        {
            // A null data1 throws here, before any query runs.
            string imgs = data1.ToString();
            string testval = "";
            string connectionstring = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection con = new SqlConnection(connectionstring);
            SqlCommand cmd = new SqlCommand();

            // Every header field starts empty, so a missing patient row prints blank cells instead
            // of failing.
            String uhidno = ""; String Patientname = ""; String datess = ""; String Mobileno = ""; String ageses = ""; String adressss = ""; 
            DataSet ds100 = new DataSet();
            try
            {

                // Reads the UHID, visit date as dd-MM-yyyy, name, phone, address and age/sex for
                // the header. Age and sex are joined in SQL, so an age of 34 and sex M gives
                // "34/M".
                testval = "select t.goudno,FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',t1.Patientname,t1.phno,t1.address,CONCAT(t1.patinetage,'/',t1.sex) as 'age' from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@id";
                if (con.State == ConnectionState.Closed) { con.Open(); }
                cmd = new SqlCommand(testval, con);
                cmd.Parameters.AddWithValue("@id", imgs);
                SqlDataAdapter adpto = new SqlDataAdapter(cmd);
                // The connection is already open, so Fill leaves it open after filling.
                adpto.Fill(ds100);

                if (ds100 != null)
                {
                    // Only the first row is used. With no rows, all header fields stay empty.
                    if (ds100.Tables[0].Rows.Count != 0)
                    {
                        uhidno = ds100.Tables[0].Rows[0]["goudno"].ToString();
                        Patientname = ds100.Tables[0].Rows[0]["Patientname"].ToString();
                        datess = ds100.Tables[0].Rows[0]["dated"].ToString();
                        Mobileno = ds100.Tables[0].Rows[0]["phno"].ToString();
                        ageses = ds100.Tables[0].Rows[0]["age"].ToString();
                        adressss = ds100.Tables[0].Rows[0]["address"].ToString();
                    }
                }
            }
            catch
            {

            }

            String a1new = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            String doctornamess = ""; String doctorqualificationess = ""; String doctoregistrationess = "";
            DataSet ds300 = new DataSet();
            try
            {

                // Finds the treating doctor through the treatment detail's doctorid matched to
                // tblteacherreg.RegNO. Only the first match feeds the signature block at the end.
                testval = "select t1.Name,t1.Eduquali,t1.Registrationno from tblreceptiontreatmentdetails t inner join tblteacherreg t1 on (t.doctorid=t1.RegNO) where t.Recptid=@id";
                if (con.State == ConnectionState.Closed) { con.Open(); }
                cmd = new SqlCommand(testval, con);
                cmd.Parameters.AddWithValue("@id", imgs);
                SqlDataAdapter adpto = new SqlDataAdapter(cmd);
                adpto.Fill(ds300);

                if (ds300 != null)
                {
                    if (ds300.Tables[0].Rows.Count != 0)
                    {
                        doctornamess = ds300.Tables[0].Rows[0]["Name"].ToString();
                        doctorqualificationess = ds300.Tables[0].Rows[0]["Eduquali"].ToString();
                        doctoregistrationess = ds300.Tables[0].Rows[0]["Registrationno"].ToString();
                    }
                }
            }
            catch { }



            // Unlike the two lookups above, this query is outside any try. A database error here
            // ends the request with an exception, and no PDF is produced.
            DataSet ds1100 = new DataSet();
            testval = "select Patientname,Status1,Format(Currenttime,'yyyy-MM-dd') as 'dateddd' from tblopdtable where Patientid=@id";
            if (con.State == ConnectionState.Closed) { con.Open(); }
            cmd = new SqlCommand(testval, con);
            cmd.Parameters.AddWithValue("@id", imgs);
            SqlDataAdapter efg = new SqlDataAdapter(cmd);
            efg.Fill(ds1100);

            if (ds1100 != null)
            {
                if (ds1100.Tables[0].Rows.Count != 0)
                {
                    // Every later section query filters on @date. Taking the visit date from
                    // tblopdtable lets a prescription printed on a later day still find that
                    // visit's records.
                    a1new = ds1100.Tables[0].Rows[0]["dateddd"].ToString();
                }
            }

            String html = "";
            // From here the HTML is built by string concatenation, and the closing tags for the
            // outer table, form and body are appended only at the end.
            html = "<html xmlns='http://www.w3.org/1999/xhtml'><head id='Head1' runat='server'>    <title>Untitled Page</title>";
            html += "<link rel='stylesheet' href='Stylesheets/bootstrap.min.css'></link>";
            html += "<style type='text/css'> .normal   { font-variant: normal;  font-family:Arial; font-size: 12px; font-weight: normal; } .normal1 { font-variant: normal; font-family:Arial;  font-size: 15px; font-weight: bold;                } </style>";
            html += "</head>";
            html += "<body> <form id='form1' runat='server'>    <div>        <div class='container-fluid'>";
            html += "<div class='bluediv'>";
            html += "<table style='width:100%; margin-left: 3%'> <thead>";
            html += "<tr> <td id='commp'> <table id='print_heading'>";
            html += "<tbody> <tr> <td width='25%' id='COmpany1'>";
            // The image source is an absolute file-system path under the web root, not a URL, so
            // the PDF generator has to be able to read local files for the logo to appear.
            var webrootpath = _webHostEnvironment.WebRootPath;
            var path = Path.Combine(webrootpath, "mainimage1", "logoc.png");
            html = html + "<img src='" + path + "' style='width:120px;height:120px;margin-top:10px;'></img>";
            html += "</td>";
            html += "<td colspan='2' id='COmpany2'>";
            // The company-name area is filled with non-breaking spaces only, so it takes up space
            // in the layout but shows no text.
            html += "<table> <tbody> <tr id='company_name'> <td><font face='Arial' size='5'>&nbsp;</font></td> </tr>";
            html += "<tr><td colspan='2'>&nbsp;</td></tr>";
            html += "<tr><td> &nbsp; </td></tr>";
            html += "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
            html += "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
            html += "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
            html += " </tbody> </table>";
            html += "</td></tr> <tr><td colspan='3' style='text-align:right;padding:3px;'></td></tr> </tbody></table></td></tr>";
            // Patient values are HTML-encoded, so characters such as < or & in stored names or
            // addresses show literally instead of breaking the markup.
            html= html+ " <tr><td colspan='3'><table style='width:100%;' border='0'><tbody><tr><td style='text-align:center;padding:6px;' colspan='4' ><span> OPD Priscription</span></td></tr> <tr> <td style='width:16%' class='normal1'>UHID:</td><td style='text-align:left; width:40%'  class='normal'>" + WebUtility.HtmlEncode(uhidno) + "</td> <td style='width:18%'  class='normal1'>Date:</td><td style='text-align:left; width:28%' class='normal'> " + WebUtility.HtmlEncode(datess) + "</td></tr><tr> <td style='width:16%' class='normal1'>Patient Name:</td><td style='text-align:left; width:40%' class='normal'>" + WebUtility.HtmlEncode(Patientname) + "</td><td style='width:18%' class='normal1'>Contact No:</td><td style='text-align:left; width:28%' class='normal'> " + WebUtility.HtmlEncode(Mobileno) + "</td></tr><tr> <td style='width:16%' class='normal1'>Address:</td><td style='text-align:left; width:40%' class='normal'>" + WebUtility.HtmlEncode(adressss) + "</td><td style='width:18%' class='normal1'>Age:</td><td style='text-align:left; width:28%' class='normal'> " + WebUtility.HtmlEncode(ageses) + "</td></tr><tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr> </tbody></table></td></tr>";
            DataSet ds11 = new DataSet();
            try
            {

                // Lists the section headings in status1 order. Head is matched against fixed names
                // in the loop below, and Status3 is the caption printed above each section.
                // Editing these rows changes which sections print and in what order.
                testval = "select HEAD,Status3 from a100opdpriscriptionopddetails where status='0' order by status1 asc";
                if (con.State == ConnectionState.Closed) { con.Open(); }
                cmd = new SqlCommand(testval, con);
                SqlDataAdapter sda1 = new SqlDataAdapter(cmd);
                sda1.Fill(ds11);

                if (ds11 != null)
                {
                    int totalcountofrowajainpriscriptionddd = ds11.Tables[0].Rows.Count;

                }
            }
            catch
            {

            }
            String tru = "";
            String tru1 = "";
            // If the heading query failed, ds11 holds no table and Tables[0] throws here. That
            // ends the request without a PDF.
            for (int k = 0; k < ds11.Tables[0].Rows.Count; k++)
            {
                // The wrapper table is opened once, at the first heading, whatever that heading
                // is.
                if (tru == "")
                {
                    html += "<tr> <td colspan='3'> <table style='width:100%;' border='0'><tbody>";

                    tru = "1";


                }

                String headstatus3name = "";
                try
                {
                    // The caption is encoded once per heading and reused by whichever section
                    // matches. A read failure leaves it empty, so the section then prints without
                    // a caption.
                    headstatus3name = WebUtility.HtmlEncode(ds11.Tables[0].Rows[k]["Status3"].ToString());

                }
                catch
                {

                }


                // Each Head value is compared against every section name below with exact,
                // case-sensitive equality. A heading whose text matches none of them produces no
                // output.
                if (ds11.Tables[0].Rows[k]["Head"].ToString() == "Chief Complaints")
                {
                    DataSet ds130 = new DataSet();
                    // Symptoms are limited to this visit, status 0, the chosen date and the active
                    // financial year, in entry order.
                    testval = "select t1.Symptiomname as 'Symptiomname' from tblreceptiondetails t inner join tblsymptionmaster t1 on (t.Symptomsid=t1.id)  where t.Recptid=@id and t.Stautus=0 and t.date=@date and t.FinancialYear=@session order by t.recdetailsid asc";
                    if (con.State == ConnectionState.Closed) { con.Open(); }
                    cmd = new SqlCommand(testval, con);
                    cmd.Parameters.AddWithValue("@id", imgs);
                    cmd.Parameters.AddWithValue("@date", a1new);
                    // Concatenating with "" turns a null Global.Activesession into an empty
                    // string, so the parameter is never null.
                    cmd.Parameters.AddWithValue("@session", "" + Global.Activesession);
                    SqlDataAdapter sda30 = new SqlDataAdapter(cmd);
                    sda30.Fill(ds130);
                    if (ds130 != null)
                    {
                        if (ds130.Tables[0].Rows.Count != 0)
                        {
                            string chiefcomplain = "";
                            // The names are joined with " - " as they are read. For symptoms
                            // fever, cough and cold the text becomes "fever - cough - cold".
                            for (int i = 0; i < ds130.Tables[0].Rows.Count; i++)
                            {
                                string test = WebUtility.HtmlEncode(ds130.Tables[0].Rows[i]["Symptiomname"].ToString());

                                if (i == 0)
                                {
                                    chiefcomplain = chiefcomplain + test;
                                }
                                else
                                {
                                    chiefcomplain = chiefcomplain + " - " + test;
                                }

                                // The caption row and the joined text are written once, after the
                                // last row, and only when the joined text is not empty.
                                if (i == ds130.Tables[0].Rows.Count - 1)
                                {
                                    if (chiefcomplain != "")
                                    {


                                        html = html + " <tr><td colspan='4'  class='normal1'>" + headstatus3name + "</td></tr>";

                                        html = html + " <tr><td colspan='4' class='normal'>" + chiefcomplain + "</td></tr> ";
                                    }
                                }
                            }
                        }
                    }



                }
                // Same join-and-print pattern as Chief Complaints, reading significant-history
                // entries. Here status 0 is checked on the history master row, not on the visit
                // row.
                if (ds11.Tables[0].Rows[k]["Head"].ToString() == "Past History")
                {
                    DataSet ds130 = new DataSet();
                    // The value is aliased as Symptiomname so the reading code matches the Chief
                    // Complaints block.
                    testval = "select t2.dignosis as 'Symptiomname' from tblSignificantHistoryprocessdetailsd t join tblSignificantHistory t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@id and t2.status='0'  and t.date=@date and t.FinancialYear=@session order by t.recprovisionalsid asc";
                    if (con.State == ConnectionState.Closed) { con.Open(); }
                    cmd = new SqlCommand(testval, con);
                    cmd.Parameters.AddWithValue("@id", imgs);
                    cmd.Parameters.AddWithValue("@date", a1new);
                    cmd.Parameters.AddWithValue("@session", "" + Global.Activesession);
                    SqlDataAdapter sda30 = new SqlDataAdapter(cmd);
                    sda30.Fill(ds130);
                    if (ds130 != null)
                    {
                        if (ds130.Tables[0].Rows.Count != 0)
                        {
                            string chiefcomplain = "";
                            for (int i = 0; i < ds130.Tables[0].Rows.Count; i++)
                            {
                                string test = WebUtility.HtmlEncode(ds130.Tables[0].Rows[i]["Symptiomname"].ToString());

                                if (i == 0)
                                {
                                    chiefcomplain = chiefcomplain + test;
                                }
                                else
                                {
                                    chiefcomplain = chiefcomplain + " - " + test;
                                }

                                if (i == ds130.Tables[0].Rows.Count - 1)
                                {
                                    if (chiefcomplain != "")
                                    {
                                        html = html + " <tr><td colspan='4' class='normal1'>" + headstatus3name + "</td></tr>";
                                        html = html + " <tr><td colspan='4' class='normal'>" + chiefcomplain + "</td></tr> ";
                                    }
                                }
                            }
                        }
                    }



                }


                // Same pattern as the blocks above, reading hospitalization entries that this
                // section prints as allergy history.
                if (ds11.Tables[0].Rows[k]["Head"].ToString() == "Allergies History")
                {
                    DataSet ds130 = new DataSet();
                    testval = "select t2.dignosis as 'Symptiomname' from tblHospitalizationprocessdetailsd t join tblHospitalization t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@id  and t.Stautus=0 and t.date=@date and t.FinancialYear=@session order by t.recprovisionalsid asc";
                    if (con.State == ConnectionState.Closed) { con.Open(); }
                    cmd = new SqlCommand(testval, con);
                    cmd.Parameters.AddWithValue("@id", imgs);
                    cmd.Parameters.AddWithValue("@date", a1new);
                    cmd.Parameters.AddWithValue("@session", "" + Global.Activesession);
                    SqlDataAdapter sda30 = new SqlDataAdapter(cmd);
                    sda30.Fill(ds130);
                    if (ds130 != null)
                    {
                        if (ds130.Tables[0].Rows.Count != 0)
                        {
                            string chiefcomplain = "";
                            for (int i = 0; i < ds130.Tables[0].Rows.Count; i++)
                            {
                                string test = WebUtility.HtmlEncode(ds130.Tables[0].Rows[i]["Symptiomname"].ToString());

                                if (i == 0)
                                {
                                    chiefcomplain = chiefcomplain + test;
                                }
                                else
                                {
                                    chiefcomplain = chiefcomplain + " - " + test;
                                }

                                if (i == ds130.Tables[0].Rows.Count - 1)
                                {
                                    if (chiefcomplain != "")
                                    {
                                        html = html + " <tr><td colspan='4' class='normal1'>" + headstatus3name + "</td></tr>";
                                        html = html + " <tr><td colspan='4' class='normal'>" + chiefcomplain + "</td></tr> ";
                                    }
                                }
                            }
                        }
                    }



                }

                // Distinct diagnoses are printed one per row instead of being joined. The caption
                // appears only with the first row, so if the first diagnosis is empty, later
                // diagnoses print without a caption.
                if (ds11.Tables[0].Rows[k]["Head"].ToString() == "Diagnosis")
                {
                    DataSet ds130 = new DataSet();
                    // DISTINCT removes repeated diagnosis names. With no ORDER BY, the print order
                    // is whatever order the database returns.
                    testval = "select distinct t1.dignosis from tblreceptionprovisiondiagnosisdetails t inner join tbldiagnosisprovisional t1 on (t.provisionaldiagnosisid=t1.id) where t.Recptid=@id and t.Stautus=0 and t.date=@date and t.FinancialYear=@session";
                    if (con.State == ConnectionState.Closed) { con.Open(); }
                    cmd = new SqlCommand(testval, con);
                    cmd.Parameters.AddWithValue("@id", imgs);
                    cmd.Parameters.AddWithValue("@date", a1new);
                    cmd.Parameters.AddWithValue("@session", "" + Global.Activesession);
                    SqlDataAdapter sda30 = new SqlDataAdapter(cmd);
                    sda30.Fill(ds130);
                    if (ds130 != null)
                    {
                        if (ds130.Tables[0].Rows.Count != 0)
                        {
                            for (int i = 0; i < ds130.Tables[0].Rows.Count; i++)
                            {
                                string test = WebUtility.HtmlEncode(ds130.Tables[0].Rows[i]["dignosis"].ToString());
                                if (test != "")
                                {

                                    if (i == 0)
                                    {
                                        html = html + " <tr><td colspan='4' class='normal1'>" + headstatus3name + "</td></tr>";
                                        html = html + " <tr><td colspan='4' class='normal'>" + test + "</td></tr> ";
                                    }
                                    else
                                    {
                                        html = html + " <tr><td colspan='4' class='normal'>" + test + "</td></tr> ";
                                    }


                                }
                            }

                        }
                    }



                }

                // Each vital is built in SQL as Name-Result. A pulse row with result 72 becomes
                // "Pulse-72", and the items are joined with " - " as in the other sections.
                if (ds11.Tables[0].Rows[k]["Head"].ToString() == "Vitals")
                {
                    DataSet ds130 = new DataSet();
                    // The Result column is always the empty literal, so test1 is always empty.
                    testval = "select distinct concat(t1.Name,'-',t.Result) as 'Name','' as 'Result' from tblreceptioncheckupdetails t inner join tblcheckup t1 on (t.Checkupid=t1.Id) where t.Recptid=@id and t.Stautus=0 and t.Date=@date and t.FinancialYear=@session";
                    if (con.State == ConnectionState.Closed) { con.Open(); }
                    cmd = new SqlCommand(testval, con);
                    cmd.Parameters.AddWithValue("@id", imgs);
                    cmd.Parameters.AddWithValue("@date", a1new);
                    cmd.Parameters.AddWithValue("@session", "" + Global.Activesession);
                    SqlDataAdapter sda30 = new SqlDataAdapter(cmd);
                    sda30.Fill(ds130);
                    if (ds130 != null)
                    {
                        if (ds130.Tables[0].Rows.Count != 0)
                        {
                            string chiefcomplain = "";
                            for (int i = 0; i < ds130.Tables[0].Rows.Count; i++)
                            {
                                string test = WebUtility.HtmlEncode(ds130.Tables[0].Rows[i]["Name"].ToString());
                                string test1 = ds130.Tables[0].Rows[i]["Result"].ToString();
                                if (i == 0)
                                {
                                    chiefcomplain = chiefcomplain + test ;
                                }
                                else
                                {
                                    chiefcomplain = chiefcomplain + " - " + test;
                                }

                                if (i == ds130.Tables[0].Rows.Count - 1)
                                {
                                    // The check is on the last item alone, not on the joined text.
                                    // If the final item is empty, nothing is printed for Vitals,
                                    // even when earlier items had text.
                                    if (test != "")
                                    {



                                        html = html + " <tr><td colspan='4' class='normal1'>" + headstatus3name + "</td></tr>";
                                        html = html + " <tr><td colspan='4' class='normal'>" + chiefcomplain + "</td></tr> ";
                                    }
                                }
                            }
                        }
                    }



                }
                // Examination findings are matched on Patientid, unlike most sections, which use
                // Recptid. The same detail id is bound to both.
                if (ds11.Tables[0].Rows[k]["Head"].ToString() == "Examination")
                {
                    DataSet ds130 = new DataSet();
                    testval = "select t1.Doctorfind as 'Doctorfind' from tblopddoctorfindingdetails t inner join tbldoctorfind t1 on (t.doctorfindid=t1.id)  where t.Patientid=@id and t.status=0 and t.date=@date and t.FinancialYear=@session  order by t.id asc";
                    if (con.State == ConnectionState.Closed) { con.Open(); }
                    cmd = new SqlCommand(testval, con);
                    cmd.Parameters.AddWithValue("@id", imgs);
                    cmd.Parameters.AddWithValue("@date", a1new);
                    cmd.Parameters.AddWithValue("@session", "" + Global.Activesession);
                    SqlDataAdapter sda30 = new SqlDataAdapter(cmd);
                    sda30.Fill(ds130);
                    if (ds130 != null)
                    {
                        if (ds130.Tables[0].Rows.Count != 0)
                        {
                            string chiefcomplain = "";
                            for (int i = 0; i < ds130.Tables[0].Rows.Count; i++)
                            {
                                string test = WebUtility.HtmlEncode(ds130.Tables[0].Rows[i]["Doctorfind"].ToString());

                                if (i == 0)
                                {
                                    chiefcomplain = chiefcomplain + test;
                                }
                                else
                                {
                                    chiefcomplain = chiefcomplain + " - " + test;
                                }

                                if (i == ds130.Tables[0].Rows.Count - 1)
                                {
                                    // As with Vitals, the section prints only when the last
                                    // finding is non-empty.
                                    if (test != "")
                                    {


                                        html = html + " <tr><td colspan='4' class='normal1'>" + headstatus3name + "</td></tr>";

                                        html = html + " <tr><td colspan='4' class='normal'>" + chiefcomplain + "</td></tr> ";
                                    }
                                }
                            }
                        }
                    }



                }



                // Advice has no financial-year filter. Only the patient id and date narrow it.
                if (ds11.Tables[0].Rows[k]["Head"].ToString() == "Final Advice")
                {
                    DataSet ds130 = new DataSet();
                    testval = "select distinct t1.operationname as'advicename' from aatbladviceforpatient t inner join tbloperationname t1 on(t.advicename=t1.id) where t.patientid=@id and t.Date1=@date ";
                    if (con.State == ConnectionState.Closed) { con.Open(); }
                    cmd = new SqlCommand(testval, con);
                    cmd.Parameters.AddWithValue("@id", imgs);
                    cmd.Parameters.AddWithValue("@date", a1new);
                    SqlDataAdapter sda30 = new SqlDataAdapter(cmd);
                    sda30.Fill(ds130);
                    if (ds130 != null)
                    {
                        if (ds130.Tables[0].Rows.Count != 0)
                        {
                            for (int i = 0; i < ds130.Tables[0].Rows.Count; i++)
                            {
                                string test = WebUtility.HtmlEncode(ds130.Tables[0].Rows[i]["advicename"].ToString());

                                if (test != "")
                                {
                                    // The first advice gets the caption and the normal style.
                                    // Every later one is written in a colspan 3 cell with Times
                                    // New Roman at font size 10.
                                    if (i == 0)
                                    {
                                        html = html + " <tr><td colspan='4' class='normal1'>" + headstatus3name + "</td></tr>";
                                        html = html + " <tr><td colspan='4' class='normal'>" + test + "</td></tr> ";
                                    }
                                    else
                                    {
                                        html = html + " <tr><td colspan='3'><font face='Times New Roman' size='10'>" + test + "</font></td></tr> ";
                                    }


                                }
                            }
                        }
                    }

                }



                // Medication is not filtered by date, so it lists every medicine stored for this
                // visit id in the active financial year, in entry order.
                if (ds11.Tables[0].Rows[k]["Head"].ToString() == "Medication")
                {

                    DataSet ds130 = new DataSet();
                    // For each medicine the query returns its name, its dosage label as Nooftimes,
                    // a way-of-use name that is blanked when the dosage is None, and the days from
                    // field3. The mm column, a computed M/A/E/N schedule, is not placed in the
                    // HTML.
                    testval = "select t1.id, t1.Medicinename as 'Medicinename',t3.Dosage as 'Nooftimes',(case when t3.Dosage='None' then t.Morning else (Concat('(',t3.Dosage,') ',(case when t.Morning ='0' then '' else concat('M','-',t3.noofdosage,', ')end ),(case when t.Afternoon ='0' then '' else concat('A','-',t3.Status1,', ')end ),(case when t.Evening ='0' then '' else concat('E','-',t3.Status2,', ')end ),(case when t.Night ='0' then '' else concat('N','-',t3.Status3,', ')end )) )end )as 'mm',(case when t3.Dosage='None' then '' else t2.Feature_name end) as 'Feature_name',(case when t.field3='Regular' then'Regular' else t.field3 end) as 'No of Days',t2.Status5,t.Status3,t.Status7,t.Status6 from tblreceptionmedicineopddetails t inner join medicinemaster t1 on (t.medicineid=t1.id) inner join medicinefeature_master t2 on (t.wayofuse=t2.Feature_Id) inner join tbldosage t3  on(t.Disageid=t3.Id ) where t.Recptid=@id and t.FinancialYear=@session order by t.recmedicineopdsid asc";
                    if (con.State == ConnectionState.Closed) { con.Open(); }
                    cmd = new SqlCommand(testval, con);
                    cmd.Parameters.AddWithValue("@id", imgs);
                    cmd.Parameters.AddWithValue("@session", "" + Global.Activesession);
                    SqlDataAdapter sda30 = new SqlDataAdapter(cmd);
                    sda30.Fill(ds130);
                    if (ds130 != null)
                    {

                        if (ds130.Tables[0].Rows.Count != 0)
                        {

                            // The flag is set as soon as any medicine row exists, even if every
                            // name later turns out empty and no row is written.
                            tru1 = "1";
                            string chiefcomplain1 = "";
                            // The counter goes up only for rows that are written, so numbering
                            // stays continuous: 1), 2), 3).
                            int totalcountiterationvvvv = 0;
                            for (int i = 0; i < ds130.Tables[0].Rows.Count; i++)
                            {
                                string oxicenttt = "";
                                string tru3oxbshahy = "";
                                string tru4 = "";
                                string tru5 = "";
                                tru5 = WebUtility.HtmlEncode(ds130.Tables[0].Rows[i]["Medicinename"].ToString());

                                string tru99886 = "";
                                string isadefinddd = "";
                                isadefinddd = "Dosage";

                                tru99886 = WebUtility.HtmlEncode(ds130.Tables[0].Rows[i]["Nooftimes"].ToString());

                                string tru100086 = "";
                                string isadefinddd1 = "";

                                isadefinddd1 = "Duration";
                                tru100086 = WebUtility.HtmlEncode(ds130.Tables[0].Rows[i]["No of Days"].ToString());



                                string tru100186 = "";
                                string isadefinddd2 = "";
                                isadefinddd2 = "Qty";

                                tru100186 = ds130.Tables[0].Rows[i]["Status3"].ToString();

                                string tru100286 = "";
                                string isadefinddd3 = "";

                                isadefinddd3 = "Way of Use";
                                // Apostrophes are doubled before HTML-encoding, and each one then
                                // becomes an entity. A stored "doctor's" therefore prints with two
                                // apostrophes.
                                tru100286 = WebUtility.HtmlEncode(ds130.Tables[0].Rows[i]["Feature_name"].ToString().Replace("'", "''"));



                                try
                                {
                                    oxicenttt = ds130.Tables[0].Rows[i]["Status5"].ToString();

                                }
                                catch
                                {

                                }

                                // Status6 defaults to "1" when it is empty or missing. Nothing in
                                // this loop reads it afterwards.
                                string isadeforremarksss2 = "1";
                                try
                                {
                                    isadeforremarksss2 = ds130.Tables[0].Rows[i]["Status6"].ToString();
                                    if (isadeforremarksss2 == "")
                                    {
                                        isadeforremarksss2 = "1";
                                    }
                                }
                                catch
                                {

                                }
                                string secondtableremarks = "";


                                chiefcomplain1 = "Jorvik";
                                if (tru5 != "")
                                {

                                    try
                                    {
                                        // The first row also writes the Rx title and column
                                        // headings and opens a nested table. If the first medicine
                                        // name is empty, this header block is never written, yet
                                        // later rows still are.
                                        if (i == 0)
                                        {
                                            totalcountiterationvvvv = totalcountiterationvvvv + 1;
                                            html = html + "<tr>";
                                            html = html + "<td colspan='5'><table style='width:100%; ' border='0' ><tbody><tr><td style='width:50%' colspan='4' class='normal1'>Rx</td></tr>";

                                            html = html + "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                                            // Column headings come from the fixed labels assigned
                                            // above: Dosage, Way of Use and Duration.
                                            html = html + "<tr><td style='width:60%' class='normal1' colspan='2'>Medicine</td><td style='width:5%' class='normal1'>" + isadefinddd + "</td><td style='width:20%' class='normal1'>" + isadefinddd3 + "</td><td style='width:10%' class='normal1'>" + isadefinddd1 + "</td></tr>";


                                            html = html + "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                                            html = html + "<tr><td style='width:60%' class='normal' colspan='2'>" + totalcountiterationvvvv.ToString() + ") " + tru5 + "</td><td style='width:5%' class='normal'>" + tru99886 + "</td><td style='width:20%' class='normal'>" + tru100286 + "</td><td style='width:10%' class='normal'>" + tru100086 + "</td></tr>";

                                        }
                                        else
                                        {
                                            totalcountiterationvvvv = totalcountiterationvvvv + 1;
                                            html = html + "<tr><td style='width:60%' class='normal' colspan='2'>" + totalcountiterationvvvv.ToString() + ") " + tru5 + "</td><td style='width:5%' class='normal'>" + tru99886 + "</td><td style='width:20%' class='normal'>" + tru100286 + "</td><td  style='width:10%' class='normal'>" + tru100086 + "</td></tr>";

                                        }
                                    }
                                    catch
                                    {

                                    }
                                }

                            }


                        }
                    }

                    // The nested medication table is closed whenever any rows exist, matching the
                    // opening written with the first row. The separator line is added even when
                    // there are no medicines.
                    if (ds130 != null && ds130.Tables[0].Rows.Count > 0)
                    {
                        html = html + " </tbody></table> </td></tr>";
                    }
                    html = html + "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";

                }


                // The investigation caption is printed before any query, so it appears even when
                // no tests or radiology exist for this visit.
                if (ds11.Tables[0].Rows[k]["Head"].ToString() == "Investigation")
                {

                    html = html + " <tr><td colspan='3'><font face='Times New Roman' size='10'><b>" + headstatus3name + "</b></font></td></tr>";
                    DataSet ds130 = new DataSet();
                    // Each test prints as Status6-Test_name. The group name is read but not
                    // printed. Distinct values are joined with " - " and written as one line.
                    testval = "select distinct concat(t3.Status6,'-',t3.Test_name)  as 'FeatureName',t4.Groupname from tblreceptiontestopddetails t inner join test_master t3 on (t.testid=t3.Test_Id) inner join tblgroup t4 on(t3.groupid=t4.Id) where t.Recptid=@id and t.Stautus=0 and t.Date=@date and t.FinancialYear=@session";
                    if (con.State == ConnectionState.Closed) { con.Open(); }
                    cmd = new SqlCommand(testval, con);
                    cmd.Parameters.AddWithValue("@id", imgs);
                    cmd.Parameters.AddWithValue("@date", a1new);
                    cmd.Parameters.AddWithValue("@session", "" + Global.Activesession);
                    SqlDataAdapter sda30 = new SqlDataAdapter(cmd);
                    sda30.Fill(ds130);
                    if (ds130 != null)
                    {
                        if (ds130.Tables[0].Rows.Count != 0)
                        {
                            string chiefcomplain = "";
                            for (int i = 0; i < ds130.Tables[0].Rows.Count; i++)
                            {
                                string test = WebUtility.HtmlEncode(ds130.Tables[0].Rows[i]["FeatureName"].ToString());
                                string test1 = ds130.Tables[0].Rows[i]["Groupname"].ToString();
                                if (i == 0)
                                {
                                    chiefcomplain = chiefcomplain + test;
                                }
                                else
                                {
                                    chiefcomplain = chiefcomplain + " - " + test ;
                                }

                                if (i == ds130.Tables[0].Rows.Count - 1)
                                {
                                    if (chiefcomplain != "")
                                    {
                                        // Both branches write the same row. The line is written
                                        // once, after the last test.
                                        if (i == 0)
                                        {

                                            html = html + " <tr><td colspan='4' class='normal'>" + chiefcomplain + "</td></tr> ";
                                        }
                                        else
                                        {

                                            html = html + " <tr><td colspan='4' class='normal'>" + chiefcomplain + "</td></tr> ";
                                        }
                                    }
                                }
                            }
                        }
                    }
                    DataSet ds130r = new DataSet();
                    // Radiology items for the same patient and date are joined into a second line
                    // under the same caption.
                    testval = "select distinct (t1.Radiology)  as 'Radiology' from tblopdrediologytable t inner join tblradiologymaster t1 on (t.RadilogyMasterid=t1.Id) inner join tblradiologytypemaster t2 on(t1.Status1=t2.id )  where t.Patientid=@id and t.Date=@date and t.FinancialYear=@session";
                    if (con.State == ConnectionState.Closed) { con.Open(); }
                    cmd = new SqlCommand(testval, con);
                    cmd.Parameters.AddWithValue("@id", imgs);
                    cmd.Parameters.AddWithValue("@date", a1new);
                    cmd.Parameters.AddWithValue("@session", "" + Global.Activesession);
                    SqlDataAdapter sda30r = new SqlDataAdapter(cmd);
                    sda30r.Fill(ds130r);
                    if (ds130r != null)
                    {
                        if (ds130r.Tables[0].Rows.Count != 0)
                        {
                            string chiefcomplainr = "";
                            for (int i = 0; i < ds130r.Tables[0].Rows.Count; i++)
                            {
                                string tests = WebUtility.HtmlEncode(ds130r.Tables[0].Rows[i]["Radiology"].ToString());
                                if (i == 0)
                                {
                                    chiefcomplainr = chiefcomplainr + tests ;
                                }
                                else
                                {
                                    chiefcomplainr = chiefcomplainr + " - " + tests ;
                                }

                                if (i == ds130r.Tables[0].Rows.Count - 1)
                                {
                                    if (chiefcomplainr != "")
                                    {
                                        if (i == 0)
                                        {

                                            html = html + " <tr><td colspan='4' class='normal'>" + chiefcomplainr + "</td></tr> ";
                                        }
                                        else
                                        {
                                            html = html + " <tr><td colspan='4' class='normal'>" + chiefcomplainr + "</td></tr> ";
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                

                // Preventive items come from medicinelimit_master through the food findings table,
                // with no financial-year filter. They are joined with " - " under the section
                // caption.
                if (ds11.Tables[0].Rows[k]["Head"].ToString() == "Preventive Strategies")
                {
                    DataSet ds130 = new DataSet();
                    testval = "select distinct (t1.Doctorfind) as 'Doctorfind',t1.Font from tblopddoctorfindingdetailsfood t inner join medicinelimit_master t1 on (t.doctorfindid=t1.id) where t.Patientid=@id and t.date=@date";
                    if (con.State == ConnectionState.Closed) { con.Open(); }
                    cmd = new SqlCommand(testval, con);
                    cmd.Parameters.AddWithValue("@id", imgs);
                    cmd.Parameters.AddWithValue("@date", a1new);
                    SqlDataAdapter sda30 = new SqlDataAdapter(cmd);
                    sda30.Fill(ds130);

                    if (ds130 != null)
                    {


                        if (ds130.Tables[0].Rows.Count != 0)
                        {
                            string chiefcomplain = "";
                            for (int i = 0; i < ds130.Tables[0].Rows.Count; i++)
                            {

                                // As in the medication block, apostrophes are doubled before
                                // encoding, so each one prints twice.
                                string preventivestructeisruploading = WebUtility.HtmlEncode(ds130.Tables[0].Rows[i]["Doctorfind"].ToString().Replace("'", "''"));
                                string headstatuspreventiveandvaccination = "";
                                try
                                {
                                    headstatuspreventiveandvaccination = ds130.Tables[0].Rows[i]["Font"].ToString();

                                }
                                catch
                                {

                                }




                                if (i == 0)
                                {
                                    chiefcomplain = chiefcomplain + preventivestructeisruploading;
                                }
                                else
                                {
                                    chiefcomplain = chiefcomplain + " - " + preventivestructeisruploading;
                                }

                                if (i == ds130.Tables[0].Rows.Count - 1)
                                {
                                    if (chiefcomplain != "")
                                    {

                                        html = html + " <tr><td colspan='4' class='normal1'>" + headstatus3name + "</td></tr>";

                                        html = html + " <tr><td colspan='4' class='normal'>" + chiefcomplain + "</td></tr> ";
                                    }
                                }


                            }
                        }
                    }


                }
                // Only vaccination rows with Status2 = '1' are listed. Each one shows the vaccine
                // name and a date in d-M-yyyy form, joined with " - ".
                if (ds11.Tables[0].Rows[k]["Head"].ToString() == "Vaccination")
                {
                    DataSet ds130 = new DataSet();
                    testval = "select distinct concat( t1.vaccination,' - ',Format(t.Status7,'d-M-yyyy')) as 'Doctorfind','' as 'Font',t.Status2 from tblopddoctorfindingdetailsfoodvaccination t inner join tblvaccinationmaster t1 on (t.doctorfindid=t1.Id)  where t.Patientid=@id and t.date=@date and t.Status2='1'";
                    if (con.State == ConnectionState.Closed) { con.Open(); }
                    cmd = new SqlCommand(testval, con);
                    cmd.Parameters.AddWithValue("@id", imgs);
                    cmd.Parameters.AddWithValue("@date", a1new);
                    SqlDataAdapter sda30 = new SqlDataAdapter(cmd);
                    sda30.Fill(ds130);

                    if (ds130 != null)
                    {


                        if (ds130.Tables[0].Rows.Count != 0)
                        {
                            string chiefcomplain = "";
                            for (int i = 0; i < ds130.Tables[0].Rows.Count; i++)
                            {
                                // The whole row is guarded, so an error in one row skips that
                                // row's text but keeps the loop going.
                                try
                                {
                                    string preventivestructeisruploading = WebUtility.HtmlEncode(ds130.Tables[0].Rows[i]["Doctorfind"].ToString());
                                    string headstatuspreventiveandvaccination = "";
                                    try
                                    {
                                        headstatuspreventiveandvaccination = ds130.Tables[0].Rows[i]["Font"].ToString();

                                    }
                                    catch
                                    {

                                    }

                                    string statuslessthan2days = "";
                                    try
                                    {
                                        // Status7 is not a selected column, so this indexer
                                        // throws. The catch leaves the value empty.
                                        statuslessthan2days = ds130.Tables[0].Rows[i]["Status7"].ToString();

                                    }
                                    catch
                                    {

                                    }
                                    string istes5 = "0";
                                    try
                                    {
                                        istes5 = ds130.Tables[0].Rows[i]["Status2"].ToString();
                                        if (istes5 == "")
                                        {
                                            istes5 = "0";
                                        }
                                    }
                                    catch
                                    {

                                    }




                                    if (i == 0)
                                    {
                                        chiefcomplain = chiefcomplain + preventivestructeisruploading;
                                    }
                                    else
                                    {
                                        chiefcomplain = chiefcomplain + " - " + preventivestructeisruploading ;
                                    }

                                    if (i == ds130.Tables[0].Rows.Count - 1)
                                    {
                                        if (chiefcomplain != "")
                                        {

                                            html = html + " <tr><td colspan='4'  class='normal1'>" + headstatus3name + "</td></tr>";

                                            html = html + " <tr><td colspan='4' class='normal'>" + chiefcomplain + "</td></tr> ";
                                        }
                                    }
                                }

                                catch
                                {

                                }

                            }
                        }
                    }


                }

            }
            //for printing next app date for patient
            try
            {
                DataSet ds130s = new DataSet();
                // The next appointment is read from the SMS table. Only the first row is printed,
                // as a d-M-yyyy date followed by the weekday name.
                testval = "select concat(Format(date1,'d-M-yyyy'),' - ',Format(date1,'dddd')) as 'DAtes', Format(date1,'yyyy-M-d') as 'Dates1' from zzzzzzzzzsendopdsms where patientid=@id";
                if (con.State == ConnectionState.Closed) { con.Open(); }
                cmd = new SqlCommand(testval, con);
                cmd.Parameters.AddWithValue("@id", imgs);
                SqlDataAdapter sda30s = new SqlDataAdapter(cmd);
                sda30s.Fill(ds130s);

                if (ds130s != null)
                {
                    if (ds130s.Tables[0].Rows.Count != 0)
                    {


                        // The date text is not HTML-encoded, unlike the other stored values. It
                        // comes from a SQL FORMAT call, not from free text.
                        string szsx = "Next Appointment Date : " + ds130s.Tables[0].Rows[0]["DAtes"].ToString();




                        html = html + " <tr><td colspan='3' class='normal1'>" + szsx + "</td></tr>";


                    }
                }
            }

            catch
            {

            }

            //add reffred by dr name start
            try
            {
                if (ds1100 != null)
                {
                    if (ds1100.Tables[0].Rows.Count != 0)
                    {
                        // A "Refer To" line is printed unless the OPD row's Patientname is Self,
                        // SELF, "." or empty. The comparison is case-sensitive, so "self" would
                        // still print as a referral.
                        if (ds1100.Tables[0].Rows[0]["Patientname"].ToString() != "Self" && ds1100.Tables[0].Rows[0]["Patientname"].ToString() != "." && ds1100.Tables[0].Rows[0]["Patientname"].ToString() != "" && ds1100.Tables[0].Rows[0]["Patientname"].ToString() != "SELF")
                        {
                            string yyui = "Refer To    " + WebUtility.HtmlEncode(ds1100.Tables[0].Rows[0]["Patientname"].ToString());




                            html = html + " <tr><td colspan='3' class='normal1'>" + yyui + "</td></tr>";
                        }
                    }
                }
            }
            catch
            {
            }
            // The wrapper opened at the first heading is closed here only when medication rows
            // were also found. Otherwise its rows run straight into the tags that follow.
            if (tru1 == "1" && tru == "1")
            {
                html = html + "</tbody></table></td></tr>";
            }

            html = html + "  <tr> <td colspan='3'><table style='width:100%;' border='0'><tbody> ";
            html = html + "<tr> <td style='text-align:right; ' colspan='3'><b>&nbsp;</b></td></tr>";

            html = html + "<tr> <td style='text-align:right; width:80%'  class='normal1'>" + WebUtility.HtmlEncode(doctornamess) + "</td><td width:10%>&nbsp;</td><td width:10%></td></tr><tr> <td style='text-align:right; width:80%' class='normal'>" + WebUtility.HtmlEncode(doctorqualificationess) + "</td><td width:10%>&nbsp;</td><td width:10%>&nbsp;</td></tr><tr> <td style='text-align:right; width:80%' class='normal'>" + WebUtility.HtmlEncode(doctoregistrationess) + "</td><td width:10%>&nbsp;</td><td width:10%>&nbsp;</td></tr> </tbody> </table></td></tr>";

            //barcode plave
            var webrootpaths = _webHostEnvironment.WebRootPath;
            // Like the logo, the barcode is referenced by its file-system path under the web root.
            var paths = Path.Combine(webrootpaths, "newlogo", "Barcode.jpg");
            html = html + "  <tr> <td colspan='3'> <table style='width:100%;' border='0'><tbody> <tr> <td> <div align='center'>  <img src='" + paths + "'  alt='Paris' width='150px' height='150px' /></div> </td> </tr> </tbody></table></td></tr>";
            //barcode plave end
            html = html + " </thead></table>  </div></div>    </div>    </form></body></html>";

            // The HTML is handed to the PDF library together with a file name. Only the Bytes of
            // the result are used.
            PdfResult pdfResult = ValnelorPDF.GeneratePdf(html, "OPDPriscription.pdf", null);


            // Passing a download name makes ASP.NET Core send an attachment Content-Disposition,
            // so browsers save the file as OPDPriscription.pdf.
            return File(pdfResult.Bytes, "application/pdf", "OPDPriscription.pdf");
        }
        /// <summary>
        /// Runs the same patient, doctor and visit-date lookups as OPDPrescription. It then returns
        /// the view without a model, so none of the values it reads reach the page.
        /// </summary>
        public IActionResult OPDPriscriptionreportnewreport(string data1)
        {
            string imgs = data1.ToString();
            string testval = "";
            string connectionstring = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection con = new SqlConnection(connectionstring);
            SqlCommand cmd = new SqlCommand();

            String uhidno = ""; String Patientname = ""; String datess = ""; String Mobileno = ""; String ageses = ""; String adressss = "";
            DataSet ds100 = new DataSet();
            try
            {

                testval = "select t.goudno,FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',t1.Patientname,t1.phno,t1.address,CONCAT(t1.patinetage,'/',t1.sex) as 'age' from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@id";
                if (con.State == ConnectionState.Closed) { con.Open(); }
                cmd = new SqlCommand(testval, con);
                cmd.Parameters.AddWithValue("@id", imgs);
                SqlDataAdapter adpto = new SqlDataAdapter(cmd);
                adpto.Fill(ds100);

                if (ds100 != null)
                {
                    if (ds100.Tables[0].Rows.Count != 0)
                    {
                        uhidno = ds100.Tables[0].Rows[0]["goudno"].ToString();
                        Patientname = ds100.Tables[0].Rows[0]["Patientname"].ToString();
                        datess = ds100.Tables[0].Rows[0]["dated"].ToString();
                        Mobileno = ds100.Tables[0].Rows[0]["phno"].ToString();
                        ageses = ds100.Tables[0].Rows[0]["age"].ToString();
                        adressss = ds100.Tables[0].Rows[0]["address"].ToString();
                    }
                }
            }
            catch
            {

            }

            String a1new = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            String doctornamess = ""; String doctorqualificationess = ""; String doctoregistrationess = "";
            DataSet ds300 = new DataSet();
            try
            {

                testval = "select t1.Name,t1.Eduquali,t1.Registrationno from tblreceptiontreatmentdetails t inner join tblteacherreg t1 on (t.doctorid=t1.RegNO) where t.Recptid=@id";
                if (con.State == ConnectionState.Closed) { con.Open(); }
                cmd = new SqlCommand(testval, con);
                cmd.Parameters.AddWithValue("@id", imgs);
                SqlDataAdapter adpto = new SqlDataAdapter(cmd);
                adpto.Fill(ds300);

                if (ds300 != null)
                {
                    if (ds300.Tables[0].Rows.Count != 0)
                    {
                        doctornamess = ds300.Tables[0].Rows[0]["Name"].ToString();
                        doctorqualificationess = ds300.Tables[0].Rows[0]["Eduquali"].ToString();
                        doctoregistrationess = ds300.Tables[0].Rows[0]["Registrationno"].ToString();
                    }
                }
            }
            catch { }

            // As in OPDPrescription, this query is outside a try, so a database error ends the
            // request with an exception.
            DataSet ds1100 = new DataSet();
            testval = "select Patientname,Status1,Format(Currenttime,'yyyy-MM-dd') as 'dateddd' from tblopdtable where Patientid=@id";
            if (con.State == ConnectionState.Closed) { con.Open(); }
            cmd = new SqlCommand(testval, con);
            cmd.Parameters.AddWithValue("@id", imgs);
            SqlDataAdapter efg = new SqlDataAdapter(cmd);
            efg.Fill(ds1100);

            if (ds1100 != null)
            {
                if (ds1100.Tables[0].Rows.Count != 0)
                {
                    a1new = ds1100.Tables[0].Rows[0]["dateddd"].ToString();
                }
            }
            // The view gets no model. Any data it shows has to come from elsewhere.
            return View();
        }
        /// <summary>
        /// Returns its view. The data1 argument is not read.
        /// </summary>
        public IActionResult IndexProcess(string data1)
        {
            return View();

        }

        /// <summary>
        /// Fetches the callback payload once. If it carries a consent notification, the method
        /// acknowledges the consent and then waits for the data request. It answers with plain
        /// text: "Ready Record For Upload", "", "Consent Not Receive Generated", or the
        /// acknowledgement result. The name and email arguments are not read.
        /// </summary>
        [HttpPost]
        public IActionResult LinkContextenct(string name, string email)
        {


            String responsedata = "";
            String finalresultasy = "";

            string strResult88 = "";
            
            try
            {
                // WebClient.DownloadString does a blocking GET. Network failures and non-success
                // statuses throw, and the catch replaces the payload with a sentinel text that the
                // JSON parse below then rejects.
                WebClient objwebclient = new WebClient();
                String finalurlvalue = Global.callbackurlstatic.ToString();
                strResult88 = objwebclient.DownloadString(finalurlvalue);
            }
            catch
            {
                strResult88 = "Consent Not Receive Generated";
            }



            try
            {
                // A payload without requestId makes ToString throw on null. The catch skips the
                // notification handling, so the reply becomes "Consent Not Receive Generated".
                JObject jsonResp766 = JObject.Parse(strResult88); string validaateemail9390 = jsonResp766["requestId"].ToString();
                Global.receivephrbundaleconsentrequestid = validaateemail9390;
                // The substring test looks for "notification" anywhere in the raw text. The fields
                // below are then read with null-conditional access, so missing parts give null
                // instead of throwing.
                if (strResult88.Contains("notification"))
                {
                    JObject jsonResp7 = JObject.Parse(strResult88);
                    string confunecconsentid = jsonResp7["notification"]?["consentId"]?.ToString();

                    Global.receivephrbundaleReceivnrequesrtmasteid = confunecconsentid;
                    JToken careContexts = jsonResp766["notification"]?["consentDetail"]?["careContexts"] as JToken;
                    if (careContexts != null)
                    {
                        // Each care context overwrites the stored reference, so only the last one
                        // is kept. With references A and B, Global ends up holding B.
                        foreach (JToken careContext in careContexts)
                        {
                            string careContextReference = careContext["careContextReference"].ToString();
                            Global.receivephrbundalereceiveconsentrefrencedetisld = careContextReference;
                        }
                    }
                
                    
                    // The payload is replaced with a marker string so the next if can tell that a
                    // notification was processed.
                    strResult88 = "Consent Receive Generated";
                }




            }
            catch
            {

            }

            if (strResult88 == "Consent Receive Generated")
            {

                // Task.Run followed by Wait blocks this request thread until the post finishes.
                // The called method turns its own exceptions into "Error: ..." text, so those come
                // back as results instead of being thrown.
                Task<string> resultTask = Task.Run<string>(async () => await SendHttpRequestAsyncLinkContextenct(Global.receivephrbundaleconsentrequestid, Global.receivephrbundaleReceivnrequesrtmasteid, Global.receivephrbundalereceiveconsentrefrencedetisld));
                resultTask.Wait();
                finalresultasy = resultTask.Result;

                // The called method returns a status name or error text, not a response body. So
                // this branch runs only if that text happens to contain txnId.
                if (finalresultasy.Contains("txnId"))
                {
                    JObject jsonResp70d = JObject.Parse(finalresultasy);
                    string tksnidntresponce = jsonResp70d["txnId"].ToString();
                    HttpContext.Session.SetString("oldtxtidSessionmastername", tksnidntresponce);
                    responsedata = jsonResp70d["message"].ToString();
                    linktokenvaluesfocontextsession = "";
                }

                // When no txnId was found, the raw result becomes the reply. A 202 from the
                // gateway therefore yields "Accepted".
                if (responsedata.ToString() == "") { responsedata = finalresultasy.ToString(); }

            }
            else
            {
                responsedata = "Consent Not Receive Generated";
            }





            // "Accepted" is the exact text produced by HttpStatusCode.Accepted.ToString() in
            // SendHttpRequestAsyncLinkContextenct.
            if (responsedata.ToString() == "Accepted")
            {
                // Blocks while it polls the callback for the data request. The result comes back
                // only through Global.checkglobalstatusdoneornot.
                LinkContextenctrecevierecorddd();

                // The flag is set to "Yes" but never reset in the code here. A "Yes" left over
                // from an earlier call also reports ready when this call's polling found nothing.
                if (Global.checkglobalstatusdoneornot == "Yes")
                {
                    responsedata = "Ready Record For Upload";
                }
                else
                {
                    responsedata = "";
                }


            }



            return Content(responsedata.ToString());


        }
        /// <summary>
        /// Gets a token, then posts a consent acknowledgement with status ok, the consent id and
        /// the originating request id. It returns "Accepted" on HTTP 202, an empty string on any
        /// other status, and "Error: " plus the message on an exception inside the try.
        /// </summary>
        private async Task<String> SendHttpRequestAsyncLinkContextenct(string requestiddd, string consendtidid, string carecontenxtesdd)
        {

            string responcontddd = "";

            //get token start;


            Task<string> resultTask12 = Task.Run<string>(async () => await GetAccessAsync());
            resultTask12.Wait();
            String finalresultasy12 = resultTask12.Result;


            // Only a reply containing accessToken is parsed. This token step is outside the try,
            // so a reply with accessToken but no expiresIn throws here, and the caller's Wait
            // rethrows it wrapped in an AggregateException.
            if (finalresultasy12.Contains("accessToken"))
            {
                JObject jsonResp12 = JObject.Parse(finalresultasy12); string sessiontoknename = jsonResp12["accessToken"].ToString();
                // The new token goes into Global so that later requests can use it. If the token
                // call fails, whatever token Global already holds is used instead.
                Global.Sessionmastername = sessiontoknename;
                Sessiontokevalues = sessiontoknename;
                string validtymintues = jsonResp12["expiresIn"].ToString();


            }

            //get token end;


            try
            {


                if (Global.Sessionmastername != "")
                {
                    Sessiontokevalues = Global.Sessionmastername;
                    //apicall
                    Dictionary<string, string> dictResp = new Dictionary<string, string>();
                    string apiuu = Global.receiveconsentapiworkglobal;
                    using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
                    {
                        string jsonData1 = JsonConvert.SerializeObject(new
                        {
                            consent = new
                            {
                                status = "ok",
                                consentId = consendtidid,

                            },
                            resp = new
                            {
                                requestId = requestiddd
                            }
                        });
                        // Each post carries the X-CM-ID from Global, a fresh GUID as REQUEST-ID,
                        // and a UTC timestamp with milliseconds and a literal Z.
                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));

                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);


                        var data = new StringContent(jsonData1, Encoding.UTF8, "application/json");

                        // ServicePointManager.SecurityProtocol is a process-wide static setting,
                        // so this assignment affects every connection in the process, not just
                        // this client.
                        System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        var responses = await client.PostAsync(apiuu, data); //POST
                        // Only 202 counts as success. The body is read and then replaced by the
                        // status name, so the method returns "Accepted" and never the body.
                        if (responses.StatusCode == HttpStatusCode.Accepted)
                        {
                            responcontddd = await responses.Content.ReadAsStringAsync();
                            responcontddd = responses.StatusCode.ToString();
                        }
                        else
                        {
                            // On other statuses the code and reason go into a local dictionary,
                            // and the method returns an empty string.
                            dictResp.Add("Error Code:", responses.StatusCode.ToString());
                            dictResp.Add("Erro: ", responses.ReasonPhrase);
                        }
                    }



                    //apicall
                }

            }
            catch (Exception ar)
            {
                return "Error: " + ar.Message;
            }




            return responcontddd;
        }
        /// <summary>
        /// Polls the callback URL up to 1000 times back to back, with no delay, until a payload
        /// carries requestId, transactionId and hiRequest. It stores the data-push URL, the key
        /// nonce, the public key and the key expiry in Global, sets the ready flag, and
        /// acknowledges the request.
        /// </summary>
        public void LinkContextenctrecevierecorddd()
        {

            String responsedata = "0";
            String finalresultasy = "";
        
            string strResult88 = "";

           
            int countineert = 0;
            // If hiRequest never appears, all 1000 blocking GETs run before the method returns,
            // and the ready flag is left unchanged.
            for (int i = 0; i < 1000; i++)
            {
                try
                {
                    WebClient objwebclient = new WebClient();
                    String finalurlvalue = Global.callbackurlstatic.ToString();
                    strResult88 = objwebclient.DownloadString(finalurlvalue);
                }
                catch
                {
                    strResult88 = "Consent Not Receive Generated";
                }

                try
                {
                    string gate = "";
                    // A payload missing requestId or transactionId throws here. The empty catch
                    // then moves on to the next poll.
                    JObject jsonResp766 = JObject.Parse(strResult88); string validaateemail9390 = jsonResp766["requestId"].ToString();
                    Global.receivephrbundaleconsentrequestidsecomndmaste = validaateemail9390;
                    JObject jsonResp7666 = JObject.Parse(strResult88); string gaterequestidfinaly = jsonResp7666["transactionId"].ToString();
                    Global.receivephrbundaleTransactionmaster = gaterequestidfinaly;

                    // Each value is read with null-conditional access, so a missing key stores
                    // null instead of throwing.
                    if (strResult88.Contains("hiRequest"))
                    {

                        JObject jsonResp7 = JObject.Parse(strResult88);
                        string gatagive = jsonResp7["hiRequest"]?["dataPushUrl"]?.ToString();
                        Global.receivephrbundaleapiworkglobal = gatagive;
                        JObject jsonResp8 = JObject.Parse(strResult88);
                        string confunecconsentid1 = jsonResp8["hiRequest"]?["keyMaterial"]?["nonce"]?.ToString();
                        
                        Global.receivephrbundaleReceivnnonceapiworkglobal = confunecconsentid1;
                        JObject jsonResp88 = JObject.Parse(strResult88);
                        string confunecconsentid11 = jsonResp88["hiRequest"]?["keyMaterial"]?["dhPublicKey"]?["keyValue"]?.ToString();

                        Global.receivephrbundalereceivepublkicapiworkglobal = confunecconsentid11;
                        JObject jsonResp86558 = JObject.Parse(strResult88);
                        string expiydtae = jsonResp86558["hiRequest"]?["keyMaterial"]?["dhPublicKey"]?["expiry"]?.ToString();
                        // DateTime.Parse turns an offset-bearing expiry into local time, and the
                        // format then appends a literal Z. A missing expiry makes DateTime.Parse
                        // throw, which sends the loop on to poll again.
                        string a1new1 = string.Format("{0:yyyy-MM-ddTHH:mm:ss.fffZ}", DateTime.Parse(expiydtae)).ToString();
                        Global.receivetimestampafterworkingdatapush = a1new1;
                        
                        
                        strResult88 = "Receive FHIR Bundale Record";
                        // Breaking here keeps the marker string in strResult88 for the check after
                        // the loop.
                        break;
                    }
                }
                catch
                {
                }
            }
            if (strResult88 == "Receive FHIR Bundale Record")
            {
                // The flag is set before the acknowledgement is sent, so LinkContextenct reports
                // ready even when the acknowledgement fails.
                Global.checkglobalstatusdoneornot = "Yes";
                // The acknowledgement result is kept in finalresultasyasd. The block below tests
                // finalresultasy, which is still empty at this point.
                Task<string> resultTask = Task.Run<string>(async () => await SendHttpRequestAsyncLinkonrequestrecroddContextenct(Global.receivephrbundaleconsentrequestidsecomndmaste, Global.receivephrbundaleTransactionmaster));
                resultTask.Wait();
                string finalresultasyasd = resultTask.Result;

                if (finalresultasy.Contains("accessToken"))
                {
                    JObject jsonResp12 = JObject.Parse(finalresultasy); string sessiontoknename = jsonResp12["accessToken"].ToString();
                    Global.Sessionmastername = sessiontoknename;
                    Sessiontokevalues = sessiontoknename;
                    string validtymintues = jsonResp12["expiresIn"].ToString();
                }

            }


        }
        /// <summary>
        /// Gets a token, then posts an ACKNOWLEDGED status for the given transaction, tied to the
        /// request id, to Global.receivehiponrequestapiworkglobal. It returns "OK" on HTTP 200, an
        /// empty string on any other status, and "Error: " plus the message on an exception.
        /// </summary>
        private async Task<String> SendHttpRequestAsyncLinkonrequestrecroddContextenct(string requestiddd, string trasactionmasteid)
        {

            string responcontddd = "";


            //get token start;

            Task<string> resultTask12 = Task.Run<string>(async () => await GetAccessAsync());
            resultTask12.Wait();
            String finalresultasy12 = resultTask12.Result;


            // As in the consent method, this token parse is outside the try, so a missing
            // expiresIn throws to the caller's Wait.
            if (finalresultasy12.Contains("accessToken"))
            {
                JObject jsonResp12 = JObject.Parse(finalresultasy12); string sessiontoknename = jsonResp12["accessToken"].ToString();
                Global.Sessionmastername = sessiontoknename;
                Sessiontokevalues = sessiontoknename;
                string validtymintues = jsonResp12["expiresIn"].ToString();


            }

            //get token end;


            try
            {


                if (Global.Sessionmastername != "")
                {
                    Sessiontokevalues = Global.Sessionmastername;
                    //apicall
                    Dictionary<string, string> dictResp = new Dictionary<string, string>();
                    string apiuu = Global.receivehiponrequestapiworkglobal;
                    using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
                    {
                        string jsonData1 = JsonConvert.SerializeObject(new
                        {
                            hiStatusResponse = new
                            {
                                transactionId = trasactionmasteid,
                                hiStatus = "ACKNOWLEDGED",
                                
                            },
                            resp = new
                            {
                                requestId = requestiddd
                            }
                            
                        });
                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));

                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);


                        var data = new StringContent(jsonData1, Encoding.UTF8, "application/json");

                        System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        var responses = await client.PostAsync(apiuu, data); //POST
                        // This endpoint is treated as successful on 200, while the consent and
                        // final-notification posts expect 202.
                        if (responses.StatusCode == HttpStatusCode.OK)
                        {
                            responcontddd = await responses.Content.ReadAsStringAsync();
                            responcontddd = responses.StatusCode.ToString();
                        }
                        else
                        {
                            dictResp.Add("Error Code:", responses.StatusCode.ToString());
                            dictResp.Add("Erro: ", responses.ReasonPhrase);
                        }
                    }



                    //apicall
                }

            }
            catch (Exception ar)
            {
                return "Error: " + ar.Message;
            }




            return responcontddd;
        }
        /// <summary>
        /// Sends the final transfer notification. With an empty stored care-context reference it
        /// returns "Record Not Upload" without any call. Otherwise it posts TRANSFERRED with one
        /// DELIVERED entry and returns "Accepted" on 202, an empty string on other statuses, or
        /// "Error: " plus the message.
        /// </summary>
        private async Task<String> FInalsendasynclinkcontextenctrecrod(string carecontenxtesdd,string receivephrbundaleTransactionmaster)
        {

            string responcontddd = "";
            // The test is for the empty string only. A null reference goes on to the post with
            // careContextReference set to null.
            if(Global.receivephrbundalereceiveconsentrefrencedetisld == "")
            {
                responcontddd = "Record Not Upload";
            }
            else
            {

            
            //get token start;


            Task<string> resultTask12 = Task.Run<string>(async () => await GetAccessAsync());
            resultTask12.Wait();
            String finalresultasy12 = resultTask12.Result;


            if (finalresultasy12.Contains("accessToken"))
            {
                JObject jsonResp12 = JObject.Parse(finalresultasy12); string sessiontoknename = jsonResp12["accessToken"].ToString();
                Global.Sessionmastername = sessiontoknename;
                Sessiontokevalues = sessiontoknename;
                string validtymintues = jsonResp12["expiresIn"].ToString();


            }

            //get token end;


            try
            {


                if (Global.Sessionmastername != "")
                {
                    Sessiontokevalues = Global.Sessionmastername;
                    //apicall
                    Dictionary<string, string> dictResp = new Dictionary<string, string>();
                    string apiuu = Global.Finalsendhipandhurndaleapiworkglobal;
                    using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
                    {
                        string jsonData1 = JsonConvert.SerializeObject(new
                        {
                            notification = new
                            {
                                consentId = carecontenxtesdd,
                                transactionId = receivephrbundaleTransactionmaster,
                                doneAt = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                                notifier = new
                                {
                                    type = "HIP",
                                    id = Global.xhipmasteid
                                },
                                statusNotification=new
                                {
                                    sessionStatus= "TRANSFERRED",
                                    hipId= Global.xhipmasteid,
                                    statusResponses = new[]
                                    {
                                       new
                                       {
                                        // The delivered entry names the single reference kept by
                                        // LinkContextenct, which is the last care context in the
                                        // consent notification.
                                        careContextReference= Global.receivephrbundalereceiveconsentrefrencedetisld,
                                        hiStatus= "DELIVERED",
                                        description= "care context DELIVERED"

                                       }
                                    }
                                }

                                
                                 
                               
                            }
                        });
                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));

                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);


                        var data = new StringContent(jsonData1, Encoding.UTF8, "application/json");

                        System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        var responses = await client.PostAsync(apiuu, data); //POST
                        // As with the consent post, success means 202 and the returned text is the
                        // status name.
                        if (responses.StatusCode == HttpStatusCode.Accepted)
                        {
                            responcontddd = await responses.Content.ReadAsStringAsync();
                            responcontddd = responses.StatusCode.ToString();
                        }
                        else
                        {
                            dictResp.Add("Error Code:", responses.StatusCode.ToString());
                            dictResp.Add("Erro: ", responses.ReasonPhrase);
                        }
                    }
                }
                    }
            

            catch (Exception ar)
            {
                return "Error: " + ar.Message;
            }
             }




            return responcontddd;
        }
        /// <summary>
        /// Posts client credentials and the grant type from Global to Global.SMSapiworkglobal. It
        /// returns the raw response body on any 2xx status, an empty string otherwise, and "Error:
        /// " plus the message on an exception. Callers look for accessToken in the text before
        /// parsing it as JSON.
        /// </summary>
        public async Task<string> GetAccessAsync()
        {
            string responcontddd = "";


            try
            {
                Dictionary<string, string> dictResp = new Dictionary<string, string>();


                string api = Global.SMSapiworkglobal;
                using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
                {
                    string jsonData = JsonConvert.SerializeObject(new
                    {
                        clientId = "YOUR_CLIENT_ID",
                        clientSecret = "YOUR_CLIENT_SECRET",
                        grantType = Global.grantTypework
                    });
                    // The token request sends the same X-CM-ID as the other calls, plus its own
                    // timestamp and request id.
                    client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                    client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                    client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                    
                    var data = new StringContent(jsonData, Encoding.UTF8, "application/json");

                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    HttpResponseMessage
                    responses = await client.PostAsync(api, data); //POST
                    // IsSuccessStatusCode accepts any 200–299 status, unlike the posts above,
                    // which each check for one exact code.
                    if (responses.IsSuccessStatusCode)
                    {
                        responcontddd = await responses.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        dictResp.Add("Error Code:", responses.StatusCode.ToString());
                        dictResp.Add("Erro: ", responses.ReasonPhrase);
                    }
                    // The return sits inside the using block, so the client is disposed after the
                    // body has been read.
                    return responcontddd;
                }

            }

            catch (Exception ar)
            {
                return "Error: " + ar.Message;
            }
        }
      
    }
}
