/*
 * Builds a patient's discharge summary as one HTML string from a series of SQL Server queries
 * keyed by the id passed in, then turns that markup into a PDF download. The action first reads a
 * session marker held on Global, and when that marker marks the session as closed it expires a
 * cookie, clears the session and redirects to the login page. Otherwise it reads patient, doctor,
 * hospital-profile and discharge rows on a single SqlConnection that earlier steps open and later
 * steps reuse. It then takes the list of report sections from table a100, whose status value picks
 * the detail query that fills each section, and adds medicines, the next appointment, signature
 * boxes and a footer. Most lookups sit in their own try with an empty catch, so a failed query
 * leaves its fields blank or its section out rather than stopping the report. The finished markup
 * goes, with a logo string from Global, to ValnelorPDF.GeneratePdfwithlogo.
 */
using Hl7.Fhir.Rest;
using Hl7.Fhir.Utility;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.SqlClient;
using System.Data;
using System.Drawing.Printing;
using System.IO;
using System.IO.Compression;
using System.Net.Mail;
using System.Text.Json.Nodes;
using WebApplication1.Models;
using System.Net.Sockets;
using HtmltoPDF;
using Microsoft.AspNetCore.Authorization;
using System.Net.Http.Json;
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.Extensions.Http;
using System.Drawing.Drawing2D;


