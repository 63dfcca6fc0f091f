/*
 * Builds an HTML prescription summary for one outpatient visit, identified by the key passed in
 * `data1`, and turns it into PDF bytes that it stores on the controller instead of returning them.
 * One SQL connection is opened and, when a block closes it, reopened for a run of lookups: the
 * patient header, the treating doctor, the facility profile, the active session and the visit
 * date. Most of these sit in their own try block, so a failed lookup leaves its fields blank
 * instead of stopping the page. The active session goes into `Global.Activesession` and the visit
 * date into `timeshoe`, and both must be set before the section loop, because they feed the
 * `@Session` and `@Dated` filters of the section queries. Configuration rows then decide which
 * sections are printed and with what titles, and a signature block closes the page before the HTML
 * is converted.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.Data;
using Microsoft.Data.SqlClient;
using System.IO;
using System.Linq;
using WebApplication1.Models;
using System.Security.Cryptography;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Hosting;
using Hl7.Fhir.Model;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Http.HttpResults;
using System.Data.Common;
using System.Drawing.Imaging;
using System.Net;
using System.Net.Mail;
using System.Net.Http.Headers;
using Microsoft.AspNetCore.Http.Features;
using System.Net.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Logging;
using System.Text.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http.Headers;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Session;
using Microsoft.Extensions.Primitives;

namespace WebApplication1.Controllers
{
    public partial class UploadController : Controller
    {
        /// <summary>
        /// Renders the prescription for the visit key in `data1` and leaves the PDF in
        /// `pdfbytefepriscriptionrecorfdFinalpdfonle`. It returns nothing. Callers read that field
        /// after the call, and a call that ends in an exception leaves the field unassigned.
        /// </summary>
        public void OPDPriscriptionreportnewreportsavetime(string data1)
        {
            // The visit key stays a string and is bound as a parameter in every query below. A
            // null `data1` throws here, before any try block, so the exception reaches the caller.
            var Patientid = data1.ToString();
            string query1 = "";
            // The `DatabaseConnection` entry from configuration is the only connection string
            // used. The `using` declaration disposes the connection when the method ends,
            // including on an exception.
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection con = new SqlConnection(connectionString);
            // This placeholder command is replaced before each query, so `cmd` always holds the
            // most recent query and its parameters.
            SqlCommand cmd = new SqlCommand();

            // These header fields start empty, and a field stays empty when its lookup fails or
            // finds no row. The page still prints them as blank cells.
            string gouduid = "";
            string Patientname = "";
            string timeshoe = "";
            string Contact = "", Address = "", age = "";
            string PanCard = "", ByVal = "", datetimenew25 = "";
            System.Data.DataSet dsdatenew = new System.Data.DataSet();
            try
            {
                // Joins the visit detail row to its reception row on `repid` and selects by
                // `rep_detailid`. Two columns get new names: `abhanumber` comes back as `pancard`
                // and `abhaaddress` as `voteridcard`. The `sex` column comes back as `age`, and
                // `checkdate` is formatted dd-MM-yyyy and returned as `DOB`.
                query1 = "select t.abhaaddress as 'voteridcard',t.abhanumber as 'pancard',t1.[20newrecord5] as 'goudno',FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',FORMAT(t1.checkdate,'dd-MM-yyyy') as 'DOB',t1.Patientname,t1.phno,t1.address,t1.sex as 'age' from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@Patientid";
                // The same state check comes before every query because one block below closes the
                // connection. Calling `Open` on a connection that is already open throws, so the
                // check is needed.
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                cmd = new SqlCommand(query1, con);
                cmd.Parameters.AddWithValue("@Patientid", Patientid);
                SqlDataAdapter dabbbb10 = new SqlDataAdapter(cmd);
                // `Fill` adds a table even when no row matches, so `Tables[0]` exists after a
                // successful fill. If the query fails, the exception goes to the catch block below
                // and every header field keeps its empty value.
                dabbbb10.Fill(dsdatenew);
                if (dsdatenew != null)
                {
                    // Only the first matching row is read. Any further rows for the same key are
                    // ignored.
                    if (dsdatenew.Tables[0].Rows.Count != 0)
                    {
                        // Every database value is HTML-encoded because it is later pasted into the
                        // HTML markup. For example, a name containing `<` or `&` prints as text
                        // and does not break the layout.
                        PanCard = WebUtility.HtmlEncode(dsdatenew.Tables[0].Rows[0]["pancard"].ToString());
                        ByVal = WebUtility.HtmlEncode(dsdatenew.Tables[0].Rows[0]["voteridcard"].ToString());
                        gouduid = WebUtility.HtmlEncode(dsdatenew.Tables[0].Rows[0]["goudno"].ToString());
                        Patientname = WebUtility.HtmlEncode(dsdatenew.Tables[0].Rows[0]["Patientname"].ToString());
                        Contact = WebUtility.HtmlEncode(dsdatenew.Tables[0].Rows[0]["phno"].ToString());
                        // `age` holds the `sex` column, and the page prints it under the Gender
                        // label.
                        age = WebUtility.HtmlEncode(dsdatenew.Tables[0].Rows[0]["age"].ToString());
                        Address = WebUtility.HtmlEncode(dsdatenew.Tables[0].Rows[0]["address"].ToString());
                        try
                        {
                            // `DOB` is already formatted text from the query, so it is read as it
                            // comes. An error on this one field leaves `datetimenew25` empty and
                            // keeps the fields read above.
                            datetimenew25 = WebUtility.HtmlEncode(dsdatenew.Tables[0].Rows[0]["DOB"].ToString());
                        }
                        catch { }
                    }
                }

            }
            catch (Exception ex)
            {

            }

            // Defaults `timeshoe` to today's date in yyyy-MM-dd form. The date goes through
            // `ToShortDateString` and `Parse` under the same culture, so the time of day is
            // dropped. The visit-date lookup further down may replace this value.
            timeshoe = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();

            string Doctorname1 = "", Doctorqual = "", Doctorreno = "";


            System.Data.DataSet dsdatenew1 = new System.Data.DataSet();
            try
            {
                // Finds the doctor through the treatment row whose `Recptid` equals the visit key
                // and joins `tblteacherreg` on `RegNO`. The name, qualification and registration
                // number from the first row are used twice: in the Practitioner line and in the
                // signature block at the bottom.
                query1 = "select t1.Name,t1.Eduquali,t1.Registrationno from tblreceptiontreatmentdetails t inner join tblteacherreg t1 on (t.doctorid=t1.RegNO) where t.Recptid=@Patientid";
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                cmd = new SqlCommand(query1, con);
                cmd.Parameters.AddWithValue("@Patientid", Patientid);
                SqlDataAdapter dabbbb10 = new SqlDataAdapter(cmd);
                dabbbb10.Fill(dsdatenew1);
                if (dsdatenew1 != null)
                {
                    if (dsdatenew1.Tables[0].Rows.Count != 0)
                    {
                        Doctorname1 = WebUtility.HtmlEncode(dsdatenew1.Tables[0].Rows[0]["Name"].ToString());
                        Doctorqual = WebUtility.HtmlEncode(dsdatenew1.Tables[0].Rows[0]["Eduquali"].ToString());
                        Doctorreno = WebUtility.HtmlEncode(dsdatenew1.Tables[0].Rows[0]["Registrationno"].ToString());
                    }
                }

            }
            catch (Exception ex)
            {

            }

            string companyname1 = "";
            DataSet dsads = new DataSet();
            try
            {
                // Reads the facility profile row that has `Statusofdepartment` set to 'ALL'. Only
                // `Lab_name` and `logo_image` from the first row are used. `address` and `phone`
                // are concatenations of several columns.
                query1 = "SELECT t.logo_image, t.Lab_name,concat(t.street,t.city,t.state,t.pincode) as 'address',concat(t.Phone,t.Mobile) as 'phone',t.email as 'email',t.web_site, t.Statusofdepartment, t.Statusfi1, t.[20newrecord5], " +
                "t.Hospitalregtationno, t.Panno, t.[20newrecord1], t.logo_image, t.nabhlogo " +
                "FROM   tbllab_profile t where Statusofdepartment='ALL'";

                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                cmd = new SqlCommand(query1, con);
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                da.Fill(dsads);
                if (dsads != null)
                {
                    if (dsads.Tables[0].Rows.Count != 0)
                    {
                        // `companyname1` appears only once, as the Facility line under
                        // Organization Details. The header name cells further down hold only
                        // spaces.
                        companyname1 = WebUtility.HtmlEncode(dsads.Tables[0].Rows[0]["Lab_name"].ToString());
                        try
                        {
                            // The cast needs a binary value. A NULL `logo_image` comes back as
                            // DBNull, the cast throws, and the empty catch leaves
                            // `Global.logoimagebase64stringfinald` holding whatever it had before.
                            // When the cast works, the bytes become a JPEG data URI. The page
                            // header below does not read it and uses the file path instead.
                            byte[] bytes = (byte[])dsads.Tables[0].Rows[0]["logo_image"];
                            Global.logoimagebase64stringfinald = "data:image/jpeg;base64," + Convert.ToBase64String(bytes);
                        }
                        catch { }
                    }

                }

                // The connection is closed here, so the blocks that follow depend on their
                // closed-state checks to reopen it.
                con.Close();
            }
            catch { }

            try
            {
                // The first row with `status` '1' gives the current session, and its `sessionID`
                // becomes the `@Session` value for every section query that filters on
                // `FinancialYear`.
                query1 = "select sessionID from tblsessionmaster where status='1'";
                DataSet dsdddd = new DataSet();
                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }
                cmd = new SqlCommand(query1, con);

                SqlDataAdapter dabbbbddd = new SqlDataAdapter(cmd);

                dabbbbddd.Fill(dsdddd);

                // When no session row exists, the text "None" is stored. Queries filtered by
                // `FinancialYear` then match only rows stored with that exact value. If this block
                // throws instead, `Global.Activesession` keeps its earlier value.
                if (dsdddd == null || dsdddd.Tables[0].Rows.Count == 0)
                {
                    Global.Activesession = "None";
                }
                else
                {
                    Global.Activesession =  dsdddd.Tables[0].Rows[0]["sessionID"].ToString();
                }
            }
            catch { }

            System.Data.DataSet ddd=new System.Data.DataSet();
            // Gets the visit date from `tblopdtable` in the same yyyy-MM-dd form as the default.
            // This query has no try block, so a failure here leaves the method and no PDF is
            // produced.
            query1 = "select Patientname,Status1,Format(Currenttime,'yyyy-MM-dd') as 'dateddd' from tblopdtable where Patientid=@Patientid";
            if (con.State == System.Data.ConnectionState.Closed)
            {
                con.Open();
            }

            cmd = new SqlCommand(query1, con);
            cmd.Parameters.AddWithValue("@Patientid", Patientid);

            SqlDataAdapter da8484884 = new SqlDataAdapter(cmd);

            da8484884.Fill(ddd);
            if (ddd != null)
            {
                if (ddd.Tables[0].Rows.Count != 0)
                {
                    // When the OPD row exists, its date replaces today's date. Section data is
                    // then taken from the day of the visit, not the day the report is printed, so
                    // a report printed later still finds its entries.
                    timeshoe = ddd.Tables[0].Rows[0]["dateddd"].ToString();
                }
            }

            // The value is copied once so that all section queries use the same session. The `??`
            // turns a null into an empty string, so the parameter never receives null.
            string activesession = Global.Activesession ?? "";

            string sHTMl = "<html xmlns='http://www.w3.org/1999/xhtml'><head id='Head1' runat='server'>" +
            "    <title>Untitled Page</title>";

            sHTMl += "<link rel='stylesheet' href='Stylesheets/bootstrap.min.css'></link>";


            // `normal` (12px, regular) styles the values and `normal1` (15px, bold) styles the
            // labels and section titles throughout the page.
            sHTMl += "<style type='text/css'>" +
                " .normal" +
                "   {" +
                " font-variant: normal;  font-family:Arial;" +
                " font-size: 12px;" +
                " font-weight: normal;" +
                " }" +

                " .normal1" +
                " {" +
                " font-variant: normal; font-family:Arial;  font-size: 15px;" +
                " font-weight: bold;" +
                "                }" +

    " </style>";


            sHTMl += "</head>";
            sHTMl += "<body> <form id='form1' runat='server'>" +
            "    <div>" +
            "        <div class='container-fluid'>";

            sHTMl += "<div class='bluediv'>";


            // Everything after this point sits inside one outer table header, and the closing tags
            // at the very end of the page match this opening.
            sHTMl += "<table style='width:100%; margin-left: 3%'> <thead>" +
                    "<tr> <td id='commp'> <table id='print_heading'>" +
                    "<tbody> <tr> <td width='25%' id='COmpany1'>";

            // The image `src` is the absolute file-system path of wwwroot/newlogo/logo.png under
            // the process's current directory. It is not a web URL, so it depends on the working
            // directory the app runs in.
            string headerimagepath = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot", "newlogo", "logo.png");
            sHTMl += "<img src='" + headerimagepath + "' style='width:120px;height:120px;margin-top:10px;'></img>";


            // The company block holds only spacing rows. It keeps the vertical space next to the
            // logo, and no database value is written into it.
            sHTMl += "</td>" +
                "<td colspan='2' id='COmpany2'>" +
                "<table> <tbody> <tr id='company_name'> <td><font face='Arial' size='5'>&nbsp;</font></td> </tr>" +
                "<tr><td colspan='2'>&nbsp;</td></tr>" +
                "<tr><td> &nbsp; </td></tr><tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>" +
                "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>" +
                "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>" +
                " </tbody> </table>" +
                "</td></tr> <tr><td colspan='3' style='text-align:right;padding:3px;'>" +
                "</td></tr> </tbody></table></td></tr>";



            // The patient block is a four-column grid with label and value pairs at 16/40 and
            // 18/28 percent widths. Empty fields print as blank value cells next to their labels.
            sHTMl += " <tr><td colspan='3'><table style='width:100%;' border='0'><tbody><tr><td style='text-align:center;padding:6px;' colspan='4' >" +
                "<span>  Prescription Record Summary</span></td></tr>" +
                " <tr> <td style='width:16%' class='normal1'>UHID:</td><td style='text-align:left; width:40%'  class='normal'>" + gouduid + "</td>" +

                " <td style='width:18%'  class='normal1'>Gender:</td><td style='text-align:left; width:28%' class='normal'> " + age + "</td></tr>" +

                "<tr> <td style='width:16%' class='normal1'>Patient Name:</td><td style='text-align:left; width:40%' class='normal'>" + Patientname + "</td>" +

                "<td style='width:18%' class='normal1'>Contact No:</td><td style='text-align:left; width:28%' class='normal'> " + Contact + "</td></tr>" +

                "<tr> <td style='width:16%' class='normal1'>Address:</td><td style='text-align:left; width:40%' class='normal'>" + Address + "</td>" +
                "<td style='width:18%' class='normal1'>BirthDate:</td><td style='text-align:left; width:28%' class='normal'> " + datetimenew25 + "</td></tr>";

            // This row shows the `abhanumber` column, read as `PanCard`, under ABHA No. and the
            // `abhaaddress` column, read as `ByVal`, under ABHA Address.
            sHTMl += "<tr> <td style='width:16%' class='normal1'>ABHA No.:</td><td style='text-align:left; width:40%' class='normal'>" + PanCard + "</td>" +

                "<td style='width:18%' class='normal1'>ABHA Address:</td><td style='text-align:left; width:28%' class='normal'> " + ByVal + "</td></tr>";




            sHTMl += "<tr> <td style='width:16%' class='normal1' colspan='4'>Organization Details:</td></tr>" +
                "<tr> <td style='text-align:left; width:40%' class='normal' colspan='4'>Facility : " + companyname1 + "</td></tr>";

            // The "Dr." prefix is written even when no doctor was found, so a failed lookup prints
            // just "Dr.".
            sHTMl += "<tr> <td style='width:16%' class='normal1' colspan='4'>Practitioner Details:</td></tr>" +
                   "<tr> <td style='text-align:left; width:40%' class='normal' colspan='4'>Dr. " + Doctorname1 + "</td></tr>";


            // The bottom border draws the rule under the header. The closing tags end the patient
            // table and its wrapping row.
            sHTMl += "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr> </tbody></table></td></tr>";

            DataSet ds4 = new DataSet();
            try
            {
                // Loads the section configuration. The filter keeps rows whose `status` is '0' and
                // whose `Head` is 'Medication', and `status1` sets their order. `Status3` gives
                // the section title that is printed. A failure leaves `ds4` with no table.
                query1 = "select HEAD,Status3 from a100opdpriscriptionopddetails where status='0' and Head='Medication' order by status1 asc";
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                cmd = new SqlCommand(query1, con);
                SqlDataAdapter dabbbb55 = new SqlDataAdapter(cmd);
                dabbbb55.Fill(ds4);
            }
            catch { }

            // `statusoat` records whether the wrapper table for the sections has been opened, and
            // `statusts` records whether the Medication section found rows. Both are checked after
            // the loop to decide whether to close the wrapper.
            var statusoat = "";

            var statusts = "";

            // This line is outside a try block. If the configuration query above failed, `ds4` has
            // no table, `Tables[0]` throws, and the method ends without a PDF.
            for (int h = 0; h < ds4.Tables[0].Rows.Count; h++)
            {

                // The wrapper row and table are opened once, on the first configuration row. With
                // no configuration rows nothing is opened, and the closing check after the loop
                // also stays false.
                if (statusoat == "")
                {
                    sHTMl += "<tr> <td colspan='3'> <table style='width:100%;' border='0'><tbody>";
                    statusoat = "1";
                }

                string statusnoooons = "";
                try
                {
                    // `statusnoooons` is the title printed above each section's content. A failure
                    // to read it leaves the title empty while the content still prints.
                    statusnoooons = WebUtility.HtmlEncode(ds4.Tables[0].Rows[h]["Status3"].ToString());
                }
                catch { }

                // Each `Head` test is an exact, case-sensitive string comparison. Every test is
                // checked in turn, and a row runs each branch whose text it equals.
                if (ds4.Tables[0].Rows[h]["Head"].ToString() == "Chief Complaints")
                {
                    System.Data.DataSet dsd = new System.Data.DataSet();
                    // Collects the visit's symptom names that are marked active (`Stautus`=0) and
                    // have the visit date and the current session, in the order they were entered.
                    query1 = "select t1.Symptiomname as 'Symptiomname' from tblreceptiondetails t inner join tblsymptionmaster t1 on (t.Symptomsid=t1.id)  where t.Recptid=@Patientid and t.Stautus=0 and t.date=@Dated and t.FinancialYear=@Session order by t.recdetailsid asc";
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(query1, con);
                    cmd.Parameters.AddWithValue("@Patientid", Patientid);
                    cmd.Parameters.AddWithValue("@Dated", timeshoe);
                    cmd.Parameters.AddWithValue("@Session", activesession);
                    SqlDataAdapter dabbbb33 = new SqlDataAdapter(cmd);
                    dabbbb33.Fill(dsd);
                    if (dsd != null)
                    {
                        if (dsd.Tables[0].Rows.Count != 0)
                        {

                            var Symptiomsidname = "";
                            // The names are joined with " - " and printed once, after the last
                            // row. For example, the rows Fever and Cough print as "Fever - Cough"
                            // under the section title. When there are no rows, neither the title
                            // nor the content is printed.
                            for (int h1 = 0; h1 < dsd.Tables[0].Rows.Count; h1++)
                            {

                                string Symptiomsidname1 = WebUtility.HtmlEncode(dsd.Tables[0].Rows[h1]["Symptiomname"].ToString());
                                if (h1 == 0)
                                {
                                    Symptiomsidname += Symptiomsidname1;
                                }
                                else
                                {
                                    Symptiomsidname = Symptiomsidname + " - " + Symptiomsidname1;
                                }

                                if (h1 == dsd.Tables[0].Rows.Count - 1)
                                {
                                    if (Symptiomsidname != "")
                                    {
                                        sHTMl += " <tr><td colspan='4'  class='normal1'>" + statusnoooons + "</td></tr>";

                                        sHTMl += " <tr><td colspan='4' class='normal'>" + Symptiomsidname + "</td></tr> ";

                                    }
                                }

                            }
                        }

                    }
                }
                if (ds4.Tables[0].Rows[h]["Head"].ToString() == "Past History")
                {

                    System.Data.DataSet ds10d = new System.Data.DataSet();
                    // Past History reads diagnoses whose master row has `status` '0', linked
                    // through `provisionaldiagnosisid`, for the visit, date and session. It prints
                    // them with the same joining as the complaints.
                    query1 = "select t2.dignosis as 'Symptiomname' from tblSignificantHistoryprocessdetailsd t join tblSignificantHistory t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@Patientid and t2.status='0'  and t.date=@Dated and t.FinancialYear=@Session order by t.recprovisionalsid asc";
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(query1, con);
                    cmd.Parameters.AddWithValue("@Patientid", Patientid);
                    cmd.Parameters.AddWithValue("@Dated", timeshoe);
                    cmd.Parameters.AddWithValue("@Session", activesession);
                    SqlDataAdapter dabbbb14 = new SqlDataAdapter(cmd);
                    dabbbb14.Fill(ds10d);
                    if (ds10d != null)
                    {
                        if (ds10d.Tables[0].Rows.Count != 0)
                        {

                            var operationid = "";
                            // The names are joined and printed after the last row. Only the joined
                            // text is checked for emptiness, so a blank name in the middle adds an
                            // extra " - " separator.
                            for (int hh = 0; hh < ds10d.Tables[0].Rows.Count; hh++)
                            {
                                string operation = WebUtility.HtmlEncode(ds10d.Tables[0].Rows[hh]["Symptiomname"].ToString());
                                if (hh == 0)
                                {
                                    operationid += operation;
                                }
                                else
                                {
                                    operationid = operationid + " - " + operation;
                                }

                                if (hh == ds10d.Tables[0].Rows.Count - 1)
                                {
                                    if (operationid != "")
                                    {
                                        sHTMl += " <tr><td colspan='4' class='normal1'>" + statusnoooons + "</td></tr>";

                                        sHTMl += " <tr><td colspan='4' class='normal'>" + operationid + "</td></tr> ";

                                    }
                                }

                            }

                        }
                    }
                }

                if (ds4.Tables[0].Rows[h]["Head"].ToString() == "Allergies History")
                {

                    System.Data.DataSet ds10d = new System.Data.DataSet();
                    // Allergies History uses the same layout as Past History but reads from the
                    // hospitalization tables, with the active filter on the detail row
                    // (`Stautus`=0).
                    query1 = "select t2.dignosis as 'Symptiomname' from tblHospitalizationprocessdetailsd t join tblHospitalization t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@Patientid  and t.Stautus=0 and t.date=@Dated and t.FinancialYear=@Session order by t.recprovisionalsid asc";
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(query1, con);
                    cmd.Parameters.AddWithValue("@Patientid", Patientid);
                    cmd.Parameters.AddWithValue("@Dated", timeshoe);
                    cmd.Parameters.AddWithValue("@Session", activesession);
                    SqlDataAdapter dabbbb14 = new SqlDataAdapter(cmd);
                    dabbbb14.Fill(ds10d);
                    if (ds10d != null)
                    {
                        if (ds10d.Tables[0].Rows.Count != 0)
                        {

                            var operationid = "";
                            for (int hh = 0; hh < ds10d.Tables[0].Rows.Count; hh++)
                            {
                                string operation = WebUtility.HtmlEncode(ds10d.Tables[0].Rows[hh]["Symptiomname"].ToString());
                                if (hh == 0)
                                {
                                    operationid += operation;
                                }
                                else
                                {
                                    operationid = operationid + " - " + operation;
                                }

                                if (hh == ds10d.Tables[0].Rows.Count - 1)
                                {
                                    if (operationid != "")
                                    {
                                        sHTMl += " <tr><td colspan='4' class='normal1'>" + statusnoooons + "</td></tr>";

                                        sHTMl += " <tr><td colspan='4' class='normal'>" + operationid + "</td></tr> ";

                                    }
                                }

                            }

                        }
                    }
                }

                if (ds4.Tables[0].Rows[h]["Head"].ToString() == "Diagnosis")
                {
                    System.Data.DataSet dsddd = new System.Data.DataSet();
                    // `distinct` collapses diagnoses repeated for the visit. There is no ORDER BY,
                    // so the order of the rows is not fixed.
                    query1 = "select distinct t1.dignosis from tblreceptionprovisiondiagnosisdetails t inner join tbldiagnosisprovisional t1 on (t.provisionaldiagnosisid=t1.id) where t.Recptid=@Patientid and t.Stautus=0 and t.date=@Dated and t.FinancialYear=@Session";
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(query1, con);
                    cmd.Parameters.AddWithValue("@Patientid", Patientid);
                    cmd.Parameters.AddWithValue("@Dated", timeshoe);
                    cmd.Parameters.AddWithValue("@Session", activesession);
                    SqlDataAdapter dabbbb44 = new SqlDataAdapter(cmd);
                    dabbbb44.Fill(dsddd);
                    if (dsddd != null)
                    {
                        if (dsddd.Tables[0].Rows.Count != 0)
                        {
                            // Unlike the joined sections, each diagnosis gets its own row. The
                            // title is tied to index 0, so if the first diagnosis is empty the
                            // title is skipped while later diagnoses still print.
                            for (int h1 = 0; h1 < dsddd.Tables[0].Rows.Count; h1++)
                            {

                                string Ondgnosname1 = WebUtility.HtmlEncode(dsddd.Tables[0].Rows[h1]["dignosis"].ToString());

                                if (Ondgnosname1 != "")
                                {

                                    if (h1 == 0)
                                    {
                                        sHTMl += " <tr><td colspan='4' class='normal1'>" + statusnoooons + "</td></tr>";

                                        sHTMl += " <tr><td colspan='4' class='normal'>" + Ondgnosname1 + "</td></tr> ";

                                    }
                                    else
                                    {
                                        sHTMl += " <tr><td colspan='4' class='normal'>" + Ondgnosname1 + "</td></tr> ";

                                    }
                                }

                            }
                        }

                    }
                }


                if (ds4.Tables[0].Rows[h]["Head"].ToString() == "Vitals")
                {

                    System.Data.DataSet dsfo = new System.Data.DataSet();
                    // Each vital comes back as the checkup name and result joined by '-', and
                    // `distinct` removes exact repeats. The `Result` column is always an empty
                    // constant and is never read.
                    query1 = "select distinct concat(t1.Name,'-',t.Result) as 'Name','' as 'Result' from tblreceptioncheckupdetails t inner join tblcheckup t1 on (t.Checkupid=t1.Id) where t.Recptid=@Patientid and t.Stautus=0 and t.Date=@Dated and t.FinancialYear=@Session";
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(query1, con);
                    cmd.Parameters.AddWithValue("@Patientid", Patientid);
                    cmd.Parameters.AddWithValue("@Dated", timeshoe);
                    cmd.Parameters.AddWithValue("@Session", activesession);
                    SqlDataAdapter dabbbb55 = new SqlDataAdapter(cmd);
                    dabbbb55.Fill(dsfo);
                    if (dsfo != null)
                    {
                        if (dsfo.Tables[0].Rows.Count != 0)
                        {

                            var medico = "";
                            for (int hh = 0; hh < dsfo.Tables[0].Rows.Count; hh++)
                            {
                                string Co = WebUtility.HtmlEncode(dsfo.Tables[0].Rows[hh]["Name"].ToString());
                                if (hh == 0)
                                {
                                    medico += Co;
                                }
                                else
                                {
                                    medico = medico + " - " + Co;
                                }

                                // Only the last row's own value is checked before printing. If the
                                // last vital is blank, nothing is printed for this section, even
                                // when earlier rows had values.
                                if (hh == dsfo.Tables[0].Rows.Count - 1)
                                {
                                    if (Co != "")
                                    {
                                        sHTMl += " <tr><td colspan='4' class='normal1'>" + statusnoooons + "</td></tr>";

                                        sHTMl += " <tr><td colspan='4' class='normal'>" + medico + "</td></tr> ";

                                    }
                                }

                            }
                        }
                    }

                }

                if (ds4.Tables[0].Rows[h]["Head"].ToString() == "Examination")

                {
                    System.Data.DataSet dsfobbb = new System.Data.DataSet();
                    // Examination findings are filtered on `Patientid` and `status` columns, not
                    // `Recptid` and `Stautus` as in the sections above, and are kept in entry
                    // order through `t.id`.
                    query1 = "select t1.Doctorfind as 'Doctorfind' from tblopddoctorfindingdetails t inner join tbldoctorfind t1 on (t.doctorfindid=t1.id)  " +
                        "where t.Patientid=@Patientid and t.status=0 and t.date=@Dated and t.FinancialYear=@Session  order by t.id asc";
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(query1, con);
                    cmd.Parameters.AddWithValue("@Patientid", Patientid);
                    cmd.Parameters.AddWithValue("@Dated", timeshoe);
                    cmd.Parameters.AddWithValue("@Session", activesession);
                    SqlDataAdapter dabbbb66 = new SqlDataAdapter(cmd);
                    dabbbb66.Fill(dsfobbb);
                    if (dsfobbb != null)
                    {
                        if (dsfobbb.Tables[0].Rows.Count != 0)
                        {

                            var questtr = "";
                            for (int hh = 0; hh < dsfobbb.Tables[0].Rows.Count; hh++)
                            {
                                string Co = WebUtility.HtmlEncode(dsfobbb.Tables[0].Rows[hh]["Doctorfind"].ToString());
                                if (hh == 0)
                                {
                                    questtr += Co;
                                }
                                else
                                {
                                    questtr = questtr + " - " + Co;
                                }

                                if (hh == dsfobbb.Tables[0].Rows.Count - 1)
                                {
                                    // As with Vitals, the test is on the last finding alone. A
                                    // blank final finding hides the whole joined line and its
                                    // title.
                                    if (Co != "")
                                    {
                                        sHTMl += " <tr><td colspan='4' class='normal1'>" + statusnoooons + "</td></tr>";

                                        sHTMl += " <tr><td colspan='4' class='normal'>" + questtr + "</td></tr> ";

                                    }
                                }

                            }
                        }

                    }
                }


                if (ds4.Tables[0].Rows[h]["Head"].ToString() == "Final Advice")
                {
                    System.Data.DataSet ds10ss2 = new System.Data.DataSet();
                    // Final Advice reads distinct advice names matched by patient key and `Date1`.
                    // This query has no session filter, so entries for the same key and date from
                    // any session are included.
                    query1 = "select distinct t1.operationname as'advicename' from aatbladviceforpatient t inner join tbloperationname t1 on(t.advicename=t1.id) where t.patientid=@Patientid and t.Date1=@Dated ";
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(query1, con);
                    cmd.Parameters.AddWithValue("@Patientid", Patientid);
                    cmd.Parameters.AddWithValue("@Dated", timeshoe);
                    SqlDataAdapter dabbbb14ss2 = new SqlDataAdapter(cmd);
                    dabbbb14ss2.Fill(ds10ss2);
                    if (ds10ss2 != null)
                    {
                        if (ds10ss2.Tables[0].Rows.Count != 0)
                        {
                            for (int hh = 0; hh < ds10ss2.Tables[0].Rows.Count; hh++)
                            {

                                var tyedffff = WebUtility.HtmlEncode(ds10ss2.Tables[0].Rows[hh]["advicename"].ToString());

                                if (tyedffff != "")
                                {
                                    // The first advice name prints with the section title in
                                    // normal style. Every later one prints on its own row in a
                                    // large Times New Roman font across three columns. A blank
                                    // first advice name drops the title.
                                    if (hh == 0)
                                    {
                                        sHTMl += " <tr><td colspan='4' class='normal1'>" + statusnoooons + "</td></tr>";

                                        sHTMl += " <tr><td colspan='4' class='normal'>" + tyedffff + "</td></tr> ";

                                    }
                                    else
                                    {
                                        sHTMl += " <tr><td colspan='3'><font face='Times New Roman' size='10'>" + tyedffff + "</font></td></tr> ";
                                    }
                                }

                            }

                        }
                    }

                }
                if (ds4.Tables[0].Rows[h]["Head"].ToString() == "Medication")
                {
                    System.Data.DataSet ds11 = new System.Data.DataSet();
                    // Reads every medicine line for the visit key in the current session, in entry
                    // order. There is no date filter. The inner joins drop any line that has no
                    // matching medicine, route or dosage master row.
                    query1 = "select t1.id, t1.Medicinename as 'Medicinename',t3.Dosage as 'Nooftimes',(case when t3.Dosage='None' then t.Morning else (Concat('(',t3.Dosage,') ',(case when t.Morning ='0' then '' else concat('M','-',t3.noofdosage,', ')end ),(case when t.Afternoon ='0' then '' else concat('A','-',t3.Status1,', ')end ),(case when t.Evening ='0' then '' else concat('E','-',t3.Status2,', ')end ),(case when t.Night ='0' then '' else concat('N','-',t3.Status3,', ')end )) )end )as 'mm',(case when t3.Dosage='None' then '' else t2.Feature_name end) as 'Feature_name',(case when t.field3='Regular' then'Regular' else t.field3 end) as 'No of Days',t2.Status5,t.Status3,t.Status7,t.Status6 from tblreceptionmedicineopddetails t inner join medicinemaster t1 on (t.medicineid=t1.id) inner join medicinefeature_master t2 on (t.wayofuse=t2.Feature_Id) inner join tbldosage t3  on(t.Disageid=t3.Id ) where t.Recptid=@Patientid and t.FinancialYear=@Session order by t.recmedicineopdsid asc";
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(query1, con);
                    cmd.Parameters.AddWithValue("@Patientid", Patientid);
                    cmd.Parameters.AddWithValue("@Session", activesession);
                    SqlDataAdapter dabbbb74 = new SqlDataAdapter(cmd);
                    dabbbb74.Fill(ds11);
                    if (ds11 != null)
                    {
                        if (ds11.Tables[0].Rows.Count != 0)
                        {
                            // The flag is set as soon as any medicine row exists, even if every
                            // name turns out blank. After the loop, this flag decides whether the
                            // section wrapper gets closed.
                            statusts = "1";
                            int counts12 = 0;
                            for (int hh = 0; hh < ds11.Tables[0].Rows.Count; hh++)
                            {
                                var Medicninename1 = "";
                                Medicninename1 = WebUtility.HtmlEncode(ds11.Tables[0].Rows[hh]["Medicinename"].ToString());

                                var tytiyttmeheadaerddddiuuyy = "";

                                var tytiyttmeheadaerddddiuuyyyir = "Dosage";
                                // The Dosage column prints the dosage master's `Dosage` text for
                                // the line.
                                tytiyttmeheadaerddddiuuyy = WebUtility.HtmlEncode(ds11.Tables[0].Rows[hh]["Nooftimes"].ToString());

                                var tytiyttmeheadaerdddddre = "";

                                var tytiyttmeheadaerdddddrehead = "Route";

                                // The column headed "Route" prints the `No of Days` value: the
                                // literal 'Regular', or whatever `field3` holds.
                                tytiyttmeheadaerdddddre = WebUtility.HtmlEncode(ds11.Tables[0].Rows[hh]["No of Days"].ToString());

                                var tytiyttmeheadaerddddfgh = "";

                                // The Method column prints the route feature name. The query
                                // returns an empty string for it when the dosage is 'None'.
                                var tytiyttmeheadaerddddfgheaed = "Method";


                                // Single quotes are doubled before encoding. For example, O'Neil
                                // prints as O''Neil in the PDF, because HtmlEncode then turns each
                                // quote into &#39;.
                                tytiyttmeheadaerddddfgh = WebUtility.HtmlEncode(ds11.Tables[0].Rows[hh]["Feature_name"].ToString().Replace("'", "''"));

                                // Lines with a blank medicine name are skipped and not numbered,
                                // so `counts12` counts only the printed medicines. For example,
                                // the rows "A", "", "B" print as 1) A and 2) B.
                                if (Medicninename1 != "")
                                {
                                    try
                                    {
                                        // The first row also writes the Rx title, the column
                                        // headings and their rules before its own line. If the
                                        // first medicine name is blank, those headings are never
                                        // written while later lines still print.
                                        if (hh == 0)
                                        {
                                            counts12++;
                                            sHTMl += "<tr>";

                                            sHTMl += "<td colspan='5'><table style='width:100%; ' border='0' ><tbody>";
                                            sHTMl += "<tr><td style='width:50%' colspan='4' class='normal1'>Rx</td></tr>";
                                            sHTMl += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                                            sHTMl += "<tr><td style='width:60%' class='normal1' colspan='2'>Medicine</td><td style='width:5%' class='normal1'>" + tytiyttmeheadaerddddiuuyyyir + "</td><td style='width:20%' class='normal1'>" + tytiyttmeheadaerdddddrehead + "</td><td style='width:10%' class='normal1'>" + tytiyttmeheadaerddddfgheaed + "</td></tr>";
                                            sHTMl += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                                            sHTMl += "<tr><td style='width:60%' class='normal' colspan='2'>" + counts12.ToString() + ") " + Medicninename1 + "</td><td style='width:5%' class='normal'>" + tytiyttmeheadaerddddiuuyy + "</td><td style='width:20%' class='normal'>" + tytiyttmeheadaerdddddre + "</td><td style='width:10%' class='normal'>" + tytiyttmeheadaerddddfgh + "</td></tr>";
                                        }
                                        else
                                        {
                                            counts12++;
                                            sHTMl += "<tr><td style='width:60%' class='normal' colspan='2'>" + counts12.ToString() + ") " + Medicninename1 + "</td><td style='width:10%' class='normal'>" + tytiyttmeheadaerddddiuuyy + "</td><td style='width:20%' class='normal'>" + tytiyttmeheadaerdddddre + "</td><td  style='width:10%' class='normal'>" + tytiyttmeheadaerddddfgh + "</td></tr>";
                                        }

                                    }
                                    catch { }


                                }
                            }



                        }

                    }

                    // Closes the nested Rx table opened with the first medicine and draws a rule
                    // under it. This runs every time the branch is entered, whether or not any
                    // rows came back.
                    sHTMl += " </tbody></table> </td></tr>";
                    sHTMl += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";


                }

                if (ds4.Tables[0].Rows[h]["Head"].ToString() == "Investigation")
                {
                    // The Investigation title is printed before its queries run, so it appears
                    // even when the visit has no tests or radiology.
                    sHTMl += " <tr><td colspan='3'>" +
                           "<font face='Times New Roman' size='10'>" +
                           "<b>" + statusnoooons + "</b></font></td></tr>";

                    System.Data.DataSet dsd10 = new System.Data.DataSet();
                    // Each test is shown as `Status6` and the test name joined by '-'. The group
                    // name is selected but not printed, and `distinct` applies to the pair of
                    // values.
                    query1 = "select distinct concat(t3.Status6,'-',t3.Test_name)  as 'FeatureName',t4.Groupname from tblreceptiontestopddetails t inner join test_master t3 on (t.testid=t3.Test_Id) " +
                        "inner join tblgroup t4 on(t3.groupid=t4.Id) where t.Recptid=@Patientid and t.Stautus=0 and t.Date=@Dated and t.FinancialYear=@Session";
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(query1, con);
                    cmd.Parameters.AddWithValue("@Patientid", Patientid);
                    cmd.Parameters.AddWithValue("@Dated", timeshoe);
                    cmd.Parameters.AddWithValue("@Session", activesession);
                    SqlDataAdapter dabbbb10 = new SqlDataAdapter(cmd);
                    dabbbb10.Fill(dsd10);
                    if (dsd10 != null)
                    {
                        if (dsd10.Tables[0].Rows.Count != 0)
                        {
                            var operationiddss = "";
                            for (int hh = 0; hh < dsd10.Tables[0].Rows.Count; hh++)
                            {
                                string operation = WebUtility.HtmlEncode(dsd10.Tables[0].Rows[hh]["FeatureName"].ToString());

                                if (hh == 0)
                                {
                                    operationiddss += operation;
                                }
                                else
                                {
                                    operationiddss = operationiddss + " - " + operation;
                                }

                                // After the last test the joined list is printed as one row. The
                                // two branches on `hh` write the same markup, so a single test and
                                // several tests look alike.
                                if (hh == dsd10.Tables[0].Rows.Count - 1)
                                {
                                    if (operationiddss != "")
                                    {
                                        if (hh == 0)
                                        {
                                            sHTMl += " <tr><td colspan='4' class='normal'>" + operationiddss + "</td></tr> ";

                                        }
                                        else
                                        {
                                            sHTMl += " <tr><td colspan='4' class='normal'>" + operationiddss + "</td></tr> ";

                                        }
                                    }
                                }
                            }

                        }
                    }


                    System.Data.DataSet dsd1oo0 = new System.Data.DataSet();
                    // Radiology items for the visit are matched on `Patientid` and must have a
                    // type row. They print as one joined row after the test line, with no title of
                    // their own.
                    query1 = "select distinct (t1.Radiology)  as 'Radiology' from tblopdrediologytable t inner join tblradiologymaster t1 on (t.RadilogyMasterid=t1.Id) inner join tblradiologytypemaster t2 on(t1.Status1=t2.id )  where t.Patientid=@Patientid and t.Date=@Dated and t.FinancialYear=@Session";
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(query1, con);
                    cmd.Parameters.AddWithValue("@Patientid", Patientid);
                    cmd.Parameters.AddWithValue("@Dated", timeshoe);
                    cmd.Parameters.AddWithValue("@Session", activesession);
                    SqlDataAdapter dabbbb10oo0 = new SqlDataAdapter(cmd);
                    dabbbb10oo0.Fill(dsd1oo0);
                    if (dsd1oo0 != null)
                    {
                        if (dsd1oo0.Tables[0].Rows.Count != 0)
                        {
                            var Radiologyss = "";
                            for (int hh = 0; hh < dsd1oo0.Tables[0].Rows.Count; hh++)
                            {
                                string operation = WebUtility.HtmlEncode(dsd1oo0.Tables[0].Rows[hh]["Radiology"].ToString());

                                if (hh == 0)
                                {
                                    Radiologyss += operation;
                                }
                                else
                                {
                                    Radiologyss = Radiologyss + " - " + operation;
                                }

                                if (hh == dsd1oo0.Tables[0].Rows.Count - 1)
                                {
                                    if (Radiologyss != "")
                                    {
                                        if (hh == 0)
                                        {
                                            sHTMl += " <tr><td colspan='4' class='normal'>" + Radiologyss + "</td></tr> ";

                                        }
                                        else
                                        {
                                            sHTMl += " <tr><td colspan='4' class='normal'>" + Radiologyss + "</td></tr> ";

                                        }
                                    }
                                }
                            }

                        }
                    }

                }
                if (ds4.Tables[0].Rows[h]["Head"].ToString() == "Preventive Strategies")
                {


                    System.Data.DataSet ds10 = new System.Data.DataSet();
                    // Preventive Strategies reads distinct food-finding texts by patient key and
                    // date, with no session filter. The `Font` column is selected but not printed.
                    query1 = "select distinct (t1.Doctorfind) as 'Doctorfind',t1.Font from tblopddoctorfindingdetailsfood t inner join medicinelimit_master t1 on (t.doctorfindid=t1.id) where t.Patientid=@Patientid and t.date=@Dated";
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(query1, con);
                    cmd.Parameters.AddWithValue("@Patientid", Patientid);
                    cmd.Parameters.AddWithValue("@Dated", timeshoe);
                    SqlDataAdapter dabbbb14 = new SqlDataAdapter(cmd);
                    dabbbb14.Fill(ds10);
                    if (ds10 != null)
                    {
                        if (ds10.Tables[0].Rows.Count != 0)
                        {

                            var operationidss = "";
                            for (int hh = 0; hh < ds10.Tables[0].Rows.Count; hh++)
                            {
                                // The quote doubling works as described for `Feature_name` in the
                                // Medication section, and is applied to each finding before
                                // joining.
                                string operation = WebUtility.HtmlEncode(ds10.Tables[0].Rows[hh]["Doctorfind"].ToString().Replace("'", "''"));
                                if (hh == 0)
                                {
                                    operationidss += operation;
                                }
                                else
                                {
                                    operationidss = operationidss + " - " + operation;
                                }

                                if (hh == ds10.Tables[0].Rows.Count - 1)
                                {
                                    if (operationidss != "")
                                    {

                                        sHTMl += " <tr><td colspan='4' class='normal1'>" + statusnoooons + "</td></tr>";

                                        sHTMl += " <tr><td colspan='4' class='normal'>" + operationidss + "</td></tr> ";

                                    }
                                }
                            }

                        }
                    }
                }
                if (ds4.Tables[0].Rows[h]["Head"].ToString() == "Vaccination")
                {

                    System.Data.DataSet ds10qqqq = new System.Data.DataSet();
                    // Only vaccinations with `Status2` '1' are listed. Each one is shown as the
                    // vaccine name plus its `Status7` date in d-M-yyyy form, and `distinct`
                    // removes exact repeats.
                    query1 = "select distinct concat( t1.vaccination,' - ',Format(t.Status7,'d-M-yyyy')) as 'Doctorfind','' as 'Font',t.Status2 from tblopddoctorfindingdetailsfoodvaccination t inner join tblvaccinationmaster t1 on (t.doctorfindid=t1.Id)  where t.Patientid=@Patientid and t.date=@Dated and t.Status2='1'";
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(query1, con);
                    cmd.Parameters.AddWithValue("@Patientid", Patientid);
                    cmd.Parameters.AddWithValue("@Dated", timeshoe);
                    SqlDataAdapter dabbbb14qqqq = new SqlDataAdapter(cmd);
                    dabbbb14qqqq.Fill(ds10qqqq);
                    if (ds10qqqq != null)
                    {
                        if (ds10qqqq.Tables[0].Rows.Count != 0)
                        {

                            var operationidssqqqq = "";
                            for (int hh = 0; hh < ds10qqqq.Tables[0].Rows.Count; hh++)
                            {
                                // Any error while building one vaccination entry is skipped, and
                                // the loop goes on with the next row. If the error happens on the
                                // last row, the joined line is never printed.
                                try
                                {

                                    string operation = WebUtility.HtmlEncode(ds10qqqq.Tables[0].Rows[hh]["Doctorfind"].ToString());

                                    if (hh == 0)
                                    {
                                        operationidssqqqq += operation;
                                    }
                                    else
                                    {
                                        operationidssqqqq = operationidssqqqq + " - " + operation;
                                    }

                                    if (hh == ds10qqqq.Tables[0].Rows.Count - 1)
                                    {
                                        if (operationidssqqqq != "")
                                        {

                                            sHTMl += " <tr><td colspan='4'  class='normal1'>" + statusnoooons + "</td></tr>";

                                            sHTMl += " <tr><td colspan='4' class='normal'>" + operationidssqqqq + "</td></tr> ";

                                        }
                                    }
                                }
                                catch { }
                            }

                        }
                    }
                }

            }
            // Closes the section wrapper opened before the first section. This happens only when
            // the wrapper was opened and the Medication query returned rows. Otherwise the wrapper
            // is left to the closing tags of the outer table below.
            if (statusts == "1" && statusoat == "1")
            {
                sHTMl += "</tbody></table></td></tr>";

            }

            sHTMl += "  <tr> <td colspan='3'><table style='width:100%;' border='0'><tbody> ";
            sHTMl += "<tr> <td style='text-align:right; ' colspan='3'><b>&nbsp;</b></td></tr>";

            // The signature block is right-aligned and holds the doctor's name in bold, then the
            // qualification and registration number. Values not found print as empty rows.
            sHTMl += "<tr> <td style='text-align:right; width:80%'  class='normal1'>" + Doctorname1 + "</td><td width:10%>&nbsp;</td><td width:10%></td></tr>" +
                "<tr> <td style='text-align:right; width:80%' class='normal'>" + Doctorqual + "</td><td width:10%>&nbsp;</td><td width:10%>&nbsp;</td></tr>" +
                "<tr> <td style='text-align:right; width:80%' class='normal'>" + Doctorreno + "</td><td width:10%>&nbsp;</td><td width:10%>&nbsp;</td></tr> </tbody> </table></td></tr>";

            // These closing tags match the outer table, the container divs, the form and the body
            // opened at the start of the page.
            sHTMl += " </thead></table>  </div></div>    </div>    </form></body></html>";


            // No file is written; the PDF bytes are kept in this request's controller for the
            // bundle that asked for them.
            pdfbytefepriscriptionrecorfdFinalpdfonle = HtmltoPDF.ValnelorPDF.GeneratePdfFromHtml(sHTMl.ToString(), "OPDPriscription.pdf", null);

        }
    }
}
