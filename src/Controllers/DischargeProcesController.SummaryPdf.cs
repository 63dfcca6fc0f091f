/*
 * Builds a discharge summary PDF for one reception detail record. The single GET action first
 * checks a shared session flag on Global and, when it is empty or "Ram", expires the EventChannel
 * cookie, clears the session and redirects to login instead of producing a report. Otherwise it
 * runs a chain of queries on one SqlConnection, keyed on the incoming id and, for most clinical
 * sections, on the financial year held in Global.Activesession, copying the first row of each
 * result into local strings. It then concatenates one HTML document in order: lab header, patient
 * details, sections chosen by the rows of table a100, a numbered medicine list, an optional next
 * appointment and a footer. That HTML and a base64 logo from Global are handed to
 * HtmltoPDF.ValnelorPDF.GeneratePdfwithlogo, and the bytes it returns are sent back as
 * DischargeSummary.pdf.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using WebApplication1.Models;

using Microsoft.Data.SqlClient;


using Microsoft.Extensions.Configuration;
using System.Data;


using Microsoft.AspNetCore.Hosting;

namespace WebApplication1.Controllers
{
    public partial class DischargeProcesController : Controller
    {
        [HttpGet]
        public IActionResult Reportprocessdetiasd(string data1)
        {
            // This try has an empty catch. If any of the logout steps throw, the inner catch
            // rethrows and this one absorbs it, so control falls through into report generation.
            try
            {
                // An empty flag and the value "Ram" are both treated as no active session, and
                // that leads to the logout path.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions option = new CookieOptions();
                        // An expiry one day in the past makes the browser discard the cookie. The
                        // empty value is only a placeholder for the deletion.
                        option.Expires = DateTime.Now.AddDays(-1);

                        Response.Cookies.Append("EventChannel", "", option);//event channel cookie set
                        // Setting the flag to "Ram" keeps later requests on this same logout
                        // branch until other code sets the flag to something else.
                        Global.sessionstatusactiveandclose = "Ram";

                        // The session is wiped before the redirect, so nothing from the old login
                        // survives into the login page.
                        HttpContext.Session.Clear();

                        // No PDF is produced on this path; the method returns here.
                        return RedirectToAction("Login", "Home");

                    }
                    catch (Exception ex)
                    {
                        throw;
                    }
                }
            }
            catch { }
            // Receives the lab profile query result that fills the report header.
            DataSet ds = new DataSet();
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");//configuration
            // Accumulates the whole HTML document by string concatenation. Every later block
            // appends to it in page order, so moving a block moves its output in the PDF.
            string resultI = "";
            using SqlConnection sqlcon = new SqlConnection(connectionString);
            try
            {
                // Today's local date in yyyy-MM-dd form. The round trip through ToShortDateString
                // and Parse drops the time part, and both steps use the same current culture.
                string currentdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString()));
                string detailid = data1.ToString();
                // Appending "" turns a null Global.Activesession into an empty string. This value
                // is sent as @year to every financial-year-filtered query.
                string activesession = Global.Activesession + "";
                // Every field starts as "", so a query that finds no row, or fails inside its own
                // try, leaves blank cells in the PDF rather than an error.
                string uhidno = "";
                string patientname = "";
                string currentdate1 = "";
                string mobileno = "";
                string opdnoipdno = "";
                string address = "";
                string age = "";
                string gender = "";
                string Status2 = "";
                string remark = "";


                string statusn1 = "";
                string adharcard = "";

                string weight = "";
                string statusn3 = "";
                string statusn4 = "";
                string statusn5 = "";
                string statusb1 = "";
                string Date2 = "";


                string uidno = "";

                string voteridcard = "";
                string pancard = "";
                string birthdate = "";

                string sysrefno = "";
                string sqlquery = "";
                // One command variable is reassigned for each query. All of them share the single
                // sqlcon connection.
                SqlCommand sqlcmddre;

                // Patient and visit data. A failure here is swallowed and leaves the fields blank.
                try
                {
                    // Joins the visit detail (t) to its reception record (t1) by repid and filters
                    // on rep_detailid. The aliases are the keys read below: t.abhanumber is
                    // returned as pancard, t.abhaaddress as voteridcard and t1.checkdate as birth
                    // in dd-MM-yyyy form. patinetage and sex are joined with a slash into age, so
                    // 45 and M give "45/M".
                    sysrefno = "select FORMAT(t1.checkdate,'dd-MM-yyyy') as 'birth',t.abhaaddress as 'voteridcard',t.abhanumber as 'pancard',CONCAT(FORMAT(t.Currentdate,'dd-MM-yyyy'),' ',t.Time) as 'date',t.weight,t.statusn3,t.statusn4,t.statusn5,t.statusb1,statusn1,t1.adharcard,t.opdnoipdno,t.Status2,t1.remark,t.goudno,FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',t1.Patientname,t1.phno,t1.address,CONCAT(t1.patinetage,'/',t1.sex) as 'age' from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@id";
                    // Opens the connection only when it is closed. The lab profile block closes
                    // it, so every block after that relies on this kind of check, or on an earlier
                    // block having reopened it.
                    if (sqlcon.State == System.Data.ConnectionState.Closed)
                    {
                        sqlcon.Open();
                    }
                    sqlcmddre = new SqlCommand(sysrefno, sqlcon);
                    sqlcmddre.Parameters.AddWithValue("@id", detailid);
                    SqlDataAdapter sqladddre = new SqlDataAdapter(sqlcmddre);
                    DataSet dsdre = new DataSet();
                    sqladddre.Fill(dsdre);

                    if (dsdre != null)
                    {
                        // Only the first row is read. Any further rows from the join are ignored.
                        if (dsdre.Tables[0].Rows.Count != 0)
                        {
                            pancard = dsdre.Tables[0].Rows[0]["pancard"].ToString();
                            voteridcard = dsdre.Tables[0].Rows[0]["voteridcard"].ToString();
                            uhidno = dsdre.Tables[0].Rows[0]["goudno"].ToString();
                            patientname = dsdre.Tables[0].Rows[0]["Patientname"].ToString();
                            // Takes today's date from currentdate rather than from the stored
                            // visit date.
                            currentdate1 = currentdate;
                            mobileno = dsdre.Tables[0].Rows[0]["phno"].ToString();
                            // Holds the combined "age/sex" text, which is later shown under the
                            // Gender label.
                            age = dsdre.Tables[0].Rows[0]["age"].ToString();
                            address = dsdre.Tables[0].Rows[0]["address"].ToString();
                            opdnoipdno = dsdre.Tables[0].Rows[0]["opdnoipdno"].ToString();
                            Status2 = dsdre.Tables[0].Rows[0]["Status2"].ToString();
                            remark = dsdre.Tables[0].Rows[0]["remark"].ToString();
                            statusn1 = dsdre.Tables[0].Rows[0]["statusn1"].ToString();
                            adharcard = dsdre.Tables[0].Rows[0]["adharcard"].ToString();
                            weight = dsdre.Tables[0].Rows[0]["weight"].ToString();
                            statusn3 = dsdre.Tables[0].Rows[0]["statusn3"].ToString();
                            statusn4 = dsdre.Tables[0].Rows[0]["statusn4"].ToString();
                            statusn5 = dsdre.Tables[0].Rows[0]["statusn5"].ToString();
                            statusb1 = dsdre.Tables[0].Rows[0]["statusb1"].ToString();
                            Date2 = dsdre.Tables[0].Rows[0]["date"].ToString();
                            birthdate = dsdre.Tables[0].Rows[0]["birth"].ToString();
                        }
                    }
                }
                catch { }
                string Name = "";
                string Eduquali = "";
                string Registrationno = "";
                string Treatmentname = "";
                DataSet dsdre1 = new DataSet();
                try
                {
                    // Looks up the treatment record by Recptid, using the same id value as the
                    // visit query. It joins tblteacherreg on doctorid = RegNO for the doctor's
                    // details and tbltreatmentmaster for the treatment name. Only the first
                    // matching row is used.
                    sysrefno = "select t1.Name,t1.Eduquali,t1.Registrationno,t2.Treatmentname from tblreceptiontreatmentdetails t inner join tblteacherreg t1 on (t.doctorid=t1.RegNO) inner join tbltreatmentmaster t2 on (t.treatmentid=t2.Id) where t.Recptid=@id";
                    if (sqlcon.State == System.Data.ConnectionState.Closed)
                    {
                        sqlcon.Open();
                    }
                    sqlcmddre = new SqlCommand(sysrefno, sqlcon);
                    sqlcmddre.Parameters.AddWithValue("@id", detailid);
                    SqlDataAdapter sqladddre1 = new SqlDataAdapter(sqlcmddre);
                    sqladddre1.Fill(dsdre1);
                    if (dsdre1 != null)
                    {
                        if (dsdre1.Tables[0].Rows.Count != 0)
                        {
                            // Name is printed later as the Doctor Name on the patient details
                            // grid.
                            Name = dsdre1.Tables[0].Rows[0]["Name"].ToString();
                            Eduquali = dsdre1.Tables[0].Rows[0]["Eduquali"].ToString();
                            Registrationno = dsdre1.Tables[0].Rows[0]["Registrationno"].ToString();
                            Treatmentname = dsdre1.Tables[0].Rows[0]["Treatmentname"].ToString();
                        }
                    }
                }
                catch { }
                string Lab_name = "";
                string pincode = "";
                string labaddress = "";
                string phone = "";
                string email = "";
                string web_site = "";
                try
                {
                    // Reads the profile row or rows whose Statusofdepartment is 'ALL'. CONCAT
                    // joins the parts with no separator, so street, city, state and pincode run
                    // together. A Phone of 123 and a Mobile of 456 come back as phone 123456.
                    sqlquery = "SELECT t.Lab_name,concat(t.street,t.city,t.state,t.pincode) as 'address',concat(t.Phone,t.Mobile) as 'phone',t.email as 'email',t.web_site, t.Statusofdepartment, t.Statusfi1, t.[20newrecord5], t.Hospitalregtationno, t.Panno, t.[20newrecord1], t.logo_image, t.nabhlogo FROM   tbllab_profile t where Statusofdepartment='ALL'";
                    if (sqlcon.State == System.Data.ConnectionState.Closed)
                    {
                        sqlcon.Open();
                    }
                    sqlcmddre = new SqlCommand(sqlquery, sqlcon);
                    SqlDataAdapter sqladddre = new SqlDataAdapter(sqlcmddre);
                    sqladddre.Fill(ds);
                    if (ds != null)
                    {
                        // Only the first profile row is used, even if several rows are marked
                        // 'ALL'.
                        if (ds.Tables[0].Rows.Count != 0)
                        {
                            Lab_name = ds.Tables[0].Rows[0]["Lab_name"].ToString();
                            // The header's second line shows the Statusfi1 column, not pincode;
                            // the pincode is already inside address. The lowercase key still
                            // resolves because DataColumnCollection falls back to a
                            // case-insensitive lookup.
                            pincode = ds.Tables[0].Rows[0]["statusfi1"].ToString();

                            labaddress = ds.Tables[0].Rows[0]["address"].ToString();
                            phone = ds.Tables[0].Rows[0]["phone"].ToString();
                            email = ds.Tables[0].Rows[0]["email"].ToString();
                            web_site = ds.Tables[0].Rows[0]["web_site"].ToString();
                        }
                    }
                    // Closes the shared connection. The discharge and section blocks that follow
                    // reopen it through their state checks.
                    sqlcon.Close();
                }
                catch { }
                string date1 = "";
                string dateofoperation = "";
                string timeofoperation = "";
                string nextappointment = "";
                string statusf1 = "";
                string statusf2 = "";
                DataSet ds1 = new DataSet();
                try
                {
                    // Takes discharge data only when the linked visit detail has Status '6'. dod
                    // joins the dd-MM-yyyy date and Time with a dash. Status4 is read as the time
                    // of operation. A NULL nextappointment comes back as DBNull, and ToString
                    // turns that into "", so the next appointment block further down is then
                    // skipped.
                    sysrefno = "select concat(FORMAT(t.currentdiscar,'dd-MM-yyyy'),'-', t.Time) as 'dod',t.dateofoperation,t.Status4,FORMAT(t.nextappointment,'dd-MM-yyyy') as 'nextappointment',t.statusf1,t.statusf2 from tblpatientdischarge t inner join tblreception_detail t1 on (t.patienthid=t1.rep_detailid) where t.patienthid=@id and t1.Status='6'";
                    if (sqlcon.State == System.Data.ConnectionState.Closed)
                    {
                        sqlcon.Open();
                    }
                    sqlcmddre = new SqlCommand(sysrefno, sqlcon);
                    sqlcmddre.Parameters.AddWithValue("@id", detailid);
                    SqlDataAdapter sqladddre1 = new SqlDataAdapter(sqlcmddre);
                    sqladddre1.Fill(ds1);
                    if (ds1 != null)
                    {
                        // As with the other lookups, only the first row is used.
                        if (ds1.Tables[0].Rows.Count != 0)
                        {
                            date1 = ds1.Tables[0].Rows[0]["dod"].ToString();
                            dateofoperation = ds1.Tables[0].Rows[0]["dateofoperation"].ToString();
                            timeofoperation = ds1.Tables[0].Rows[0]["Status4"].ToString();
                            nextappointment = ds1.Tables[0].Rows[0]["nextappointment"].ToString();
                            statusf1 = ds1.Tables[0].Rows[0]["statusf1"].ToString();
                            statusf2 = ds1.Tables[0].Rows[0]["statusf2"].ToString();
                        }
                    }
                }
                catch { }
                DataSet ds12t2p = new DataSet();
                try
                {
                    // Loads the section list. Each row with status1 '0' names a Head, and the loop
                    // further down renders one section per row in ascending status order. Adding,
                    // removing or reordering rows in a100 changes which sections appear and where.
                    sysrefno = "select id,Head,status1,status,STATUS2,STATUS3,new6 from a100 where status1='0' order by status asc";
                    if (sqlcon.State == System.Data.ConnectionState.Closed)
                    {
                        sqlcon.Open();
                    }
                    sqlcmddre = new SqlCommand(sysrefno, sqlcon);
                    SqlDataAdapter sqladddre12t2p = new SqlDataAdapter(sqlcmddre);
                    sqladddre12t2p.Fill(ds12t2p);
                    if (ds12t2p != null)
                    {
                        int countcount12p = ds12t2p.Tables[0].Rows.Count;
                    }
                }
                catch
                {

                }




                // From here the HTML is written in page order. The outer table's thead wraps the
                // whole report and is closed at the very end.
                resultI = "<html xmlns='http://www.w3.org/1999/xhtml'><head id='Head1' runat='server'>    <title>Untitled Page</title>";
                resultI = resultI + "<link rel='stylesheet' href='Stylesheets/bootstrap.min.css'></link>";
                resultI = resultI + "<style type='text/css'> .normal   { font-variant: normal;  font-family:Arial; font-size: 12px; font-weight: normal; } .normal1 { font-variant: normal; font-family:Arial;  font-size: 13px; font-weight: bold;                } </style>";
                resultI = resultI + "</head>";
                resultI = resultI + "<body> <form id='form1' runat='server'>    <div>        <div class='container-fluid'>";
                resultI = resultI + "<div class='bluediv'>";
                resultI = resultI + "<table style='width:100%; margin-left: 3%' border='0'> <thead>";
                resultI = resultI + "<tr> <td colspan='4'> <table  border='0' style='width:100%'>";
                resultI = resultI + "<tbody> <tr>";
                string webRootPath = _webHostEnvironment.WebRootPath;

                // Header block: the lab name in large type, then the Statusfi1 value, address,
                // phone, email and website, each centred on its own row.
                resultI = resultI + "<td style='text-align:center; width:80%'><font face='Arial' size='6'><b>" + Lab_name + "</b></font></td></tr>";
                resultI = resultI + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + pincode + "</font></td></tr>";
                resultI = resultI + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + labaddress + "</font></td></tr>";
                resultI = resultI + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + phone + "</font></td></tr>";
                resultI = resultI + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + email + "</font></td></tr>";
                resultI = resultI + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + web_site + "</font></td></tr>";
                resultI = resultI + "  </tbody></table></td></tr>";
                // Opens the nested patient details table. It has four columns, and the label and
                // value widths of 17, 40, 17 and 26 percent add up to 100.
                resultI = resultI + " <tr><td colspan='4'><table style='width:100%;' class='patient_details' border='0'><tbody>";
                resultI = resultI + "<tr> <td colspan='4' style='border-bottom:1px solid black;'></td></tr>";

                resultI = resultI + "<tr><td colspan='4'> <div>";
                resultI = resultI + "<table style='width:100%;' border='0'><tbody><tr><td style='text-align:center;padding:6px;' colspan='4' ><span>Discharge Summary</span></td></tr>";


                // UHID comes from the goudno column, and the birthdate cell comes from the birth
                // alias (t1.checkdate).
                resultI = resultI + "<tr> <td style='width:17%' class='normal1'>UHID:</td><td style='text-align:left; width:40%' class='normal'>" + uhidno + "</td> <td style='width:17%' class='normal1'>Birthdate.:</td><td style='text-align:left; width:26%' class='normal'> " + birthdate + "</td></tr>";
                resultI = resultI + "<tr> <td style='width:17%' class='normal1'>Patient Name:</td><td style='text-align:left; width:40%' class='normal'>" + patientname + "</td> <td style='width:17%' class='normal1'>Doctor Name: </td><td style='text-align:left; width:26%' class='normal'> " + Name + "</td></tr>";

                // The Gender cell prints the combined age/sex text built by the first query.
                resultI = resultI + "<tr> <td style='width:17%' class='normal1'>Gender:</td><td style='text-align:left; width:40%' class='normal'>" + age + "</td> <td style='width:17%' class='normal1'> Contact No: </td><td style='text-align:left; width:26%' class='normal'>" + mobileno + "</td></tr>";


                // These two cells show the values aliased pancard and voteridcard in the first
                // query.
                resultI = resultI + "<tr> <td style='width:17%' class='normal1'>ABHA No.:</td><td style='text-align:left; width:40%' class='normal'>" + pancard + "</td>" +
                    "<td style='width:17%' class='normal1'>ABHA Address:</td><td style='text-align:left; width:26%' class='normal'> " + voteridcard + "</td></tr>";

                // Address spans the remaining three columns so long addresses can wrap across the
                // row.
                resultI = resultI + "<tr> <td style='width:17%' class='normal1'>Address:</td><td style='text-align:left; width:80%' colspan='3' class='normal'>" + address + "</td></tr>";
                resultI = resultI + "<tr> <td colspan='4' style='border-bottom:1px solid black;'></td></tr>";

                // Each a100 row's Head is compared exactly, including case and spacing, against
                // the known section names. A Head that matches none of them adds nothing. The
                // VITALS branch has no try of its own, so a failure there reaches the outer catch
                // and returns 500, while the other branches swallow their errors and simply skip
                // the section.
                for (int m1 = 0; m1 < ds12t2p.Tables[0].Rows.Count; m1++)
                {
                    if (ds12t2p.Tables[0].Rows[m1]["Head"].ToString() == "VITALS")
                    {
                        DataSet dsdtoi1 = new DataSet();
                        // Reads examination results for this patient that have status 0 and the
                        // active year. Only checkups grouped as 'Vital Signs' or 'Body
                        // Measurement' are included, ordered by checkup id. Status7 carries the
                        // group name and Status6 the unit.
                        sqlquery = "select  t1.Name as 'Name',t.resulat as 'Result',t1.Status7,t1.Status6 from tbldischagetonexaminationdetails t inner join tblcheckup t1 on (t.checkup=t1.Id)  where t.patientid=@id and t.status=0  and t.FinancialYear=@year and (t1.status7='Vital Signs' or t1.status7='Body Measurement') ORDER BY t1.id asc";
                        if (sqlcon.State == System.Data.ConnectionState.Closed)
                        {
                            sqlcon.Open();
                        }
                        sqlcmddre = new SqlCommand(sqlquery, sqlcon);
                        sqlcmddre.Parameters.AddWithValue("@id", detailid);
                        sqlcmddre.Parameters.AddWithValue("@year", activesession);
                        SqlDataAdapter sqladddre = new SqlDataAdapter(sqlcmddre);
                        sqladddre.Fill(dsdtoi1);
                        if (dsdtoi1 != null)
                        {
                            if (dsdtoi1.Tables[0].Rows.Count != 0)
                            {
                                string namesnotq = "";
                                // Tracks the group currently being printed, so that a header row
                                // is written each time the group changes.
                                string namesnleadq = "";
                                for (int m2 = 0; m2 < dsdtoi1.Tables[0].Rows.Count; m2++)
                                {
                                    string namejkw = dsdtoi1.Tables[0].Rows[m2]["Name"].ToString();
                                    string Resultjkw = dsdtoi1.Tables[0].Rows[m2]["Result"].ToString();
                                    string Status7jkw = dsdtoi1.Tables[0].Rows[m2]["Status7"].ToString();

                                    string Status6jkw = dsdtoi1.Tables[0].Rows[m2]["Status6"].ToString();


                                    // First row: print its group header, a rule, then the row.
                                    // Same group: print just the row. New group: print a rule, the
                                    // new header, a rule, then the row. For example, Pulse and BP
                                    // under Vital Signs followed by Height under Body Measurement
                                    // give one header, two rows, a rule, a second header, a rule
                                    // and Height. Because of this, the ordering must keep each
                                    // group's rows together; if a group reappears later, its
                                    // header is printed again.
                                    if (namesnleadq == "")
                                    {
                                        namesnleadq = Status7jkw;
                                        resultI = resultI + " <tr><td colspan='2' class='normal1'><b>" + Status7jkw + "</b></td><td colspan='1' class='normal1'>Value</td><td colspan='1' class='normal1'>Unit</td></tr>";
                                        resultI = resultI + "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                                        resultI = resultI + " <tr><td colspan='2' class='normal'>" + namejkw + "</td><td colspan='1' class='normal'>" + Resultjkw + "</td><td colspan='1' class='normal'>" + Status6jkw + "</td></tr> ";


                                    }
                                    else if (namesnleadq == Status7jkw)
                                    {
                                        resultI = resultI + " <tr><td colspan='2' class='normal'>" + namejkw + "</td><td colspan='1' class='normal'>" + Resultjkw + "</td><td colspan='1' class='normal'>" + Status6jkw + "</td></tr> ";

                                    }
                                    else
                                    {
                                        namesnleadq = Status7jkw;
                                        resultI = resultI + "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr>";

                                        resultI = resultI + " <tr><td colspan='2' class='normal1'><b>" + Status7jkw + "</b></td><td colspan='1' class='normal1'>Value</td><td colspan='1' class='normal1'>Unit</td></tr>";

                                        resultI = resultI + "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                                        resultI = resultI + " <tr><td colspan='2' class='normal'>" + namejkw + "</td><td colspan='1' class='normal'>" + Resultjkw + "</td><td colspan='1' class='normal'>" + Status6jkw + "</td></tr> ";
                                    }




                                }
                            }
                        }


                        // A closing rule is added after the vitals section even when no vitals
                        // rows were found.
                        resultI = resultI + "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                    }//Medical History
                    else if (ds12t2p.Tables[0].Rows[m1]["Head"].ToString() == "MEDICAL HISTORY")
                    {
                        try
                        {
                            // Distinct diagnosis texts for the patient. Unlike the other sections,
                            // this query has no financial year filter.
                            sysrefno = "select distinct t1.dignosis as 'diagnosis' from tblDischargediagnosis t inner join tbldiagnosisprovisional t1 on(t.dignosisname=t1.id) where t.patientid=@id";
                            if (sqlcon.State == System.Data.ConnectionState.Closed)
                            {
                                sqlcon.Open();
                            }
                            DataSet dsvijaal = new DataSet();
                            sqlcmddre = new SqlCommand(sysrefno, sqlcon);
                            sqlcmddre.Parameters.AddWithValue("@id", detailid);
                            SqlDataAdapter sqladddre1 = new SqlDataAdapter(sqlcmddre);
                            sqladddre1.Fill(dsvijaal);
                            if (dsvijaal != null)
                            {
                                if (dsvijaal.Tables[0].Rows.Count != 0)
                                {
                                    for (int yh = 0; yh < dsvijaal.Tables[0].Rows.Count; yh++)
                                    {
                                        string anandq = dsvijaal.Tables[0].Rows[yh]["diagnosis"].ToString();
                                        if (anandq != "")
                                        {
                                            // The heading is written only together with row 0, so
                                            // it appears only when the first row's text is
                                            // non-empty. Empty texts are skipped without adding a
                                            // row.
                                            if (yh == 0)
                                            {
                                                // The heading text is the Head value from a100
                                                // itself, so renaming it there changes the printed
                                                // title.
                                                resultI = resultI + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + ds12t2p.Tables[0].Rows[m1]["Head"].ToString() + "</b></td></tr>";
                                                resultI = resultI + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + anandq + " </td></tr>";

                                            }
                                            else
                                            {
                                                resultI = resultI + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + anandq + " </td></tr>";
                                            }
                                        }
                                    }

                                }
                            }
                        }
                        catch { }
                    }
                    //Procedures
                    else if (ds12t2p.Tables[0].Rows[m1]["Head"].ToString() == "PROCEDURES")
                    {
                        try
                        {
                            // Distinct procedure texts for the patient, restricted to the active
                            // financial year.
                            sysrefno = "select Distinct t1.text from tbldischargesurgicalprocedure t inner join zzztblSURGICALPRO t1 on(t.patientdiagnosis=t1.id) where t.patientid=@id and t.FinancialYear=@year";
                            DataSet dsvijaal = new DataSet();
                            // There is no open check in this block. It relies on the connection
                            // left open by the earlier discharge, a100 or vitals blocks in this
                            // same request.
                            sqlcmddre = new SqlCommand(sysrefno, sqlcon);
                            sqlcmddre.Parameters.AddWithValue("@id", detailid);
                            sqlcmddre.Parameters.AddWithValue("@year", activesession);
                            SqlDataAdapter sqladddre1 = new SqlDataAdapter(sqlcmddre);
                            sqladddre1.Fill(dsvijaal);
                            if (dsvijaal != null)
                            {
                                if (dsvijaal.Tables[0].Rows.Count != 0)
                                {
                                    for (int yh = 0; yh < dsvijaal.Tables[0].Rows.Count; yh++)
                                    {
                                        string anandq = dsvijaal.Tables[0].Rows[yh]["text"].ToString();
                                        if (anandq != "")
                                        {
                                            if (yh == 0)
                                            {
                                                resultI = resultI + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + ds12t2p.Tables[0].Rows[m1]["Head"].ToString() + "</b></td></tr>";
                                                resultI = resultI + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + anandq + " </td></tr>";

                                            }
                                            else
                                            {
                                                resultI = resultI + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + anandq + " </td></tr>";
                                            }
                                        }
                                    }

                                }
                            }
                        }
                        catch { }
                    }

                    else if (ds12t2p.Tables[0].Rows[m1]["Head"].ToString() == "CHIEF COMPLAINT")
                    {
                        try
                        {
                            // Distinct symptom names for the patient in the active year. They are
                            // rendered with the same heading-on-first-row pattern as the other
                            // list sections.
                            sysrefno = "select Distinct t1.Symptiomname from tbldischargefinaltablewithdoctorfindinP t inner join tblsymptionmaster t1 on(t.patientdiagnosis=t1.id) where t.patientid=@id and t.FinancialYear=@year";
                            DataSet dsvijaal = new DataSet();
                            sqlcmddre = new SqlCommand(sysrefno, sqlcon);
                            sqlcmddre.Parameters.AddWithValue("@id", detailid);
                            sqlcmddre.Parameters.AddWithValue("@year", activesession);
                            SqlDataAdapter sqladddre1 = new SqlDataAdapter(sqlcmddre);
                            sqladddre1.Fill(dsvijaal);
                            if (dsvijaal != null)
                            {
                                if (dsvijaal.Tables[0].Rows.Count != 0)
                                {
                                    for (int yh = 0; yh < dsvijaal.Tables[0].Rows.Count; yh++)
                                    {
                                        string anandq = dsvijaal.Tables[0].Rows[yh]["Symptiomname"].ToString();
                                        if (anandq != "")
                                        {
                                            if (yh == 0)
                                            {
                                                resultI = resultI + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + ds12t2p.Tables[0].Rows[m1]["Head"].ToString() + "</b></td></tr>";
                                                resultI = resultI + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + anandq + " </td></tr>";

                                            }
                                            else
                                            {
                                                resultI = resultI + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + anandq + " </td></tr>";
                                            }
                                        }
                                    }

                                }
                            }
                        }
                        catch { }
                    }
                    else if (ds12t2p.Tables[0].Rows[m1]["Head"].ToString() == "INVESTIGATION")
                    {
                        try
                        {
                            // The year filter on this table uses its column Finaalyear, as named,
                            // rather than FinancialYear.
                            sysrefno = "select Distinct t1.investigation from a11atbldischargeinvestigation t inner join a1investigation t1 on(t.investigationid=t1.id) where t.patientid=@id and t.Finaalyear=@year";
                            DataSet dsvijaal = new DataSet();
                            sqlcmddre = new SqlCommand(sysrefno, sqlcon);
                            sqlcmddre.Parameters.AddWithValue("@id", detailid);
                            sqlcmddre.Parameters.AddWithValue("@year", activesession);
                            SqlDataAdapter sqladddre1 = new SqlDataAdapter(sqlcmddre);
                            sqladddre1.Fill(dsvijaal);
                            if (dsvijaal != null)
                            {
                                if (dsvijaal.Tables[0].Rows.Count != 0)
                                {
                                    for (int yh = 0; yh < dsvijaal.Tables[0].Rows.Count; yh++)
                                    {
                                        string anandq = dsvijaal.Tables[0].Rows[yh]["investigation"].ToString();
                                        if (anandq != "")
                                        {
                                            if (yh == 0)
                                            {
                                                resultI = resultI + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + ds12t2p.Tables[0].Rows[m1]["Head"].ToString() + "</b></td></tr>";
                                                resultI = resultI + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + anandq + " </td></tr>";

                                            }
                                            else
                                            {
                                                resultI = resultI + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + anandq + " </td></tr>";
                                            }
                                        }
                                    }

                                }
                            }
                        }
                        catch { }
                    }
                    else if (ds12t2p.Tables[0].Rows[m1]["Head"].ToString() == "ALLERGIES")
                    {
                        try
                        {
                            // Distinct texts from tbldischargedetailsnewtableadddother5, reached
                            // through the link table's coursesinthehospotal column. The patient
                            // and year filters apply to that link table (t1), not to t.
                            sysrefno = "select Distinct t.stattusofpatientcoursehospital from tbldischargedetailsnewtableadddother5 t inner join tbldischargefinaltabledischargedetailsdnew11newtableaddother5 t1 on(t.id=t1.coursesinthehospotal) where t1.patientid=@id and t1.FinancialYear=@year";
                            DataSet dsvijaal = new DataSet();
                            sqlcmddre = new SqlCommand(sysrefno, sqlcon);
                            sqlcmddre.Parameters.AddWithValue("@id", detailid);
                            sqlcmddre.Parameters.AddWithValue("@year", activesession);
                            SqlDataAdapter sqladddre1 = new SqlDataAdapter(sqlcmddre);
                            sqladddre1.Fill(dsvijaal);
                            if (dsvijaal != null)
                            {
                                if (dsvijaal.Tables[0].Rows.Count != 0)
                                {
                                    for (int yh = 0; yh < dsvijaal.Tables[0].Rows.Count; yh++)
                                    {
                                        string anandq = dsvijaal.Tables[0].Rows[yh]["stattusofpatientcoursehospital"].ToString();
                                        if (anandq != "")
                                        {
                                            if (yh == 0)
                                            {
                                                resultI = resultI + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + ds12t2p.Tables[0].Rows[m1]["Head"].ToString() + "</b></td></tr>";
                                                resultI = resultI + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + anandq + " </td></tr>";

                                            }
                                            else
                                            {
                                                resultI = resultI + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + anandq + " </td></tr>";
                                            }
                                        }
                                    }

                                }
                            }
                        }
                        catch { }
                    }
                    else if (ds12t2p.Tables[0].Rows[m1]["Head"].ToString() == "FAMILY HISTORY")
                    {
                        try
                        {
                            // This query has no DISTINCT, so repeated entries print once per row.
                            // Its cells use 100% width instead of the 90% used by the other list
                            // sections.
                            sysrefno = "select t1.stattusofpatientcoursehospital from tbldischargefinaltablefamilyhistory t inner join tblfamilyhisory t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@id and t.FinancialYear=@year";
                            DataSet dsvijaal = new DataSet();
                            sqlcmddre = new SqlCommand(sysrefno, sqlcon);
                            sqlcmddre.Parameters.AddWithValue("@id", detailid);
                            sqlcmddre.Parameters.AddWithValue("@year", activesession);
                            SqlDataAdapter sqladddre1 = new SqlDataAdapter(sqlcmddre);
                            sqladddre1.Fill(dsvijaal);
                            if (dsvijaal != null)
                            {
                                if (dsvijaal.Tables[0].Rows.Count != 0)
                                {
                                    for (int yh = 0; yh < dsvijaal.Tables[0].Rows.Count; yh++)
                                    {
                                        string anandq = dsvijaal.Tables[0].Rows[yh]["stattusofpatientcoursehospital"].ToString();
                                        if (anandq != "")
                                        {
                                            if (yh == 0)
                                            {
                                                resultI = resultI + " <tr class='normal1'><td style='width:100%' colspan='4'><b>" + ds12t2p.Tables[0].Rows[m1]["Head"].ToString() + "</b></td></tr>";
                                                resultI = resultI + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + anandq + " </td></tr>";

                                            }
                                            else
                                            {
                                                resultI = resultI + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + anandq + " </td></tr>";
                                            }
                                        }
                                    }

                                }
                            }
                        }
                        catch { }
                    }
                }



                // Closes the table that holds the header rows, the vitals and the list sections.
                resultI = resultI + "</tbody></table></div></td></tr>";

                string med = "";
                DataSet ds1t = new DataSet();
                // Medicine rows for this visit and year, ordered by recmedicineopdsid. The inner
                // joins drop any row that lacks a matching medicine, feature or dosage record.
                // Nooftimes is the dosage name. Feature_name is blank when the dosage is 'None'.
                // No of Days carries t.field3.
                sqlquery = "select t1.id, t1.Medicinename as 'Medicinename',t3.Dosage as 'Nooftimes',(case when t3.Dosage='None' then t.Morning else (Concat('(',t3.Dosage,') ',(case when t.Morning ='0' then '' else concat('M','-',t3.noofdosage,', ')end ),(case when t.Afternoon ='0' then '' else concat('A','-',t3.Status1,', ')end ),(case when t.Evening ='0' then '' else concat('E','-',t3.Status2,', ')end ),(case when t.Night ='0' then '' else concat('N','-',t3.Status3,', ')end )) )end )as 'mm',(case when t3.Dosage='None' then '' else t2.Feature_name end) as 'Feature_name',(case when t.field3='Regular' then'Regular' else t.field3 end) as 'No of Days',t2.Status5,t.Status3,t.Status7,t.Status6 from tbldischagetmedicicaldetails1dishcarge t inner join medicinemaster t1 on (t.medicineid=t1.id) inner join medicinefeature_master t2 on (t.wayofuse=t2.Feature_Id) inner join tbldosage t3  on(t.Disageid=t3.Id ) where t.Recptid=@id and t.FinancialYear=@year order by t.recmedicineopdsid asc";
                // This block has no try of its own, so a query failure goes to the outer catch and
                // the whole request returns 500.
                if (sqlcon.State == System.Data.ConnectionState.Closed)
                {
                    sqlcon.Open();
                }
                sqlcmddre = new SqlCommand(sqlquery, sqlcon);
                sqlcmddre.Parameters.AddWithValue("@id", detailid);
                sqlcmddre.Parameters.AddWithValue("@year", activesession);
                SqlDataAdapter sqladdd1t = new SqlDataAdapter(sqlcmddre);
                sqladdd1t.Fill(ds1t);
                if (ds1t != null)
                {
                    if (ds1t.Tables[0].Rows.Count != 0)
                    {
                        med = "1";
                        string diagaya = "";
                        int countcount = 0;

                        // Each row adds one numbered line to the Rx table. The table header is
                        // written together with the first row.
                        for (int v1 = 0; v1 < ds1t.Tables[0].Rows.Count; v1++)
                        {
                            string hp = "";
                            string Threetd = "";
                            string dhtd = "";
                            string med1 = "";
                            med1 = ds1t.Tables[0].Rows[v1]["Medicinename"].ToString();
                            string do1 = "";
                            string do2 = "";
                            do2 = "Dosage";
                            // The Dosage column shows the dosage name from tbldosage, not a
                            // computed schedule.
                            do1 = ds1t.Tables[0].Rows[v1]["Nooftimes"].ToString();
                            string no1 = "";
                            string no2 = "";
                            no2 = "Duration";
                            no1 = ds1t.Tables[0].Rows[v1]["No of Days"].ToString();
                            string qty = "";
                            string hg1 = "";
                            hg1 = "Qty";
                            qty = ds1t.Tables[0].Rows[v1]["Status3"].ToString();
                            string wu = "";
                            string wu1 = "";
                            wu1 = "Way of Use";
                            wu = ds1t.Tables[0].Rows[v1]["Feature_name"].ToString().Replace("'", "''");
                            string Status5 = "";
                            try
                            {
                                Status5 = ds1t.Tables[0].Rows[v1]["Status5"].ToString();
                            }
                            catch { }

                            string Status6 = "1";
                            try
                            {
                                Status6 = ds1t.Tables[0].Rows[v1]["Status6"].ToString();
                                if (Status6 == "")
                                {
                                    Status6 = "1";
                                }
                            }
                            catch { }
                            string Status7 = "";
                            diagaya = "Belderen";
                            // Rows with an empty medicine name are skipped and do not take a
                            // number. countcount counts only the printed lines, so three named
                            // medicines print as 1), 2) and 3) even if an empty row falls between
                            // them.
                            if (med1 != "")
                            {
                                try
                                {
                                    // The Rx heading, its rules and the column titles are emitted
                                    // only with row 0. This happens only when that row's medicine
                                    // name is non-empty.
                                    if (v1 == 0)
                                    {
                                        countcount = countcount + 1;
                                        resultI = resultI + "<tr>";
                                        resultI = resultI + "<td colspan='5'><table style='width:100%; ' border='0' ><tbody><tr><td style='width:50%' colspan='4' class='normal1'>Rx</td></tr>";
                                        resultI = resultI + "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                                        resultI = resultI + "<tr><td style='width:60%' class='normal1' colspan='2'>Medicine</td><td style='width:5%' class='normal1'>" + do2 + "</td><td style='width:20%' class='normal1'>" + wu1 + "</td><td style='width:10%' class='normal1'>" + no2 + "</td></tr>";
                                        resultI = resultI + "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                                        resultI = resultI + "<tr><td style='width:60%' class='normal' colspan='2'>" + countcount.ToString() + ") " + med1 + "</td><td style='width:5%' class='normal'>" + do1 + "</td><td style='width:20%' class='normal'>" + wu + "</td><td style='width:10%' class='normal'>" + no1 + "</td></tr>";



                                    }
                                    else
                                    {
                                        countcount = countcount + 1;
                                        resultI = resultI + "<tr><td style='width:60%' class='normal' colspan='2'>" + countcount.ToString() + ") " + med1 + "</td><td style='width:5%' class='normal'>" + do1 + "</td><td style='width:20%' class='normal'>" + wu + "</td><td  style='width:10%' class='normal'>" + no1 + "</td></tr>";

                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
                // Closes the nested Rx table that was opened with the first medicine row.
                if (ds1t != null && ds1t.Tables[0].Rows.Count > 0)
                {
                    resultI = resultI + " </tbody></table> </td></tr>";
                }
                resultI = resultI + "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                // Shown only when the discharge query returned a next appointment date. The cell
                // prints statusf1 and statusf2 rather than the formatted date.
                if (nextappointment != "")
                {
                    resultI = resultI + " <tr class='normal1'><td style='width:100%; text-align:left;' colspan='4'>Next Appointment Date</td></tr>";
                    resultI = resultI + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + statusf1 + " " + statusf2 + " </td></tr>";
                }
                // Closes the patient details table opened after the header.
                resultI = resultI + "</tbody></table></td></tr>";
                // Footer table: two non-breaking-space rows add vertical space before the
                // signature line.
                resultI = resultI + "<tr><td colspan='4'><div><table style='width:100%;' border='0'><tbody>";
                resultI = resultI + "<tr><td style='text-align:left;' width='80%' colspan='5'><b>&nbsp;</b></td></tr>";
                resultI = resultI + "<tr><td style='text-align:left;' width='80%' colspan='5'><b>&nbsp;</b></td></tr>";

                // Prints the current user's full name from Global on the left and "For" plus the
                // lab name on the right.
                resultI = resultI + "<tr><td style='text-align:left;' width='5%' class='normal1' colspan='2'>Prepare By:" + Global.User_FullName + "</td>" +
                                             "<td style='text-align:right;' width='60%' colspan='3' class='normal1'> For " + Lab_name.ToString() + "</td></tr>";

                resultI = resultI + "</tbody></table></div></td></tr>";
                // Closes the outer thead, the table, the container divs, the form and the
                // document, in that order.
                resultI = resultI + " </thead></table>  </div></div>    </div>    </form></body></html>";
            }
            catch
            {
                // Any exception not caught by an inner try ends up here and returns a bare 500
                // with no PDF. Examples are a null data1 or a failure in the vitals or medicine
                // queries.
                return StatusCode(StatusCodes.Status500InternalServerError);
            }
            // The finished HTML and the base64 logo string from Global are passed to the PDF
            // helper, and its returned bytes become the response body.
            byte[] pdfBytes = HtmltoPDF.ValnelorPDF.GeneratePdfwithlogo(resultI, Global.logoimagebase64stringfinald);//logo image base64 string
            // The application/pdf content type and the DischargeSummary.pdf file name are sent
            // with the bytes, so the browser treats the response as a file download.
            return File(pdfBytes.ToArray(), "application/pdf", "DischargeSummary.pdf");
        }
    }
}
