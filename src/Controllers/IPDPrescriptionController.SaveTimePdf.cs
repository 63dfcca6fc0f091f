/*
 * Builds an OPD prescription as one HTML string for the record id in data1, turns it into a PDF
 * and returns that PDF as a download. Three lookups come first: one for the patient header, one
 * for the doctor's signature block and one for the visit date. Then each enabled section head in
 * a100opdpriscriptionopddetails, taken in status1 order, picks a query whose rows are appended
 * under that head. Most section queries filter by the same id, the visit date found earlier and
 * the active financial year from Global.Activesession. All queries share one SqlConnection, which
 * is opened on first need and left open, and each reuses the same command variable. After the
 * sections come the next-appointment, referral, signature and image rows, and the PDF is also kept
 * as Base64 in pdfbyteforsavetimepdf.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using System;
using System.Data;
using System.IO;
using System.Net;

namespace WebApplication1.Controllers
{
    public partial class IPDPrescriptionController : Controller
    {
        /// <summary>
        /// GET action whose only input is data1, the key used by every lookup below. Depending on
        /// the table, it is matched against rep_detailid, Recptid, Patientid or patientid.
        /// </summary>
        [HttpGet]
        public IActionResult IPDPrescriptionreportnewreportsavetime(string data1)
        {
            // data1 must be non-null, because calling ToString on null throws before any database
            // work starts. The same text is bound as @docid in each query that filters by id.
            string docid = data1.ToString();
            // Holds the SQL text of whichever query is about to run; each block below overwrites
            // it before building its command.
            string dataquery = "";
            // The connection string comes from the DatabaseConnection entry in configuration. The
            // using declaration disposes the connection when the method returns, including when a
            // query outside a try throws.
            string ConnectionString = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection connection = new SqlConnection(ConnectionString);
            // This command is only a starting value. Each query below replaces it with a new
            // SqlCommand on the shared connection, so parameters added for one query never carry
            // into the next.
            SqlCommand command = new SqlCommand();
            // The header fields start as empty strings, so the header rows still render, with
            // blank cells, when the lookup finds nothing or fails.
            string newuoid = "";
            string newuoname = "";
            string newdate = "";
            string newphono = "";
            string newage = "";
            string newaddress = "";
            DataSet newds1 = new DataSet();
            // Any exception in this header lookup is caught and ignored. The fields then stay
            // empty and the report continues.
            try
            {
                // Joins the reception detail row to its parent reception row. It returns the UHID
                // (goudno), the visit date as dd-MM-yyyy, name, phone, address and an age/sex
                // pair; for example, patinetage 34 and sex M give '34/M'.
                dataquery = "select t.goudno,FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',t1.Patientname,t1.phno,t1.address,CONCAT(t1.patinetage,'/',t1.sex) as 'age' from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@docid";
                // The connection is opened only when it is closed. Once open it stays open, and
                // the same check comes before every later query, so whichever query runs first
                // opens it.
                if (connection.State == System.Data.ConnectionState.Closed)
                {
                    connection.Open();
                }
                command = new SqlCommand(dataquery, connection);
                // AddWithValue types the parameter from the .NET string, so the id always reaches
                // SQL Server as text.
                command.Parameters.AddWithValue("@docid", docid);
                SqlDataAdapter sda = new SqlDataAdapter(command);
                // Fill puts the result in newds1.Tables[0]. Only row 0 is read, so when several
                // detail rows match, the rest are ignored.
                sda.Fill(newds1);
                if (newds1 != null && newds1.Tables[0].Rows.Count > 0)
                {
                    // Each value is HTML-encoded before it is spliced into the markup. For
                    // example, 'A&B' becomes 'A&amp;B', so text containing <, & or quotes cannot
                    // break the table structure.
                    newuoid = WebUtility.HtmlEncode(newds1.Tables[0].Rows[0]["goudno"].ToString());
                    newuoname = WebUtility.HtmlEncode(newds1.Tables[0].Rows[0]["Patientname"].ToString());
                    newdate = WebUtility.HtmlEncode(newds1.Tables[0].Rows[0]["dated"].ToString());
                    newphono = WebUtility.HtmlEncode(newds1.Tables[0].Rows[0]["phno"].ToString());
                    newage = WebUtility.HtmlEncode(newds1.Tables[0].Rows[0]["age"].ToString());
                    newaddress = WebUtility.HtmlEncode(newds1.Tables[0].Rows[0]["address"].ToString());
                }
            }
            catch
            {
            }

            // The visit date defaults to today, as yyyy-MM-dd text. It is replaced from
            // tblopdtable below when a row exists, and it is then sent as @dated to the
            // date-filtered section queries.
            string dateofresult12 = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            // Doctor name, qualification and registration number for the signature block. They
            // stay empty if the lookup fails or finds no row.
            string drname = "";
            string dredu = "";
            string drreg = "";

            DataSet newds2 = new DataSet();
            // As with the header lookup, an exception here is caught and ignored, so the signature
            // block then prints blank lines.
            try
            {
                // Finds the treating doctor by matching tblreceptiontreatmentdetails.doctorid to
                // tblteacherreg.RegNO. Row 0 wins if several doctors are linked to the id.
                dataquery = "select t1.Name,t1.Eduquali,t1.Registrationno from tblreceptiontreatmentdetails t inner join tblteacherreg t1 on (t.doctorid=t1.RegNO) where t.Recptid=@docid";
                if (connection.State == System.Data.ConnectionState.Closed)
                {
                    connection.Open();
                }
                command = new SqlCommand(dataquery, connection);
                command.Parameters.AddWithValue("@docid", docid);
                SqlDataAdapter sda = new SqlDataAdapter(command);
                sda.Fill(newds2);
                if (newds2 != null && newds2.Tables[0].Rows.Count > 0)
                {
                    drname = WebUtility.HtmlEncode(newds2.Tables[0].Rows[0]["Name"].ToString());
                    dredu = WebUtility.HtmlEncode(newds2.Tables[0].Rows[0]["Eduquali"].ToString());
                    drreg = WebUtility.HtmlEncode(newds2.Tables[0].Rows[0]["Registrationno"].ToString());
                }
            }
            catch
            {
            }

            // Unlike the two lookups above, this query is not inside a try, so a database error
            // here ends the request with an exception. Its result is used twice: for the visit
            // date now and for the 'Refer To' line near the end.
            DataSet newds3 = new DataSet();
            // Currenttime is formatted as yyyy-MM-dd on the server, so @dated has the same shape
            // whether it comes from this row or from today's date.
            dataquery = "select Patientname,Status1,Format(Currenttime,'yyyy-MM-dd') as 'dateddd' from tblopdtable where Patientid=@docid";
            if (connection.State == System.Data.ConnectionState.Closed)
            {
                connection.Open();
            }
            command = new SqlCommand(dataquery, connection);
            command.Parameters.AddWithValue("@docid", docid);
            SqlDataAdapter sdaopd = new SqlDataAdapter(command);
            // Fill still creates the result table when nothing matches, so the Rows.Count check
            // below is what decides whether the date is replaced.
            sdaopd.Fill(newds3);
            if (newds3 != null && newds3.Tables[0].Rows.Count > 0)
            {
                // The date from the first OPD row overrides today's date. With no row, the
                // sections list only entries dated today.
                dateofresult12 = newds3.Tables[0].Rows[0]["dateddd"].ToString();
            }

            // The markup is built by string concatenation in a single pass. The head declares the
            // 'normal' (12px Arial) and 'normal1' (15px bold Arial) classes used by every data
            // cell below.
            string template = "<html xmlns='http://www.w3.org/1999/xhtml'><head id='Head1' runat='server'>    <title>Untitled Page</title>";
            template += "<link rel='stylesheet' href='Stylesheets/bootstrap.min.css'></link>";
            template += "<style type='text/css'> .normal   { font-variant: normal;  font-family:Arial; font-size: 12px; font-weight: normal; } .normal1 { font-variant: normal; font-family:Arial;  font-size: 15px; font-weight: bold;                } </style>";
            template += "</head>";
            template += "<body> <form id='form1' runat='server'>    <div>        <div class='container-fluid'>";
            template += "<div class='bluediv'>";
            template += "<table style='width:100%; margin-left: 3%'> <thead>";
            template += "<tr> <td id='commp'> <table id='print_heading'>";
            template += "<tbody> <tr> <td width='25%' id='COmpany1'>";

            // The logo location is a file-system path under the web root, not a URL, and it goes
            // straight into the img src attribute.
            string logoPath = _webHostEnvironment.WebRootPath;
            string imagePath = Path.Combine(logoPath, "mainimage1", "logoc.png");


            template = template + "<img src='" + imagePath + "' style='width:120px;height:120px;margin-top:10px;'></img>";
            template += "</td>";
            template += "<td colspan='2' id='COmpany2'>";
            // Rows of non-breaking spaces reserve vertical space beside the logo in the printed
            // heading, since no company text is written into them.
            template += "<table> <tbody> <tr id='company_name'> <td><font face='Arial' size='5'>&nbsp;</font></td> </tr>";
            template += "<tr><td colspan='2'>&nbsp;</td></tr>";
            template += "<tr><td> &nbsp; </td></tr>";
            template += "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
            template += "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
            template += "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
            template += " </tbody> </table>";
            template += "</td></tr> <tr><td colspan='3' style='text-align:right;padding:3px;'></td></tr> </tbody></table></td></tr>";


            // Patient header as a four-column grid of label and value cells, filled from the
            // encoded header fields. The last row draws a rule under the block.
            template = template + " <tr><td colspan='3'><table style='width:100%;' border='0'><tbody><tr><td style='text-align:center;padding:6px;' colspan='4' ><span> OPD Priscription</span></td></tr> <tr> <td style='width:16%' class='normal1'>UHID:</td><td style='text-align:left; width:40%'  class='normal'>" + newuoid + "</td> <td style='width:18%'  class='normal1'>Date:</td><td style='text-align:left; width:28%' class='normal'> " + newdate + "</td></tr><tr> <td style='width:16%' class='normal1'>Patient Name:</td><td style='text-align:left; width:40%' class='normal'>" + newuoname + "</td><td style='width:18%' class='normal1'>Contact No:</td><td style='text-align:left; width:28%' class='normal'> " + newphono + "</td></tr><tr> <td style='width:16%' class='normal1'>Address:</td><td style='text-align:left; width:40%' class='normal'>" + newaddress + "</td><td style='width:18%' class='normal1'>Age:</td><td style='text-align:left; width:28%' class='normal'> " + newage + "</td></tr><tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr> </tbody></table></td></tr>";
            // The active financial year is bound as @session wherever a section filters by
            // FinancialYear.
            string activesession = Convert.ToString(Global.Activesession) ?? "";
            DataSet ds3 = new DataSet();
            try
            {
                // Loads the section list with no parameters: rows whose status is '0', in status1
                // order. HEAD selects which branch below runs, and Status3 is the heading text
                // that gets printed.
                dataquery = "select HEAD,Status3 from a100opdpriscriptionopddetails where status='0' order by status1 asc";
                if (connection.State == System.Data.ConnectionState.Closed)
                {
                    connection.Open();
                }
                command = new SqlCommand(dataquery, connection);
                SqlDataAdapter sda = new SqlDataAdapter(command);
                sda.Fill(ds3);
                if (ds3 != null)
                {
                    int optionCount = ds3.Tables[0].Rows.Count;
                }
            }
            catch
            {
            }
            // purp records that the section wrapper table has been opened, and dataofresult
            // records that the Medication section found rows. Both are checked together before the
            // wrapper is closed near the end.
            string purp = "";
            string dataofresult = "";
            // One pass per section row. HEAD is compared exactly and case-sensitively with fixed
            // names. A head matching none of them adds nothing, and a head listed twice renders
            // its section twice.
            for (int icheck = 0; icheck < ds3.Tables[0].Rows.Count; icheck++)
            {
                // The wrapper row and its inner table are opened once, on the first section row,
                // so an empty section list adds no wrapper at all.
                if (purp == "")
                {
                    template += "<tr> <td colspan='3'> <table style='width:100%;' border='0'><tbody>";
                    purp = "1";
                }

                string headername = "";
                try
                {
                    // The heading comes from Status3 rather than HEAD, so the printed title can
                    // differ from the key matched below. If the read fails, the heading is left
                    // empty.
                    headername = WebUtility.HtmlEncode(ds3.Tables[0].Rows[icheck]["Status3"].ToString());
                }
                catch
                {
                }
                // Chief Complaints lists the symptom names recorded for this id, visit date and
                // financial year with Stautus 0, in recdetailsid order.
                if (ds3.Tables[0].Rows[icheck]["Head"].ToString() == "Chief Complaints")
                {
                    DataSet ds1 = new DataSet();
                    dataquery = "select t1.Symptiomname as 'Symptiomname' from tblreceptiondetails t inner join tblsymptionmaster t1 on (t.Symptomsid=t1.id)  where t.Recptid=@docid and t.Stautus=0 and t.date=@dated and t.FinancialYear=@session order by t.recdetailsid asc";
                    if (connection.State == System.Data.ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    command = new SqlCommand(dataquery, connection);
                    command.Parameters.AddWithValue("@docid", docid);
                    // @dated carries the yyyy-MM-dd text chosen earlier, so only entries dated on
                    // that visit are listed.
                    command.Parameters.AddWithValue("@dated", dateofresult12);
                    command.Parameters.AddWithValue("@session", activesession);
                    SqlDataAdapter sda1 = new SqlDataAdapter(command);
                    sda1.Fill(ds1);

                    // Names are joined with ' - ' as they are read; for example, Fever, Cough and
                    // Headache give 'Fever - Cough - Headache'. The heading and the joined text
                    // are written once, after the last row, and only if the joined text is
                    // non-empty.
                    if (ds1 != null && ds1.Tables[0].Rows.Count > 0)
                    {
                        string goupname = "";
                        for (int jj = 0; jj < ds1.Tables[0].Rows.Count; jj++)
                        {
                            string newtestname = WebUtility.HtmlEncode(ds1.Tables[0].Rows[jj]["Symptiomname"].ToString());

                            if (jj == 0)
                            {
                                goupname += newtestname;
                            }
                            else
                            {
                                goupname = goupname + " - " + newtestname;
                            }

                            if (jj == ds1.Tables[0].Rows.Count - 1)
                            {
                                if (goupname != "")
                                {
                                    // The heading row uses the bold normal1 class and the joined
                                    // text uses normal; each spans four columns of the wrapper
                                    // table.
                                    template = template + " <tr><td colspan='4'  class='normal1'>" + headername + "</td></tr>";
                                    template = template + " <tr><td colspan='4' class='normal'>" + goupname + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                // Past History reads diagnosis texts from the significant-history detail table and
                // keeps only master rows with status '0'. The results are joined and written the
                // same way as the complaints.
                if (ds3.Tables[0].Rows[icheck]["Head"].ToString() == "Past History")
                {
                    DataSet ds1 = new DataSet();
                    dataquery = "select t2.dignosis as 'Symptiomname' from tblSignificantHistoryprocessdetailsd t join tblSignificantHistory t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@docid and t2.status='0'  and t.date=@dated and t.FinancialYear=@session order by t.recprovisionalsid asc";
                    if (connection.State == System.Data.ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    command = new SqlCommand(dataquery, connection);
                    command.Parameters.AddWithValue("@docid", docid);
                    command.Parameters.AddWithValue("@dated", dateofresult12);
                    command.Parameters.AddWithValue("@session", activesession);
                    SqlDataAdapter sda1 = new SqlDataAdapter(command);
                    sda1.Fill(ds1);

                    if (ds1 != null && ds1.Tables[0].Rows.Count > 0)
                    {
                        string goupname = "";
                        for (int jj = 0; jj < ds1.Tables[0].Rows.Count; jj++)
                        {
                            string newtestname = WebUtility.HtmlEncode(ds1.Tables[0].Rows[jj]["Symptiomname"].ToString());

                            if (jj == 0)
                            {
                                goupname += newtestname;
                            }
                            else
                            {
                                goupname = goupname + " - " + newtestname;
                            }

                            if (jj == ds1.Tables[0].Rows.Count - 1)
                            {
                                if (goupname != "")
                                {
                                    template = template + " <tr><td colspan='4' class='normal1'>" + headername + "</td></tr>";
                                    template = template + " <tr><td colspan='4' class='normal'>" + goupname + "</td></tr> ";
                                }
                            }
                        }
                    }
                }

                // Allergies History reads tblHospitalizationprocessdetailsd and its master,
                // filtered on the detail row's Stautus. The results are joined with the same ' - '
                // pattern.
                if (ds3.Tables[0].Rows[icheck]["Head"].ToString() == "Allergies History")
                {
                    DataSet ds1 = new DataSet();
                    dataquery = "select t2.dignosis as 'Symptiomname' from tblHospitalizationprocessdetailsd t join tblHospitalization t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@docid  and t.Stautus=0 and t.date=@dated and t.FinancialYear=@session order by t.recprovisionalsid asc";
                    if (connection.State == System.Data.ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    command = new SqlCommand(dataquery, connection);
                    command.Parameters.AddWithValue("@docid", docid);
                    command.Parameters.AddWithValue("@dated", dateofresult12);
                    command.Parameters.AddWithValue("@session", activesession);
                    SqlDataAdapter sda1 = new SqlDataAdapter(command);
                    sda1.Fill(ds1);

                    if (ds1 != null && ds1.Tables[0].Rows.Count > 0)
                    {
                        string goupname = "";
                        for (int jj = 0; jj < ds1.Tables[0].Rows.Count; jj++)
                        {
                            string newtestname = WebUtility.HtmlEncode(ds1.Tables[0].Rows[jj]["Symptiomname"].ToString());

                            if (jj == 0)
                            {
                                goupname += newtestname;
                            }
                            else
                            {
                                goupname = goupname + " - " + newtestname;
                            }

                            if (jj == ds1.Tables[0].Rows.Count - 1)
                            {
                                if (goupname != "")
                                {
                                    template = template + " <tr><td colspan='4' class='normal1'>" + headername + "</td></tr>";
                                    template = template + " <tr><td colspan='4' class='normal'>" + goupname + "</td></tr> ";
                                }
                            }
                        }
                    }
                }

                // Diagnosis returns distinct diagnosis names and writes each one on its own row
                // instead of joining them.
                if (ds3.Tables[0].Rows[icheck]["Head"].ToString() == "Diagnosis")
                {
                    DataSet ds1 = new DataSet();
                    // DISTINCT with no ORDER BY leaves the row order up to the server, so the
                    // order of the diagnosis lines is not fixed.
                    dataquery = "select distinct t1.dignosis from tblreceptionprovisiondiagnosisdetails t inner join tbldiagnosisprovisional t1 on (t.provisionaldiagnosisid=t1.id) where t.Recptid=@docid and t.Stautus=0 and t.date=@dated and t.FinancialYear=@session";
                    if (connection.State == System.Data.ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    command = new SqlCommand(dataquery, connection);
                    command.Parameters.AddWithValue("@docid", docid);
                    command.Parameters.AddWithValue("@dated", dateofresult12);
                    command.Parameters.AddWithValue("@session", activesession);
                    SqlDataAdapter sda1 = new SqlDataAdapter(command);
                    sda1.Fill(ds1);

                    if (ds1 != null && ds1.Tables[0].Rows.Count > 0)
                    {
                        for (int jj = 0; jj < ds1.Tables[0].Rows.Count; jj++)
                        {
                            string goupname = WebUtility.HtmlEncode(ds1.Tables[0].Rows[jj]["dignosis"].ToString());

                            if (goupname != "")
                            {
                                // The heading is written only together with row 0, and only when
                                // that row's text is non-empty; each later row adds just its own
                                // line.
                                if (jj == 0)
                                {
                                    template = template + " <tr><td colspan='4' class='normal1'>" + headername + "</td></tr>";
                                    template = template + " <tr><td colspan='4' class='normal'>" + goupname + "</td></tr> ";
                                }
                                else
                                {
                                    template = template + " <tr><td colspan='4' class='normal'>" + goupname + "</td></tr> ";
                                }
                            }
                        }
                    }
                }

                // For Vitals, the query glues each checkup name to its result; for example, name
                // 'Pulse' and result '72' give 'Pulse-72'. Result itself comes back as an empty
                // constant.
                if (ds3.Tables[0].Rows[icheck]["Head"].ToString() == "Vitals")
                {
                    DataSet ds1 = new DataSet();
                    dataquery = "select distinct concat(t1.Name,'-',t.Result) as 'Name','' as 'Result' from tblreceptioncheckupdetails t inner join tblcheckup t1 on (t.Checkupid=t1.Id) where t.Recptid=@docid and t.Stautus=0 and t.Date=@dated and t.FinancialYear=@session";
                    if (connection.State == System.Data.ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    command = new SqlCommand(dataquery, connection);
                    command.Parameters.AddWithValue("@docid", docid);
                    command.Parameters.AddWithValue("@dated", dateofresult12);
                    command.Parameters.AddWithValue("@session", activesession);
                    SqlDataAdapter sda1 = new SqlDataAdapter(command);
                    sda1.Fill(ds1);

                    if (ds1 != null && ds1.Tables[0].Rows.Count > 0)
                    {
                        string goupname = "";
                        for (int jj = 0; jj < ds1.Tables[0].Rows.Count; jj++)
                        {
                            string newtestname = WebUtility.HtmlEncode(ds1.Tables[0].Rows[jj]["Name"].ToString());
                            string newtestres = ds1.Tables[0].Rows[jj]["Result"].ToString();

                            if (jj == 0)
                            {
                                goupname += newtestname;
                            }
                            else
                            {
                                goupname = goupname + " - " + newtestname;
                            }

                            if (jj == ds1.Tables[0].Rows.Count - 1)
                            {
                                // This check looks at the last row's own text, not the joined
                                // string, so the whole joined line prints only when the final
                                // entry is non-empty.
                                if (newtestname != "")
                                {
                                    template = template + " <tr><td colspan='4' class='normal1'>" + headername + "</td></tr>";
                                    template = template + " <tr><td colspan='4' class='normal'>" + goupname + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                // Examination matches doctor findings by Patientid rather than Recptid, with
                // status 0, in id order. Its output follows the same last-entry rule as Vitals.
                if (ds3.Tables[0].Rows[icheck]["Head"].ToString() == "Examination")
                {
                    DataSet ds1 = new DataSet();
                    dataquery = "select t1.Doctorfind as 'Doctorfind' from tblopddoctorfindingdetails t inner join tbldoctorfind t1 on (t.doctorfindid=t1.id)  where t.Patientid=@docid and t.status=0 and t.date=@dated and t.FinancialYear=@session  order by t.id asc";
                    if (connection.State == System.Data.ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    command = new SqlCommand(dataquery, connection);
                    command.Parameters.AddWithValue("@docid", docid);
                    command.Parameters.AddWithValue("@dated", dateofresult12);
                    command.Parameters.AddWithValue("@session", activesession);
                    SqlDataAdapter sda1 = new SqlDataAdapter(command);
                    sda1.Fill(ds1);

                    if (ds1 != null && ds1.Tables[0].Rows.Count > 0)
                    {
                        string goupname = "";
                        for (int jj = 0; jj < ds1.Tables[0].Rows.Count; jj++)
                        {
                            string newtestname = WebUtility.HtmlEncode(ds1.Tables[0].Rows[jj]["Doctorfind"].ToString());

                            if (jj == 0)
                            {
                                goupname += newtestname;
                            }
                            else
                            {
                                goupname = goupname + " - " + newtestname;
                            }

                            if (jj == ds1.Tables[0].Rows.Count - 1)
                            {
                                if (newtestname != "")
                                {
                                    template = template + " <tr><td colspan='4' class='normal1'>" + headername + "</td></tr>";
                                    template = template + " <tr><td colspan='4' class='normal'>" + goupname + "</td></tr> ";
                                }
                            }
                        }
                    }
                }

                // Final Advice lists distinct operation names from the advice table for this
                // patient and visit date, with no financial-year filter.
                if (ds3.Tables[0].Rows[icheck]["Head"].ToString() == "Final Advice")
                {
                    DataSet ds6 = new DataSet();
                    dataquery = "select distinct t1.operationname as'advicename' from aatbladviceforpatient t inner join tbloperationname t1 on(t.advicename=t1.id) where t.patientid=@docid and t.Date1=@dated ";
                    if (connection.State == System.Data.ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    command = new SqlCommand(dataquery, connection);
                    command.Parameters.AddWithValue("@docid", docid);
                    command.Parameters.AddWithValue("@dated", dateofresult12);
                    SqlDataAdapter sda6 = new SqlDataAdapter(command);
                    sda6.Fill(ds6);

                    if (ds6 != null && ds6.Tables[0].Rows.Count > 0)
                    {
                        for (int icheck2 = 0; icheck2 < ds6.Tables[0].Rows.Count; icheck2++)
                        {
                            string newtestname = WebUtility.HtmlEncode(ds6.Tables[0].Rows[icheck2]["advicename"].ToString());

                            if (newtestname != "")
                            {
                                // The first advice goes under the heading in the normal style.
                                // Each later advice gets its own three-column row wrapped in a
                                // font tag.
                                if (icheck2 == 0)
                                {
                                    template = template + " <tr><td colspan='4' class='normal1'>" + headername + "</td></tr>";
                                    template = template + " <tr><td colspan='4' class='normal'>" + newtestname + "</td></tr> ";
                                }
                                else
                                {
                                    template = template + " <tr><td colspan='3'><font face='Times New Roman' size='10'>" + newtestname + "</font></td></tr> ";
                                }
                            }
                        }
                    }
                }

                // The Medication query filters by id and financial year but not by visit date, so
                // every medicine row for the id in that year is listed, in recmedicineopdsid
                // order.
                if (ds3.Tables[0].Rows[icheck]["Head"].ToString() == "Medication")
                {
                    DataSet ds2 = new DataSet();

                    // Nooftimes is the dosage label and fills the Dosage column. When the dosage
                    // is 'None', Feature_name comes back empty and the Way of Use cell is blank.
                    // 'No of Days' carries field3 and fills the Duration column.
                    dataquery = "select t1.id, t1.Medicinename as 'Medicinename',t3.Dosage as 'Nooftimes',(case when t3.Dosage='None' then t.Morning else (Concat('(',t3.Dosage,') ',(case when t.Morning ='0' then '' else concat('M','-',t3.noofdosage,', ')end ),(case when t.Afternoon ='0' then '' else concat('A','-',t3.Status1,', ')end ),(case when t.Evening ='0' then '' else concat('E','-',t3.Status2,', ')end ),(case when t.Night ='0' then '' else concat('N','-',t3.Status3,', ')end )) )end )as 'mm',(case when t3.Dosage='None' then '' else t2.Feature_name end) as 'Feature_name',(case when t.field3='Regular' then'Regular' else t.field3 end) as 'No of Days',t2.Status5,t.Status3,t.Status7,t.Status6 from tblreceptionmedicineopddetails t inner join medicinemaster t1 on (t.medicineid=t1.id) inner join medicinefeature_master t2 on (t.wayofuse=t2.Feature_Id) inner join tbldosage t3  on(t.Disageid=t3.Id ) where t.Recptid=@docid and t.FinancialYear=@session order by t.recmedicineopdsid asc";
                    if (connection.State == System.Data.ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    command = new SqlCommand(dataquery, connection);
                    command.Parameters.AddWithValue("@docid", docid);
                    command.Parameters.AddWithValue("@session", activesession);
                    SqlDataAdapter sda2 = new SqlDataAdapter(command);
                    sda2.Fill(ds2);

                    if (ds2 != null && ds2.Tables[0].Rows.Count > 0)
                    {
                        // Records that Medication produced rows; the wrapper close near the end
                        // depends on this flag.
                        dataofresult = "1";

                        string username = "";
                        // j numbers only the rows that have a medicine name. For example, names
                        // 'X', '' and 'Y' print as '1) X' and '2) Y'.
                        int j = 0;

                        for (int i = 0; i < ds2.Tables[0].Rows.Count; i++)
                        {
                            string tempname = "";
                            string Qty = "";
                            string days = "";
                            string mom = "";
                            mom = WebUtility.HtmlEncode(ds2.Tables[0].Rows[i]["Medicinename"].ToString());

                            string FrequencyName = "";
                            string fdjm = "";
                            fdjm = "Dosage";
                            FrequencyName = WebUtility.HtmlEncode(ds2.Tables[0].Rows[i]["Nooftimes"].ToString());
                            string FrequencySNo = "";
                            string sdsd = "";
                            sdsd = "Duration";
                            FrequencySNo = WebUtility.HtmlEncode(ds2.Tables[0].Rows[i]["No of Days"].ToString());
                            string datetime = "";
                            string sddg = "";
                            sddg = "Qty";
                            datetime = ds2.Tables[0].Rows[i]["Status3"].ToString();
                            string lat = "";
                            string sdfdsd = "";
                            sdfdsd = "Way of Use";
                            lat = WebUtility.HtmlEncode(ds2.Tables[0].Rows[i]["Feature_name"].ToString().Replace("'", "''"));
                            string desease = "";

                            try
                            {
                                desease = ds2.Tables[0].Rows[i]["Status5"].ToString();
                            }
                            catch { }

                            string medicineStatus = "1";

                            try
                            {
                                medicineStatus = ds2.Tables[0].Rows[i]["Status6"].ToString();
                                if (medicineStatus == "")
                                {
                                    medicineStatus = "1";
                                }
                            }
                            catch
                            {
                            }

                            string outut = "";
                            username = "Sample User";
                            // Rows with an empty medicine name are skipped entirely and do not
                            // advance j.
                            if (mom != "")
                            {
                                try
                                {
                                    // Row 0 also writes the Rx title, the rules and the column
                                    // headings (Medicine, Dosage, Way of Use, Duration). Together
                                    // these open a nested table that is closed after the loop.
                                    if (i == 0)
                                    {
                                        j++;

                                        template = template + "<tr>";
                                        template = template + "<td colspan='5'><table style='width:100%; ' border='0' ><tbody><tr><td style='width:50%' colspan='4' class='normal1'>Rx</td></tr>";
                                        template = template + "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                                        template = template + "<tr><td style='width:60%' class='normal1' colspan='2'>Medicine</td><td style='width:5%' class='normal1'>" + fdjm + "</td><td style='width:20%' class='normal1'>" + sdfdsd + "</td><td style='width:10%' class='normal1'>" + sdsd + "</td></tr>";
                                        template = template + "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";


                                        template = template + "<tr><td style='width:60%' class='normal' colspan='2'>" + j + ") " + mom + "</td><td style='width:5%' class='normal'>" + FrequencyName + "</td><td style='width:20%' class='normal'>" + lat + "</td><td style='width:10%' class='normal'>" + FrequencySNo + "</td></tr>";
                                    }
                                    else
                                    {
                                        j++;
                                        template = template + "<tr><td style='width:60%' class='normal' colspan='2'>" + j + ") " + mom + "</td><td style='width:5%' class='normal'>" + FrequencyName + "</td><td style='width:20%' class='normal'>" + lat + "</td><td  style='width:10%' class='normal'>" + FrequencySNo + "</td></tr>";
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }

                    // The nested Rx table is closed whenever the query returned rows. The divider
                    // row that follows is added even when the query returned none.
                    if (ds2 != null && ds2.Tables[0].Rows.Count > 0)
                    {
                        template += " </tbody></table> </td></tr>";
                    }
                    template += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                }

                // For Investigation, the heading row is written before either query runs, so it
                // appears even when neither lab tests nor radiology are found.
                if (ds3.Tables[0].Rows[icheck]["Head"].ToString() == "Investigation")
                {
                    template = template + " <tr><td colspan='3'><font face='Times New Roman' size='10'><b>" + headername + "</b></font></td></tr>";
                    DataSet ds2 = new DataSet();
                    // Each distinct test is shown as its Status6 value, a dash and its test name.
                    // The results are joined with ' - ' into one row with no heading of its own.
                    dataquery = "select distinct concat(t3.Status6,'-',t3.Test_name)  as 'FeatureName',t4.Groupname from tblreceptiontestopddetails t inner join test_master t3 on (t.testid=t3.Test_Id) inner join tblgroup t4 on(t3.groupid=t4.Id) where t.Recptid=@docid and t.Stautus=0 and t.Date=@dated and t.FinancialYear=@session";
                    if (connection.State == System.Data.ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    command = new SqlCommand(dataquery, connection);
                    command.Parameters.AddWithValue("@docid", docid);
                    command.Parameters.AddWithValue("@dated", dateofresult12);
                    command.Parameters.AddWithValue("@session", activesession);
                    SqlDataAdapter sda2 = new SqlDataAdapter(command);
                    sda2.Fill(ds2);

                    if (ds2 != null && ds2.Tables[0].Rows.Count > 0)
                    {
                        string goupname = "";
                        for (int icheck2 = 0; icheck2 < ds2.Tables[0].Rows.Count; icheck2++)
                        {
                            string newtestname = WebUtility.HtmlEncode(ds2.Tables[0].Rows[icheck2]["FeatureName"].ToString());
                            string newtestdep = ds2.Tables[0].Rows[icheck2]["Groupname"].ToString();

                            if (icheck2 == 0)
                            {
                                goupname += newtestname;
                            }
                            else
                            {
                                goupname = goupname + " - " + newtestname;
                            }

                            if (icheck2 == ds2.Tables[0].Rows.Count - 1)
                            {
                                if (goupname != "")
                                {
                                    if (icheck2 == 0)
                                    {
                                        template = template + " <tr><td colspan='4' class='normal'>" + goupname + "</td></tr> ";
                                    }
                                    else
                                    {
                                        template = template + " <tr><td colspan='4' class='normal'>" + goupname + "</td></tr> ";
                                    }
                                }
                            }
                        }
                    }

                    DataSet ds3i = new DataSet();
                    // Radiology requests for the same id, date and year follow as a second joined
                    // row. The inner join to tblradiologytypemaster drops any request whose master
                    // has no matching type row.
                    dataquery = "select distinct (t1.Radiology)  as 'Radiology' from tblopdrediologytable t inner join tblradiologymaster t1 on (t.RadilogyMasterid=t1.Id) inner join tblradiologytypemaster t2 on(t1.Status1=t2.id )  where t.Patientid=@docid and t.Date=@dated and t.FinancialYear=@session";
                    if (connection.State == System.Data.ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    command = new SqlCommand(dataquery, connection);
                    command.Parameters.AddWithValue("@docid", docid);
                    command.Parameters.AddWithValue("@dated", dateofresult12);
                    command.Parameters.AddWithValue("@session", activesession);
                    SqlDataAdapter sda3i = new SqlDataAdapter(command);
                    sda3i.Fill(ds3i);

                    if (ds3i != null && ds3i.Tables[0].Rows.Count > 0)
                    {
                        string goupname = "";
                        for (int icheck2 = 0; icheck2 < ds3i.Tables[0].Rows.Count; icheck2++)
                        {
                            string newtestname = WebUtility.HtmlEncode(ds3i.Tables[0].Rows[icheck2]["Radiology"].ToString());

                            if (icheck2 == 0)
                            {
                                goupname += newtestname;
                            }
                            else
                            {
                                goupname = goupname + " - " + newtestname;
                            }

                            if (icheck2 == ds3i.Tables[0].Rows.Count - 1)
                            {
                                if (goupname != "")
                                {
                                    if (icheck2 == 0)
                                    {
                                        template = template + " <tr><td colspan='4' class='normal'>" + goupname + "</td></tr> ";
                                    }
                                    else
                                    {
                                        template = template + " <tr><td colspan='4' class='normal'>" + goupname + "</td></tr> ";
                                    }
                                }
                            }
                        }
                    }
                }

                // Preventive Strategies reads distinct findings from the food-findings table
                // joined to medicinelimit_master, filtered by id and visit date only.
                if (ds3.Tables[0].Rows[icheck]["Head"].ToString() == "Preventive Strategies")
                {
                    DataSet ds1 = new DataSet();
                    dataquery = "select distinct (t1.Doctorfind) as 'Doctorfind',t1.Font from tblopddoctorfindingdetailsfood t inner join medicinelimit_master t1 on (t.doctorfindid=t1.id) where t.Patientid=@docid and t.date=@dated";
                    if (connection.State == System.Data.ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    command = new SqlCommand(dataquery, connection);
                    command.Parameters.AddWithValue("@docid", docid);
                    command.Parameters.AddWithValue("@dated", dateofresult12);
                    SqlDataAdapter sda1 = new SqlDataAdapter(command);
                    sda1.Fill(ds1);

                    if (ds1 != null && ds1.Tables[0].Rows.Count > 0)
                    {
                        string goupname = "";
                        for (int jj = 0; jj < ds1.Tables[0].Rows.Count; jj++)
                        {
                            string newtestname = WebUtility.HtmlEncode(ds1.Tables[0].Rows[jj]["Doctorfind"].ToString().Replace("'", "''"));
                            string somesize = "";

                            try
                            {
                                somesize = ds1.Tables[0].Rows[jj]["Font"].ToString();
                            }
                            catch
                            {
                            }

                            if (jj == 0)
                            {
                                goupname += newtestname;
                            }
                            else
                            {
                                goupname = goupname + " - " + newtestname;
                            }

                            if (jj == ds1.Tables[0].Rows.Count - 1)
                            {
                                if (goupname != "")
                                {
                                    template = template + " <tr><td colspan='4' class='normal1'>" + headername + "</td></tr>";
                                    template = template + " <tr><td colspan='4' class='normal'>" + goupname + "</td></tr> ";
                                }
                            }
                        }
                    }
                }

                // Vaccination keeps only entries with Status2 '1'. Each one is shown as the
                // vaccine name, ' - ' and its Status7 date in d-M-yyyy form, and the entries are
                // joined with ' - '.
                if (ds3.Tables[0].Rows[icheck]["Head"].ToString() == "Vaccination")
                {
                    DataSet ds5 = new DataSet();
                    dataquery = "select distinct concat( t1.vaccination,' - ',Format(t.Status7,'d-M-yyyy')) as 'Doctorfind','' as 'Font',t.Status2 from tblopddoctorfindingdetailsfoodvaccination t inner join tblvaccinationmaster t1 on (t.doctorfindid=t1.Id)  where t.Patientid=@docid and t.date=@dated and t.Status2='1'";
                    if (connection.State == System.Data.ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    command = new SqlCommand(dataquery, connection);
                    command.Parameters.AddWithValue("@docid", docid);
                    command.Parameters.AddWithValue("@dated", dateofresult12);
                    SqlDataAdapter sda5 = new SqlDataAdapter(command);
                    sda5.Fill(ds5);

                    if (ds5 != null && ds5.Tables[0].Rows.Count > 0)
                    {
                        string goupname = "";
                        for (int jj = 0; jj < ds5.Tables[0].Rows.Count; jj++)
                        {
                            // The per-row try means an exception in one row only skips that row's
                            // contribution and does not end the section.
                            try
                            {
                                string newtestname = WebUtility.HtmlEncode(ds5.Tables[0].Rows[jj]["Doctorfind"].ToString());
                                string somesize = "";

                                try
                                {
                                    somesize = ds5.Tables[0].Rows[jj]["Font"].ToString();
                                }
                                catch
                                {
                                }


                                string vdate = "";

                                try
                                {
                                    vdate = ds5.Tables[0].Rows[jj]["Status7"].ToString();
                                }
                                catch
                                {
                                }

                                string Status2 = "0";

                                try
                                {
                                    Status2 = ds5.Tables[0].Rows[jj]["Status2"].ToString();
                                    if (Status2 == "")
                                    {
                                        Status2 = "0";
                                    }
                                }
                                catch
                                {
                                }

                                if (jj == 0)
                                {
                                    goupname += newtestname;
                                }
                                else
                                {
                                    goupname = goupname + " - " + newtestname;
                                }

                                if (jj == ds5.Tables[0].Rows.Count - 1)
                                {
                                    if (goupname != "")
                                    {
                                        template = template + " <tr><td colspan='4'  class='normal1'>" + headername + "</td></tr>";
                                        template = template + " <tr><td colspan='4' class='normal'>" + goupname + "</td></tr> ";
                                    }
                                }
                            }
                            catch { }
                        }
                    }
                }
            }

            // The next appointment comes from the first row of zzzzzzzzzsendopdsms for the id. It
            // is shown as the date in d-M-yyyy form, a dash and the weekday name; any failure
            // leaves the line out.
            try
            {
                DataSet ds4 = new DataSet();
                dataquery = "select concat(Format(date1,'d-M-yyyy'),' - ',Format(date1,'dddd')) as 'DAtes', Format(date1,'yyyy-M-d') as 'Dates1' from zzzzzzzzzsendopdsms where patientid=@docid";
                if (connection.State == System.Data.ConnectionState.Closed)
                {
                    connection.Open();
                }
                command = new SqlCommand(dataquery, connection);
                command.Parameters.AddWithValue("@docid", docid);
                SqlDataAdapter sda4 = new SqlDataAdapter(command);
                sda4.Fill(ds4);

                if (ds4 != null && ds4.Tables[0].Rows.Count > 0)
                {
                    string fdj = "Next Appointment Date : " + WebUtility.HtmlEncode(ds4.Tables[0].Rows[0]["DAtes"].ToString());
                    template = template + " <tr><td colspan='3' class='normal1'>" + fdj + "</td></tr>";
                }
            }
            catch
            {
            }

            try
            {
                // Refer To reuses the OPD row loaded at the start. Its Patientname is printed
                // unless it is exactly 'Self', 'SELF', '.' or empty; because the comparison is
                // case-sensitive, other spellings such as 'self' still print.
                if (newds3 != null && newds3.Tables[0].Rows.Count > 0)
                {
                    if (newds3.Tables[0].Rows[0]["Patientname"].ToString() != "Self" && newds3.Tables[0].Rows[0]["Patientname"].ToString() != "." && newds3.Tables[0].Rows[0]["Patientname"].ToString() != "" && newds3.Tables[0].Rows[0]["Patientname"].ToString() != "SELF")
                    {
                        string fdj = "Refer To    " + WebUtility.HtmlEncode(newds3.Tables[0].Rows[0]["Patientname"].ToString());
                        template = template + " <tr><td colspan='3' class='normal1'>" + fdj + "</td></tr>";
                    }
                }
            }
            catch
            {
            }


            // The wrapper opened for the first section is closed here only when purp is set and
            // Medication also produced rows.
            if (dataofresult == "1" && purp == "1")
            {
                template = template + "</tbody></table></td></tr>";
            }

            // The signature block prints the doctor name in the bold style, then the qualification
            // and the registration number, right-aligned in the widest column.
            template+="  <tr> <td colspan='3'><table style='width:100%;' border='0'><tbody> ";
            template = template + "<tr> <td style='text-align:right; ' colspan='3'><b>&nbsp;</b></td></tr>";
            template = template + "<tr> <td style='text-align:right; width:80%'  class='normal1'>" + drname + "</td><td width:10%>&nbsp;</td><td width:10%></td></tr><tr> <td style='text-align:right; width:80%' class='normal'>" + dredu + "</td><td width:10%>&nbsp;</td><td width:10%>&nbsp;</td></tr><tr> <td style='text-align:right; width:80%' class='normal'>" + drreg + "</td><td width:10%>&nbsp;</td><td width:10%>&nbsp;</td></tr> </tbody> </table></td></tr>";

            // The second image is also a file path under the web root. It is centered below the
            // signature at 150 by 150 pixels.
            string logoPath2 = _webHostEnvironment.WebRootPath;
            string imagePath2 = Path.Combine(logoPath2, "newlogo", "Barcode.jpg");


            template = template + "  <tr> <td colspan='3'> <table style='width:100%;' border='0'><tbody> <tr> <td> <div align='center'>  <img src='" + imagePath2 + "'  alt='Paris' width='150px' height='150px' /></div> </td> </tr> </tbody></table></td></tr>";
            // Closes the thead, outer table, divs, form and document opened at the top of the
            // template.
            template += " </thead></table>  </div></div>    </div>    </form></body></html>";

            // The output path is under wwwroot/pdfipd with a fixed file name, so every call passes
            // the same path to the converter.
            string outputPdfPath = Path.Combine(Directory.GetCurrentDirectory(), @"wwwroot", "pdfipd", "IPDPrescription.pdf");
            // GeneratePdf receives the finished HTML, the file name and the path. Its result
            // supplies both the raw bytes and a Base64 string.
            var pdfResults = HtmltoPDF.ValnelorPDF.GeneratePdf(template, "IPDPrescription.pdf", outputPdfPath);

            // The Base64 text is kept on the controller in pdfbyteforsavetimepdf, alongside the
            // bytes returned to the caller.
            pdfbyteforsavetimepdf = pdfResults.Base64;

            // Returns the bytes with the application/pdf content type and IPDPrescription.pdf as
            // the download name.
            return File(pdfResults.Bytes, "application/pdf", "IPDPrescription.pdf");
        }
    }
}
