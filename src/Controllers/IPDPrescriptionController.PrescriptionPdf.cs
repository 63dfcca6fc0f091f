/*
 * Builds a printable prescription as an HTML string and returns it as a downloadable PDF. The one
 * request value is used as the key for every query: first the patient header, the treating doctor
 * and the visit date, then a list of section headings that decides which clinical sections are
 * printed and in what order. Each section runs its own query on one shared SqlConnection,
 * HTML-encodes the values and appends table rows to the growing string. The finished markup, with
 * a logo at the top and a barcode image at the foot, goes to ValnelorPDF.GeneratePdf, and the
 * returned bytes become the response body.
 */
using HtmltoPDF;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using System;
using System.Data;
using System.IO;
using System.Net;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
    public partial class IPDPrescriptionController : Controller
    {
        public IActionResult IPDPrescriptionreportnewreport(string data1)
        {
            // data1 must not be null, because calling ToString on a null string throws before any
            // query runs. The string is passed through unchanged, and AddWithValue binds it as a
            // string parameter everywhere.
            string text = data1.ToString();
            string cmdText = "";
            // One connection is shared by all of the queries below and is disposed when the method
            // returns, through the using declaration. Each block opens it only if it is still
            // closed. Because SqlDataAdapter.Fill leaves an already open connection open, the
            // first Open normally serves every later query.
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection sqlConnection = new SqlConnection(connectionString);
            SqlCommand sqlCommand = new SqlCommand();
            string text2 = "";
            string text3 = "";
            string text4 = "";
            string text5 = "";
            string text6 = "";
            string text7 = "";
            // The header fields text2 to text9 start as empty strings. If the header query fails
            // or finds no row, the PDF is still produced, with blank patient cells.
            DataSet dataSet = new DataSet();
            string text8 = "";
            string text9 = "";
            try
            {
                // The header query joins the reception detail row to its parent reception record.
                // It formats the visit date as dd-MM-yyyy on the server and combines age and sex
                // into one value of the form age/sex.
                cmdText = "select t1.voteridcard,t1.pancard,t.goudno,FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',t1.Patientname,t1.phno,t1.address,CONCAT(t1.patinetage,'/',t1.sex) as 'age' from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@id";
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                {
                    sqlConnection.Open();
                }
                sqlCommand = new SqlCommand(cmdText, sqlConnection);
                // The identifier is always bound as a parameter, never pasted into the SQL text.
                // This holds for every query in the method.
                sqlCommand.Parameters.AddWithValue("@id", text);
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                sqlDataAdapter.Fill(dataSet);
                // Only the first returned row is read. If the query returns several rows, the rest
                // are ignored.
                if (dataSet != null && dataSet.Tables[0].Rows.Count != 0)
                {
                    // The values are HTML-encoded here because they are later concatenated
                    // straight into markup. A name containing < or & would otherwise corrupt the
                    // table that the PDF renderer parses.
                    text8 = WebUtility.HtmlEncode(dataSet.Tables[0].Rows[0]["pancard"].ToString());
                    text9 = WebUtility.HtmlEncode(dataSet.Tables[0].Rows[0]["voteridcard"].ToString());
                    // goudno is the value shown against the UHID label in the header table.
                    // Patientname, dated, phno, address and age fill the other header cells in the
                    // same way.
                    text2 = WebUtility.HtmlEncode(dataSet.Tables[0].Rows[0]["goudno"].ToString());
                    text3 = WebUtility.HtmlEncode(dataSet.Tables[0].Rows[0]["Patientname"].ToString());
                    text4 = WebUtility.HtmlEncode(dataSet.Tables[0].Rows[0]["dated"].ToString());
                    text5 = WebUtility.HtmlEncode(dataSet.Tables[0].Rows[0]["phno"].ToString());
                    text7 = WebUtility.HtmlEncode(dataSet.Tables[0].Rows[0]["age"].ToString());
                    text6 = WebUtility.HtmlEncode(dataSet.Tables[0].Rows[0]["address"].ToString());
                }
            }
            catch
            {
            }
            // This is the fallback visit date: today's date, reduced to the date part and
            // formatted as yyyy-MM-dd. Day and month are zero-padded, so the result is always ten
            // characters long. It is only used if the lookup on tblopdtable below finds no row.
            string text10 = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();
            string text11 = "";
            string text12 = "";
            string text13 = "";
            DataSet dataSet2 = new DataSet();
            try
            {
                // The doctor query fills the signature block at the foot of the page with the
                // name, qualification and registration number of the doctor linked to this
                // reception. If the query fails, those three lines stay blank, because the empty
                // catch lets rendering continue.
                cmdText = "select t1.Name,t1.Eduquali,t1.Registrationno from tblreceptiontreatmentdetails t inner join tblteacherreg t1 on (t.doctorid=t1.RegNO) where t.Recptid=@id";
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                {
                    sqlConnection.Open();
                }
                sqlCommand = new SqlCommand(cmdText, sqlConnection);
                sqlCommand.Parameters.AddWithValue("@id", text);
                SqlDataAdapter sqlDataAdapter2 = new SqlDataAdapter(sqlCommand);
                sqlDataAdapter2.Fill(dataSet2);
                // As with the header query, only the first matched doctor row is used.
                if (dataSet2 != null && dataSet2.Tables[0].Rows.Count != 0)
                {
                    text11 = WebUtility.HtmlEncode(dataSet2.Tables[0].Rows[0]["Name"].ToString());
                    text12 = WebUtility.HtmlEncode(dataSet2.Tables[0].Rows[0]["Eduquali"].ToString());
                    text13 = WebUtility.HtmlEncode(dataSet2.Tables[0].Rows[0]["Registrationno"].ToString());
                }
            }
            catch
            {
            }
            DataSet dataSet3 = new DataSet();
            // This query, unlike the two above, has no try/catch around it. A database error here
            // ends the request with an exception instead of an empty PDF. The row it returns is
            // read twice: once for the visit date just below, and again near the end for the
            // referral line.
            cmdText = "select Patientname,Status1,Format(Currenttime,'yyyy-MM-dd') as 'dateddd' from tblopdtable where Patientid=@id";
            if (sqlConnection.State == System.Data.ConnectionState.Closed)
            {
                sqlConnection.Open();
            }
            sqlCommand = new SqlCommand(cmdText, sqlConnection);
            sqlCommand.Parameters.AddWithValue("@id", text);
            SqlDataAdapter sqlDataAdapter3 = new SqlDataAdapter(sqlCommand);
            sqlDataAdapter3.Fill(dataSet3);
            // When a row exists, its dateddd value, formatted yyyy-MM-dd in the same form as the
            // fallback, replaces today's date. Every later query bound with @date then matches
            // rows for the recorded visit instead of the day of printing.
            if (dataSet3 != null && dataSet3.Tables[0].Rows.Count != 0)
            {
                text10 = dataSet3.Tables[0].Rows[0]["dateddd"].ToString();
            }
            // From here on, the document is built by plain string concatenation. Every opening tag
            // added here is closed by one of the closing strings near the end of the method, so
            // changes to one part must keep the nesting balanced. Everything is wrapped in an
            // outer table whose thead holds all of the content.
            string html = "<html xmlns='http://www.w3.org/1999/xhtml'><head id='Head1' runat='server'>    <title>Untitled Page</title>";
            html += "<link rel='stylesheet' href='Stylesheets/bootstrap.min.css'></link>";
            html += "<style type='text/css'> .normal   { font-variant: normal;  font-family:Arial; font-size: 12px; font-weight: normal; } .normal1 { font-variant: normal; font-family:Arial;  font-size: 15px; font-weight: bold;                } </style>";
            html += "</head>";
            html += "<body> <form id='form1' runat='server'>    <div>        <div class='container-fluid'>";
            html += "<div class='bluediv'>";
            html += "<table style='width:100%; margin-left: 3%'> <thead>";
            html += "<tr> <td id='commp'> <table id='print_heading'>";
            html += "<tbody> <tr> <td width='25%' id='COmpany1'>";
            // The logo is referenced by its absolute file-system path under the web root, not by a
            // URL. The img tag therefore carries a local disk path for the PDF renderer to load.
            string webRootPath = _webHostEnvironment.WebRootPath;
            string path = System.IO.Path.Combine(webRootPath, "mainimage1", "logoc.png");
            html = html + "<img src='" + path + "' style='width:120px;height:120px;margin-top:10px;'></img>";
            html += "</td>";
            html += "<td colspan='2' id='COmpany2'>";
            // These rows are spacer cells with only non-breaking spaces and empty bold tags. They
            // reserve vertical space beside the logo and carry no data.
            html += "<table> <tbody> <tr id='company_name'> <td><font face='Arial' size='5'>&nbsp;</font></td> </tr>";
            html += "<tr><td colspan='2'>&nbsp;</td></tr>";
            html += "<tr><td> &nbsp; </td></tr>";
            html += "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
            html += "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
            html += "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
            html += " </tbody> </table>";
            html += "</td></tr> <tr><td colspan='3' style='text-align:right;padding:3px;'></td></tr> </tbody></table></td></tr>";
            // This appends the title row and a four-column grid: a bold label, then its value.
            // UHID and Date share the first row, Patient Name and Contact No the second, and
            // Address and Age the third. The widths 16/40/18/28 percent add up to 102, and that is
            // the layout as written.
            html = html + " <tr><td colspan='3'><table style='width:100%;' border='0'><tbody><tr><td style='text-align:center;padding:6px;' colspan='4' ><span> OPD Prescription</span></td></tr> <tr> <td style='width:16%' class='normal1'>UHID:</td><td style='text-align:left; width:40%'  class='normal'>" + text2 + "</td> <td style='width:18%'  class='normal1'>Date:</td><td style='text-align:left; width:28%' class='normal'> " + text4 + "</td></tr><tr> <td style='width:16%' class='normal1'>Patient Name:</td><td style='text-align:left; width:40%' class='normal'>" + text3 + "</td><td style='width:18%' class='normal1'>Contact No:</td><td style='text-align:left; width:28%' class='normal'> " + text5 + "</td></tr><tr> <td style='width:16%' class='normal1'>Address:</td><td style='text-align:left; width:40%' class='normal'>" + text6 + "</td><td style='width:18%' class='normal1'>Age:</td><td style='text-align:left; width:28%' class='normal'> " + text7 + "</td></tr>";
            // The ABHA No. cell is filled from the pancard column and the ABHA Address cell from
            // voteridcard, as read in the header query. A full-width bottom border then separates
            // the patient block from the clinical sections.
            html = html + "<tr> <td style='width:16%' class='normal1'>ABHA No.:</td><td style='text-align:left; width:40%' class='normal'>" + text8 + "</td><td style='width:18%' class='normal1'>ABHA Address:</td><td style='text-align:left; width:28%' class='normal'> " + text9 + "</td></tr><tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr> </tbody></table></td></tr>";
            DataSet dataSet4 = new DataSet();
            try
            {
                // The sections to print come from this table. Every heading row with status '0' is
                // returned, sorted by status1, and that order is the order of the sections on the
                // page. HEAD selects which section query runs, and Status3 is the caption printed
                // above the section. This query runs without any patient filter.
                cmdText = "select HEAD,Status3 from a100opdpriscriptionopddetails where status='0' order by status1 asc";
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                {
                    sqlConnection.Open();
                }
                sqlCommand = new SqlCommand(cmdText, sqlConnection);
                SqlDataAdapter sqlDataAdapter4 = new SqlDataAdapter(sqlCommand);
                sqlDataAdapter4.Fill(dataSet4);
            }
            catch
            {
            }
            // text14 marks that the nested section table has been opened. text15 marks that at
            // least one medication row was returned. The closing tags near the end are appended
            // only when both flags are "1".
            string text14 = "";
            string text15 = "";
            // Each heading row is compared against fixed literal strings below. A heading whose
            // text matches none of them prints nothing, and a heading that appears twice makes its
            // section print twice. The comparison is exact and case-sensitive, so "diagnosis"
            // would not match.
            for (int i = 0; i < dataSet4.Tables[0].Rows.Count; i++)
            {
                // On the first heading row only, this opens the inner table that holds all of the
                // section rows.
                if (text14 == "")
                {
                    html += "<tr> <td colspan='3'> <table style='width:100%;' border='0'><tbody>";
                    text14 = "1";
                }
                string text16 = "";
                try
                {
                    // text16 is the caption for the current heading and is printed in bold above
                    // that section's content. If reading it fails, it stays empty and the section
                    // prints with a blank caption row.
                    text16 = WebUtility.HtmlEncode(dataSet4.Tables[0].Rows[i]["Status3"].ToString());
                }
                catch
                {
                }
                // The column is named HEAD in the query but Head here. The DataRow lookup still
                // resolves it, because DataColumnCollection falls back to a case-insensitive match
                // when only one column fits.
                if (dataSet4.Tables[0].Rows[i]["Head"].ToString() == "Chief Complaints")
                {
                    DataSet dataSet5 = new DataSet();
                    // Chief Complaints lists the symptom names recorded for this reception on the
                    // visit date and in the active financial year. Rows are kept in the order they
                    // were entered, using recdetailsid ascending.
                    cmdText = "select t1.Symptiomname as 'Symptiomname' from tblreceptiondetails t inner join tblsymptionmaster t1 on (t.Symptomsid=t1.id)  where t.Recptid=@id and t.Stautus=0 and t.date=@date and t.FinancialYear=@session order by t.recdetailsid asc";
                    if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        sqlConnection.Open();
                    }
                    sqlCommand = new SqlCommand(cmdText, sqlConnection);
                    sqlCommand.Parameters.AddWithValue("@id", text);
                    sqlCommand.Parameters.AddWithValue("@date", text10);
                    // Global.Activesession is converted to a string and bound as the financial
                    // year filter. Sections that use @session therefore show only rows from the
                    // session active when the PDF is requested.
                    sqlCommand.Parameters.AddWithValue("@session", Global.Activesession + "");
                    SqlDataAdapter sqlDataAdapter5 = new SqlDataAdapter(sqlCommand);
                    sqlDataAdapter5.Fill(dataSet5);
                    if (dataSet5 != null && dataSet5.Tables[0].Rows.Count != 0)
                    {
                        string text17 = "";
                        // This loop joins all symptom names with " - ". It emits the caption row
                        // and the joined line once, on the last row, and only if the joined text
                        // is not empty. Example: rows Fever, Cough and Headache produce the single
                        // line "Fever - Cough - Headache". The Past History, Allergies History,
                        // Investigation, Preventive Strategies and Vaccination sections follow the
                        // same pattern.
                        for (int j = 0; j < dataSet5.Tables[0].Rows.Count; j++)
                        {
                            string text18 = WebUtility.HtmlEncode(dataSet5.Tables[0].Rows[j]["Symptiomname"].ToString());
                            if (j == 0)
                            {
                                text17 += text18;
                            }
                            else
                            {
                                text17 = text17 + " - " + text18;
                            }
                            // Because the output happens only when j reaches the last index, a
                            // section with rows that all encode to empty text prints neither its
                            // caption nor a content row.
                            if (j == dataSet5.Tables[0].Rows.Count - 1 && !(text17 == ""))
                            {
                                html = html + " <tr><td colspan='4'  class='normal1'>" + text16 + "</td></tr>";
                                html = html + " <tr><td colspan='4' class='normal'>" + text17 + "</td></tr> ";
                            }
                        }
                    }
                }
                // Past History takes its entries from the significant-history detail table joined
                // to its master. It filters on the master row's status, not the detail row's, and
                // uses the same date and session filters and the same joining rule.
                if (dataSet4.Tables[0].Rows[i]["Head"].ToString() == "Past History")
                {
                    DataSet dataSet6 = new DataSet();
                    // The diagnosis text is aliased as Symptiomname so that the loop below can
                    // read it with the same column name used by the Chief Complaints section.
                    cmdText = "select t2.dignosis as 'Symptiomname' from tblSignificantHistoryprocessdetailsd t join tblSignificantHistory t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@id and t2.status='0'  and t.date=@date and t.FinancialYear=@session order by t.recprovisionalsid asc";
                    if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        sqlConnection.Open();
                    }
                    sqlCommand = new SqlCommand(cmdText, sqlConnection);
                    sqlCommand.Parameters.AddWithValue("@id", text);
                    sqlCommand.Parameters.AddWithValue("@date", text10);
                    sqlCommand.Parameters.AddWithValue("@session", Global.Activesession + "");
                    SqlDataAdapter sqlDataAdapter6 = new SqlDataAdapter(sqlCommand);
                    sqlDataAdapter6.Fill(dataSet6);
                    if (dataSet6 != null && dataSet6.Tables[0].Rows.Count != 0)
                    {
                        string text19 = "";
                        for (int k = 0; k < dataSet6.Tables[0].Rows.Count; k++)
                        {
                            string text20 = WebUtility.HtmlEncode(dataSet6.Tables[0].Rows[k]["Symptiomname"].ToString());
                            if (k == 0)
                            {
                                text19 += text20;
                            }
                            else
                            {
                                text19 = text19 + " - " + text20;
                            }
                            if (k == dataSet6.Tables[0].Rows.Count - 1 && !(text19 == ""))
                            {
                                html = html + " <tr><td colspan='4' class='normal1'>" + text16 + "</td></tr>";
                                html = html + " <tr><td colspan='4' class='normal'>" + text19 + "</td></tr> ";
                            }
                        }
                    }
                }
                // Allergies History draws on the hospitalization detail and master tables. Entries
                // are ordered by recprovisionalsid, filtered by detail status 0, date and session,
                // and joined with " - ".
                if (dataSet4.Tables[0].Rows[i]["Head"].ToString() == "Allergies History")
                {
                    DataSet dataSet7 = new DataSet();
                    cmdText = "select t2.dignosis as 'Symptiomname' from tblHospitalizationprocessdetailsd t join tblHospitalization t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@id  and t.Stautus=0 and t.date=@date and t.FinancialYear=@session order by t.recprovisionalsid asc";
                    if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        sqlConnection.Open();
                    }
                    sqlCommand = new SqlCommand(cmdText, sqlConnection);
                    sqlCommand.Parameters.AddWithValue("@id", text);
                    sqlCommand.Parameters.AddWithValue("@date", text10);
                    sqlCommand.Parameters.AddWithValue("@session", Global.Activesession + "");
                    SqlDataAdapter sqlDataAdapter7 = new SqlDataAdapter(sqlCommand);
                    sqlDataAdapter7.Fill(dataSet7);
                    if (dataSet7 != null && dataSet7.Tables[0].Rows.Count != 0)
                    {
                        string text21 = "";
                        for (int l = 0; l < dataSet7.Tables[0].Rows.Count; l++)
                        {
                            string text22 = WebUtility.HtmlEncode(dataSet7.Tables[0].Rows[l]["Symptiomname"].ToString());
                            if (l == 0)
                            {
                                text21 += text22;
                            }
                            else
                            {
                                text21 = text21 + " - " + text22;
                            }
                            if (l == dataSet7.Tables[0].Rows.Count - 1 && !(text21 == ""))
                            {
                                html = html + " <tr><td colspan='4' class='normal1'>" + text16 + "</td></tr>";
                                html = html + " <tr><td colspan='4' class='normal'>" + text21 + "</td></tr> ";
                            }
                        }
                    }
                }
                // Diagnosis works differently from the joined sections: each distinct non-empty
                // diagnosis gets its own content row. The query uses DISTINCT and no ORDER BY, so
                // the order of the rows is whatever the server returns.
                if (dataSet4.Tables[0].Rows[i]["Head"].ToString() == "Diagnosis")
                {
                    DataSet dataSet8 = new DataSet();
                    cmdText = "select distinct t1.dignosis from tblreceptionprovisiondiagnosisdetails t inner join tbldiagnosisprovisional t1 on (t.provisionaldiagnosisid=t1.id) where t.Recptid=@id and t.Stautus=0 and t.date=@date and t.FinancialYear=@session";
                    if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        sqlConnection.Open();
                    }
                    sqlCommand = new SqlCommand(cmdText, sqlConnection);
                    sqlCommand.Parameters.AddWithValue("@id", text);
                    sqlCommand.Parameters.AddWithValue("@date", text10);
                    sqlCommand.Parameters.AddWithValue("@session", Global.Activesession + "");
                    SqlDataAdapter sqlDataAdapter8 = new SqlDataAdapter(sqlCommand);
                    sqlDataAdapter8.Fill(dataSet8);
                    if (dataSet8 != null && dataSet8.Tables[0].Rows.Count != 0)
                    {
                        for (int m = 0; m < dataSet8.Tables[0].Rows.Count; m++)
                        {
                            string text23 = WebUtility.HtmlEncode(dataSet8.Tables[0].Rows[m]["dignosis"].ToString());
                            // Empty diagnoses are skipped. The caption is attached only to index
                            // 0, so if the first row is empty, the remaining diagnoses print
                            // without a caption. Example: rows "", A, B produce just the two lines
                            // A and B.
                            if (!(text23 == ""))
                            {
                                if (m == 0)
                                {
                                    html = html + " <tr><td colspan='4' class='normal1'>" + text16 + "</td></tr>";
                                    html = html + " <tr><td colspan='4' class='normal'>" + text23 + "</td></tr> ";
                                }
                                else
                                {
                                    html = html + " <tr><td colspan='4' class='normal'>" + text23 + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                // Vitals builds each entry as the checkup name and its result joined by a hyphen,
                // for example a name BP with result 120/80 gives BP-120/80. The Result column in
                // this query is a constant empty string.
                if (dataSet4.Tables[0].Rows[i]["Head"].ToString() == "Vitals")
                {
                    DataSet dataSet9 = new DataSet();
                    cmdText = "select distinct concat(t1.Name,'-',t.Result) as 'Name','' as 'Result' from tblreceptioncheckupdetails t inner join tblcheckup t1 on (t.Checkupid=t1.Id) where t.Recptid=@id and t.Stautus=0 and t.Date=@date and t.FinancialYear=@session";
                    if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        sqlConnection.Open();
                    }
                    sqlCommand = new SqlCommand(cmdText, sqlConnection);
                    sqlCommand.Parameters.AddWithValue("@id", text);
                    sqlCommand.Parameters.AddWithValue("@date", text10);
                    sqlCommand.Parameters.AddWithValue("@session", Global.Activesession + "");
                    SqlDataAdapter sqlDataAdapter9 = new SqlDataAdapter(sqlCommand);
                    sqlDataAdapter9.Fill(dataSet9);
                    if (dataSet9 != null && dataSet9.Tables[0].Rows.Count != 0)
                    {
                        string text24 = "";
                        for (int n = 0; n < dataSet9.Tables[0].Rows.Count; n++)
                        {
                            string text25 = WebUtility.HtmlEncode(dataSet9.Tables[0].Rows[n]["Name"].ToString());
                            dataSet9.Tables[0].Rows[n]["Result"].ToString();
                            if (n == 0)
                            {
                                text24 += text25;
                            }
                            else
                            {
                                text24 = text24 + " - " + text25;
                            }
                            // The emit condition tests the last entry (text25), not the joined
                            // string. If the final row's text is empty, nothing is printed for
                            // this section even when earlier rows had values. Examination below
                            // uses the same rule with text27.
                            if (n == dataSet9.Tables[0].Rows.Count - 1 && !(text25 == ""))
                            {
                                html = html + " <tr><td colspan='4' class='normal1'>" + text16 + "</td></tr>";
                                html = html + " <tr><td colspan='4' class='normal'>" + text24 + "</td></tr> ";
                            }
                        }
                    }
                }
                // Examination lists the findings recorded for this visit, matched on Patientid
                // rather than Recptid, in ascending id order. They are joined into one line.
                if (dataSet4.Tables[0].Rows[i]["Head"].ToString() == "Examination")
                {
                    DataSet dataSet10 = new DataSet();
                    cmdText = "select t1.Doctorfind as 'Doctorfind' from tblopddoctorfindingdetails t inner join tbldoctorfind t1 on (t.doctorfindid=t1.id)  where t.Patientid=@id and t.status=0 and t.date=@date and t.FinancialYear=@session  order by t.id asc";
                    if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        sqlConnection.Open();
                    }
                    sqlCommand = new SqlCommand(cmdText, sqlConnection);
                    sqlCommand.Parameters.AddWithValue("@id", text);
                    sqlCommand.Parameters.AddWithValue("@date", text10);
                    sqlCommand.Parameters.AddWithValue("@session", Global.Activesession + "");
                    SqlDataAdapter sqlDataAdapter10 = new SqlDataAdapter(sqlCommand);
                    sqlDataAdapter10.Fill(dataSet10);
                    if (dataSet10 != null && dataSet10.Tables[0].Rows.Count != 0)
                    {
                        string text26 = "";
                        for (int num = 0; num < dataSet10.Tables[0].Rows.Count; num++)
                        {
                            string text27 = WebUtility.HtmlEncode(dataSet10.Tables[0].Rows[num]["Doctorfind"].ToString());
                            if (num == 0)
                            {
                                text26 += text27;
                            }
                            else
                            {
                                text26 = text26 + " - " + text27;
                            }
                            // Example: findings Pallor and Icterus with the last one non-empty
                            // print the caption and then "Pallor - Icterus".
                            if (num == dataSet10.Tables[0].Rows.Count - 1 && !(text27 == ""))
                            {
                                html = html + " <tr><td colspan='4' class='normal1'>" + text16 + "</td></tr>";
                                html = html + " <tr><td colspan='4' class='normal'>" + text26 + "</td></tr> ";
                            }
                        }
                    }
                }
                // Final Advice matches on patientid and Date1 only, with no financial-year filter.
                // DISTINCT removes repeated advice names.
                if (dataSet4.Tables[0].Rows[i]["Head"].ToString() == "Final Advice")
                {
                    DataSet dataSet11 = new DataSet();
                    cmdText = "select distinct t1.operationname as'advicename' from aatbladviceforpatient t inner join tbloperationname t1 on(t.advicename=t1.id) where t.patientid=@id and t.Date1=@date ";
                    if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        sqlConnection.Open();
                    }
                    sqlCommand = new SqlCommand(cmdText, sqlConnection);
                    sqlCommand.Parameters.AddWithValue("@id", text);
                    sqlCommand.Parameters.AddWithValue("@date", text10);
                    SqlDataAdapter sqlDataAdapter11 = new SqlDataAdapter(sqlCommand);
                    sqlDataAdapter11.Fill(dataSet11);
                    if (dataSet11 != null && dataSet11.Tables[0].Rows.Count != 0)
                    {
                        for (int num2 = 0; num2 < dataSet11.Tables[0].Rows.Count; num2++)
                        {
                            string text28 = WebUtility.HtmlEncode(dataSet11.Tables[0].Rows[num2]["advicename"].ToString());
                            if (!(text28 == ""))
                            {
                                // The first non-empty advice is printed with the caption in the
                                // normal style. Later ones are each printed in their own row
                                // spanning three columns, using a Times New Roman font tag at size
                                // 10.
                                if (num2 == 0)
                                {
                                    html = html + " <tr><td colspan='4' class='normal1'>" + text16 + "</td></tr>";
                                    html = html + " <tr><td colspan='4' class='normal'>" + text28 + "</td></tr> ";
                                }
                                else
                                {
                                    html = html + " <tr><td colspan='3'><font face='Times New Roman' size='10'>" + text28 + "</font></td></tr> ";
                                }
                            }
                        }
                    }
                }
                // Medication shows every medicine for this reception in the active session. It has
                // no date filter, so entries from other dates in the same session also appear. The
                // medicine rows go into their own nested table with a header row.
                if (dataSet4.Tables[0].Rows[i]["Head"].ToString() == "Medication")
                {
                    DataSet dataSet12 = new DataSet();
                    // The SQL joins the medicine, way-of-use feature and dosage masters. When the
                    // dosage is 'None', the mm column falls back to the Morning value, and
                    // Feature_name is blanked so no way of use is shown. The printed grid uses
                    // Nooftimes (the dosage name), Feature_name and "No of Days".
                    cmdText = "select t1.id, t1.Medicinename as 'Medicinename',t3.Dosage as 'Nooftimes',(case when t3.Dosage='None' then t.Morning else (Concat('(',t3.Dosage,') ',(case when t.Morning ='0' then '' else concat('M','-',t3.noofdosage,', ')end ),(case when t.Afternoon ='0' then '' else concat('A','-',t3.Status1,', ')end ),(case when t.Evening ='0' then '' else concat('E','-',t3.Status2,', ')end ),(case when t.Night ='0' then '' else concat('N','-',t3.Status3,', ')end )) )end )as 'mm',(case when t3.Dosage='None' then '' else t2.Feature_name end) as 'Feature_name',(case when t.field3='Regular' then'Regular' else t.field3 end) as 'No of Days',t2.Status5,t.Status3,t.Status7,t.Status6 from tblreceptionmedicineopddetails t inner join medicinemaster t1 on (t.medicineid=t1.id) inner join medicinefeature_master t2 on (t.wayofuse=t2.Feature_Id) inner join tbldosage t3  on(t.Disageid=t3.Id ) where t.Recptid=@id and t.FinancialYear=@session order by t.recmedicineopdsid asc";
                    if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        sqlConnection.Open();
                    }
                    sqlCommand = new SqlCommand(cmdText, sqlConnection);
                    sqlCommand.Parameters.AddWithValue("@id", text);
                    sqlCommand.Parameters.AddWithValue("@session", Global.Activesession + "");
                    SqlDataAdapter sqlDataAdapter12 = new SqlDataAdapter(sqlCommand);
                    sqlDataAdapter12.Fill(dataSet12);
                    // text15 is set as soon as any medication row comes back, even if every
                    // medicine name turns out to be empty. It controls one of the two closing
                    // conditions near the end of the method.
                    if (dataSet12 != null && dataSet12.Tables[0].Rows.Count != 0)
                    {
                        text15 = "1";
                        // num3 is the running number printed before each medicine, as in "1) " and
                        // "2) ". It only counts medicines that are actually printed.
                        int num3 = 0;
                        for (int num4 = 0; num4 < dataSet12.Tables[0].Rows.Count; num4++)
                        {
                            string text33 = "";
                            text33 = WebUtility.HtmlEncode(dataSet12.Tables[0].Rows[num4]["Medicinename"].ToString());
                            string text34 = "";
                            string text35 = "";
                            text35 = "Dosage";
                            // The column headers Dosage, Way of Use and Duration are fixed strings
                            // stored in text35, text41 and text37. They are placed in the header
                            // row built when the first medicine is printed.
                            text34 = WebUtility.HtmlEncode(dataSet12.Tables[0].Rows[num4]["Nooftimes"].ToString());
                            string text36 = "";
                            string text37 = "";
                            text37 = "Duration";
                            // For field3 equal to 'Regular' the SQL returns the word Regular, and
                            // otherwise it returns field3 unchanged. In either case this is the
                            // value shown under Duration.
                            text36 = WebUtility.HtmlEncode(dataSet12.Tables[0].Rows[num4]["No of Days"].ToString());
                            string text38 = "";
                            string text39 = "";
                            text39 = "Qty";
                            text38 = dataSet12.Tables[0].Rows[num4]["Status3"].ToString();
                            string text40 = "";
                            string text41 = "";
                            text41 = "Way of Use";
                            text40 = WebUtility.HtmlEncode(dataSet12.Tables[0].Rows[num4]["Feature_name"].ToString().Replace("'", "''"));
                            string text42 = "";
                            try
                            {
                                text42 = dataSet12.Tables[0].Rows[num4]["Status5"].ToString();
                            }
                            catch
                            {
                            }
                            string text43 = "1";
                            try
                            {
                                text43 = dataSet12.Tables[0].Rows[num4]["Status6"].ToString();
                                if (text43 == "")
                                {
                                    text43 = "1";
                                }
                            }
                            catch
                            {
                            }
                            // Medicines whose name comes back empty are skipped entirely and do
                            // not increase the number.
                            if (!(text33 == ""))
                            {
                                try
                                {
                                    // The Rx heading, the column headers and the nested table's
                                    // opening tags are only written when the medicine at index 0
                                    // is printed. If the first medicine has an empty name, the
                                    // later medicines are appended without that header.
                                    if (num4 == 0)
                                    {
                                        num3++;
                                        html += "<tr>";
                                        html += "<td colspan='5'><table style='width:100%; ' border='0' ><tbody><tr><td style='width:50%' colspan='4' class='normal1'>Rx</td></tr>";
                                        html += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                                        html = html + "<tr><td style='width:60%' class='normal1' colspan='2'>Medicine</td><td style='width:5%' class='normal1'>" + text35 + "</td><td style='width:20%' class='normal1'>" + text41 + "</td><td style='width:10%' class='normal1'>" + text37 + "</td></tr>";
                                        html += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                                        // Each printed medicine row has four cells: the numbered
                                        // name across two columns (60%), the dosage (5%), the way
                                        // of use (20%) and the duration (10%).
                                        html = html + "<tr><td style='width:60%' class='normal' colspan='2'>" + num3 + ") " + text33 + "</td><td style='width:5%' class='normal'>" + text34 + "</td><td style='width:20%' class='normal'>" + text40 + "</td><td style='width:10%' class='normal'>" + text36 + "</td></tr>";
                                    }
                                    else
                                    {
                                        num3++;
                                        html = html + "<tr><td style='width:60%' class='normal' colspan='2'>" + num3 + ") " + text33 + "</td><td style='width:5%' class='normal'>" + text34 + "</td><td style='width:20%' class='normal'>" + text40 + "</td><td  style='width:10%' class='normal'>" + text36 + "</td></tr>";
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    // This closes the nested medication table whenever any row was returned,
                    // whether or not the header was written. The separator line after it is
                    // appended even when no medication exists.
                    if (dataSet12 != null && dataSet12.Tables[0].Rows.Count > 0)
                    {
                        html += " </tbody></table> </td></tr>";
                    }
                    html += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                }
                // For Investigation, the caption is printed before the queries run, so it appears
                // even when no tests or radiology entries exist. It is bold and in a Times New
                // Roman font tag, unlike the other section captions.
                if (dataSet4.Tables[0].Rows[i]["Head"].ToString() == "Investigation")
                {
                    html = html + " <tr><td colspan='3'><font face='Times New Roman' size='10'><b>" + text16 + "</b></font></td></tr>";
                    DataSet dataSet13 = new DataSet();
                    // Laboratory tests are listed as Status6 joined by a hyphen to the test name,
                    // made unique with DISTINCT. They are joined with " - " and printed as one
                    // row.
                    cmdText = "select distinct concat(t3.Status6,'-',t3.Test_name)  as 'FeatureName',t4.Groupname from tblreceptiontestopddetails t inner join test_master t3 on (t.testid=t3.Test_Id) inner join tblgroup t4 on(t3.groupid=t4.Id) where t.Recptid=@id and t.Stautus=0 and t.Date=@date and t.FinancialYear=@session";
                    if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        sqlConnection.Open();
                    }
                    sqlCommand = new SqlCommand(cmdText, sqlConnection);
                    sqlCommand.Parameters.AddWithValue("@id", text);
                    sqlCommand.Parameters.AddWithValue("@date", text10);
                    sqlCommand.Parameters.AddWithValue("@session", Global.Activesession + "");
                    SqlDataAdapter sqlDataAdapter13 = new SqlDataAdapter(sqlCommand);
                    sqlDataAdapter13.Fill(dataSet13);
                    if (dataSet13 != null && dataSet13.Tables[0].Rows.Count != 0)
                    {
                        string text45 = "";
                        for (int num5 = 0; num5 < dataSet13.Tables[0].Rows.Count; num5++)
                        {
                            string text46 = WebUtility.HtmlEncode(dataSet13.Tables[0].Rows[num5]["FeatureName"].ToString());
                            dataSet13.Tables[0].Rows[num5]["Groupname"].ToString();
                            if (num5 == 0)
                            {
                                text45 += text46;
                            }
                            else
                            {
                                text45 = text45 + " - " + text46;
                            }
                            // Both branches of the conditional append the same row, so the joined
                            // test list is printed once after the last row whatever the row count.
                            if (num5 == dataSet13.Tables[0].Rows.Count - 1 && !(text45 == ""))
                            {
                                html = ((num5 != 0) ? (html + " <tr><td colspan='4' class='normal'>" + text45 + "</td></tr> ") : (html + " <tr><td colspan='4' class='normal'>" + text45 + "</td></tr> "));
                            }
                        }
                    }
                    DataSet dataSet14 = new DataSet();
                    // Radiology entries for the same patient, date and session get their own
                    // joined line, under the same Investigation caption as the laboratory tests.
                    cmdText = "select distinct (t1.Radiology)  as 'Radiology' from tblopdrediologytable t inner join tblradiologymaster t1 on (t.RadilogyMasterid=t1.Id) inner join tblradiologytypemaster t2 on(t1.Status1=t2.id )  where t.Patientid=@id and t.Date=@date and t.FinancialYear=@session";
                    if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        sqlConnection.Open();
                    }
                    sqlCommand = new SqlCommand(cmdText, sqlConnection);
                    sqlCommand.Parameters.AddWithValue("@id", text);
                    sqlCommand.Parameters.AddWithValue("@date", text10);
                    sqlCommand.Parameters.AddWithValue("@session", Global.Activesession + "");
                    SqlDataAdapter sqlDataAdapter14 = new SqlDataAdapter(sqlCommand);
                    sqlDataAdapter14.Fill(dataSet14);
                    if (dataSet14 != null && dataSet14.Tables[0].Rows.Count != 0)
                    {
                        string text47 = "";
                        for (int num6 = 0; num6 < dataSet14.Tables[0].Rows.Count; num6++)
                        {
                            string text48 = WebUtility.HtmlEncode(dataSet14.Tables[0].Rows[num6]["Radiology"].ToString());
                            if (num6 == 0)
                            {
                                text47 += text48;
                            }
                            else
                            {
                                text47 = text47 + " - " + text48;
                            }
                            if (num6 == dataSet14.Tables[0].Rows.Count - 1 && !(text47 == ""))
                            {
                                html = ((num6 != 0) ? (html + " <tr><td colspan='4' class='normal'>" + text47 + "</td></tr> ") : (html + " <tr><td colspan='4' class='normal'>" + text47 + "</td></tr> "));
                            }
                        }
                    }
                }
                // Preventive Strategies lists distinct entries from the limit master linked to
                // this patient on the visit date, with no session filter, joined into a single
                // line.
                if (dataSet4.Tables[0].Rows[i]["Head"].ToString() == "Preventive Strategies")
                {
                    DataSet dataSet15 = new DataSet();
                    // The Font column is selected and read in the loop below, but the printed line
                    // uses the same class='normal' styling for every entry.
                    cmdText = "select distinct (t1.Doctorfind) as 'Doctorfind',t1.Font from tblopddoctorfindingdetailsfood t inner join medicinelimit_master t1 on (t.doctorfindid=t1.id) where t.Patientid=@id and t.date=@date";
                    if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        sqlConnection.Open();
                    }
                    sqlCommand = new SqlCommand(cmdText, sqlConnection);
                    sqlCommand.Parameters.AddWithValue("@id", text);
                    sqlCommand.Parameters.AddWithValue("@date", text10);
                    SqlDataAdapter sqlDataAdapter15 = new SqlDataAdapter(sqlCommand);
                    sqlDataAdapter15.Fill(dataSet15);
                    if (dataSet15 != null && dataSet15.Tables[0].Rows.Count != 0)
                    {
                        string text49 = "";
                        for (int num7 = 0; num7 < dataSet15.Tables[0].Rows.Count; num7++)
                        {
                            string text50 = WebUtility.HtmlEncode(dataSet15.Tables[0].Rows[num7]["Doctorfind"].ToString().Replace("'", "''"));
                            string text51 = "";
                            try
                            {
                                text51 = dataSet15.Tables[0].Rows[num7]["Font"].ToString();
                            }
                            catch
                            {
                            }
                            if (num7 == 0)
                            {
                                text49 += text50;
                            }
                            else
                            {
                                text49 = text49 + " - " + text50;
                            }
                            // As in the other joined sections, the caption and the line are
                            // appended once, after the last row, when the joined text is not
                            // empty.
                            if (num7 == dataSet15.Tables[0].Rows.Count - 1 && !(text49 == ""))
                            {
                                html = html + " <tr><td colspan='4' class='normal1'>" + text16 + "</td></tr>";
                                html = html + " <tr><td colspan='4' class='normal'>" + text49 + "</td></tr> ";
                            }
                        }
                    }
                }
                // Vaccination only includes rows with Status2 = '1' on the visit date. Each entry
                // combines the vaccine name and its Status7 date, formatted as d-M-yyyy without
                // zero padding.
                if (dataSet4.Tables[0].Rows[i]["Head"].ToString() == "Vaccination")
                {
                    DataSet dataSet16 = new DataSet();
                    // Font is returned as a constant empty string so that the result has the same
                    // columns as the Preventive Strategies query.
                    cmdText = "select distinct concat( t1.vaccination,' - ',Format(t.Status7,'d-M-yyyy')) as 'Doctorfind','' as 'Font',t.Status2 from tblopddoctorfindingdetailsfoodvaccination t inner join tblvaccinationmaster t1 on (t.doctorfindid=t1.Id)  where t.Patientid=@id and t.date=@date and t.Status2='1'";
                    if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        sqlConnection.Open();
                    }
                    sqlCommand = new SqlCommand(cmdText, sqlConnection);
                    sqlCommand.Parameters.AddWithValue("@id", text);
                    sqlCommand.Parameters.AddWithValue("@date", text10);
                    SqlDataAdapter sqlDataAdapter16 = new SqlDataAdapter(sqlCommand);
                    sqlDataAdapter16.Fill(dataSet16);
                    if (dataSet16 != null && dataSet16.Tables[0].Rows.Count != 0)
                    {
                        string text52 = "";
                        for (int num8 = 0; num8 < dataSet16.Tables[0].Rows.Count; num8++)
                        {
                            // Each row is processed inside its own try/catch. A failure on one row
                            // skips that row's text, and the loop carries on with the next.
                            try
                            {
                                string text53 = WebUtility.HtmlEncode(dataSet16.Tables[0].Rows[num8]["Doctorfind"].ToString());
                                try
                                {
                                    dataSet16.Tables[0].Rows[num8]["Font"].ToString();
                                }
                                catch
                                {
                                }
                                try
                                {
                                    dataSet16.Tables[0].Rows[num8]["Status7"].ToString();
                                }
                                catch
                                {
                                }
                                string text54 = "0";
                                try
                                {
                                    text54 = dataSet16.Tables[0].Rows[num8]["Status2"].ToString();
                                    if (text54 == "")
                                    {
                                        text54 = "0";
                                    }
                                }
                                catch
                                {
                                }
                                if (num8 == 0)
                                {
                                    text52 += text53;
                                }
                                else
                                {
                                    text52 = text52 + " - " + text53;
                                }
                                // The joined vaccination line is emitted on the last index. If the
                                // last row itself threw, this check is skipped and nothing is
                                // printed for the section.
                                if (num8 == dataSet16.Tables[0].Rows.Count - 1 && !(text52 == ""))
                                {
                                    html = html + " <tr><td colspan='4'  class='normal1'>" + text16 + "</td></tr>";
                                    html = html + " <tr><td colspan='4' class='normal'>" + text52 + "</td></tr> ";
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            // The next-appointment lookup runs after all the sections and does not depend on the
            // heading list. Any error inside it is ignored, and the line is simply left out.
            try
            {
                DataSet dataSet17 = new DataSet();
                // DAtes combines the date formatted as d-M-yyyy with the full weekday name from
                // the dddd format, separated by " - ". Only the first row's DAtes value is
                // printed.
                cmdText = "select concat(Format(date1,'d-M-yyyy'),' - ',Format(date1,'dddd')) as 'DAtes', Format(date1,'yyyy-M-d') as 'Dates1' from zzzzzzzzzsendopdsms where patientid=@id";
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                {
                    sqlConnection.Open();
                }
                sqlCommand = new SqlCommand(cmdText, sqlConnection);
                sqlCommand.Parameters.AddWithValue("@id", text);
                SqlDataAdapter sqlDataAdapter17 = new SqlDataAdapter(sqlCommand);
                sqlDataAdapter17.Fill(dataSet17);
                if (dataSet17 != null && dataSet17.Tables[0].Rows.Count != 0)
                {
                    // The label is a fixed literal followed by the encoded date text. It is placed
                    // in a bold row spanning three columns.
                    string text55 = "Next Appointment Date : " + WebUtility.HtmlEncode(dataSet17.Tables[0].Rows[0]["DAtes"].ToString());
                    html = html + " <tr><td colspan='3' class='normal1'>" + text55 + "</td></tr>";
                }
            }
            catch
            {
            }
            try
            {
                // The referral line reuses the tblopdtable row loaded earlier. It is skipped when
                // the Patientname there is exactly "Self", "SELF", "." or empty. Any other value,
                // including other capitalisations such as "self", prints as "Refer To" followed by
                // that text.
                if (dataSet3 != null && dataSet3.Tables[0].Rows.Count != 0 && !(dataSet3.Tables[0].Rows[0]["Patientname"].ToString() == "Self") && !(dataSet3.Tables[0].Rows[0]["Patientname"].ToString() == ".") && !(dataSet3.Tables[0].Rows[0]["Patientname"].ToString() == "") && !(dataSet3.Tables[0].Rows[0]["Patientname"].ToString() == "SELF"))
                {
                    string text56 = "Refer To    " + WebUtility.HtmlEncode(dataSet3.Tables[0].Rows[0]["Patientname"].ToString());
                    html = html + " <tr><td colspan='3' class='normal1'>" + text56 + "</td></tr>";
                }
            }
            catch
            {
            }
            // The closing tags for the inner section table opened on the first heading row are
            // appended only when at least one heading existed and medication rows were returned.
            if (text15 == "1" && text14 == "1")
            {
                html += "</tbody></table></td></tr>";
            }
            // The signature block is a separate right-aligned table. A spacer row is followed by
            // the doctor's name in bold, then the qualification, then the registration number.
            html += "  <tr> <td colspan='3'><table style='width:100%;' border='0'><tbody> ";
            html += "<tr> <td style='text-align:right; ' colspan='3'><b>&nbsp;</b></td></tr>";
            // These are the doctor values read at the start. If that query found nothing, the
            // three rows still print, but empty.
            html = html + "<tr> <td style='text-align:right; width:80%'  class='normal1'>" + text11 + "</td><td width:10%>&nbsp;</td><td width:10%></td></tr><tr> <td style='text-align:right; width:80%' class='normal'>" + text12 + "</td><td width:10%>&nbsp;</td><td width:10%>&nbsp;</td></tr><tr> <td style='text-align:right; width:80%' class='normal'>" + text13 + "</td><td width:10%>&nbsp;</td><td width:10%>&nbsp;</td></tr> </tbody> </table></td></tr>";
            string webRootPath2 = _webHostEnvironment.WebRootPath;
            // Like the logo, the barcode image is referenced by its absolute file-system path
            // under the web root. It is centred at 150 by 150 pixels.
            string path2 = System.IO.Path.Combine(webRootPath2, "newlogo", "Barcode.jpg");
            html = html + "  <tr> <td colspan='3'> <table style='width:100%;' border='0'><tbody> <tr> <td> <div align='center'>  <img src='" + path2 + "'  alt='Paris' width='150px' height='150px' /></div> </td> </tr> </tbody></table></td></tr>";
            // This closes the outer thead and table, the wrapper divs, the form, the body and the
            // html element that were opened at the top.
            html += " </thead></table>  </div></div>    </div>    </form></body></html>";
            // The output path is built from the process's current directory, not from WebRootPath.
            // Every call passes the same path, wwwroot/pdfipd/IPDPrescription.pdf.
            string text57 = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "wwwroot", "pdfipd", "IPDPrescription.pdf");
            // The complete HTML, a file name and the output path go to ValnelorPDF.GeneratePdf.
            // Only the Bytes property of the returned PdfResult is used below.
            PdfResult pdfResult = ValnelorPDF.GeneratePdf(html, "IPDPrescription.pdf", text57);
            // Passing a download name to File makes the response a PDF attachment called
            // IPDPrescription.pdf, whatever identifier was requested.
            return File(pdfResult.Bytes, "application/pdf", "IPDPrescription.pdf");
        }
    }
}
