/*
 * Renders an outpatient prescription for one reception id as an HTML page, turns it into a PDF and
 * returns it as a file download. The action first reads the patient header from the reception
 * tables, the doctor from the treatment details and the visit date from the OPD table. It then
 * walks an ordered list of section rows and runs one query per recognised heading, appending table
 * rows to a single growing HTML string. Every query shares one connection and the same reception
 * id parameter, and most section queries also filter on the visit date and the active session. The
 * finished markup goes to the PDF generator, whose base64 output is kept in pdfbyteforsavetimepdf
 * so the private wrapper at the end can reuse the same build without returning a file.
 */
using Hl7.Fhir.Utility;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Bcpg;
using System.Data;
using System.Drawing;
using WebApplication1.Models;
namespace WebApplication1.Controllers
{
    public partial class OPDPriscriptionController : Controller
    {
        public IActionResult OPDPriscriptionreportnewreport(string data1)
        {
            string Recptid = data1.ToString();
            string qry = "";
            // The connection is opened before the first query and, through the using declaration,
            // disposed only when the method returns. Every later query reuses it.
            string sqlconn = _configuration.GetConnectionString("DatabaseConnection");
            using Microsoft.Data.SqlClient.SqlConnection myconnection = new Microsoft.Data.SqlClient.SqlConnection(sqlconn);
            Microsoft.Data.SqlClient.SqlCommand mycommand = new Microsoft.Data.SqlClient.SqlCommand();
            // Header fields default to empty strings, so when the reception lookup finds no row or
            // throws, the header cells are still printed, just blank.
            string ssn = "", PatientName = "", DateOfBirth = "", phonenumber = "", Address = "", age = "";
            System.Data.DataSet dsssn = new DataSet();
            string crnum = "", panumber = "";
            try
            {
                // Joins the reception detail row to its parent reception by repid. abhaaddress
                // comes back as voteridcard and abhanumber as pancard, and the reads below use
                // those aliases. SQL Server formats the date as dd-MM-yyyy, and age is age and sex
                // joined by a slash, so 34 and M give 34/M.
                qry = "select t.abhaaddress as 'voteridcard',t.abhanumber as 'pancard',t.goudno,FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',t1.Patientname,t1.phno,t1.address,CONCAT(t1.patinetage,'/',t1.sex) as 'age' from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@recptid";
                // This State check is repeated before every query so that the one connection
                // carries all lookups. A connection that is already open is left open by Fill, so
                // it stays open until disposal.
                if (myconnection.State == ConnectionState.Closed)
                {
                    myconnection.Open();
                }
                mycommand = new Microsoft.Data.SqlClient.SqlCommand(qry, myconnection);
                mycommand.Parameters.AddWithValue("@recptid", Recptid);
                Microsoft.Data.SqlClient.SqlDataAdapter da = new Microsoft.Data.SqlClient.SqlDataAdapter(mycommand);
                da.Fill(dsssn);
                // Only the first row is used. Every value is HTML-encoded because it is later
                // pasted straight into the page markup; a name such as A&B becomes A&amp;B.
                if (dsssn != null && dsssn.Tables[0].Rows.Count > 0)
                {
                    // panumber takes the ABHA number (alias pancard) and crnum takes the ABHA
                    // address (alias voteridcard); both print in the ABHA row of the header.
                    panumber = System.Net.WebUtility.HtmlEncode(dsssn.Tables[0].Rows[0]["pancard"].ToString());
                    crnum = System.Net.WebUtility.HtmlEncode(dsssn.Tables[0].Rows[0]["voteridcard"].ToString());
                    ssn = System.Net.WebUtility.HtmlEncode(dsssn.Tables[0].Rows[0]["goudno"].ToString());
                    PatientName = System.Net.WebUtility.HtmlEncode(dsssn.Tables[0].Rows[0]["Patientname"].ToString());
                    // DateOfBirth receives the formatted Currentdate of the reception detail and
                    // is printed beside the Date label, not as a birth date.
                    DateOfBirth = System.Net.WebUtility.HtmlEncode(dsssn.Tables[0].Rows[0]["dated"].ToString());
                    phonenumber = System.Net.WebUtility.HtmlEncode(dsssn.Tables[0].Rows[0]["phno"].ToString());
                    age = System.Net.WebUtility.HtmlEncode(dsssn.Tables[0].Rows[0]["age"].ToString());
                    Address = System.Net.WebUtility.HtmlEncode(dsssn.Tables[0].Rows[0]["address"].ToString());
                }
            }
            catch
            {

            }
            // Fallback visit date: today's date rendered as yyyy-MM-dd, produced by formatting a
            // short-date string and parsing it back under the current culture. The OPD row's date
            // replaces it below when one exists, and the result becomes the @date filter for most
            // section queries.
            string date = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string name = "", sur = "", graduate = "", reg = "";
            DataSet docdts = new DataSet();
            try
            {
                // Doctor details come from the treatment row for this reception, joined to the
                // registration table on doctorid = RegNO. Name, qualification and registration
                // number fill the signature block at the bottom.
                qry = "select t1.Name,t1.Eduquali,t1.Registrationno from tblreceptiontreatmentdetails t inner join tblteacherreg t1 on (t.doctorid=t1.RegNO) where t.Recptid=@recptid";
                if (myconnection.State == ConnectionState.Closed)
                {
                    myconnection.Open();
                }
                mycommand = new Microsoft.Data.SqlClient.SqlCommand(qry, myconnection);
                mycommand.Parameters.AddWithValue("@recptid", Recptid);
                Microsoft.Data.SqlClient.SqlDataAdapter da = new Microsoft.Data.SqlClient.SqlDataAdapter(mycommand);
                da.Fill(docdts);
                // When the reception has several treatment rows, only the first doctor returned is
                // used.
                if (docdts != null && docdts.Tables[0].Rows.Count > 0)
                {
                    name = System.Net.WebUtility.HtmlEncode(docdts.Tables[0].Rows[0]["Name"].ToString());
                    sur = System.Net.WebUtility.HtmlEncode(docdts.Tables[0].Rows[0]["Eduquali"].ToString());
                    reg = System.Net.WebUtility.HtmlEncode(docdts.Tables[0].Rows[0]["Registrationno"].ToString());
                }
            }
            catch
            {
            }
            // dt is read twice: here for the visit date, and near the end for the referral line.
            DataSet dt = new DataSet();
            // Currenttime is cut to its day in yyyy-MM-dd, the same shape as the fallback, so
            // section queries see one date format whichever source wins. This lookup sits outside
            // any try block, so an exception here propagates out of the action instead of leaving
            // defaults.
            qry = "select Patientname,Status1,Format(Currenttime,'yyyy-MM-dd') as 'dateddd' from tblopdtable where Patientid=@recptid";
            if (myconnection.State == ConnectionState.Closed)
            {
                myconnection.Open();
            }
            mycommand = new Microsoft.Data.SqlClient.SqlCommand(qry, myconnection);
            mycommand.Parameters.AddWithValue("@recptid", Recptid);
            Microsoft.Data.SqlClient.SqlDataAdapter ad = new Microsoft.Data.SqlClient.SqlDataAdapter(mycommand);
            ad.Fill(dt);
            // Without an OPD row, date keeps today's value, and the date-filtered sections then
            // show only entries recorded under today's date.
            if (dt != null && dt.Tables[0].Rows.Count > 0)
            {
                date = dt.Tables[0].Rows[0]["dateddd"].ToString();
            }
            // From here the page is one string built by appending. The order of appends is the
            // order of rows in the PDF, and opening and closing tags must pair up across separate
            // appends.
            string pagecontents = "<html xmlns='http://www.w3.org/1999/xhtml'><head id='Head1' runat='server'>" +
                      "    <title>Untitled Page</title>";
            pagecontents = pagecontents + "<link rel='stylesheet' href='Stylesheets/bootstrap.min.css'></link>";
            // normal is the 12px plain style used for values, and normal1 is the 15px bold style
            // used for labels and section headings; the cells below pick one of these two classes.
            pagecontents = pagecontents + "<style type='text/css'> .normal   { font-variant: normal;  font-family:Arial; font-size: 12px; font-weight: normal; } .normal1 { font-variant: normal; font-family:Arial;  font-size: 15px; font-weight: bold;                } </style>";

            pagecontents = pagecontents + "</head>";
            pagecontents = pagecontents + "<body> <form id='form1' runat='server'>" +
   "    <div>" +
   "        <div class='container-fluid'>";
            // The whole report sits in one outer table whose thead holds the header and every
            // section row; it is closed only at the very end of the markup.
            pagecontents = pagecontents + "<div class='bluediv'>";
            pagecontents = pagecontents + "<table style='width:100%; margin-left: 3%'> <thead>";
            pagecontents = pagecontents + "<tr> <td id='commp'> <table id='print_heading'>";
            pagecontents = pagecontents + "<tbody> <tr> <td width='25%' id='COmpany1'>";
            // The logo is referenced by a file-system path under the web root, not by a URL, so
            // the image source in the markup is a local path ending in mainimage1/logoc.png.
            string folderName1 = _webHostEnvironment.WebRootPath;
            string imageUrl = System.IO.Path.Combine(folderName1, "mainimage1", "logoc.png");
            pagecontents = pagecontents + ("<img src='" + imageUrl + "' style='width:120px;height:120px;margin-top:10px;'></img>");

            pagecontents = pagecontents + "</td>";
            pagecontents = pagecontents + "<td colspan='2' id='COmpany2'>";
            // The block beside the logo is rows of non-breaking spaces; it only reserves vertical
            // space in the header.
            pagecontents = pagecontents + "<table> <tbody> <tr id='company_name'> <td><font face='Arial' size='5'>&nbsp;</font></td> </tr>";

            pagecontents = pagecontents + "<tr><td colspan='2'>&nbsp;</td></tr>";
            pagecontents = pagecontents + "<tr><td> &nbsp; </td></tr>";
            pagecontents = pagecontents + "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
            pagecontents = pagecontents + "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
            pagecontents = pagecontents + "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
            pagecontents = pagecontents + " </tbody> </table>";
            pagecontents = pagecontents + "</td></tr> <tr><td colspan='3' style='text-align:right;padding:3px;'></td></tr> </tbody></table></td></tr>";

            // Summary title, then a four-column label/value grid with UHID, date, name, contact
            // number, address and age taken from the encoded reception fields.
            pagecontents = pagecontents + " <tr><td colspan='3'><table style='width:100%;' border='0'><tbody><tr><td style='text-align:center;padding:6px;' colspan='4' ><span>  Prescription Record Summary</span></td></tr> <tr> <td style='width:16%' class='normal1'>UHID:</td><td style='text-align:left; width:40%'  class='normal'>" + ssn + "</td> <td style='width:18%'  class='normal1'>Date:</td><td style='text-align:left; width:28%' class='normal'> " + DateOfBirth + "</td></tr><tr> <td style='width:16%' class='normal1'>Patient Name:</td><td style='text-align:left; width:40%' class='normal'>" + PatientName + "</td><td style='width:18%' class='normal1'>Contact No:</td><td style='text-align:left; width:28%' class='normal'> " + phonenumber + "</td></tr><tr> <td style='width:16%' class='normal1'>Address:</td><td style='text-align:left; width:40%' class='normal'>" + Address + "</td><td style='width:18%' class='normal1'>Age:</td><td style='text-align:left; width:28%' class='normal'> " + age + "</td></tr>";
            // A last header row holds the two ABHA values, and a full-width bottom border then
            // separates the patient block from the sections.
            pagecontents = pagecontents + "<tr> <td style='width:16%' class='normal1'>ABHA No.:</td><td style='text-align:left; width:40%' class='normal'>" + panumber + "</td><td style='width:18%' class='normal1'>ABHA Address:</td><td style='text-align:left; width:28%' class='normal'> " + crnum + "</td></tr><tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr> </tbody></table></td></tr>";
            DataSet dsedit1 = new DataSet();
            try
            {
                // This query fixes which sections appear and in what order. Each active row
                // (status '0') has a HEAD that selects one of the branches below and a Status3
                // text used as the printed heading, and the rows are sorted by status1. A row
                // whose HEAD matches no branch adds nothing.
                qry = "select HEAD,Status3 from a100opdpriscriptionopddetails where status='0' order by status1 asc";
                if (myconnection.State == ConnectionState.Closed)
                {
                    myconnection.Open();
                }
                mycommand = new Microsoft.Data.SqlClient.SqlCommand(qry, myconnection);
                Microsoft.Data.SqlClient.SqlDataAdapter da1 = new Microsoft.Data.SqlClient.SqlDataAdapter(mycommand);
                // The loop below reads Tables[0] directly, so it relies on this fill having
                // produced a table.
                da1.Fill(dsedit1);
                if (dsedit1 != null)
                {
                    int cout = dsedit1.Tables[0].Rows.Count;
                }
            }
            catch
            {

            }
            // ck records that the wrapper table for the sections has been opened, and counts
            // records that the Medication section found rows. After the loop both are tested
            // together to decide whether to close that wrapper.
            string ck = "";
            string counts = "";
            for (int i = 0; i < dsedit1.Tables[0].Rows.Count; i++)
            {
                // The wrapper opens once, on the first section row, whatever its heading.
                if (ck == "")
                {
                    // All sections render inside this one nested table, each adding rows that span
                    // up to four or five columns.
                    pagecontents = pagecontents + "<tr> <td colspan='3'> <table style='width:100%;' border='0'><tbody>";
                    ck = "1";
                }
                string s111 = "";
                try
                {
                    // s111 is the encoded heading text; if reading Status3 throws, the section
                    // prints with an empty heading row.
                    s111 = System.Net.WebUtility.HtmlEncode(dsedit1.Tables[0].Rows[i]["Status3"].ToString());
                }
                catch
                { }
                // Headings are compared by exact, case-sensitive text, so a HEAD spelled
                // differently matches none of these branches. The branches are separate if
                // statements tested in turn for each section row.
                if (dsedit1.Tables[0].Rows[i]["Head"].ToString() == "Chief Complaints")
                {
                    DataSet ds1 = new DataSet();
                    // Chief complaints are the active symptom rows for this reception, visit date
                    // and session, in insertion order by recdetailsid.
                    qry = "select t1.Symptiomname as 'Symptiomname' from tblreceptiondetails t inner join tblsymptionmaster t1 on (t.Symptomsid=t1.id)  where t.Recptid=@recptid and t.Stautus=0 and t.date=@date and t.FinancialYear=@fy order by t.recdetailsid asc";
                    if (myconnection.State == ConnectionState.Closed)
                    {
                        myconnection.Open();
                    }
                    mycommand = new Microsoft.Data.SqlClient.SqlCommand(qry, myconnection);
                    mycommand.Parameters.AddWithValue("@recptid", Recptid);
                    mycommand.Parameters.AddWithValue("@date", date);
                    // @fy is the string form of Global.Activesession, compared with FinancialYear.
                    mycommand.Parameters.AddWithValue("@fy", "" + Global.Activesession);
                    Microsoft.Data.SqlClient.SqlDataAdapter da1 = new Microsoft.Data.SqlClient.SqlDataAdapter(mycommand);
                    da1.Fill(ds1);
                    if (ds1 != null && ds1.Tables[0].Rows.Count > 0)
                    {
                        string symptioms = "";

                        // Names are joined with ' - ' and written only once the last row is
                        // reached. Rows Fever, Cough and Cold give 'Fever - Cough - Cold', emitted
                        // with the heading as two table rows at j = 2. If the only name is empty,
                        // the joined text stays empty and the whole section, heading included, is
                        // skipped.
                        for (int j = 0; j < ds1.Tables[0].Rows.Count; j++)
                        {
                            string st1 = System.Net.WebUtility.HtmlEncode(ds1.Tables[0].Rows[j]["Symptiomname"].ToString());
                            if (j == 0)
                            {
                                symptioms = symptioms + st1;
                            }
                            else
                            {
                                symptioms = symptioms + " - " + st1;
                            }
                            if (j == ds1.Tables[0].Rows.Count - 1)
                            {
                                if (symptioms != "")
                                {
                                    pagecontents = pagecontents + " <tr><td colspan='4'  class='normal1'>" + s111 + "</td></tr>";
                                    pagecontents = pagecontents + " <tr><td colspan='4' class='normal'>" + symptioms + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                if (dsedit1.Tables[0].Rows[i]["Head"].ToString() == "Past History")
                {
                    DataSet ds2 = new DataSet();
                    // Past history uses the same join-and-emit pattern over the
                    // significant-history rows; here the active filter is on the master's status
                    // rather than on the detail row.
                    qry = "select t2.dignosis as 'Symptiomname' from tblSignificantHistoryprocessdetailsd t join tblSignificantHistory t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@recptid and t2.status='0'  and t.date=@date and t.FinancialYear=@fy order by t.recprovisionalsid asc";
                    if (myconnection.State == ConnectionState.Closed)
                    {
                        myconnection.Open();
                    }
                    mycommand = new Microsoft.Data.SqlClient.SqlCommand(qry, myconnection);
                    mycommand.Parameters.AddWithValue("@recptid", Recptid);
                    mycommand.Parameters.AddWithValue("@date", date);
                    mycommand.Parameters.AddWithValue("@fy", "" + Global.Activesession);
                    Microsoft.Data.SqlClient.SqlDataAdapter da1 = new Microsoft.Data.SqlClient.SqlDataAdapter(mycommand);
                    da1.Fill(ds2);
                    if (ds2 != null && ds2.Tables[0].Rows.Count > 0)
                    {
                        string symptioms = "";

                        for (int j = 0; j < ds2.Tables[0].Rows.Count; j++)
                        {
                            string st1 = System.Net.WebUtility.HtmlEncode(ds2.Tables[0].Rows[j]["Symptiomname"].ToString());
                            if (j == 0)
                            {
                                symptioms = symptioms + st1;
                            }
                            else
                            {
                                symptioms = symptioms + " - " + st1;
                            }
                            if (j == ds2.Tables[0].Rows.Count - 1)
                            {
                                if (symptioms != "")
                                {
                                    pagecontents = pagecontents + " <tr><td colspan='4' class='normal1'>" + s111 + "</td></tr>";
                                    pagecontents = pagecontents + " <tr><td colspan='4' class='normal'>" + symptioms + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                if (dsedit1.Tables[0].Rows[i]["Head"].ToString() == "Allergies History")
                {
                    DataSet ds2 = new DataSet();
                    // Allergies history reads the hospitalization detail and master tables with
                    // the same date, session and active-row filters, and it produces the same ' -
                    // ' joined output.
                    qry = "select t2.dignosis as 'Symptiomname' from tblHospitalizationprocessdetailsd t join tblHospitalization t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@recptid  and t.Stautus=0 and t.date=@date and t.FinancialYear=@fy order by t.recprovisionalsid asc";
                    if (myconnection.State == ConnectionState.Closed)
                    {
                        myconnection.Open();
                    }
                    mycommand = new Microsoft.Data.SqlClient.SqlCommand(qry, myconnection);
                    mycommand.Parameters.AddWithValue("@recptid", Recptid);
                    mycommand.Parameters.AddWithValue("@date", date);
                    mycommand.Parameters.AddWithValue("@fy", "" + Global.Activesession);
                    Microsoft.Data.SqlClient.SqlDataAdapter da1 = new Microsoft.Data.SqlClient.SqlDataAdapter(mycommand);
                    da1.Fill(ds2);
                    if (ds2 != null && ds2.Tables[0].Rows.Count > 0)
                    {
                        string symptioms = "";

                        for (int j = 0; j < ds2.Tables[0].Rows.Count; j++)
                        {
                            string st1 = System.Net.WebUtility.HtmlEncode(ds2.Tables[0].Rows[j]["Symptiomname"].ToString());
                            if (j == 0)
                            {
                                symptioms = symptioms + st1;
                            }
                            else
                            {
                                symptioms = symptioms + " - " + st1;
                            }
                            if (j == ds2.Tables[0].Rows.Count - 1)
                            {
                                if (symptioms != "")
                                {
                                    pagecontents = pagecontents + " <tr><td colspan='4' class='normal1'>" + s111 + "</td></tr>";
                                    pagecontents = pagecontents + " <tr><td colspan='4' class='normal'>" + symptioms + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                if (dsedit1.Tables[0].Rows[i]["Head"].ToString() == "Diagnosis")
                {
                    DataSet ds3 = new DataSet();
                    // Diagnoses are selected as distinct names, so a diagnosis recorded twice
                    // prints once. There is no ORDER BY, so their order is whatever SQL Server
                    // returns.
                    qry = "select distinct t1.dignosis from tblreceptionprovisiondiagnosisdetails t inner join tbldiagnosisprovisional t1 on (t.provisionaldiagnosisid=t1.id) where t.Recptid=@recptid and t.Stautus=0 and t.date=@date and t.FinancialYear=@fy";
                    if (myconnection.State == ConnectionState.Closed)
                    {
                        myconnection.Open();
                    }
                    mycommand = new Microsoft.Data.SqlClient.SqlCommand(qry, myconnection);
                    mycommand.Parameters.AddWithValue("@recptid", Recptid);
                    mycommand.Parameters.AddWithValue("@date", date);
                    mycommand.Parameters.AddWithValue("@fy", "" + Global.Activesession);
                    Microsoft.Data.SqlClient.SqlDataAdapter da1 = new Microsoft.Data.SqlClient.SqlDataAdapter(mycommand);
                    da1.Fill(ds3);
                    if (ds3 != null && ds3.Tables[0].Rows.Count > 0)
                    {
                        // Unlike the joined sections, each diagnosis gets its own row. The heading
                        // is printed only with the first row (j = 0), and only if that name is
                        // non-empty. With rows '' and Asthma, the heading is skipped and only
                        // Asthma is printed.
                        for (int j = 0; j < ds3.Tables[0].Rows.Count; j++)
                        {
                            string st1 = System.Net.WebUtility.HtmlEncode(ds3.Tables[0].Rows[j]["dignosis"].ToString());
                            if (st1 != "")
                            {
                                if (j == 0)
                                {
                                    pagecontents = pagecontents + " <tr><td colspan='4' class='normal1'>" + s111 + "</td></tr>";
                                    pagecontents = pagecontents + " <tr><td colspan='4' class='normal'>" + st1 + "</td></tr> ";
                                }
                                else
                                {
                                    pagecontents = pagecontents + " <tr><td colspan='4' class='normal'>" + st1 + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                if (dsedit1.Tables[0].Rows[i]["Head"].ToString() == "Vitals")
                {
                    DataSet ds4 = new DataSet();
                    // SQL builds each vital as name-result, so Pulse and 72 give Pulse-72. The
                    // Result column comes back blank, and DISTINCT drops repeated pairs.
                    qry = "select distinct concat(t1.Name,'-',t.Result) as 'Name','' as 'Result' from tblreceptioncheckupdetails t inner join tblcheckup t1 on (t.Checkupid=t1.Id) where t.Recptid=@recptid and t.Stautus=0 and t.Date=@date and t.FinancialYear=@fy";
                    if (myconnection.State == ConnectionState.Closed)
                    {
                        myconnection.Open();
                    }
                    mycommand = new Microsoft.Data.SqlClient.SqlCommand(qry, myconnection);
                    mycommand.Parameters.AddWithValue("@recptid", Recptid);
                    mycommand.Parameters.AddWithValue("@date", date);
                    mycommand.Parameters.AddWithValue("@fy", "" + Global.Activesession);
                    Microsoft.Data.SqlClient.SqlDataAdapter da1 = new Microsoft.Data.SqlClient.SqlDataAdapter(mycommand);
                    da1.Fill(ds4);
                    if (ds4 != null && ds4.Tables[0].Rows.Count > 0)
                    {
                        string symptioms = "";

                        for (int j = 0; j < ds4.Tables[0].Rows.Count; j++)
                        {
                            string st1 = System.Net.WebUtility.HtmlEncode(ds4.Tables[0].Rows[j]["Name"].ToString());
                            string st2 = ds4.Tables[0].Rows[j]["Result"].ToString();
                            if (j == 0)
                            {
                                symptioms = symptioms + st1;
                            }
                            else
                            {
                                symptioms = symptioms + " - " + st1;
                            }
                            if (j == ds4.Tables[0].Rows.Count - 1)
                            {
                                // The emit test here looks at the last row's own text, not at the
                                // joined string, so the section appears exactly when the final
                                // vital's text is non-empty.
                                if (st1 != "")
                                {
                                    pagecontents = pagecontents + " <tr><td colspan='4' class='normal1'>" + s111 + "</td></tr>";
                                    pagecontents = pagecontents + " <tr><td colspan='4' class='normal'>" + symptioms + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                if (dsedit1.Tables[0].Rows[i]["Head"].ToString() == "Examination")
                {
                    DataSet ds4 = new DataSet();
                    // Examination findings are keyed by Patientid rather than Recptid, still bound
                    // to the same id, and are read in id order.
                    qry = "select t1.Doctorfind as 'Doctorfind' from tblopddoctorfindingdetails t inner join tbldoctorfind t1 on (t.doctorfindid=t1.id)  where t.Patientid=@recptid and t.status=0 and t.date=@date and t.FinancialYear=@fy  order by t.id asc";
                    if (myconnection.State == ConnectionState.Closed)
                    {
                        myconnection.Open();
                    }
                    mycommand = new Microsoft.Data.SqlClient.SqlCommand(qry, myconnection);
                    mycommand.Parameters.AddWithValue("@recptid", Recptid);
                    mycommand.Parameters.AddWithValue("@date", date);
                    mycommand.Parameters.AddWithValue("@fy", "" + Global.Activesession);
                    Microsoft.Data.SqlClient.SqlDataAdapter da1 = new Microsoft.Data.SqlClient.SqlDataAdapter(mycommand);
                    da1.Fill(ds4);
                    if (ds4 != null && ds4.Tables[0].Rows.Count > 0)
                    {
                        string symptioms = "";

                        for (int j = 0; j < ds4.Tables[0].Rows.Count; j++)
                        {
                            string st1 = System.Net.WebUtility.HtmlEncode(ds4.Tables[0].Rows[j]["Doctorfind"].ToString());
                            if (j == 0)
                            {
                                symptioms = symptioms + st1;
                            }
                            else
                            {
                                symptioms = symptioms + " - " + st1;
                            }
                            if (j == ds4.Tables[0].Rows.Count - 1)
                            {
                                if (st1 != "")
                                {
                                    pagecontents = pagecontents + " <tr><td colspan='4' class='normal1'>" + s111 + "</td></tr>";
                                    pagecontents = pagecontents + " <tr><td colspan='4' class='normal'>" + symptioms + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                if (dsedit1.Tables[0].Rows[i]["Head"].ToString() == "Final Advice")
                {
                    DataSet ds4 = new DataSet();
                    // Final advice is filtered by patient and Date1 only; no session parameter is
                    // bound here.
                    qry = "select distinct t1.operationname as'advicename' from aatbladviceforpatient t inner join tbloperationname t1 on(t.advicename=t1.id) where t.patientid=@recptid and t.Date1=@date ";
                    if (myconnection.State == ConnectionState.Closed)
                    {
                        myconnection.Open();
                    }
                    mycommand = new Microsoft.Data.SqlClient.SqlCommand(qry, myconnection);
                    mycommand.Parameters.AddWithValue("@recptid", Recptid);
                    mycommand.Parameters.AddWithValue("@date", date);
                    Microsoft.Data.SqlClient.SqlDataAdapter da1 = new Microsoft.Data.SqlClient.SqlDataAdapter(mycommand);
                    da1.Fill(ds4);
                    if (ds4 != null && ds4.Tables[0].Rows.Count > 0)
                    {
                        for (int j = 0; j < ds4.Tables[0].Rows.Count; j++)
                        {
                            string st1 = System.Net.WebUtility.HtmlEncode(ds4.Tables[0].Rows[j]["advicename"].ToString());
                            if (st1 != "")
                            {
                                // The first advice row prints with the heading in the normal
                                // style. Each later one is a separate row spanning three columns
                                // in a Times New Roman size-10 font.
                                if (j == 0)
                                {
                                    pagecontents = pagecontents + " <tr><td colspan='4' class='normal1'>" + s111 + "</td></tr>";
                                    pagecontents = pagecontents + " <tr><td colspan='4' class='normal'>" + st1 + "</td></tr> ";
                                }
                                else
                                {
                                    pagecontents = pagecontents + " <tr><td colspan='3'><font face='Times New Roman' size='10'>" + st1 + "</font></td></tr> ";
                                }
                            }
                        }
                    }
                }
                if (dsedit1.Tables[0].Rows[i]["Head"].ToString() == "Medication")
                {
                    DataSet ds5 = new DataSet();
                    // This query has no date filter: it lists every medicine row for the reception
                    // in the active session, in recmedicineopdsid order, joined to the medicine,
                    // way-of-use and dosage masters. Because all three joins are inner joins, a
                    // row whose way-of-use or dosage id has no master row is left out. When the
                    // dosage is 'None', Feature_name comes back blank, and field3 is returned as
                    // 'No of Days'.
                    qry = "select t1.id, t1.Medicinename as 'Medicinename',t3.Dosage as 'Nooftimes',(case when t3.Dosage='None' then t.Morning else (Concat('(',t3.Dosage,') ',(case when t.Morning ='0' then '' else concat('M','-',t3.noofdosage,', ')end ),(case when t.Afternoon ='0' then '' else concat('A','-',t3.Status1,', ')end ),(case when t.Evening ='0' then '' else concat('E','-',t3.Status2,', ')end ),(case when t.Night ='0' then '' else concat('N','-',t3.Status3,', ')end )) )end )as 'mm',(case when t3.Dosage='None' then '' else t2.Feature_name end) as 'Feature_name',(case when t.field3='Regular' then'Regular' else t.field3 end) as 'No of Days',t2.Status5,t.Status3,t.Status7,t.Status6 from tblreceptionmedicineopddetails t inner join medicinemaster t1 on (t.medicineid=t1.id) inner join medicinefeature_master t2 on (t.wayofuse=t2.Feature_Id) inner join tbldosage t3  on(t.Disageid=t3.Id ) where t.Recptid=@recptid and t.FinancialYear=@fy order by t.recmedicineopdsid asc";
                    if (myconnection.State == ConnectionState.Closed)
                    {
                        myconnection.Open();
                    }
                    mycommand = new Microsoft.Data.SqlClient.SqlCommand(qry, myconnection);
                    mycommand.Parameters.AddWithValue("@recptid", Recptid);
                    mycommand.Parameters.AddWithValue("@fy", "" + Global.Activesession);
                    Microsoft.Data.SqlClient.SqlDataAdapter da1 = new Microsoft.Data.SqlClient.SqlDataAdapter(mycommand);
                    da1.Fill(ds5);
                    if (ds5 != null && ds5.Tables[0].Rows.Count > 0)
                    {
                        // counts is set as soon as any medicine row exists; it is one of the two
                        // conditions for closing the sections wrapper after the loop.
                        counts = "1";
                        string change = "";
                        int count = 0;
                        for (int j = 0; j < ds5.Tables[0].Rows.Count; j++)
                        {
                            #region
                            string me = "";
                            string we = "";
                            string tabs = "";
                            string lev = "";
                            // The printed line uses the medicine name, the dosage master's Dosage
                            // text, the way of use and the duration, each HTML-encoded.
                            lev = System.Net.WebUtility.HtmlEncode(ds5.Tables[0].Rows[j]["Medicinename"].ToString());
                            string afternoon = "";
                            string se1 = "";
                            se1 = "Dosage";
                            afternoon = System.Net.WebUtility.HtmlEncode(ds5.Tables[0].Rows[j]["Nooftimes"].ToString());
                            string evening = "";
                            string se2 = "";
                            se2 = "Duration";
                            // Duration shows field3 as stored, for example Regular or a number of
                            // days.
                            evening = System.Net.WebUtility.HtmlEncode(ds5.Tables[0].Rows[j]["No of Days"].ToString());
                            string night = "";
                            string se5 = "";
                            se5 = "Qty";
                            night = ds5.Tables[0].Rows[j]["Status3"].ToString();
                            string omnight = "";
                            string se4 = "";
                            se4 = "Way of Use";
                            omnight = System.Net.WebUtility.HtmlEncode(ds5.Tables[0].Rows[j]["Feature_name"].ToString().Replace("'", "''"));
                            string noofdosage = "";
                            try
                            {
                                noofdosage = ds5.Tables[0].Rows[j]["Status5"].ToString();
                            }
                            catch
                            { }
                            #endregion
                            string qtymed = "1"; try
                            {
                                qtymed = ds5.Tables[0].Rows[j]["Status6"].ToString();
                                if (qtymed == "") { qtymed = "1"; }
                            }
                            catch { }
                            string s = "";
                            change = "Belderen";
                            if (lev != "")
                            {
                                try
                                {
                                    // The first row opens an inner table with the Rx label, a
                                    // rule, the column headings Medicine, Dosage, Way of Use and
                                    // Duration, another rule and then its own line. Later rows add
                                    // only their line. The opening depends on the first row having
                                    // a name; if it is empty, later rows are appended without this
                                    // header.
                                    if (j == 0)
                                    {
                                        {
                                            // count numbers the printed medicines from 1, so rows
                                            // Paracetamol and Cetirizine show as 1) Paracetamol
                                            // and 2) Cetirizine. Rows with an empty name are not
                                            // counted, so the numbering stays continuous.
                                            count++;
                                            pagecontents = pagecontents + "<tr>";
                                            pagecontents = pagecontents + "<td colspan='5'><table style='width:100%; ' border='0' ><tbody><tr><td style='width:50%' colspan='4' class='normal1'>Rx</td></tr>";
                                            pagecontents = pagecontents + "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                                            pagecontents = pagecontents + "<tr><td style='width:60%' class='normal1' colspan='2'>Medicine</td><td style='width:5%' class='normal1'>" + se1 + "</td><td style='width:20%' class='normal1'>" + se4 + "</td><td style='width:10%' class='normal1'>" + se2 + "</td></tr>";
                                            pagecontents = pagecontents + "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                                            pagecontents = pagecontents + "<tr><td style='width:60%' class='normal' colspan='2'>" + count.ToString() + ") " + lev + "</td><td style='width:5%' class='normal'>" + afternoon + "</td><td style='width:20%' class='normal'>" + omnight + "</td><td style='width:10%' class='normal'>" + evening + "</td></tr>";

                                        }
                                    }
                                    else
                                    {
                                        count++;
                                        pagecontents = pagecontents + "<tr><td style='width:60%' class='normal' colspan='2'>" + count.ToString() + ") " + lev + "</td><td style='width:5%' class='normal'>" + afternoon + "</td><td style='width:20%' class='normal'>" + omnight + "</td><td  style='width:10%' class='normal'>" + evening + "</td></tr>";
                                    }
                                }
                                catch
                                {

                                }
                            }
                        }
                    }
                    // The inner medicine table is closed only when rows were found. The rule line
                    // after it is added for every Medication heading, even one with no rows.
                    if (ds5 != null && ds5.Tables[0].Rows.Count > 0)
                    {
                        pagecontents += " </tbody></table> </td></tr>";
                    }
                    pagecontents += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                }

                if (dsedit1.Tables[0].Rows[i]["Head"].ToString() == "Investigation")
                {
                    // Investigation prints its heading before querying, in bold Times New Roman,
                    // so the heading appears even when no tests or radiology entries are found.
                    pagecontents = pagecontents + " <tr><td colspan='3'><font face='Times New Roman' size='10'><b>" + s111 + "</b></font></td></tr>";
                    DataSet ds5 = new DataSet();
                    // Each test is shown as Status6-Test_name from the test master, with
                    // duplicates removed by DISTINCT.
                    qry = "select distinct concat(t3.Status6,'-',t3.Test_name)  as 'FeatureName',t4.Groupname from tblreceptiontestopddetails t inner join test_master t3 on (t.testid=t3.Test_Id) inner join tblgroup t4 on(t3.groupid=t4.Id) where t.Recptid=@recptid and t.Stautus=0 and t.Date=@date and t.FinancialYear=@fy";
                    if (myconnection.State == ConnectionState.Closed)
                    {
                        myconnection.Open();
                    }
                    mycommand = new Microsoft.Data.SqlClient.SqlCommand(qry, myconnection);
                    mycommand.Parameters.AddWithValue("@recptid", Recptid);
                    mycommand.Parameters.AddWithValue("@date", date);
                    mycommand.Parameters.AddWithValue("@fy", "" + Global.Activesession);
                    Microsoft.Data.SqlClient.SqlDataAdapter da1 = new Microsoft.Data.SqlClient.SqlDataAdapter(mycommand);
                    da1.Fill(ds5);
                    if (ds5 != null && ds5.Tables[0].Rows.Count > 0)
                    {
                        string symptioms = "";

                        // All test labels are joined with ' - ' into one row, written when the
                        // last row is reached.
                        for (int j = 0; j < ds5.Tables[0].Rows.Count; j++)
                        {
                            string st1 = System.Net.WebUtility.HtmlEncode(ds5.Tables[0].Rows[j]["FeatureName"].ToString());
                            string st2 = ds5.Tables[0].Rows[j]["Groupname"].ToString();
                            if (j == 0)
                            {
                                symptioms = symptioms + st1;
                            }
                            else
                            {
                                symptioms = symptioms + " - " + st1;
                            }
                            if (j == ds5.Tables[0].Rows.Count - 1)
                            {
                                if (symptioms != "")
                                {
                                    if (j == 0)
                                    {
                                        pagecontents = pagecontents + " <tr><td colspan='4' class='normal'>" + symptioms + "</td></tr> ";
                                    }
                                    else
                                    {
                                        pagecontents = pagecontents + " <tr><td colspan='4' class='normal'>" + symptioms + "</td></tr> ";
                                    }
                                }
                            }
                        }
                    }
                    DataSet ds7 = new DataSet();
                    // Radiology names for the same patient, date and session follow as a second
                    // joined row under the same heading, after the lab tests.
                    qry = "select distinct (t1.Radiology)  as 'Radiology' from tblopdrediologytable t inner join tblradiologymaster t1 on (t.RadilogyMasterid=t1.Id) inner join tblradiologytypemaster t2 on(t1.Status1=t2.id )  where t.Patientid=@recptid and t.Date=@date and t.FinancialYear=@fy";
                    if (myconnection.State == ConnectionState.Closed)
                    {
                        myconnection.Open();
                    }
                    mycommand = new Microsoft.Data.SqlClient.SqlCommand(qry, myconnection);
                    mycommand.Parameters.AddWithValue("@recptid", Recptid);
                    mycommand.Parameters.AddWithValue("@date", date);
                    mycommand.Parameters.AddWithValue("@fy", "" + Global.Activesession);
                    Microsoft.Data.SqlClient.SqlDataAdapter da12 = new Microsoft.Data.SqlClient.SqlDataAdapter(mycommand);
                    da12.Fill(ds7);
                    if (ds7 != null && ds7.Tables[0].Rows.Count > 0)
                    {
                        string symptioms = "";

                        for (int j = 0; j < ds7.Tables[0].Rows.Count; j++)
                        {
                            string st1 = System.Net.WebUtility.HtmlEncode(ds7.Tables[0].Rows[j]["Radiology"].ToString());
                            if (j == 0)
                            {
                                symptioms = symptioms + st1;
                            }
                            else
                            {
                                symptioms = symptioms + " - " + st1;
                            }
                            if (j == ds7.Tables[0].Rows.Count - 1)
                            {
                                if (symptioms != "")
                                {
                                    if (j == 0)
                                    {
                                        pagecontents = pagecontents + " <tr><td colspan='4' class='normal'>" + symptioms + "</td></tr> ";
                                    }
                                    else
                                    {
                                        pagecontents = pagecontents + " <tr><td colspan='4' class='normal'>" + symptioms + "</td></tr> ";
                                    }
                                }
                            }
                        }
                    }
                }
                if (dsedit1.Tables[0].Rows[i]["Head"].ToString() == "Preventive Strategies")
                {
                    DataSet ds5 = new DataSet();
                    // Preventive strategies come from the food findings table joined to
                    // medicinelimit_master, filtered by patient and date only, with duplicates
                    // removed.
                    qry = "select distinct (t1.Doctorfind) as 'Doctorfind',t1.Font from tblopddoctorfindingdetailsfood t inner join medicinelimit_master t1 on (t.doctorfindid=t1.id) where t.Patientid=@recptid and t.date=@date";
                    if (myconnection.State == ConnectionState.Closed)
                    {
                        myconnection.Open();
                    }
                    mycommand = new Microsoft.Data.SqlClient.SqlCommand(qry, myconnection);
                    mycommand.Parameters.AddWithValue("@recptid", Recptid);
                    mycommand.Parameters.AddWithValue("@date", date);
                    Microsoft.Data.SqlClient.SqlDataAdapter da1 = new Microsoft.Data.SqlClient.SqlDataAdapter(mycommand);
                    da1.Fill(ds5);
                    if (ds5 != null && ds5.Tables[0].Rows.Count > 0)
                    {
                        string symptioms = "";

                        for (int j = 0; j < ds5.Tables[0].Rows.Count; j++)
                        {
                            string st1 = System.Net.WebUtility.HtmlEncode(ds5.Tables[0].Rows[j]["Doctorfind"].ToString().Replace("'", "''"));
                            string x1 = "";
                            try
                            {
                                x1 = ds5.Tables[0].Rows[j]["Font"].ToString();
                            }
                            catch
                            { }
                            if (j == 0)
                            {
                                symptioms = symptioms + st1;
                            }
                            else
                            {
                                symptioms = symptioms + " - " + st1;
                            }
                            if (j == ds5.Tables[0].Rows.Count - 1)
                            {
                                if (symptioms != "")
                                {
                                    pagecontents = pagecontents + " <tr><td colspan='4' class='normal1'>" + s111 + "</td></tr>";
                                    pagecontents = pagecontents + " <tr><td colspan='4' class='normal'>" + symptioms + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                if (dsedit1.Tables[0].Rows[i]["Head"].ToString() == "Vaccination")
                {
                    DataSet ds5 = new DataSet();
                    // Only vaccination rows with Status2 = '1' are listed. SQL builds each one as
                    // the vaccination name, ' - ', and Status7 formatted as d-M-yyyy.
                    qry = "select distinct concat( t1.vaccination,' - ',Format(t.Status7,'d-M-yyyy')) as 'Doctorfind','' as 'Font',t.Status2 from tblopddoctorfindingdetailsfoodvaccination t inner join tblvaccinationmaster t1 on (t.doctorfindid=t1.Id)  where t.Patientid=@recptid and t.date=@date and t.Status2='1'";
                    if (myconnection.State == ConnectionState.Closed)
                    {
                        myconnection.Open();
                    }
                    mycommand = new Microsoft.Data.SqlClient.SqlCommand(qry, myconnection);
                    mycommand.Parameters.AddWithValue("@recptid", Recptid);
                    mycommand.Parameters.AddWithValue("@date", date);
                    Microsoft.Data.SqlClient.SqlDataAdapter da1 = new Microsoft.Data.SqlClient.SqlDataAdapter(mycommand);
                    da1.Fill(ds5);
                    if (ds5 != null && ds5.Tables[0].Rows.Count > 0)
                    {
                        string symptioms = "";

                        for (int j = 0; j < ds5.Tables[0].Rows.Count; j++)
                        {
                            // Each row is read inside its own try, so a row that throws is
                            // skipped. If that row is the last one, the section is not written at
                            // all, because the emit happens on the last iteration.
                            try
                            {
                                string st1 = System.Net.WebUtility.HtmlEncode(ds5.Tables[0].Rows[j]["Doctorfind"].ToString());
                                string x1 = "";
                                try
                                {
                                    x1 = ds5.Tables[0].Rows[j]["Font"].ToString();
                                }
                                catch
                                { }
                                string x2 = "";
                                try
                                {
                                    x2 = ds5.Tables[0].Rows[j]["Status7"].ToString();
                                }
                                catch
                                { }
                                string x3 = "0"; try
                                {
                                    x3 = ds5.Tables[0].Rows[j]["Status2"].ToString();
                                    if (x3 == "")
                                    {
                                        x3 = "0";
                                    }
                                }
                                catch { }
                                if (j == 0)
                                {
                                    symptioms = symptioms + st1;
                                }
                                else
                                {
                                    symptioms = symptioms + " - " + st1;
                                }
                                if (j == ds5.Tables[0].Rows.Count - 1)
                                {
                                    if (symptioms != "")
                                    {
                                        pagecontents = pagecontents + " <tr><td colspan='4'  class='normal1'>" + s111 + "</td></tr>";
                                        pagecontents = pagecontents + " <tr><td colspan='4' class='normal'>" + symptioms + "</td></tr> ";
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
            try
            {
                DataSet ds41 = new DataSet();
                // Next appointment: only the first returned row for this patient is printed,
                // formatted as day-month-year followed by the weekday name. The query has neither
                // a date filter nor an ORDER BY, so with several rows the one shown depends on the
                // order SQL Server returns.
                qry = "select concat(Format(date1,'d-M-yyyy'),' - ',Format(date1,'dddd')) as 'DAtes', Format(date1,'yyyy-M-d') as 'Dates1' from zzzzzzzzzsendopdsms where patientid=@recptid";
                if (myconnection.State == ConnectionState.Closed)
                {
                    myconnection.Open();
                }
                mycommand = new Microsoft.Data.SqlClient.SqlCommand(qry, myconnection);
                mycommand.Parameters.AddWithValue("@recptid", Recptid);
                Microsoft.Data.SqlClient.SqlDataAdapter da1 = new Microsoft.Data.SqlClient.SqlDataAdapter(mycommand);
                da1.Fill(ds41);
                if (ds41 != null && ds41.Tables[0].Rows.Count > 0)
                {
                    string type = "Next Appointment Date : " + System.Net.WebUtility.HtmlEncode(ds41.Tables[0].Rows[0]["DAtes"].ToString());
                    pagecontents = pagecontents + " <tr><td colspan='3' class='normal1'>" + type + "</td></tr>";
                }
            }
            catch
            {

            }
            try
            {
                // The referral line reuses the OPD row read earlier. Its Patientname column is
                // printed as the referral target unless it is exactly Self, SELF, '.' or empty. A
                // lower-case self is not in that list, so it would be printed.
                if (dt != null && dt.Tables[0].Rows.Count > 0)
                {
                    if (dt.Tables[0].Rows[0]["Patientname"].ToString() == "Self" || dt.Tables[0].Rows[0]["Patientname"].ToString() == "." || dt.Tables[0].Rows[0]["Patientname"].ToString() == "" || dt.Tables[0].Rows[0]["Patientname"].ToString() == "SELF")
                    {
                    }
                    else
                    {
                        string type = "Refer To    " + System.Net.WebUtility.HtmlEncode(dt.Tables[0].Rows[0]["Patientname"].ToString());
                        pagecontents = pagecontents + " <tr><td colspan='3' class='normal1'>" + type + "</td></tr>";
                    }
                }
            }
            catch
            {

            }

            // Closes the wrapper opened on the first section row, but only when the Medication
            // section also produced rows.
            if (counts == "1" && ck == "1")
            {
                pagecontents = pagecontents + "</tbody></table></td></tr>";
            }

            // Right-aligned signature block: doctor name in bold, then qualification and
            // registration number, all blank if the doctor lookup found nothing.
            pagecontents = pagecontents + "  <tr> <td colspan='3'><table style='width:100%;' border='0'><tbody> ";
            pagecontents = pagecontents + "<tr> <td style='text-align:right; ' colspan='3'><b>&nbsp;</b></td></tr>";
            pagecontents = pagecontents + "<tr> <td style='text-align:right; width:80%'  class='normal1'>" + name + "</td><td width:10%>&nbsp;</td><td width:10%></td></tr><tr> <td style='text-align:right; width:80%' class='normal'>" + sur + "</td><td width:10%>&nbsp;</td><td width:10%>&nbsp;</td></tr><tr> <td style='text-align:right; width:80%' class='normal'>" + reg + "</td><td width:10%>&nbsp;</td><td width:10%>&nbsp;</td></tr> </tbody> </table></td></tr>";
            // Closes the outer table and the div, form, body and html elements opened at the top
            // of the page.
            pagecontents = pagecontents + " </thead></table>" +
"  </div>" +
"</div>" +
"    </div>" +
"    </form></body></html>";
            string filename = "OPDPriscription.pdf";
            // The generator result carries both the raw bytes and a base64 string of the PDF. The
            // bytes are sent to the client, and the base64 is kept in the controller field.
            var pdfResult = HtmltoPDF.ValnelorPDF.GeneratePdf(pagecontents, filename, null);
            pdfbyteforsavetimepdf = pdfResult.Base64;
            // Sent as a download named OPDPriscription.pdf with the application/pdf content type.
            return File(pdfResult.Bytes, "application/pdf", "OPDPriscription.pdf");
        }

        /// <summary>
        /// Builds the prescription PDF while the visit is finalised (Insertremarkandnextappointment),
        /// leaving its base64 in pdfbyteforsavetimepdf.
        /// </summary>
        private void OPDPriscriptionreportnewreportsavetime(string data1)
        {
            // The file result returned here is discarded; the call is made only for the field it
            // sets.
            OPDPriscriptionreportnewreport(data1);
        }
    }
}
