/*
 * Builds a downloadable PDF wellness record for one visit id by querying several tables,
 * assembling an HTML page as one string, and converting it with HtmltoPDF.ValnelorPDF.GeneratePdf.
 * Header data comes first: the patient row, the practitioner row and the visit date from
 * tblopdtable, which then replaces today's date as the filter for most section queries. Section
 * rows read from a14opdpriscriptionopddetails drive a loop in which each row's Head text picks a
 * branch that runs its own query and appends table rows under that row's Status3 heading. A
 * referral line, the practitioner credits and a fixed barcode image follow. The Base64 form of the
 * PDF is stored in a class member shared with the rest of the partial controller, and the raw
 * bytes are returned as the response. All queries share one SqlConnection, opened on first use and
 * disposed when the method returns.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;

namespace WebApplication1.Controllers
{
 public partial class OPDPriscriptionController : Controller
    {
        /// <summary>
        /// Every query is parameterised with this single id, so the patient header, practitioner,
        /// visit date and every section all come from the same value. The finished HTML depends on
        /// _configuration, _webHostEnvironment, Global.Activesession and Global.company, as well as
        /// on the database.
        /// </summary>
        public IActionResult OPDwellnesspdfbyteforsavint(string data1)
        {
          
            // A null data1 throws a NullReferenceException here, before any connection is opened.
            string UHIDNo = data1.ToString();
          
            // The using declaration disposes the connection at the end of the method, after every
            // section query has run. cmd2 is replaced by a new SqlCommand before each query, and
            // each replacement gets its own parameters.
            string qur = ""; string connectionString = ""; connectionString = _configuration.GetConnectionString("DatabaseConnection"); using SqlConnection sqlConnnection1 = new SqlConnection(connectionString); SqlCommand cmd2 = new SqlCommand();
            // These start empty so that a missing or failed lookup still renders its labelled
            // cell, just with no value.
            string UHID = ""; string PatientName = ""; string Currentdate = ""; string mobilephoneNo = ""; string age = ""; string Address = "";
            DataSet ds2 = new DataSet();
            string upgrad = ""; string voter = "";
            string dd = "";
            // Any exception in this block is caught and ignored, so a failed lookup produces a PDF
            // whose patient fields are blank rather than an error response. The query joins the
            // detail row to its reception header through repid and formats both dates as
            // day-month-year text.
            try
            { qur = "select t.abhaaddress as 'voteridcard',t.abhanumber as 'pancard',t1.[20newrecord5] as 'goudno',FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',FORMAT(t1.checkdate,'dd-MM-yyyy') as 'DOB',t1.Patientname,t1.phno,t1.address,t1.sex as 'age' from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@UHIDNo"; if (sqlConnnection1.State == ConnectionState.Closed) { sqlConnnection1.Open(); } cmd2 = new SqlCommand(qur, sqlConnnection1);
                // AddWithValue types the parameter from the .NET string, so the id is sent as text
                // and SQL Server converts it when comparing against rep_detailid.
                cmd2.Parameters.AddWithValue("@UHIDNo", UHIDNo);
                // Fill runs the command and adds one result table to ds2. The connection was
                // opened explicitly above, so Fill leaves it open for the next queries.
                SqlDataAdapter iop = new SqlDataAdapter(cmd2); iop.Fill(ds2);
                // Only the first returned row is used. With no rows, every header field stays
                // empty.
                if (ds2 != null && ds2.Tables[0].Rows.Count > 0)
                {
                    // Each value is HTML-encoded because it is concatenated directly into markup.
                    // A name containing < or & therefore prints literally instead of breaking the
                    // table. The aliases decide what is printed where: pancard carries abhanumber
                    // (shown as ABHA No.), voteridcard carries abhaaddress, goudno is printed as
                    // UHID, and the column aliased age is the sex column, printed under Gender.
                    upgrad = WebUtility.HtmlEncode(ds2.Tables[0].Rows[0]["pancard"].ToString());
                    voter = WebUtility.HtmlEncode(ds2.Tables[0].Rows[0]["voteridcard"].ToString());
                    UHID = WebUtility.HtmlEncode(ds2.Tables[0].Rows[0]["goudno"].ToString());
                    PatientName = WebUtility.HtmlEncode(ds2.Tables[0].Rows[0]["Patientname"].ToString());
                    Currentdate = ds2.Tables[0].Rows[0]["dated"].ToString();
                    mobilephoneNo = WebUtility.HtmlEncode(ds2.Tables[0].Rows[0]["phno"].ToString());
                    age = WebUtility.HtmlEncode(ds2.Tables[0].Rows[0]["age"].ToString()); Address = WebUtility.HtmlEncode(ds2.Tables[0].Rows[0]["address"].ToString());
                    // The birth date is read in its own try, so a failure here leaves dd empty
                    // without discarding the fields already read.
                    try
                    {
                        dd = WebUtility.HtmlEncode(ds2.Tables[0].Rows[0]["DOB"].ToString());
                    }
                    catch
                    {

                    }
                }
            }
            catch
            {

            }
          
            // This is today's date as year-month-day text, for example four-digit year, two-digit
            // month, two-digit day joined by hyphens. It acts only as a fallback: it is
            // overwritten below when the OPD row exists. The round trip through ToShortDateString
            // and Parse uses the current culture both ways, which strips the time part.
            string SubissionDate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
           

            string ConsultName = ""; string rrr = ""; string rrr2 = "";
            DataSet DuLieu911 = new DataSet();

            // The practitioner is found through the treatment-detail row for this id. Only the
            // first match is used, and errors are swallowed as above.
            try
            {
                qur = "select t1.Name,t1.Eduquali,t1.Registrationno from tblreceptiontreatmentdetails t inner join tblteacherreg t1 on (t.doctorid=t1.RegNO) where t.Recptid=@UHIDNo"; if (sqlConnnection1.State == ConnectionState.Closed) { sqlConnnection1.Open(); } cmd2 = new SqlCommand(qur, sqlConnnection1);
                cmd2.Parameters.AddWithValue("@UHIDNo", UHIDNo);
                SqlDataAdapter adap1Y = new SqlDataAdapter(cmd2); adap1Y.Fill(DuLieu911);
                if (DuLieu911 != null && DuLieu911.Tables[0].Rows.Count > 0)
                {
                    // ConsultName appears twice, in the Practitioner Details row and in the
                    // right-aligned credit block. rrr and rrr2 appear only in that credit block.
                    ConsultName = WebUtility.HtmlEncode(DuLieu911.Tables[0].Rows[0]["Name"].ToString());
                    rrr = WebUtility.HtmlEncode(DuLieu911.Tables[0].Rows[0]["Eduquali"].ToString());
                    rrr2 = WebUtility.HtmlEncode(DuLieu911.Tables[0].Rows[0]["Registrationno"].ToString());
                }
            }
            catch
            {

            }
            // Unlike the two lookups above, this query is not inside a try, so a database error
            // here propagates out of the action and no PDF is produced.
            DataSet ds = new DataSet();

            qur = "select Patientname,Status1,Format(Currenttime,'yyyy-MM-dd') as 'dateddd' from tblopdtable where Patientid=@UHIDNo";
            if (sqlConnnection1.State == ConnectionState.Closed) { sqlConnnection1.Open(); } cmd2 = new SqlCommand(qur, sqlConnnection1);
            cmd2.Parameters.AddWithValue("@UHIDNo", UHIDNo);
            SqlDataAdapter adap1 = new SqlDataAdapter(cmd2);
            adap1.Fill(ds);
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                // The visit's own date, formatted year-month-day, replaces today's date. The
                // section queries compare it against their date columns, so the PDF shows entries
                // recorded on the visit day rather than on the day it is printed. This row's
                // Patientname is also reused later as the referral target.
                SubissionDate = ds.Tables[0].Rows[0]["dateddd"].ToString();
            }
            // This value becomes @ActiveSession in most section queries, where it is matched
            // against a FinancialYear column. The ?? guard turns a null result into an empty
            // string so the parameter value is never null.
            string ActiveSession = Convert.ToString(Global.Activesession) ?? "";
            // From here the whole document is built by string concatenation. The opening tags
            // written in this part (html, body, form, the divs and the outer table) are closed
            // together at the very end.
            string pdfAttachment = "<html xmlns='http://www.w3.org/1999/xhtml'><head id='Head1' runat='server'>" +
                "    <title>Untitled Page</title>";
            pdfAttachment += "<link rel='stylesheet' href='Stylesheets/bootstrap.min.css'></link>";
            // normal (12px regular Arial) is the class used for values, and normal1 (15px bold
            // Arial) for labels and headings, throughout the document.
            pdfAttachment += "<style type='text/css'> .normal   { font-variant: normal;  font-family:Arial; font-size: 12px; font-weight: normal; } .normal1 { font-variant: normal; font-family:Arial;  font-size: 15px; font-weight: bold;                } </style>";
            pdfAttachment += "</head>";
            pdfAttachment += "<body>" +
               " <form id='form1' runat='server'>" +
               "    <div>" +
               "        <div class='container-fluid'>";
            pdfAttachment += "<div class='bluediv'>";
            // Every later block of content is added as a row of this outer table inside its thead,
            // each with a nested table spanning three columns.
            pdfAttachment += "<table style='width:100%; margin-left: 3%'> <thead>";
            pdfAttachment += "<tr>" +
                  " <td id='commp'>" +
                  " <table id='print_heading'>";
            pdfAttachment += "<tbody> <tr> ";
            pdfAttachment += "<td width='25%' id='COmpany1'>";


            // WebRootPath is a file-system directory, so the img src built here is a local disk
            // path such as wwwroot/mainimage1/logoc.png under that root, not a web URL. The
            // converter reads the image from that path.
            string optimizePath1 = _webHostEnvironment.WebRootPath;
            string FileName3 = Path.Combine(optimizePath1, "mainimage1", "logoc.png");
            pdfAttachment = pdfAttachment + "<img src='" + FileName3 + "' style='width:120px;height:120px;margin-top:10px;'></img>";

            pdfAttachment += "</td>";
            // This company block holds only non-breaking spaces and empty bold cells, so it
            // reserves vertical space beside the logo without printing any text.
            pdfAttachment += "<td colspan='2' id='COmpany2'>" + "<table> <tbody> <tr id='company_name'>" +
                        " <td><font face='Arial' size='5'>" + "&nbsp;" + "</font></td>" +
                    " </tr>";
            pdfAttachment += "<tr><td colspan='2'>&nbsp;</td></tr>";
            pdfAttachment += "<tr>" + "<td> &nbsp; " + "</td>" + "</tr>";
            pdfAttachment += "<tr><td style='text-transform:capitalize;'> <b>" + "" + "</b>&nbsp;</td></tr>";
            pdfAttachment += "<tr><td style='text-transform:capitalize;'> <b>" + "" + "</b>&nbsp;</td>" +
                   "</tr>";
            pdfAttachment += "<tr><td style='text-transform:capitalize;'> <b>" + "" + "</b>&nbsp;</td></tr>";
            pdfAttachment += " </tbody> </table>";

            pdfAttachment += "</td></tr>" +
                       " <tr><td colspan='3' style='text-align:right;padding:3px;'></td>" +
                       "</tr>" +
                   " </tbody></table></td></tr>";

            // The patient block is a four-column grid of label/value pairs, with widths of 16, 40,
            // 18 and 28 percent. The pairs are UHID and Gender, then name and contact, then
            // address and birth date.
            pdfAttachment = pdfAttachment + " <tr><td colspan='3'><table style='width:100%;' border='0'>" +
                "<tbody>" +
                "<tr><td style='text-align:center;padding:6px;' colspan='4' ><span>Wellness Record Summary</span></td></tr>" +
                "<tr>" +
                    " <td style='width:16%' class='normal1'>" + "UHID:" + "</td>" +
                    "<td style='text-align:left; width:40%'  class='normal'>" + UHID + "</td>" +
                    " <td style='width:18%'  class='normal1'>" + "Gender:" + "</td>" +
                    "<td style='text-align:left; width:28%' class='normal'>" + " " + age + "</td>" +
                "</tr>" +
                "<tr>" +
                    " <td style='width:16%' class='normal1'>" + "Patient Name:" + "</td>" +
                       "<td style='text-align:left; width:40%' class='normal'>" + PatientName + "</td>" +
                       "<td style='width:18%' class='normal1'>" + "Contact No:" + "</td>" +
                       "<td style='text-align:left; width:28%' class='normal'>" + " " + mobilephoneNo + "</td>" +
                "</tr>" +
                "<tr>" +
                    " <td style='width:16%' class='normal1'>" + "Address:" + "</td>" +
                    "<td style='text-align:left; width:40%' class='normal'>" + Address + "</td>" +
                    "<td style='width:18%' class='normal1'>" + "BirthDate:" + "</td>" +
                       "<td style='text-align:left; width:28%' class='normal'>" + " " + dd + "</td>" +
                "</tr>";
            // These ABHA rows print the abhanumber and abhaaddress values read earlier under the
            // pancard and voteridcard aliases.
            pdfAttachment = pdfAttachment + "<tr>" +
                " <td style='width:16%' class='normal1'>" + "ABHA No.:" + "</td>" +
                "<td style='text-align:left; width:40%' class='normal'>" + upgrad + "</td>" +
                "<td style='width:18%' class='normal1'>" + "ABHA Address:" + "</td>" +
                "<td style='text-align:left; width:28%' class='normal'>" + " " + voter + "</td>" +
            "</tr>";
            pdfAttachment += "<tr>" +
                " <td style='width:16%' class='normal1' colspan='4'>" + "Organization Details:" + "</td>" +

            "</tr>";
            // Global.company is inserted without HTML encoding, unlike the database values around
            // it.
            pdfAttachment = pdfAttachment + "<tr> " + "<td style='text-align:left; width:40%' class='normal' colspan='4'>" + "Facility : "+Global.company+"" + "</td>" + "</tr>";
            pdfAttachment += "<tr>" +
                " <td style='width:16%' class='normal1' colspan='4'>" + "Practitioner Details:" + "</td>" +
            "</tr>";
            // The Dr. prefix is written even when no practitioner row was found, which leaves just
            // the prefix in the cell.
            pdfAttachment = pdfAttachment + "<tr> " + "<td style='text-align:left; width:40%' class='normal' colspan='4'>Dr. " + ConsultName + "</td>" + "</tr>";

            // A one-cell row with only a bottom border draws a horizontal rule. The same pattern
            // separates the sections below.
            pdfAttachment += "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
            // This closes the patient table and its outer row, so sections start in a new row of
            // the outer table.
            pdfAttachment += " </tbody></table></td></tr>";

            DataSet dv = new DataSet();
            // The section list comes from a settings table: rows with status '0' and Head
            // 'Vitals', in status1 order. Each row supplies the Head value that selects a branch
            // and the Status3 heading text printed for it. Errors are swallowed, but the loop
            // below reads dv.Tables[0] outside this try, so it relies on Fill having added a
            // table.
            try
            {
                qur = "select HEAD,Status3 from a100opdpriscriptionopddetails where status='0' and Head='Vitals' order by status1 asc";
                if (sqlConnnection1.State == ConnectionState.Closed) { sqlConnnection1.Open(); } cmd2 = new SqlCommand(qur, sqlConnnection1);
                SqlDataAdapter ada1 = new SqlDataAdapter(cmd2); ada1.Fill(dv);
                if (dv != null)
                {
                    int jj = dv.Tables[0].Rows.Count;
                }
            }
            catch
            {

            }
            // start records whether the wrapper table for the sections has been opened, so that it
            // is closed exactly once after the loop.
            string start = ""; string start1 = "";
            // Sections are emitted in the order of the settings rows. A Head value repeated in two
            // rows produces that section twice.
            for (int OPDDisplay = 0; OPDDisplay < dv.Tables[0].Rows.Count; OPDDisplay++)
            {
                // The wrapper is opened only on the first iteration. With zero settings rows it is
                // never opened, and the closing check after the loop skips its closing tags.
                if (start == "")
                {
                    pdfAttachment += "<tr>" +
                   " <td colspan='3'>" +
                   " <table style='width:100%;' border='0'><tbody>";
                    start = "1";
                }

                string header = "";
                try
                {
                    // Status3 is the visible heading for whichever section this row selects. If it
                    // cannot be read, the section prints with an empty heading row.
                    header = WebUtility.HtmlEncode(dv.Tables[0].Rows[OPDDisplay]["Status3"].ToString());
                }
                catch
                {

                }


                // The Head comparisons are exact, case-sensitive string matches. The branches are
                // separate if statements, but one row's Head can equal at most one of the
                // literals.
                if (dv.Tables[0].Rows[OPDDisplay]["Head"].ToString() == "Chief Complaints")
                {
                    DataSet dv1 = new DataSet();
                    // Symptom names for this id are matched on visit date, status 0 and financial
                    // year, in recdetailsid order, so they print in the order they were recorded.
                    qur = "select t1.Symptiomname as 'Symptiomname' from tblreceptiondetails t inner join tblsymptionmaster t1 on (t.Symptomsid=t1.id)  where t.Recptid=@UHIDNo and t.Stautus=0 and t.date=@SubissionDate and t.FinancialYear=@ActiveSession order by t.recdetailsid asc";
                    if (sqlConnnection1.State == ConnectionState.Closed) { sqlConnnection1.Open(); } cmd2 = new SqlCommand(qur, sqlConnnection1);
                    cmd2.Parameters.AddWithValue("@UHIDNo", UHIDNo);
                    cmd2.Parameters.AddWithValue("@SubissionDate", SubissionDate);
                    cmd2.Parameters.AddWithValue("@ActiveSession", ActiveSession);
                    SqlDataAdapter adap121 = new SqlDataAdapter(cmd2);
                    adap121.Fill(dv1);
                    if (dv1 != null && dv1.Tables[0].Rows.Count > 0)
                    {
                        string fetching1 = "";
                        // The names are joined with " - " while iterating. Rows Fever and Cough
                        // give "Fever - Cough". The heading and the joined line are appended only
                        // at the last index, so the section appears at most once, and only when at
                        // least one row came back.
                        for (int i = 0; i < dv1.Tables[0].Rows.Count; i++)
                        {
                            string symptonem = WebUtility.HtmlEncode(dv1.Tables[0].Rows[i]["Symptiomname"].ToString());
                            if (i == 0)
                            {
                                fetching1 += symptonem;
                            }
                            else
                            {
                                fetching1 = fetching1 + " - " + symptonem;
                            }

                            if (i == dv1.Tables[0].Rows.Count - 1)
                            {
                                if (fetching1 != "")
                                {

                                    pdfAttachment = pdfAttachment + " <tr><td colspan='4'  class='normal1'>" + header + "</td></tr>";
                                    pdfAttachment = pdfAttachment + " <tr><td colspan='4' class='normal'>" + fetching1 + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                if (dv.Tables[0].Rows[OPDDisplay]["Head"].ToString() == "Past History")
                {

                    DataSet dv1 = new DataSet();
                    // Past history follows the same join-and-emit pattern, but filters on the
                    // master row's status and orders by recprovisionalsid.
                    qur = "select t2.dignosis as 'Symptiomname' from tblSignificantHistoryprocessdetailsd t join tblSignificantHistory t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@UHIDNo and t2.status='0'  and t.date=@SubissionDate and t.FinancialYear=@ActiveSession order by t.recprovisionalsid asc";
                    if (sqlConnnection1.State == ConnectionState.Closed) { sqlConnnection1.Open(); } cmd2 = new SqlCommand(qur, sqlConnnection1);
                    cmd2.Parameters.AddWithValue("@UHIDNo", UHIDNo);
                    cmd2.Parameters.AddWithValue("@SubissionDate", SubissionDate);
                    cmd2.Parameters.AddWithValue("@ActiveSession", ActiveSession);
                    SqlDataAdapter adap121 = new SqlDataAdapter(cmd2);
                    adap121.Fill(dv1);
                    if (dv1 != null && dv1.Tables[0].Rows.Count > 0)
                    {
                        string fetching1 = "";
                        for (int i = 0; i < dv1.Tables[0].Rows.Count; i++)
                        {
                            string symptonem = WebUtility.HtmlEncode(dv1.Tables[0].Rows[i]["Symptiomname"].ToString());
                            if (i == 0)
                            {
                                fetching1 += symptonem;
                            }
                            else
                            {
                                fetching1 = fetching1 + " - " + symptonem;
                            }

                            if (i == dv1.Tables[0].Rows.Count - 1)
                            {
                                if (fetching1 != "")
                                {

                                    pdfAttachment = pdfAttachment + " <tr><td colspan='4' class='normal1'>" + header + "</td></tr>";
                                    pdfAttachment = pdfAttachment + " <tr><td colspan='4' class='normal'>" + fetching1 + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                if (dv.Tables[0].Rows[OPDDisplay]["Head"].ToString() == "Allergies History")
                {
                    DataSet dv1 = new DataSet();
                    // This section reads from the tblHospitalization tables, filtering on the
                    // detail row's Stautus. Output is one heading and one " - "-joined line, built
                    // the same way as above.
                    qur = "select t2.dignosis as 'Symptiomname' from tblHospitalizationprocessdetailsd t join tblHospitalization t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@UHIDNo  and t.Stautus=0 and t.date=@SubissionDate and t.FinancialYear=@ActiveSession order by t.recprovisionalsid asc";
                    if (sqlConnnection1.State == ConnectionState.Closed) { sqlConnnection1.Open(); } cmd2 = new SqlCommand(qur, sqlConnnection1);
                    cmd2.Parameters.AddWithValue("@UHIDNo", UHIDNo);
                    cmd2.Parameters.AddWithValue("@SubissionDate", SubissionDate);
                    cmd2.Parameters.AddWithValue("@ActiveSession", ActiveSession);
                    SqlDataAdapter adap121 = new SqlDataAdapter(cmd2);
                    adap121.Fill(dv1);
                    if (dv1 != null && dv1.Tables[0].Rows.Count > 0)
                    {
                        string fetching1 = "";
                        for (int i = 0; i < dv1.Tables[0].Rows.Count; i++)
                        {
                            string symptonem = WebUtility.HtmlEncode(dv1.Tables[0].Rows[i]["Symptiomname"].ToString());
                            if (i == 0)
                            {
                                fetching1 += symptonem;
                            }
                            else
                            {
                                fetching1 = fetching1 + " - " + symptonem;
                            }

                            if (i == dv1.Tables[0].Rows.Count - 1)
                            {
                                if (fetching1 != "")
                                {

                                    pdfAttachment = pdfAttachment + " <tr><td colspan='4' class='normal1'>" + header + "</td></tr>";
                                    pdfAttachment = pdfAttachment + " <tr><td colspan='4' class='normal'>" + fetching1 + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                if (dv.Tables[0].Rows[OPDDisplay]["Head"].ToString() == "Diagnosis")
                {
                    DataSet dv1 = new DataSet();
                    // DISTINCT removes repeated diagnosis names. No ORDER BY is given, so the row
                    // order is whatever SQL Server returns.
                    qur = "select distinct t1.dignosis from tblreceptionprovisiondiagnosisdetails t inner join tbldiagnosisprovisional t1 on (t.provisionaldiagnosisid=t1.id) where t.Recptid=@UHIDNo and t.Stautus=0 and t.date=@SubissionDate and t.FinancialYear=@ActiveSession";
                    if (sqlConnnection1.State == ConnectionState.Closed) { sqlConnnection1.Open(); } cmd2 = new SqlCommand(qur, sqlConnnection1);
                    cmd2.Parameters.AddWithValue("@UHIDNo", UHIDNo);
                    cmd2.Parameters.AddWithValue("@SubissionDate", SubissionDate);
                    cmd2.Parameters.AddWithValue("@ActiveSession", ActiveSession);
                    SqlDataAdapter adap121 = new SqlDataAdapter(cmd2);
                    adap121.Fill(dv1);
                    if (dv1 != null && dv1.Tables[0].Rows.Count > 0)
                    {
                        // Here each diagnosis gets its own row instead of a joined line. The
                        // heading is written only together with the row at index 0, so if that
                        // first name is empty, later diagnoses appear without a heading.
                        for (int i = 0; i < dv1.Tables[0].Rows.Count; i++)
                        {
                            string fetching1 = WebUtility.HtmlEncode(dv1.Tables[0].Rows[i]["dignosis"].ToString());
                            if (fetching1 != "")
                            {
                                if (i == 0)
                                {
                                    pdfAttachment = pdfAttachment + " <tr><td colspan='4' class='normal1'>" + header + "</td></tr>";
                                    pdfAttachment = pdfAttachment + " <tr><td colspan='4' class='normal'>" + fetching1 + "</td></tr> ";
                                }
                                else
                                {
                                    pdfAttachment = pdfAttachment + " <tr><td colspan='4' class='normal'>" + fetching1 + "</td></tr> ";

                                }

                            }
                        }
                    }
                }
                if (dv.Tables[0].Rows[OPDDisplay]["Head"].ToString() == "Vitals")
                {
                    DataSet ds345 = new DataSet();
                    // Vitals come back in checkup-master id order. Status7 is the group heading
                    // for a row and Status6 is the unit column, printed next to the recorded
                    // Result.
                    qur = "select  t1.Name as 'Name',t.Result as 'Result',t1.Status7,t1.Status6 from tblreceptioncheckupdetails t inner join tblcheckup t1 on (t.Checkupid=t1.Id) where t.Recptid=@UHIDNo and t.Stautus=0 and t.Date=@SubissionDate and t.FinancialYear=@ActiveSession ORDER BY t1.id asc";
                    if (sqlConnnection1.State == ConnectionState.Closed) { sqlConnnection1.Open(); } cmd2 = new SqlCommand(qur, sqlConnnection1);
                    cmd2.Parameters.AddWithValue("@UHIDNo", UHIDNo);
                    cmd2.Parameters.AddWithValue("@SubissionDate", SubissionDate);
                    cmd2.Parameters.AddWithValue("@ActiveSession", ActiveSession);
                    SqlDataAdapter adap13 = new SqlDataAdapter(cmd2);
                    adap13.Fill(ds345);
                    if (ds345 != null && ds345.Tables[0].Rows.Count > 0)
                    {
                        // fix1 holds the group heading currently open, and an empty value means no
                        // group has been started yet. A change in Status7 between consecutive rows
                        // starts a new group, so the same heading prints again if its rows are not
                        // adjacent in id order.
                        string fix23 = "";
                        string fix1 = "";
                        for (int i = 0; i < ds345.Tables[0].Rows.Count; i++)
                        {


                            string checkupname = WebUtility.HtmlEncode(ds345.Tables[0].Rows[i]["Name"].ToString());
                            string result1 = WebUtility.HtmlEncode(ds345.Tables[0].Rows[i]["Result"].ToString());
                            string header2 = WebUtility.HtmlEncode(ds345.Tables[0].Rows[i]["Status7"].ToString());
                            string Mnemonic2 = WebUtility.HtmlEncode(ds345.Tables[0].Rows[i]["Status6"].ToString());
                            // For rows (Pulse, group A), (BP, group A), (Weight, group B), this
                            // prints heading A with Pulse and BP, then a rule, heading B and
                            // Weight. A row whose Status7 is empty leaves fix1 empty, so the next
                            // row again takes this first branch and prints its own heading line.
                            if (fix1 == "")//starting with blank
                            {
                                fix1 = header2;
                                pdfAttachment = pdfAttachment + " <tr><td colspan='2' class='normal1'><b>" + header2 + "</b></td><td colspan='1' class='normal1'>Value</td><td colspan='1' class='normal1'>Unit</td></tr>";
                                pdfAttachment += "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                                pdfAttachment = pdfAttachment + " <tr><td colspan='2' class='normal'>" + checkupname + "</td><td colspan='1' class='normal'>" + result1 + "</td><td colspan='1' class='normal'>" + Mnemonic2 + "</td></tr> ";

                            }
                            else if (fix1 == header2)//continue with same header
                            {
                                pdfAttachment = pdfAttachment + " <tr><td colspan='2' class='normal'>" + checkupname + "</td><td colspan='1' class='normal'>" + result1 + "</td><td colspan='1' class='normal'>" + Mnemonic2 + "</td></tr> ";
                            }
                            else
                            {
                                fix1 = header2;
                                pdfAttachment += "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                                pdfAttachment = pdfAttachment + " <tr><td colspan='2' class='normal1'><b>" + header2 + "</b></td><td colspan='1' class='normal1'>Value</td><td colspan='1' class='normal1'>Unit</td></tr>";
                                pdfAttachment += "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                                pdfAttachment = pdfAttachment + " <tr><td colspan='2' class='normal'>" + checkupname + "</td><td colspan='1' class='normal'>" + result1 + "</td><td colspan='1' class='normal'>" + Mnemonic2 + "</td></tr> ";

                            }
                        }
                    }
                    // The closing rule is appended after the vitals block even when the query
                    // returned no rows.
                    pdfAttachment += "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                }
                if (dv.Tables[0].Rows[OPDDisplay]["Head"].ToString() == "Examination")
                {
                    DataSet dvs45 = new DataSet();
                    // Findings for this section are matched on Patientid and a lower-case status
                    // column, unlike the Recptid filters used by the reception tables.
                    qur = "select t1.Doctorfind as 'Doctorfind' from tblopddoctorfindingdetails t inner join tbldoctorfind t1 on (t.doctorfindid=t1.id)  where t.Patientid=@UHIDNo and t.status=0 and t.date=@SubissionDate and t.FinancialYear=@ActiveSession  order by t.id asc"; if (sqlConnnection1.State == ConnectionState.Closed) { sqlConnnection1.Open(); } cmd2 = new SqlCommand(qur, sqlConnnection1);
                    cmd2.Parameters.AddWithValue("@UHIDNo", UHIDNo);
                    cmd2.Parameters.AddWithValue("@SubissionDate", SubissionDate);
                    cmd2.Parameters.AddWithValue("@ActiveSession", ActiveSession);
                    SqlDataAdapter adap1954 = new SqlDataAdapter(cmd2);
                    adap1954.Fill(dvs45);
                    if (dvs45 != null && dvs45.Tables[0].Rows.Count > 0)
                    {
                        string fetching1 = "";
                        for (int i = 0; i < dvs45.Tables[0].Rows.Count; i++)
                        {
                            string fetching13 = WebUtility.HtmlEncode(dvs45.Tables[0].Rows[i]["Doctorfind"].ToString());
                            if (i == 0)
                            {
                                fetching1 += fetching13;
                            }
                            else
                            {
                                fetching1 = fetching1 + " - " + fetching13;
                            }

                            // The emptiness check here tests the last row's own text rather than
                            // the joined string, so an empty final finding suppresses the whole
                            // section even if earlier findings had text.
                            if (i == dvs45.Tables[0].Rows.Count - 1)
                            {
                                if (fetching13 != "")
                                {
                                    pdfAttachment = pdfAttachment + " <tr><td colspan='4' class='normal1'>" + header + "</td></tr>";
                                    pdfAttachment = pdfAttachment + " <tr><td colspan='4' class='normal'>" + fetching1 + "</td></tr> ";

                                }
                            }
                        }
                    }
                }

                if (dv.Tables[0].Rows[OPDDisplay]["Head"].ToString() == "Final Advice")
                {
                    DataSet dvs456 = new DataSet();
                    // Advice is filtered by id and date only, with no financial-year parameter,
                    // and DISTINCT collapses repeated advice names.
                    qur = "select distinct t1.operationname as'advicename' from aatbladviceforpatient t inner join tbloperationname t1 on(t.advicename=t1.id) where t.patientid=@UHIDNo and t.Date1=@SubissionDate ";
                    if (sqlConnnection1.State == ConnectionState.Closed) { sqlConnnection1.Open(); } cmd2 = new SqlCommand(qur, sqlConnnection1);
                    cmd2.Parameters.AddWithValue("@UHIDNo", UHIDNo);
                    cmd2.Parameters.AddWithValue("@SubissionDate", SubissionDate);
                    SqlDataAdapter adap14 = new SqlDataAdapter(cmd2);
                    adap14.Fill(dvs456);
                    if (dvs456 != null && dvs456.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < dvs456.Tables[0].Rows.Count; i++)
                        {
                            string fetching1 = WebUtility.HtmlEncode(dvs456.Tables[0].Rows[i]["advicename"].ToString());
                            if (fetching1 != "")
                            {
                                // The first advice prints with the heading in the normal class.
                                // Every later item is written in a three-column cell using a Times
                                // New Roman font tag at size 10 instead.
                                if (i == 0)
                                {
                                    pdfAttachment = pdfAttachment + " <tr><td colspan='4' class='normal1'>" + header + "</td></tr>";
                                    pdfAttachment = pdfAttachment + " <tr><td colspan='4' class='normal'>" + fetching1 + "</td></tr> ";
                                }
                                else
                                {
                                    pdfAttachment = pdfAttachment + " <tr><td colspan='3'><font face='Times New Roman' size='10'>" + fetching1 + "</font></td></tr> ";

                                }

                            }
                        }
                    }
                }

                if (dv.Tables[0].Rows[OPDDisplay]["Head"].ToString() == "Medication")
                {
                    DataSet dvs = new DataSet();
                    // Medication has no date filter, so every prescription line stored for this id
                    // in the active financial year is listed, not just the lines from the visit
                    // day. Nooftimes is the dosage label. Feature_name (way of use) is blanked
                    // when the dosage is 'None', and No of Days passes field3 through unchanged.
                    qur = "select t1.id, t1.Medicinename as 'Medicinename',t3.Dosage as 'Nooftimes',(case when t3.Dosage='None' then t.Morning else (Concat('(',t3.Dosage,') ',(case when t.Morning ='0' then '' else concat('M','-',t3.noofdosage,', ')end ),(case when t.Afternoon ='0' then '' else concat('A','-',t3.Status1,', ')end ),(case when t.Evening ='0' then '' else concat('E','-',t3.Status2,', ')end ),(case when t.Night ='0' then '' else concat('N','-',t3.Status3,', ')end )) )end )as 'mm',(case when t3.Dosage='None' then '' else t2.Feature_name end) as 'Feature_name',(case when t.field3='Regular' then'Regular' else t.field3 end) as 'No of Days',t2.Status5,t.Status3,t.Status7,t.Status6 from tblreceptionmedicineopddetails t inner join medicinemaster t1 on (t.medicineid=t1.id) inner join medicinefeature_master t2 on (t.wayofuse=t2.Feature_Id) inner join tbldosage t3  on(t.Disageid=t3.Id ) where t.Recptid=@UHIDNo and t.FinancialYear=@ActiveSession order by t.recmedicineopdsid asc";
                    if (sqlConnnection1.State == ConnectionState.Closed) { sqlConnnection1.Open(); } cmd2 = new SqlCommand(qur, sqlConnnection1);
                    cmd2.Parameters.AddWithValue("@UHIDNo", UHIDNo);
                    cmd2.Parameters.AddWithValue("@ActiveSession", ActiveSession);
                    SqlDataAdapter dataAdapter = new SqlDataAdapter(cmd2); dataAdapter.Fill(dvs);
                    if (dvs != null && dvs.Tables[0].Rows.Count > 0)
                    {
                        start1 = "1";
                        // coulmnuggg numbers the printed medicines. It increases only for rows
                        // with a non-empty name, so names A, empty, B print as 1) A and 2) B.
                        int coulmnuggg = 0;
                        for (int i = 0; i < dvs.Tables[0].Rows.Count; i++)
                        {
                            string consultationName = "";
                            consultationName = WebUtility.HtmlEncode(dvs.Tables[0].Rows[i]["Medicinename"].ToString());
                            string ProcedureID3422 = "";
                            string ss1 = "";
                            ss1 = "Dosage";
                            ProcedureID3422 = WebUtility.HtmlEncode(dvs.Tables[0].Rows[i]["Nooftimes"].ToString());
                            string ProcedureID342 = "";
                            string ss22 = "";
                            ss22 = "Duration";
                            ProcedureID342 = WebUtility.HtmlEncode(dvs.Tables[0].Rows[i]["No of Days"].ToString());
                            string ProcSpec12333 = "";
                            ProcSpec12333 = dvs.Tables[0].Rows[i]["Status3"].ToString();
                            string ProcSpec123 = ""; string ss = "";
                            ss = "Way of Use";
                            // Apostrophes are doubled before encoding, and HtmlEncode then turns
                            // each one into &#39;, so a way-of-use text O'X prints as O''X.
                            ProcSpec123 = WebUtility.HtmlEncode(dvs.Tables[0].Rows[i]["Feature_name"].ToString().Replace("'", "''"));
                            string ResultBy2 = "";
                            try
                            {
                                ResultBy2 = dvs.Tables[0].Rows[i]["Status5"].ToString();
                            }
                            catch
                            {

                            }
                            // phone2 defaults to 1 when Status6 is empty or cannot be read.
                            string phone2 = "1";
                            try
                            {
                                phone2 = dvs.Tables[0].Rows[i]["Status6"].ToString();
                                if (phone2 == "")
                                {
                                    phone2 = "1";
                                }
                            }
                            catch
                            {

                            }

                            if (consultationName != "")
                            {
                                try
                                {
                                    // The first row opens a nested five-column table with the Rx
                                    // heading, a rule, column titles, another rule and then its
                                    // own medicine line. Later rows append only their own line.
                                    if (i == 0)
                                    {
                                        coulmnuggg++;
                                        pdfAttachment += "<tr>";
                                        pdfAttachment += "<td colspan='5'><table style='width:100%; ' border='0' ><tbody><tr><td style='width:50%' colspan='4' class='normal1'>Rx</td></tr>";
                                        pdfAttachment += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                                        pdfAttachment = pdfAttachment + "<tr><td style='width:60%' class='normal1' colspan='2'>Medicine</td><td style='width:5%' class='normal1'>" + ss1 + "</td><td style='width:20%' class='normal1'>" + ss + "</td><td style='width:10%' class='normal1'>" + ss22 + "</td></tr>";
                                        pdfAttachment += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                                        // The Dosage, Way of Use and Duration column titles come
                                        // from the ss1, ss and ss22 strings set above. The values
                                        // fill the same columns in the same order.
                                        pdfAttachment = pdfAttachment + "<tr><td style='width:60%' class='normal' colspan='2'>" + coulmnuggg.ToString() + ") " + consultationName + "</td><td style='width:5%' class='normal'>" + ProcedureID3422 + "</td><td style='width:20%' class='normal'>" + ProcSpec123 + "</td><td style='width:10%' class='normal'>" + ProcedureID342 + "</td></tr>";

                                    }
                                    else
                                    {
                                        coulmnuggg++;

                                        pdfAttachment = pdfAttachment + "<tr><td style='width:60%' class='normal' colspan='2'>" + coulmnuggg.ToString() + ") " + consultationName + "</td><td style='width:5%' class='normal'>" + ProcedureID3422 + "</td><td style='width:20%' class='normal'>" + ProcSpec123 + "</td><td  style='width:10%' class='normal'>" + ProcedureID342 + "</td></tr>";

                                    }


                                }
                                catch
                                {

                                }

                            }



                        }
                    }
                    // The nested Rx table is closed only when the query returned rows, matching
                    // the condition under which it could have been opened.
                    if (dvs != null && dvs.Tables[0].Rows.Count > 0)
                    {
                        pdfAttachment += " </tbody></table> </td></tr>";
                    }
                    pdfAttachment += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                }

                if (dv.Tables[0].Rows[OPDDisplay]["Head"].ToString() == "Investigation")
                {
                    // Unlike the other sections, the investigation heading is written before its
                    // query runs, so it appears even when no tests or radiology entries exist.
                    pdfAttachment = pdfAttachment + " <tr><td colspan='3'><font face='Times New Roman' size='10'><b>" + header + "</b></font></td></tr>";
                    DataSet DuLieu1 = new DataSet();
                    // Lab tests are shown as Status6 and the test name joined by a hyphen,
                    // deduplicated by DISTINCT together with the group name. Two tests in
                    // different groups with the same label therefore both remain.
                    qur = "select distinct concat(t3.Status6,'-',t3.Test_name)  as 'FeatureName',t4.Groupname from tblreceptiontestopddetails t inner join test_master t3 on (t.testid=t3.Test_Id) inner join tblgroup t4 on(t3.groupid=t4.Id) where t.Recptid=@UHIDNo and t.Stautus=0 and t.Date=@SubissionDate and t.FinancialYear=@ActiveSession";
                    if (sqlConnnection1.State == ConnectionState.Closed) { sqlConnnection1.Open(); } cmd2 = new SqlCommand(qur, sqlConnnection1);
                    cmd2.Parameters.AddWithValue("@UHIDNo", UHIDNo);
                    cmd2.Parameters.AddWithValue("@SubissionDate", SubissionDate);
                    cmd2.Parameters.AddWithValue("@ActiveSession", ActiveSession);
                    SqlDataAdapter adap121 = new SqlDataAdapter(cmd2);
                    adap121.Fill(DuLieu1);
                    if (DuLieu1 != null && DuLieu1.Tables[0].Rows.Count > 0)
                    {
                        string fetching1 = "";
                        // All test labels are joined with " - " and written as a single row after
                        // the last one, without a heading of their own.
                        for (int i = 0; i < DuLieu1.Tables[0].Rows.Count; i++)
                        {
                            string fetching13 = WebUtility.HtmlEncode(DuLieu1.Tables[0].Rows[i]["FeatureName"].ToString());
                            string fetching14 = DuLieu1.Tables[0].Rows[i]["Groupname"].ToString();
                            if (i == 0)
                            {
                                fetching1 += fetching13;
                            }
                            else
                            {
                                fetching1 = fetching1 + " - " + fetching13;
                            }

                            if (i == DuLieu1.Tables[0].Rows.Count - 1)
                            {
                                if (fetching1 != "")
                                {
                                    if (i == 0)
                                    {
                                        pdfAttachment = pdfAttachment + " <tr><td colspan='4' class='normal'>" + fetching1 + "</td></tr> ";
                                    }
                                    else
                                    {

                                        pdfAttachment = pdfAttachment + " <tr><td colspan='4' class='normal'>" + fetching1 + "</td></tr> ";
                                    }
                                }
                            }
                        }
                    }


                    //radiology
                    DataSet DuLieu2 = new DataSet();
                    // Radiology entries for the same id, date and financial year are deduplicated
                    // by name and written as a second joined row under the same heading.
                    qur = "select distinct (t1.Radiology)  as 'Radiology' from tblopdrediologytable t inner join tblradiologymaster t1 on (t.RadilogyMasterid=t1.Id) inner join tblradiologytypemaster t2 on(t1.Status1=t2.id )  where t.Patientid=@UHIDNo and t.Date=@SubissionDate and t.FinancialYear=@ActiveSession";
                    if (sqlConnnection1.State == ConnectionState.Closed) { sqlConnnection1.Open(); } cmd2 = new SqlCommand(qur, sqlConnnection1);
                    cmd2.Parameters.AddWithValue("@UHIDNo", UHIDNo);
                    cmd2.Parameters.AddWithValue("@SubissionDate", SubissionDate);
                    cmd2.Parameters.AddWithValue("@ActiveSession", ActiveSession);
                    SqlDataAdapter adap1212 = new SqlDataAdapter(cmd2);
                    adap1212.Fill(DuLieu2);
                    if (DuLieu2 != null && DuLieu2.Tables[0].Rows.Count > 0)
                    {
                        string fetching1 = "";
                        for (int i = 0; i < DuLieu2.Tables[0].Rows.Count; i++)
                        {
                            string fetching13 = WebUtility.HtmlEncode(DuLieu2.Tables[0].Rows[i]["Radiology"].ToString());
                            if (i == 0)
                            {
                                fetching1 += fetching13;
                            }
                            else
                            {
                                fetching1 = fetching1 + " - " + fetching13;
                            }

                            if (i == DuLieu2.Tables[0].Rows.Count - 1)
                            {
                                if (fetching1 != "")
                                {
                                    if (i == 0)
                                    {
                                        pdfAttachment = pdfAttachment + " <tr><td colspan='4' class='normal'>" + fetching1 + "</td></tr> ";
                                    }
                                    else
                                    {

                                        pdfAttachment = pdfAttachment + " <tr><td colspan='4' class='normal'>" + fetching1 + "</td></tr> ";
                                    }
                                }
                            }
                        }
                    }
                }

                if (dv.Tables[0].Rows[OPDDisplay]["Head"].ToString() == "Preventive Strategies")
                {
                    DataSet dv1 = new DataSet();
                    // Preventive entries are filtered by id and date only. The Font column is read
                    // below, but it does not change the output.
                    qur = "select distinct (t1.Doctorfind) as 'Doctorfind',t1.Font from tblopddoctorfindingdetailsfood t inner join medicinelimit_master t1 on (t.doctorfindid=t1.id) where t.Patientid=@UHIDNo and t.date=@SubissionDate"; if (sqlConnnection1.State == ConnectionState.Closed) { sqlConnnection1.Open(); } cmd2 = new SqlCommand(qur, sqlConnnection1);
                    cmd2.Parameters.AddWithValue("@UHIDNo", UHIDNo);
                    cmd2.Parameters.AddWithValue("@SubissionDate", SubissionDate);
                    SqlDataAdapter adap1DD = new SqlDataAdapter(cmd2); adap1DD.Fill(dv1);
                    if (dv1 != null && dv1.Tables[0].Rows.Count > 0)
                    {
                        string fetching1 = "";
                        for (int i = 0; i < dv1.Tables[0].Rows.Count; i++)
                        {
                            // Apostrophes are doubled here before encoding, just as for the
                            // way-of-use text, so they print twice.
                            string fetching13 = WebUtility.HtmlEncode(dv1.Tables[0].Rows[i]["Doctorfind"].ToString().Replace("'", "''"));
                            string Font = "";
                            try
                            {
                                Font = dv1.Tables[0].Rows[i]["Font"].ToString();
                            }
                            catch
                            {

                            }

                            if (i == 0)
                            {
                                fetching1 += fetching13;
                            }
                            else
                            {
                                fetching1 = fetching1 + " - " + fetching13;
                            }

                            if (i == dv1.Tables[0].Rows.Count - 1)
                            {
                                if (fetching1 != "")
                                {
                                    pdfAttachment = pdfAttachment + " <tr><td colspan='4' class='normal1'>" + header + "</td></tr>";
                                    pdfAttachment = pdfAttachment + " <tr><td colspan='4' class='normal'>" + fetching1 + "</td></tr> ";
                                }
                            }
                        }
                    }
                }

                if (dv.Tables[0].Rows[OPDDisplay]["Head"].ToString() == "Vaccination")
                {
                    DataSet dv1 = new DataSet();
                    // Only vaccination rows with Status2 = '1' are returned. Each entry reads as
                    // the vaccine name, " - ", and Status7 formatted as day-month-year without
                    // leading zeros. The Font column is a constant empty string.
                    qur = "select distinct concat( t1.vaccination,' - ',Format(t.Status7,'d-M-yyyy')) as 'Doctorfind','' as 'Font',t.Status2 from tblopddoctorfindingdetailsfoodvaccination t inner join tblvaccinationmaster t1 on (t.doctorfindid=t1.Id)  where t.Patientid=@UHIDNo and t.date=@SubissionDate and t.Status2='1'"; if (sqlConnnection1.State == ConnectionState.Closed) { sqlConnnection1.Open(); } cmd2 = new SqlCommand(qur, sqlConnnection1);
                    cmd2.Parameters.AddWithValue("@UHIDNo", UHIDNo);
                    cmd2.Parameters.AddWithValue("@SubissionDate", SubissionDate);
                    SqlDataAdapter adap1DD = new SqlDataAdapter(cmd2); adap1DD.Fill(dv1);
                    if (dv1 != null && dv1.Tables[0].Rows.Count > 0)
                    {
                        string fetching1 = "";
                        for (int i = 0; i < dv1.Tables[0].Rows.Count; i++)
                        {
                            // Each row is processed in its own try, so a failing row is skipped.
                            // The heading and joined line are emitted only from inside the last
                            // row's try, though, so if the last row fails the whole section is
                            // dropped.
                            try
                            {
                                string fetching13 = WebUtility.HtmlEncode(dv1.Tables[0].Rows[i]["Doctorfind"].ToString());
                                string Font = "";
                                try
                                {
                                    Font = dv1.Tables[0].Rows[i]["Font"].ToString();
                                }
                                catch
                                {

                                }
                                string StatusDate = "";
                                try
                                {
                                    StatusDate = dv1.Tables[0].Rows[i]["Status7"].ToString();
                                }
                                catch
                                {

                                }
                                string nullxx = "0";
                                try
                                {
                                    nullxx = dv1.Tables[0].Rows[i]["Status2"].ToString();
                                    if (nullxx == "")
                                    {
                                        nullxx = "0";
                                    }
                                }
                                catch
                                {

                                }

                                if (i == 0)
                                {
                                    fetching1 += fetching13;
                                }
                                else
                                {
                                    fetching1 = fetching1 + " - " + fetching13;
                                }

                                if (i == dv1.Tables[0].Rows.Count - 1)
                                {
                                    if (fetching1 != "")
                                    {
                                        pdfAttachment = pdfAttachment + " <tr><td colspan='4'  class='normal1'>" + header + "</td></tr>";
                                        pdfAttachment = pdfAttachment + " <tr><td colspan='4' class='normal'>" + fetching1 + "</td></tr> ";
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
            //Referto
            try
            {
                // The referral line uses Patientname from the tblopdtable row, not the patient's
                // own name. It is skipped for Self, SELF, a single dot or an empty value, while
                // other spellings such as self would still print as a referral.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    if (ds.Tables[0].Rows[0]["Patientname"].ToString() != "Self" && ds.Tables[0].Rows[0]["Patientname"].ToString() != "." && ds.Tables[0].Rows[0]["Patientname"].ToString() != "" && ds.Tables[0].Rows[0]["Patientname"].ToString() != "SELF")
                    {
                        string icc = "Refer To" + "    " + WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["Patientname"].ToString());
                        pdfAttachment = pdfAttachment + " <tr><td colspan='3' class='normal1'>" + icc + "</td></tr>";
                    }
                }
            }
            catch
            {

            }

            // This closes the section wrapper opened on the first loop iteration. Without it the
            // credits would nest inside the sections table.
            if (start == "1")
            {
                pdfAttachment += "</tbody></table></td></tr>";
            }
            //credits
            pdfAttachment += "  <tr> <td colspan='3'><table style='width:100%;' border='0'><tbody> ";
            pdfAttachment += "<tr> <td style='text-align:right; ' colspan='3'><b>&nbsp;</b></td></tr>";

            // The credit block right-aligns the practitioner's name, Eduquali and Registrationno
            // on three rows. The values were encoded when read, and they are blank if the
            // practitioner lookup found nothing.
            pdfAttachment = pdfAttachment + "<tr> <td style='text-align:right; width:80%'  class='normal1'>" + ConsultName + "</td><td width:10%>&nbsp;</td><td width:10%>" +
            "</td></tr><tr> <td style='text-align:right; width:80%' class='normal'>" + rrr + "</td><td width:10%>&nbsp;" +
            "</td><td width:10%>&nbsp;" +
            "</td></tr><tr> <td style='text-align:right; width:80%' class='normal'>" + rrr2 + "</td><td width:10%>&nbsp;" +
            "</td><td width:10%>&nbsp;" +
            "</td></tr> </tbody> </table></td></tr>";

            string Address12 = _webHostEnvironment.WebRootPath;

            // The barcode is a fixed image file under the web root, the same file for every
            // patient. It is loaded from a disk path in the same way as the logo.
            string FileName311 = Path.Combine(Address12, "newlogo", "Barcode.jpg");
            pdfAttachment = pdfAttachment + "  <tr> <td colspan='3'>" + " <table style='width:100%;' border='0'><tbody>" +
           " <tr>" +
           " <td>" +
           " <div align='center'>" +
            "  <img src='" + FileName311 + "'  alt='Paris' width='150px' height='150px' /></div>" +
           " </td>" +
           " </tr>" +
           " </tbody></table></td></tr>";
           
            // These tags close, in order, the outer table, the three divs opened at the top, the
            // form, the body and the html element.
            pdfAttachment += " </thead></table>" +
             "  </div>" +
              "</div>" +
               "    </div>" +
               "    </form></body></html>";
            // The converter receives the complete HTML and a file name, and returns an object
            // exposing the PDF both as Base64 text and as raw bytes.
            var HtmltoPdf = HtmltoPDF.ValnelorPDF.GeneratePdf(pdfAttachment, "OPDwellnewssPriscription.pdf", null);
            // The Base64 copy is kept in a member of this partial controller so that other members
            // of the class can save or reuse it. It holds the last PDF generated by this method.
            OPDwellnexxpdfbyteforsavetimepdf = HtmltoPdf.Base64;
            // File with a download name produces a FileContentResult whose Content-Disposition
            // offers OPDwellnewssPriscription.pdf as an attachment.
            return File(HtmltoPdf.Bytes, "application/pdf", "OPDwellnewssPriscription.pdf");
        }
    }
}