namespace WebApplication1.Controllers
{
    public partial class DischargeController : Controller
    {
        public IActionResult Reportprocessdetiasd(string data1)
        {
            // The session check sits in a try whose catch is empty. An exception inside the inner
            // block is rethrown there and caught here, and the method then goes on to build the
            // report as if the check had passed.
            try
            {
                // An empty value or the marker "Ram" in Global.sessionstatusactiveandclose is
                // treated as a closed session. Any other value lets the request through to the
                // report.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions o = new CookieOptions();
                        // The cookie is written with an empty value and an expiry one day in the
                        // past, which makes the browser delete its stored EventChannel cookie when
                        // it receives the response.
                        o.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", o);
                        // Setting the marker to "Ram" means later calls that read
                        // Global.sessionstatusactiveandclose take this same branch until other
                        // code changes the value.
                        Global.sessionstatusactiveandclose = "Ram";
                        // Clearing the session before the redirect removes everything stored for
                        // this user, so the login page starts from an empty session.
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

            DataSet ds111 = new DataSet();
            // The connection string comes from the configuration entry named DatabaseConnection,
            // read through _configuration.
            string connectionString12 = _configuration.GetConnectionString("DatabaseConnection");
            string content12 = "";
            // One connection serves every query in the method. Blocks that check its State open it
            // when it is closed, the hospital-profile block closes it again, and the finally at
            // the end closes it whatever happened. A query added between those points must either
            // check State or run after a block that has reopened it.
            SqlConnection con12 = new SqlConnection(connectionString12);

            try
            {

                // Formats today's date as a four-digit year, two-digit month and two-digit day
                // joined by hyphens. The round trip through ToShortDateString and DateTime.Parse
                // drops the time part, and both calls use the current culture, so the round trip
                // stays consistent. The result is stored in administartiondate.
                string set = (String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString()))).ToString();
                // A null data1 throws here. The method's outer catch rethrows it and the finally
                // still closes the connection, so no PDF is produced.
                string txtID = data1.ToString();
                String goudno = "";

                string txtname = "";

                string age = "";

                string txtaddress = "";
                string txtUHID = "";

                string txtphno1 = "";

                string guardianname = "";
                string guardiannum = "";
                string maritalstatus = "";
                string gendr = "";
                string treatment = "";
                string administartiondate = "";
                try
                {
                    gendr = "";
                }
                catch
                {

                }
                string Height = "";

                string weight = "";
                string blood_pressure = "";

                string sugar = "";

     
                string cat = "";


                string adharcard = "";
                string sql = "";
                DataSet abhadtls = new DataSet();
                string abhanumber = "";
                string abhaaddress = "";
                try
                {
                    // Joins the visit row in tblreception_detail to the patient's registration row
                    // in tblreception on repid, and selects the visit by rep_detailid. The
                    // formatted columns are built in SQL. date is the visit date as day-month-year
                    // followed by a space and the stored Time, and dated is the date alone. age
                    // joins patinetage and sex with a slash, so an age of 45 and a sex of Male
                    // arrive as "45/Male".
                    sql = "select t1.voteridcard,t1.pancard,CONCAT(FORMAT(t.Currentdate,'dd-MM-yyyy'),' ',t.Time) as 'date',t.weight,t.statusn3,t.statusn4,t.statusn5,t.statusb1,statusn1,t1.adharcard,t.opdnoipdno,t.Status2,t1.remark,t.goudno,FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',t1.Patientname,t1.phno,t1.address,CONCAT(t1.patinetage,'/',t1.sex) as 'age' from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@id";

                    // The State check lets this block run whether or not an earlier step left the
                    // connection open.
                    if (con12.State == ConnectionState.Closed)
                    {
                        con12.Open();
                    }
                    SqlCommand cmd1111 = new SqlCommand(sql, con12);
                    cmd1111.Parameters.AddWithValue("@id", txtID);
                    SqlDataAdapter da1111 = new SqlDataAdapter(cmd1111);
                    da1111.Fill(abhadtls);
                    // Only the first row is read. An empty result, or any error in this block,
                    // leaves every patient field as the empty string it started with, and the
                    // header rows later print blank values instead of failing.
                    if (abhadtls != null && abhadtls.Tables[0].Rows.Count > 0)
                    {
                        // pancard fills abhanumber and voteridcard fills abhaaddress. These are
                        // the values printed beside the ABHA No. and ABHA Address labels.
                        abhanumber = abhadtls.Tables[0].Rows[0]["pancard"].ToString();
                        abhaaddress = abhadtls.Tables[0].Rows[0]["voteridcard"].ToString();
                        goudno = abhadtls.Tables[0].Rows[0]["goudno"].ToString();
                        txtname = abhadtls.Tables[0].Rows[0]["Patientname"].ToString();
                        administartiondate = set;
                        txtphno1 = abhadtls.Tables[0].Rows[0]["phno"].ToString();
                        age = abhadtls.Tables[0].Rows[0]["age"].ToString();

                        txtaddress = abhadtls.Tables[0].Rows[0]["address"].ToString();
                        // txtUHID takes opdnoipdno and is printed beside the IPD No. label, while
                        // goudno is the value printed beside UHID. Keep this pairing in mind when
                        // changing either label.
                        txtUHID = abhadtls.Tables[0].Rows[0]["opdnoipdno"].ToString();
                        maritalstatus = abhadtls.Tables[0].Rows[0]["Status2"].ToString();
                        // remark is the value shown as Guardian on the summary, and statusn1 is
                        // read into guardiannum.
                        guardianname = abhadtls.Tables[0].Rows[0]["remark"].ToString();
                        guardiannum = abhadtls.Tables[0].Rows[0]["statusn1"].ToString();
                        adharcard = abhadtls.Tables[0].Rows[0]["adharcard"].ToString();

                        weight = abhadtls.Tables[0].Rows[0]["weight"].ToString();
                        Height = abhadtls.Tables[0].Rows[0]["statusn3"].ToString();
                        blood_pressure = abhadtls.Tables[0].Rows[0]["statusn4"].ToString();
                        sugar = abhadtls.Tables[0].Rows[0]["statusn5"].ToString();
                        treatment = abhadtls.Tables[0].Rows[0]["statusb1"].ToString();
                        // cat holds the combined date-and-time column, which the header prints as
                        // the Admission Date.
                        cat = abhadtls.Tables[0].Rows[0]["date"].ToString();

                    }

                }
                catch
                {

                }
                string doctorname1 = "";
                string doctorname = "";
                

                string doctornum2 = "";
                string doctornum1 = "";

                DataSet InvestigationDetails12 = new DataSet();

                try
                {
                    // Looks up the treatment rows for this id, joining the doctor registration
                    // table on doctorid and the treatment master on treatmentid. Only the first
                    // row is used, and the query has no ORDER BY, so when several doctors or
                    // treatments are linked, which one appears depends on the order the server
                    // returns the rows.
                    sql = "select t1.Name,t1.Eduquali,t1.Registrationno,t2.Treatmentname from tblreceptiontreatmentdetails t inner join tblteacherreg t1 on (t.doctorid=t1.RegNO) inner join tbltreatmentmaster t2 on (t.treatmentid=t2.Id) where t.Recptid=@id";

                    if (con12.State == ConnectionState.Closed)
                    {
                        con12.Open();
                    }
                    SqlCommand cmd1111 = new SqlCommand(sql, con12);
                    cmd1111.Parameters.AddWithValue("@id", txtID);
                    SqlDataAdapter da1111 = new SqlDataAdapter(cmd1111);
                    da1111.Fill(InvestigationDetails12);
                    if (InvestigationDetails12 != null && InvestigationDetails12.Tables[0].Rows.Count > 0)
                    {

                        // Name becomes the Doctor Name shown in the header. The qualification,
                        // registration number and treatment name are read into the other three
                        // strings.
                        doctorname1 = InvestigationDetails12.Tables[0].Rows[0]["Name"].ToString();
                        doctorname = InvestigationDetails12.Tables[0].Rows[0]["Eduquali"].ToString();

                        doctornum2 = InvestigationDetails12.Tables[0].Rows[0]["Registrationno"].ToString();
                        doctornum1 = InvestigationDetails12.Tables[0].Rows[0]["Treatmentname"].ToString();

                    }

                }
                catch
                {

                }

                string hospital_profile11 = "";
                string fi = "";
                string email = "";

                string web_site = "";
                string phone = "";
                

                string address = "";
                string address1 = "";
                try
                {
                    // Reads the hospital-profile rows whose Statusofdepartment is 'ALL' and uses
                    // the first. The address and phone columns are concatenated in SQL with no
                    // separator, so street, city, state and pincode run straight into each other
                    // unless the stored values carry their own spacing. Phone and Mobile are
                    // joined the same way.
                    sql = "SELECT t.Lab_name,concat(t.street,t.city,t.state,t.pincode) as 'address',concat(t.Phone,t.Mobile) as 'phone',t.email as 'email',t.web_site, t.Statusofdepartment, t.Statusfi1, t.[20newrecord5], t.Hospitalregtationno, t.Panno, t.[20newrecord1], t.logo_image, t.nabhlogo FROM   tbllab_profile t where Statusofdepartment='ALL'";
                    if (con12.State == ConnectionState.Closed)
                    {
                        con12.Open();
                    }
                    SqlCommand cmd111 = new SqlCommand(sql, con12);
                    SqlDataAdapter da111 = new SqlDataAdapter(cmd111);

                    da111.Fill(ds111);
                    if (ds111 != null && ds111.Tables[0].Rows.Count > 0)
                    {
                        hospital_profile11 = ds111.Tables[0].Rows[0]["Lab_name"].ToString();
                        fi = ds111.Tables[0].Rows[0]["statusfi1"].ToString();
                        address = ds111.Tables[0].Rows[0]["address"].ToString();
                        phone = ds111.Tables[0].Rows[0]["phone"].ToString();
                        email = ds111.Tables[0].Rows[0]["email"].ToString();
                        web_site = ds111.Tables[0].Rows[0]["web_site"].ToString();

                    }
                    // The connection is closed here, inside the try, so later blocks must open it
                    // again. The discharge and a100 queries do this through their State checks,
                    // and the section and medicine queries that follow depend on it.
                    con12.Close();
                }
                catch
                {

                }

                DataSet InvestigationDetails = new DataSet();
                string dod = "";
                string dod1 = "";
                string Status4 = "";
                string nextappointment = "";
                
                 try
                {
                    // Fetches the discharge record whose patienthid is this id, but only when the
                    // matching visit row has Status '6'. dod joins the discharge date in
                    // day-month-year form, a hyphen and the stored Time. nextappointment is
                    // formatted day-month-year in SQL, so a NULL date comes back as DBNull and
                    // reads as an empty string.
                    sql = "select concat(FORMAT(t.currentdiscar,'dd-MM-yyyy'),'-', t.Time) as 'dod',t.dateofoperation,t.Status4,FORMAT(t.nextappointment,'dd-MM-yyyy') as 'nextappointment' from tblpatientdischarge t inner join tblreception_detail t1 on (t.patienthid=t1.rep_detailid) where t.patienthid=@id and t1.Status='6'";

                    if (con12.State == ConnectionState.Closed)
                    {
                        con12.Open();
                    }
                    SqlCommand cmd1111 = new SqlCommand(sql, con12);
                    cmd1111.Parameters.AddWithValue("@id", txtID);
                    SqlDataAdapter da1111 = new SqlDataAdapter(cmd1111);
                    da1111.Fill(InvestigationDetails);
                    if (InvestigationDetails != null && InvestigationDetails.Tables[0].Rows.Count > 0)
                    {

                        // Without a qualifying row, dod, Status4 and nextappointment stay empty.
                        // The Discharge Date and Discharge Type cells then print blank, and the
                        // Next Appointment block further down is skipped. dod1 takes
                        // dateofoperation.
                        dod = InvestigationDetails.Tables[0].Rows[0]["dod"].ToString();
                        dod1 = InvestigationDetails.Tables[0].Rows[0]["dateofoperation"].ToString();
                        Status4 = InvestigationDetails.Tables[0].Rows[0]["Status4"].ToString();
                        nextappointment = InvestigationDetails.Tables[0].Rows[0]["nextappointment"].ToString();

                    }

                }
                catch
                {

                }


                DataSet dsfinaltable = new DataSet();

                try
                {
                    
                    // Loads the section definitions for the report body from a100, keeping rows
                    // whose status1 is '0' and sorting them by status. Each row's status value
                    // chooses which detail query fills its section, and its Head gives the
                    // heading, so sections print in the order this query returns.
                    sql = "select id,Head,status1,status,STATUS2,STATUS3,new6 from a100 where status1='0' order by status asc";
                    if (con12.State == ConnectionState.Closed)
                    {
                        con12.Open();
                    }
                    SqlCommand cmd1111 = new SqlCommand(sql, con12);
                    SqlDataAdapter da1111 = new SqlDataAdapter(cmd1111);
                    da1111.Fill(dsfinaltable);
                    if (dsfinaltable != null)
                    {
                        int countofehead = dsfinaltable.Tables[0].Rows.Count;
                    }
                  
                }
                catch
                {

                }

                // The document is assembled by appending to one string. The nested tables opened
                // here are closed step by step further down, and every append in between must keep
                // that nesting balanced for the PDF renderer to lay the page out.
                content12 = "<html xmlns='http://www.w3.org/1999/xhtml'>";
                content12 = content12 + "<head id='Head1' runat='server'>    <title>Untitled Page</title>";
                content12 = content12 + "<link rel='stylesheet' href='Stylesheets/bootstrap.min.css'></link>";
                // normal sets 12px regular Arial for values, and normal1 sets 15px bold Arial for
                // labels and headings. The label and value cells below use these two classes.
                content12 = content12 + "<style type='text/css'> .normal   { font-variant: normal;  font-family:Arial; font-size: 12px; font-weight: normal; } .normal1 { font-variant: normal; font-family:Arial;  font-size: 15px; font-weight: bold;                } </style>";
                content12 = content12 + "</head>";
                content12 = content12 + "<body> <form id='form1' runat='server'>    <div>        <div class='container-fluid'>";
                content12 = content12 + "<div class='bluediv'>";
                // The outer table opens a thead that is only closed in the final append. Every
                // other part of the page, including the signatures and footer, is written as rows
                // inside it.
                content12 = content12 + "<table style='width:100%; margin-left: 3%' border='0'> <thead>";
                content12 = content12 + "<tr> <td colspan='4'> <table  border='0' style='width:100%'>";
                content12 = content12 + "<tbody> <tr>";
               


                var filePath = _webHostEnvironment.WebRootPath;
               
                // The letterhead is a stack of centred rows: the hospital name in the largest
                // font, then statusfi1, address, phone, email and website in smaller text. A field
                // that came back empty still gets its row, which leaves a blank line.
                content12 = content12 + "<td style='text-align:center; width:80%'><font face='Arial' size='6'><b>" + hospital_profile11 + "</b></font></td></tr>";

                content12 = content12 + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + fi + "</font></td></tr>";

                content12 = content12 + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + address + "</font></td></tr>";

                content12 = content12 + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + phone + "</font></td></tr>";

                content12 = content12 + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + email + "</font></td></tr>";

                content12 = content12 + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + web_site + "</font></td></tr>";


                content12 = content12 + "  </tbody></table></td></tr>";
                // This patient_details table stays open until the append after the Next
                // Appointment block. The section rows, the medicine table and the appointment rows
                // are all nested inside it.
                content12 = content12 + " <tr><td colspan='4'><table style='width:100%;' class='patient_details' border='0'><tbody>";
                // In the title row, the heading sits in the two centre columns between empty outer
                // cells, and the next row draws a full-width rule under it.
                content12 = content12 + "<tr><td style='width:40%'></td><td style='text-align:center;padding:6px;'colspan='2' ><span><b>Discharge Summary</b></span></td><td style='width:30%'><b></b></td></tr><tr> <td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                content12 = content12 + "<tr><td colspan='4'> <div>";
                content12 = content12 + "<table style='width:100%;' border='0'><tbody>";
                // Patient fields are laid out as label/value pairs, two pairs per row, across four
                // columns of 15, 40, 20 and 26 percent. Each value passes through
                // WebUtility.HtmlEncode, so characters such as < and & in stored text print
                // literally instead of being read as markup.
                content12 = content12 + "<tr> <td style='width:15%' class='normal1'>UHID:</td><td style='text-align:left; width:40%' class='normal'>" + System.Net.WebUtility.HtmlEncode(goudno) + "</td> <td style='width:20%' class='normal1'>IPD No.:</td><td style='text-align:left; width:26%' class='normal'> " + System.Net.WebUtility.HtmlEncode(txtUHID) + "</td></tr>";
                // This append ends partway through the Guardian row, and the next append supplies
                // its right-hand Admission Date pair, so the two must be kept together.
                content12 = content12 + "<tr> <td style='width:15%' class='normal1'>Patient Name:</td><td style='text-align:left; width:40%' class='normal'>" + System.Net.WebUtility.HtmlEncode(txtname) + "</td> <td style='width:20%' class='normal1'>Doctor Name: </td><td style='text-align:left; width:26%' class='normal'> " + System.Net.WebUtility.HtmlEncode(doctorname1) + "</td></tr><tr> <td style='width:15%' class='normal1'>Guardian:</td><td style='text-align:left; width:40%' class='normal'>" + System.Net.WebUtility.HtmlEncode(guardianname)+ "</td> ";

                content12 = content12 + "<td style='width:20%' class='normal1'> Admission Date: </td><td style='text-align:left; width:26%' class='normal'>" + System.Net.WebUtility.HtmlEncode(cat) + "</td></tr>";

                // age arrives already combined as age/sex from the first query, and dod carries
                // the discharge date and time from the discharge query.
                content12 = content12 + "<tr> <td style='width:15%' class='normal1'>Age / Gender:</td><td style='text-align:left; width:40%' class='normal'>" + System.Net.WebUtility.HtmlEncode(age) + "</td><td style='width:20%' class='normal1'>Discharge Date:</td><td style='text-align:left; width:26%' class='normal'> " + System.Net.WebUtility.HtmlEncode(dod) + "</td></tr>";

                content12 = content12 + "<tr> <td style='width:15%' class='normal1'>Contact No:</td><td style='text-align:left; width:40%' class='normal'>" + System.Net.WebUtility.HtmlEncode(txtphno1) + "</td><td style='width:20%' class='normal1'>Discharge Type:</td><td style='text-align:left; width:26%' class='normal'> " + System.Net.WebUtility.HtmlEncode(Status4) + "</td></tr>";


                content12 = content12 + "<tr> <td style='width:15%' class='normal1'>ABHA No.:</td><td style='text-align:left; width:40%' class='normal'>" + System.Net.WebUtility.HtmlEncode(abhanumber) + "</td><td style='width:20%' class='normal1'>ABHA Address:</td><td style='text-align:left; width:26%' class='normal'> " + System.Net.WebUtility.HtmlEncode(abhaaddress)+ "</td></tr>";
                
                // The address value spans the last three columns, so a long address wraps within
                // 80 percent of the width instead of squeezing into one cell.
                content12 = content12 + "<tr> <td style='width:15%' class='normal1'>Address:</td><td style='text-align:left; width:80%' colspan='3' class='normal'>" + System.Net.WebUtility.HtmlEncode(txtaddress) + "</td></tr>";

                

                // A full-width rule separates the patient header from the clinical sections that
                // the loop below appends.
                content12 = content12 + "<tr> <td colspan='4' style='border-bottom:1px solid black;'></td></tr>";





                // Walks the a100 rows in query order and appends a heading and value rows for each
                // one. The checks run as an else-if chain, so a row whose Head is "...." is always
                // treated as the examination section whatever its status, and a row whose status
                // is not one of "1" to "11" adds nothing. If the a100 query failed, Tables[0] does
                // not exist and this line throws to the outer catch.
                for (int l = 0; l < dsfinaltable.Tables[0].Rows.Count; l++)
                {
                    // The examination section is chosen by the literal Head value "...." rather
                    // than by status, and its heading comes from the row's Status2 column. This
                    // branch has no try of its own, so a failing query here reaches the outer
                    // catch and stops the report.
                    if (dsfinaltable.Tables[0].Rows[l]["Head"].ToString() == "....")
                    {
                       
                        
                            // Selects the distinct examination name and result pairs recorded for
                            // this patient in the active financial year, joining the checkup
                            // master to get the name.
                            sql = "select distinct t1.Name,t.resulat from tbldischagetonexaminationdetails t inner join tblcheckup t1 on(t.checkup=t1.Id) where t.patientid=@id and t.FinancialYear=@session";

                            if (con12.State == ConnectionState.Closed)
                            {
                                con12.Open();
                            }
                        DataSet checkup = new DataSet();
                            SqlCommand cmdcheckup21 = new SqlCommand(sql, con12);
                            cmdcheckup21.Parameters.AddWithValue("@id", txtID);
                            // The ?? fallback keeps the bound value a string. If the converted
                            // session is null, an empty string is bound instead, because
                            // SqlCommand reports a parameter whose value is null as not supplied.
                            cmdcheckup21.Parameters.AddWithValue("@session", Convert.ToString(Global.Activesession) ?? "");
                            SqlDataAdapter dacheckup21 = new SqlDataAdapter(cmdcheckup21);
                        dacheckup21.Fill(checkup);
                            if (checkup != null && checkup.Tables[0].Rows.Count > 0)
                            {
                            string checkup1 = "";
                            for (int j = 0; j < checkup.Tables[0].Rows.Count; j++)
                                {
                                    string name = checkup.Tables[0].Rows[j]["Name"].ToString();

                                string resulat = checkup.Tables[0].Rows[j]["resulat"].ToString();

                                

                                // A pair is kept when either part is non-empty, so a result with
                                // no name still appears, preceded by its space separator.
                                if (name!="" || resulat != "")
                                    {

                                    if(checkup1=="")
                                    {
                                        // Pairs are joined into one comma-separated line. Rows
                                        // ("BP", "120/80") and ("Pulse", "72") produce "BP
                                        // 120/80,Pulse 72", with a space inside each pair and no
                                        // space after the comma.
                                        checkup1 = name + ' ' + resulat;
                                    }
                                    else
                                    {
                                        checkup1 = checkup1 + ',' + name + ' ' + resulat;
                                    }
                                   
                                    }

                            }

                            // The heading and the combined line are written once, after the loop,
                            // and only when the query returned rows. If every row was blank, the
                            // heading still prints with an empty line under it.
                            content12 = content12 + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + dsfinaltable.Tables[0].Rows[l]["Status2"].ToString() + "</b></td></tr>";
                            content12 = content12 + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'>" + checkup1 + "</td></tr>";


                        }


                    }
                    else if (dsfinaltable.Tables[0].Rows[l]["status"].ToString() == "1")
                    {
                        // Status "1" lists diagnoses. Unlike the other numbered sections, its
                        // query has no financial-year filter, so diagnoses recorded for this id in
                        // any session are included.
                        try
                        {
                          
                            sql = "select distinct t1.dignosis as 'diagnosis' from tblDischargediagnosis t inner join tbldiagnosisprovisional t1 on(t.dignosisname=t1.id) where t.patientid=@id";


                            if (con12.State == ConnectionState.Closed)
                            {
                                con12.Open();
                            }
                            DataSet symptoms1111 = new DataSet();
                            SqlCommand cmdcsymptoms1111 = new SqlCommand(sql, con12);
                            cmdcsymptoms1111.Parameters.AddWithValue("@id", txtID);
                            SqlDataAdapter dasymptoms1111 = new SqlDataAdapter(cmdcsymptoms1111);
                            dasymptoms1111.Fill(symptoms1111);
                            if (symptoms1111 != null && symptoms1111.Tables[0].Rows.Count > 0)
                            {
                                for (int j = 0; j < symptoms1111.Tables[0].Rows.Count; j++)
                                {
                                    string Medicinename = symptoms1111.Tables[0].Rows[j]["diagnosis"].ToString();
                                    if (Medicinename != "")
                                    {
                                        // The heading is tied to the first row: it is written only
                                        // when j is 0 and that first value is non-empty. With
                                        // values "" and "Fever", "Fever" prints without a heading.
                                        // Every later non-empty value adds its own row, and the
                                        // numbered sections below follow the same rule.
                                        if (j == 0)
                                        {
                                            content12 = content12 + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + dsfinaltable.Tables[0].Rows[l]["Head"].ToString() + "</b></td></tr>";
                                            content12 = content12 + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + Medicinename + " </td></tr>";
                                        }
                                        else
                                        {
                                            content12 = content12 + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + Medicinename + " </td></tr>";
                                        }
                                    }
                                   
                                  
                                }

                              
                            }



                        }
                        catch
                        {

                        }
                    }
                    else if (dsfinaltable.Tables[0].Rows[l]["status"].ToString() == "2")
                    {
                        try
                        {
                            


                            // Status "2" lists distinct surgical-procedure text for this patient
                            // and financial year. This block and the remaining numbered sections
                            // create their commands without checking State, so they rely on the
                            // connection that the discharge or a100 block reopened still being
                            // open.
                            sql = "select Distinct t1.text from tbldischargesurgicalprocedure t inner join zzztblSURGICALPRO t1 on(t.patientdiagnosis=t1.id) where t.patientid=@id and t.FinancialYear=@session";

                            DataSet symptoms1112 = new DataSet();
                            SqlCommand cmdcsymptoms1112 = new SqlCommand(sql, con12);
                            cmdcsymptoms1112.Parameters.AddWithValue("@id", txtID);
                            cmdcsymptoms1112.Parameters.AddWithValue("@session", Convert.ToString(Global.Activesession) ?? "");
                            SqlDataAdapter dasymptoms1112 = new SqlDataAdapter(cmdcsymptoms1112);
                            dasymptoms1112.Fill(symptoms1112);
                            if (symptoms1112 != null && symptoms1112.Tables[0].Rows.Count > 0)
                            {
                                for (int j = 0; j < symptoms1112.Tables[0].Rows.Count; j++)
                                {
                                    string Symptiomname = symptoms1112.Tables[0].Rows[j]["text"].ToString();
                                    if (Symptiomname != "")
                                    {
                                        if (j == 0)
                                        {
                                            content12 = content12 + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + dsfinaltable.Tables[0].Rows[l]["Head"].ToString() + "</b></td></tr>";
                                            content12 = content12 + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + Symptiomname + " </td></tr>";
                                        }
                                        else
                                        {
                                            content12 = content12 + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + Symptiomname + " </td></tr>";
                                        }
                                    }


                                   

                                }


                                

                            }



                        }
                        catch
                        {

                        }
                    }
                    else if (dsfinaltable.Tables[0].Rows[l]["status"].ToString() == "3")
                    {
                        try
                        {

                             

                            // Status "3" lists distinct symptom names joined from
                            // tblsymptionmaster, filtered by patient and financial year.
                            sql = "select Distinct t1.Symptiomname from tbldischargefinaltablewithdoctorfindinP t inner join tblsymptionmaster t1 on(t.patientdiagnosis=t1.id) where t.patientid=@id and t.FinancialYear=@session";
                            DataSet symptoms1113 = new DataSet();
                            SqlCommand cmdcsymptoms1113 = new SqlCommand(sql, con12);
                            cmdcsymptoms1113.Parameters.AddWithValue("@id", txtID);
                            cmdcsymptoms1113.Parameters.AddWithValue("@session", Convert.ToString(Global.Activesession) ?? "");
                            SqlDataAdapter dasymptoms1113 = new SqlDataAdapter(cmdcsymptoms1113);
                            dasymptoms1113.Fill(symptoms1113);
                            if (symptoms1113 != null && symptoms1113.Tables[0].Rows.Count > 0)
                            {
                                for (int j = 0; j < symptoms1113.Tables[0].Rows.Count; j++)
                                {
                                    string Symptiomname = symptoms1113.Tables[0].Rows[j]["Symptiomname"].ToString();
                                    if (Symptiomname != "")
                                    {
                                        if (j == 0)
                                        {
                                            content12 = content12 + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + dsfinaltable.Tables[0].Rows[l]["Head"].ToString() + "</b></td></tr>";
                                            content12 = content12 + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + Symptiomname + " </td></tr>";
                                        }
                                        else
                                        {
                                            content12 = content12 + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + Symptiomname + " </td></tr>";
                                        }
                                    }


                                   

                                }


                               

                            }




                        }
                        catch
                        {

                        }
                    }
                    else if (dsfinaltable.Tables[0].Rows[l]["status"].ToString() == "4")
                    {
                        try
                        {
                         

                             // Status "4" lists distinct investigations. The year column in this
                             // table is spelled Finaalyear, as it is in the condition-on-discharge
                             // table used by status "6".
                             sql = "select Distinct t1.investigation from a11atbldischargeinvestigation t inner join a1investigation t1 on(t.investigationid=t1.id) where t.patientid=@id and t.Finaalyear=@session";

                            DataSet symptoms1114 = new DataSet();
                            SqlCommand cmdcsymptoms1114 = new SqlCommand(sql, con12);
                            cmdcsymptoms1114.Parameters.AddWithValue("@id", txtID);
                            cmdcsymptoms1114.Parameters.AddWithValue("@session", Convert.ToString(Global.Activesession) ?? "");
                            SqlDataAdapter dasymptoms1114 = new SqlDataAdapter(cmdcsymptoms1114);
                            dasymptoms1114.Fill(symptoms1114);
                            if (symptoms1114 != null && symptoms1114.Tables[0].Rows.Count > 0)
                            {
                                for (int j = 0; j < symptoms1114.Tables[0].Rows.Count; j++)
                                {
                                    string investigation = symptoms1114.Tables[0].Rows[j]["investigation"].ToString();
                                    if (investigation != "")
                                    {
                                        if (j == 0)
                                        {
                                            content12 = content12 + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + dsfinaltable.Tables[0].Rows[l]["Head"].ToString() + "</b></td></tr>";
                                            content12 = content12 + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + investigation + " </td></tr>";
                                        }
                                        else
                                        {
                                            content12 = content12 + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + investigation + " </td></tr>";
                                        }
                                    }
                                   

                                }


                               

                            }




                        }
                        catch
                        {

                        }
                    }
                    else if (dsfinaltable.Tables[0].Rows[l]["status"].ToString() == "5")
                    {
                        try
                        {
                          

                            // Status "5" lists entries from statusofcourseinhospital, linked
                            // through the coursesinthehospotal column of tbldischargefinaltable.
                            sql = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltable t inner join statusofcourseinhospital t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@id and t.FinancialYear=@session";

                            DataSet symptoms1115 = new DataSet();
                            SqlCommand cmdcsymptoms1115 = new SqlCommand(sql, con12);
                            cmdcsymptoms1115.Parameters.AddWithValue("@id", txtID);
                            cmdcsymptoms1115.Parameters.AddWithValue("@session", Convert.ToString(Global.Activesession) ?? "");
                            SqlDataAdapter dasymptoms1115 = new SqlDataAdapter(cmdcsymptoms1115);
                            dasymptoms1115.Fill(symptoms1115);
                            if (symptoms1115 != null && symptoms1115.Tables[0].Rows.Count > 0)
                            {
                                for (int j = 0; j < symptoms1115.Tables[0].Rows.Count; j++)
                                {
                                    string stattusofpatientcoursehospital = symptoms1115.Tables[0].Rows[j]["stattusofpatientcoursehospital"].ToString();
                                    if (stattusofpatientcoursehospital != "")
                                    {
                                        if (j == 0)
                                        {
                                            content12 = content12 + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + dsfinaltable.Tables[0].Rows[l]["Head"].ToString() + "</b></td></tr>";
                                            content12 = content12 + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + stattusofpatientcoursehospital + " </td></tr>";
                                        }
                                        else
                                        {
                                            content12 = content12 + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + stattusofpatientcoursehospital + " </td></tr>";
                                        }
                                    }
                                   

                                }


                               

                            }




                        }
                        catch
                        {

                        }
                    }
                    else if (dsfinaltable.Tables[0].Rows[l]["status"].ToString() == "6")
                    {
                        try
                        {
                          

                             // Status "6" lists conditions on discharge. SQL Server cannot apply
                             // DISTINCT to text or ntext columns, and casting to varchar(max) lets
                             // duplicate removal work whatever the stored type is. The alias keeps
                             // the column name that the C# code reads.
                             sql = "select distinct cast (t1.conditiondischargemasted as Varchar(max)) as 'conditiondischargemasted' from a11atbldischargeconditionondischarge t inner join a11aconditionondischargemaster t1 on(t.conditionondischargeid=t1.id) where t.patientid=@id and t.Finaalyear=@session";

                            DataSet symptoms1118 = new DataSet();
                            SqlCommand cmdcsymptoms1118 = new SqlCommand(sql, con12);
                            cmdcsymptoms1118.Parameters.AddWithValue("@id", txtID);
                            cmdcsymptoms1118.Parameters.AddWithValue("@session", Convert.ToString(Global.Activesession) ?? "");
                            SqlDataAdapter dasymptoms1118 = new SqlDataAdapter(cmdcsymptoms1118);
                            dasymptoms1118.Fill(symptoms1118);
                            if (symptoms1118 != null && symptoms1118.Tables[0].Rows.Count > 0)
                            {
                                for (int j = 0; j < symptoms1118.Tables[0].Rows.Count; j++)
                                {
                                    string conditiondischargemasted = symptoms1118.Tables[0].Rows[j]["conditiondischargemasted"].ToString();
                                    if (conditiondischargemasted != "")
                                    {
                                        if (j == 0)
                                        {
                                            content12 = content12 + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + dsfinaltable.Tables[0].Rows[l]["Head"].ToString() + "</b></td></tr>";
                                            content12 = content12 + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + conditiondischargemasted + " </td></tr>";
                                        }
                                        else
                                        {
                                            content12 = content12 + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + conditiondischargemasted + " </td></tr>";
                                        }
                                    }
                                    


                                }


                                
                            }




                        }
                        catch
                        {

                        }
                    }
                    else if (dsfinaltable.Tables[0].Rows[l]["status"].ToString() == "7")
                    {
                        try
                        {
                            

                             // Status "7" lists family-history entries. This query has no
                             // DISTINCT, so an entry linked twice prints twice. From this section
                             // on, the cells are 100 percent wide instead of 90.
                             sql = "select t1.stattusofpatientcoursehospital from tbldischargefinaltablefamilyhistory t inner join tblfamilyhisory t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@id and t.FinancialYear=@session";

                            DataSet symptoms1119 = new DataSet();
                            SqlCommand cmdcsymptoms1119 = new SqlCommand(sql, con12);
                            cmdcsymptoms1119.Parameters.AddWithValue("@id", txtID);
                            cmdcsymptoms1119.Parameters.AddWithValue("@session", Convert.ToString(Global.Activesession) ?? "");
                            SqlDataAdapter dasymptoms1119 = new SqlDataAdapter(cmdcsymptoms1119);
                            dasymptoms1119.Fill(symptoms1119);
                            if (symptoms1119 != null && symptoms1119.Tables[0].Rows.Count > 0)
                            {
                                for (int j = 0; j < symptoms1119.Tables[0].Rows.Count; j++)
                                {
                                    string stattusofpatientcoursehospital = symptoms1119.Tables[0].Rows[j]["stattusofpatientcoursehospital"].ToString();
                                    if (stattusofpatientcoursehospital != "")
                                    {
                                        if (j == 0)
                                        {
                                            content12 = content12 + " <tr class='normal1'><td style='width:100%' colspan='4'><b>" + dsfinaltable.Tables[0].Rows[l]["Head"].ToString() + "</b></td></tr>";
                                            content12 = content12 + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + stattusofpatientcoursehospital + " </td></tr>";
                                        }
                                        else
                                        {
                                            content12 = content12 + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + stattusofpatientcoursehospital + " </td></tr>";
                                        }
                                    }
                                   

                                }

                            }




                        }
                        catch
                        {

                        }
                    }
                    else if (dsfinaltable.Tables[0].Rows[l]["status"].ToString() == "8")
                    {
                        try
                        {
                           

                           // Status "8" lists final-diagnosis details, with the same varchar(max)
                           // cast as section 6. The alias is capitalised differently from the name
                           // read below, but DataRow lookup by column name falls back to a
                           // case-insensitive match, so the read still finds it.
                           sql = "select Distinct cast (t1.stattusofpatientcoursehospital as Varchar(max)) as 'Stattusofpatientcoursehospital' from tbldischargefinaltablefinaldiagnosisdetails t inner join tblfinaldiagnosisdetailsnew t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@id and t.FinancialYear=@session";

                            DataSet symptoms11110 = new DataSet();
                            SqlCommand cmdcsymptoms11110 = new SqlCommand(sql, con12);
                            cmdcsymptoms11110.Parameters.AddWithValue("@id", txtID);
                            cmdcsymptoms11110.Parameters.AddWithValue("@session", Convert.ToString(Global.Activesession) ?? "");
                            SqlDataAdapter dasymptoms11110 = new SqlDataAdapter(cmdcsymptoms11110);
                            dasymptoms11110.Fill(symptoms11110);
                            if (symptoms11110 != null && symptoms11110.Tables[0].Rows.Count > 0)
                            {
                                for (int j = 0; j < symptoms11110.Tables[0].Rows.Count; j++)
                                {
                                    string stattusofpatientcoursehospital = symptoms11110.Tables[0].Rows[j]["stattusofpatientcoursehospital"].ToString();
                                    if (stattusofpatientcoursehospital != "")
                                    {
                                        if (j == 0)
                                        {
                                            content12 = content12 + " <tr class='normal1'><td style='width:100%' colspan='4'><b>" + dsfinaltable.Tables[0].Rows[l]["Head"].ToString() + "</b></td></tr>";
                                            content12 = content12 + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + stattusofpatientcoursehospital + " </td></tr>";
                                        }
                                        else
                                        {
                                            content12 = content12 + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + stattusofpatientcoursehospital + " </td></tr>";
                                        }
                                    }
                                   

                                }

                            }




                        }
                        catch
                        {

                        }
                    }
                    else if (dsfinaltable.Tables[0].Rows[l]["status"].ToString() == "9")
                    {
                        try
                        {
                         
                             // Status "9" lists summary-of-investigation entries for this patient
                             // and financial year.
                             sql = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablesummaryofinvestigatinew9 t inner join tblsummaryofinvestiagan9new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@id and t.FinancialYear=@session";

                            DataSet symptoms11111 = new DataSet();
                            SqlCommand cmdcsymptoms11111 = new SqlCommand(sql, con12);
                            cmdcsymptoms11111.Parameters.AddWithValue("@id", txtID);
                            cmdcsymptoms11111.Parameters.AddWithValue("@session", Convert.ToString(Global.Activesession) ?? "");
                            SqlDataAdapter dasymptoms11111 = new SqlDataAdapter(cmdcsymptoms11111);
                            dasymptoms11111.Fill(symptoms11111);
                            if (symptoms11111 != null && symptoms11111.Tables[0].Rows.Count > 0)
                            {
                                for (int j = 0; j < symptoms11111.Tables[0].Rows.Count; j++)
                                {
                                    string stattusofpatientcoursehospital = symptoms11111.Tables[0].Rows[j]["stattusofpatientcoursehospital"].ToString();
                                    if (stattusofpatientcoursehospital != "")
                                    {
                                        if (j == 0)
                                        {
                                            content12 = content12 + " <tr class='normal1'><td style='width:100%' colspan='4'><b>" + dsfinaltable.Tables[0].Rows[l]["Head"].ToString() + "</b></td></tr>";
                                            content12 = content12 + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + stattusofpatientcoursehospital + " </td></tr>";
                                        }
                                        else
                                        {
                                            content12 = content12 + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + stattusofpatientcoursehospital + " </td></tr>";
                                        }
                                    }
                                   

                                }


                               

                            }




                        }
                        catch
                        {

                        }
                    }
                    else if (dsfinaltable.Tables[0].Rows[l]["status"].ToString() == "10")
                    {
                        try
                        {
                           

                             // Status "10" lists course-in-hospital entries from the tables
                             // numbered 10, which are a separate source from the status "5"
                             // section.
                             sql = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablecourseinthehosoptianew10 t inner join  tblcourseinthehospiral10new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@id and t.FinancialYear=@session";

                            DataSet symptoms11112 = new DataSet();
                            SqlCommand cmdcsymptoms11112 = new SqlCommand(sql, con12);
                            cmdcsymptoms11112.Parameters.AddWithValue("@id", txtID);
                            cmdcsymptoms11112.Parameters.AddWithValue("@session", Convert.ToString(Global.Activesession) ?? "");
                            SqlDataAdapter dasymptoms11112 = new SqlDataAdapter(cmdcsymptoms11112);
                            dasymptoms11112.Fill(symptoms11112);
                            if (symptoms11112 != null && symptoms11112.Tables[0].Rows.Count > 0)
                            {
                                for (int j = 0; j < symptoms11112.Tables[0].Rows.Count; j++)
                                {
                                    string stattusofpatientcoursehospital = symptoms11112.Tables[0].Rows[j]["stattusofpatientcoursehospital"].ToString();
                                    if (stattusofpatientcoursehospital != "")
                                    {
                                        if (j == 0)
                                        {
                                            content12 = content12 + " <tr class='normal1'><td style='width:100%' colspan='4'><b>" + dsfinaltable.Tables[0].Rows[l]["Head"].ToString() + "</b></td></tr>";
                                            content12 = content12 + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + stattusofpatientcoursehospital + " </td></tr>";
                                        }
                                        else
                                        {
                                            content12 = content12 + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + stattusofpatientcoursehospital + " </td></tr>";
                                        }
                                    }
                                   

                                }


                               

                            }




                        }
                        catch
                        {

                        }
                    }
                    else if (dsfinaltable.Tables[0].Rows[l]["status"].ToString() == "11")
                    {
                        try
                        {
                            

                             // Status "11" lists discharge-detail entries. It is the last value
                             // the chain recognises, so a new section type needs both an a100 row
                             // and a new branch here.
                             sql = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltabledischargedetailsdnew11 t inner join tbldischargedetailsd11new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@id and t.FinancialYear=@session";

                            DataSet symptoms11113 = new DataSet();
                            SqlCommand cmdcsymptoms11113 = new SqlCommand(sql, con12);
                            cmdcsymptoms11113.Parameters.AddWithValue("@id", txtID);
                            cmdcsymptoms11113.Parameters.AddWithValue("@session", Convert.ToString(Global.Activesession) ?? "");
                            SqlDataAdapter dasymptoms11113 = new SqlDataAdapter(cmdcsymptoms11113);
                            dasymptoms11113.Fill(symptoms11113);
                            if (symptoms11113 != null && symptoms11113.Tables[0].Rows.Count > 0)
                            {
                                for (int j = 0; j < symptoms11113.Tables[0].Rows.Count; j++)
                                {
                                    string stattusofpatientcoursehospital = symptoms11113.Tables[0].Rows[j]["stattusofpatientcoursehospital"].ToString();
                                    if (stattusofpatientcoursehospital != "")
                                    {
                                        if (j == 0)
                                        {
                                            content12 = content12 + " <tr class='normal1'><td style='width:100%' colspan='4'><b>" + dsfinaltable.Tables[0].Rows[l]["Head"].ToString() + "</b></td></tr>";
                                            content12 = content12 + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + stattusofpatientcoursehospital + " </td></tr>";
                                        }
                                        else
                                        {
                                            content12 = content12 + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + stattusofpatientcoursehospital + " </td></tr>";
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
                // Closes the inner table and div opened before the patient fields, returning to
                // the patient_details table for the medicine block.
                content12 = content12 + "</tbody></table></div></td></tr>";


                try
                {
                    // Fetches the discharge medicines for this patient and financial year, joining
                    // the medicine master for the name and tbldosage for the dosage text, ordered
                    // by madicinedetaislid. Status7 is aliased "No of Days", and status5 and
                    // status6 are printed under Route and Frequency.
                    sql = "select  (t1.Medicinename) as 'Medicinename',t3.Dosage as 'Nooftimes',t.Status7 as 'No of Days',t.status5,t.status6 from tbldischagetmedicicaldetails t inner join medicinemaster t1 on (t.medicineid=t1.id) inner join tbldosage t3 on(t.Disageid=t3.Id) where t.patientid=@id and t.FinancialYear=@session order by t.madicinedetaislid";
                    
                    DataSet visitdate12 = new DataSet();

                  
                    SqlCommand cmdcvisitdate12 = new SqlCommand(sql, con12);
                    cmdcvisitdate12.Parameters.AddWithValue("@id", txtID);
                    cmdcvisitdate12.Parameters.AddWithValue("@session", Convert.ToString(Global.Activesession) ?? "");
                    SqlDataAdapter davisitdate12 = new SqlDataAdapter(cmdcvisitdate12);
                    davisitdate12.Fill(visitdate12);
                    if (visitdate12 != null && visitdate12.Tables[0].Rows.Count > 0)
                    {
                        // The medicine table is opened only when at least one row came back, so no
                        // empty table or header appears for a patient without medicines.
                        content12 = content12 + "<tr><td colspan='4'><div><table style='width:100%;' border='0' cellspacing='0'><tbody>";
                       

                        for (int l = 0; l < visitdate12.Tables[0].Rows.Count; l++)
                        {
                            string Medicinename = visitdate12.Tables[0].Rows[l]["Medicinename"].ToString();
                            string Nooftimes = visitdate12.Tables[0].Rows[l]["Nooftimes"].ToString();
                            // Frequency here holds the No of Days column, not the frequency shown
                            // on the page, and it is read only by the row filter below.
                            string Frequency = visitdate12.Tables[0].Rows[l]["No of Days"].ToString();
                            string status5= visitdate12.Tables[0].Rows[l]["status5"].ToString();
                            string status6= visitdate12.Tables[0].Rows[l]["status6"].ToString();
                            // A medicine row is printed when it has a name or a day count. A row
                            // with both empty is skipped.
                            if ((Frequency != "" || Medicinename != ""))
                            {
                                int totalrowscount = dsfinaltable.Tables[0].Rows.Count + 1;
                                // The section title and column header rows are written together
                                // with the first medicine, when l is 0. If that first row fails
                                // the check above, later rows print without the title and headers.
                                if (l == 0)
                                {
                                    content12 = content12 + "<tr><td style='text-align:left;' width='58%' class='normal1'>TREATMENT ADVISED ON DISCHARGE</td></tr>";
                                    // The columns are Medicine Name, Route from status5, Frequency
                                    // from status6, Dosage from the tbldosage text and Days from
                                    // Status7. The cell order in each data row must match this
                                    // header.
                                    content12 = content12 + "<tr><td style='text-align:left;' width='58%' class='normal1'>Medicine Name</td><td style='text-align:left;' width='10%' class='normal1'>Route</td><td style='text-align:left;' width='12%' class='normal1'>Frequency</td><td style='text-align:left;' width='10%' class='normal1'>Dosage</td><td style='text-align:left;' width='10%' class='normal1'>Days</td></tr>";
                                    content12 = content12 + "<tr><td style='text-align:left;' width='58%' class='normal'>" + visitdate12.Tables[0].Rows[l]["Medicinename"].ToString() + "</td><td style='text-align:left;' width='10%' class='normal'>" + visitdate12.Tables[0].Rows[l]["status5"].ToString() + "</td><td style='text-align:left;' width='12%' class='normal'>" + visitdate12.Tables[0].Rows[l]["status6"].ToString() + "</td><td style='text-align:left;' width='10%' class='normal'>" + visitdate12.Tables[0].Rows[l]["Nooftimes"].ToString() + "</td><td style='text-align:left;' width='10%' class='normal'>" + visitdate12.Tables[0].Rows[l]["No of Days"].ToString() + "</td></tr>";

                                }
                                else
                                {
                                    content12 = content12 + "<tr><td style='text-align:left;' width='58' class='normal'>" + visitdate12.Tables[0].Rows[l]["Medicinename"].ToString() + "</td><td style='text-align:left;' width='10%' class='normal'>" + visitdate12.Tables[0].Rows[l]["status5"].ToString() + "</td><td style='text-align:left;' width='12%' class='normal'>" + visitdate12.Tables[0].Rows[l]["status6"].ToString() + "</td><td style='text-align:left;' width='10%' class='normal'>" + visitdate12.Tables[0].Rows[l]["Nooftimes"].ToString() + "</td><td style='text-align:left;' width='10%' class='normal'>" + visitdate12.Tables[0].Rows[l]["No of Days"].ToString() + "</td></tr>";
                                }
                            }
                        }

                        // Closes the medicine table inside the same condition that opened it, so
                        // the open and close tags stay paired.
                        content12 = content12 + "</tbody></table></div></td></tr>";
                    }





                }
                catch
                {

                }
                // The next-appointment rows are added only when the discharge query produced a
                // formatted date, and they sit in the patient_details table after the medicines.
                if (nextappointment != "")
                {

                    content12 = content12 + " <tr class='normal1'><td style='width:100%; text-align:left;' colspan='4'>Next Appointment Date</td></tr>";
                    content12 = content12 + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + nextappointment + " </td></tr>";

                }



                // Closes the patient_details table and the enclosing row that was opened before
                // the Discharge Summary title.
                content12 = content12 + "</tbody></table></td></tr>";

                //Signatures
                content12 = content12 + "<tr><td colspan='4'><div><table style='width:100%;' border='1'><tbody>";
                // The signature grid is bordered. The consultant label spans two rows for Name and
                // Signature, and the patient/attendant label spans three rows for Name, Signature
                // and Mobile. The right-hand cells are left empty to be filled in by hand, and
                // changing a rowspan needs the matching number of rows after it.
                content12 = content12 + "<tr ><td style='text-align:left;' width='40%' class='normal1' rowspan='2'> Treating Consultant / Authorized Team Doctor</td><td style='text-align:center;' width='10%' class='normal1'>Name</td><td style='text-align:center;' width='50%' class='normal1'></td></tr>";
                                                                                                                            

                content12 = content12 + "<tr><td style='text-align:center;' width='10%' class='normal1'> Signature</td><td style='text-align:center;' width='50%' class='normal1'></td></tr>";

                content12 = content12 + "<tr ><td style='text-align:left;' width='40%' class='normal1' rowspan='3'>Patient / Attendant</td><td style='text-align:center;' width='10%' class='normal1'>Name</td><td style='text-align:center;' width='50%' class='normal1'></td></tr>";
                
                content12 = content12 + "<tr><td style='text-align:center;' width='10%' class='normal1'> Signature</td> <td style='text-align:center;' width='50%' class='normal1'></td></tr>";

                content12 = content12 + "<tr><td style='text-align:center;' width='10%' class='normal1'> Mobile</td> <td style='text-align:center;' width='50%' class='normal1'></td></tr>";
            
                content12 = content12 + "</tbody></table></div></td></tr>";

              

                // In the footer table, two rows holding a non-breaking space add vertical space
                // before the preparer and hospital line.
                content12 = content12 + "<tr><td colspan='4'><div><table style='width:100%;' border='0'><tbody>";

                content12 = content12 + "<tr><td style='text-align:left;' width='80%' colspan='5'><b>&nbsp;</b></td></tr>";
                
                content12 = content12 + "<tr><td style='text-align:left;' width='80%' colspan='5'><b>&nbsp;</b></td></tr>";

                // The preparer's name comes from Global.User_FullName. The right-aligned text
                // repeats the hospital name from the profile query, which is empty if that query
                // returned nothing.
                content12 = content12 + "<tr><td style='text-align:left;' width='5%' class='normal1' colspan='2'>Prepare By:" + Global.User_FullName + "</td><td style='text-align:right;' width='60%' colspan='3' class='normal1'> For " + hospital_profile11.ToString() + "</td></tr>";
                content12 = content12 + "</tbody></table></div></td></tr>";

                // Closes, in order, the thead, the outer table, the three divs opened at the top,
                // the form, the body and the html element.
                content12 = content12 + " </thead></table>  </div></div>    </div>    </form></body></html>";

            }
            catch
            {
                // Any exception that reaches this catch, including a null id or a failed
                // examination query, is rethrown with its original stack, and the finally below
                // still runs.
                throw;
            }
            finally
            {
                // Close has no effect on a connection that is already closed, so it can run
                // whatever state the blocks above left the connection in.
                con12.Close();
            }

            // The finished HTML and the logo string held in Global.logoimagebase64stringfinald go
            // to ValnelorPDF.GeneratePdfwithlogo, and its result is turned into a byte array
            // below. This runs after the finally, so the connection is already closed while the
            // PDF is produced.
            var file = ValnelorPDF.GeneratePdfwithlogo(content12, Global.logoimagebase64stringfinald);
            // File with a download name returns the bytes as application/pdf with a
            // Content-Disposition attachment header, so the browser saves or opens the file as
            // DischargeSummary.pdf.
            return File(file.ToArray(), "application/pdf", "DischargeSummary.pdf");
        }


    }

}
