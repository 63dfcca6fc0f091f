/*
 * Builds an outpatient prescription as one HTML string from a patient's SQL Server records and
 * returns it as a PDF download, also keeping the PDF's Base64 text in pdfbyteforsavetimepdf. The
 * action first reads the header details, the doctor and the visit date. It then walks an ordered
 * list of section rows, where each HEAD value picks which query runs and how its results are
 * rendered. It ends with the next appointment, a referral line and the doctor's signature. One
 * SqlConnection is opened on first use and reused by every query, and the visit date d3 must be
 * settled before the section loop because most section queries filter on it.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Linq;
using System.Data.Common;
using System.Data;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace WebApplication1.Controllers
{
    public partial class OPDPriscriptionwController : Controller
    {
        public IActionResult OPDPriscriptionreportnewreportsavetime(string data1)
        {
            // A null data1 throws NullReferenceException here, before any connection is opened;
            // otherwise the text is passed on unchanged as the query parameter.
            string Patientid = data1.ToString();
            string test = "";
            // The using declaration disposes the connection when the method exits, after the File
            // result has been built, so every query below shares this one connection object.
            string sqlconnection = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection sqlcon = new SqlConnection(sqlconnection);
            SqlCommand cmd = new SqlCommand();
            string goundnumber = "";
            string patientname = "";
            string date = "";
            string phno = "";
            string age = "";
            string address = "";
            string pancard = "";
            string voteridcard = "";
            DataSet ds = new DataSet();
            // Header query: the detail row whose rep_detailid equals the parameter is joined to
            // its parent reception row through repid. The date is formatted on the server as
            // dd-MM-yyyy, and age is built as age, slash, sex, so an age of 34 with sex M becomes
            // 34/M.
            test = "select t1.voteridcard,t1.pancard,t.goudno,FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',t1.Patientname,t1.phno,t1.address,CONCAT(t1.patinetage,'/',t1.sex) as 'age' from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@Patientid";
            try
            {
                // State 0 is ConnectionState.Closed, so the connection is opened only by the first
                // query that finds it closed; the same check repeats before each later query.
                // SqlDataAdapter.Fill leaves an already open connection open, so later queries
                // reuse it.
                if (sqlcon.State == 0)
                {
                    sqlcon.Open();
                }
                cmd = new SqlCommand(test, sqlcon);
                // AddWithValue infers the parameter type from the .NET string, so the id is sent
                // as text whatever type the compared column has.
                cmd.Parameters.AddWithValue("@Patientid", Patientid);
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                da.Fill(ds);
                // Only the first returned row is read; with no rows every header field stays an
                // empty string and the header prints blank values. Each value is HTML-encoded
                // because it is concatenated straight into markup, so a name containing < is
                // written as &lt; and cannot open a tag.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    pancard = WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["pancard"].ToString());
                    voteridcard = WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["voteridcard"].ToString());
                    goundnumber = WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["goudno"].ToString());
                    patientname = WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["Patientname"].ToString());
                    date = WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["dated"].ToString());
                    phno = WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["phno"].ToString());
                    age = WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["age"].ToString());
                    address = WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["address"].ToString());

                }
            }
            catch
            {
            }

            string d3;
            // Default visit date: today's short date string is parsed back into a DateTime at
            // midnight under the current culture and rewritten as yyyy-MM-dd. That is the same
            // shape the tblopdtable query produces, so either source can be bound as @date later.
            d3 = (string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString());

            string d1 = "";
            string d2 = "";
            string d4 = "";
            DataSet DS = new DataSet();
            try
            {
                // Doctor lookup: the treatment detail rows for this Recptid join tblteacherreg on
                // doctorid = RegNO. The first row's Name, Eduquali and Registrationno become d1,
                // d2 and d4, which are printed right-aligned in the closing signature block.
                // Errors are caught and leave all three empty.
                test = "select t1.Name,t1.Eduquali,t1.Registrationno from tblreceptiontreatmentdetails t inner join tblteacherreg t1 on (t.doctorid=t1.RegNO) where t.Recptid=@Patientid";
                if (sqlcon.State == 0)
                {
                    sqlcon.Open();
                }
                cmd = new SqlCommand(test, sqlcon);
                cmd.Parameters.AddWithValue("@Patientid", Patientid);
                SqlDataAdapter te = new SqlDataAdapter(cmd);
                te.Fill(DS);
                if (DS != null && DS.Tables[0].Rows.Count > 0)
                {
                    d1 = WebUtility.HtmlEncode(DS.Tables[0].Rows[0]["Name"].ToString());
                    d2 = WebUtility.HtmlEncode(DS.Tables[0].Rows[0]["Eduquali"].ToString());
                    d4 = WebUtility.HtmlEncode(DS.Tables[0].Rows[0]["Registrationno"].ToString());
                }
            }
            catch
            {
            }
            DataSet ds1 = new DataSet();
            // Unlike the two queries above, this one is not inside a try block, so a database
            // error here propagates out of the action. Its first row supplies two values:
            // Currenttime formatted as yyyy-MM-dd, which replaces the default d3, and Patientname,
            // which is later tested for the referral line.
            test = "select Patientname,Status1,Format(Currenttime,'yyyy-MM-dd') as 'dateddd' from tblopdtable where Patientid=@Patientid";
            if (sqlcon.State == 0)
            {
                sqlcon.Open();
            }
            cmd = new SqlCommand(test, sqlcon);
            cmd.Parameters.AddWithValue("@Patientid", Patientid);
            SqlDataAdapter da1 = new SqlDataAdapter(cmd);
            da1.Fill(ds1);
            // d3 changes only when tblopdtable has a row. The section queries then filter on that
            // row's date instead of today, so a prescription printed on a later day still shows
            // the items recorded on the visit date.
            if (ds1 != null && ds1.Tables[0].Rows.Count > 0)
            {
                d3 = ds1.Tables[0].Rows[0]["dateddd"].ToString();
            }
            string strBody = "";
            // From here the document is built by string concatenation in reading order. The nested
            // tables opened below have to be closed later in matching order for the markup to nest
            // correctly.
            strBody = "<html xmlns='http://www.w3.org/1999/xhtml'><head id='Head1' runat='server'>    <title>Untitled Page</title>";
            strBody = strBody + "<link rel='stylesheet' href='Stylesheets/bootstrap.min.css'></link>";
            // normal is 12px regular Arial for values and normal1 is 15px bold Arial for labels
            // and section headings; the later cells use one of these two classes.
            strBody = strBody + "<style type='text/css'> .normal   { font-variant: normal;  font-family:Arial; font-size: 12px; font-weight: normal; } .normal1 { font-variant: normal; font-family:Arial;  font-size: 15px; font-weight: bold;                } </style>";
            strBody = strBody + "</head>";
            strBody = strBody + "<body> <form id='form1' runat='server'>    <div>        <div class='container-fluid'>";
            strBody = strBody + "<div class='bluediv'>";
            strBody = strBody + "<table style='width:100%; margin-left: 3%'> <thead>";
            strBody = strBody + "<tr> <td id='commp'> <table id='print_heading'>";
            strBody = strBody + "<tbody> <tr> <td width='25%' id='COmpany1'>";

            string webRootPath = _webHostEnvironment.WebRootPath;
            // The logo source is built with Path.Combine under the web root folder, so the src
            // attribute carries a local file-system path to mainimage1/logoc.png rather than a
            // request URL.
            string path = Path.Combine(webRootPath, "mainimage1", "logoc.png");
            strBody = strBody + "<img src='" + path + "' style='width:120px;height:120px;margin-top:10px;'></img>";
            strBody = strBody + "</td>";
            strBody = strBody + "<td colspan='2' id='COmpany2'>";
            // These rows hold only non-breaking spaces and empty bold tags, reserving blank lines
            // beside the logo in the heading table.
            strBody = strBody + "<table> <tbody> <tr id='company_name'> <td><font face='Arial' size='5'>&nbsp;</font></td> </tr>";
            strBody = strBody + "<tr><td colspan='2'>&nbsp;</td></tr>";
            strBody = strBody + "<tr><td> &nbsp; </td></tr>";
            strBody = strBody + "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
            strBody = strBody + "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
            strBody = strBody + "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
            strBody = strBody + " </tbody> </table>";
            strBody = strBody + "</td></tr> <tr><td colspan='3' style='text-align:right;padding:3px;'></td></tr> </tbody></table></td></tr>";
            // Patient header: a four-column table of label and value pairs with 16%, 40%, 18% and
            // 28% widths, over three rows: UHID and date, name and contact number, address and
            // age. The UHID cell takes the goudno column.
            strBody = strBody + " <tr><td colspan='3'><table style='width:100%;' border='0'><tbody><tr><td style='text-align:center;padding:6px;' colspan='4' ><span> OPD Prescription</span></td></tr> <tr> <td style='width:16%' class='normal1'>UHID:</td><td style='text-align:left; width:40%'  class='normal'>" + goundnumber + "</td> <td style='width:18%'  class='normal1'>Date:</td><td style='text-align:left; width:28%' class='normal'> " + date + "</td></tr><tr> <td style='width:16%' class='normal1'>Patient Name:</td><td style='text-align:left; width:40%' class='normal'>" + patientname + "</td><td style='width:18%' class='normal1'>Contact No:</td><td style='text-align:left; width:28%' class='normal'> " + phno + "</td></tr><tr> <td style='width:16%' class='normal1'>Address:</td><td style='text-align:left; width:40%' class='normal'>" + address + "</td><td style='width:18%' class='normal1'>Age:</td><td style='text-align:left; width:28%' class='normal'> " + age + "</td></tr>";
            // The fourth header row prints the pancard and voteridcard values under the two labels
            // given here. A full-width bottom border then separates the header from the sections.
            strBody = strBody + "<tr> <td style='width:16%' class='normal1'>ABHA No.:</td><td style='text-align:left; width:40%' class='normal'>" + pancard + "</td><td style='width:18%' class='normal1'>ABHA Address:</td><td style='text-align:left; width:28%' class='normal'> " + voteridcard + "</td></tr><tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr> </tbody></table></td></tr>";

            DataSet ds3 = new DataSet();
            try
            {
                // Section list: each row with status '0' is one section, taken in status1 order,
                // so reordering or hiding a section is a data change in this table. HEAD selects
                // the branch in the loop below, and Status3 supplies the heading text printed for
                // that section.
                test = "select HEAD,Status3 from a100opdpriscriptionopddetails where status='0' order by status1 asc";
                if (sqlcon.State == 0)
                {
                    sqlcon.Open();
                }
                cmd = new SqlCommand(test, sqlcon);
                SqlDataAdapter hh = new SqlDataAdapter(cmd);
                hh.Fill(ds3);
                if (ds3 != null)
                {
                    int Count = ds3.Tables[0].Rows.Count;
                }
            }
            catch
            {
            }
            // id records that the wrapper table for the sections has been opened. op records that
            // the Medication branch found at least one row. Both must be "1" for the wrapper to be
            // closed after the loop.
            string id = "";
            string op = "";
            for (int i = 0; i < ds3.Tables[0].Rows.Count; i++)
            {
                // The wrapper row and its nested table are opened on the first pass only, so with
                // zero section rows nothing is opened here.
                if (id == "")
                {
                    strBody = strBody + "<tr> <td colspan='3'> <table style='width:100%;' border='0'><tbody>";
                    id = "1";
                }

                string test2 = "";
                try
                {
                    // test2 is this section's heading text from Status3, left empty if reading it
                    // throws.
                    test2 = ds3.Tables[0].Rows[i]["Status3"].ToString();
                }
                catch
                {

                }
                // Each row's HEAD is compared case-sensitively against fixed section names, and a
                // HEAD that matches none of them adds nothing. The column is selected as HEAD but
                // read as Head, which works because DataRow lookup by name falls back to a
                // case-insensitive column match.
                if (ds3.Tables[0].Rows[i]["Head"].ToString() == "Chief Complaints")
                {

                    DataSet DS2 = new DataSet();
                    // Chief Complaints: symptom names for this Recptid with Stautus 0, recorded on
                    // date d3 and in the active financial year, in entry order.
                    // Global.Activesession + "" turns the session into a string, and a null
                    // session becomes an empty string.
                    test = "select t1.Symptiomname as 'Symptiomname' from tblreceptiondetails t inner join tblsymptionmaster t1 on (t.Symptomsid=t1.id)  where t.Recptid=@Patientid and t.Stautus=0 and t.date=@date and t.FinancialYear=@session order by t.recdetailsid asc";
                    if (sqlcon.State == 0)
                    {
                        sqlcon.Open();
                    }
                    cmd = new SqlCommand(test, sqlcon);
                    cmd.Parameters.AddWithValue("@Patientid", Patientid);
                    cmd.Parameters.AddWithValue("@date", d3);
                    cmd.Parameters.AddWithValue("@session", Global.Activesession + "");
                    SqlDataAdapter hh = new SqlDataAdapter(cmd);
                    hh.Fill(DS2);
                    if (DS2 != null && DS2.Tables[0].Rows.Count > 0)
                    {
                        string test3 = "";
                        // The loop joins the names with " - ", so rows A, B and C give "A - B -
                        // C". The heading and the joined line are appended only at the last row,
                        // so each section is printed once.
                        for (int j = 0; j < DS2.Tables[0].Rows.Count; j++)
                        {
                            string d11 = WebUtility.HtmlEncode(DS2.Tables[0].Rows[j]["Symptiomname"].ToString());
                            if (j == 0)
                            {
                                test3 = test3 + d11;

                            }
                            else
                            {
                                test3 = test3 + " - " + d11;
                            }

                            if (j == DS2.Tables[0].Rows.Count - 1)
                            {
                                // The empty check is on the joined text: a single blank name
                                // prints nothing, but two blank names join to " - " and still
                                // print the heading.
                                if (test3 != "")
                                {
                                    strBody = strBody + " <tr><td colspan='4'  class='normal1'>" + test2 + "</td></tr>";
                                    strBody = strBody + " <tr><td colspan='4' class='normal'>" + test3 + "</td></tr> ";
                                }
                            }
                        }
                    }
                }

                // Past History follows the Chief Complaints pattern but reads dignosis from
                // tblSignificantHistory. It filters on the master row's status '0' instead of a
                // detail-row status.
                if (ds3.Tables[0].Rows[i]["Head"].ToString() == "Past History")
                {

                    DataSet DS2 = new DataSet();
                    test = "select t2.dignosis as 'Symptiomname' from tblSignificantHistoryprocessdetailsd t join tblSignificantHistory t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@Patientid and t2.status='0'  and t.date=@date and t.FinancialYear=@session order by t.recprovisionalsid asc";
                    if (sqlcon.State == 0)
                    {
                        sqlcon.Open();
                    }
                    cmd = new SqlCommand(test, sqlcon);
                    cmd.Parameters.AddWithValue("@Patientid", Patientid);
                    cmd.Parameters.AddWithValue("@date", d3);
                    cmd.Parameters.AddWithValue("@session", Global.Activesession + "");
                    SqlDataAdapter hh = new SqlDataAdapter(cmd);
                    hh.Fill(DS2);
                    if (DS2 != null && DS2.Tables[0].Rows.Count > 0)
                    {
                        string test3 = "";
                        for (int j = 0; j < DS2.Tables[0].Rows.Count; j++)
                        {
                            string d11 = WebUtility.HtmlEncode(DS2.Tables[0].Rows[j]["Symptiomname"].ToString());
                            if (j == 0)
                            {
                                test3 = test3 + d11;

                            }
                            else
                            {
                                test3 = test3 + " - " + d11;
                            }

                            if (j == DS2.Tables[0].Rows.Count - 1)
                            {
                                if (test3 != "")
                                {
                                    strBody = strBody + " <tr><td colspan='4' class='normal1'>" + test2 + "</td></tr>";
                                    strBody = strBody + " <tr><td colspan='4' class='normal'>" + test3 + "</td></tr> ";
                                }
                            }
                        }
                    }
                }

                // Allergies History reads dignosis from tblHospitalization through its detail
                // table, filtered on the detail row's Stautus 0, date d3 and the session, and is
                // joined and printed the same way.
                if (ds3.Tables[0].Rows[i]["Head"].ToString() == "Allergies History")
                {

                    DataSet DS2 = new DataSet();
                    test = "select t2.dignosis as 'Symptiomname' from tblHospitalizationprocessdetailsd t join tblHospitalization t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@Patientid  and t.Stautus=0 and t.date=@date and t.FinancialYear=@session order by t.recprovisionalsid asc";
                    if (sqlcon.State == 0)
                    {
                        sqlcon.Open();
                    }
                    cmd = new SqlCommand(test, sqlcon);
                    cmd.Parameters.AddWithValue("@Patientid", Patientid);
                    cmd.Parameters.AddWithValue("@date", d3);
                    cmd.Parameters.AddWithValue("@session", Global.Activesession + "");
                    SqlDataAdapter hh = new SqlDataAdapter(cmd);
                    hh.Fill(DS2);
                    if (DS2 != null && DS2.Tables[0].Rows.Count > 0)
                    {
                        string test3 = "";
                        for (int j = 0; j < DS2.Tables[0].Rows.Count; j++)
                        {
                            string d11 = WebUtility.HtmlEncode(DS2.Tables[0].Rows[j]["Symptiomname"].ToString());
                            if (j == 0)
                            {
                                test3 = test3 + d11;

                            }
                            else
                            {
                                test3 = test3 + " - " + d11;
                            }

                            if (j == DS2.Tables[0].Rows.Count - 1)
                            {
                                if (test3 != "")
                                {
                                    strBody = strBody + " <tr><td colspan='4' class='normal1'>" + test2 + "</td></tr>";
                                    strBody = strBody + " <tr><td colspan='4' class='normal'>" + test3 + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                if (ds3.Tables[0].Rows[i]["Head"].ToString() == "Diagnosis")
                {

                    DataSet DS2 = new DataSet();
                    // Diagnosis lists each distinct diagnosis on its own row instead of joining
                    // them. The query has DISTINCT but no ORDER BY, so the row order is whatever
                    // the server returns.
                    test = "select distinct t1.dignosis from tblreceptionprovisiondiagnosisdetails t inner join tbldiagnosisprovisional t1 on (t.provisionaldiagnosisid=t1.id) where t.Recptid=@Patientid and t.Stautus=0 and t.date=@date and t.FinancialYear=@session";
                    if (sqlcon.State == 0)
                    {
                        sqlcon.Open();
                    }
                    cmd = new SqlCommand(test, sqlcon);
                    cmd.Parameters.AddWithValue("@Patientid", Patientid);
                    cmd.Parameters.AddWithValue("@date", d3);
                    cmd.Parameters.AddWithValue("@session", Global.Activesession + "");
                    SqlDataAdapter hh = new SqlDataAdapter(cmd);
                    hh.Fill(DS2);
                    if (DS2 != null && DS2.Tables[0].Rows.Count > 0)
                    {
                        for (int j = 0; j < DS2.Tables[0].Rows.Count; j++)
                        {
                            string d11 = WebUtility.HtmlEncode(DS2.Tables[0].Rows[j]["dignosis"].ToString());
                            // The heading is attached to the first row only, and only when that
                            // first value is non-empty. Later non-empty values get rows of their
                            // own without repeating the heading.
                            if (j == 0)
                            {
                                if (d11 != "")
                                {
                                    strBody = strBody + " <tr><td colspan='4' class='normal1'>" + test2 + "</td></tr>";
                                    strBody = strBody + " <tr><td colspan='4' class='normal'>" + d11 + "</td></tr> ";
                                }

                            }
                            else
                            {

                                if (d11 != "")
                                {
                                    strBody = strBody + " <tr><td colspan='4' class='normal'>" + d11 + "</td></tr> ";
                                }
                            }

                        }
                    }
                }

                if (ds3.Tables[0].Rows[i]["Head"].ToString() == "Vitals")
                {

                    DataSet DS2 = new DataSet();
                    // Vitals: each distinct checkup name and result is joined on the server as
                    // Name-Result, so a Result of 72 for a checkup named X gives X-72. The Result
                    // column itself is returned as an empty constant.
                    test = "select distinct concat(t1.Name,'-',t.Result) as 'Name','' as 'Result' from tblreceptioncheckupdetails t inner join tblcheckup t1 on (t.Checkupid=t1.Id) where t.Recptid=@Patientid and t.Stautus=0 and t.Date=@date and t.FinancialYear=@session";
                    if (sqlcon.State == 0)
                    {
                        sqlcon.Open();
                    }
                    cmd = new SqlCommand(test, sqlcon);
                    cmd.Parameters.AddWithValue("@Patientid", Patientid);
                    cmd.Parameters.AddWithValue("@date", d3);
                    cmd.Parameters.AddWithValue("@session", Global.Activesession + "");
                    SqlDataAdapter hh = new SqlDataAdapter(cmd);
                    hh.Fill(DS2);
                    if (DS2 != null && DS2.Tables[0].Rows.Count > 0)
                    {
                        string test3 = "";
                        for (int j = 0; j < DS2.Tables[0].Rows.Count; j++)
                        {
                            string d11 = WebUtility.HtmlEncode(DS2.Tables[0].Rows[j]["Name"].ToString());
                            string d12 = DS2.Tables[0].Rows[j]["Result"].ToString();
                            if (j == 0)
                            {
                                test3 = test3 + d11;

                            }
                            else
                            {
                                test3 = test3 + " - " + d11;
                            }

                            if (j == DS2.Tables[0].Rows.Count - 1)
                            {
                                // The check is on the last item d11, not on the joined text.
                                // CONCAT always includes the '-' separator, so d11 is non-empty
                                // for every row, and any returned row prints the block.
                                if (d11 != "")
                                {
                                    strBody = strBody + " <tr><td colspan='4' class='normal1'>" + test2 + "</td></tr>";
                                    strBody = strBody + " <tr><td colspan='4' class='normal'>" + test3 + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                if (ds3.Tables[0].Rows[i]["Head"].ToString() == "Examination")
                {

                    DataSet DS2 = new DataSet();
                    // Examination matches the parameter against Patientid, not Recptid, with
                    // status 0, date d3 and the session, in id order. Output depends on the last
                    // finding being non-empty, as in Vitals.
                    test = "select t1.Doctorfind as 'Doctorfind' from tblopddoctorfindingdetails t inner join tbldoctorfind t1 on (t.doctorfindid=t1.id)  where t.Patientid=@Patientid and t.status=0 and t.date=@date and t.FinancialYear=@session  order by t.id asc";
                    if (sqlcon.State == 0)
                    {
                        sqlcon.Open();
                    }
                    cmd = new SqlCommand(test, sqlcon);
                    cmd.Parameters.AddWithValue("@Patientid", Patientid);
                    cmd.Parameters.AddWithValue("@date", d3);
                    cmd.Parameters.AddWithValue("@session", Global.Activesession + "");
                    SqlDataAdapter hh = new SqlDataAdapter(cmd);
                    hh.Fill(DS2);
                    if (DS2 != null && DS2.Tables[0].Rows.Count > 0)
                    {
                        string test3 = "";
                        for (int j = 0; j < DS2.Tables[0].Rows.Count; j++)
                        {
                            string d11 = WebUtility.HtmlEncode(DS2.Tables[0].Rows[j]["Doctorfind"].ToString());
                            if (j == 0)
                            {
                                test3 = test3 + d11;

                            }
                            else
                            {
                                test3 = test3 + " - " + d11;
                            }

                            if (j == DS2.Tables[0].Rows.Count - 1)
                            {
                                if (d11 != "")
                                {
                                    strBody = strBody + " <tr><td colspan='4' class='normal1'>" + test2 + "</td></tr>";
                                    strBody = strBody + " <tr><td colspan='4' class='normal'>" + test3 + "</td></tr> ";
                                }
                            }
                        }
                    }
                }

                if (ds3.Tables[0].Rows[i]["Head"].ToString() == "Final Advice")
                {
                    DataSet DS2 = new DataSet();
                    // Final Advice: distinct operation names linked through advicename for this
                    // patientid with Date1 = d3. This query has no financial-year filter, so only
                    // the patient and the date narrow it.
                    test = "select distinct t1.operationname as'advicename' from aatbladviceforpatient t inner join tbloperationname t1 on(t.advicename=t1.id) where t.patientid=@Patientid and t.Date1=@date ";
                    if (sqlcon.State == 0)
                    {
                        sqlcon.Open();
                    }
                    cmd = new SqlCommand(test, sqlcon);
                    cmd.Parameters.AddWithValue("@Patientid", Patientid);
                    cmd.Parameters.AddWithValue("@date", d3);
                    SqlDataAdapter hh = new SqlDataAdapter(cmd);
                    hh.Fill(DS2);
                    if (DS2 != null && DS2.Tables[0].Rows.Count > 0)
                    {

                        for (int j = 0; j < DS2.Tables[0].Rows.Count; j++)
                        {
                            string d11 = WebUtility.HtmlEncode(DS2.Tables[0].Rows[j]["advicename"].ToString());
                            if (d11 != "")
                            {
                                // Only the first row writes the heading and a normal-class row.
                                // Every later non-empty row goes into a colspan 3 cell with a
                                // Times New Roman font tag, so a blank first row leaves the
                                // remaining advice without a heading.
                                if (j == 0)
                                {
                                    strBody = strBody + " <tr><td colspan='4' class='normal1'>" + test2 + "</td></tr>";
                                    strBody = strBody + " <tr><td colspan='4' class='normal'>" + d11 + "</td></tr> ";
                                }
                                else
                                {
                                    strBody = strBody + " <tr><td colspan='3'><font face='Times New Roman' size='10'>" + d11 + "</font></td></tr> ";
                                }
                            }
                        }
                    }
                }
                // Medication: unlike most sections it has no date filter, so every medicine for
                // this Recptid in the active financial year is listed, ordered by
                // recmedicineopdsid. It renders a nested table with its own header row instead of
                // a single joined line.
                if (ds3.Tables[0].Rows[i]["Head"].ToString() == "Medication")
                {

                    DataSet DS2 = new DataSet();
                    // mm is built on the server. When Dosage is 'None' it is the raw Morning
                    // value; otherwise it is the dosage in brackets followed by M-, A-, E- and N-
                    // entries for each of Morning, Afternoon, Evening and Night that is not '0'.
                    // For Dosage D with only Morning and Night set, noofdosage 1 and t3.Status3 2,
                    // mm is "(D) M-1, N-2, ". Feature_name is blanked when Dosage is 'None'.
                    test = "select t1.id, t1.Medicinename as 'Medicinename',t3.Dosage as 'Nooftimes',(case when t3.Dosage='None' then t.Morning else (Concat('(',t3.Dosage,') ',(case when t.Morning ='0' then '' else concat('M','-',t3.noofdosage,', ')end ),(case when t.Afternoon ='0' then '' else concat('A','-',t3.Status1,', ')end ),(case when t.Evening ='0' then '' else concat('E','-',t3.Status2,', ')end ),(case when t.Night ='0' then '' else concat('N','-',t3.Status3,', ')end )) )end )as 'mm',(case when t3.Dosage='None' then '' else t2.Feature_name end) as 'Feature_name',(case when t.field3='Regular' then'Regular' else t.field3 end) as 'No of Days',t2.Status5,t.Status3,t.Status7,t.Status6 from tblreceptionmedicineopddetails t inner join medicinemaster t1 on (t.medicineid=t1.id) inner join medicinefeature_master t2 on (t.wayofuse=t2.Feature_Id) inner join tbldosage t3  on(t.Disageid=t3.Id ) where t.Recptid=@Patientid and t.FinancialYear=@session order by t.recmedicineopdsid asc";
                    if (sqlcon.State == 0)
                    {
                        sqlcon.Open();
                    }
                    cmd = new SqlCommand(test, sqlcon);
                    cmd.Parameters.AddWithValue("@Patientid", Patientid);
                    cmd.Parameters.AddWithValue("@session", Global.Activesession + "");
                    SqlDataAdapter hh = new SqlDataAdapter(cmd);
                    hh.Fill(DS2);
                    if (DS2 != null && DS2.Tables[0].Rows.Count > 0)
                    {
                        // op is set as soon as any medicine row exists, which later allows the
                        // section wrapper to be closed.
                        op = "1";
                        // k numbers the printed medicines from 1 and counts only rows with a
                        // non-empty name, so a skipped blank name leaves no gap in the numbering.
                        int k = 0;
                        for (int j = 0; j < DS2.Tables[0].Rows.Count; j++)
                        {
                            string mediidid = "";
                            string disageid = "";
                            string durid = "";
                            string d11 = WebUtility.HtmlEncode(DS2.Tables[0].Rows[j]["Medicinename"].ToString());
                            string dosage = "";
                            string dosage1 = "";
                            dosage1 = "Dosage";
                            // The printed Dosage column shows the dosage name from tbldosage,
                            // aliased Nooftimes. The Duration column shows field3, aliased No of
                            // Days, and the Way of Use column shows Feature_name.
                            dosage = WebUtility.HtmlEncode(DS2.Tables[0].Rows[j]["Nooftimes"].ToString());
                            string duration = "";
                            string duratio1 = "";
                            duratio1 = "Duration";
                            duration = WebUtility.HtmlEncode(DS2.Tables[0].Rows[j]["No of Days"].ToString());

                            string quantit = "";
                            string quantit1 = "";
                            quantit1 = "Qty";
                            quantit = DS2.Tables[0].Rows[j]["Status3"].ToString();
                            string way = "";
                            string way1 = "";
                            way1 = "Way of Use";
                            way = WebUtility.HtmlEncode(DS2.Tables[0].Rows[j]["Feature_name"].ToString().Replace("'", "''"));
                            string adddd = "";
                            try
                            {
                                adddd = DS2.Tables[0].Rows[j]["Status5"].ToString();
                            }
                            catch
                            {
                            }
                            string durationmeddendss = "1";
                            try
                            {
                                durationmeddendss = DS2.Tables[0].Rows[j]["Status6"].ToString();
                                if (durationmeddendss == "")
                                {
                                    durationmeddendss = "1";
                                }
                            }
                            catch
                            {
                            }

                            string page111111 = "";
                            if (d11 != "")
                            {
                                try
                                {
                                    // The first row (j == 0) also writes the Rx title, the
                                    // separator lines and the Medicine, Dosage, Way of Use and
                                    // Duration header before its own line. Later rows add only
                                    // their numbered line, for example "2) name". If the first
                                    // row's name is blank, this header is not written.
                                    if (j == 0)
                                    {
                                        k = k + 1;
                                        strBody = strBody + "<tr>";
                                        strBody = strBody + "<td colspan='5'><table style='width:100%; ' border='0' ><tbody><tr><td style='width:50%' colspan='4' class='normal1'>Rx</td></tr>";
                                        strBody = strBody + "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                                        strBody = strBody + "<tr><td style='width:60%' class='normal1' colspan='2'>Medicine</td><td style='width:5%' class='normal1'>" + dosage1 + "</td><td style='width:20%' class='normal1'>" + way1 + "</td><td style='width:10%' class='normal1'>" + duratio1 + "</td></tr>";
                                        strBody = strBody + "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                                        strBody = strBody + "<tr><td style='width:60%' class='normal' colspan='2'>" + k.ToString() + ") " + d11 + "</td><td style='width:5%' class='normal'>" + dosage + "</td><td style='width:20%' class='normal'>" + way + "</td><td style='width:10%' class='normal'>" + duration + "</td></tr>";
                                    }
                                    else
                                    {
                                        k = k + 1;
                                        strBody = strBody + "<tr><td style='width:60%' class='normal' colspan='2'>" + k.ToString() + ") " + d11 + "</td><td style='width:5%' class='normal'>" + dosage + "</td><td style='width:20%' class='normal'>" + way + "</td><td  style='width:10%' class='normal'>" + duration + "</td></tr>";
                                    }

                                }
                                catch
                                {

                                }
                            }
                        }

                    }
                    // The nested medicine table opened with the first row is closed only when rows
                    // were returned. The separator line below is appended whenever the Medication
                    // section is listed, even when it has no medicines.
                    if (DS2 != null && DS2.Tables[0].Rows.Count > 0)
                    {
                        strBody = strBody + " </tbody></table> </td></tr>";
                    }
                    strBody = strBody + "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                }
                if (ds3.Tables[0].Rows[i]["Head"].ToString() == "Investigation")
                {
                    // Investigation prints its heading unconditionally, bold in Times New Roman,
                    // before any lookup, so an empty section still shows its title.
                    strBody = strBody + " <tr><td colspan='3'><font face='Times New Roman' size='10'><b>" + test2 + "</b></font></td></tr>";
                    DataSet DS2 = new DataSet();
                    // Tests: each distinct pair is joined on the server as Status6-Test_name, and
                    // all tests are printed together on one line separated by " - ".
                    test = "select distinct concat(t3.Status6,'-',t3.Test_name)  as 'FeatureName',t4.Groupname from tblreceptiontestopddetails t inner join test_master t3 on (t.testid=t3.Test_Id) inner join tblgroup t4 on(t3.groupid=t4.Id) where t.Recptid=@Patientid and t.Stautus=0 and t.Date=@date and t.FinancialYear=@session";
                    if (sqlcon.State == 0)
                    {
                        sqlcon.Open();
                    }
                    cmd = new SqlCommand(test, sqlcon);
                    cmd.Parameters.AddWithValue("@Patientid", Patientid);
                    cmd.Parameters.AddWithValue("@date", d3);
                    cmd.Parameters.AddWithValue("@session", Global.Activesession + "");
                    SqlDataAdapter hh = new SqlDataAdapter(cmd);
                    hh.Fill(DS2);
                    if (DS2 != null && DS2.Tables[0].Rows.Count > 0)
                    {
                        string test3 = "";
                        for (int j = 0; j < DS2.Tables[0].Rows.Count; j++)
                        {
                            string d11 = WebUtility.HtmlEncode(DS2.Tables[0].Rows[j]["FeatureName"].ToString());
                            string groupname = DS2.Tables[0].Rows[j]["Groupname"].ToString();
                            if (j == 0)
                            {
                                test3 = test3 + d11;

                            }
                            else
                            {
                                test3 = test3 + " - " + d11;
                            }

                            if (j == DS2.Tables[0].Rows.Count - 1)
                            {
                                if (test3 != "")
                                {
                                    if (j == 0)
                                    {
                                        strBody = strBody + " <tr><td colspan='4' class='normal'>" + test3 + "</td></tr> ";
                                    }
                                    else
                                    {
                                        strBody = strBody + " <tr><td colspan='4' class='normal'>" + test3 + "</td></tr> ";
                                    }
                                }
                            }
                        }
                    }
                    DataSet d14 = new DataSet();
                    // Radiology names for this Patientid on date d3 and in the session are built
                    // the same way into a second line. Tests and radiology therefore appear as two
                    // separate rows under one heading.
                    test = "select distinct (t1.Radiology)  as 'Radiology' from tblopdrediologytable t inner join tblradiologymaster t1 on (t.RadilogyMasterid=t1.Id) inner join tblradiologytypemaster t2 on(t1.Status1=t2.id )  where t.Patientid=@Patientid and t.Date=@date and t.FinancialYear=@session";
                    if (sqlcon.State == 0)
                    {
                        sqlcon.Open();
                    }
                    cmd = new SqlCommand(test, sqlcon);
                    cmd.Parameters.AddWithValue("@Patientid", Patientid);
                    cmd.Parameters.AddWithValue("@date", d3);
                    cmd.Parameters.AddWithValue("@session", Global.Activesession + "");
                    SqlDataAdapter aa1 = new SqlDataAdapter(cmd);
                    aa1.Fill(d14);
                    if (d14 != null && d14.Tables[0].Rows.Count > 0)
                    {
                        string pagelll = "";
                        for (int jk = 0; jk < d14.Tables[0].Rows.Count; jk++)
                        {
                            string idll = WebUtility.HtmlEncode(d14.Tables[0].Rows[jk]["Radiology"].ToString());
                            if (jk == 0)
                            {
                                pagelll = pagelll + idll;

                            }
                            else
                            {
                                pagelll = pagelll + " - " + idll;
                            }

                            if (jk == d14.Tables[0].Rows.Count - 1)
                            {
                                if (pagelll != "")
                                {
                                    if (jk == 0)
                                    {
                                        strBody = strBody + " <tr><td colspan='4' class='normal'>" + pagelll + "</td></tr> ";
                                    }
                                    else
                                    {
                                        strBody = strBody + " <tr><td colspan='4' class='normal'>" + pagelll + "</td></tr> ";
                                    }

                                }
                            }
                        }
                    }
                }

                if (ds3.Tables[0].Rows[i]["Head"].ToString() == "Preventive Strategies")
                {
                    DataSet DS2 = new DataSet();
                    // Preventive Strategies reads distinct Doctorfind entries from
                    // medicinelimit_master for this Patientid on date d3, with no session filter,
                    // and joins them like Chief Complaints.
                    test = "select distinct (t1.Doctorfind) as 'Doctorfind',t1.Font from tblopddoctorfindingdetailsfood t inner join medicinelimit_master t1 on (t.doctorfindid=t1.id) where t.Patientid=@Patientid and t.date=@date";
                    if (sqlcon.State == 0)
                    {
                        sqlcon.Open();
                    }
                    cmd = new SqlCommand(test, sqlcon);
                    cmd.Parameters.AddWithValue("@Patientid", Patientid);
                    cmd.Parameters.AddWithValue("@date", d3);
                    SqlDataAdapter hh = new SqlDataAdapter(cmd);
                    hh.Fill(DS2);
                    if (DS2 != null && DS2.Tables[0].Rows.Count > 0)
                    {
                        string test3 = "";
                        for (int j = 0; j < DS2.Tables[0].Rows.Count; j++)
                        {
                            string d11 = WebUtility.HtmlEncode(DS2.Tables[0].Rows[j]["Doctorfind"].ToString().Replace("'", "''"));
                            string jj = "";
                            try
                            {
                                jj = DS2.Tables[0].Rows[j]["Font"].ToString();
                            }
                            catch
                            {
                            }
                            if (j == 0)
                            {
                                test3 = test3 + d11;

                            }
                            else
                            {
                                test3 = test3 + " - " + d11;
                            }

                            if (j == DS2.Tables[0].Rows.Count - 1)
                            {
                                if (test3 != "")
                                {
                                    strBody = strBody + " <tr><td colspan='4' class='normal1'>" + test2 + "</td></tr>";
                                    strBody = strBody + " <tr><td colspan='4' class='normal'>" + test3 + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                if (ds3.Tables[0].Rows[i]["Head"].ToString() == "Vaccination")
                {
                    DataSet DS2 = new DataSet();
                    // Vaccination keeps only rows with Status2 '1'. Each row is shown as the
                    // vaccine name and Status7 formatted d-M-yyyy, and the rows are joined by " -
                    // ". This query also has no session filter.
                    test = "select distinct concat( t1.vaccination,' - ',Format(t.Status7,'d-M-yyyy')) as 'Doctorfind','' as 'Font',t.Status2 from tblopddoctorfindingdetailsfoodvaccination t inner join tblvaccinationmaster t1 on (t.doctorfindid=t1.Id)  where t.Patientid=@Patientid and t.date=@date and t.Status2='1'";
                    if (sqlcon.State == 0)
                    {
                        sqlcon.Open();
                    }
                    cmd = new SqlCommand(test, sqlcon);
                    cmd.Parameters.AddWithValue("@Patientid", Patientid);
                    cmd.Parameters.AddWithValue("@date", d3);
                    SqlDataAdapter hh = new SqlDataAdapter(cmd);
                    hh.Fill(DS2);
                    if (DS2 != null && DS2.Tables[0].Rows.Count > 0)
                    {
                        string test3 = "";
                        for (int j = 0; j < DS2.Tables[0].Rows.Count; j++)
                        {
                            // Each row is handled inside its own try, so an exception on one row
                            // skips that row and the loop continues.
                            try
                            {
                                string d11 = WebUtility.HtmlEncode(DS2.Tables[0].Rows[j]["Doctorfind"].ToString());
                                string fonts = "";
                                try
                                {
                                    fonts = DS2.Tables[0].Rows[j]["Font"].ToString();
                                }
                                catch
                                {

                                }
                                string fonts2 = "";
                                try
                                {
                                    fonts2 = DS2.Tables[0].Rows[j]["Status7"].ToString();
                                }
                                catch
                                {

                                }
                                string Dosage3 = "0";
                                try
                                {
                                    Dosage3 = DS2.Tables[0].Rows[j]["Status2"].ToString();
                                    if (Dosage3 == "")
                                    {
                                        Dosage3 = "0";
                                    }
                                }
                                catch
                                {
                                }
                                if (j == 0)
                                {
                                    test3 = test3 + d11;

                                }
                                else
                                {
                                    test3 = test3 + " - " + d11;
                                }

                                if (j == DS2.Tables[0].Rows.Count - 1)
                                {
                                    if (test3 != "")
                                    {
                                        strBody = strBody + " <tr><td colspan='4'  class='normal1'>" + test2 + "</td></tr>";
                                        strBody = strBody + " <tr><td colspan='4' class='normal'>" + test3 + "</td></tr> ";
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
                DataSet dshh = new DataSet();
                // Next appointment: date1 is formatted as d-M-yyyy followed by the full weekday
                // name from the dddd format. Only the first returned row is printed, as a bold
                // line.
                test = "select concat(Format(date1,'d-M-yyyy'),' - ',Format(date1,'dddd')) as 'DAtes', Format(date1,'yyyy-M-d') as 'Dates1' from zzzzzzzzzsendopdsms where patientid=@Patientid";
                if (sqlcon.State == 0)
                {
                    sqlcon.Open();
                }
                cmd = new SqlCommand(test, sqlcon);
                cmd.Parameters.AddWithValue("@Patientid", Patientid);
                SqlDataAdapter hhhh = new SqlDataAdapter(cmd);
                hhhh.Fill(dshh);
                if (dshh != null && dshh.Tables[0].Rows.Count > 0)
                {
                    string test1 = "Next Appointment Date : " + WebUtility.HtmlEncode(dshh.Tables[0].Rows[0]["DAtes"].ToString()) + "";
                    strBody = strBody + " <tr><td colspan='3' class='normal1'>" + test1 + "</td></tr>";
                }
            }
            catch
            {
            }

            try
            {
                // Referral line: Patientname from tblopdtable is printed after Refer To unless it
                // is exactly Self, SELF, . or empty. The comparison is case-sensitive, so a value
                // such as self is printed. With no tblopdtable row nothing is added.
                if (ds1 != null && ds1.Tables[0].Rows.Count > 0 && ds1.Tables[0].Rows[0]["Patientname"].ToString() != "Self" && ds1.Tables[0].Rows[0]["Patientname"].ToString() != "." && ds1.Tables[0].Rows[0]["Patientname"].ToString() != "" && ds1.Tables[0].Rows[0]["Patientname"].ToString() != "SELF")
                {
                    string referto = "Refer To    " + WebUtility.HtmlEncode(ds1.Tables[0].Rows[0]["Patientname"].ToString()) + "";
                    strBody = strBody + " <tr><td colspan='3' class='normal1'>" + referto + "</td></tr>";
                }
            }
            catch
            {
            }
            // The section wrapper opened in the loop is closed here only when it was opened and
            // the Medication branch returned rows.
            if (id == "1" && op == "1")
            {
                strBody = strBody + "</tbody></table></td></tr>";
            }

            // Signature block: the doctor name d1 in bold, then d2 and d4 beneath it,
            // right-aligned in an 80% wide cell. With no doctor row these cells are empty.
            strBody = strBody + "  <tr> <td colspan='3'><table style='width:100%;' border='0'><tbody> ";
            strBody = strBody + "<tr> <td style='text-align:right; ' colspan='3'><b>&nbsp;</b></td></tr>";
            strBody = strBody + "<tr> <td style='text-align:right; width:80%'  class='normal1'>" + d1 + "</td><td width:10%>&nbsp;</td><td width:10%></td></tr><tr> <td style='text-align:right; width:80%' class='normal'>" + d2 + "</td><td width:10%>&nbsp;</td><td width:10%>&nbsp;</td></tr><tr> <td style='text-align:right; width:80%' class='normal'>" + d4 + "</td><td width:10%>&nbsp;</td><td width:10%>&nbsp;</td></tr> </tbody> </table></td></tr>";

            // Closes the outer table, the container divs, the form and the document, completing
            // the HTML passed to the generator.
            strBody = strBody + " </thead></table>  </div></div>    </div>    </form></body></html>";
            // GeneratePdf receives the finished HTML and a file name and returns an object
            // exposing both the raw Bytes and a Base64 string of the same PDF.
            var pdfBytes = HtmltoPDF.ValnelorPDF.GeneratePdf(strBody, "OPDPriscription.pdf", null);

            // The Base64 text goes to pdfbyteforsavetimepdf, which is not a local of this method,
            // so it remains readable by other members of the controller after this method returns.
            pdfbyteforsavetimepdf = pdfBytes.Base64;
            // File with a download name sends the bytes as application/pdf, as an attachment named
            // OPDPriscription.pdf.
            return File(pdfBytes.Bytes, "application/pdf", "OPDPriscription.pdf");
        }

    }
}
