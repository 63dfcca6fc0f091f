/*
 * Builds a printable OPD prescription PDF for one visit id and returns it as a file download. The
 * action runs one sequence on a single SQL connection. It first reads the patient header, the
 * treating doctor and the visit record. It then reads a configured list of section heads and, for
 * each head it recognises, queries that section's entries and appends them as HTML rows. Finally
 * it adds the next appointment, the referral, the doctor signature block and a barcode image,
 * renders the HTML through HtmltoPDF.ValnelorPDF, keeps the Base64 copy in a controller member,
 * and streams the bytes back.
 */
using System;
using System.Data;
using Microsoft.Data.SqlClient;
using System.IO;
using System.Net;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using WebApplication1.Models;
using HtmltoPDF;

namespace WebApplication1.Controllers
{
    public partial class OPDPriscriptionwController : Controller
    {
        public IActionResult OPDwellnesspdfbyteforsavint(string data1)
        {
            // A null data1 throws a NullReferenceException here, before any database work.
            var test1 = data1.ToString();
            string sqlQuery2 = "";
            // The connection is opened lazily by the State checks below and then stays open for
            // every later query. The using declaration disposes it when the method returns or
            // throws.
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection newSqlConnection = new SqlConnection(connectionString);
            // This placeholder command is replaced by a new SqlCommand before each query, so no
            // parameters carry over from one query to the next.
            SqlCommand SQLCommand = new SqlCommand();
            // The header values start as empty strings, so if the lookup fails or finds no row,
            // the PDF still renders with blank cells instead of failing.
            string goudno = "";
            string apptname = "";
            string appmobno = "";
            string datess = "";
            string appAge = "";
            string appAddress = "";
            DataSet tasknamee = new DataSet();
            string pancard = "";
            string voteridcard = "";
            // The active session is bound as @session and matched against FinancialYear, so
            // section entries stored under another financial year are excluded.
            string activeSession = Convert.ToString(Global.Activesession);
            try
            {

                // Reads the patient header for one reception detail row: UHID (goudno), the visit
                // date as dd-MM-yyyy, name, phone, address, "age/sex", and the pancard and
                // voteridcard columns that are later printed as ABHA fields.
                sqlQuery2 = "select t1.voteridcard,t1.pancard,t.goudno,FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',t1.Patientname,t1.phno,t1.address,CONCAT(t1.patinetage,'/',t1.sex) as 'age' from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@id";
                // Each query repeats this check so that it can run whether or not an earlier step
                // has already opened the connection.
                if (newSqlConnection.State == ConnectionState.Closed)
                {
                    newSqlConnection.Open();
                }
                SQLCommand = new SqlCommand(sqlQuery2, newSqlConnection);
                // AddWithValue sends test1 as a string parameter, and SQL Server converts it to
                // the column's type when it compares the values.
                SQLCommand.Parameters.AddWithValue("@id", test1);
                SqlDataAdapter aptsdr8 = new SqlDataAdapter(SQLCommand);
                aptsdr8.Fill(tasknamee);
                // Only row 0 is read. When the lookup returns no row, the values stay empty and
                // the catch below swallows any SQL failure.
                if (tasknamee != null && tasknamee.Tables[0].Rows.Count > 0)
                {
                    // Every database value is HTML-encoded before it goes into the markup.
                    // Characters such as < and & then print as text, so "A&B" becomes "A&amp;B",
                    // and a value cannot break the table structure.
                    pancard = WebUtility.HtmlEncode(tasknamee.Tables[0].Rows[0]["pancard"].ToString());
                    voteridcard = WebUtility.HtmlEncode(tasknamee.Tables[0].Rows[0]["voteridcard"].ToString());
                    goudno = WebUtility.HtmlEncode(tasknamee.Tables[0].Rows[0]["goudno"].ToString());
                    apptname = WebUtility.HtmlEncode(tasknamee.Tables[0].Rows[0]["Patientname"].ToString());
                    datess = WebUtility.HtmlEncode(tasknamee.Tables[0].Rows[0]["dated"].ToString());
                    appmobno = WebUtility.HtmlEncode(tasknamee.Tables[0].Rows[0]["phno"].ToString());
                    // The age cell comes from CONCAT(patinetage,'/',sex). An age of 34 with sex M
                    // prints as "34/M".
                    appAge = WebUtility.HtmlEncode(tasknamee.Tables[0].Rows[0]["age"].ToString());
                    appAddress = WebUtility.HtmlEncode(tasknamee.Tables[0].Rows[0]["address"].ToString());
                }
            }
            catch
            {
            }
            // Default visit date for the section queries is today's date in yyyy-MM-dd form.
            // Parsing the short date string drops the time of day. This default is replaced at the
            // visit lookup below when tblopdtable has a row.
            string dateoff = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();

            // dateoff1, dateoff2 and dateoff3 hold the doctor's Name, Eduquali and Registrationno
            // for the signature block at the end. They stay empty when no treatment row is found.
            string dateoff1 = "";
            string dateoff2 = "";
            string dateoff3 = "";
            DataSet sdrteamcviewzzz = new DataSet();
            try
            {
                // Finds the doctor linked to this reception through
                // tblreceptiontreatmentdetails.doctorid = tblteacherreg.RegNO. Only the first
                // matching row is used.
                sqlQuery2 = "select t1.Name,t1.Eduquali,t1.Registrationno from tblreceptiontreatmentdetails t inner join tblteacherreg t1 on (t.doctorid=t1.RegNO) where t.Recptid=@id";
                if (newSqlConnection.State == ConnectionState.Closed)
                {
                    newSqlConnection.Open();
                }
                SQLCommand = new SqlCommand(sqlQuery2, newSqlConnection);
                SQLCommand.Parameters.AddWithValue("@id", test1);
                SqlDataAdapter dejoosmd777 = new SqlDataAdapter(SQLCommand);
                dejoosmd777.Fill(sdrteamcviewzzz);
                if (sdrteamcviewzzz != null && sdrteamcviewzzz.Tables[0].Rows.Count > 0)
                {
                    dateoff1 = WebUtility.HtmlEncode(sdrteamcviewzzz.Tables[0].Rows[0]["Name"].ToString());
                    dateoff2 = WebUtility.HtmlEncode(sdrteamcviewzzz.Tables[0].Rows[0]["Eduquali"].ToString());
                    dateoff3 = WebUtility.HtmlEncode(sdrteamcviewzzz.Tables[0].Rows[0]["Registrationno"].ToString());
                }
            }
            catch
            {
            }
            // This visit lookup is not wrapped in try/catch, so a SQL error here ends the request
            // with an exception instead of producing a partial PDF.
            DataSet sdrteamcvie1 = new DataSet();
            // Patientname from this row is used at the end for the "Refer To" line, and dateddd
            // supplies the visit date. The visit date uses the yyyy-MM-dd format so that it can be
            // matched against the date columns in the section queries.
            sqlQuery2 = "select Patientname,Status1,Format(Currenttime,'yyyy-MM-dd') as 'dateddd' from tblopdtable where Patientid=@id";
            if (newSqlConnection.State == ConnectionState.Closed)
            {
                newSqlConnection.Open();
            }
            SQLCommand = new SqlCommand(sqlQuery2, newSqlConnection);
            SQLCommand.Parameters.AddWithValue("@id", test1);
            SqlDataAdapter dejoosmd78 = new SqlDataAdapter(SQLCommand);
            dejoosmd78.Fill(sdrteamcvie1);
            if (sdrteamcvie1 != null && sdrteamcvie1.Tables[0].Rows.Count > 0)
            {
                // When a visit row exists, its date replaces today's date. Every later @date
                // parameter therefore selects the entries recorded on that visit day.
                dateoff = sdrteamcvie1.Tables[0].Rows[0]["dateddd"].ToString();
            }
            // Start of the HTML document handed to the PDF renderer. Everything that follows
            // appends to testtese.
            string testtese = "<html xmlns='http://www.w3.org/1999/xhtml'><head id='Head1' runat='server'>    <title>Untitled Page</title>";


            testtese += "<link rel='stylesheet' href='Stylesheets/bootstrap.min.css'></link>";
            // normal (12px regular) is used for values and normal1 (15px bold) for labels and
            // section headings throughout the document.
            testtese += "<style type='text/css'> .normal   { font-variant: normal;  font-family:Arial; font-size: 12px; font-weight: normal; } .normal1 { font-variant: normal; font-family:Arial;  font-size: 15px; font-weight: bold;                } </style>";




            testtese += "</head>";



            testtese += "<body> <form id='form1' runat='server'>    <div>        <div class='container-fluid'>";

            testtese += "<div class='bluediv'>";

            // The outer table wraps the whole page in its thead. It is closed only by the final
            // append, just before rendering.
            testtese += "<table style='width:100%; margin-left: 3%'> <thead>";

            testtese += "<tr> <td id='commp'> <table id='print_heading'>";




            testtese += "<tbody> <tr> <td width='25%' id='COmpany1'>";
            // The logo src is an absolute filesystem path under the web root, not a URL, so the
            // renderer reads the image from local disk.
            string webrootpath312 = _webHostEnvironment.WebRootPath;

            string path312 = System.IO.Path.Combine(webrootpath312, "mainimage1", "logoc.png");
            testtese = testtese + "<img src='" + path312 + "' style='width:120px;height:120px;margin-top:10px;'></img>";

            testtese += "</td>";
            testtese += "<td colspan='2' id='COmpany2'>";
            // The company block beside the logo is made of empty, non-breaking-space rows that
            // reserve vertical space in the header.
            testtese += "<table> <tbody> <tr id='company_name'> <td><font face='Arial' size='5'>&nbsp;</font></td> </tr>";
            testtese += "<tr><td colspan='2'>&nbsp;</td></tr>";
            testtese += "<tr><td> &nbsp; </td></tr>";
            testtese += "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
            testtese += "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
            testtese += "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";



            testtese += " </tbody> </table>";



            testtese += "</td></tr> <tr><td colspan='3' style='text-align:right;padding:3px;'></td></tr> </tbody></table></td></tr>";



            // Patient details form a four-column grid of label and value cells with fixed widths
            // of 16%, 40%, 18% and 28%, two label/value pairs per row.
            testtese = testtese + " <tr><td colspan='3'><table style='width:100%;' border='0'><tbody><tr><td style='text-align:center;padding:6px;' colspan='4' ><span> OPD Prescription</span></td></tr> <tr> <td style='width:16%' class='normal1'>UHID:</td><td style='text-align:left; width:40%'  class='normal'>" + goudno + "</td> <td style='width:18%'  class='normal1'>Date:</td><td style='text-align:left; width:28%' class='normal'> " + datess + "</td></tr><tr> <td style='width:16%' class='normal1'>Patient Name:</td><td style='text-align:left; width:40%' class='normal'>" + apptname + "</td><td style='width:18%' class='normal1'>Contact No:</td><td style='text-align:left; width:28%' class='normal'> " + appmobno + "</td></tr><tr> <td style='width:16%' class='normal1'>Address:</td><td style='text-align:left; width:40%' class='normal'>" + appAddress + "</td><td style='width:18%' class='normal1'>Age:</td><td style='text-align:left; width:28%' class='normal'> " + appAge + "</td></tr>";

            // The second pair row prints pancard under "ABHA No." and voteridcard under "ABHA
            // Address", then draws a full-width rule that closes the patient block.
            testtese = testtese + "<tr> <td style='width:16%' class='normal1'>ABHA No.:</td><td style='text-align:left; width:40%' class='normal'>" + pancard + "</td><td style='width:18%' class='normal1'>ABHA Address:</td><td style='text-align:left; width:28%' class='normal'> " + voteridcard + "</td></tr><tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr> </tbody></table></td></tr>";
            DataSet tasknamevvv4 = new DataSet();
            try
            {
                // Loads the section heads to print, ordered by status1. The WHERE clause restricts
                // rows to status '0' and Head 'Vitals'. This query is inside a try block, but the
                // loop below reads Tables[0] outside it.
                sqlQuery2 = "select HEAD,Status3 from a100opdpriscriptionopddetails where status='0' and Head='Vitals' order by status1 asc";
                if (newSqlConnection.State == ConnectionState.Closed)
                {
                    newSqlConnection.Open();
                }
                SQLCommand = new SqlCommand(sqlQuery2, newSqlConnection);
                SqlDataAdapter aptsdr84444 = new SqlDataAdapter(SQLCommand);
                aptsdr84444.Fill(tasknamevvv4);
            }
            catch
            {
            }
            // bediesc is a flag. It becomes "1" once the nested section table has been opened, so
            // that the table is opened once and closed once at the end only if it was opened.
            string bediesc = "";
            for (int divv = 0; divv < tasknamevvv4.Tables[0].Rows.Count; divv++)
            {
                if (bediesc == "")
                {
                    // The nested table is opened lazily at the first head row. When there are no
                    // head rows, no section table is emitted at all.
                    testtese += "<tr> <td colspan='3'> <table style='width:100%;' border='0'><tbody>";
                    bediesc = "1";
                }
                string fdgfffffss = "";
                try
                {
                    // Status3 of the head row is the heading text printed above each section's
                    // entries.
                    fdgfffffss = WebUtility.HtmlEncode(tasknamevvv4.Tables[0].Rows[divv]["Status3"].ToString());
                }
                catch { }



                // Each head is compared by exact, case-sensitive string. A head that matches none
                // of the branches adds nothing for that row.
                if (tasknamevvv4.Tables[0].Rows[divv]["Head"].ToString() == "Chief Complaints")
                {
                    DataSet tasknamevv4 = new DataSet();
                    // Chief complaints are the symptom names recorded for this reception on the
                    // visit date and financial year with Stautus 0, kept in insertion order.
                    sqlQuery2 = "select t1.Symptiomname as 'Symptiomname' from tblreceptiondetails t inner join tblsymptionmaster t1 on (t.Symptomsid=t1.id)  where t.Recptid=@id and t.Stautus=0 and t.date=@date and t.FinancialYear=@session order by t.recdetailsid asc";
                    if (newSqlConnection.State == ConnectionState.Closed)
                    {
                        newSqlConnection.Open();
                    }
                    SQLCommand = new SqlCommand(sqlQuery2, newSqlConnection);
                    SQLCommand.Parameters.AddWithValue("@id", test1);
                    SQLCommand.Parameters.AddWithValue("@date", dateoff);
                    SQLCommand.Parameters.AddWithValue("@session", activeSession);
                    SqlDataAdapter aptsdr8 = new SqlDataAdapter(SQLCommand);
                    aptsdr8.Fill(tasknamevv4);
                    if (tasknamevv4 != null && tasknamevv4.Tables[0].Rows.Count > 0)
                    {
                        string bediesc1 = "";
                        // The entries are joined with " - ". For example, rows Fever, Cough and
                        // Headache give "Fever - Cough - Headache".
                        for (int divv1 = 0; divv1 < tasknamevv4.Tables[0].Rows.Count; divv1++)
                        {
                            string f12 = WebUtility.HtmlEncode(tasknamevv4.Tables[0].Rows[divv1]["Symptiomname"].ToString());
                            if (divv1 == 0)
                            {
                                bediesc1 = bediesc1 + f12;
                            }
                            else
                            {
                                bediesc1 = bediesc1 + " - " + f12;
                            }
                            // The heading and the joined text are appended once, on the last row,
                            // so that a section produces exactly two table rows however many
                            // entries it has.
                            if (divv1 == tasknamevv4.Tables[0].Rows.Count - 1)
                            {
                                if (bediesc1 != "")
                                {
                                    testtese = testtese + " <tr><td colspan='4'  class='normal1'>" + fdgfffffss + "</td></tr>";
                                    testtese = testtese + " <tr><td colspan='4' class='normal'>" + bediesc1 + "</td></tr> ";
                                }
                            }

                        }
                    }
                }
                // Past history uses the same join-and-emit pattern. Here the filter is status '0'
                // on the master tblSignificantHistory row rather than on the detail row.
                if (tasknamevvv4.Tables[0].Rows[divv]["Head"].ToString() == "Past History")
                {
                    DataSet tasknamevv4cc = new DataSet();
                    sqlQuery2 = "select t2.dignosis as 'Symptiomname' from tblSignificantHistoryprocessdetailsd t join tblSignificantHistory t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@id and t2.status='0'  and t.date=@date and t.FinancialYear=@session order by t.recprovisionalsid asc";
                    if (newSqlConnection.State == ConnectionState.Closed)
                    {
                        newSqlConnection.Open();
                    }
                    SQLCommand = new SqlCommand(sqlQuery2, newSqlConnection);
                    SQLCommand.Parameters.AddWithValue("@id", test1);
                    SQLCommand.Parameters.AddWithValue("@date", dateoff);
                    SQLCommand.Parameters.AddWithValue("@session", activeSession);
                    SqlDataAdapter aptsdr8cc = new SqlDataAdapter(SQLCommand);
                    aptsdr8cc.Fill(tasknamevv4cc);
                    if (tasknamevv4cc != null && tasknamevv4cc.Tables[0].Rows.Count > 0)
                    {
                        string bediesc1cc = "";
                        for (int divv1cc = 0; divv1cc < tasknamevv4cc.Tables[0].Rows.Count; divv1cc++)
                        {
                            string f12cc = WebUtility.HtmlEncode(tasknamevv4cc.Tables[0].Rows[divv1cc]["Symptiomname"].ToString());
                            if (divv1cc == 0)
                            {
                                bediesc1cc = bediesc1cc + f12cc;
                            }
                            else
                            {
                                bediesc1cc = bediesc1cc + " - " + f12cc;
                            }
                            if (divv1cc == tasknamevv4cc.Tables[0].Rows.Count - 1)
                            {
                                if (bediesc1cc != "")
                                {
                                    testtese = testtese + " <tr><td colspan='4' class='normal1'>" + fdgfffffss + "</td></tr>";
                                    testtese = testtese + " <tr><td colspan='4' class='normal'>" + bediesc1cc + "</td></tr> ";
                                }
                            }

                        }
                    }
                }
                // Allergies history reads the dignosis column of tblHospitalization through its
                // detail table and prints it with the same " - " joining.
                if (tasknamevvv4.Tables[0].Rows[divv]["Head"].ToString() == "Allergies History")
                {
                    DataSet tasknamevv4a = new DataSet();
                    sqlQuery2 = "select t2.dignosis as 'Symptiomname' from tblHospitalizationprocessdetailsd t join tblHospitalization t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@id  and t.Stautus=0 and t.date=@date and t.FinancialYear=@session order by t.recprovisionalsid asc";
                    if (newSqlConnection.State == ConnectionState.Closed)
                    {
                        newSqlConnection.Open();
                    }
                    SQLCommand = new SqlCommand(sqlQuery2, newSqlConnection);
                    SQLCommand.Parameters.AddWithValue("@id", test1);
                    SQLCommand.Parameters.AddWithValue("@date", dateoff);
                    SQLCommand.Parameters.AddWithValue("@session", activeSession);
                    SqlDataAdapter aptsdr8a = new SqlDataAdapter(SQLCommand);
                    aptsdr8a.Fill(tasknamevv4a);
                    if (tasknamevv4a != null && tasknamevv4a.Tables[0].Rows.Count > 0)
                    {
                        string bediesc1a = "";
                        for (int divv1a = 0; divv1a < tasknamevv4a.Tables[0].Rows.Count; divv1a++)
                        {
                            string f12a = WebUtility.HtmlEncode(tasknamevv4a.Tables[0].Rows[divv1a]["Symptiomname"].ToString());
                            if (divv1a == 0)
                            {
                                bediesc1a = bediesc1a + f12a;
                            }
                            else
                            {
                                bediesc1a = bediesc1a + " - " + f12a;
                            }
                            if (divv1a == tasknamevv4a.Tables[0].Rows.Count - 1)
                            {
                                if (bediesc1a != "")
                                {
                                    testtese = testtese + " <tr><td colspan='4' class='normal1'>" + fdgfffffss + "</td></tr>";
                                    testtese = testtese + " <tr><td colspan='4' class='normal'>" + bediesc1a + "</td></tr> ";
                                }
                            }

                        }
                    }
                }
                // Diagnosis differs from the joined sections. Each distinct diagnosis gets its own
                // table row, and the heading is printed with the row at index 0.
                if (tasknamevvv4.Tables[0].Rows[divv]["Head"].ToString() == "Diagnosis")
                {
                    DataSet tasknamevv41 = new DataSet();
                    sqlQuery2 = "select distinct t1.dignosis from tblreceptionprovisiondiagnosisdetails t inner join tbldiagnosisprovisional t1 on (t.provisionaldiagnosisid=t1.id) where t.Recptid=@id and t.Stautus=0 and t.date=@date and t.FinancialYear=@session";
                    if (newSqlConnection.State == ConnectionState.Closed)
                    {
                        newSqlConnection.Open();
                    }
                    SQLCommand = new SqlCommand(sqlQuery2, newSqlConnection);
                    SQLCommand.Parameters.AddWithValue("@id", test1);
                    SQLCommand.Parameters.AddWithValue("@date", dateoff);
                    SQLCommand.Parameters.AddWithValue("@session", activeSession);
                    SqlDataAdapter aptsdr81 = new SqlDataAdapter(SQLCommand);
                    aptsdr81.Fill(tasknamevv41);
                    if (tasknamevv41 != null && tasknamevv41.Tables[0].Rows.Count > 0)
                    {
                        for (int divv11 = 0; divv11 < tasknamevv41.Tables[0].Rows.Count; divv11++)
                        {
                            string f121 = WebUtility.HtmlEncode(tasknamevv41.Tables[0].Rows[divv11]["dignosis"].ToString());
                            // Empty names are skipped. If the row at index 0 is empty, the heading
                            // is never printed, although later diagnoses still are.
                            if (f121 != "")
                            {
                                if (divv11 == 0)
                                {
                                    testtese = testtese + " <tr><td colspan='4' class='normal1'>" + fdgfffffss + "</td></tr>";
                                    testtese = testtese + " <tr><td colspan='4' class='normal'>" + f121 + "</td></tr> ";
                                }
                                else
                                {
                                    testtese = testtese + " <tr><td colspan='4' class='normal'>" + f121 + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                // The Vitals section lists each checkup as "Name-Result" from
                // tblreceptioncheckupdetails for the visit.
                if (tasknamevvv4.Tables[0].Rows[divv]["Head"].ToString() == "Vitals")
                {
                    DataSet tasknamevv41z = new DataSet();
                    // DISTINCT applies to the combined "Name-Result" string. Weight-70 and
                    // Pulse-80 therefore stay separate entries, and the joined text reads
                    // "Weight-70 - Pulse-80".
                    sqlQuery2 = "select distinct concat(t1.Name,'-',t.Result) as 'Name','' as 'Result' from tblreceptioncheckupdetails t inner join tblcheckup t1 on (t.Checkupid=t1.Id) where t.Recptid=@id and t.Stautus=0 and t.Date=@date and t.FinancialYear=@session";
                    if (newSqlConnection.State == ConnectionState.Closed)
                    {
                        newSqlConnection.Open();
                    }
                    SQLCommand = new SqlCommand(sqlQuery2, newSqlConnection);
                    SQLCommand.Parameters.AddWithValue("@id", test1);
                    SQLCommand.Parameters.AddWithValue("@date", dateoff);
                    SQLCommand.Parameters.AddWithValue("@session", activeSession);
                    SqlDataAdapter aptsdr81z = new SqlDataAdapter(SQLCommand);

                    aptsdr81z.Fill(tasknamevv41z);
                    if (tasknamevv41z != null && tasknamevv41z.Tables[0].Rows.Count > 0)
                    {
                        string bediesc1z = "";
                        for (int divv1z = 0; divv1z < tasknamevv41z.Tables[0].Rows.Count; divv1z++)
                        {
                            string f12z = WebUtility.HtmlEncode(tasknamevv41z.Tables[0].Rows[divv1z]["Name"].ToString());

                            if (divv1z == 0)
                            {

                                bediesc1z = bediesc1z + f12z;
                            }
                            else
                            {

                                bediesc1z = bediesc1z + " - " + f12z;
                            }
                            if (divv1z == tasknamevv41z.Tables[0].Rows.Count - 1)
                            {
                                // Here the test is on the last row's own text, not on the joined
                                // string. An empty final entry suppresses the whole section even
                                // when earlier entries have text.
                                if (f12z != "")
                                {
                                    testtese = testtese + " <tr><td colspan='4' class='normal1'>" + fdgfffffss + "</td></tr>";
                                    testtese = testtese + " <tr><td colspan='4' class='normal'>" + bediesc1z + "</td></tr> ";
                                }
                            }

                        }
                    }
                }
                // Examination findings come from tblopddoctorfindingdetails, matched on Patientid
                // and ordered by its id, and are joined like the other sections.
                if (tasknamevvv4.Tables[0].Rows[divv]["Head"].ToString() == "Examination")
                {
                    DataSet tasknamevv4121 = new DataSet();
                    sqlQuery2 = "select t1.Doctorfind as 'Doctorfind' from tblopddoctorfindingdetails t inner join tbldoctorfind t1 on (t.doctorfindid=t1.id)  where t.Patientid=@id and t.status=0 and t.date=@date and t.FinancialYear=@session  order by t.id asc";
                    if (newSqlConnection.State == ConnectionState.Closed)
                    {
                        newSqlConnection.Open();
                    }
                    SQLCommand = new SqlCommand(sqlQuery2, newSqlConnection);
                    SQLCommand.Parameters.AddWithValue("@id", test1);
                    SQLCommand.Parameters.AddWithValue("@date", dateoff);
                    SQLCommand.Parameters.AddWithValue("@session", activeSession);
                    SqlDataAdapter aptsdr8121 = new SqlDataAdapter(SQLCommand);

                    aptsdr8121.Fill(tasknamevv4121);
                    if (tasknamevv4121 != null && tasknamevv4121.Tables[0].Rows.Count > 0)
                    {
                        string bediesc1121 = "";
                        for (int divv1121 = 0; divv1121 < tasknamevv4121.Tables[0].Rows.Count; divv1121++)
                        {
                            string f12121 = WebUtility.HtmlEncode(tasknamevv4121.Tables[0].Rows[divv1121]["Doctorfind"].ToString());
                            if (divv1121 == 0)
                            {
                                bediesc1121 = bediesc1121 + f12121;
                            }
                            else
                            {
                                bediesc1121 = bediesc1121 + " - " + f12121;
                            }
                            if (divv1121 == tasknamevv4121.Tables[0].Rows.Count - 1)
                            {
                                if (f12121 != "")
                                {
                                    testtese = testtese + " <tr><td colspan='4' class='normal1'>" + fdgfffffss + "</td></tr>";
                                    testtese = testtese + " <tr><td colspan='4' class='normal'>" + bediesc1121 + "</td></tr> ";
                                }
                            }

                        }
                    }
                }
                // Final advice lists distinct operation names linked through
                // aatbladviceforpatient. It filters on patientid and Date1 only, with no
                // financial-year condition.
                if (tasknamevvv4.Tables[0].Rows[divv]["Head"].ToString() == "Final Advice")
                {
                    DataSet tasknamevv4z = new DataSet();
                    sqlQuery2 = "select distinct t1.operationname as'advicename' from aatbladviceforpatient t inner join tbloperationname t1 on(t.advicename=t1.id) where t.patientid=@id and t.Date1=@date ";
                    if (newSqlConnection.State == ConnectionState.Closed)
                    {
                        newSqlConnection.Open();
                    }
                    SQLCommand = new SqlCommand(sqlQuery2, newSqlConnection);
                    SQLCommand.Parameters.AddWithValue("@id", test1);
                    SQLCommand.Parameters.AddWithValue("@date", dateoff);
                    SqlDataAdapter aptsdr8z = new SqlDataAdapter(SQLCommand);
                    aptsdr8z.Fill(tasknamevv4z);
                    if (tasknamevv4z != null && tasknamevv4z.Tables[0].Rows.Count > 0)
                    {
                        for (int divv1z = 0; divv1z < tasknamevv4z.Tables[0].Rows.Count; divv1z++)
                        {
                            string f12z = WebUtility.HtmlEncode(tasknamevv4z.Tables[0].Rows[divv1z]["advicename"].ToString());
                            if (f12z != "")
                            {
                                // The first advice is printed under the heading in the normal
                                // style. Later advices are printed as separate rows in Times New
                                // Roman, size 10, spanning three columns.
                                if (divv1z == 0)
                                {
                                    testtese = testtese + " <tr><td colspan='4' class='normal1'>" + fdgfffffss + "</td></tr>";
                                    testtese = testtese + " <tr><td colspan='4' class='normal'>" + f12z + "</td></tr> ";
                                }
                                else
                                {
                                    testtese = testtese + " <tr><td colspan='3'><font face='Times New Roman' size='10'>" + f12z + "</font></td></tr> ";
                                }
                            }

                        }
                    }
                }
                // Medication builds its own "Rx" sub-table, with a column header row and one
                // numbered line per medicine.
                if (tasknamevvv4.Tables[0].Rows[divv]["Head"].ToString() == "Medication")
                {
                    DataSet tasknamevv4121 = new DataSet();
                    // The query returns every medicine for the reception and financial year, with
                    // no date filter, in insertion order. Nooftimes is the dosage name.
                    // Feature_name, the way of use, is blanked when the dosage is 'None'. "No of
                    // Days" comes from field3.
                    sqlQuery2 = "select t1.id, t1.Medicinename as 'Medicinename',t3.Dosage as 'Nooftimes',(case when t3.Dosage='None' then t.Morning else (Concat('(',t3.Dosage,') ',(case when t.Morning ='0' then '' else concat('M','-',t3.noofdosage,', ')end ),(case when t.Afternoon ='0' then '' else concat('A','-',t3.Status1,', ')end ),(case when t.Evening ='0' then '' else concat('E','-',t3.Status2,', ')end ),(case when t.Night ='0' then '' else concat('N','-',t3.Status3,', ')end )) )end )as 'mm',(case when t3.Dosage='None' then '' else t2.Feature_name end) as 'Feature_name',(case when t.field3='Regular' then'Regular' else t.field3 end) as 'No of Days',t2.Status5,t.Status3,t.Status7,t.Status6 from tblreceptionmedicineopddetails t inner join medicinemaster t1 on (t.medicineid=t1.id) inner join medicinefeature_master t2 on (t.wayofuse=t2.Feature_Id) inner join tbldosage t3  on(t.Disageid=t3.Id ) where t.Recptid=@id and t.FinancialYear=@session order by t.recmedicineopdsid asc";
                    if (newSqlConnection.State == ConnectionState.Closed)
                    {
                        newSqlConnection.Open();
                    }
                    SQLCommand = new SqlCommand(sqlQuery2, newSqlConnection);
                    SQLCommand.Parameters.AddWithValue("@id", test1);
                    SQLCommand.Parameters.AddWithValue("@session", activeSession);
                    SqlDataAdapter aptsdr8121 = new SqlDataAdapter(SQLCommand);

                    aptsdr8121.Fill(tasknamevv4121);
                    if (tasknamevv4121 != null && tasknamevv4121.Tables[0].Rows.Count > 0)
                    {
                        // testttt1 numbers the printed medicines and counts only the rows that
                        // have a name. Medicines A, B and C print as "1) A", "2) B" and "3) C".
                        int testttt1 = 0;
                        for (int div43434 = 0; div43434 < tasknamevv4121.Tables[0].Rows.Count; div43434++)
                        {
                            string field4 = "";
                            field4 = WebUtility.HtmlEncode(tasknamevv4121.Tables[0].Rows[div43434]["Medicinename"].ToString());
                            string name1nos = "";
                            string name1nos1 = "";
                            name1nos1 = "Dosage";
                            name1nos = WebUtility.HtmlEncode(tasknamevv4121.Tables[0].Rows[div43434]["Nooftimes"].ToString());
                            string backcss = "";
                            string backcss1 = "";
                            backcss1 = "Duration";
                            backcss = WebUtility.HtmlEncode(tasknamevv4121.Tables[0].Rows[div43434]["No of Days"].ToString());
                            string size = "";
                            string size1 = "";
                            size1 = "Way of Use";
                            size = WebUtility.HtmlEncode(tasknamevv4121.Tables[0].Rows[div43434]["Feature_name"].ToString().Replace("'", "''"));

                            // Rows with an empty medicine name are skipped entirely and do not
                            // consume a number.
                            if (field4 != "")
                            {
                                try
                                {
                                    // The Rx title, rules and column header are written only
                                    // alongside the row at index 0. If that first row has no name,
                                    // later medicines print without the header block.
                                    if (div43434 == 0)
                                    {
                                        testttt1 = testttt1 + 1;
                                        testtese += "<tr>";
                                        testtese += "<td colspan='5'><table style='width:100%; ' border='0' ><tbody><tr><td style='width:50%' colspan='4' class='normal1'>Rx</td></tr>";

                                        testtese += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                                        // The header labels come from name1nos1, size1 and
                                        // backcss1 ("Dosage", "Way of Use" and "Duration"). The
                                        // cell widths are 60%, 5%, 20% and 10%, matching the data
                                        // rows.
                                        testtese = testtese + "<tr><td style='width:60%' class='normal1' colspan='2'>Medicine</td><td style='width:5%' class='normal1'>" + name1nos1 + "</td><td style='width:20%' class='normal1'>" + size1 + "</td><td style='width:10%' class='normal1'>" + backcss1 + "</td></tr>";
                                        testtese += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                                        testtese = testtese + "<tr><td style='width:60%' class='normal' colspan='2'>" + testttt1.ToString() + ") " + field4 + "</td><td style='width:5%' class='normal'>" + name1nos + "</td><td style='width:20%' class='normal'>" + size + "</td><td style='width:10%' class='normal'>" + backcss + "</td></tr>";
                                    }
                                    else
                                    {

                                        testttt1 = testttt1 + 1;
                                        testtese = testtese + "<tr><td style='width:60%' class='normal' colspan='2'>" + testttt1.ToString() + ") " + field4 + "</td><td style='width:5%' class='normal'>" + name1nos + "</td><td style='width:20%' class='normal'>" + size + "</td><td  style='width:10%' class='normal'>" + backcss + "</td></tr>";
                                    }

                                }
                                catch
                                {
                                }

                            }
                        }
                    }
                    // Closes the Rx sub-table whenever the query returned rows. This pairs with
                    // the opening tags written at index 0.
                    if (tasknamevv4121 != null && tasknamevv4121.Tables[0].Rows.Count > 0)
                    {
                        testtese += " </tbody></table> </td></tr>";
                    }
                    // A divider rule is appended after the medication section even when no
                    // medicine was found.
                    testtese += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                }
                // Investigation prints its heading first and unconditionally, in bold Times New
                // Roman. It then lists lab tests and radiology as two separate joined rows.
                if (tasknamevvv4.Tables[0].Rows[divv]["Head"].ToString() == "Investigation")
                {
                    testtese = testtese + " <tr><td colspan='3'><font face='Times New Roman' size='10'><b>" + fdgfffffss + "</b></font></td></tr>";

                    DataSet tasknamevv41 = new DataSet();
                    // Lab tests are shown as "Status6-Test_name". DISTINCT removes repeats of the
                    // same pair, and the group name is selected but not printed.
                    sqlQuery2 = "select distinct concat(t3.Status6,'-',t3.Test_name)  as 'FeatureName',t4.Groupname from tblreceptiontestopddetails t inner join test_master t3 on (t.testid=t3.Test_Id) inner join tblgroup t4 on(t3.groupid=t4.Id) where t.Recptid=@id and t.Stautus=0 and t.Date=@date and t.FinancialYear=@session";
                    if (newSqlConnection.State == ConnectionState.Closed)
                    {
                        newSqlConnection.Open();
                    }
                    SQLCommand = new SqlCommand(sqlQuery2, newSqlConnection);
                    SQLCommand.Parameters.AddWithValue("@id", test1);
                    SQLCommand.Parameters.AddWithValue("@date", dateoff);
                    SQLCommand.Parameters.AddWithValue("@session", activeSession);
                    SqlDataAdapter aptsdr81 = new SqlDataAdapter(SQLCommand);
                    aptsdr81.Fill(tasknamevv41);
                    if (tasknamevv41 != null && tasknamevv41.Tables[0].Rows.Count > 0)
                    {
                        string bediesc1 = "";
                        for (int divv1 = 0; divv1 < tasknamevv41.Tables[0].Rows.Count; divv1++)
                        {
                            string f12 = WebUtility.HtmlEncode(tasknamevv41.Tables[0].Rows[divv1]["FeatureName"].ToString());
                            if (divv1 == 0)
                            {
                                bediesc1 = bediesc1 + f12;
                            }
                            else
                            {
                                bediesc1 = bediesc1 + " - " + f12;
                            }
                            if (divv1 == tasknamevv41.Tables[0].Rows.Count - 1)
                            {
                                if (bediesc1 != "")
                                {
                                    if (divv1 == 0)
                                    {
                                        // Both branches write the same row, so the joined test
                                        // list always appears as a single normal-style row.
                                        testtese = testtese + " <tr><td colspan='4' class='normal'>" + bediesc1 + "</td></tr> ";
                                    }
                                    else
                                    {
                                        testtese = testtese + " <tr><td colspan='4' class='normal'>" + bediesc1 + "</td></tr> ";
                                    }
                                }
                            }
                        }
                    }
                    DataSet tasknamevv41z1 = new DataSet();
                    // Radiology entries are matched on Patientid, date and session. They print as
                    // one further " - " joined row after the lab tests, without a heading of their
                    // own.
                    sqlQuery2 = "select distinct (t1.Radiology)  as 'Radiology' from tblopdrediologytable t inner join tblradiologymaster t1 on (t.RadilogyMasterid=t1.Id) inner join tblradiologytypemaster t2 on(t1.Status1=t2.id )  where t.Patientid=@id and t.Date=@date and t.FinancialYear=@session";
                    if (newSqlConnection.State == ConnectionState.Closed)
                    {
                        newSqlConnection.Open();
                    }
                    SQLCommand = new SqlCommand(sqlQuery2, newSqlConnection);
                    SQLCommand.Parameters.AddWithValue("@id", test1);
                    SQLCommand.Parameters.AddWithValue("@date", dateoff);
                    SQLCommand.Parameters.AddWithValue("@session", activeSession);
                    SqlDataAdapter aptsdr81z1 = new SqlDataAdapter(SQLCommand);

                    aptsdr81z1.Fill(tasknamevv41z1);
                    if (tasknamevv41z1 != null && tasknamevv41z1.Tables[0].Rows.Count > 0)
                    {
                        string bediesc1z = "";
                        for (int divv1z = 0; divv1z < tasknamevv41z1.Tables[0].Rows.Count; divv1z++)
                        {
                            string f12z = WebUtility.HtmlEncode(tasknamevv41z1.Tables[0].Rows[divv1z]["Radiology"].ToString());
                            if (divv1z == 0)
                            {
                                bediesc1z = bediesc1z + f12z;
                            }
                            else
                            {
                                bediesc1z = bediesc1z + " - " + f12z;
                            }
                            if (divv1z == tasknamevv41z1.Tables[0].Rows.Count - 1)
                            {
                                if (bediesc1z != "")
                                {
                                    if (divv1z == 0)
                                    {
                                        testtese = testtese + " <tr><td colspan='4' class='normal'>" + bediesc1z + "</td></tr> ";
                                    }
                                    else
                                    {
                                        testtese = testtese + " <tr><td colspan='4' class='normal'>" + bediesc1z + "</td></tr> ";
                                    }
                                }
                            }

                        }
                    }
                }
                // Preventive strategies read Doctorfind through tblopddoctorfindingdetailsfood and
                // medicinelimit_master, filtered on patient and date only. The Font column is
                // selected but not used.
                if (tasknamevvv4.Tables[0].Rows[divv]["Head"].ToString() == "Preventive Strategies")
                {
                    DataSet tasknamevv4222 = new DataSet();
                    sqlQuery2 = "select distinct (t1.Doctorfind) as 'Doctorfind',t1.Font from tblopddoctorfindingdetailsfood t inner join medicinelimit_master t1 on (t.doctorfindid=t1.id) where t.Patientid=@id and t.date=@date";
                    if (newSqlConnection.State == ConnectionState.Closed)
                    {
                        newSqlConnection.Open();
                    }
                    SQLCommand = new SqlCommand(sqlQuery2, newSqlConnection);
                    SQLCommand.Parameters.AddWithValue("@id", test1);
                    SQLCommand.Parameters.AddWithValue("@date", dateoff);
                    SqlDataAdapter aptsdr8222 = new SqlDataAdapter(SQLCommand);

                    aptsdr8222.Fill(tasknamevv4222);
                    if (tasknamevv4222 != null && tasknamevv4222.Tables[0].Rows.Count > 0)
                    {
                        string bediesc12222 = "";
                        for (int divv12222 = 0; divv12222 < tasknamevv4222.Tables[0].Rows.Count; divv12222++)
                        {
                            string f122 = WebUtility.HtmlEncode(tasknamevv4222.Tables[0].Rows[divv12222]["Doctorfind"].ToString().Replace("'", "''"));
                            if (divv12222 == 0)
                            {

                                bediesc12222 = bediesc12222 + f122;
                            }
                            else
                            {

                                bediesc12222 = bediesc12222 + " - " + f122;
                            }
                            if (divv12222 == tasknamevv4222.Tables[0].Rows.Count - 1)
                            {
                                if (bediesc12222 != "")
                                {
                                    testtese = testtese + " <tr><td colspan='4' class='normal1'>" + fdgfffffss + "</td></tr>";
                                    testtese = testtese + " <tr><td colspan='4' class='normal'>" + bediesc12222 + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                // Vaccination lists only the rows with Status2 = '1', each printed as "vaccination
                // name - date", where the date is t.Status7 formatted as d-M-yyyy.
                if (tasknamevvv4.Tables[0].Rows[divv]["Head"].ToString() == "Vaccination")
                {
                    DataSet tasknamevv41221 = new DataSet();
                    sqlQuery2 = "select distinct concat( t1.vaccination,' - ',Format(t.Status7,'d-M-yyyy')) as 'Doctorfind','' as 'Font',t.Status2 from tblopddoctorfindingdetailsfoodvaccination t inner join tblvaccinationmaster t1 on (t.doctorfindid=t1.Id)  where t.Patientid=@id and t.date=@date and t.Status2='1'";
                    if (newSqlConnection.State == ConnectionState.Closed)
                    {
                        newSqlConnection.Open();
                    }
                    SQLCommand = new SqlCommand(sqlQuery2, newSqlConnection);
                    SQLCommand.Parameters.AddWithValue("@id", test1);
                    SQLCommand.Parameters.AddWithValue("@date", dateoff);
                    SqlDataAdapter aptsdr81221 = new SqlDataAdapter(SQLCommand);

                    aptsdr81221.Fill(tasknamevv41221);
                    if (tasknamevv41221 != null && tasknamevv41221.Tables[0].Rows.Count > 0)
                    {
                        string bediesc1121 = "";
                        for (int divv1121 = 0; divv1121 < tasknamevv41221.Tables[0].Rows.Count; divv1121++)
                        {
                            // The try/catch is per row, so one unreadable row is skipped without
                            // losing the rest. However, if the last row throws, the section
                            // heading and list are never emitted.
                            try
                            {
                                string f12121 = WebUtility.HtmlEncode(tasknamevv41221.Tables[0].Rows[divv1121]["Doctorfind"].ToString());

                                if (divv1121 == 0)
                                {

                                    bediesc1121 = bediesc1121 + f12121;
                                }
                                else
                                {
                                    bediesc1121 = bediesc1121 + " - " + f12121;
                                }
                                if (divv1121 == tasknamevv41221.Tables[0].Rows.Count - 1)
                                {
                                    if (bediesc1121 != "")
                                    {
                                        testtese = testtese + " <tr><td colspan='4'  class='normal1'>" + fdgfffffss + "</td></tr>";
                                        testtese = testtese + " <tr><td colspan='4' class='normal'>" + bediesc1121 + "</td></tr> ";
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



            // The next appointment is read from zzzzzzzzzsendopdsms by patientid, and only the
            // first row returned is printed. Any failure here is swallowed, and the line is then
            // left out.
            try
            {
                DataSet tasknamevv412we1z = new DataSet();
                // DAtes combines the day as d-M-yyyy with the full weekday name from the dddd
                // format. Dates1 is selected but not used.
                sqlQuery2 = "select concat(Format(date1,'d-M-yyyy'),' - ',Format(date1,'dddd')) as 'DAtes', Format(date1,'yyyy-M-d') as 'Dates1' from zzzzzzzzzsendopdsms where patientid=@id";
                if (newSqlConnection.State == ConnectionState.Closed)
                {
                    newSqlConnection.Open();
                }
                SQLCommand = new SqlCommand(sqlQuery2, newSqlConnection);
                SQLCommand.Parameters.AddWithValue("@id", test1);
                SqlDataAdapter aptsdr81z1we1z = new SqlDataAdapter(SQLCommand);

                aptsdr81z1we1z.Fill(tasknamevv412we1z);
                if (tasknamevv412we1z != null && tasknamevv412we1z.Tables[0].Rows.Count > 0)
                {

                    string daptoday = "Next Appointment Date : " + WebUtility.HtmlEncode(tasknamevv412we1z.Tables[0].Rows[0]["DAtes"].ToString());
                    testtese = testtese + " <tr><td colspan='3' class='normal1'>" + daptoday + "</td></tr>";


                }

            }
            catch
            {

            }
            try
            {
                // Reuses the visit row loaded earlier. Its Patientname column is printed as a
                // referral target.
                if (sdrteamcvie1 != null && sdrteamcvie1.Tables[0].Rows.Count > 0)
                {
                    // The values "Self", "SELF", "." and the empty string mean that there is no
                    // referral, so no line is added. Any other value prints as "Refer To" followed
                    // by the encoded name.
                    if (sdrteamcvie1.Tables[0].Rows[0]["Patientname"].ToString() == "Self" || sdrteamcvie1.Tables[0].Rows[0]["Patientname"].ToString() == "." || sdrteamcvie1.Tables[0].Rows[0]["Patientname"].ToString() == "" || sdrteamcvie1.Tables[0].Rows[0]["Patientname"].ToString() == "SELF")
                    {

                    }
                    else
                    {
                        string daptoday = "Refer To    " + WebUtility.HtmlEncode(sdrteamcvie1.Tables[0].Rows[0]["Patientname"].ToString());
                        testtese = testtese + " <tr><td colspan='3' class='normal1'>" + daptoday + "</td></tr>";
                    }
                }
            }
            catch
            {

            }
            // Closes the nested section table only if it was opened by the first head row. This
            // keeps the tags balanced when there were no heads.
            if (bediesc == "1")
            {
                testtese += "</tbody></table></td></tr>";

            }


            // The signature block is a separate right-aligned table. It shows the doctor's name in
            // bold, then the qualification, then the registration number, and is blank when no
            // doctor was found.
            testtese += "  <tr> <td colspan='3'><table style='width:100%;' border='0'><tbody> ";

            testtese += "<tr> <td style='text-align:right; ' colspan='3'><b>&nbsp;</b></td></tr>";


            testtese = testtese + "<tr> <td style='text-align:right; width:80%'  class='normal1'>" + dateoff1 + "</td><td width:10%>&nbsp;</td><td width:10%></td></tr><tr> <td style='text-align:right; width:80%' class='normal'>" + dateoff2 + "</td><td width:10%>&nbsp;</td><td width:10%>&nbsp;</td></tr><tr> <td style='text-align:right; width:80%' class='normal'>" + dateoff3 + "</td><td width:10%>&nbsp;</td><td width:10%>&nbsp;</td></tr> </tbody> </table></td></tr>";





            string dateofft1 = _webHostEnvironment.WebRootPath;
            // The barcode image, like the logo, is referenced by a filesystem path under the web
            // root and centred at 150 by 150 pixels.
            string buyreattr = System.IO.Path.Combine(dateofft1, "newlogo", "Barcode.jpg");

            testtese = testtese + "  <tr> <td colspan='3'> <table style='width:100%;' border='0'><tbody> <tr> <td> <div align='center'>  <img src='" + buyreattr + "'  alt='Paris' width='150px' height='150px' /></div> </td> </tr> </tbody></table></td></tr>";

            // Closes the outer thead table and the container divs, the form, the body and the html
            // element opened at the start.
            testtese += " </thead></table>  </div></div>    </div>    </form></body></html>";


            // Hands the complete markup to the HtmltoPDF library. The returned PdfResult provides
            // both the raw Bytes and a Base64 string.
            PdfResult response = HtmltoPDF.ValnelorPDF.GeneratePdf(testtese, "OPDwellnewssPriscription.pdf", null);

            // The Base64 copy is kept on the controller member OPDwellnexxpdfbyteforsavetimepdf,
            // so it is available to other code on the same controller instance.
            OPDwellnexxpdfbyteforsavetimepdf = response.Base64;
            // Streams the PDF bytes with the application/pdf content type and a download file
            // name.
            return File(response.Bytes, "application/pdf", "OPDwellnewssPriscription.pdf");
        }
    }
}
