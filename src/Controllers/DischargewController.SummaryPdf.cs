/*
 * Builds a hospital discharge summary for one patient visit and returns it as a downloadable PDF.
 * The action first checks a session flag from Global and, if it matches, expires a cookie, clears
 * the session and redirects to login. Otherwise it reads the visit, consultant, letterhead profile
 * and discharge record from SQL Server over one connection, then appends HTML to a single string.
 * The middle of the report is driven by the rows of a100: each row becomes one section, and its
 * Head or status value picks which discharge detail table is queried. Medicines, next appointment,
 * a signature grid and a footer follow, and the finished HTML goes with a logo string to a
 * converter that returns the PDF bytes. Most queries sit in empty catch blocks, so their failures
 * leave blanks, while other failures end in HTTP 500.
 */
using System.Data;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using WebApplication1.Controllers;
using System;
using System.Security.Cryptography;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Dynamic;
using static System.Net.Mime.MediaTypeNames;
using Hl7.Fhir.Model;
using static System.Collections.Specialized.BitVector32;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Net.Http.Json;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Net.Mail;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
    public partial class DischargewController : Controller
    {


        public IActionResult Reportprocessdetiasd(string data1)
        {
            // This outer try has an empty catch. If anything in the logout branch throws, the
            // inner catch rethrows and the exception is swallowed here. Execution then falls
            // through to building the report as if the flag check had not matched.
            try
            {

                // Only an empty flag or this exact literal triggers the logout path; any other
                // value goes on to the report. The string comparison is ordinal and
                // case-sensitive, so a value that differs only in letter case also goes on.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        // The cookie is overwritten rather than removed directly; an expiry in the
                        // past tells the browser to discard it.
                        CookieOptions option = new CookieOptions();
                        // One day before now is enough to make the expiry lie in the past,
                        // whatever the client's clock offset within that margin.
                        option.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", option);
                        // After this assignment the flag equals the literal tested above, so later
                        // calls also take this branch until other code sets a different value.
                        Global.sessionstatusactiveandclose = "Ram";
                        // Removes every key from this user's session before the redirect, so the
                        // login page starts from an empty session.
                        HttpContext.Session.Clear();
                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception error)
                    {
                        // Rethrows the same exception with its original stack. It then lands in
                        // the empty outer catch, which lets the report build continue.
                        throw;
                    }
                }

            }
            catch
            {

            }


            // hhh is declared outside the inner try so that it exists even when the reception
            // query throws. Only that query fills it.
            DataSet hhh = new DataSet();
            // The connection string is read from configuration under the name DatabaseConnection.
            // The single connection built from it is shared by every query in the action and is
            // disposed when the method returns.
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            // CR collects the whole HTML document by repeated concatenation. It is declared before
            // the try so that the PDF step after the try can read it.
            string CR = "";
            using SqlConnection con = new SqlConnection(connectionString);
            // Everything from here through the footer runs under this try. An exception that no
            // inner block catches ends the action with HTTP 500 and no PDF.
            try
            {
                DataSet ds = new DataSet();
                // Today's date is rendered with the current culture's short pattern, parsed back
                // with that same culture and formatted as four-digit year, month and day joined by
                // dashes. The result is copied into date.
                string Da = (string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString()))).ToString();
                // data1 is dereferenced here, so a null argument throws NullReferenceException.
                // That reaches the outer catch and yields 500.
                string id = data1.ToString();
                // Every patient field starts as an empty string. When a query finds no row or
                // fails, the matching cells in the PDF are simply blank.
                string uhidno = "";
                string pname = "";
                string date = "";
                string age = "";
                string number = "";
                string address = "";
                string opno = "";
                string refdoctor = "";
                string checkup = "";
                string Status1 = "";
                string cvs = "";
                try
                {
                    cvs = "";
                }
                catch { }
                string Weight = "";
                string Statusn3 = "";
                string Statusn4 = "";
                string Statusn5 = "";
                string Statusb1 = "";
                string aadhar1 = "";
                string date1 = "";
                string cmd = "";
                // com is reassigned to a new SqlCommand for each query below; only the SQL text
                // and parameters change.
                SqlCommand com;
                string statushhh1 = "";
                string statushhh2 = "";
                // xc is assigned only when the a100 query succeeds, and only from its row count.
                int xc;
                try
                {

                    // Reads the visit row joined to its reception master on repid, filtered by
                    // rep_detailid. date is Currentdate as dd-MM-yyyy, a space, then Time. age
                    // joins patinetage and sex with a slash.
                    cmd = "select t1.voteridcard,t1.pancard,CONCAT(FORMAT(t.Currentdate,'dd-MM-yyyy'),' ',t.Time) as 'date',t.weight,t.statusn3,t.statusn4,t.statusn5,t.statusb1,statusn1,t1.adharcard,t.opdnoipdno,t.Status2,t1.remark,t.goudno,FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',t1.Patientname,t1.phno,t1.address,CONCAT(t1.patinetage,'/',t1.sex) as 'age' from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@id";
                    // Opening only when the connection is closed lets each block run whether or
                    // not an earlier block left it open.
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    com = new SqlCommand(cmd, con);
                    // AddWithValue infers the parameter type from the .NET string, so id reaches
                    // SQL Server as a string parameter.
                    com.Parameters.AddWithValue("@id", id);
                    SqlDataAdapter adap = new SqlDataAdapter(com);
                    adap.Fill(hhh);
                    // Tables[0] is the single result table the SELECT produces. Only its first row
                    // is read, so any further matching rows are ignored.
                    if (hhh != null && hhh.Tables[0].Rows.Count != 0)
                    {
                        // pancard and voteridcard end up in the ABHA No. and ABHA Address cells of
                        // the header grid.
                        statushhh1 = hhh.Tables[0].Rows[0]["pancard"].ToString();
                        statushhh2 = hhh.Tables[0].Rows[0]["voteridcard"].ToString();
                        // goudno is printed as UHID. opdnoipdno, read a few lines below, is
                        // printed as IPD No.
                        uhidno = hhh.Tables[0].Rows[0]["goudno"].ToString();
                        pname = hhh.Tables[0].Rows[0]["Patientname"].ToString();
                        date = Da;
                        number = hhh.Tables[0].Rows[0]["phno"].ToString();
                        // age already holds age and sex joined by the query. For example,
                        // patinetage 34 and sex F give 34/F, shown under Age / Gender.
                        age = hhh.Tables[0].Rows[0]["age"].ToString();
                        address = hhh.Tables[0].Rows[0]["address"].ToString();
                        opno = hhh.Tables[0].Rows[0]["opdnoipdno"].ToString();
                        refdoctor = hhh.Tables[0].Rows[0]["Status2"].ToString();
                        // remark is printed in the Guardian cell.
                        checkup = hhh.Tables[0].Rows[0]["remark"].ToString();
                        Status1 = hhh.Tables[0].Rows[0]["statusn1"].ToString();
                        aadhar1 = hhh.Tables[0].Rows[0]["adharcard"].ToString();
                        Weight = hhh.Tables[0].Rows[0]["weight"].ToString();
                        Statusn3 = hhh.Tables[0].Rows[0]["statusn3"].ToString();
                        Statusn4 = hhh.Tables[0].Rows[0]["statusn4"].ToString();
                        Statusn5 = hhh.Tables[0].Rows[0]["statusn5"].ToString();
                        Statusb1 = hhh.Tables[0].Rows[0]["statusb1"].ToString();
                        // date1 is printed as Admission Date, using the combined date and time
                        // text built by the query.
                        date1 = hhh.Tables[0].Rows[0]["date"].ToString();
                    }
                }
                catch
                {

                }
                // These fields default to empty, so a visit without a treatment record shows a
                // blank Doctor Name.
                string Consltant = "";
                string DrSpecually = "";
                string REgs = "";
                string TREA = "";
                DataSet hgset = new DataSet();
                try
                {
                    // Looks up doctor and treatment for the visit. tblreceptiontreatmentdetails
                    // joins tblteacherreg on doctorid = RegNO and tbltreatmentmaster on
                    // treatmentid = Id. The filter is Recptid, using the same id value that
                    // matched rep_detailid above.
                    cmd = "select t1.Name,t1.Eduquali,t1.Registrationno,t2.Treatmentname from tblreceptiontreatmentdetails t inner join tblteacherreg t1 on (t.doctorid=t1.RegNO) inner join tbltreatmentmaster t2 on (t.treatmentid=t2.Id) where t.Recptid=@id";
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    com = new SqlCommand(cmd, con);
                    com.Parameters.AddWithValue("@id", id);
                    SqlDataAdapter adap = new SqlDataAdapter(com);
                    adap.Fill(hgset);
                    // Only the first returned row is read. Its Name goes into Consltant, which
                    // fills the Doctor Name cell.
                    if (hgset != null && hgset.Tables[0].Rows.Count != 0)
                    {
                        Consltant = hgset.Tables[0].Rows[0]["Name"].ToString();
                        DrSpecually = hgset.Tables[0].Rows[0]["Eduquali"].ToString();
                        REgs = hgset.Tables[0].Rows[0]["Registrationno"].ToString();
                        TREA = hgset.Tables[0].Rows[0]["Treatmentname"].ToString();
                    }
                }
                catch
                {

                }
                // Letterhead values shown centred at the top of the page. They stay empty if no
                // profile row matches.
                string LNAME = "";
                string TXTAddwww = "";
                string address1 = "";
                string PHONE = "";
                string Mail = "";
                string HMR = "";
                try
                {

                    // Reads the letterhead from tbllab_profile rows whose Statusofdepartment is
                    // 'ALL'; there is no parameter because the filter is constant. address joins
                    // street, city, state and pincode with nothing between them. phone joins Phone
                    // directly to Mobile.
                    cmd = "SELECT t.Lab_name,concat(t.street,t.city,t.state,t.pincode) as 'address',concat(t.Phone,t.Mobile) as 'phone',t.email as 'email',t.web_site, t.Statusofdepartment, t.Statusfi1, t.[20newrecord5], t.Hospitalregtationno, t.Panno, t.[20newrecord1], t.logo_image, t.nabhlogo FROM   tbllab_profile t where Statusofdepartment='ALL'";
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    com = new SqlCommand(cmd, con);
                    SqlDataAdapter adap = new SqlDataAdapter(com);
                    adap.Fill(ds);
                    if (ds != null && ds.Tables[0].Rows.Count != 0)
                    {
                        // Lab_name heads the page and is repeated in the footer after For.
                        LNAME = ds.Tables[0].Rows[0]["Lab_name"].ToString();

                        // statusfi1 fills the line printed directly under the name. DataRow column
                        // lookup ignores case here, so it matches the Statusfi1 column in the
                        // query.
                        HMR = ds.Tables[0].Rows[0]["statusfi1"].ToString();
                        address1 = ds.Tables[0].Rows[0]["address"].ToString();

                        PHONE = ds.Tables[0].Rows[0]["phone"].ToString();

                        Mail = ds.Tables[0].Rows[0]["email"].ToString();
                        TXTAddwww = ds.Tables[0].Rows[0]["web_site"].ToString();
                    }
                    // The connection is closed here and reopened by the discharge and a100 blocks
                    // through their closed-state checks. The status 2 to 11 branches and the
                    // medicine query never open it themselves; they rely on one of those two
                    // blocks having reopened it.
                    con.Close();
                }
                catch
                {
                }


                // hrec holds the discharge record for the visit. The next-appointment text taken
                // from it decides whether that section is printed.
                DataSet hrec = new DataSet();

                // These stay empty when the visit has no discharge row or its status is not '6'.
                // Discharge Date and Discharge Type then print blank, and the next appointment
                // section is left out.
                string dod = "";
                string typeofdisharge = "";
                string typeofdisease = "";
                string reaosn = "";
                try
                {

                    // Joins tblpatientdischarge to the visit on patienthid = rep_detailid. It
                    // returns a row only when the visit's Status is the string '6'. dod is
                    // currentdiscar as dd-MM-yyyy, a dash, then Time.
                    cmd = "select concat(FORMAT(t.currentdiscar,'dd-MM-yyyy'),'-', t.Time) as 'dod',t.dateofoperation,t.Status4,FORMAT(t.nextappointment,'dd-MM-yyyy') as 'nextappointment' from tblpatientdischarge t inner join tblreception_detail t1 on (t.patienthid=t1.rep_detailid) where t.patienthid=@id and t1.Status='6'";
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    com = new SqlCommand(cmd, con);
                    com.Parameters.AddWithValue("@id", id);
                    SqlDataAdapter adap = new SqlDataAdapter(com);
                    adap.Fill(hrec);
                    if (hrec != null && hrec.Tables[0].Rows.Count != 0)
                    {
                        // dod is printed as Discharge Date.
                        dod = hrec.Tables[0].Rows[0]["dod"].ToString();
                        typeofdisease = hrec.Tables[0].Rows[0]["dateofoperation"].ToString();
                        // Status4 goes into typeofdisharge, which is printed as Discharge Type.
                        // dateofoperation, read just above, lands in typeofdisease.
                        typeofdisharge = hrec.Tables[0].Rows[0]["Status4"].ToString();
                        // reaosn receives the formatted nextappointment. A NULL date formats to
                        // NULL, which ToString turns into an empty string. That empty value leaves
                        // out the Next Appointment section further down.
                        reaosn = hrec.Tables[0].Rows[0]["nextappointment"].ToString();
                    }
                }
                catch
                {

                }
                // hpv1 holds the section definitions that drive the body of the report.
                DataSet hpv1 = new DataSet();
                try
                {
                    // a100 rows whose status1 is '0' are the sections, sorted by status. Each row
                    // yields at most one section, in this order. Head is normally the heading
                    // text, and status selects the detail table to query.
                    cmd = "select id,Head,status1,status,STATUS2,STATUS3,new6 from a100 where status1='0' order by status asc";

                    // This check reopens the connection if it is still closed after the letterhead
                    // block, so the queries that follow find it open.
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }

                    com = new SqlCommand(cmd, con);
                    SqlDataAdapter adap1 = new SqlDataAdapter(com);
                    adap1.Fill(hpv1);
                    if (hpv1 != null)
                    {
                        xc = hpv1.Tables[0].Rows.Count;
                    }
                }
                catch
                {
                }
                // From here the document is a fixed skeleton of nested tables: outer table,
                // letterhead table, then the patient_details table holding the header grid,
                // sections, medicines and footer. Each table opened in this string is closed by a
                // matching string further down, so edits must keep them paired.
                CR = "<html xmlns='http://www.w3.org/1999/xhtml'><head id='Head1' runat='server'>    <title>Untitled Page</title>";
                CR = CR + "<link rel='stylesheet' href='Stylesheets/bootstrap.min.css'></link>";
                // normal is the 12px Arial style used for values. normal1 is the 15px bold style
                // used for labels and section headings.
                CR = CR + "<style type='text/css'> .normal   { font-variant: normal;  font-family:Arial; font-size: 12px; font-weight: normal; } .normal1 { font-variant: normal; font-family:Arial;  font-size: 15px; font-weight: bold;                } </style>";
                CR = CR + "</head>";
                CR = CR + "<body> <form id='form1' runat='server'>    <div>        <div class='container-fluid'>";
                CR = CR + "<div class='bluediv'>";
                CR = CR + "<table style='width:100%; margin-left: 3%' border='0'> <thead>";
                CR = CR + "<tr> <td colspan='4'> <table  border='0' style='width:100%'>";
                CR = CR + "<tbody> <tr>";
                string fileName = _webHostEnvironment.WebRootPath;
                // Each letterhead value gets its own centred row, in order: name, statusfi1 line,
                // address, phone, email and website.
                CR = CR + "<td style='text-align:center; width:80%'><font face='Arial' size='6'><b>" + LNAME + "</b></font></td></tr>";
                CR = CR + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + HMR + "</font></td></tr>";
                CR = CR + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + address1 + "</font></td></tr>";
                CR = CR + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + PHONE + "</font></td></tr>";
                CR = CR + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + Mail + "</font></td></tr>";
                CR = CR + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + TXTAddwww + "</font></td></tr>";
                CR = CR + "  </tbody></table></td></tr>";
                CR = CR + " <tr><td colspan='4'><table style='width:100%;' class='patient_details' border='0'><tbody>";
                // The title sits in the two middle columns, with empty cells of 40% and 30% on
                // either side.
                CR = CR + "<tr><td style='width:40%'></td><td style='text-align:center;padding:6px;'colspan='2' ><span><b>Discharge Summary</b></span></td><td style='width:30%'><b></b></td></tr>";
                // An empty row with a bottom border draws the horizontal rule under the title; the
                // same row is repeated after the header grid.
                CR = CR + "<tr> <td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                CR = CR + "<tr><td colspan='4'> <div>";
                // This inner table holds the header grid and all a100 sections. It is closed right
                // after the section loop.
                CR = CR + "<table style='width:100%;' border='0'><tbody>";
                // Header grid rows have four columns: label, value, label, value. Each value
                // passes through WebUtility.HtmlEncode, so characters such as < and & in patient
                // data print as text rather than being read as markup.
                CR = CR + "<tr> <td style='width:15%' class='normal1'>UHID:</td><td style='text-align:left; width:40%' class='normal'>" + System.Net.WebUtility.HtmlEncode(uhidno) + "</td> <td style='width:20%' class='normal1'>IPD No.:</td><td style='text-align:left; width:26%' class='normal'> " + System.Net.WebUtility.HtmlEncode(opno) + "</td></tr>";
                CR = CR + "<tr> <td style='width:15%' class='normal1'>Patient Name:</td><td style='text-align:left; width:40%' class='normal'>" + System.Net.WebUtility.HtmlEncode(pname) + "</td> <td style='width:20%' class='normal1'>Doctor Name: </td><td style='text-align:left; width:26%' class='normal'> " + System.Net.WebUtility.HtmlEncode(Consltant) + "</td></tr>";
                CR = CR + "<tr> <td style='width:15%' class='normal1'>Guardian:</td><td style='text-align:left; width:40%' class='normal'>" + System.Net.WebUtility.HtmlEncode(checkup) + "</td> <td style='width:20%' class='normal1'> Admission Date: </td><td style='text-align:left; width:26%' class='normal'>" + System.Net.WebUtility.HtmlEncode(date1) + "</td></tr>";
                CR = CR + "<tr> <td style='width:15%' class='normal1'>Age / Gender:</td><td style='text-align:left; width:40%' class='normal'>" + System.Net.WebUtility.HtmlEncode(age) + "</td><td style='width:20%' class='normal1'>Discharge Date:</td><td style='text-align:left; width:26%' class='normal'> " + System.Net.WebUtility.HtmlEncode(dod) + "</td></tr>";
                CR = CR + "<tr> <td style='width:15%' class='normal1'>Contact No:</td><td style='text-align:left; width:40%' class='normal'>" + System.Net.WebUtility.HtmlEncode(number) + "</td><td style='width:20%' class='normal1'>Discharge Type:</td><td style='text-align:left; width:26%' class='normal'> " + System.Net.WebUtility.HtmlEncode(typeofdisharge) + "</td></tr>";
                CR = CR + "<tr> <td style='width:15%' class='normal1'>ABHA No.:</td><td style='text-align:left; width:40%' class='normal'>" + System.Net.WebUtility.HtmlEncode(statushhh1) + "</td><td style='width:20%' class='normal1'>ABHA Address:</td><td style='text-align:left; width:26%' class='normal'> " + System.Net.WebUtility.HtmlEncode(statushhh2) + "</td></tr>";
                // The address value spans the remaining three columns because it is usually the
                // longest field.
                CR = CR + "<tr> <td style='width:15%' class='normal1'>Address:</td><td style='text-align:left; width:80%' colspan='3' class='normal'>" + System.Net.WebUtility.HtmlEncode(address) + "</td></tr>";
                CR = CR + "<tr> <td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                // One pass per a100 row. If the a100 query failed, hpv1 has no tables and
                // Tables[0] throws here, outside any inner try, which ends in the 500 response.
                for (int b1 = 0; b1 < hpv1.Tables[0].Rows.Count; b1++)
                {
                    // A Head of exactly four dots is tested before status, so such a row always
                    // takes the examination branch, whatever its status. Its heading comes from
                    // the Status2 column instead of Head.
                    if (hpv1.Tables[0].Rows[b1]["Head"].ToString() == "....")
                    {
                        // Examination findings for the visit in the active financial year. This
                        // query and its Fill are not inside a try of their own, so a failure here
                        // ends the whole report with 500, unlike the other section queries.
                        cmd = "select distinct t1.Name,t.resulat from tbldischagetonexaminationdetails t inner join tblcheckup t1 on(t.checkup=t1.Id) where t.patientid=@id and t.FinancialYear=@year";
                        if (con.State == ConnectionState.Closed)
                        {
                            con.Open();
                        }
                        DataSet hlvv1 = new DataSet();
                        com = new SqlCommand(cmd, con);
                        com.Parameters.AddWithValue("@id", id);
                        // Concatenating with an empty string turns Global.Activesession into a
                        // string. A null value becomes empty, and the query then matches only rows
                        // whose FinancialYear equals ''.
                        com.Parameters.AddWithValue("@year", "" + Global.Activesession);
                        SqlDataAdapter adapr1 = new SqlDataAdapter(com);
                        adapr1.Fill(hlvv1);
                        if (hlvv1 != null && hlvv1.Tables[0].Rows.Count != 0)
                        {
                            string pchul = "";
                            // Joins each finding as name, a space, then result, with commas
                            // between entries. For example, rows (Pulse, 80) and (BP, 120/80) give
                            // "Pulse 80,BP 120/80".
                            for (int u1 = 0; u1 < hlvv1.Tables[0].Rows.Count; u1++)
                            {
                                string checkup2 = hlvv1.Tables[0].Rows[u1]["Name"].ToString();
                                string refdoctor1 = hlvv1.Tables[0].Rows[u1]["resulat"].ToString();
                                // A row is skipped only when both parts are empty. A row with only
                                // a result still adds its leading space, so an empty name and
                                // result 80 give " 80".
                                if (checkup2 != "" || refdoctor1 != "")
                                {
                                    if (pchul == "")
                                    {
                                        pchul = checkup2 + " " + refdoctor1;
                                    }
                                    else
                                    {
                                        pchul = pchul + "," + checkup2 + " " + refdoctor1;
                                    }
                                }
                            }
                            // The heading and paragraph are written whenever the query returned
                            // any rows, even if every row was skipped and pchul is still empty.
                            CR = CR + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + hpv1.Tables[0].Rows[b1]["Status2"].ToString() + "</b></td></tr>";
                            CR = CR + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'>" + pchul + "</td></tr>";
                        }
                    }
                    else if (hpv1.Tables[0].Rows[b1]["status"].ToString() == "1")
                    {

                        // Diagnosis section. Unlike the other detail queries, this one has no
                        // financial-year filter and matches the patient id alone.
                        try
                        {
                            cmd = "select distinct t1.dignosis as 'diagnosis' from tblDischargediagnosis t inner join tbldiagnosisprovisional t1 on(t.dignosisname=t1.id) where t.patientid=@id";
                            if (con.State == ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            DataSet hrgd = new DataSet();
                            com = new SqlCommand(cmd, con);
                            com.Parameters.AddWithValue("@id", id);
                            SqlDataAdapter adapr1 = new SqlDataAdapter(com);
                            adapr1.Fill(hrgd);
                            if (hrgd != null && hrgd.Tables[0].Rows.Count != 0)
                            {
                                // Every detail branch follows the same pattern: one value column,
                                // empty values skipped, one table row per non-empty value.
                                for (int hj = 0; hj < hrgd.Tables[0].Rows.Count; hj++)
                                {
                                    string pctd = hrgd.Tables[0].Rows[hj]["diagnosis"].ToString();
                                    if (pctd != "")
                                    {
                                        // The heading is tied to the first returned row. It is
                                        // written only when row 0 has a non-empty value; every
                                        // later row adds a value line only.
                                        if (hj == 0)
                                        {
                                            CR = CR + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + hpv1.Tables[0].Rows[b1]["Head"].ToString() + "</b></td></tr>";
                                            CR = CR + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + pctd + " </td></tr>";
                                        }
                                        else
                                        {
                                            CR = CR + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + pctd + " </td></tr>";
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {

                        }


                    }
                    else if (hpv1.Tables[0].Rows[b1]["status"].ToString() == "2")
                    {
                        try
                        {
                            // Surgical procedures for the visit in the active financial year, read
                            // from zzztblSURGICALPRO through patientdiagnosis. This branch does
                            // not open the connection itself.
                            cmd = "select Distinct t1.text from tbldischargesurgicalprocedure t inner join zzztblSURGICALPRO t1 on(t.patientdiagnosis=t1.id) where t.patientid=@id and t.FinancialYear=@year";
                            DataSet hghd = new DataSet();
                            com = new SqlCommand(cmd, con);
                            com.Parameters.AddWithValue("@id", id);
                            com.Parameters.AddWithValue("@year", "" + Global.Activesession);
                            SqlDataAdapter adapr1 = new SqlDataAdapter(com);
                            adapr1.Fill(hghd);
                            if (hghd != null && hghd.Tables[0].Rows.Count != 0)
                            {
                                for (int hj = 0; hj < hghd.Tables[0].Rows.Count; hj++)
                                {
                                    string pctd = hghd.Tables[0].Rows[hj]["text"].ToString();
                                    if (pctd != "")
                                    {
                                        if (hj == 0)
                                        {
                                            CR = CR + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + hpv1.Tables[0].Rows[b1]["Head"].ToString() + "</b></td></tr>";
                                            CR = CR + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + pctd + " </td></tr>";
                                        }
                                        else
                                        {
                                            CR = CR + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + pctd + " </td></tr>";
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {

                        }

                    }
                    else if (hpv1.Tables[0].Rows[b1]["status"].ToString() == "3")
                    {

                        try
                        {
                            // Symptom names linked through patientdiagnosis to tblsymptionmaster,
                            // limited to the active financial year.
                            cmd = "select Distinct t1.Symptiomname from tbldischargefinaltablewithdoctorfindinP t inner join tblsymptionmaster t1 on(t.patientdiagnosis=t1.id) where t.patientid=@id and t.FinancialYear=@year";
                            DataSet hgssc = new DataSet();
                            com = new SqlCommand(cmd, con);
                            com.Parameters.AddWithValue("@id", id);
                            com.Parameters.AddWithValue("@year", "" + Global.Activesession);
                            SqlDataAdapter adapr1 = new SqlDataAdapter(com);
                            adapr1.Fill(hgssc);
                            if (hgssc != null && hgssc.Tables[0].Rows.Count != 0)
                            {
                                for (int hj = 0; hj < hgssc.Tables[0].Rows.Count; hj++)
                                {
                                    string pctd = hgssc.Tables[0].Rows[hj]["Symptiomname"].ToString();
                                    if (pctd != "")
                                    {
                                        if (hj == 0)
                                        {
                                            CR = CR + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + hpv1.Tables[0].Rows[b1]["Head"].ToString() + "</b></td></tr>";
                                            CR = CR + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + pctd + " </td></tr>";
                                        }
                                        else
                                        {
                                            CR = CR + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + pctd + " </td></tr>";
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {

                        }

                    }
                    else if (hpv1.Tables[0].Rows[b1]["status"].ToString() == "4")
                    {

                        try
                        {
                            // Investigations from a1investigation. This table's year column is
                            // named Finaalyear, and the same Global.Activesession value is
                            // compared with it.
                            cmd = "select Distinct t1.investigation from a11atbldischargeinvestigation t inner join a1investigation t1 on(t.investigationid=t1.id) where t.patientid=@id and t.Finaalyear=@year";
                            DataSet hhe1 = new DataSet();
                            com = new SqlCommand(cmd, con);
                            com.Parameters.AddWithValue("@id", id);
                            com.Parameters.AddWithValue("@year", "" + Global.Activesession);
                            SqlDataAdapter adapr1 = new SqlDataAdapter(com);
                            adapr1.Fill(hhe1);
                            if (hhe1 != null && hhe1.Tables[0].Rows.Count != 0)
                            {
                                for (int hj = 0; hj < hhe1.Tables[0].Rows.Count; hj++)
                                {
                                    string pctd = hhe1.Tables[0].Rows[hj]["investigation"].ToString();
                                    if (pctd != "")
                                    {
                                        if (hj == 0)
                                        {
                                            CR = CR + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + hpv1.Tables[0].Rows[b1]["Head"].ToString() + "</b></td></tr>";
                                            CR = CR + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + pctd + " </td></tr>";
                                        }
                                        else
                                        {
                                            CR = CR + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + pctd + " </td></tr>";
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {

                        }

                    }
                    else if (hpv1.Tables[0].Rows[b1]["status"].ToString() == "5")
                    {

                        try
                        {
                            // Course-in-hospital text from statusofcourseinhospital, joined
                            // through coursesinthehospotal and limited to the active financial
                            // year.
                            cmd = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltable t inner join statusofcourseinhospital t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@id and t.FinancialYear=@year";
                            DataSet hvv16 = new DataSet();
                            com = new SqlCommand(cmd, con);
                            com.Parameters.AddWithValue("@id", id);
                            com.Parameters.AddWithValue("@year", "" + Global.Activesession);
                            SqlDataAdapter adapr1 = new SqlDataAdapter(com);
                            adapr1.Fill(hvv16);
                            if (hvv16 != null && hvv16.Tables[0].Rows.Count != 0)
                            {
                                for (int hj = 0; hj < hvv16.Tables[0].Rows.Count; hj++)
                                {
                                    string pctd = hvv16.Tables[0].Rows[hj]["stattusofpatientcoursehospital"].ToString();
                                    if (pctd != "")
                                    {
                                        if (hj == 0)
                                        {
                                            CR = CR + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + hpv1.Tables[0].Rows[b1]["Head"].ToString() + "</b></td></tr>";
                                            CR = CR + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + pctd + " </td></tr>";
                                        }
                                        else
                                        {
                                            CR = CR + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + pctd + " </td></tr>";
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {

                        }

                    }
                    else if (hpv1.Tables[0].Rows[b1]["status"].ToString() == "6")
                    {

                        try
                        {
                            // Condition on discharge. The cast column gets an alias equal to the
                            // name read below, and the year column here is Finaalyear.
                            cmd = "select distinct cast (t1.conditiondischargemasted as Varchar(max)) as 'conditiondischargemasted' from a11atbldischargeconditionondischarge t inner join a11aconditionondischargemaster t1 on(t.conditionondischargeid=t1.id) where t.patientid=@id and t.Finaalyear=@year";
                            DataSet hgh7 = new DataSet();
                            com = new SqlCommand(cmd, con);
                            com.Parameters.AddWithValue("@id", id);
                            com.Parameters.AddWithValue("@year", "" + Global.Activesession);
                            SqlDataAdapter adapr1 = new SqlDataAdapter(com);
                            adapr1.Fill(hgh7);
                            if (hgh7 != null && hgh7.Tables[0].Rows.Count != 0)
                            {
                                for (int hj = 0; hj < hgh7.Tables[0].Rows.Count; hj++)
                                {
                                    string pctd = hgh7.Tables[0].Rows[hj]["conditiondischargemasted"].ToString();
                                    if (pctd != "")
                                    {
                                        if (hj == 0)
                                        {
                                            CR = CR + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + hpv1.Tables[0].Rows[b1]["Head"].ToString() + "</b></td></tr>";
                                            CR = CR + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + pctd + " </td></tr>";
                                        }
                                        else
                                        {
                                            CR = CR + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + pctd + " </td></tr>";
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {

                        }

                    }
                    else if (hpv1.Tables[0].Rows[b1]["status"].ToString() == "7")
                    {

                        try
                        {
                            // Family history. This query has no DISTINCT, so repeated links print
                            // the same line more than once.
                            cmd = "select t1.stattusofpatientcoursehospital from tbldischargefinaltablefamilyhistory t inner join tblfamilyhisory t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@id and t.FinancialYear=@year";
                            DataSet hhihv1 = new DataSet();
                            com = new SqlCommand(cmd, con);
                            com.Parameters.AddWithValue("@id", id);
                            com.Parameters.AddWithValue("@year", "" + Global.Activesession);
                            SqlDataAdapter adapr1 = new SqlDataAdapter(com);
                            adapr1.Fill(hhihv1);
                            if (hhihv1 != null && hhihv1.Tables[0].Rows.Count != 0)
                            {
                                for (int hj = 0; hj < hhihv1.Tables[0].Rows.Count; hj++)
                                {
                                    string pctd = hhihv1.Tables[0].Rows[hj]["stattusofpatientcoursehospital"].ToString();
                                    if (pctd != "")
                                    {
                                        if (hj == 0)
                                        {
                                            // The status 7 to 11 branches write cells at 100%
                                            // width, while the earlier branches use 90%.
                                            CR = CR + " <tr class='normal1'><td style='width:100%' colspan='4'><b>" + hpv1.Tables[0].Rows[b1]["Head"].ToString() + "</b></td></tr>";
                                            CR = CR + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + pctd + " </td></tr>";
                                        }
                                        else
                                        {
                                            CR = CR + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + pctd + " </td></tr>";
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {

                        }

                    }
                    else if (hpv1.Tables[0].Rows[b1]["status"].ToString() == "8")
                    {

                        try
                        {
                            // Final diagnosis text. The alias starts with a capital letter while
                            // the code reads it in lower case, which still matches because DataRow
                            // column lookup ignores case.
                            cmd = "select Distinct cast (t1.stattusofpatientcoursehospital as Varchar(max)) as 'Stattusofpatientcoursehospital' from tbldischargefinaltablefinaldiagnosisdetails t inner join tblfinaldiagnosisdetailsnew t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@id and t.FinancialYear=@year";
                            DataSet hnvh8 = new DataSet();
                            com = new SqlCommand(cmd, con);
                            com.Parameters.AddWithValue("@id", id);
                            com.Parameters.AddWithValue("@year", "" + Global.Activesession);
                            SqlDataAdapter adapr1 = new SqlDataAdapter(com);
                            adapr1.Fill(hnvh8);
                            if (hnvh8 != null && hnvh8.Tables[0].Rows.Count != 0)
                            {
                                for (int hj = 0; hj < hnvh8.Tables[0].Rows.Count; hj++)
                                {
                                    string pctd = hnvh8.Tables[0].Rows[hj]["stattusofpatientcoursehospital"].ToString();
                                    if (pctd != "")
                                    {
                                        if (hj == 0)
                                        {
                                            CR = CR + " <tr class='normal1'><td style='width:100%' colspan='4'><b>" + hpv1.Tables[0].Rows[b1]["Head"].ToString() + "</b></td></tr>";
                                            CR = CR + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + pctd + " </td></tr>";
                                        }
                                        else
                                        {
                                            CR = CR + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + pctd + " </td></tr>";
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {

                        }

                    }
                    else if (hpv1.Tables[0].Rows[b1]["status"].ToString() == "9")
                    {

                        try
                        {
                            // Summary of investigations, joined through coursesinthehospotal to
                            // tblsummaryofinvestiagan9new and limited to the active financial
                            // year.
                            cmd = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablesummaryofinvestigatinew9 t inner join tblsummaryofinvestiagan9new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@id and t.FinancialYear=@year";
                            DataSet hugh = new DataSet();
                            com = new SqlCommand(cmd, con);
                            com.Parameters.AddWithValue("@id", id);
                            com.Parameters.AddWithValue("@year", "" + Global.Activesession);
                            SqlDataAdapter adapr1 = new SqlDataAdapter(com);
                            adapr1.Fill(hugh);
                            if (hugh != null && hugh.Tables[0].Rows.Count != 0)
                            {
                                for (int hj = 0; hj < hugh.Tables[0].Rows.Count; hj++)
                                {
                                    string pctd = hugh.Tables[0].Rows[hj]["stattusofpatientcoursehospital"].ToString();
                                    if (pctd != "")
                                    {
                                        if (hj == 0)
                                        {
                                            CR = CR + " <tr class='normal1'><td style='width:100%' colspan='4'><b>" + hpv1.Tables[0].Rows[b1]["Head"].ToString() + "</b></td></tr>";
                                            CR = CR + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + pctd + " </td></tr>";
                                        }
                                        else
                                        {
                                            CR = CR + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + pctd + " </td></tr>";
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {

                        }

                    }
                    else if (hpv1.Tables[0].Rows[b1]["status"].ToString() == "10")
                    {

                        try
                        {
                            // Course in the hospital, read from the pair of tables with the new10
                            // suffix for the active financial year.
                            cmd = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablecourseinthehosoptianew10 t inner join  tblcourseinthehospiral10new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@id and t.FinancialYear=@year";
                            DataSet hvyu = new DataSet();
                            com = new SqlCommand(cmd, con);
                            com.Parameters.AddWithValue("@id", id);
                            com.Parameters.AddWithValue("@year", "" + Global.Activesession);
                            SqlDataAdapter adapr1 = new SqlDataAdapter(com);
                            adapr1.Fill(hvyu);
                            if (hvyu != null && hvyu.Tables[0].Rows.Count != 0)
                            {
                                for (int hj = 0; hj < hvyu.Tables[0].Rows.Count; hj++)
                                {
                                    string pctd = hvyu.Tables[0].Rows[hj]["stattusofpatientcoursehospital"].ToString();
                                    if (pctd != "")
                                    {
                                        if (hj == 0)
                                        {
                                            CR = CR + " <tr class='normal1'><td style='width:100%' colspan='4'><b>" + hpv1.Tables[0].Rows[b1]["Head"].ToString() + "</b></td></tr>";
                                            CR = CR + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + pctd + " </td></tr>";
                                        }
                                        else
                                        {
                                            CR = CR + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + pctd + " </td></tr>";
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {

                        }

                    }
                    else if (hpv1.Tables[0].Rows[b1]["status"].ToString() == "11")
                    {

                        try
                        {
                            // Discharge details, read from the pair of tables with the new11
                            // suffix. Any a100 status not handled by one of these branches
                            // produces no section.
                            cmd = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltabledischargedetailsdnew11 t inner join tbldischargedetailsd11new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@id and t.FinancialYear=@year";
                            DataSet hkj = new DataSet();
                            com = new SqlCommand(cmd, con);
                            com.Parameters.AddWithValue("@id", id);
                            com.Parameters.AddWithValue("@year", "" + Global.Activesession);
                            SqlDataAdapter adapr1 = new SqlDataAdapter(com);
                            adapr1.Fill(hkj);
                            if (hkj != null && hkj.Tables[0].Rows.Count != 0)
                            {
                                for (int hj = 0; hj < hkj.Tables[0].Rows.Count; hj++)
                                {
                                    string pctd = hkj.Tables[0].Rows[hj]["stattusofpatientcoursehospital"].ToString();
                                    if (pctd != "")
                                    {
                                        if (hj == 0)
                                        {
                                            CR = CR + " <tr class='normal1'><td style='width:100%' colspan='4'><b>" + hpv1.Tables[0].Rows[b1]["Head"].ToString() + "</b></td></tr>";
                                            CR = CR + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + pctd + " </td></tr>";
                                        }
                                        else
                                        {
                                            CR = CR + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + pctd + " </td></tr>";
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {

                        }

                    }
                }
                // Closes the inner table that holds the header grid and sections. Medicines go
                // into their own nested table after it.
                CR = CR + "</tbody></table></div></td></tr>";
                try
                {
                    // Medicines for the visit in the active financial year, ordered by
                    // madicinedetaislid. Nooftimes carries tbldosage.Dosage, and 'No of Days'
                    // carries Status7.
                    cmd = "select  (t1.Medicinename) as 'Medicinename',t3.Dosage as 'Nooftimes',t.Status7 as 'No of Days',t.status5,t.status6 from tbldischagetmedicicaldetails t inner join medicinemaster t1 on (t.medicineid=t1.id) inner join tbldosage t3 on(t.Disageid=t3.Id) where t.patientid=@id and t.FinancialYear=@year order by t.madicinedetaislid"; ;
                    DataSet jil1 = new DataSet();
                    com = new SqlCommand(cmd, con);
                    com.Parameters.AddWithValue("@id", id);
                    com.Parameters.AddWithValue("@year", "" + Global.Activesession);
                    SqlDataAdapter adapr = new SqlDataAdapter(com);
                    adapr.Fill(jil1);
                    if (jil1 != null && jil1.Tables[0].Rows.Count != 0)
                    {
                        // The medicine table is opened only when rows exist. It is closed after
                        // the loop inside the same condition, so the two stay paired.
                        CR = CR + "<tr><td colspan='4'><div><table style='width:100%;' border='0' cellspacing='0'><tbody>";
                        for (int il1 = 0; il1 < jil1.Tables[0].Rows.Count; il1++)
                        {
                            string MEDICINENAME = jil1.Tables[0].Rows[il1]["Medicinename"].ToString();
                            string NoOFTIME = jil1.Tables[0].Rows[il1]["Nooftimes"].ToString();
                            string NoOFDAYS = jil1.Tables[0].Rows[il1]["No of Days"].ToString();
                            string NoOFDAYSt = jil1.Tables[0].Rows[il1]["status5"].ToString();
                            string NoOFDAYSrt = jil1.Tables[0].Rows[il1]["status6"].ToString();
                            // A medicine row is skipped only when both its name and its day count
                            // are empty.
                            if (NoOFDAYS != "" || MEDICINENAME != "")
                            {
                                int vvls = hpv1.Tables[0].Rows.Count + 1;
                                // As with the sections, the heading and column titles are written
                                // only when row 0 itself passes the emptiness check.
                                if (il1 == 0)
                                {
                                    CR = CR + "<tr><td style='text-align:left;' width='58%' class='normal1'>TREATMENT ADVISED ON DISCHARGE</td></tr>";
                                    CR = CR + "<tr><td style='text-align:left;' width='58%' class='normal1'>Medicine Name</td><td style='text-align:left;' width='10%' class='normal1'>Route</td><td style='text-align:left;' width='12%' class='normal1'>Frequency</td><td style='text-align:left;' width='10%' class='normal1'>Dosage</td><td style='text-align:left;' width='10%' class='normal1'>Days</td></tr>";
                                    // Column mapping: status5 prints under Route, status6 under
                                    // Frequency, Nooftimes under Dosage, and No of Days under
                                    // Days.
                                    CR = CR + "<tr><td style='text-align:left;' width='58%' class='normal'>" + MEDICINENAME + "</td><td style='text-align:left;' width='10%' class='normal'>" + NoOFDAYSt + "</td><td style='text-align:left;' width='12%' class='normal'>" + NoOFDAYSrt + "</td><td style='text-align:left;' width='10%' class='normal'>" + NoOFTIME + "</td><td style='text-align:left;' width='10%' class='normal'>" + NoOFDAYS + "</td></tr>";
                                }
                                else
                                {
                                    CR = CR + "<tr><td style='text-align:left;' width='58' class='normal'>" + MEDICINENAME + "</td><td style='text-align:left;' width='10%' class='normal'>" + NoOFDAYSt + "</td><td style='text-align:left;' width='12%' class='normal'>" + NoOFDAYSrt + "</td><td style='text-align:left;' width='10%' class='normal'>" + NoOFTIME + "</td><td style='text-align:left;' width='10%' class='normal'>" + NoOFDAYS + "</td></tr>";
                                }
                            }
                        }
                        // Closes the medicine table opened above when rows were found.
                        CR = CR + "</tbody></table></div></td></tr>";
                    }
                }
                catch
                {

                }

                // The section appears only when the discharge record supplied a next appointment
                // date. reaosn is inserted without HTML encoding.
                if (reaosn != "")
                {
                    CR = CR + " <tr class='normal1'><td style='width:100%; text-align:left;' colspan='4'>Next Appointment Date</td></tr>";
                    CR = CR + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + reaosn + " </td></tr>"; ;
                }
                // Closes the patient_details table opened under the letterhead, together with its
                // enclosing row.
                CR = CR + "</tbody></table></td></tr>";
                // Signature grid with visible borders. The value cells are left empty for
                // handwriting on the printout.
                CR = CR + "<tr><td colspan='4'><div><table style='width:100%;' border='1'><tbody>";
                // The consultant label spans two rows, Name and Signature. The attendant label
                // below spans three rows: Name, Signature and Mobile.
                CR = CR + "<tr ><td style='text-align:left;' width='40%' class='normal1' rowspan='2'> Treating Consultant / Authorized Team Doctor</td><td style='text-align:center;' width='10%' class='normal1'>Name</td><td style='text-align:center;' width='50%' class='normal1'></td></tr>";
                CR = CR + "<tr><td style='text-align:center;' width='10%' class='normal1'> Signature</td><td style='text-align:center;' width='50%' class='normal1'></td></tr>";
                CR = CR + "<tr ><td style='text-align:left;' width='40%' class='normal1' rowspan='3'>Patient / Attendant</td><td style='text-align:center;' width='10%' class='normal1'>Name</td><td style='text-align:center;' width='50%' class='normal1'></td></tr>";
                CR = CR + "<tr><td style='text-align:center;' width='10%' class='normal1'> Signature</td> <td style='text-align:center;' width='50%' class='normal1'></td></tr>";
                CR = CR + "<tr><td style='text-align:center;' width='10%' class='normal1'> Mobile</td> <td style='text-align:center;' width='50%' class='normal1'></td></tr>";
                CR = CR + "</tbody></table></div></td></tr>";
                CR = CR + "<tr><td colspan='4'><div><table style='width:100%;' border='0'><tbody>";

                // Two non-breaking-space rows add vertical space above the preparer line.
                CR = CR + "<tr><td style='text-align:left;' width='80%' colspan='5'><b>&nbsp;</b></td></tr>";
                CR = CR + "<tr><td style='text-align:left;' width='80%' colspan='5'><b>&nbsp;</b></td></tr>";
                // The preparer comes from Global.User_FullName. The right cell repeats the
                // letterhead name after For.
                CR = CR + "<tr><td style='text-align:left;' width='5%' class='normal1' colspan='2'>Prepare By:" + Global.User_FullName + "</td><td style='text-align:right;' width='60%' colspan='3' class='normal1'> For " + LNAME.ToString() + "</td></tr>";
                CR = CR + "</tbody></table></div></td></tr>";
                // Closes the remaining thead, outer table, divs, form, body and html elements
                // opened in the skeleton.
                CR = CR + " </thead></table>  </div></div>    </div>    </form></body></html>";
            }
            catch { return StatusCode(500); }
            // Runs outside the try, so an exception from the converter is not turned into 500 by
            // this method. The built HTML and the logo string held in Global are passed in, and
            // the result is the PDF bytes.
            byte[] PRec = HtmltoPDF.ValnelorPDF.GeneratePdfwithlogo(CR, Global.logoimagebase64stringfinald);
            // Giving a download name makes ASP.NET Core send the file as an attachment named
            // DischargeSummary.pdf with the PDF content type.
            return File(PRec.ToArray<byte>(), "application/pdf", "DischargeSummary.pdf");
        }
    }
}
