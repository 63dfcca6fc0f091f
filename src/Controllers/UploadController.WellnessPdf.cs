/*
 * Builds a printable wellness-record summary for one visit as a single HTML string, converts it to
 * a PDF and stores the result on the controller. The one id argument is bound as @id to every
 * parameterized query. First come the header lookups: patient, practitioner, facility and active
 * session. Each sits in its own try block, so a failure leaves its fields empty, and their values
 * fill the fixed header and signature rows. The session id is written to the shared
 * Global.Activesession and read back as the @session filter, and the visit date from tblopdtable
 * replaces today's date as @date, so both must be settled before the section loop appends one
 * block per heading row from a100opdpriscriptionopddetails.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using System.Data;
using Microsoft.AspNetCore.Routing;
using System.IO;
using System.Net;
using WebApplication1.Models;
using Microsoft.AspNetCore.DataProtection.Repositories;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.AspNetCore.Mvc.Formatters;
using Newtonsoft.Json;
using System.ComponentModel.Design;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.Extensions.Configuration;

namespace WebApplication1.Controllers
{
    public partial class UploadController:Controller
    {
        

        /// <summary>
        /// Takes the id as text and returns nothing. The finished PDF goes to
        /// pdfbytefepriscriptionrecorfdFinalpdfonle at the very end, so a caller reads that member
        /// after this returns. The visit-row query and every section query sit outside any catch,
        /// so a database error there leaves the method by exception, and that member keeps whatever
        /// it held before the call.
        /// </summary>
        public void OPDwellnesspdfbyteforsavint(string data1)
        {
            // ram1 is bound as @id everywhere below, though the column it is compared with differs
            // by table: rep_detailid, Recptid, Patientid or patientid.
            string ram1 = data1.ToString();
            string gf = "";
            // One connection serves every query, and the using declaration disposes it when the
            // method exits, normally or by exception. Each block opens it only when it is closed,
            // because the facility block closes it partway through.
            string gf4 = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection gf411 = new SqlConnection(gf4);
            SqlCommand gd13 = new SqlCommand();
            // Header values start as empty strings, so a lookup that fails or finds no row still
            // leaves a blank but printable cell in the patient table.
            string gf4222 = "", gf4223 = "", gf42244 = "";
            string vrt1 = "";
            string vrt2 = "";
            string vrt4 = "";
            string vrt6 = "";
            string vrt7 = "";
            DataSet ds2 = new DataSet();
            string vvb = "";
            try
            {
                // Patient header. Each alias names a different source column: 'voteridcard' is
                // abhaaddress, 'pancard' is abhanumber, 'age' is sex and 'DOB' is checkdate. The
                // reads below go by alias, so renaming an alias means changing the matching Rows
                // lookup as well.
                gf = "select t.abhaaddress as 'voteridcard',t.abhanumber as 'pancard',t1.[20newrecord5] as 'goudno',FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',FORMAT(t1.checkdate,'dd-MM-yyyy') as 'DOB',t1.Patientname,t1.phno,t1.address,t1.sex as 'age' from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@id";
                if (gf411.State == System.Data.ConnectionState.Closed)
                    gf411.Open();
                gd13 = new SqlCommand(gf, gf411);
                gd13.Parameters.AddWithValue("@id", ram1);
                SqlDataAdapter wm5 = new SqlDataAdapter(gd13);
                // Only the first returned row is read. When no row matches, every header field
                // keeps its empty default.
                wm5.Fill(ds2);
                if (ds2 != null && ds2.Tables[0].Rows.Count > 0)
                {
                    // Every database value is HTML-encoded before it is concatenated into markup,
                    // so a stored < or & shows as text and does not break the table structure.
                    gf4222 = WebUtility.HtmlEncode(ds2.Tables[0].Rows[0]["pancard"].ToString());
                    gf4223 = WebUtility.HtmlEncode(ds2.Tables[0].Rows[0]["voteridcard"].ToString());
                    vrt1 = WebUtility.HtmlEncode(ds2.Tables[0].Rows[0]["goudno"].ToString());
                    vrt2 = WebUtility.HtmlEncode(ds2.Tables[0].Rows[0]["Patientname"].ToString());
                    vrt4 = WebUtility.HtmlEncode(ds2.Tables[0].Rows[0]["phno"].ToString());
                    vrt6 = WebUtility.HtmlEncode(ds2.Tables[0].Rows[0]["age"].ToString());
                    vrt7 = WebUtility.HtmlEncode(ds2.Tables[0].Rows[0]["address"].ToString());
                    try
                    {
                        // The birth-date read has its own try, so a failure here leaves BirthDate
                        // blank without losing the fields already read above it.
                        gf42244 = WebUtility.HtmlEncode(ds2.Tables[0].Rows[0]["DOB"].ToString());
                    }
                    catch { }
                }
            }
            catch
            {

            }
            // Default @date for the section queries. Today's date is round-tripped through the
            // current culture's short date string, which drops the time, then formatted as a
            // four-digit year, two-digit month and two-digit day joined by hyphens. The visit-row
            // lookup below replaces it when it finds a row.
            string ram = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();

            string ck = "";
            string cl = "";
            string cm = "";
            DataSet vrt10 = new DataSet();
            try
            {
                // Practitioner for this visit. Name, qualification and registration number fill
                // the 'Dr.' line in the header and the right-aligned signature block at the end.
                gf = "select t1.Name,t1.Eduquali,t1.Registrationno from tblreceptiontreatmentdetails t inner join tblteacherreg t1 on (t.doctorid=t1.RegNO) where t.Recptid=@id";
                if (gf411.State == System.Data.ConnectionState.Closed)
                    gf411.Open();
                gd13 = new SqlCommand(gf, gf411);
                gd13.Parameters.AddWithValue("@id", ram1);
                SqlDataAdapter vvb10 = new SqlDataAdapter(gd13);
                vvb10.Fill(vrt10);
                // First row only. When no practitioner is linked, both the Dr. line and the
                // signature block print with empty values.
                if (vrt10 != null && vrt10.Tables[0].Rows.Count > 0)
                {
                    ck = WebUtility.HtmlEncode(vrt10.Tables[0].Rows[0]["Name"].ToString());
                    cl = WebUtility.HtmlEncode(vrt10.Tables[0].Rows[0]["Eduquali"].ToString());
                    cm = WebUtility.HtmlEncode(vrt10.Tables[0].Rows[0]["Registrationno"].ToString());
                }

            }
            catch
            {

            }
            string vvb11 = "";

            DataSet gs21 = new DataSet();
            try
            {
                // Facility profile. The first row whose Statusofdepartment is 'ALL' supplies the
                // name printed after 'Facility :' in the header.
                gf = "SELECT t.logo_image, t.Lab_name,concat(t.street,t.city,t.state,t.pincode) as 'address',concat(t.Phone,t.Mobile) as 'phone',t.email as 'email',t.web_site, t.Statusofdepartment, t.Statusfi1, t.[20newrecord5], t.Hospitalregtationno, t.Panno, t.[20newrecord1], t.logo_image, t.nabhlogo FROM   tbllab_profile t where Statusofdepartment='ALL'";
                if (gf411.State == System.Data.ConnectionState.Closed)
                    gf411.Open();
                gd13 = new SqlCommand(gf, gf411);
                SqlDataAdapter bnh15 = new SqlDataAdapter(gd13);
               bnh15.Fill(gs21);
                if (gs21 != null && gs21.Tables[0].Rows.Count > 0)
                {
                    vvb11 = WebUtility.HtmlEncode(gs21.Tables[0].Rows[0]["Lab_name"].ToString());
                    try
                    {
                        // The cast throws when logo_image is NULL, because DBNull is not a byte
                        // array. The empty catch then leaves Global.logoimagebase64stringfinald
                        // holding its previous value.
                        byte[] gs16 = (byte[])gs21.Tables[0].Rows[0]["logo_image"];
                        // The logo is kept as a data URI with a JPEG media-type prefix on shared
                        // static state, where any code reading that member sees the latest
                        // facility logo.
                        Global.logoimagebase64stringfinald = "data:image/jpeg;base64," + Convert.ToBase64String(gs16);
                    }
                    catch
                    { }
                }
                // Closing here is the reason every later block checks the state and reopens the
                // connection before running its query.
                gf411.Close();
            }
            catch
            {

            }
            try
            {
                // Active session. The first row with status '1' supplies the value that the
                // section queries compare with FinancialYear. When there is no such row the
                // literal 'None' is stored, and it then matches only rows whose FinancialYear
                // equals 'None'.
                string vvb15 = "select sessionID from tblsessionmaster where status='1'";
                DataSet gs23 = new DataSet();
                if (gf411.State == System.Data.ConnectionState.Closed)
                    gf411.Open();
                gd13 = new SqlCommand(vvb15, gf411);
                SqlDataAdapter gs19 = new SqlDataAdapter(gd13);
                gs19.Fill(gs23);
                if (gs23 == null || gs23.Tables[0].Rows.Count < 1)
                {
                    Global.Activesession = "None";
                }
                else
                {
                    // Global.Activesession is static, so the value is shared beyond this request.
                    // If this query throws, the earlier value stays, and the section queries
                    // filter on that.
                    Global.Activesession = gs23.Tables[0].Rows[0]["sessionID"].ToString();
                }
            }
            catch
            {

            }

            DataSet vvb17 = new DataSet();

            // Visit row. Its date is formatted as year-month-day to match the string form of ram,
            // and it becomes the @date filter for most sections. Its Patientname column is read
            // again near the end for the referral line. There is no try here, so a query error
            // ends the method.
            gf = "select Patientname,Status1,Format(Currenttime,'yyyy-MM-dd') as 'dateddd' from tblopdtable where Patientid=@id";
            if (gf411.State == System.Data.ConnectionState.Closed)
                gf411.Open();
            gd13 = new SqlCommand(gf, gf411);
            gd13.Parameters.AddWithValue("@id", ram1);
            SqlDataAdapter gs66 = new SqlDataAdapter(gd13);
            gs66.Fill(vvb17);
            if (vvb17 != null && vvb17.Tables[0].Rows.Count > 0)
            {
                // The first row's visit date overrides today's date. From here on, every section
                // query that takes @date filters on the visit day.
                ram = vvb17.Tables[0].Rows[0]["dateddd"].ToString();
            }

            // The whole page is one outer table whose thead holds every row, the sections
            // included. The closing tags for that table, the container divs, the form and the
            // document are appended at the very end.
            vvb = "<html xmlns='http://www.w3.org/1999/xhtml'><head id='Head1' runat='server'>    <title>Untitled Page</title>";
            vvb += "<link rel='stylesheet' href='Stylesheets/bootstrap.min.css'></link>";
            vvb += "<style type='text/css'> .normal   { font-variant: normal;  font-family:Arial; font-size: 12px; font-weight: normal; } .normal1 { font-variant: normal; font-family:Arial;  font-size: 15px; font-weight: bold;                } </style>";
            vvb += "</head>";
            vvb += "<body> <form id='form1' runat='server'>    <div>        <div class='container-fluid'>";
            vvb += "<div class='bluediv'>";
            vvb += "<table style='width:100%; margin-left: 3%'> <thead>";
            vvb += "<tr> <td id='commp'> <table id='print_heading'>";
            vvb += "<tbody> <tr> <td width='25%' id='COmpany1'>";
            // The header logo is an absolute file-system path built from the process working
            // directory, not a URL. It is placed unchanged into the img src that the PDF generator
            // receives.
            string vrt11 = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot", "newlogo", "logo.png");
            vvb = vvb + "<img src='" + vrt11 + "' style='width:120px;height:120px;margin-top:10px;'></img>";
            vvb += "</td>";
            vvb += "<td colspan='2' id='COmpany2'>";
            // These rows hold only non-breaking spaces and empty bold tags. They reserve vertical
            // space in the heading cell beside the logo.
            vvb += "<table> <tbody> <tr id='company_name'> <td><font face='Arial' size='5'>&nbsp;</font></td> </tr>";
            vvb += "<tr><td colspan='2'>&nbsp;</td></tr>";
            vvb += "<tr><td> &nbsp; </td></tr>";
            vvb += "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
 
            vvb += "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
            vvb += "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";

            vvb += " </tbody> </table>";
            vvb += "</td></tr> <tr><td colspan='3' style='text-align:right;padding:3px;'></td></tr> </tbody></table></td></tr>";
            // Patient details sit in a four-column table, two label/value pairs per row. Gender
            // shows the 'age' alias and BirthDate shows the 'DOB' alias, so their contents follow
            // the source columns named in the header query.
            vvb += " <tr><td colspan='3'><table style='width:100%;' border='0'><tbody><tr><td style='text-align:center;padding:6px;' colspan='4' ><span>Wellness Record Summary</span></td></tr><tr> <td style='width:16%' class='normal1'>UHID:</td><td style='text-align:left; width:40%'  class='normal'>" + vrt1 + "</td> <td style='width:18%'  class='normal1'>Gender:</td><td style='text-align:left; width:28%' class='normal'> " + vrt6 + "</td></tr><tr> <td style='width:16%' class='normal1'>Patient Name:</td><td style='text-align:left; width:40%' class='normal'>" + vrt2 + "</td><td style='width:18%' class='normal1'>Contact No:</td><td style='text-align:left; width:28%' class='normal'> " + vrt4 + "</td></tr><tr> <td style='width:16%' class='normal1'>Address:</td><td style='text-align:left; width:40%' class='normal'>" + vrt7 + "</td><td style='width:18%' class='normal1'>BirthDate:</td><td style='text-align:left; width:28%' class='normal'> " + gf42244 + "</td></tr>";
            vvb += "<tr> <td style='width:16%' class='normal1'>ABHA No.:</td><td style='text-align:left; width:40%' class='normal'>" + gf4222 + "</td><td style='width:18%' class='normal1'>ABHA Address:</td><td style='text-align:left; width:28%' class='normal'> " + gf4223 + "</td></tr>";
            // The organization and practitioner lines span all four columns. The practitioner line
            // always carries the 'Dr.' prefix, even when the name is empty.
            vvb += "<tr> <td style='width:16%' class='normal1' colspan='4'>Organization Details:</td></tr>";
            vvb += "<tr> <td style='text-align:left; width:40%' class='normal' colspan='4'>Facility : " + vvb11 + "</td></tr>";
            vvb += "<tr> <td style='width:16%' class='normal1' colspan='4'>Practitioner Details:</td></tr>";
            vvb += "<tr> <td style='text-align:left; width:40%' class='normal' colspan='4'>Dr. " +ck + "</td></tr>";
            // An empty row with only a bottom border acts as a horizontal rule. The same device
            // separates the vitals groups, the Rx table and the end of this block.
            vvb += "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr> </tbody></table></td></tr>";
            DataSet gr = new DataSet();
            try
            {
                // Section list, ordered by status1. Each row is one heading. Status3 holds the
                // heading text printed above the section, and Head chooses which branch below
                // builds the section body.
                gf = "select HEAD,Status3 from a100opdpriscriptionopddetails where status='0' and Head='Vitals' order by status1 asc";
                if (gf411.State == System.Data.ConnectionState.Closed)
                    gf411.Open();
                gd13 = new SqlCommand(gf, gf411);
                SqlDataAdapter zxc = new SqlDataAdapter(gd13);
                zxc.Fill(gr);
            }
            catch
            {

            }
            // vvb177 records that the wrapper table for the sections has been opened. The matching
            // closing tags after the loop are therefore appended once, and only if the wrapper was
            // opened.
            string vvb177 = "";
            string wv = "";
            // One pass per heading row. Each branch compares Head exactly with its own literal, so
            // a row matching none of them adds nothing beyond the wrapper opening.
            for (int i = 0; i < gr.Tables[0].Rows.Count; i++)
            {
                if (vvb177 == "")
                {
                    // The wrapper is opened lazily on the first heading row, so a visit with no
                    // heading rows gets no empty wrapper table.
                    vvb += "<tr> <td colspan='3'> <table style='width:100%;' border='0'><tbody>";
                    vvb177 = "1";

                }
                string gd1 = "";
                try
                {
                    // gd1 is the heading text printed above the section. A read failure leaves it
                    // empty, and the section then prints under a blank heading.
                    gd1 = WebUtility.HtmlEncode(gr.Tables[0].Rows[i]["Status3"].ToString());
                }
                catch
                {

                }
                // Chief Complaints. Symptom names for this id, visit date and session are joined
                // with ' - ' into one line; for example, rows Fever, Cough and Cold give 'Fever -
                // Cough - Cold'. The heading and line are appended together once, on the last row,
                // and only if the joined text is non-empty. A single empty name drops the section,
                // while two or more rows always leave separators.
                if (gr.Tables[0].Rows[i]["Head"].ToString() == "Chief Complaints")
                {
                    DataSet cool = new DataSet();
                    gf = "select t1.Symptiomname as 'Symptiomname' from tblreceptiondetails t inner join tblsymptionmaster t1 on (t.Symptomsid=t1.id)  where t.Recptid=@id and t.Stautus=0 and t.date=@date and t.FinancialYear=@session order by t.recdetailsid asc";
                    if (gf411.State == System.Data.ConnectionState.Closed)
                        gf411.Open();
                    gd13 = new SqlCommand(gf, gf411);
                    gd13.Parameters.AddWithValue("@id", ram1);
                    gd13.Parameters.AddWithValue("@date", ram);
                    // @session falls back to an empty string when Global.Activesession is null.
                    // The same fallback appears in every section query that filters by session.
                    gd13.Parameters.AddWithValue("@session", Global.Activesession ?? "");
                    SqlDataAdapter cool1 = new SqlDataAdapter(gd13);
                    cool1.Fill(cool);
                    if (cool != null && cool.Tables[0].Rows.Count > 0)
                    {

                        string cool2 = "";

                        for (int cool3 = 0; cool3 < cool.Tables[0].Rows.Count; cool3++)
                        {
                            string cool4 = WebUtility.HtmlEncode(cool.Tables[0].Rows[cool3]["Symptiomname"].ToString());
                            if (cool3 == 0)
                            {
                                cool2 = cool2 + cool4;
                            }
                            else
                            {
                                cool2 = cool2 + " - " + cool4;
                            }
                            if (cool3 == (cool.Tables[0].Rows.Count - 1))
                            {
                                if (cool2 != "")
                                {
                                    // Two rows go out: the heading in bold style, then the joined
                                    // names in normal style, each spanning all four columns.
                                    vvb = vvb + " <tr><td colspan='4'  class='normal1'>" + gd1 + "</td></tr>";
                                    vvb = vvb + " <tr><td colspan='4' class='normal'>" + cool2 + "</td></tr> ";
                                }
                            }
                        }

                    }
                }
                // Past History uses the same join-and-emit pattern over tblSignificantHistory
                // entries. Here the status filter is on the master row (t2.status) rather than on
                // the detail row.
                if (gr.Tables[0].Rows[i]["Head"].ToString() == "Past History")
                {
                    DataSet cool = new DataSet();
                    gf = "select t2.dignosis as 'Symptiomname' from tblSignificantHistoryprocessdetailsd t join tblSignificantHistory t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@id and t2.status='0'  and t.date=@date and t.FinancialYear=@session order by t.recprovisionalsid asc";
                    if (gf411.State == System.Data.ConnectionState.Closed)
                        gf411.Open();
                    gd13 = new SqlCommand(gf, gf411);
                    gd13.Parameters.AddWithValue("@id", ram1);
                    gd13.Parameters.AddWithValue("@date", ram);
                    gd13.Parameters.AddWithValue("@session", Global.Activesession ?? "");
                    SqlDataAdapter cool1 = new SqlDataAdapter(gd13);
                    cool1.Fill(cool);
                    if (cool != null && cool.Tables[0].Rows.Count > 0)
                    {

                        string cool2 = "";

                        for (int cool3 = 0; cool3 < cool.Tables[0].Rows.Count; cool3++)
                        {
                            string cool4 = WebUtility.HtmlEncode(cool.Tables[0].Rows[cool3]["Symptiomname"].ToString());
                            if (cool3 == 0)
                            {
                                cool2 = cool2 + cool4;
                            }
                            else
                            {
                                cool2 = cool2 + " - " + cool4;
                            }
                            if (cool3 == (cool.Tables[0].Rows.Count - 1))
                            {
                                if (cool2 != "")
                                {
                                    vvb = vvb + " <tr><td colspan='4' class='normal1'>" + gd1 + "</td></tr>";
                                    vvb = vvb + " <tr><td colspan='4' class='normal'>" + cool2 + "</td></tr> ";
                                }
                            }
                        }

                    }
                }
                // Allergies History uses the same pattern, with names taken from
                // tblHospitalization through its detail table and filtered on the detail row's
                // Stautus.
                if (gr.Tables[0].Rows[i]["Head"].ToString() == "Allergies History")
                {
                    DataSet cool = new DataSet();
                    gf = "select t2.dignosis as 'Symptiomname' from tblHospitalizationprocessdetailsd t join tblHospitalization t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@id  and t.Stautus=0 and t.date=@date and t.FinancialYear=@session order by t.recprovisionalsid asc";
                    if (gf411.State == System.Data.ConnectionState.Closed)
                        gf411.Open();
                    gd13 = new SqlCommand(gf, gf411);
                    gd13.Parameters.AddWithValue("@id", ram1);
                    gd13.Parameters.AddWithValue("@date", ram);
                    gd13.Parameters.AddWithValue("@session", Global.Activesession ?? "");
                    SqlDataAdapter cool1 = new SqlDataAdapter(gd13);
                    cool1.Fill(cool);
                    if (cool != null && cool.Tables[0].Rows.Count > 0)
                    {

                        string cool2 = "";

                        for (int cool3 = 0; cool3 < cool.Tables[0].Rows.Count; cool3++)
                        {
                            string cool4 = WebUtility.HtmlEncode(cool.Tables[0].Rows[cool3]["Symptiomname"].ToString());
                            if (cool3 == 0)
                            {
                                cool2 = cool2 + cool4;
                            }
                            else
                            {
                                cool2 = cool2 + " - " + cool4;
                            }
                            if (cool3 == (cool.Tables[0].Rows.Count - 1))
                            {
                                if (cool2 != "")
                                {
                                    vvb = vvb + " <tr><td colspan='4' class='normal1'>" + gd1 + "</td></tr>";
                                    vvb = vvb + " <tr><td colspan='4' class='normal'>" + cool2 + "</td></tr> ";
                                }
                            }
                        }

                    }
                }

                // Diagnosis lists distinct names, one row each, instead of a joined line. The
                // heading is tied to index 0, so it prints only when the first name is non-empty.
                // Later non-empty names still print as their own rows.
                if (gr.Tables[0].Rows[i]["Head"].ToString() == "Diagnosis")
                {
                    DataSet cool = new DataSet();
                    gf = "select distinct t1.dignosis from tblreceptionprovisiondiagnosisdetails t inner join tbldiagnosisprovisional t1 on (t.provisionaldiagnosisid=t1.id) where t.Recptid=@id and t.Stautus=0 and t.date=@date and t.FinancialYear=@session";
                    if (gf411.State == System.Data.ConnectionState.Closed)
                        gf411.Open();
                    gd13 = new SqlCommand(gf, gf411);
                    gd13.Parameters.AddWithValue("@id", ram1);
                    gd13.Parameters.AddWithValue("@date", ram);
                    gd13.Parameters.AddWithValue("@session", Global.Activesession ?? "");
                    SqlDataAdapter cool1 = new SqlDataAdapter(gd13);
                    cool1.Fill(cool);
                    if (cool != null && cool.Tables[0].Rows.Count > 0)
                    {
                        for (int cool3 = 0; cool3 < cool.Tables[0].Rows.Count; cool3++)
                        {
                            string cool4 = WebUtility.HtmlEncode(cool.Tables[0].Rows[cool3]["dignosis"].ToString());

                            if (cool4 != "")
                            {

                                if (cool3 == 0)
                                {
                                    vvb = vvb + " <tr><td colspan='4' class='normal1'>" + gd1 + "</td></tr>";
                                    vvb = vvb + " <tr><td colspan='4' class='normal'>" + cool4 + "</td></tr> ";
                                }
                                else
                                {
                                    vvb = vvb + " <tr><td colspan='4' class='normal'>" + cool4 + "</td></tr> ";
                                }
                            }
                        }

                    }
                }
                // Vitals lists checkup results in tblcheckup id order. Status7 is the group label
                // and Status6 the unit. cool5 holds the current label, and a new group header with
                // Value and Unit columns is written only when the label differs from the previous
                // row's. For example, labels G1, G1, G2 give header G1, two rows, a rule, header
                // G2 and one row. A label that returns after another group gets a second header.
                if (gr.Tables[0].Rows[i]["Head"].ToString() == "Vitals")
                {
                    DataSet cool = new DataSet();
                    gf = "select  t1.Name as 'Name',t.Result as 'Result',t1.Status7,t1.Status6 from tblreceptioncheckupdetails t inner join tblcheckup t1 on (t.Checkupid=t1.Id) where t.Recptid=@id and t.Stautus=0 and t.Date=@date and t.FinancialYear=@session ORDER BY t1.id asc";
                    if (gf411.State == System.Data.ConnectionState.Closed)
                        gf411.Open();
                    gd13 = new SqlCommand(gf, gf411);
                    gd13.Parameters.AddWithValue("@id", ram1);
                    gd13.Parameters.AddWithValue("@date", ram);
                    gd13.Parameters.AddWithValue("@session", Global.Activesession ?? "");
                    SqlDataAdapter cool1 = new SqlDataAdapter(gd13);
                    cool1.Fill(cool);
                    if (cool != null && cool.Tables[0].Rows.Count > 0)
                    {

                        string cool5 = "";
                        for (int cool3 = 0; cool3 < cool.Tables[0].Rows.Count; cool3++)
                        {
                            string cool4 = WebUtility.HtmlEncode(cool.Tables[0].Rows[cool3]["Name"].ToString());
                            string cool7 = WebUtility.HtmlEncode(cool.Tables[0].Rows[cool3]["Result"].ToString());

                            string cool9 = WebUtility.HtmlEncode(cool.Tables[0].Rows[cool3]["Status7"].ToString());
                            string cool10 = WebUtility.HtmlEncode(cool.Tables[0].Rows[cool3]["Status6"].ToString());

                            if (cool5 == "")
                            {
                                cool5 = cool9;
                                vvb = vvb + " <tr><td colspan='2' class='normal1'><b>" + cool9 + "</b></td><td colspan='1' class='normal1'>Value</td><td colspan='1' class='normal1'>Unit</td></tr>";
                                vvb += "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                                // The first row writes its group header, a rule and then its own
                                // data row: name, result and unit.
                                vvb = vvb + " <tr><td colspan='2' class='normal'>" + cool4 + "</td><td colspan='1' class='normal'>" + cool7 + "</td><td colspan='1' class='normal'>" + cool10 + "</td></tr> ";
                            }
                            else if (cool5 == cool9)
                            {
                                vvb = vvb + " <tr><td colspan='2' class='normal'>" + cool4 + "</td><td colspan='1' class='normal'>" + cool7 + "</td><td colspan='1' class='normal'>" + cool10 + "</td></tr> ";


                            }
                            else
                            {
                                cool5 = cool9;
                                // On a label change, a rule closes the previous group before the
                                // new header, so groups are separated by a divider both above and
                                // below their header.
                                vvb += "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                                vvb = vvb + " <tr><td colspan='2' class='normal1'><b>" + cool9 + "</b></td><td colspan='1' class='normal1'>Value</td><td colspan='1' class='normal1'>Unit</td></tr>";
                                vvb += "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                                vvb = vvb + " <tr><td colspan='2' class='normal'>" + cool4 + "</td><td colspan='1' class='normal'>" + cool7 + "</td><td colspan='1' class='normal'>" + cool10 + "</td></tr> ";

                            }

                        }

                    }
                    // This closing rule is appended even when no vitals were found, so the Vitals
                    // heading always leaves one divider in the output.
                    vvb += "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                }
                // Examination joins doctor findings with ' - ' as Chief Complaints does, but
                // filters on Patientid and status. The emit check tests cool4, the last value
                // alone, so an empty last finding leaves the whole section out even when earlier
                // findings had text.
                if (gr.Tables[0].Rows[i]["Head"].ToString() == "Examination")
                {
                    DataSet cool = new DataSet();
                    gf = "select t1.Doctorfind as 'Doctorfind' from tblopddoctorfindingdetails t inner join tbldoctorfind t1 on (t.doctorfindid=t1.id)  where t.Patientid=@id and t.status=0 and t.date=@date and t.FinancialYear=@session  order by t.id asc";
                    if (gf411.State == System.Data.ConnectionState.Closed)
                        gf411.Open();
                    gd13 = new SqlCommand(gf, gf411);
                    gd13.Parameters.AddWithValue("@id", ram1);
                    gd13.Parameters.AddWithValue("@date", ram);
                    gd13.Parameters.AddWithValue("@session", Global.Activesession ?? "");
                    SqlDataAdapter cool1 = new SqlDataAdapter(gd13);
                    cool1.Fill(cool);
                    if (cool != null && cool.Tables[0].Rows.Count > 0)
                    {

                        string cool2 = "";

                        for (int cool3 = 0; cool3 < cool.Tables[0].Rows.Count; cool3++)
                        {
                            string cool4 = WebUtility.HtmlEncode(cool.Tables[0].Rows[cool3]["Doctorfind"].ToString());
                            if (cool3 == 0)
                            {
                                cool2 = cool2 + cool4;
                            }
                            else
                            {
                                cool2 = cool2 + " - " + cool4;
                            }
                            if (cool3 == (cool.Tables[0].Rows.Count - 1))
                            {
                                if (cool4 != "")
                                {
                                    vvb = vvb + " <tr><td colspan='4' class='normal1'>" + gd1 + "</td></tr>";
                                    vvb = vvb + " <tr><td colspan='4' class='normal'>" + cool2 + "</td></tr> ";
                                }
                            }
                        }

                    }
                }

                // Final Advice lists distinct advice names matched by patientid and Date1 only,
                // with no session filter. The first name goes under the heading in the normal
                // style. Each later name becomes its own three-column row inside a Times New Roman
                // font tag.
                if (gr.Tables[0].Rows[i]["Head"].ToString() == "Final Advice")
                {
                    DataSet cool = new DataSet();
                    gf = "select distinct t1.operationname as'advicename' from aatbladviceforpatient t inner join tbloperationname t1 on(t.advicename=t1.id) where t.patientid=@id and t.Date1=@date ";
                    if (gf411.State == System.Data.ConnectionState.Closed)
                        gf411.Open();
                    gd13 = new SqlCommand(gf, gf411);
                    gd13.Parameters.AddWithValue("@id", ram1);
                    gd13.Parameters.AddWithValue("@date", ram);
                    SqlDataAdapter cool1 = new SqlDataAdapter(gd13);
                    cool1.Fill(cool);
                    if (cool != null && cool.Tables[0].Rows.Count > 0)
                    {
                        for (int cool3 = 0; cool3 < cool.Tables[0].Rows.Count; cool3++)
                        {
                            string cool4 = WebUtility.HtmlEncode(cool.Tables[0].Rows[cool3]["advicename"].ToString());


                            if (cool4 != "")
                            {
                                if (cool3 == 0)
                                {
                                    vvb = vvb + " <tr><td colspan='4' class='normal1'>" + gd1 + "</td></tr>";
                                    vvb = vvb + " <tr><td colspan='4' class='normal'>" + cool4 + "</td></tr> ";
                                }
                                else
                                {
                                    vvb = vvb + " <tr><td colspan='3'><font face='Times New Roman' size='10'>" + cool4 + "</font></td></tr> ";
                                }
                            }
                        }

                    }
                }
                // Medication puts every medicine row for this id and session, with no date filter,
                // into a nested Rx table. The columns are a numbered name, Dosage (the tbldosage
                // name read through the 'Nooftimes' alias), Way of Use and Duration (the field3
                // value).
                if (gr.Tables[0].Rows[i]["Head"].ToString() == "Medication")
                {

                    DataSet cool = new DataSet();
                    // Way of Use comes back blank whenever the dosage name is 'None'. 'No of Days'
                    // returns field3 as stored.
                    gf = "select t1.id, t1.Medicinename as 'Medicinename',t3.Dosage as 'Nooftimes',(case when t3.Dosage='None' then t.Morning else (Concat('(',t3.Dosage,') ',(case when t.Morning ='0' then '' else concat('M','-',t3.noofdosage,', ')end ),(case when t.Afternoon ='0' then '' else concat('A','-',t3.Status1,', ')end ),(case when t.Evening ='0' then '' else concat('E','-',t3.Status2,', ')end ),(case when t.Night ='0' then '' else concat('N','-',t3.Status3,', ')end )) )end )as 'mm',(case when t3.Dosage='None' then '' else t2.Feature_name end) as 'Feature_name',(case when t.field3='Regular' then'Regular' else t.field3 end) as 'No of Days',t2.Status5,t.Status3,t.Status7,t.Status6 from tblreceptionmedicineopddetails t inner join medicinemaster t1 on (t.medicineid=t1.id) inner join medicinefeature_master t2 on (t.wayofuse=t2.Feature_Id) inner join tbldosage t3  on(t.Disageid=t3.Id ) where t.Recptid=@id and t.FinancialYear=@session order by t.recmedicineopdsid asc";
                    if (gf411.State == System.Data.ConnectionState.Closed)
                        gf411.Open();
                    gd13 = new SqlCommand(gf, gf411);
                    gd13.Parameters.AddWithValue("@id", ram1);
                    gd13.Parameters.AddWithValue("@session", Global.Activesession ?? "");
                    SqlDataAdapter cool1 = new SqlDataAdapter(gd13);
                    cool1.Fill(cool);
                 
                    if (cool != null && cool.Tables[0].Rows.Count > 0)
                    {
                        wv = "1";

                        // ikl34 numbers only the rows actually written, because it is incremented
                        // inside the non-empty name check. For example, names A, empty and B print
                        // as '1) A' and '2) B'.
                        int ikl34 = 0;
                        for (int cool3 = 0; cool3 < cool.Tables[0].Rows.Count; cool3++)
                        {
                            string hi3 = "";
                            hi3 = WebUtility.HtmlEncode(cool.Tables[0].Rows[cool3]["Medicinename"].ToString());
                            string vvb42 = "";
                            string vvb41 = "";
                            vvb41 = "Dosage";
                            vvb42 = WebUtility.HtmlEncode(cool.Tables[0].Rows[cool3]["Nooftimes"].ToString());

                            string hi4 = "";
                            string hi5 = "";
                            hi5 = "Duration";



                            hi4 = WebUtility.HtmlEncode(cool.Tables[0].Rows[cool3]["No of Days"].ToString());

                            string asx = "";
                            string asx1 = "";
                            asx1 = "Way of Use";
                            asx = WebUtility.HtmlEncode(cool.Tables[0].Rows[cool3]["Feature_name"].ToString().Replace("'", "''"));

                                if (hi3 != "")
                                {
                                    try
                                    {
                                        // The Rx title, column captions and nested table opening
                                        // go out only with index 0, in the same step as that row's
                                        // data.
                                        if (cool3 == 0)
                                        {
                                            ikl34 += 1;
                                            vvb += "<tr>";
                                            vvb += "<td colspan='5'><table style='width:100%; ' border='0' ><tbody><tr><td style='width:50%' colspan='4' class='normal1'>Rx</td></tr>";
                                            vvb += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                                            vvb = vvb + "<tr><td style='width:60%' class='normal1' colspan='2'>Medicine</td><td style='width:5%' class='normal1'>" + vvb41 + "</td><td style='width:20%' class='normal1'>" + asx1 + "</td><td style='width:10%' class='normal1'>" + hi5 + "</td></tr>";
                                            vvb += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                                            // Each medicine row puts the running number and a
                                            // closing parenthesis before the name, then the
                                            // dosage, way of use and duration cells.
                                            vvb = vvb + "<tr><td style='width:60%' class='normal' colspan='2'>" + ikl34.ToString() + ") " + hi3 + "</td><td style='width:5%' class='normal'>" + vvb42 + "</td><td style='width:20%' class='normal'>" + asx + "</td><td style='width:10%' class='normal'>" + hi4 + "</td></tr>";


                                        }
                                        else
                                        {
                                            ikl34 += 1;
                                            vvb = vvb + "<tr><td style='width:60%' class='normal' colspan='2'>" + ikl34.ToString() + ") " + hi3 + "</td><td style='width:5%' class='normal'>" + vvb42 + "</td><td style='width:20%' class='normal'>" + asx + "</td><td  style='width:10%' class='normal'>" + hi4 + "</td></tr>";
                                            
                                        }
                                    }
                                    catch
                                    { }
                                
                            }
                        }
                    }
                    // Closes the nested Rx table and adds a divider. These tags are appended
                    // whenever the Medication heading occurs.
                    vvb += " </tbody></table> </td></tr>";
                    vvb += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                }

                // Investigation prints its heading first and unconditionally, in a Times New Roman
                // font tag. One joined line of lab tests and one of radiology names follow, each
                // only when its query returns rows.
                if (gr.Tables[0].Rows[i]["Head"].ToString() == "Investigation")
                {
                    vvb = vvb + " <tr><td colspan='3'><font face='Times New Roman' size='10'><b>" + gd1 + "</b></font></td></tr>";
                    DataSet cool = new DataSet();
                    // Each test shows as Status6, a hyphen and the test name. distinct removes
                    // repeats of the same text and group pair.
                    gf = "select distinct concat(t3.Status6,'-',t3.Test_name)  as 'FeatureName',t4.Groupname from tblreceptiontestopddetails t inner join test_master t3 on (t.testid=t3.Test_Id) inner join tblgroup t4 on(t3.groupid=t4.Id) where t.Recptid=@id and t.Stautus=0 and t.Date=@date and t.FinancialYear=@session";
                    if (gf411.State == System.Data.ConnectionState.Closed)
                        gf411.Open();
                    gd13 = new SqlCommand(gf, gf411);
                    gd13.Parameters.AddWithValue("@id", ram1);
                    gd13.Parameters.AddWithValue("@date", ram);
                    gd13.Parameters.AddWithValue("@session", Global.Activesession ?? "");
                    SqlDataAdapter cool1 = new SqlDataAdapter(gd13);
                    cool1.Fill(cool);
                    if (cool != null && cool.Tables[0].Rows.Count > 0)
                    {

                        string cool2 = "";

                        for (int cool3 = 0; cool3 < cool.Tables[0].Rows.Count; cool3++)
                        {
                            string cool4 = WebUtility.HtmlEncode(cool.Tables[0].Rows[cool3]["FeatureName"].ToString());
                            if (cool3 == 0)
                            {
                                cool2 = cool2 + cool4;
                            }
                            else
                            {
                                cool2 = cool2 + " - " + cool4;
                            }
                            if (cool3 == (cool.Tables[0].Rows.Count - 1))
                            {
                                if (cool2 != "")
                                {
                                    // Both branches append the same row, so a single test and
                                    // several tests render alike.
                                    if (cool3 == 0)
                                    {
                                        vvb = vvb + " <tr><td colspan='4' class='normal'>" + cool2 + "</td></tr> ";
                                    }
                                    else
                                    {
                                        vvb = vvb + " <tr><td colspan='4' class='normal'>" + cool2 + "</td></tr> ";
                                    }
                                }
                            }
                        }

                    }
                    DataSet cool90 = new DataSet();
                    // Radiology names for this id, date and session are made distinct and joined
                    // with ' - ' into a second line under the same heading.
                    gf = "select distinct (t1.Radiology)  as 'Radiology' from tblopdrediologytable t inner join tblradiologymaster t1 on (t.RadilogyMasterid=t1.Id) inner join tblradiologytypemaster t2 on(t1.Status1=t2.id )  where t.Patientid=@id and t.Date=@date and t.FinancialYear=@session";
                    if (gf411.State == System.Data.ConnectionState.Closed)
                        gf411.Open();
                    gd13 = new SqlCommand(gf, gf411);
                    gd13.Parameters.AddWithValue("@id", ram1);
                    gd13.Parameters.AddWithValue("@date", ram);
                    gd13.Parameters.AddWithValue("@session", Global.Activesession ?? "");
                    SqlDataAdapter cool19 = new SqlDataAdapter(gd13);
                    cool19.Fill(cool90);
                    if (cool90 != null && cool90.Tables[0].Rows.Count > 0)
                    {

                        string cool21 = "";

                        for (int cool91 = 0; cool91 < cool90.Tables[0].Rows.Count; cool91++)
                        {
                            string cool92 = WebUtility.HtmlEncode(cool90.Tables[0].Rows[cool91]["Radiology"].ToString());
                            if (cool91 == 0)
                            {
                                cool21 = cool21 + cool92;
                            }
                            else
                            {
                                cool21 = cool21 + " - " + cool92;
                            }
                            if (cool91 == (cool90.Tables[0].Rows.Count - 1))
                            {
                                if (cool21 != "")
                                {
                                    if (cool91 == 0)
                                    {
                                        vvb = vvb + " <tr><td colspan='4' class='normal'>" + cool21 + "</td></tr> ";
                                    }
                                    else
                                    {
                                        vvb = vvb + " <tr><td colspan='4' class='normal'>" + cool21 + "</td></tr> ";
                                    }
                                }
                            }
                        }

                    }
                }
                // Preventive Strategies lists distinct items linked through medicinelimit_master,
                // filtered only by Patientid and date. They are joined with ' - ' into one line
                // under the heading.
                if (gr.Tables[0].Rows[i]["Head"].ToString() == "Preventive Strategies")
                {
                    DataSet cool = new DataSet();
                    gf = "select distinct (t1.Doctorfind) as 'Doctorfind',t1.Font from tblopddoctorfindingdetailsfood t inner join medicinelimit_master t1 on (t.doctorfindid=t1.id) where t.Patientid=@id and t.date=@date";
                    if (gf411.State == System.Data.ConnectionState.Closed)
                        gf411.Open();
                    gd13 = new SqlCommand(gf, gf411);
                    gd13.Parameters.AddWithValue("@id", ram1);
                    gd13.Parameters.AddWithValue("@date", ram);
                    SqlDataAdapter cool1 = new SqlDataAdapter(gd13);
                    cool1.Fill(cool);
                    if (cool != null && cool.Tables[0].Rows.Count > 0)
                    {
                        string cool2 = "";
                        for (int cool3 = 0; cool3 < cool.Tables[0].Rows.Count; cool3++)
                        {
                            string cool4 = WebUtility.HtmlEncode(cool.Tables[0].Rows[cool3]["Doctorfind"].ToString().Replace("'", "''"));

                            if (cool3 == 0)
                            {
                                cool2 = cool2 + cool4;
                            }
                            else
                            {
                                cool2 = cool2 + " - " + cool4;
                            }
                            if (cool3 == (cool.Tables[0].Rows.Count - 1))
                            {
                                if (cool2 != "")
                                {
                                    vvb = vvb + " <tr><td colspan='4' class='normal1'>" + gd1 + "</td></tr>";
                                    vvb = vvb + " <tr><td colspan='4' class='normal'>" + cool2 + "</td></tr> ";
                                }
                            }
                        }

                    }
                }
                // Vaccination covers vaccines whose Status2 is '1'. Each shows as the vaccine
                // name, ' - ' and Status7 formatted as day, month and four-digit year without
                // leading zeros, all joined into one line.
                if (gr.Tables[0].Rows[i]["Head"].ToString() == "Vaccination")
                {
                    DataSet cool = new DataSet();
                    gf = "select distinct concat( t1.vaccination,' - ',Format(t.Status7,'d-M-yyyy')) as 'Doctorfind','' as 'Font',t.Status2 from tblopddoctorfindingdetailsfoodvaccination t inner join tblvaccinationmaster t1 on (t.doctorfindid=t1.Id)  where t.Patientid=@id and t.date=@date and t.Status2='1'";
                    if (gf411.State == System.Data.ConnectionState.Closed)
                        gf411.Open();
                    gd13 = new SqlCommand(gf, gf411);
                    gd13.Parameters.AddWithValue("@id", ram1);
                    gd13.Parameters.AddWithValue("@date", ram);
                    SqlDataAdapter cool1 = new SqlDataAdapter(gd13);
                    cool1.Fill(cool);
                    if (cool != null && cool.Tables[0].Rows.Count > 0)
                    {

                        string cool2 = "";
                        for (int cool3 = 0; cool3 < cool.Tables[0].Rows.Count; cool3++)
                        {
                            // Each row has its own try, so a failing row is skipped while the line
                            // keeps building. Emission happens inside the last row's try, though,
                            // so if that row fails nothing is written for the section.
                            try
                            {
                                string cool4 = WebUtility.HtmlEncode(cool.Tables[0].Rows[cool3]["Doctorfind"].ToString());
                                if (cool3 == 0)
                                {
                                    cool2 = cool2 + cool4;
                                }
                                else
                                {
                                    cool2 = cool2 + " - " + cool4;
                                }

                                if (cool3 == (cool.Tables[0].Rows.Count - 1))
                                {
                                    if (cool2 != "")
                                    {
                                        vvb = vvb + " <tr><td colspan='4'  class='normal1'>" + gd1 + "</td></tr>";
                                        vvb = vvb + " <tr><td colspan='4' class='normal'>" + cool2 + "</td></tr> ";
                                    }
                                }
                            }
                            catch
                            { }
                        }

                    }
                }
            }
            // Referral line from the visit row. The name is printed after 'Refer To' unless it is
            // 'Self', 'SELF', '.' or empty. The comparisons are exact-case, so other spellings
            // such as 'self' still print.
            try
            {
                if (vvb17 != null && vvb17.Tables[0].Rows.Count > 0)
                {
                    if (vvb17.Tables[0].Rows[0]["Patientname"].ToString() != "Self")
                    {
                        if (vvb17.Tables[0].Rows[0]["Patientname"].ToString() != ".")
                        {
                            if (vvb17.Tables[0].Rows[0]["Patientname"].ToString() != "")
                            {
                                if (vvb17.Tables[0].Rows[0]["Patientname"].ToString() != "SELF")
                                {
                                    // The referral text is HTML-encoded like every other database
                                    // value and placed in a bold, three-column row.
                                    string hi = "Refer To    " + WebUtility.HtmlEncode(vvb17.Tables[0].Rows[0]["Patientname"].ToString());
                                    vvb = vvb +
                                         " <tr><td colspan='3' class='normal1'>" + hi + "</td></tr>";

                                }
                            }
                        }
                    }
                }
            }
            catch
            {

            }
            // Closes the section wrapper only if the loop opened it. When it was opened, the
            // referral row above lands inside it.
            if (vvb177 == "1")
            {
                vvb += "</tbody></table></td></tr>";
            }
            // Signature block: practitioner name in bold style, then qualification and
            // registration number, all right-aligned in the wide first column. The cells are blank
            // when the practitioner query found nothing.
            vvb += "  <tr> <td colspan='3'><table style='width:100%;' border='0'><tbody> ";
            vvb += "<tr> <td style='text-align:right; ' colspan='3'><b>&nbsp;</b></td></tr>";
            vvb = vvb + "<tr> <td style='text-align:right; width:80%'  class='normal1'>" + ck + "</td><td width:10%>&nbsp;</td><td width:10%></td></tr><tr> <td style='text-align:right; width:80%' class='normal'>" + cl + "</td><td width:10%>&nbsp;</td><td width:10%>&nbsp;</td></tr><tr> <td style='text-align:right; width:80%' class='normal'>" + cm + "</td><td width:10%>&nbsp;</td><td width:10%>&nbsp;</td></tr> </tbody> </table></td></tr>";

            string hardg1 = "";

            // An image row centred at 150 by 150 pixels, with hardg1 as its source.
            vvb = vvb + "  <tr> <td colspan='3'> <table style='width:100%;' border='0'><tbody> <tr> <td> <div align='center'>  <img src='" + hardg1 + "'  alt='Paris' width='150px' height='150px' /></div> </td> </tr> </tbody></table></td></tr>";

            // Closes the outer table's thead, the table itself, the container divs, the form and
            // the document, in that order.
            vvb += " </thead></table>  </div></div>    </div>    </form></body></html>";

            // Converts the finished markup, passing the output file name and a null third
            // argument. The result is stored on the controller member; as the method's only
            // output, callers read that member after the call returns.
            pdfbytefepriscriptionrecorfdFinalpdfonle = HtmltoPDF.ValnelorPDF.GeneratePdfFromHtml(vvb.ToString(), "OPDwellnewssPriscription.pdf", null);
        }
    }
}
