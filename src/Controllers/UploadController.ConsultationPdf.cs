/*
 * Builds an outpatient consultation summary as one HTML page and passes it to an HTML-to-PDF
 * converter. The method runs SQL queries in a fixed order on one connection: patient header,
 * treating doctor, facility profile, active session and visit row, then a list of section
 * headings. The order of that list decides which further section queries run and where their
 * output appears on the page. Each value read is appended to one growing markup string, most of
 * them HTML-encoded first. Two shared Global fields are written along the way. The active session
 * stored here is read back as the FinancialYear filter of most section queries, so that step must
 * stay ahead of the section loop.
 */
using Hl7.Fhir.Utility;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.VisualBasic.CompilerServices;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Net;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
    public partial class UploadController : Controller
    {
        /// <summary>
        /// Builds the OP consultation summary for one reception detail id and stores the PDF bytes
        /// in pdfbytefepriscriptionrecorfdFinalpdfonle. The same id is matched against
        /// Recptid, Patientid and rep_detailid in different tables. The method returns nothing, so
        /// callers read the result from that field.
        /// </summary>
        public void OPDconsultantsavetime(string data1) 
        {
            // A null data1 throws NullReferenceException here, before any connection is opened.
            // Any other string is passed unchanged as the @receptid value of every parameterised
            // query below.
            string receptid = data1.ToString();
            string sqlcmdd = "";
            // The using declaration disposes the connection when the method returns or throws. In
            // between it is closed once, after the facility query, and reopened on demand, so
            // every query first checks its state.
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand();
            // These locals start as empty strings so that a missing row or a swallowed error
            // leaves blank cells in the HTML rather than nulls.
            string uhid = "";
            string nme = "";
            string tx_regdatedt = "";
            string tx_appointmenttime = "";
            string tx_mleag = "";
            string addressd = "";
            string pancd = "";
            string voteridcrd = "";
            DataSet dsrecep = new DataSet();
            string dob = "";

            // Any exception in this block, including a failure to open the connection, is
            // swallowed. The patient fields then keep their empty defaults and the method goes on
            // to the doctor query.
            try
            {
                // Joins the reception detail row to its reception header. The aliases rename
                // columns, for example sex comes back as 'age' and the two ABHA columns as
                // 'pancard' and 'voteridcard', and the reads below use those aliases. Dates are
                // formatted dd-MM-yyyy in SQL, so they print without conversion in C#.
                sqlcmdd = "select t.abhaaddress as 'voteridcard',t.abhanumber as 'pancard',t1.[20newrecord5] as 'goudno',FORMAT(t1.checkdate,'dd-MM-yyyy') as 'DOB',FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',t1.Patientname,t1.phno,t1.address,t1.sex as 'age' from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@receptid";
                // Open is called only when the connection is closed, because calling Open on an
                // already open SqlConnection throws InvalidOperationException.
                if (conn.State == System.Data.ConnectionState.Closed)
                {
                    conn.Open();
                }

                cmd = new SqlCommand(sqlcmdd, conn);
                // AddWithValue infers the NVarChar type from the string, so the id is sent as text
                // whatever type the column has.
                cmd.Parameters.AddWithValue("@receptid", receptid);

                SqlDataAdapter sdaf = new SqlDataAdapter(cmd);
                // Fill creates Tables[0] even when the select returns no rows, so the Rows.Count
                // test is what separates an unknown id from a found one.
                sdaf.Fill(dsrecep);
                // Only the first row is read, and any further matching detail rows are ignored.
                // Every field except the registration date is HTML-encoded, because each is later
                // concatenated straight into markup.
                if (dsrecep != null && dsrecep.Tables[0].Rows.Count != 0)
                {
                    pancd = WebUtility.HtmlEncode(dsrecep.Tables[0].Rows[0]["pancard"].ToString());
                    voteridcrd = WebUtility.HtmlEncode(dsrecep.Tables[0].Rows[0]["voteridcard"].ToString());
                    uhid = WebUtility.HtmlEncode(dsrecep.Tables[0].Rows[0]["goudno"].ToString());
                    nme = WebUtility.HtmlEncode(dsrecep.Tables[0].Rows[0]["Patientname"].ToString());
                    tx_regdatedt = dsrecep.Tables[0].Rows[0]["dated"].ToString();
                    tx_appointmenttime = WebUtility.HtmlEncode(dsrecep.Tables[0].Rows[0]["phno"].ToString());
                    tx_mleag = WebUtility.HtmlEncode(dsrecep.Tables[0].Rows[0]["age"].ToString());
                    addressd = WebUtility.HtmlEncode(dsrecep.Tables[0].Rows[0]["address"].ToString());

                    // The inner try lets a failure reading DOB leave dob blank without losing the
                    // fields already read above.
                    try
                    {
                        dob = WebUtility.HtmlEncode(dsrecep.Tables[0].Rows[0]["DOB"].ToString());
                    }
                    catch { }
                }
            }
            catch { }
           

            // This is the default visit date. Today's date goes through the current culture's
            // short date string and back, which gives midnight, and is then formatted yyyy-MM-dd.
            // A visit row found below replaces it, and it becomes the @fromdate1 filter of most
            // section queries.
            string fromdate1 = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(System.DateTime.Now.ToShortDateString())).ToString();
            string doctorname = "";
            string doctregisterno = "";
            string doctorqualification = "";
            DataSet ddzero = new DataSet();
            try
            {
                // Finds the treating doctor through the treatment details for this reception,
                // joining doctorid to the staff table's RegNO. Only the first row is kept, and its
                // name, qualification and registration number appear in the practitioner line and
                // again in the signature block.
                sqlcmdd = "select t1.Name,t1.Eduquali,t1.Registrationno from tblreceptiontreatmentdetails t inner join tblteacherreg t1 on (t.doctorid=t1.RegNO) where t.Recptid=@receptid";
                if (conn.State == System.Data.ConnectionState.Closed)
                {
                    conn.Open();
                }

                cmd = new SqlCommand(sqlcmdd, conn);
                cmd.Parameters.AddWithValue("@receptid", receptid);

                SqlDataAdapter sdaf = new SqlDataAdapter(cmd);
                sdaf.Fill(ddzero);
                // With no matching row the three doctor fields stay empty. The page still prints
                // "Dr. " and a blank signature.
                if (ddzero != null && ddzero.Tables[0].Rows.Count != 0)
                {
                    doctorname = WebUtility.HtmlEncode(ddzero.Tables[0].Rows[0]["Name"].ToString());
                    doctorqualification = WebUtility.HtmlEncode(ddzero.Tables[0].Rows[0]["Eduquali"].ToString());
                    doctregisterno = WebUtility.HtmlEncode(ddzero.Tables[0].Rows[0]["Registrationno"].ToString());
                }
            }
            catch { }
            string fcltynm = "";
            string tx_email = "";
            string tx_phone = "";
            string tx_statre = "";
            string tx_institution = "";
            string tx_website = ""; ;
            DataSet ddzerore = new DataSet();
            try
            {
                // Reads the facility profile whose Statusofdepartment is 'ALL'. The query takes no
                // parameters and only its first row is used. Street, city, state and pincode are
                // joined in SQL with no separators, and so are phone and mobile.
                sqlcmdd = "SELECT t.logo_image, t.Lab_name,concat(t.street,t.city,t.state,t.pincode) as 'address',concat(t.Phone,t.Mobile) as 'phone',t.email as 'email',t.web_site, t.Statusofdepartment, t.Statusfi1, t.[20newrecord5], t.Hospitalregtationno, t.Panno, t.[20newrecord1], t.logo_image, t.nabhlogo FROM   tbllab_profile t where Statusofdepartment='ALL'";
                if (conn.State == System.Data.ConnectionState.Closed)
                {
                    conn.Open();
                }

                cmd = new SqlCommand(sqlcmdd, conn);

                SqlDataAdapter sdaf = new SqlDataAdapter(cmd);
                sdaf.Fill(ddzerore);
                if (ddzerore != null && ddzerore.Tables[0].Rows.Count != 0)
                {
                    // Only the facility name is HTML-encoded. The other profile values are kept
                    // exactly as returned.
                    fcltynm = WebUtility.HtmlEncode(ddzerore.Tables[0].Rows[0]["Lab_name"].ToString());
                    tx_statre = ddzerore.Tables[0].Rows[0]["statusfi1"].ToString();
                    tx_institution = ddzerore.Tables[0].Rows[0]["address"].ToString();
                    tx_phone = ddzerore.Tables[0].Rows[0]["phone"].ToString();
                    tx_email = ddzerore.Tables[0].Rows[0]["email"].ToString();
                    tx_website = ddzerore.Tables[0].Rows[0]["web_site"].ToString(); ;

                    try
                    {
                        // The cast needs a byte[] value. If logo_image is DBNull the cast throws,
                        // the inner catch swallows it, and the shared Global field keeps whatever
                        // value it already held.
                        var logobytes = (byte[])ddzerore.Tables[0].Rows[0]["logo_image"];
                        // Stores the logo as a base64 JPEG data URI in a shared static field. The
                        // header built below uses a file path for its image, not this string.
                        Global.logoimagebase64stringfinald = "data:image/jpeg;base64," + Convert.ToBase64String(logobytes);
                    }
                    catch { }
                }
                // The connection is closed here, inside the try, so if an earlier line threw it
                // stays open. Either way the Closed checks that follow handle both states.
                conn.Close();
            }
            catch { }
            try
            {
                // The active session is the first row with status '1'. When no such row exists,
                // the literal "None" is stored, and later queries compare FinancialYear with that
                // text.
                sqlcmdd = "select sessionID from tblsessionmaster where status='1'";
                DataSet ddd = new DataSet();

                if (conn.State == System.Data.ConnectionState.Closed)
                {
                    conn.Open();
                }

                cmd = new SqlCommand(sqlcmdd, conn);

                SqlDataAdapter sdaf = new SqlDataAdapter(cmd);
                sdaf.Fill(ddd);
                if (ddd != null && ddd.Tables[0].Rows.Count != 0)
                {
                    // Global.Activesession is shared static state. If this query throws, the field
                    // keeps its earlier value, possibly one left by a previous call.
                    Global.Activesession = ddd.Tables[0].Rows[0]["sessionID"].ToString();
                }
                else
                {
                    Global.Activesession = "None";
                }
            }
            catch { }
            string getsrohdate = "";
            string getstatafd = "";
            DataSet ddzzs = new DataSet();
            // Looks up the visit row by Patientid, using the same id. Unlike the blocks above,
            // this query has no try around it, so a database error here reaches the caller and the
            // PDF field is not assigned.
            sqlcmdd = "select Patientname,Status1,Format(Currenttime,'yyyy-MM-dd') as 'dateddd',status5,status6 from tblopdtable where Patientid=@receptid";


            if (conn.State == System.Data.ConnectionState.Closed)
            {
                conn.Open();
            }

            cmd = new SqlCommand(sqlcmdd, conn);
            cmd.Parameters.AddWithValue("@receptid", receptid);

            SqlDataAdapter sdazs = new SqlDataAdapter(cmd);
            sdazs.Fill(ddzzs);

            // With no visit row, the date stays today's and the Next Appointment and Refer To
            // lines are both left out later.
            if (ddzzs != null && ddzzs.Tables[0].Rows.Count != 0)
            {
                // The visit row's Currenttime date, already yyyy-MM-dd, replaces today's date, so
                // sections show entries recorded on the visit day rather than the day of printing.
                fromdate1 = ddzzs.Tables[0].Rows[0]["dateddd"].ToString();

                // status5 and status6 are stored raw here and HTML-encoded only when the Next
                // Appointment line is written near the end.
                getsrohdate = ddzzs.Tables[0].Rows[0]["status5"].ToString();
                getstatafd = ddzzs.Tables[0].Rows[0]["status6"].ToString(); ;
            }

            // stabheder holds the whole HTML document. Every later block only appends to it, so
            // the order of the blocks below is the order of content on the page.
            string stabheder = "<html xmlns='http://www.w3.org/1999/xhtml'><head id='Head1' runat='server'>    <title>Untitled Page</title>";
            stabheder += "<link rel='stylesheet' href='Stylesheets/bootstrap.min.css'></link>";

            // Two CSS classes are defined: normal (12px) for values and normal1 (15px bold) for
            // labels and headings. Every row below uses one of them.
            stabheder += "<style type='text/css'> .normal   { font-variant: normal;  font-family:Arial; font-size: 12px; font-weight: normal; } .normal1 { font-variant: normal; font-family:Arial;  font-size: 15px; font-weight: bold;                } </style>";

            stabheder += "</head>";
            stabheder += "<body> <form id='form1' runat='server'>    <div>        <div class='container-fluid'>";


            stabheder += "<div class='bluediv'>";
            stabheder += "<table style='width:100%; margin-left: 3%'> <thead>";
            stabheder += "<tr> <td id='commp'> <table id='print_heading'>";
            stabheder += "<tbody> <tr> <td width='25%' id='COmpany1'>";


            // The img src is an absolute path built from the process's current working directory.
            // The logo therefore shows only when that directory contains wwwroot/newlogo/logo.png
            // at the time of conversion.
            string startupPath = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "wwwroot", "newlogo", "logo.png");


            stabheder = stabheder + "<img src='" + startupPath + "' style='width:120px;height:120px;margin-top:10px;'></img>";


            stabheder += "</td>";
            // This company block has only non-breaking spaces and empty bold tags, so no facility
            // details show at the top. The facility name appears later under Organization Details.
            stabheder += "<td colspan='2' id='COmpany2'>" +
                    "<table> <tbody> <tr id='company_name'> <td><font face='Arial' size='5'>&nbsp;</font></td> </tr>" +
                     "<tr><td colspan='2'>&nbsp;</td></tr>" +
                      "<tr><td> &nbsp; </td></tr>" +
                      "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>" +
                      "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>" +
                      "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>" +
                      " </tbody> </table>";


            stabheder += "</td></tr> <tr><td colspan='3' style='text-align:right;padding:3px;'></td></tr> </tbody></table></td></tr>";

            // Builds the patient block as four-column label and value pairs. The Gender cell shows
            // tx_mleag, which holds the sex column, and Contact No shows tx_appointmenttime, which
            // holds phno.
            stabheder = stabheder + " <tr><td colspan='3'><table style='width:100%;' border='0'><tbody>" +
               "<tr><td style='text-align:center;padding:6px;' colspan='4' ><span> OPConsultation </span></td></tr> " +
               "<tr> <td style='width:16%' class='normal1'>UHID:</td><td style='text-align:left; width:40%'  class='normal'>" + uhid + "</td> " +
               "<td style='width:18%'  class='normal1'>Gender:</td><td style='text-align:left; width:28%' class='normal'> " + tx_mleag + "</td></tr>" +
                "<tr> <td style='width:16%' class='normal1'>Patient Name:</td><td style='text-align:left; width:40%' class='normal'>" + nme + "</td>" +
                "<td style='width:18%' class='normal1'>Contact No:</td><td style='text-align:left; width:28%' class='normal'> " + tx_appointmenttime + "</td></tr>" +
                 "<tr> <td style='width:16%' class='normal1'>Address:</td><td style='text-align:left; width:40%' class='normal'>" + addressd + "</td>" +
                 "<td style='width:18%' class='normal1'>BirthDate:</td><td style='text-align:left; width:28%' class='normal'> " + dob + "</td></tr>";


            // The ABHA number and ABHA address come from the 'pancard' and 'voteridcard' aliases
            // read in the first query.
            stabheder = stabheder + "<tr> <td style='width:16%' class='normal1'>ABHA No.:</td><td style='text-align:left; width:40%' class='normal'>" + pancd + "</td>" +
                 "<td style='width:18%' class='normal1'>ABHA Address:</td><td style='text-align:left; width:28%' class='normal'> " + voteridcrd + "</td></tr>";
            

            // The Organization and Practitioner lines span all four columns. The "Dr. " prefix is
            // written even when doctorname is blank.
            stabheder += "<tr> <td style='width:16%' class='normal1' colspan='4'>Organization Details:</td></tr>";
            stabheder = stabheder + "<tr> <td style='text-align:left; width:40%' class='normal' colspan='4'>Facility : " + fcltynm + "</td></tr>";
            stabheder += "<tr> <td style='width:16%' class='normal1' colspan='4'>Practitioner Details:</td></tr>";
            stabheder = stabheder + "<tr> <td style='text-align:left; width:40%' class='normal' colspan='4'>Dr. " + doctorname + "</td></tr>";

            // A bottom-bordered empty row draws the rule under the patient block and closes its
            // table.
            stabheder += "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr> </tbody></table></td></tr>";


            DataSet ds = new DataSet();
            try
            {
                // Loads the section list. HEAD picks which section code runs, and Status3 is the
                // heading text printed above it. Only rows with status '0' are used, sorted by
                // status1, so sections are shown, hidden and reordered through this table and not
                // in code.
                sqlcmdd = "select HEAD,Status3 from a100opdpriscriptionopddetails where status='0' order by status1 asc";
                if (conn.State == System.Data.ConnectionState.Closed)
                {
                    conn.Open();
                }

                cmd = new SqlCommand(sqlcmdd, conn);

                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                sda.Fill(ds);
                if (ds != null)
                {
                    int noofroow = ds.Tables[0].Rows.Count;
                }
            }
            catch { }

            string stopbarss = "";
            string tabfillap = "";
            // One pass per section row. HEAD is read as "Head", which works because a DataTable
            // looks up column names case-insensitively when no other column differs only by case.
            // The comparisons below are exact and case-sensitive, so a HEAD value that matches
            // none of them adds nothing.
            for (int varss = 0; varss < ds.Tables[0].Rows.Count; varss++)
            {
                // stopbarss records that the wrapper table holding all sections has been opened.
                // It opens on the first section row and is closed after the loop only if it was
                // opened, so an empty section list leaves no unmatched tags.
                if (stopbarss == "")
                {
                    stabheder += "<tr> <td colspan='3'> <table style='width:100%;' border='0'><tbody>";
                    stopbarss = "1";
                }
                string fsgfs = "";
                try
                {
                    // fsgfs is the encoded heading for this section. If reading Status3 fails it
                    // stays blank, and the section prints without a title.
                    fsgfs = WebUtility.HtmlEncode(ds.Tables[0].Rows[varss]["Status3"].ToString());
                }
                catch { }


                // Chief Complaints lists symptom names recorded for this reception on the visit
                // date and session with Stautus 0, in insertion order. For example, rows Fever,
                // Cough and Headache give "Fever - Cough - Headache". The joined text is encoded
                // once, when it is written.
                if (ds.Tables[0].Rows[varss]["Head"].ToString() == "Chief Complaints")
                {
                    DataSet dd_zzz_dd = new DataSet();
                    sqlcmdd = "select t1.Symptiomname as 'Symptiomname' from tblreceptiondetails t inner join tblsymptionmaster t1 on (t.Symptomsid=t1.id)  where t.Recptid=@receptid and t.Stautus=0 and t.date=@fromdate1 and t.FinancialYear=@activesession order by t.recdetailsid asc";
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }

                    cmd = new SqlCommand(sqlcmdd, conn);
                    cmd.Parameters.AddWithValue("@receptid", receptid);
                    cmd.Parameters.AddWithValue("@fromdate1", fromdate1);
                    // The ?? "" turns a null session into an empty string. A null AddWithValue
                    // value would leave the parameter without a value and make SqlClient reject
                    // the command.
                    cmd.Parameters.AddWithValue("@activesession", Global.Activesession ?? "");

                    SqlDataAdapter sdaf = new SqlDataAdapter(cmd);
                    sdaf.Fill(dd_zzz_dd);

                    if (dd_zzz_dd != null && dd_zzz_dd.Tables[0].Rows.Count != 0)
                    {
                        string uniqpricatystr = "";
                        for (int iclpgyr = 0; iclpgyr < dd_zzz_dd.Tables[0].Rows.Count; iclpgyr++)
                        {


                            string dfgsdf = dd_zzz_dd.Tables[0].Rows[iclpgyr]["Symptiomname"].ToString();

                            if (iclpgyr == 0)
                            {
                                uniqpricatystr += dfgsdf;

                            }
                            else
                            {
                                uniqpricatystr = uniqpricatystr + " - " + dfgsdf;
                            }

                            // The heading and the joined line are written once, on the last row.
                            // Two blank names still join to " - ", which is not empty, so the
                            // heading prints.
                            if (iclpgyr == dd_zzz_dd.Tables[0].Rows.Count - 1)
                            {
                                if (uniqpricatystr != "")
                                {
                                    stabheder = stabheder + " <tr><td colspan='4'  class='normal1'>" + fsgfs + "</td></tr>";
                                    stabheder = stabheder + " <tr><td colspan='4' class='normal'>" + WebUtility.HtmlEncode(uniqpricatystr) + "</td></tr> ";


                                }
                            }
                        }
                    }

                }




                // Past History follows the same join-and-write-on-last-row pattern as Chief
                // Complaints. It filters on the master row's status '0' rather than a Stautus
                // column of the detail row.
                if (ds.Tables[0].Rows[varss]["Head"].ToString() == "Past History")
                {
                    DataSet dd_zzz_dd = new DataSet();
                    sqlcmdd = "select t2.dignosis as 'Symptiomname' from tblSignificantHistoryprocessdetailsd t join tblSignificantHistory t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@receptid and t2.status='0'  and t.date=@fromdate1 and t.FinancialYear=@activesession order by t.recprovisionalsid asc";
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }

                    cmd = new SqlCommand(sqlcmdd, conn);
                    cmd.Parameters.AddWithValue("@receptid", receptid);
                    cmd.Parameters.AddWithValue("@fromdate1", fromdate1);
                    cmd.Parameters.AddWithValue("@activesession", Global.Activesession ?? "");

                    SqlDataAdapter sdaf = new SqlDataAdapter(cmd);
                    sdaf.Fill(dd_zzz_dd);

                    if (dd_zzz_dd != null && dd_zzz_dd.Tables[0].Rows.Count != 0)
                    {
                        string uniqpricatystr = "";
                        for (int iclpgyr = 0; iclpgyr < dd_zzz_dd.Tables[0].Rows.Count; iclpgyr++)
                        {


                            string dfgsdf = dd_zzz_dd.Tables[0].Rows[iclpgyr]["Symptiomname"].ToString();

                            if (iclpgyr == 0)
                            {
                                uniqpricatystr += dfgsdf;

                            }
                            else
                            {
                                uniqpricatystr = uniqpricatystr + " - " + dfgsdf;
                            }

                            if (iclpgyr == dd_zzz_dd.Tables[0].Rows.Count - 1)
                            {
                                if (uniqpricatystr != "")
                                {

                                    stabheder = stabheder + " <tr><td colspan='4' class='normal1'>" + fsgfs + "</td></tr>";

                                    stabheder = stabheder + " <tr><td colspan='4' class='normal'>" + WebUtility.HtmlEncode(uniqpricatystr) + "</td></tr> ";
                                }
                            }
                        }
                    }

                }




                // Allergies History uses the same pattern over the hospitalization detail table,
                // filtered on the detail row's Stautus 0.
                if (ds.Tables[0].Rows[varss]["Head"].ToString() == "Allergies History")
                {
                    DataSet dd_zzz_dd = new DataSet();
                    sqlcmdd = "select t2.dignosis as 'Symptiomname' from tblHospitalizationprocessdetailsd t join tblHospitalization t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@receptid  and t.Stautus=0 and t.date=@fromdate1 and t.FinancialYear=@activesession order by t.recprovisionalsid asc";
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }

                    cmd = new SqlCommand(sqlcmdd, conn);
                    cmd.Parameters.AddWithValue("@receptid", receptid);
                    cmd.Parameters.AddWithValue("@fromdate1", fromdate1);
                    cmd.Parameters.AddWithValue("@activesession", Global.Activesession ?? "");

                    SqlDataAdapter sdaf = new SqlDataAdapter(cmd);
                    sdaf.Fill(dd_zzz_dd);

                    if (dd_zzz_dd != null && dd_zzz_dd.Tables[0].Rows.Count != 0)
                    {
                        string uniqpricatystr = "";
                        for (int iclpgyr = 0; iclpgyr < dd_zzz_dd.Tables[0].Rows.Count; iclpgyr++)
                        {


                            string dfgsdf = dd_zzz_dd.Tables[0].Rows[iclpgyr]["Symptiomname"].ToString();

                            if (iclpgyr == 0)
                            {
                                uniqpricatystr += dfgsdf;

                            }
                            else
                            {
                                uniqpricatystr = uniqpricatystr + " - " + dfgsdf;
                            }

                            if (iclpgyr == dd_zzz_dd.Tables[0].Rows.Count - 1)
                            {
                                if (uniqpricatystr != "")
                                {
                                    stabheder = stabheder + " <tr><td colspan='4' class='normal1'>" + fsgfs + "</td></tr>";
                                    stabheder = stabheder + " <tr><td colspan='4' class='normal'>" + WebUtility.HtmlEncode(uniqpricatystr) + "</td></tr> ";



                                }
                            }
                        }
                    }

                }



                // Diagnosis lists distinct names, one table row each. Each name is encoded before
                // its emptiness check, and blank names are skipped.
                if (ds.Tables[0].Rows[varss]["Head"].ToString() == "Diagnosis")
                {
                    DataSet dd_zzz_dd = new DataSet();
                    sqlcmdd = "select distinct t1.dignosis from tblreceptionprovisiondiagnosisdetails t inner join tbldiagnosisprovisional t1 on (t.provisionaldiagnosisid=t1.id) where t.Recptid=@receptid and t.Stautus=0 and t.date=@fromdate1 and t.FinancialYear=@activesession";
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }

                    cmd = new SqlCommand(sqlcmdd, conn);
                    cmd.Parameters.AddWithValue("@receptid", receptid);
                    cmd.Parameters.AddWithValue("@fromdate1", fromdate1);
                    cmd.Parameters.AddWithValue("@activesession", Global.Activesession ?? "");

                    SqlDataAdapter sdaf = new SqlDataAdapter(cmd);
                    sdaf.Fill(dd_zzz_dd);

                    if (dd_zzz_dd != null && dd_zzz_dd.Tables[0].Rows.Count != 0)
                    {

                        for (int iclpgyr = 0; iclpgyr < dd_zzz_dd.Tables[0].Rows.Count; iclpgyr++)
                        {


                            string dfgsdf = WebUtility.HtmlEncode(dd_zzz_dd.Tables[0].Rows[iclpgyr]["dignosis"].ToString());
                            if (dfgsdf != "")
                            {
                                // The heading goes out together with row 0. If the first returned
                                // name is blank, the later names print with no heading.
                                if (iclpgyr == 0)
                                {
                                    stabheder = stabheder + " <tr><td colspan='4' class='normal1'>" + fsgfs + "</td></tr>";
                                    stabheder = stabheder + " <tr><td colspan='4' class='normal'>" + dfgsdf + "</td></tr> ";
                                }
                                else
                                {
                                    stabheder = stabheder + " <tr><td colspan='4' class='normal'>" + dfgsdf + "</td></tr> ";
                                }

                            }
                        }

                    }


                }





                // Vitals lists results whose checkup category (Status7) is 'Vital Signs' or 'Body
                // Measurement', ordered by checkup id. cathfdwbcas holds the category currently
                // printed, and a change of category starts a new header row with Value and Unit
                // columns.
                if (ds.Tables[0].Rows[varss]["Head"].ToString() == "Vitals")
                {
                    DataSet dd_zzz_dd = new DataSet();
                    sqlcmdd = "select  t1.Name as 'Name',t.Result as 'Result',t1.Status7,t1.Status6 from tblreceptioncheckupdetails t inner join tblcheckup t1 on (t.Checkupid=t1.Id) where t.Recptid=@receptid and t.Stautus=0 and t.Date=@fromdate1 and t.FinancialYear=@activesession AND (t1.Status7='Vital Signs' or t1.Status7='Body Measurement') ORDER BY t1.id asc";
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }

                    cmd = new SqlCommand(sqlcmdd, conn);
                    cmd.Parameters.AddWithValue("@receptid", receptid);
                    cmd.Parameters.AddWithValue("@fromdate1", fromdate1);
                    cmd.Parameters.AddWithValue("@activesession", Global.Activesession ?? "");

                    SqlDataAdapter sdaf = new SqlDataAdapter(cmd);
                    sdaf.Fill(dd_zzz_dd);

                    if (dd_zzz_dd != null && dd_zzz_dd.Tables[0].Rows.Count != 0)
                    {
                        string cathfdw = "";
                        string cathfdwbcas = "";
                        for (int iclpgyr = 0; iclpgyr < dd_zzz_dd.Tables[0].Rows.Count; iclpgyr++)
                        {


                            string dfgsdfg = WebUtility.HtmlEncode(dd_zzz_dd.Tables[0].Rows[iclpgyr]["Name"].ToString());
                            string sdffsdf = WebUtility.HtmlEncode(dd_zzz_dd.Tables[0].Rows[iclpgyr]["Result"].ToString());
                            string dfgsdfcat = WebUtility.HtmlEncode(dd_zzz_dd.Tables[0].Rows[iclpgyr]["Status7"].ToString());
                            string dfgsdfcat1 = WebUtility.HtmlEncode(dd_zzz_dd.Tables[0].Rows[iclpgyr]["Status6"].ToString());

                            // For example, categories Vital Signs, Vital Signs, Body Measurement
                            // print a header, two rows, a rule, a header and one row. Rows are
                            // ordered by id rather than category, so an order such as A, B, A
                            // prints the A header twice.
                            if (cathfdwbcas == "")
                            {
                                cathfdwbcas = dfgsdfcat;
                                stabheder = stabheder + " <tr><td colspan='2' class='normal1'><b>"+ dfgsdfcat + "</b></td><td colspan='1' class='normal1'>Value</td><td colspan='1' class='normal1'>Unit</td></tr>";
                                stabheder += "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                                    // Each vitals line shows the checkup name, the recorded result
                                    // and Status6 as the unit.
                                    stabheder = stabheder + " <tr><td colspan='2' class='normal'>" + dfgsdfg + "</td><td colspan='1' class='normal'>" + sdffsdf + "</td><td colspan='1' class='normal'>" + dfgsdfcat1 + "</td></tr> "; 


                            }
                            else if(cathfdwbcas== dfgsdfcat)
                            {

                                    stabheder = stabheder + " <tr><td colspan='2' class='normal'>" + dfgsdfg + "</td><td colspan='1' class='normal'>" + sdffsdf + "</td><td colspan='1' class='normal'>" + dfgsdfcat1 + "</td></tr> ";


                            }
                            else
                            {
                                cathfdwbcas = dfgsdfcat;
                                stabheder += "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                                stabheder = stabheder + " <tr><td colspan='2' class='normal1'><b>" + dfgsdfcat + "</b></td><td colspan='1' class='normal1'>Value</td><td colspan='1' class='normal1'>Unit</td></tr>";
                                stabheder += "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                                    stabheder = stabheder + " <tr><td colspan='2' class='normal'>" + dfgsdfg + "</td><td colspan='1' class='normal'>" + sdffsdf + "</td><td colspan='1' class='normal'>" + dfgsdfcat1 + "</td></tr> ";


                            }


                            
                        }
                    }
                    // This closing rule is written even when no vitals rows matched, so an empty
                    // Vitals section still leaves a line.
                    stabheder += "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                }




                // Examination looks up doctor findings by Patientid rather than Recptid, with the
                // same date and session filters. Each finding is encoded and then joined with " -
                // ".
                if (ds.Tables[0].Rows[varss]["Head"].ToString() == "Examination")
                {
                    DataSet dd_zzz_dd = new DataSet();
                    sqlcmdd = "select t1.Doctorfind as 'Doctorfind' from tblopddoctorfindingdetails t inner join tbldoctorfind t1 on (t.doctorfindid=t1.id)  where t.Patientid=@receptid and t.status=0 and t.date=@fromdate1 and t.FinancialYear=@activesession  order by t.id asc";
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }

                    cmd = new SqlCommand(sqlcmdd, conn);
                    cmd.Parameters.AddWithValue("@receptid", receptid);
                    cmd.Parameters.AddWithValue("@fromdate1", fromdate1);
                    cmd.Parameters.AddWithValue("@activesession", Global.Activesession ?? "");

                    SqlDataAdapter sdaf = new SqlDataAdapter(cmd);
                    sdaf.Fill(dd_zzz_dd);

                    if (dd_zzz_dd != null && dd_zzz_dd.Tables[0].Rows.Count != 0)
                    {
                        string uniqpricatystr = "";
                        for (int iclpgyr = 0; iclpgyr < dd_zzz_dd.Tables[0].Rows.Count; iclpgyr++)
                        {


                            string dfgsdf = WebUtility.HtmlEncode(dd_zzz_dd.Tables[0].Rows[iclpgyr]["Doctorfind"].ToString());

                            if (iclpgyr == 0)
                            {
                                uniqpricatystr += dfgsdf;

                            }
                            else
                            {
                                uniqpricatystr = uniqpricatystr + " - " + dfgsdf;
                            }

                            if (iclpgyr == dd_zzz_dd.Tables[0].Rows.Count - 1)
                            {
                                // On the last row the test is on that row's own finding, not on
                                // the joined text, so the section is written only when the final
                                // finding is not blank.
                                if (dfgsdf != "")
                                {

                                    stabheder = stabheder + " <tr><td colspan='4' class='normal1'>" + fsgfs + "</td></tr>";
                                    stabheder = stabheder + " <tr><td colspan='4' class='normal'>" + uniqpricatystr + "</td></tr> ";
                                }
                            }
                        }
                    }

                }


                // Final Advice lists distinct advice names matched on patientid and Date1 only,
                // with no session or status filter.
                if (ds.Tables[0].Rows[varss]["Head"].ToString() == "Final Advice")
                {
                    DataSet dd_zzz_dd = new DataSet();
                    sqlcmdd = "select distinct t1.operationname as'advicename' from aatbladviceforpatient t inner join tbloperationname t1 on(t.advicename=t1.id) where t.patientid=@receptid and t.Date1=@fromdate1 ";
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }

                    cmd = new SqlCommand(sqlcmdd, conn);
                    cmd.Parameters.AddWithValue("@receptid", receptid);
                    cmd.Parameters.AddWithValue("@fromdate1", fromdate1);

                    SqlDataAdapter sdaf = new SqlDataAdapter(cmd);
                    sdaf.Fill(dd_zzz_dd);

                    if (dd_zzz_dd != null && dd_zzz_dd.Tables[0].Rows.Count != 0)
                    {

                        for (int iclpgyr = 0; iclpgyr < dd_zzz_dd.Tables[0].Rows.Count; iclpgyr++)
                        {


                            string dfgsdf = WebUtility.HtmlEncode(dd_zzz_dd.Tables[0].Rows[iclpgyr]["advicename"].ToString());
                            if (dfgsdf != "")
                            {
                                // The first advice is written under the heading in the normal
                                // class. Later advices go in a three-column cell with a Times New
                                // Roman size 10 font instead.
                                if (iclpgyr == 0)
                                {
                                    stabheder = stabheder + " <tr><td colspan='4' class='normal1'>" + fsgfs + "</td></tr>";
                                    stabheder = stabheder + " <tr><td colspan='4' class='normal'>" + dfgsdf + "</td></tr> ";
                                }
                                else
                                {

                                    stabheder = stabheder + " <tr><td colspan='3'><font face='Times New Roman' size='10'>" + dfgsdf + "</font></td></tr> ";
                                }
                            }

                        }
                    }

                }


                // Medication is filtered by reception and session only, with no date filter, and
                // kept in insertion order. The SQL CASE leaves Feature_name blank when the dosage
                // is 'None'.
                if (ds.Tables[0].Rows[varss]["Head"].ToString() == "Medication")
                {
                    DataSet dd_zzz_dd = new DataSet();
                    sqlcmdd = "select t1.id, t1.Medicinename as 'Medicinename',t3.Dosage as 'Nooftimes',(case when t3.Dosage='None' then t.Morning else (Concat('(',t3.Dosage,') ',(case when t.Morning ='0' then '' else concat('M','-',t3.noofdosage,', ')end ),(case when t.Afternoon ='0' then '' else concat('A','-',t3.Status1,', ')end ),(case when t.Evening ='0' then '' else concat('E','-',t3.Status2,', ')end ),(case when t.Night ='0' then '' else concat('N','-',t3.Status3,', ')end )) )end )as 'mm',(case when t3.Dosage='None' then '' else t2.Feature_name end) as 'Feature_name',(case when t.field3='Regular' then'Regular' else t.field3 end) as 'No of Days',t2.Status5,t.Status3,t.Status7,t.Status6 from tblreceptionmedicineopddetails t inner join medicinemaster t1 on (t.medicineid=t1.id) inner join medicinefeature_master t2 on (t.wayofuse=t2.Feature_Id) inner join tbldosage t3  on(t.Disageid=t3.Id ) where t.Recptid=@receptid and t.FinancialYear=@activesession order by t.recmedicineopdsid asc";

                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }

                    cmd = new SqlCommand(sqlcmdd, conn);
                    cmd.Parameters.AddWithValue("@receptid", receptid);
                    cmd.Parameters.AddWithValue("@activesession", Global.Activesession ?? "");

                    SqlDataAdapter sdaf = new SqlDataAdapter(cmd);
                    sdaf.Fill(dd_zzz_dd);

                    if (dd_zzz_dd != null && dd_zzz_dd.Tables[0].Rows.Count != 0)
                    {
                        tabfillap = "1";
                        // dfsdfsdf numbers the printed medicines. It counts only rows with a
                        // non-empty name, so names A, blank, B print as "1) A" and "2) B".
                        int dfsdfsdf = 0;
                        for (int iclpgyr = 0; iclpgyr < dd_zzz_dd.Tables[0].Rows.Count; iclpgyr++)
                        {
                            string cvdsvfd = "";
                            string ertret = "";
                            string werwer = "";
                            string dfgdf = "";



                            dfgdf = WebUtility.HtmlEncode(dd_zzz_dd.Tables[0].Rows[iclpgyr]["Medicinename"].ToString());
                            string werwe = "";
                            string udgsfds = "";
                            // Column mapping: the Dosage header shows t3.Dosage (alias Nooftimes),
                            // the Route header shows field3 (alias 'No of Days'), and the Method
                            // header shows Feature_name.
                            udgsfds = "Dosage";
                            werwe = WebUtility.HtmlEncode(dd_zzz_dd.Tables[0].Rows[iclpgyr]["Nooftimes"].ToString());
                            string sfdhdfh = "";
                            string cvad = "";
                            cvad = "Route";
                            sfdhdfh = WebUtility.HtmlEncode(dd_zzz_dd.Tables[0].Rows[iclpgyr]["No of Days"].ToString());
                            string dfdfs = "";
                            string sdgsd = "";
                            sdgsd = "Qty";
                            dfdfs = dd_zzz_dd.Tables[0].Rows[iclpgyr]["Status3"].ToString();
                            string rm1 = "";
                            string rm2 = "";
                            rm2 = "Method";
                            // Quotes are doubled before HTML encoding, so a name like O'X shows as
                            // O&#39;&#39;X in the page.
                            rm1 = WebUtility.HtmlEncode(dd_zzz_dd.Tables[0].Rows[iclpgyr]["Feature_name"].ToString().Replace("'", "''"));
                            string pricetamet1 = "";
                            try
                            {
                                pricetamet1 = dd_zzz_dd.Tables[0].Rows[iclpgyr]["Status5"].ToString();
                            }
                            catch
                            {
                            }
                            // pricetamet defaults to "1", and an empty Status6 is also turned into
                            // "1".
                            string pricetamet = "1";
                            try
                            {
                                pricetamet = dd_zzz_dd.Tables[0].Rows[iclpgyr]["Status6"].ToString();
                                if (pricetamet == "")
                                {
                                    pricetamet = "1";
                                }
                            }
                            catch { }
                            string dsfsd = "";





                            if (dfgdf != "")
                            {
                                try
                                {
                                    // The first row opens the Rx sub-table with its title, rules
                                    // and column headers before its own line. Later rows only add
                                    // lines.
                                    if (iclpgyr == 0)
                                    {
                                        dfsdfsdf++;

                                        stabheder += "<tr>";
                                        stabheder += "<td colspan='5'><table style='width:100%; ' border='0' ><tbody><tr><td style='width:50%' colspan='4' class='normal1'>Rx</td></tr>";
                                        stabheder += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                                        stabheder = stabheder + "<tr><td style='width:60%' class='normal1' colspan='2'>Medicine</td><td style='width:5%' class='normal1'>" + udgsfds + "</td><td style='width:20%' class='normal1'>" + cvad + "</td><td style='width:10%' class='normal1'>" + rm2 + "</td></tr>";
                                        stabheder += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                                        stabheder = stabheder + "<tr><td style='width:60%' class='normal' colspan='2'>" + dfsdfsdf.ToString() + ") " + dfgdf + "</td><td style='width:5%' class='normal'>" + werwe + "</td><td style='width:20%' class='normal'>" + sfdhdfh + "</td><td style='width:10%' class='normal'>" + rm1 + "</td></tr>";

                                    }
                                    else
                                    {
                                        dfsdfsdf++;

                                        stabheder = stabheder + "<tr><td style='width:60%' class='normal' colspan='2'>" + dfsdfsdf.ToString() + ") " + dfgdf + "</td><td style='width:10%' class='normal'>" + werwe + "</td><td style='width:20%' class='normal'>" + sfdhdfh + "</td><td  style='width:10%' class='normal'>" + rm1 + "</td></tr>";


                                    }
                                }
                                catch { }
                            }
                        }
                    }
                    // This closing markup and rule are written for every Medication section row,
                    // whatever the query returned.
                    stabheder += " </tbody></table> </td></tr>";
                    stabheder += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                }


                // The Investigation heading is written before any query, in bold Times New Roman,
                // so it appears even when no tests or radiology are found. Two lines may follow,
                // lab tests first and then radiology.
                if (ds.Tables[0].Rows[varss]["Head"].ToString() == "Investigation")
                {
                    stabheder = stabheder + " <tr><td colspan='3'><font face='Times New Roman' size='10'><b>" + fsgfs + "</b></font></td></tr>";

                    DataSet dd_zzz_dd = new DataSet();
                    // Lab tests come back distinct as "Status6-Test_name". They are encoded one by
                    // one, joined with " - " and written as one line on the last row.
                    sqlcmdd = "select distinct concat(t3.Status6,'-',t3.Test_name)  as 'FeatureName',t4.Groupname from tblreceptiontestopddetails t inner join test_master t3 on (t.testid=t3.Test_Id) inner join tblgroup t4 on(t3.groupid=t4.Id) where t.Recptid=@receptid and t.Stautus=0 and t.Date=@fromdate1 and t.FinancialYear=@activesession";
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }

                    cmd = new SqlCommand(sqlcmdd, conn);
                    cmd.Parameters.AddWithValue("@receptid", receptid);
                    cmd.Parameters.AddWithValue("@fromdate1", fromdate1);
                    cmd.Parameters.AddWithValue("@activesession", Global.Activesession ?? "");

                    SqlDataAdapter sdaf = new SqlDataAdapter(cmd);
                    sdaf.Fill(dd_zzz_dd);

                    if (dd_zzz_dd != null && dd_zzz_dd.Tables[0].Rows.Count != 0)
                    {
                        string uniqpricatystr = "";
                        for (int iclpgyr = 0; iclpgyr < dd_zzz_dd.Tables[0].Rows.Count; iclpgyr++)
                        {


                            string dfgsdf = WebUtility.HtmlEncode(dd_zzz_dd.Tables[0].Rows[iclpgyr]["FeatureName"].ToString());
                            string dfgsdfgroup = dd_zzz_dd.Tables[0].Rows[iclpgyr]["Groupname"].ToString();
                            if (iclpgyr == 0)
                            {
                                uniqpricatystr += dfgsdf;

                            }
                            else
                            {
                                uniqpricatystr = uniqpricatystr + " - " + dfgsdf;
                            }

                            if (iclpgyr == dd_zzz_dd.Tables[0].Rows.Count - 1)
                            {
                                if (uniqpricatystr != "")
                                {
                                    if (iclpgyr == 0)
                                    {
                                        stabheder = stabheder + " <tr><td colspan='4' class='normal'>" + uniqpricatystr + "</td></tr> ";


                                    }
                                    else
                                    {
                                        stabheder = stabheder + " <tr><td colspan='4' class='normal'>" + uniqpricatystr + "</td></tr> ";


                                    }
                                }
                            }
                        }
                    }




                    DataSet dd_zzz_ddss = new DataSet();
                    // Radiology names are looked up by Patientid, date and session, de-duplicated,
                    // and joined into a second line the same way, without a heading of their own.
                    sqlcmdd = "select distinct (t1.Radiology)  as 'Radiology' from tblopdrediologytable t inner join tblradiologymaster t1 on (t.RadilogyMasterid=t1.Id) inner join tblradiologytypemaster t2 on(t1.Status1=t2.id )  where t.Patientid=@receptid and t.Date=@fromdate1 and t.FinancialYear=@activesession";
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }

                    cmd = new SqlCommand(sqlcmdd, conn);
                    cmd.Parameters.AddWithValue("@receptid", receptid);
                    cmd.Parameters.AddWithValue("@fromdate1", fromdate1);
                    cmd.Parameters.AddWithValue("@activesession", Global.Activesession ?? "");

                    SqlDataAdapter sdafs1 = new SqlDataAdapter(cmd);
                    sdafs1.Fill(dd_zzz_ddss);

                    if (dd_zzz_ddss != null && dd_zzz_ddss.Tables[0].Rows.Count != 0)
                    {
                        string uniqpricatystr = "";
                        for (int iclpgyr = 0; iclpgyr < dd_zzz_ddss.Tables[0].Rows.Count; iclpgyr++)
                        {


                            string dfgsdf = WebUtility.HtmlEncode(dd_zzz_ddss.Tables[0].Rows[iclpgyr]["Radiology"].ToString());

                            if (iclpgyr == 0)
                            {
                                uniqpricatystr += dfgsdf;

                            }
                            else
                            {
                                uniqpricatystr = uniqpricatystr + " - " + dfgsdf;
                            }

                            if (iclpgyr == dd_zzz_ddss.Tables[0].Rows.Count - 1)
                            {
                                if (uniqpricatystr != "")
                                {
                                    if (iclpgyr == 0)
                                    {
                                        stabheder = stabheder + " <tr><td colspan='4' class='normal'>" + uniqpricatystr + "</td></tr> ";


                                    }
                                    else
                                    {
                                        stabheder = stabheder + " <tr><td colspan='4' class='normal'>" + uniqpricatystr + "</td></tr> ";


                                    }
                                }
                            }
                        }
                    }


                }


                // Preventive Strategies lists distinct findings from the food findings table by
                // Patientid and date only. It has no session filter.
                if (ds.Tables[0].Rows[varss]["Head"].ToString() == "Preventive Strategies")
                {
                    DataSet dd_zzz = new DataSet();
                    sqlcmdd = "select distinct (t1.Doctorfind) as 'Doctorfind',t1.Font from tblopddoctorfindingdetailsfood t inner join medicinelimit_master t1 on (t.doctorfindid=t1.id) where t.Patientid=@receptid and t.date=@fromdate1";
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }

                    cmd = new SqlCommand(sqlcmdd, conn);
                    cmd.Parameters.AddWithValue("@receptid", receptid);
                    cmd.Parameters.AddWithValue("@fromdate1", fromdate1);

                    SqlDataAdapter sdaf = new SqlDataAdapter(cmd);
                    sdaf.Fill(dd_zzz);

                    if (dd_zzz != null && dd_zzz.Tables[0].Rows.Count != 0)
                    {
                        string uniqpri = "";
                        for (int icl = 0; icl < dd_zzz.Tables[0].Rows.Count; icl++)
                        {


                            // As with Feature_name, single quotes are doubled before encoding,
                            // then the findings are joined with " - " and written with the heading
                            // on the last row.
                            string dfgf = WebUtility.HtmlEncode(dd_zzz.Tables[0].Rows[icl]["Doctorfind"].ToString().Replace("'", "''"));

                            string dfgay = "";
                            try
                            {
                                dfgay = dd_zzz.Tables[0].Rows[icl]["Font"].ToString();
                            }
                            catch { }

                            if (icl == 0)
                            {
                                uniqpri += dfgf;

                            }
                            else
                            {
                                uniqpri = uniqpri + " - " + dfgf;
                            }

                            if (icl == dd_zzz.Tables[0].Rows.Count - 1)
                            {
                                if (uniqpri != "")
                                {
                                    stabheder = stabheder + " <tr><td colspan='4' class='normal1'>" + fsgfs + "</td></tr>";
                                    stabheder = stabheder + " <tr><td colspan='4' class='normal'>" + uniqpri + "</td></tr> ";
                                }
                            }
                        }
                    }

                }


                // Vaccination keeps only rows with Status2 '1'. SQL builds each entry as the
                // vaccine name, " - " and its Status7 date in d-M-yyyy form.
                if (ds.Tables[0].Rows[varss]["Head"].ToString() == "Vaccination")
                {
                    DataSet dd_zzz = new DataSet();
                    sqlcmdd = "select distinct concat( t1.vaccination,' - ',Format(t.Status7,'d-M-yyyy')) as 'Doctorfind','' as 'Font',t.Status2 from tblopddoctorfindingdetailsfoodvaccination t inner join tblvaccinationmaster t1 on (t.doctorfindid=t1.Id)  where t.Patientid=@receptid and t.date=@fromdate1 and t.Status2='1'";
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }

                    cmd = new SqlCommand(sqlcmdd, conn);
                    cmd.Parameters.AddWithValue("@receptid", receptid);
                    cmd.Parameters.AddWithValue("@fromdate1", fromdate1);

                    SqlDataAdapter sdaf = new SqlDataAdapter(cmd);
                    sdaf.Fill(dd_zzz);

                    if (dd_zzz != null && dd_zzz.Tables[0].Rows.Count != 0)
                    {
                        string uniqpri = "";
                        for (int icl = 0; icl < dd_zzz.Tables[0].Rows.Count; icl++)
                        {

                            // An exception inside one iteration is swallowed and the loop moves
                            // on. If the last row fails, its write-on-last-row step is skipped and
                            // the section does not print.
                            try
                            {
                                string dfgf = WebUtility.HtmlEncode(dd_zzz.Tables[0].Rows[icl]["Doctorfind"].ToString());

                                string dfgay = "";
                                try
                                {
                                    dfgay = dd_zzz.Tables[0].Rows[icl]["Font"].ToString();
                                }
                                catch { }
                                string dfgstat8 = "";
                                try
                                {
                                    dfgstat8 = dd_zzz.Tables[0].Rows[icl]["Status7"].ToString();
                                }
                                catch { }
                                string dfgay1 = "0";
                                try
                                {
                                    dfgay1 = dd_zzz.Tables[0].Rows[icl]["Status2"].ToString();
                                    if (dfgay1 == "")
                                    {
                                        dfgay1 = "0";
                                    }
                                }
                                catch { }

                                if (icl == 0)
                                {
                                    uniqpri += dfgf;

                                }
                                else
                                {
                                    uniqpri = uniqpri + " - " + dfgf;
                                }

                                if (icl == dd_zzz.Tables[0].Rows.Count - 1)
                                {
                                    if (uniqpri != "")
                                    {
                                        stabheder = stabheder + " <tr><td colspan='4'  class='normal1'>" + fsgfs + "</td></tr>";
                                        stabheder = stabheder + " <tr><td colspan='4' class='normal'>" + uniqpri + "</td></tr> ";
                                    }
                                }
                            }
                            catch { }
                        }
                    }

                }

            }



            try
            {
                DataSet dd_zzzssd = new DataSet();
                // The Next Appointment line is written only when the visit row's status5 is not
                // empty. status6 follows after a space, and both are encoded here because they
                // were stored raw.
                if (getsrohdate != "")
                {
                    string next = "Next Appointment Date : " + WebUtility.HtmlEncode(getsrohdate) + " " + WebUtility.HtmlEncode(getstatafd);
                    stabheder = stabheder + " <tr><td colspan='3' class='normal1'>" + next + "</td></tr>";
                }
            }
            catch
            {
            }

            try
            {

                if (ddzzs != null && ddzzs.Tables[0].Rows.Count != 0)
                {
                    // The Refer To line uses the visit row's Patientname column as the referral
                    // target. It is left out when that value is exactly "Self", "SELF", "." or
                    // empty, and other spellings such as "self" do print.
                    if (ddzzs.Tables[0].Rows[0]["Patientname"].ToString() != "Self" && ddzzs.Tables[0].Rows[0]["Patientname"].ToString() != "." && ddzzs.Tables[0].Rows[0]["Patientname"].ToString() != "" && ddzzs.Tables[0].Rows[0]["Patientname"].ToString() != "SELF")
                    {
                        string atergdfg = "Refer To    " + WebUtility.HtmlEncode(ddzzs.Tables[0].Rows[0]["Patientname"].ToString());
                        stabheder = stabheder + " <tr><td colspan='3' class='normal1'>" + atergdfg + "</td></tr>";

                    }
                }

            }
            catch { }
            // Closes the wrapper table opened for the sections, and only if one was opened.
            if (stopbarss == "1")
            {
                stabheder += "</tbody></table></td></tr>";
            }

            stabheder += "  <tr> <td colspan='3'><table style='width:100%;' border='0'><tbody> ";
               stabheder += "<tr> <td style='text-align:right; ' colspan='3'><b>&nbsp;</b></td></tr>";
            // The signature block puts the doctor's name, qualification and registration number on
            // the right, already encoded. They are blank when no doctor row was found.
            stabheder = stabheder + "<tr> <td style='text-align:right; width:80%'  class='normal1'>" + doctorname + "</td><td width:10%>&nbsp;</td><td width:10%>"+ "</td></tr>" +
                 "<tr> <td style='text-align:right; width:80%' class='normal'>" + doctorqualification + "</td><td width:10%>&nbsp;</td><td width:10%>&nbsp;</td></tr>" +
                 "<tr> <td style='text-align:right; width:80%' class='normal'>" + doctregisterno + "</td><td width:10%>&nbsp;</td><td width:10%>&nbsp;</td></tr> </tbody> </table></td></tr>";


            string xrayimage = "";
            // xrayimage stays empty, so this writes an image element with an empty src, showing
            // only its alt text and fixed size.
            stabheder = stabheder + "  <tr> <td colspan='3'> <table style='width:100%;' border='0'><tbody> <tr> <td> <div align='center'>  <img src='" + xrayimage + "'  alt='Paris' width='150px' height='150px' /></div> </td> </tr> </tbody></table></td></tr>";




            // Closes the thead, outer table, container divs, form, body and html, in the reverse
            // of the order they were opened at the top.
            stabheder += " </thead></table>  </div></div>    </div>    </form></body></html>";

            try
            {
                // Conversion errors are swallowed. The field is then cleared so no earlier
                // call's bytes remain.
                pdfbytefepriscriptionrecorfdFinalpdfonle = HtmltoPDF.ValnelorPDF.GeneratePdfFromHtml(stabheder.ToString(), "OPDConsultPriscription.pdf", null);
            }
            catch
            {
                pdfbytefepriscriptionrecorfdFinalpdfonle = "";
            }
        }
    }
}
