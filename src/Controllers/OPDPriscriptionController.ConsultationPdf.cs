/*
 * Builds an outpatient consultation sheet as one HTML string and returns it as a PDF file. The
 * action first reads the patient header, the treating doctor and a follow-up row for the given id.
 * It then reads a configurable list of section headings. For each heading it recognises, it runs
 * that section's query and appends rows to the markup. All queries share one connection, opened on
 * first use and disposed when the action returns. The finished markup goes to
 * HtmltoPDF.ValnelorPDF.GeneratePdf; the result's Base64 text is stored in
 * OPDconsultpdfbyteforsavetimepdf and its bytes are sent as the response.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using System.Data;
using System.Net;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
    public partial class OPDPriscriptionController : Controller
    {
        public IActionResult OPDconsultantsavetime(string data1)
        {
            // A null data1 throws here, before any database work is attempted.
            string rid = data1.ToString();
            string selectQuery = "";
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection con = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand();
            // Header fields start as empty strings. Any value the first query fails to supply
            // therefore prints as a blank cell rather than stopping the page.
            string patid = "";
            string pname = "";
            string age = "";
            string dated = "";
            string phno = "";
            string address = "";
            string abha = "";
            string abhaAddr = "";

            // Stays empty when the query below throws, because the catch swallows the error and
            // the page is still built.
            DataSet ds = new DataSet();
            string dob = "";
            try
            {
                // Reads the patient header from the detail row joined to its parent reception row.
                // Columns are aliased to the names read below: the sex column arrives as 'age' and
                // is printed under the Gender label. Both dates come back as dd-MM-yyyy text
                // produced by SQL Server FORMAT.
                selectQuery = "select t.abhaaddress as 'voteridcard',t.abhanumber as 'pancard',t1.[20newrecord5] as 'goudno',FORMAT(t1.checkdate,'dd-MM-yyyy') as 'DOB',FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',t1.Patientname,t1.phno,t1.address,t1.sex as 'age' from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@rid";
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                cmd = new SqlCommand(selectQuery, con);
                cmd.Parameters.AddWithValue("@rid", rid);
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                da.Fill(ds);
                // Only the first returned row is used. If nothing matches, every header field
                // stays empty. Any exception in this block, including a failed Open, is swallowed
                // by the outer catch.
                if (ds != null && ds.Tables[0].Rows.Count != 0)
                {
                    // Each value is HTML-encoded before it is concatenated into markup. A name
                    // containing characters such as < or & then shows as text instead of changing
                    // the page structure.
                    abha = WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["pancard"].ToString());
                    abhaAddr = WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["voteridcard"].ToString());
                    patid = WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["goudno"].ToString());
                    pname = WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["Patientname"].ToString());
                    dated = ds.Tables[0].Rows[0]["dated"].ToString();
                    phno = WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["phno"].ToString());
                    age = WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["age"].ToString());
                    address = WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["address"].ToString());
                    // The birth date has its own try, so a failure reading it leaves only that
                    // field blank while the fields read above keep their values.
                    try
                    {
                        dob = WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["DOB"].ToString());
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            // Default visit date: today's date at midnight in yyyy-MM-dd form. Most section
            // queries use it as the @date filter unless the follow-up row read below replaces it.
            string date = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string doctorname1 = "";
            string degree = "";
            string regno = "";
            DataSet ds11 = new DataSet();
            try
            {
                // Finds the treating doctor by joining the visit's treatment row to the staff
                // table on doctorid. The name, qualification and registration number fill the
                // practitioner line and the closing signature block.
                selectQuery = "select t1.Name,t1.Eduquali,t1.Registrationno from tblreceptiontreatmentdetails t inner join tblteacherreg t1 on (t.doctorid=t1.RegNO) where t.Recptid=@rid";
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                cmd = new SqlCommand(selectQuery, con);
                cmd.Parameters.AddWithValue("@rid", rid);
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                da.Fill(ds11);
                // As with the patient header, only the first row counts, and any failure leaves
                // the three doctor fields empty.
                if (ds11 != null && ds11.Tables[0].Rows.Count != 0)
                {
                    doctorname1 = WebUtility.HtmlEncode(ds11.Tables[0].Rows[0]["Name"].ToString());
                    degree = WebUtility.HtmlEncode(ds11.Tables[0].Rows[0]["Eduquali"].ToString());
                    regno = WebUtility.HtmlEncode(ds11.Tables[0].Rows[0]["Registrationno"].ToString());
                }
            }
            catch
            {
            }
            string mDate = "";
            string mTime = "";
            DataSet ds1 = new DataSet();
            // Reads the follow-up row for this id. Unlike the two queries above, this one has no
            // try/catch, so a database error here ends the action with an exception.
            selectQuery = "select Patientname,Status1,Format(Currenttime,'yyyy-MM-dd') as 'dateddd',status5,status6 from tblopdtable where Patientid=@rid";
            if (con.State == System.Data.ConnectionState.Closed)
            {
                con.Open();
            }
            cmd = new SqlCommand(selectQuery, con);
            cmd.Parameters.AddWithValue("@rid", rid);
            SqlDataAdapter da1 = new SqlDataAdapter(cmd);
            da1.Fill(ds1);
            // When a row exists, its dateddd value (already yyyy-MM-dd, like the default) replaces
            // today's date for every later @date filter. Its status5 and status6 values become the
            // next appointment date and time. The same ds1 is read again near the end for the
            // referral line.
            if (ds1 != null && ds1.Tables[0].Rows.Count != 0)
            {
                date = ds1.Tables[0].Rows[0]["dateddd"].ToString();
                mDate = WebUtility.HtmlEncode(ds1.Tables[0].Rows[0]["status5"].ToString());
                mTime = WebUtility.HtmlEncode(ds1.Tables[0].Rows[0]["status6"].ToString());
            }

            // The document is one string grown by concatenation. Its layout is an outer table
            // whose single thead holds every block as nested tables, so open and close tags must
            // stay balanced across the steps below.
            string html ="";
            
            html = html + "<html xmlns='http://www.w3.org/1999/xhtml'><head id='Head1' runat='server'>    <title>Untitled Page</title>";
            html = html + "<link rel='stylesheet' href='Stylesheets/bootstrap.min.css'></link>";
            html = html + "<style type='text/css'> .normal   { font-variant: normal;  font-family:Arial; font-size: 12px; font-weight: normal; } .normal1 { font-variant: normal; font-family:Arial;  font-size: 15px; font-weight: bold;                } </style>";
            html = html + "</head>";
            html = html + "<body> <form id='form1' runat='server'>    <div>        <div class='container-fluid'>";
            html = html + "<div class='bluediv'>";
            html = html + "<table style='width:100%; margin-left: 3%'> <thead>";
            html = html + "<tr> <td id='commp'> <table id='print_heading'>";
            html = html + "<tbody> <tr> <td width='25%' id='COmpany1'>";
            
            // The logo path is built from the server's web root on disk, so the img src is an
            // absolute file path rather than a URL.
            string webroot = _webHostEnvironment.WebRootPath;
            string add = Path.Combine(webroot, "mainimage1", "logoc.png");

            // Fixed at 120 by 120 pixels regardless of the image's own size.
            html = html + "<img src='" + add + "' style='width:120px;height:120px;margin-top:10px;'></img>";

            html = html + "</td>";
            html = html + "<td colspan='2' id='COmpany2'>";

            html = html + "<table> <tbody> <tr id='company_name'> <td><font face='Arial' size='5'>&nbsp;</font></td> </tr>";
            html = html + "<tr><td colspan='2'>&nbsp;</td></tr>";
            html = html + "<tr><td> &nbsp; </td></tr>";
            html = html + "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
            html = html + "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
            html = html + "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
            html = html + " </tbody> </table>";


            html = html + "</td></tr> <tr><td colspan='3' style='text-align:right;padding:3px;'></td></tr> </tbody></table></td></tr>";
            // Patient block: label/value pairs in four columns at 16, 40, 18 and 28 percent
            // widths. Then come ABHA, facility and practitioner rows, ending with a full-width
            // rule.
            html = html + " <tr><td colspan='3'><table style='width:100%;' border='0'><tbody><tr><td style='text-align:center;padding:6px;' colspan='4' ><span> OPConsultation </span></td></tr> <tr> <td style='width:16%' class='normal1'>UHID:</td><td style='text-align:left; width:40%'  class='normal'>" + patid + "</td> <td style='width:18%'  class='normal1'>Gender:</td><td style='text-align:left; width:28%' class='normal'> " + age + "</td></tr><tr> <td style='width:16%' class='normal1'>Patient Name:</td><td style='text-align:left; width:40%' class='normal'>" + pname + "</td><td style='width:18%' class='normal1'>Contact No:</td><td style='text-align:left; width:28%' class='normal'> " + phno + "</td></tr><tr> <td style='width:16%' class='normal1'>Address:</td><td style='text-align:left; width:40%' class='normal'>" + address + "</td><td style='width:18%' class='normal1'>BirthDate:</td><td style='text-align:left; width:28%' class='normal'> " + dob + "</td></tr>";
            html = html + "<tr> <td style='width:16%' class='normal1'>ABHA No.:</td><td style='text-align:left; width:40%' class='normal'>" + abha + "</td><td style='width:18%' class='normal1'>ABHA Address:</td><td style='text-align:left; width:28%' class='normal'> " + abhaAddr + "</td></tr>";
            html = html + "<tr> <td style='width:16%' class='normal1' colspan='4'>Organization Details:</td></tr>";
            // The facility name comes from Global.company, not from any query in this method.
            html = html + "<tr> <td style='text-align:left; width:40%' class='normal' colspan='4'>Facility : " + Global.company + "</td></tr>";
            html = html + "<tr> <td style='width:16%' class='normal1' colspan='4'>Practitioner Details:</td></tr>";
            html = html + "<tr> <td style='text-align:left; width:40%' class='normal' colspan='4'>Dr. " + doctorname1 + "</td></tr>";
            html = html + "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr> </tbody></table></td></tr>";

            // If the fill below throws, the catch leaves ds2 with no table, and the Tables[0]
            // access in the section loop then throws.
            DataSet ds2 = new DataSet();
            try
            {
                // Section list: each row with status '0' names one part of the sheet in HEAD and
                // gives its printed heading in Status3. Ordering by status1 decides the order in
                // which sections appear.
                selectQuery = "select HEAD,Status3 from a100opdpriscriptionopddetails where status='0' order by status1 asc";

                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }

                cmd = new SqlCommand(selectQuery, con);
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                da.Fill(ds2);
            }
            catch
            {
            }
            // con1 records that the wrapper table for the sections has been opened. That way it is
            // opened once, before the first section row, and closed once after the loop.
            string con1 = "";
            string con2 = "";
            // Walks the section rows in order and compares each HEAD value to a fixed set of
            // names. A HEAD matching none of them adds nothing. A name listed twice runs its
            // section twice.
            for (int l = 0; l < ds2.Tables[0].Rows.Count; l++)
            {
                // Opens the wrapper only on the first pass; an empty section list leaves no
                // wrapper to close.
                if (con1 == "")
                {
                    html = html + "<tr> <td colspan='3'> <table style='width:100%;' border='0'><tbody>";
                    con1 = "1";
                }
                string colval = "";
                // colval holds the heading text printed above a section. If Status3 cannot be
                // read, the heading stays empty.
                try
                {
                    colval = ds2.Tables[0].Rows[l]["Status3"].ToString();
                }
                catch { }
                // Chief complaints: symptom names recorded for this id on the visit date and in
                // the active financial year, in entry order.
                if (ds2.Tables[0].Rows[l]["Head"].ToString() == "Chief Complaints")
                {
                    DataSet ds3 = new DataSet();
                    selectQuery = "select t1.Symptiomname as 'Symptiomname' from tblreceptiondetails t inner join tblsymptionmaster t1 on (t.Symptomsid=t1.id)  where t.Recptid=@rid and t.Stautus=0 and t.date=@date and t.FinancialYear=@session order by t.recdetailsid asc";
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(selectQuery, con);
                    cmd.Parameters.AddWithValue("@rid", rid);
                    cmd.Parameters.AddWithValue("@date", date);
                    // Global.Activesession is turned into text by concatenating an empty string
                    // before it is bound as @session. The same binding is used in every section
                    // that filters on financial year.
                    cmd.Parameters.AddWithValue("@session", Global.Activesession + "");
                    SqlDataAdapter da3 = new SqlDataAdapter(cmd);
                    da3.Fill(ds3);
                    if (ds3 != null && ds3.Tables[0].Rows.Count != 0)
                    {
                        string cc = "";
                        // Joins all rows with ' - ', so rows Fever, Cough and Cold give 'Fever -
                        // Cough - Cold'. The heading and the joined line are written once, when
                        // the last row is reached, and only if the joined text is non-empty. The
                        // history, allergy, examination, investigation, preventive and vaccination
                        // sections repeat this pattern.
                        for (int i = 0; i < ds3.Tables[0].Rows.Count; i++)
                        {

                            String val = WebUtility.HtmlEncode(ds3.Tables[0].Rows[i]["Symptiomname"].ToString());
                            if (i == 0)
                            {
                                cc += val;
                            }
                            else
                            {
                                cc = cc + " - " + val;
                            }
                            // Writing on the last index means a section with rows always gives
                            // exactly one heading and one line, however many rows match.
                            if (i == ds3.Tables[0].Rows.Count - 1)
                            {

                                if (cc != "")
                                {
                                    html = html + " <tr><td colspan='4'  class='normal1'>" + colval + "</td></tr>";
                                    html = html + " <tr><td colspan='4' class='normal'>" + cc + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                // Past history: diagnosis names from the significant-history tables. Rows are
                // filtered on the master row's status rather than the detail row's, then joined
                // into one line like the complaints.
                if (ds2.Tables[0].Rows[l]["Head"].ToString() == "Past History")
                {
                    DataSet ds31 = new DataSet();
                    selectQuery = "select t2.dignosis as 'Symptiomname' from tblSignificantHistoryprocessdetailsd t join tblSignificantHistory t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@rid and t2.status='0'  and t.date=@date and t.FinancialYear=@session order by t.recprovisionalsid asc";
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(selectQuery, con);
                    cmd.Parameters.AddWithValue("@rid", rid);
                    cmd.Parameters.AddWithValue("@date", date);
                    cmd.Parameters.AddWithValue("@session", Global.Activesession + "");
                    SqlDataAdapter da31 = new SqlDataAdapter(cmd);
                    da31.Fill(ds31);
                    if (ds31 != null && ds31.Tables[0].Rows.Count != 0)
                    {

                        string cc = "";
                        for (int i = 0; i < ds31.Tables[0].Rows.Count; i++)
                        {

                            String val = WebUtility.HtmlEncode(ds31.Tables[0].Rows[i]["Symptiomname"].ToString());
                            if (i == 0)
                            {
                                cc += val;
                            }
                            else
                            {
                                cc = cc + " - " + val;
                            }
                            if (i == ds31.Tables[0].Rows.Count - 1)
                            {

                                if (cc != "")
                                {
                                    html = html + " <tr><td colspan='4' class='normal1'>" + colval + "</td></tr>";
                                    html = html + " <tr><td colspan='4' class='normal'>" + cc + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                // Allergies history: names from the hospitalization detail and master tables,
                // filtered on the detail row's status, then joined into one line.
                if (ds2.Tables[0].Rows[l]["Head"].ToString() == "Allergies History")
                {
                    DataSet ds32 = new DataSet();
                    selectQuery = "select t2.dignosis as 'Symptiomname' from tblHospitalizationprocessdetailsd t join tblHospitalization t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@rid  and t.Stautus=0 and t.date=@date and t.FinancialYear=@session order by t.recprovisionalsid asc";
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(selectQuery, con);
                    cmd.Parameters.AddWithValue("@rid", rid);
                    cmd.Parameters.AddWithValue("@date", date);
                    cmd.Parameters.AddWithValue("@session", Global.Activesession + "");
                    SqlDataAdapter da32 = new SqlDataAdapter(cmd);
                    da32.Fill(ds32);
                    if (ds32 != null && ds32.Tables[0].Rows.Count != 0)
                    {

                        string cc = "";
                        for (int i = 0; i < ds32.Tables[0].Rows.Count; i++)
                        {

                            String val = WebUtility.HtmlEncode(ds32.Tables[0].Rows[i]["Symptiomname"].ToString());
                            if (i == 0)
                            {
                                cc += val;
                            }
                            else
                            {
                                cc = cc + " - " + val;
                            }
                            if (i == ds32.Tables[0].Rows.Count - 1)
                            {

                                if (cc != "")
                                {
                                    html = html + " <tr><td colspan='4' class='normal1'>" + colval + "</td></tr>";
                                    html = html + " <tr><td colspan='4' class='normal'>" + cc + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                // Diagnosis: distinct names, each printed on its own line instead of being joined.
                if (ds2.Tables[0].Rows[l]["Head"].ToString() == "Diagnosis")
                {
                    DataSet ds31 = new DataSet();
                    selectQuery = "select distinct t1.dignosis from tblreceptionprovisiondiagnosisdetails t inner join tbldiagnosisprovisional t1 on (t.provisionaldiagnosisid=t1.id) where t.Recptid=@rid and t.Stautus=0 and t.date=@date and t.FinancialYear=@session";
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(selectQuery, con);
                    cmd.Parameters.AddWithValue("@rid", rid);
                    cmd.Parameters.AddWithValue("@date", date);
                    cmd.Parameters.AddWithValue("@session", Global.Activesession + "");
                    SqlDataAdapter da31 = new SqlDataAdapter(cmd);
                    da31.Fill(ds31);
                    if (ds31 != null && ds31.Tables[0].Rows.Count != 0)
                    {
                       
                        // distinct removes repeated names, so each diagnosis appears at most once
                        // even if it was recorded several times.
                        for (int i = 0; i < ds31.Tables[0].Rows.Count; i++)
                        {

                            String cc = WebUtility.HtmlEncode(ds31.Tables[0].Rows[i]["dignosis"].ToString());


                            // Empty names are skipped. The heading is tied to row 0, so if the
                            // first name is empty, the following names print with no heading. Rows
                            // A and B give the heading, then A, then B.
                            if (cc != "")
                            {
                                if(i==0)
                                {
                                    html = html + " <tr><td colspan='4' class='normal1'>" + colval + "</td></tr>";
                                    html = html + " <tr><td colspan='4' class='normal'>" + cc + "</td></tr> ";
                                }
                                else
                                {
                                    html = html + " <tr><td colspan='4' class='normal'>" + cc + "</td></tr> ";
                                }

                            }
                        }
                    }
                }
                // Vitals: checkup results whose category (Status7) is Vital Signs or Body
                // Measurement, ordered by checkup id, with Status6 printed as the unit. This
                // section prints category headings in place of colval.
                if (ds2.Tables[0].Rows[l]["Head"].ToString() == "Vitals")
                {
                    
                    DataSet ds31 = new DataSet();
                    selectQuery = "select  t1.Name as 'Name',t.Result as 'Result',t1.Status7,t1.Status6 from tblreceptioncheckupdetails t inner join tblcheckup t1 on (t.Checkupid=t1.Id) where t.Recptid=@rid and t.Stautus=0 and t.Date=@date and t.FinancialYear=@session AND (t1.Status7='Vital Signs' or t1.Status7='Body Measurement') ORDER BY t1.id asc";
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(selectQuery, con);
                    cmd.Parameters.AddWithValue("@rid", rid);
                    cmd.Parameters.AddWithValue("@date", date);
                    cmd.Parameters.AddWithValue("@session", Global.Activesession + "");
                    SqlDataAdapter da31 = new SqlDataAdapter(cmd);
                    da31.Fill(ds31);
                    if (ds31 != null && ds31.Tables[0].Rows.Count != 0)
                    {

                        string ss7 = "";
                        for (int i = 0; i < ds31.Tables[0].Rows.Count; i++)
                        {

                            String cc11 = WebUtility.HtmlEncode(ds31.Tables[0].Rows[i]["Name"].ToString());
                            String cc22 = WebUtility.HtmlEncode(ds31.Tables[0].Rows[i]["Result"].ToString());
                            String s7 = WebUtility.HtmlEncode(ds31.Tables[0].Rows[i]["Status7"].ToString());
                            String s6 = WebUtility.HtmlEncode(ds31.Tables[0].Rows[i]["Status6"].ToString());

                            // ss7 tracks the current category. The first row writes a header of
                            // category, Value and Unit, then its line. A same-category row adds
                            // one line. A change of category adds a rule and a new header. Rows
                            // are ordered by id, not by category, so alternating categories repeat
                            // headers: Vital Signs, Body Measurement, Vital Signs gives three
                            // headers.
                            if (ss7 == "")
                            {
                                ss7 = s7;
                                html = html + " <tr><td colspan='2' class='normal1'><b>" + s7 + "</b></td><td colspan='1' class='normal1'>Value</td><td colspan='1' class='normal1'>Unit</td></tr>";
                                html += "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                                html = html + " <tr><td colspan='2' class='normal'>" + cc11 + "</td><td colspan='1' class='normal'>" + cc22 + "</td><td colspan='1' class='normal'>" + s6 + "</td></tr> ";

                            }
                            else if (ss7 == s7)
                            {
                                html = html + " <tr><td colspan='2' class='normal'>" + cc11 + "</td><td colspan='1' class='normal'>" + cc22 + "</td><td colspan='1' class='normal'>" + s6 + "</td></tr> ";
                            }
                            else
                            {
                                // Switches the tracked category so the rows that follow are
                                // compared against the new one.
                                ss7 = s7;
                                html += "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                                html = html + " <tr><td colspan='2' class='normal1'><b>" + s7 + "</b></td><td colspan='1' class='normal1'>Value</td><td colspan='1' class='normal1'>Unit</td></tr>";
                                html += "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                                html = html + " <tr><td colspan='2' class='normal'>" + cc11 + "</td><td colspan='1' class='normal'>" + cc22 + "</td><td colspan='1' class='normal'>" + s6 + "</td></tr> ";

                            }
                        }
                    }
                    // The closing rule is added whenever a Vitals row exists in the section list,
                    // even when the query found no results.
                    html += "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                }
                // Examination: doctor findings for this id, matched on Patientid, in entry order
                // and joined with ' - '.
                if (ds2.Tables[0].Rows[l]["Head"].ToString() == "Examination")
                {
                    DataSet ds31 = new DataSet();
                    selectQuery = "select t1.Doctorfind as 'Doctorfind' from tblopddoctorfindingdetails t inner join tbldoctorfind t1 on (t.doctorfindid=t1.id)  where t.Patientid=@rid and t.status=0 and t.date=@date and t.FinancialYear=@session  order by t.id asc";
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(selectQuery, con);
                    cmd.Parameters.AddWithValue("@rid", rid);
                    cmd.Parameters.AddWithValue("@date", date);
                    cmd.Parameters.AddWithValue("@session", Global.Activesession + "");
                    SqlDataAdapter da31 = new SqlDataAdapter(cmd);
                    da31.Fill(ds31);
                    if (ds31 != null && ds31.Tables[0].Rows.Count != 0)
                    {

                        string cc = "";
                        for (int i = 0; i < ds31.Tables[0].Rows.Count; i++)
                        {

                            String val = WebUtility.HtmlEncode(ds31.Tables[0].Rows[i]["Doctorfind"].ToString());
                            if (i == 0)
                            {
                                cc += val;
                            }
                            else
                            {
                                cc = cc + " - " + val;
                            }
                            if (i == ds31.Tables[0].Rows.Count - 1)
                            {

                                // This test looks only at the last finding. The section is written
                                // only when the final row's text is non-empty, even if earlier
                                // rows had text.
                                if (val != "")
                                {
                                    html = html + " <tr><td colspan='4' class='normal1'>" + colval + "</td></tr>";
                                    html = html + " <tr><td colspan='4' class='normal'>" + cc + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                // Final advice: distinct advice names for this id and date. This query has no
                // financial-year filter.
                if (ds2.Tables[0].Rows[l]["Head"].ToString() == "Final Advice")
                {
                    DataSet ds31 = new DataSet();
                    selectQuery = "select distinct t1.operationname as'advicename' from aatbladviceforpatient t inner join tbloperationname t1 on(t.advicename=t1.id) where t.patientid=@rid and t.Date1=@date ";
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(selectQuery, con);
                    cmd.Parameters.AddWithValue("@rid", rid);
                    cmd.Parameters.AddWithValue("@date", date);
                    SqlDataAdapter da31 = new SqlDataAdapter(cmd);
                    da31.Fill(ds31);
                    if (ds31 != null && ds31.Tables[0].Rows.Count != 0)
                    {
                       
                        for (int i = 0; i < ds31.Tables[0].Rows.Count; i++)
                        {

                            String cc = WebUtility.HtmlEncode(ds31.Tables[0].Rows[i]["advicename"].ToString());


                            if (cc != "")
                            {
                                if (i == 0)
                                {
                                    // The first advice row carries the heading and uses the normal
                                    // class across four columns.
                                    html = html + " <tr><td colspan='4' class='normal1'>" + colval + "</td></tr>";
                                    html = html + " <tr><td colspan='4' class='normal'>" + cc + "</td></tr> ";
                                }
                                else
                                {
                                    // Rows after the first use a Times New Roman font tag spanning
                                    // three columns instead of the normal class.
                                    html = html + " <tr><td colspan='3'><font face='Times New Roman' size='10'>" + cc + "</font></td></tr> ";
                                }
                            }
                        }
                    }
                }
                // Medication: every prescribed medicine for this id in the active financial year,
                // in entry order. There is no date filter, so medicines stored under the same id
                // on other dates are included.
                if (ds2.Tables[0].Rows[l]["Head"].ToString() == "Medication")
                {
                    DataSet ds4 = new DataSet();
                    // In the SQL, Feature_name is blanked when the dosage is 'None', and 'No of
                    // Days' is field3 as stored. The code prints Dosage from Nooftimes, Route from
                    // 'No of Days' and Method from Feature_name.
                    selectQuery = "select t1.id, t1.Medicinename as 'Medicinename',t3.Dosage as 'Nooftimes',(case when t3.Dosage='None' then t.Morning else (Concat('(',t3.Dosage,') ',(case when t.Morning ='0' then '' else concat('M','-',t3.noofdosage,', ')end ),(case when t.Afternoon ='0' then '' else concat('A','-',t3.Status1,', ')end ),(case when t.Evening ='0' then '' else concat('E','-',t3.Status2,', ')end ),(case when t.Night ='0' then '' else concat('N','-',t3.Status3,', ')end )) )end )as 'mm',(case when t3.Dosage='None' then '' else t2.Feature_name end) as 'Feature_name',(case when t.field3='Regular' then'Regular' else t.field3 end) as 'No of Days',t2.Status5,t.Status3,t.Status7,t.Status6 from tblreceptionmedicineopddetails t inner join medicinemaster t1 on (t.medicineid=t1.id) inner join medicinefeature_master t2 on (t.wayofuse=t2.Feature_Id) inner join tbldosage t3  on(t.Disageid=t3.Id ) where t.Recptid=@rid and t.FinancialYear=@session order by t.recmedicineopdsid asc";
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(selectQuery, con);
                    cmd.Parameters.AddWithValue("@rid", rid);
                    cmd.Parameters.AddWithValue("@session", Global.Activesession + "");
                    SqlDataAdapter da4 = new SqlDataAdapter(cmd);
                    da4.Fill(ds4);
                    if (ds4 != null && ds4.Tables[0].Rows.Count != 0)
                    {
                        con2 = "1";
                        // ctrrr numbers the medicines and advances only for rows with a non-empty
                        // name. Three named rows print as 1), 2) and 3).
                        int ctrrr = 0;
                        for (int sd = 0; sd < ds4.Tables[0].Rows.Count; sd++)
                        {
                            string cv = "";
                            cv = WebUtility.HtmlEncode(ds4.Tables[0].Rows[sd]["Medicinename"].ToString());
                            string dd12 = "";
                            string dd11 = "";
                            dd11 = "Dosage";
                            dd12 = WebUtility.HtmlEncode(ds4.Tables[0].Rows[sd]["Nooftimes"].ToString());
                            string dd = "";
                            string dd1 = "";
                            dd1 = "Route";
                            dd = WebUtility.HtmlEncode(ds4.Tables[0].Rows[sd]["No of Days"].ToString());
                            string dd23 = "";
                            string dd231 = "";
                            dd231 = "Method";
                            // Apostrophes in the method text are doubled before encoding, so a
                            // value with one apostrophe prints with two.
                            dd23 = WebUtility.HtmlEncode(ds4.Tables[0].Rows[sd]["Feature_name"].ToString().Replace("'", "''"));

                            if (cv != "")
                            {
                                try
                                {
                                    // The first row opens a nested five-column table with the Rx
                                    // title, column headers and rules, then writes its own line.
                                    // Later rows add only their line.
                                    if (sd == 0)
                                    {
                                        ctrrr++;
                                        html = html + "<tr>";
                                        html = html + "<td colspan='5'><table style='width:100%; ' border='0' ><tbody><tr><td style='width:50%' colspan='4' class='normal1'>Rx</td></tr>";
                                        html += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                                        html = html + "<tr><td style='width:60%' class='normal1' colspan='2'>Medicine</td><td style='width:5%' class='normal1'>" + dd11 + "</td><td style='width:20%' class='normal1'>" + dd1 + "</td><td style='width:10%' class='normal1'>" + dd231 + "</td></tr>";
                                        html += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                                        // Each line is the running number, the medicine name, then
                                        // dosage, route and method in fixed-width cells.
                                        html = html + "<tr><td style='width:60%' class='normal' colspan='2'>" + ctrrr.ToString() + ") " + cv + "</td><td style='width:5%' class='normal'>" + dd12 + "</td><td style='width:20%' class='normal'>" + dd + "</td><td style='width:10%' class='normal'>" + dd23 + "</td></tr>";

                                    }
                                    else
                                    {
                                        ctrrr++;
                                        html = html + "<tr><td style='width:60%' class='normal' colspan='2'>" + ctrrr.ToString() + ") " + cv + "</td><td style='width:10%' class='normal'>" + dd12 + "</td><td style='width:20%' class='normal'>" + dd + "</td><td  style='width:10%' class='normal'>" + dd23 + "</td></tr>";
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }

                    }

                    // The nested medicine table is closed whenever the query returned rows. The
                    // rule that follows is written even when it returned none.
                    if (ds4 != null && ds4.Tables[0].Rows.Count > 0)
                    {
                        html = html + " </tbody></table> </td></tr>";
                    }
                    html += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                }
                // Investigation: lab tests and radiology for this id, date and financial year,
                // shown under one heading.
                if (ds2.Tables[0].Rows[l]["Head"].ToString() == "Investigation")
                {
                    // Unlike other sections, the heading is written before querying and
                    // unconditionally, so it appears even when neither list has entries.
                    html = html + " <tr><td colspan='3'><font face='Times New Roman' size='10'><b>" + colval + "</b></font></td></tr>";
                    DataSet ds5 = new DataSet();
                    // Each test is shown as Status6 and the test name joined by a hyphen. distinct
                    // drops repeated pairs, and the group name is selected alongside.
                    selectQuery = "select distinct concat(t3.Status6,'-',t3.Test_name)  as 'FeatureName',t4.Groupname from tblreceptiontestopddetails t inner join test_master t3 on (t.testid=t3.Test_Id) inner join tblgroup t4 on(t3.groupid=t4.Id) where t.Recptid=@rid and t.Stautus=0 and t.Date=@date and t.FinancialYear=@session";
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(selectQuery, con);
                    cmd.Parameters.AddWithValue("@rid", rid);
                    cmd.Parameters.AddWithValue("@date", date);
                    cmd.Parameters.AddWithValue("@session", Global.Activesession + "");
                    SqlDataAdapter da5 = new SqlDataAdapter(cmd);
                    da5.Fill(ds5);
                    if (ds5 != null && ds5.Tables[0].Rows.Count != 0)
                    {

                        string cc = "";
                        for (int i = 0; i < ds5.Tables[0].Rows.Count; i++)
                        {

                            String val = WebUtility.HtmlEncode(ds5.Tables[0].Rows[i]["FeatureName"].ToString());
                            if (i == 0)
                            {
                                cc += val;
                            }
                            else
                            {
                                cc = cc + " - " + val;
                            }
                            if (i == ds5.Tables[0].Rows.Count - 1)
                            {

                                if (cc != "")
                                {
                                    if (i == 0)
                                    {
                                        html = html + " <tr><td colspan='4' class='normal'>" + cc + "</td></tr> ";
                                    }
                                    else
                                    {
                                        html = html + " <tr><td colspan='4' class='normal'>" + cc + "</td></tr> ";
                                    }
                                }
                            }
                        }
                    }
                    // A second query under the same heading adds radiology as a separate line
                    // after the tests.
                    DataSet ds6 = new DataSet();
                    // Radiology names for this patient and date, matched on Patientid, are joined
                    // into one line like the tests.
                    selectQuery = "select distinct (t1.Radiology)  as 'Radiology' from tblopdrediologytable t inner join tblradiologymaster t1 on (t.RadilogyMasterid=t1.Id) inner join tblradiologytypemaster t2 on(t1.Status1=t2.id )  where t.Patientid=@rid and t.Date=@date and t.FinancialYear=@session";
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(selectQuery, con);
                    cmd.Parameters.AddWithValue("@rid", rid);
                    cmd.Parameters.AddWithValue("@date", date);
                    cmd.Parameters.AddWithValue("@session", Global.Activesession + "");
                    SqlDataAdapter da6 = new SqlDataAdapter(cmd);
                    da6.Fill(ds6);
                    if (ds6 != null && ds6.Tables[0].Rows.Count != 0)
                    {

                        string cc = "";
                        for (int i = 0; i < ds6.Tables[0].Rows.Count; i++)
                        {

                            String val = WebUtility.HtmlEncode(ds6.Tables[0].Rows[i]["Radiology"].ToString());

                            if (i == 0)
                            {
                                cc += val;
                            }
                            else
                            {
                                cc = cc + " - " + val;
                            }
                            if (i == ds6.Tables[0].Rows.Count - 1)
                            {

                                if (cc != "")
                                {
                                    if (i == 0)
                                    {
                                        html = html + " <tr><td colspan='4' class='normal'>" + cc + "</td></tr> ";
                                    }
                                    else
                                    {
                                        html = html + " <tr><td colspan='4' class='normal'>" + cc + "</td></tr> ";
                                    }
                                }
                            }
                        }
                    }
                }
                // Preventive strategies: distinct entries from the food-finding table for this id
                // and date, without a financial-year filter.
                if (ds2.Tables[0].Rows[l]["Head"].ToString() == "Preventive Strategies")
                {
                    DataSet ds14 = new DataSet();
                    selectQuery = "select distinct (t1.Doctorfind) as 'Doctorfind',t1.Font from tblopddoctorfindingdetailsfood t inner join medicinelimit_master t1 on (t.doctorfindid=t1.id) where t.Patientid=@rid and t.date=@date";
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(selectQuery, con);
                    cmd.Parameters.AddWithValue("@rid", rid);
                    cmd.Parameters.AddWithValue("@date", date);
                    SqlDataAdapter da14 = new SqlDataAdapter(cmd);
                    da14.Fill(ds14);
                    if (ds14 != null && ds14.Tables[0].Rows.Count != 0)
                    {

                        string cc = "";
                        for (int i = 0; i < ds14.Tables[0].Rows.Count; i++)
                        {

                            // Apostrophes are doubled before encoding, as in the medicine method
                            // text.
                            String val = WebUtility.HtmlEncode(ds14.Tables[0].Rows[i]["Doctorfind"].ToString().Replace("'", "''"));

                            if (i == 0)
                            {
                                cc += val;
                            }
                            else
                            {
                                cc = cc + " - " + val;
                            }
                            if (i == ds14.Tables[0].Rows.Count - 1)
                            {

                                if (cc != "")
                                {
                                    html = html + " <tr><td colspan='4' class='normal1'>" + colval + "</td></tr>";
                                    html = html + " <tr><td colspan='4' class='normal'>" + cc + "</td></tr> ";
                                }
                            }

                        }
                    }
                }
                // Vaccination: only vaccinations marked with Status2 '1' for this id and date.
                if (ds2.Tables[0].Rows[l]["Head"].ToString() == "Vaccination")
                {
                    DataSet ds15 = new DataSet();

                    // Each vaccination is shown as its name, ' - ' and the Status7 date in
                    // d-M-yyyy form. A constant empty Font column keeps the shape of the
                    // preventive query.
                    selectQuery = "select distinct concat( t1.vaccination,' - ',Format(t.Status7,'d-M-yyyy')) as 'Doctorfind','' as 'Font',t.Status2 from tblopddoctorfindingdetailsfoodvaccination t inner join tblvaccinationmaster t1 on (t.doctorfindid=t1.Id)  where t.Patientid=@rid and t.date=@date and t.Status2='1'";
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(selectQuery, con);
                    cmd.Parameters.AddWithValue("@rid", rid);
                    cmd.Parameters.AddWithValue("@date", date);
                    SqlDataAdapter da15 = new SqlDataAdapter(cmd);
                    da15.Fill(ds15);
                    if (ds15 != null && ds15.Tables[0].Rows.Count != 0)
                    {
                        string cc = "";
                        for (int i = 0; i < ds15.Tables[0].Rows.Count; i++)
                        {
                            // A failure on one row is swallowed and the loop continues. Because
                            // output is written only on the last index, an exception on that row
                            // drops the whole line.
                            try
                            {
                                String val = WebUtility.HtmlEncode(ds15.Tables[0].Rows[i]["Doctorfind"].ToString());

                                if (i == 0)
                                {
                                    cc += val;
                                }
                                else
                                {
                                    cc = cc + " - " + val;
                                }
                                if (i == ds15.Tables[0].Rows.Count - 1)
                                {

                                    if (cc != "")
                                    {
                                        html = html + " <tr><td colspan='4'  class='normal1'>" + colval + "</td></tr>";
                                        html = html + " <tr><td colspan='4' class='normal'>" + cc + "</td></tr> ";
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
            // The next appointment line appears only when the follow-up row supplied a non-empty
            // date; the time follows after a space.
            try
            {
                if (mDate != "")
                {
                    string da = "Next Appointment Date : " + mDate + " " + mTime;
                    html = html + " <tr><td colspan='3' class='normal1'>" + da + "</td></tr>";
                }
            }
            catch
            {
            }

            try
            {
                // The follow-up row's Patientname is printed as a referral target unless it is
                // empty, '.', 'Self' or 'SELF'. Other casings such as 'self' are printed.
                if (ds1 != null && ds1.Tables[0].Rows.Count != 0 && ds1.Tables[0].Rows[0]["Patientname"].ToString() != "Self" && ds1.Tables[0].Rows[0]["Patientname"].ToString() != "." && ds1.Tables[0].Rows[0]["Patientname"].ToString() != "" && ds1.Tables[0].Rows[0]["Patientname"].ToString() != "SELF")
                {
                    string da = "Refer To    " + WebUtility.HtmlEncode(ds1.Tables[0].Rows[0]["Patientname"].ToString()); ;
                    html = html + " <tr><td colspan='3' class='normal1'>" + da + "</td></tr>";
                }
            }
            catch
            {
            }
            
            // Closes the section wrapper only if a section row opened it. With no section rows,
            // nothing was opened.
            if (con1 == "1")
            {
                html = html + "</tbody></table></td></tr>";
            }

            // The signature block sits outside the section wrapper, as its own row of the outer
            // table.
            html = html + "  <tr> <td colspan='3'><table style='width:100%;' border='0'><tbody> ";
            html = html + "<tr> <td style='text-align:right; ' colspan='3'><b>&nbsp;</b></td></tr>";
            // Signature block: doctor name, qualification and registration number, each
            // right-aligned in an 80 percent cell. All three are blank if the doctor lookup found
            // nothing.
            html = html + "<tr> <td style='text-align:right; width:80%'  class='normal1'>" + doctorname1 + "</td><td width:10%>&nbsp;</td><td width:10%></td></tr><tr> <td style='text-align:right; width:80%' class='normal'>" + degree + "</td><td width:10%>&nbsp;</td><td width:10%>&nbsp;</td></tr><tr> <td style='text-align:right; width:80%' class='normal'>" + regno + "</td><td width:10%>&nbsp;</td><td width:10%>&nbsp;</td></tr> </tbody> </table></td></tr>";

            string webroot12 = _webHostEnvironment.WebRootPath;
            // The barcode image is referenced by an absolute path under the web root, like the
            // logo.
            string add11 = Path.Combine(webroot12, "newlogo", "Barcode.jpg");

            html = html + "  <tr> <td colspan='3'> <table style='width:100%;' border='0'><tbody> <tr> <td> <div align='center'>  <img src='" + add11 + "'  alt='Paris' width='150px' height='150px' /></div> </td> </tr> </tbody></table></td></tr>";

            // Closes the outer table, the layout divs, the form and the document in the reverse
            // order they were opened.
            html = html + " </thead></table>  </div></div>    </div>    </form></body></html>";
            // Converts the assembled markup into a PDF. Both the Bytes and Base64 forms of the
            // result are used below.
            var pdfresult = HtmltoPDF.ValnelorPDF.GeneratePdf(html, "OPDConsultPriscription.pdf", null);
            // Stores the Base64 form in OPDconsultpdfbyteforsavetimepdf as well as returning the
            // bytes.
            OPDconsultpdfbyteforsavetimepdf = pdfresult.Base64;
            // The download name is fixed, so every consultation is offered as
            // OPDConsultPriscription.pdf.
            return File(pdfresult.Bytes, "application/pdf", "OPDConsultPriscription.pdf");
        }
    }
}
