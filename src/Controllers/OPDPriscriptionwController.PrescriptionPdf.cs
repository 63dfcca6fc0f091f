/*
 * Builds a printable OPD prescription for one record and returns it as a PDF download. The single
 * action first reads the patient header, the treating doctor and the visit date. It then reads an
 * ordered list of section heads. For each head it recognises, it runs a query filtered by the
 * record id, and mostly also by visit date and financial year, and appends HTML rows. One shared
 * SqlConnection, opened on first use and reused by every query, and one growing HTML string carry
 * all state through the method. The finished HTML goes to an HTML-to-PDF converter: its bytes are
 * returned and its Base64 text is stored in pdfbyteforsavetimepdf.
 */
using WebApplication1.Models;
using Microsoft.Data.SqlClient;
using WebApplication1.Models;
using Microsoft.AspNetCore.Mvc;
using System.IO;
using System.Net.Mail;
using System;
using System.Data;


using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;



namespace WebApplication1.Controllers
{
    public partial class OPDPriscriptionwController : Controller
    {




        public IActionResult OPDPriscriptionreportnewreport(string data1)
        {

            // data1 must not be null, because calling ToString on a null reference throws before
            // any query runs.
            string recid = data1.ToString();
            string sql = "";

            // The connection string comes from the DatabaseConnection configuration entry. The
            // using declaration disposes, and so closes, the connection when the action returns or
            // throws.
            string connectionStr = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection conn = new SqlConnection(connectionStr);






            SqlCommand cmd = new SqlCommand();
            // Header fields start as empty strings, so the HTML can still be built when the lookup
            // finds nothing or fails.
            string Goudno = ""; string Patientname = "";
            string Dated = "";
            string phno = "";
            string Address = "";
            string age = "";
            DataSet ds = new DataSet();


            string voteridcard = "";
            string pancard = "";

            try
            {

                // Joins the visit row in tblreception_detail to its registration in tblreception
                // on repid. The date comes back already formatted as dd-MM-yyyy. Age is patinetage
                // and sex joined with a slash, so 34 and M give 34/M.
                sql = "select t1.voteridcard,t1.pancard,t.goudno,FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',t1.Patientname,t1.phno,t1.address,CONCAT(t1.patinetage,'/',t1.sex) as 'age' from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@recid";







                // Every query repeats this check, so whichever query runs first opens the
                // connection and the rest reuse it. Calling Open on an SqlConnection that is
                // already open would throw.
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                // The id goes in as a parameter. The same parameter name @recid is reused by every
                // query in this action.
                cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@recid", recid);
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                // Fill finds the connection already open and leaves it open, so later queries can
                // reuse it.
                da.Fill(ds);

                // Only the first row is used, and any further rows from the join are ignored. With
                // no row, or with an exception caught below, every header field stays empty.
                if (ds != null && ds.Tables[0].Rows.Count != 0)
                {


                    pancard = ds.Tables[0].Rows[0]["pancard"].ToString();
                    voteridcard = ds.Tables[0].Rows[0]["voteridcard"].ToString();
                    Goudno = ds.Tables[0].Rows[0]["goudno"].ToString();

                    Patientname = ds.Tables[0].Rows[0]["Patientname"].ToString();

                    Dated = ds.Tables[0].Rows[0]["dated"].ToString();

                    phno = ds.Tables[0].Rows[0]["phno"].ToString();
                    age = ds.Tables[0].Rows[0]["age"].ToString();
                    Address = ds.Tables[0].Rows[0]["address"].ToString();



                }





            }
            catch { }



            // The default visit date is today in yyyy-MM-dd form. Parsing ToShortDateString drops
            // the time of day, and this fixed string is what the section queries bind as @date.
            string Currentdtate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();

            string doctorname = "";
            string Eduquali = "";
            string Registrationno = "";

            DataSet ds8 = new DataSet();
            try
            {


                // Treating doctor: the treatment row for this record joined to tblteacherreg.
                // Name, Eduquali and Registrationno print in the signature block at the bottom.
                // Only the first row counts, and a failure leaves all three empty.
                sql = "select t1.Name,t1.Eduquali,t1.Registrationno from tblreceptiontreatmentdetails t inner join tblteacherreg t1 on (t.doctorid=t1.RegNO) where t.Recptid=@recid";
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@recid", recid);
                SqlDataAdapter dapos = new SqlDataAdapter(cmd);
                dapos.Fill(ds8);

                if (ds8 != null && ds8.Tables[0].Rows.Count != 0)
                {

                    doctorname = ds8.Tables[0].Rows[0]["Name"].ToString();
                    Eduquali = ds8.Tables[0].Rows[0]["Eduquali"].ToString();
                    Registrationno = ds8.Tables[0].Rows[0]["Registrationno"].ToString();
                }
            }
            catch { }


            // dsr8 is declared outside any try because it is read twice: for the visit date now,
            // and for the referral line near the end.
            DataSet dsr8 = new DataSet();

            // Reads the OPD row for this record. Its dateddd replaces today's date as the @date
            // filter for most sections, and its Patientname later becomes the referral target.
            // This lookup is not inside a try, so a database error here ends the action.
            sql = "select Patientname,Status1,Format(Currenttime,'yyyy-MM-dd') as 'dateddd' from tblopdtable where Patientid=@recid";

            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();
            }
            cmd = new SqlCommand(sql, conn);
            cmd.Parameters.AddWithValue("@recid", recid);
            SqlDataAdapter dapo = new SqlDataAdapter(cmd);
            dapo.Fill(dsr8);
            if (dsr8 != null && dsr8.Tables[0].Rows.Count != 0)
            {

                // From here on, dated sections are filtered to the day stored on the OPD row, not
                // the day the PDF is generated. Without an OPD row they fall back to today.
                Currentdtate = dsr8.Tables[0].Rows[0]["dateddd"].ToString();
            }

            // financialYear is never null: Convert.ToString yields either an empty string or null
            // for a null value, and ?? covers the null case. It is bound as @FinancialYear in most
            // section queries.
            string financialYear = Convert.ToString(Global.Activesession) ?? "";








            string strHtmlString = "";

            strHtmlString = "<html xmlns='http://www.w3.org/1999/xhtml'><head id='Head1' runat='server'>    <title>Untitled Page</title>";

            strHtmlString += "<link rel='stylesheet' href='Stylesheets/bootstrap.min.css'></link>";
            // The normal class is 12px plain Arial, used for values. The normal1 class is 15px
            // bold Arial, used for labels and headings.
            strHtmlString += "<style type='text/css'>" +
              " .normal" +
              "   {" +
              " font-variant: normal; " +
              " font-family:Arial;" +
              " font-size: 12px; " +
              "font-weight: normal; " +
              "} " +
              ".normal1" +
              " {" +
              " font-variant: normal;" +
              " font-family:Arial; " +
              " font-size: 15px; " +
              "font-weight: bold;" +
              "                }" +






              "" +
              " </style>";

            strHtmlString += "</head>";

            strHtmlString += "<body> <form id='form1' runat='server'>    <div>        <div class='container-fluid'>";








            strHtmlString += "<div class='bluediv'>";




            // One outer table holds the whole page. Every later block is a row appended inside its
            // thead, which is closed at the very end.
            strHtmlString += "<table style='width:100%; margin-left: 3%'> <thead>";

            strHtmlString += "<tr> <td id='commp'> <table id='print_heading'>";
            // The left header cell holds the logo. The cell beside it is a stack of blank rows
            // that only reserves space.
            strHtmlString += "<tbody> <tr> <td width='25%' id='COmpany1'>";






            string webRootPath = _webHostEnvironment.WebRootPath;
            // WebRootPath gives an absolute disk path, so the img src below is a file path under
            // the web root, not a request URL.
            string path = Path.Combine(webRootPath, "mainimage1", "logoc.png");












            // The logo is drawn at a fixed 120 by 120 px with a 10px top margin, whatever the
            // image file's own size.
            strHtmlString = strHtmlString + "<img src='" + path + "' style='width:120px;height:120px;margin-top:10px;'></img>";


            strHtmlString += "</td>";

            strHtmlString += "<td colspan='2' id='COmpany2'>";
            // The company-name row and the rows after it hold only non-breaking spaces, so this
            // block prints as empty space beside the logo.
            strHtmlString += "<table> <tbody> <tr id='company_name'> <td><font face='Arial' size='5'>&nbsp;</font></td> </tr>";


            strHtmlString += "<tr><td colspan='2'>&nbsp;</td></tr>";
            strHtmlString += "<tr><td> &nbsp; </td></tr>";
            strHtmlString += "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
            strHtmlString += "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
            strHtmlString += "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";

            strHtmlString += " </tbody> </table>";
            // Closes the header block. The empty right-aligned row works as a spacer.
            strHtmlString += "</td></tr> <tr><td colspan='3' style='text-align:right;padding:3px;'></td></tr> </tbody></table></td></tr>";




            // Patient block: four columns of label and value at 16, 40, 18 and 28 percent width.
            // Values from the first lookup are inserted as they are, so an empty lookup prints the
            // labels with blank values.
            strHtmlString = strHtmlString + " <tr><td colspan='3'><table style='width:100%;' border='0'><tbody><tr><td style='text-align:center;padding:6px;' colspan='4' ><span> OPD Prescription</span></td></tr> <tr> <td style='width:16%' class='normal1'>UHID:</td><td style='text-align:left; width:40%'  class='normal'>" + Goudno + "</td> <td style='width:18%'  class='normal1'>Date:</td><td style='text-align:left; width:28%' class='normal'> " + Dated + "</td></tr><tr> <td style='width:16%' class='normal1'>Patient Name:</td><td style='text-align:left; width:40%' class='normal'>" + Patientname + "</td><td style='width:18%' class='normal1'>Contact No:</td><td style='text-align:left; width:28%' class='normal'> " + phno + "</td></tr><tr> <td style='width:16%' class='normal1'>Address:</td><td style='text-align:left; width:40%' class='normal'>" + Address + "</td><td style='width:18%' class='normal1'>Age:</td><td style='text-align:left; width:28%' class='normal'> " + age + "</td></tr>";

            // The ABHA No. cell shows the pancard column, and ABHA Address shows voteridcard. The
            // empty row with a bottom border draws the rule under the patient block.
            strHtmlString = strHtmlString + "<tr> <td style='width:16%' class='normal1'>ABHA No.:</td><td style='text-align:left; width:40%' class='normal'>" + pancard + "</td><td style='width:18%' class='normal1'>ABHA Address:</td><td style='text-align:left; width:28%' class='normal'> " + voteridcard + "</td></tr><tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr> </tbody></table></td></tr>";






            DataSet ds3 = new DataSet();




            try
            {


                // Section list: each row with status '0' names one section. Head is matched
                // against fixed strings below to pick a query, and Status3 is the heading text
                // printed. Ordering by status1 ascending sets the order in which sections appear
                // in the PDF.
                sql = "select HEAD,Status3 from a100opdpriscriptionopddetails where status='0' order by status1 asc";

                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                // No parameters are bound because the section list is the same for every patient.
                cmd = new SqlCommand(sql, conn);
                SqlDataAdapter da2 = new SqlDataAdapter(cmd);
                da2.Fill(ds3);

                if (ds3 != null)
                {
                    int yy = ds3.Tables[0].Rows.Count;
                }
            }
            catch { }




            // m23 marks that the wrapper row for the sections has been opened. m23x marks that the
            // Medication query returned rows. Both must be set for the wrapper to be closed after
            // the loop.
            string m23 = "";
            string m23x = "";

            // Each Head is compared exactly and case-sensitively with the strings below. A head
            // that matches none of them adds nothing, and a head listed twice renders its section
            // twice.
            for (int priscription = 0; priscription < ds3.Tables[0].Rows.Count; priscription++)
            {

                if (m23 == "")
                {


                    // The wrapper row is opened once, before the first section, whatever that
                    // section's head is.
                    strHtmlString = strHtmlString + "<tr> <td colspan='3'> <table style='width:100%;' border='0'><tbody>";
                    m23 = "1";
                }




                string head1 = "";
                try
                {
                    // head1 is the printed heading. If Status3 cannot be read, it stays empty and
                    // the loop carries on.
                    head1 = ds3.Tables[0].Rows[priscription]["Status3"].ToString();
                }
                catch { }

                // Chief Complaints: symptom names recorded for this record on the visit date and
                // financial year, in entry order.
                if (ds3.Tables[0].Rows[priscription]["Head"].ToString() == "Chief Complaints")
                {
                    DataSet ds5 = new DataSet();


                    sql = "select t1.Symptiomname as 'Symptiomname' from tblreceptiondetails t inner join tblsymptionmaster t1 on (t.Symptomsid=t1.id)  where t.Recptid=@recid and t.Stautus=0 and t.date=@date and t.FinancialYear=@FinancialYear order by t.recdetailsid asc";

                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd = new SqlCommand(sql, conn);
                    cmd.Parameters.AddWithValue("@recid", recid);
                    // @date is the visit date string chosen above, so entries recorded on other
                    // days do not appear in this section.
                    cmd.Parameters.AddWithValue("@date", Currentdtate);
                    cmd.Parameters.AddWithValue("@FinancialYear", financialYear);
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    da.Fill(ds5);
                    if (ds5 != null && ds5.Tables[0].Rows.Count != 0)
                    {
                        string Symptiomname = "";
                        // Names accumulate with a ' - ' separator, so rows Fever and Cough give
                        // 'Fever - Cough'. The heading and text rows are written once, on the last
                        // row, and only if the joined text is not empty.
                        for (int i = 0; i < ds5.Tables[0].Rows.Count; i++)
                        {


                            string Symptiomname1 = ds5.Tables[0].Rows[i]["Symptiomname"].ToString();
                            if (i == 0)
                            {
                                Symptiomname = Symptiomname + Symptiomname1;
                            }
                            else
                            {
                                Symptiomname = Symptiomname + " - " + Symptiomname1;
                            }
                            if (i == ds5.Tables[0].Rows.Count - 1)
                            {
                                if (Symptiomname != "")
                                {




                                    strHtmlString = strHtmlString + " <tr><td colspan='4'  class='normal1'>" + head1 + "</td></tr>";
                                    strHtmlString = strHtmlString + " <tr><td colspan='4' class='normal'>" + Symptiomname + "</td></tr> ";





                                }
                            }
                        }

                    }






                }
                // Past History follows the same join-and-print pattern, reading
                // tblSignificantHistory entries. Here the status filter is on the master row
                // (t2.status), not the detail row.
                if (ds3.Tables[0].Rows[priscription]["Head"].ToString() == "Past History")
                {


                    DataSet ds5 = new DataSet();


                    sql = "select t2.dignosis as 'Symptiomname' from tblSignificantHistoryprocessdetailsd t join tblSignificantHistory t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@recid and t2.status='0'  and t.date=@date and t.FinancialYear=@FinancialYear order by t.recprovisionalsid asc";

                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd = new SqlCommand(sql, conn);
                    cmd.Parameters.AddWithValue("@recid", recid);
                    cmd.Parameters.AddWithValue("@date", Currentdtate);
                    cmd.Parameters.AddWithValue("@FinancialYear", financialYear);
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    da.Fill(ds5);
                    if (ds5 != null && ds5.Tables[0].Rows.Count != 0)
                    {
                        string Symptiomname = "";
                        for (int i = 0; i < ds5.Tables[0].Rows.Count; i++)
                        {


                            string Symptiomname1 = ds5.Tables[0].Rows[i]["Symptiomname"].ToString();
                            if (i == 0)
                            {
                                Symptiomname = Symptiomname + Symptiomname1;
                            }
                            else
                            {
                                Symptiomname = Symptiomname + " - " + Symptiomname1;
                            }
                            if (i == ds5.Tables[0].Rows.Count - 1)
                            {
                                if (Symptiomname != "")
                                {




                                    strHtmlString = strHtmlString + " <tr><td colspan='4' class='normal1'>" + head1 + "</td></tr>";
                                    strHtmlString = strHtmlString + " <tr><td colspan='4' class='normal'>" + Symptiomname + "</td></tr> ";





                                }
                            }
                        }

                    }



                }

                // Allergies History follows the same pattern, reading entries from
                // tblHospitalizationprocessdetailsd joined to tblHospitalization.
                if (ds3.Tables[0].Rows[priscription]["Head"].ToString() == "Allergies History")
                {
                    DataSet ds5 = new DataSet();


                    sql = "select t2.dignosis as 'Symptiomname' from tblHospitalizationprocessdetailsd t join tblHospitalization t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@recid  and t.Stautus=0 and t.date=@date and t.FinancialYear=@FinancialYear order by t.recprovisionalsid asc";

                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd = new SqlCommand(sql, conn);
                    cmd.Parameters.AddWithValue("@recid", recid);
                    cmd.Parameters.AddWithValue("@date", Currentdtate);
                    cmd.Parameters.AddWithValue("@FinancialYear", financialYear);
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    da.Fill(ds5);
                    if (ds5 != null && ds5.Tables[0].Rows.Count != 0)
                    {
                        string Symptiomname = "";
                        for (int i = 0; i < ds5.Tables[0].Rows.Count; i++)
                        {


                            string Symptiomname1 = ds5.Tables[0].Rows[i]["Symptiomname"].ToString();
                            if (i == 0)
                            {
                                Symptiomname = Symptiomname + Symptiomname1;
                            }
                            else
                            {
                                Symptiomname = Symptiomname + " - " + Symptiomname1;
                            }
                            if (i == ds5.Tables[0].Rows.Count - 1)
                            {
                                if (Symptiomname != "")
                                {




                                    strHtmlString = strHtmlString + " <tr><td colspan='4' class='normal1'>" + head1 + "</td></tr>";
                                    strHtmlString = strHtmlString + " <tr><td colspan='4' class='normal'>" + Symptiomname + "</td></tr> ";





                                }
                            }
                        }

                    }



                }



                // Diagnosis: distinct diagnosis names, each printed on its own row instead of
                // being joined. The query has no ORDER BY, so it does not fix the printed order.
                if (ds3.Tables[0].Rows[priscription]["Head"].ToString() == "Diagnosis")
                {
                    DataSet ds5 = new DataSet();


                    sql = "select distinct t1.dignosis from tblreceptionprovisiondiagnosisdetails t inner join tbldiagnosisprovisional t1 on (t.provisionaldiagnosisid=t1.id) where t.Recptid=@recid and t.Stautus=0 and t.date=@date and t.FinancialYear=@FinancialYear";
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd = new SqlCommand(sql, conn);
                    cmd.Parameters.AddWithValue("@recid", recid);
                    cmd.Parameters.AddWithValue("@date", Currentdtate);
                    cmd.Parameters.AddWithValue("@FinancialYear", financialYear);
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    da.Fill(ds5);
                    if (ds5 != null && ds5.Tables[0].Rows.Count != 0)
                    {

                        for (int i = 0; i < ds5.Tables[0].Rows.Count; i++)
                        {



                            string Symptiomname1 = ds5.Tables[0].Rows[i]["dignosis"].ToString();

                            // The heading is written together with row 0, and only when row 0 has
                            // text. If row 0 is empty, the later rows print without any heading.
                            if (Symptiomname1 != "")
                            {
                                if (i == 0)
                                {





                                    strHtmlString = strHtmlString + " <tr><td colspan='4' class='normal1'>" + head1 + "</td></tr>";
                                    strHtmlString = strHtmlString + " <tr><td colspan='4' class='normal'>" + Symptiomname1 + "</td></tr> ";


                                }
                                else
                                {



                                    strHtmlString = strHtmlString + " <tr><td colspan='4' class='normal'>" + Symptiomname1 + "</td></tr> ";




                                }
                            }



                        }

                    }



                }



                // Vitals: SQL pre-joins each checkup name and its result as Name-Result, so Pulse
                // and 72 give Pulse-72. Result is selected only as an empty literal.
                if (ds3.Tables[0].Rows[priscription]["Head"].ToString() == "Vitals")
                {
                    DataSet ds5 = new DataSet();


                    sql = "select distinct concat(t1.Name,'-',t.Result) as 'Name','' as 'Result' from tblreceptioncheckupdetails t inner join tblcheckup t1 on (t.Checkupid=t1.Id) where t.Recptid=@recid and t.Stautus=0 and t.Date=@date and t.FinancialYear=@FinancialYear";
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd = new SqlCommand(sql, conn);
                    cmd.Parameters.AddWithValue("@recid", recid);
                    cmd.Parameters.AddWithValue("@date", Currentdtate);
                    cmd.Parameters.AddWithValue("@FinancialYear", financialYear);
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    da.Fill(ds5);

                    if (ds5 != null && ds5.Tables[0].Rows.Count != 0)
                    {
                        string Symptiomname = "";

                        for (int i = 0; i < ds5.Tables[0].Rows.Count; i++)
                        {

                            string Symptiomname1 = ds5.Tables[0].Rows[i]["Name"].ToString();
                            string Result = ds5.Tables[0].Rows[i]["Result"].ToString();
                            if (i == 0)
                            {
                                Symptiomname = Symptiomname + Symptiomname1;
                            }
                            else
                            {
                                Symptiomname = Symptiomname + " - " + Symptiomname1;
                            }
                            if (i == ds5.Tables[0].Rows.Count - 1)
                            {
                                // The print test here is on the last row's own text, not the
                                // joined string. A blank last row therefore suppresses the whole
                                // section even when earlier rows had values.
                                if (Symptiomname1 != "")
                                {




                                    strHtmlString = strHtmlString + " <tr><td colspan='4' class='normal1'>" + head1 + "</td></tr>";
                                    strHtmlString = strHtmlString + " <tr><td colspan='4' class='normal'>" + Symptiomname + "</td></tr> ";





                                }
                            }
                        }

                    }






                }
                // Examination: doctor findings matched on Patientid, in entry order, with the same
                // last-row print test as Vitals.
                if (ds3.Tables[0].Rows[priscription]["Head"].ToString() == "Examination")
                {
                    DataSet ds5 = new DataSet();


                    sql = "select t1.Doctorfind as 'Doctorfind' from tblopddoctorfindingdetails t inner join tbldoctorfind t1 on (t.doctorfindid=t1.id)  where t.Patientid=@recid and t.status=0 and t.date=@date and t.FinancialYear=@FinancialYear  order by t.id asc";

                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd = new SqlCommand(sql, conn);
                    cmd.Parameters.AddWithValue("@recid", recid);
                    cmd.Parameters.AddWithValue("@date", Currentdtate);
                    cmd.Parameters.AddWithValue("@FinancialYear", financialYear);
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    da.Fill(ds5);
                    if (ds5 != null && ds5.Tables[0].Rows.Count != 0)
                    {
                        string Symptiomname = "";
                        for (int i = 0; i < ds5.Tables[0].Rows.Count; i++)
                        {


                            string Symptiomname1 = ds5.Tables[0].Rows[i]["Doctorfind"].ToString();
                            if (i == 0)
                            {
                                Symptiomname = Symptiomname + Symptiomname1;
                            }
                            else
                            {
                                Symptiomname = Symptiomname + " - " + Symptiomname1;
                            }
                            if (i == ds5.Tables[0].Rows.Count - 1)
                            {
                                if (Symptiomname1 != "")
                                {




                                    strHtmlString = strHtmlString + " <tr><td colspan='4' class='normal1'>" + head1 + "</td></tr>";
                                    strHtmlString = strHtmlString + " <tr><td colspan='4' class='normal'>" + Symptiomname + "</td></tr> ";





                                }
                            }
                        }

                    }
                }
                // Final Advice: distinct advice names for this patient on the visit date. Unlike
                // most sections, this query has no financial-year filter.
                if (ds3.Tables[0].Rows[priscription]["Head"].ToString() == "Final Advice")
                {
                    DataSet ds5 = new DataSet();


                    sql = "select distinct t1.operationname as'advicename' from aatbladviceforpatient t inner join tbloperationname t1 on(t.advicename=t1.id) where t.patientid=@recid and t.Date1=@date ";

                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd = new SqlCommand(sql, conn);
                    cmd.Parameters.AddWithValue("@recid", recid);
                    cmd.Parameters.AddWithValue("@date", Currentdtate);
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    da.Fill(ds5);
                    if (ds5 != null && ds5.Tables[0].Rows.Count != 0)
                    {

                        for (int i = 0; i < ds5.Tables[0].Rows.Count; i++)
                        {



                            string Symptiomname1 = ds5.Tables[0].Rows[i]["advicename"].ToString();

                            if (Symptiomname1 != "")
                            {
                                if (i == 0)
                                {




                                    // Row 0 carries the heading and uses the normal class.
                                    strHtmlString = strHtmlString + " <tr><td colspan='4' class='normal1'>" + head1 + "</td></tr>";
                                    strHtmlString = strHtmlString + " <tr><td colspan='4' class='normal'>" + Symptiomname1 + "</td></tr> ";





                                }
                                else
                                {




                                    // Rows after the first use a Times New Roman font tag and span
                                    // three columns, instead of the normal class used for row 0.
                                    strHtmlString = strHtmlString + " <tr><td colspan='3'><font face='Times New Roman' size='10'>" + Symptiomname1 + "</font></td></tr> ";

                                }
                            }



                        }

                    }





                }
                // Medication builds the Rx table. Its query has no date filter, so it lists every
                // medicine recorded for this record in the financial year, in entry order.
                if (ds3.Tables[0].Rows[priscription]["Head"].ToString() == "Medication")
                {
                    DataSet ds5 = new DataSet();






                    // mm builds a schedule. When Dosage is 'None', mm is the raw Morning value.
                    // Otherwise it is '(Dosage) ' followed by M-, A-, E- and N- parts taken from
                    // tbldosage columns. Each part is dropped when its slot flag is '0', and each
                    // kept part ends in ', '. Feature_name is blanked for 'None' dosages, and
                    // field3 passes through as No of Days. The inner joins drop medicines that
                    // have no matching feature or dosage row.
                    sql = "select t1.id, t1.Medicinename as 'Medicinename',t3.Dosage as 'Nooftimes',(case when t3.Dosage='None' then t.Morning else (Concat('(',t3.Dosage,') ',(case when t.Morning ='0' then '' else concat('M','-',t3.noofdosage,', ')end ),(case when t.Afternoon ='0' then '' else concat('A','-',t3.Status1,', ')end ),(case when t.Evening ='0' then '' else concat('E','-',t3.Status2,', ')end ),(case when t.Night ='0' then '' else concat('N','-',t3.Status3,', ')end )) )end )as 'mm',(case when t3.Dosage='None' then '' else t2.Feature_name end) as 'Feature_name',(case when t.field3='Regular' then'Regular' else t.field3 end) as 'No of Days',t2.Status5,t.Status3,t.Status7,t.Status6 from tblreceptionmedicineopddetails t inner join medicinemaster t1 on (t.medicineid=t1.id) inner join medicinefeature_master t2 on (t.wayofuse=t2.Feature_Id) inner join tbldosage t3  on(t.Disageid=t3.Id ) where t.Recptid=@recid and t.FinancialYear=@FinancialYear order by t.recmedicineopdsid asc";

                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd = new SqlCommand(sql, conn);
                    cmd.Parameters.AddWithValue("@recid", recid);
                    cmd.Parameters.AddWithValue("@FinancialYear", financialYear);
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    da.Fill(ds5);
                    if (ds5 != null && ds5.Tables[0].Rows.Count != 0)
                    {



                        // Set as soon as any medicine row exists, even if every name turns out
                        // empty.
                        m23x = "1";



                        // tpss13 numbers the printed medicines 1), 2) and so on. It advances only
                        // for rows that have a name, so skipped rows leave no gaps in the
                        // numbering.
                        int tpss13 = 0;
                        for (int i = 0; i < ds5.Tables[0].Rows.Count; i++)
                        {

                            string medname = "";




                            medname = ds5.Tables[0].Rows[i]["Medicinename"].ToString();





                            string TabletsQuantity = "";
                            string TK = "Dosage";
                            // The Dosage column prints Nooftimes, which is the tbldosage name, not
                            // the composed mm text.
                            TabletsQuantity = ds5.Tables[0].Rows[i]["Nooftimes"].ToString();





                            string dtiming = "";
                            string dualtiming = "Duration";
                            // Duration prints field3 as it was stored, for example Regular or a
                            // day count.
                            dtiming = ds5.Tables[0].Rows[i]["No of Days"].ToString();
                            string daccesttiming = "";

                            daccesttiming = ds5.Tables[0].Rows[i]["Status3"].ToString();







                            string Route = "";
                            string wayoffeed = "Way of Use";
                            // Route is the way-of-use name, and it is blank when the dosage is
                            // 'None'.
                            Route = ds5.Tables[0].Rows[i]["Feature_name"].ToString().Replace("'", "''");





                            string st5 = "";
                            try
                            { st5 = ds5.Tables[0].Rows[i]["Status5"].ToString(); } catch { }


                            string rid22 = "1";
                            try { rid22 = ds5.Tables[0].Rows[i]["Status6"].ToString(); if (rid22 == "") { rid22 = "1"; } } catch { }


                            // A row without a medicine name prints nothing and does not advance
                            // the numbering.
                            if (medname != "")
                            {




                                try
                                {









                                    // The Rx title, rule and column header are written only with
                                    // row 0, so they appear only if the first medicine row has a
                                    // name. The columns are Medicine 60%, Dosage 5%, Way of Use
                                    // 20% and Duration 10%.
                                    if (i == 0)
                                    {
                                        tpss13++;
                                        strHtmlString += "<tr>";


                                        strHtmlString += "<td colspan='5'><table style='width:100%; ' border='0' ><tbody><tr><td style='width:50%' colspan='4' class='normal1'>Rx</td></tr>";
                                        strHtmlString += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";

                                        strHtmlString = strHtmlString + "<tr><td style='width:60%' class='normal1' colspan='2'>Medicine</td><td style='width:5%' class='normal1'>" + TK + "</td><td style='width:20%' class='normal1'>" + wayoffeed + "</td><td style='width:10%' class='normal1'>" + dualtiming + "</td></tr>";

                                        strHtmlString += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";

                                        strHtmlString = strHtmlString + "<tr><td style='width:60%' class='normal' colspan='2'>" + tpss13.ToString() + ") " + medname + "</td><td style='width:5%' class='normal'>" + TabletsQuantity + "</td><td style='width:20%' class='normal'>" + Route + "</td><td style='width:10%' class='normal'>" + dtiming + "</td></tr>";





                                    }
                                    else
                                    {
                                        tpss13++;
                                        // Each later medicine adds one row with the same column
                                        // widths as the header row.
                                        strHtmlString = strHtmlString + "<tr><td style='width:60%' class='normal' colspan='2'>" + tpss13.ToString() + ") " + medname + "</td><td style='width:5%' class='normal'>" + TabletsQuantity + "</td><td style='width:20%' class='normal'>" + Route + "</td><td  style='width:10%' class='normal'>" + dtiming + "</td></tr>";






                                    }

                                }
                                catch { }




                            }







                        }



                    }


                    // Closes the Rx inner table, which opens with row 0, whenever the query
                    // returned any rows.
                    if (ds5 != null && ds5.Tables[0].Rows.Count > 0)
                    {
                        strHtmlString += " </tbody></table> </td></tr>";
                    }

                    // A rule line follows the Medication section whenever that head is present,
                    // even when there are no medicines.
                    strHtmlString += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";



                }


                if (ds3.Tables[0].Rows[priscription]["Head"].ToString() == "Investigation")
                {
                    // The Investigation heading is written before any query, so it prints even
                    // when there are no tests or radiology. Lab tests and radiology each then add
                    // at most one joined row.
                    strHtmlString = strHtmlString + " <tr><td colspan='3'><font face='Times New Roman' size='10'><b>" + head1 + "</b></font></td></tr>";

                    DataSet ds5 = new DataSet();


                    // Each test prints as Status6-Test_name, and the tests are joined across rows
                    // with ' - '. DISTINCT drops repeated test lines.
                    sql = "select distinct concat(t3.Status6,'-',t3.Test_name)  as 'FeatureName',t4.Groupname from tblreceptiontestopddetails t inner join test_master t3 on (t.testid=t3.Test_Id) inner join tblgroup t4 on(t3.groupid=t4.Id) where t.Recptid=@recid and t.Stautus=0 and t.Date=@date and t.FinancialYear=@FinancialYear";


                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd = new SqlCommand(sql, conn);
                    cmd.Parameters.AddWithValue("@recid", recid);
                    cmd.Parameters.AddWithValue("@date", Currentdtate);
                    cmd.Parameters.AddWithValue("@FinancialYear", financialYear);
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    da.Fill(ds5);
                    if (ds5 != null && ds5.Tables[0].Rows.Count != 0)
                    {
                        string Symptiomname = "";
                        for (int i = 0; i < ds5.Tables[0].Rows.Count; i++)
                        {


                            string Symptiomname1 = ds5.Tables[0].Rows[i]["FeatureName"].ToString();
                            string Groupname = ds5.Tables[0].Rows[i]["Groupname"].ToString();
                            if (i == 0)
                            {
                                Symptiomname = Symptiomname + Symptiomname1;
                            }
                            else
                            {
                                Symptiomname = Symptiomname + " - " + Symptiomname1;
                            }
                            if (i == ds5.Tables[0].Rows.Count - 1)
                            {
                                if (Symptiomname != "")
                                {
                                    if (i == 0)
                                    {




                                        strHtmlString = strHtmlString + " <tr><td colspan='4' class='normal'>" + Symptiomname + "</td></tr> ";





                                    }
                                    else
                                    {




                                        strHtmlString = strHtmlString + " <tr><td colspan='4' class='normal'>" + Symptiomname + "</td></tr> ";




                                    }
                                }
                            }
                        }

                    }

                    DataSet ds7 = new DataSet();


                    // Radiology names for this patient on the visit date, printed as a second
                    // joined row under the same heading.
                    sql = "select distinct (t1.Radiology)  as 'Radiology' from tblopdrediologytable t inner join tblradiologymaster t1 on (t.RadilogyMasterid=t1.Id) inner join tblradiologytypemaster t2 on(t1.Status1=t2.id )  where t.Patientid=@recid and t.Date=@date and t.FinancialYear=@FinancialYear";


                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd = new SqlCommand(sql, conn);
                    cmd.Parameters.AddWithValue("@recid", recid);
                    cmd.Parameters.AddWithValue("@date", Currentdtate);
                    cmd.Parameters.AddWithValue("@FinancialYear", financialYear);
                    SqlDataAdapter da2 = new SqlDataAdapter(cmd);
                    da2.Fill(ds7);
                    if (ds7 != null && ds7.Tables[0].Rows.Count != 0)
                    {
                        string Symptiomname = "";
                        for (int i = 0; i < ds7.Tables[0].Rows.Count; i++)
                        {


                            string Symptiomname1 = ds7.Tables[0].Rows[i]["Radiology"].ToString();

                            if (i == 0)
                            {
                                Symptiomname = Symptiomname + Symptiomname1;
                            }
                            else
                            {
                                Symptiomname = Symptiomname + " - " + Symptiomname1;
                            }
                            if (i == ds7.Tables[0].Rows.Count - 1)
                            {
                                if (Symptiomname != "")
                                {
                                    if (i == 0)
                                    {




                                        strHtmlString = strHtmlString + " <tr><td colspan='4' class='normal'>" + Symptiomname + "</td></tr> ";





                                    }
                                    else
                                    {




                                        strHtmlString = strHtmlString + " <tr><td colspan='4' class='normal'>" + Symptiomname + "</td></tr> ";




                                    }
                                }
                            }



                        }

                    }



                }

                // Preventive Strategies: distinct entries from tblopddoctorfindingdetailsfood
                // joined to medicinelimit_master. They are filtered by patient and date but not
                // financial year, and printed as one joined row.
                if (ds3.Tables[0].Rows[priscription]["Head"].ToString() == "Preventive Strategies")
                {


                    DataSet ds5 = new DataSet();


                    sql = "select distinct (t1.Doctorfind) as 'Doctorfind',t1.Font from tblopddoctorfindingdetailsfood t inner join medicinelimit_master t1 on (t.doctorfindid=t1.id) where t.Patientid=@recid and t.date=@date";

                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd = new SqlCommand(sql, conn);
                    cmd.Parameters.AddWithValue("@recid", recid);
                    cmd.Parameters.AddWithValue("@date", Currentdtate);
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    da.Fill(ds5);
                    if (ds5 != null && ds5.Tables[0].Rows.Count != 0)
                    {
                        string Symptiomname = "";
                        for (int i = 0; i < ds5.Tables[0].Rows.Count; i++)
                        {




                            string Symptiomname1 = ds5.Tables[0].Rows[i]["Doctorfind"].ToString().Replace("'", "''");
                            string st2 = "";
                            try
                            { st2 = ds5.Tables[0].Rows[i]["Font"].ToString(); } catch { }
                            if (i == 0)
                            {
                                Symptiomname = Symptiomname + Symptiomname1;
                            }
                            else
                            {
                                Symptiomname = Symptiomname + " - " + Symptiomname1;
                            }
                            if (i == ds5.Tables[0].Rows.Count - 1)
                            {
                                if (Symptiomname != "")
                                {




                                    strHtmlString = strHtmlString + " <tr><td colspan='4' class='normal1'>" + head1 + "</td></tr>";
                                    strHtmlString = strHtmlString + " <tr><td colspan='4' class='normal'>" + Symptiomname + "</td></tr> ";





                                }
                            }
                        }

                    }
                }

                if (ds3.Tables[0].Rows[priscription]["Head"].ToString() == "Vaccination")
                {


                    DataSet ds5 = new DataSet();


                    // Vaccination: only rows whose Status2 is '1'. Each shows the vaccine name,
                    // then ' - ', then the Status7 date in d-M-yyyy form.
                    sql = "select distinct concat( t1.vaccination,' - ',Format(t.Status7,'d-M-yyyy')) as 'Doctorfind','' as 'Font',t.Status2 from tblopddoctorfindingdetailsfoodvaccination t inner join tblvaccinationmaster t1 on (t.doctorfindid=t1.Id)  where t.Patientid=@recid and t.date=@date and t.Status2='1'";

                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd = new SqlCommand(sql, conn);
                    cmd.Parameters.AddWithValue("@recid", recid);
                    cmd.Parameters.AddWithValue("@date", Currentdtate);
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    da.Fill(ds5);
                    if (ds5 != null && ds5.Tables[0].Rows.Count != 0)
                    {
                        string Symptiomname = "";
                        for (int i = 0; i < ds5.Tables[0].Rows.Count; i++)
                        {
                            // A failure on one row is caught and the loop continues. If that
                            // failure happens on the last row, the section is not printed at all,
                            // because printing happens there.
                            try
                            {



                                string Symptiomname1 = ds5.Tables[0].Rows[i]["Doctorfind"].ToString();
                                string st2 = "";
                                try
                                { st2 = ds5.Tables[0].Rows[i]["Font"].ToString(); } catch { }
                                string Status7 = "";
                                try
                                { Status7 = ds5.Tables[0].Rows[i]["Status7"].ToString(); } catch { }
                                string Status2 = "0";
                                try
                                { Status2 = ds5.Tables[0].Rows[i]["Status2"].ToString(); if (Status2 == "") { Status2 = "0"; } } catch { }

                                if (i == 0)
                                {
                                    Symptiomname = Symptiomname + Symptiomname1;
                                }
                                else
                                {
                                    Symptiomname = Symptiomname + " - " + Symptiomname1;
                                }
                                if (i == ds5.Tables[0].Rows.Count - 1)
                                {
                                    if (Symptiomname != "")
                                    {




                                        strHtmlString = strHtmlString + " <tr><td colspan='4'  class='normal1'>" + head1 + "</td></tr>";
                                        strHtmlString = strHtmlString + " <tr><td colspan='4' class='normal'>" + Symptiomname + "</td></tr> ";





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

                DataSet ds5 = new DataSet();


                // Next appointment: the date as d-M-yyyy, then ' - ', then the weekday name from
                // the dddd format. Only the first row is printed, and any failure just leaves the
                // line out.
                sql = "select concat(Format(date1,'d-M-yyyy'),' - ',Format(date1,'dddd')) as 'DAtes', Format(date1,'yyyy-M-d') as 'Dates1' from zzzzzzzzzsendopdsms where patientid=@recid";

                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@recid", recid);
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                da.Fill(ds5);
                if (ds5 != null && ds5.Tables[0].Rows.Count != 0)
                {

                    string DAtes = "Next Appointment Date : " + ds5.Tables[0].Rows[0]["DAtes"].ToString();


                    strHtmlString = strHtmlString + " <tr><td colspan='3' class='normal1'>" + DAtes + "</td></tr>";
                }
            }
            catch { }
            try
            {
                if (dsr8 != null && dsr8.Tables[0].Rows.Count != 0)
                {
                    // The referral line appears only when the OPD row's Patientname is not Self,
                    // SELF, '.' or empty. Other spellings, such as 'self', still print.
                    if (dsr8.Tables[0].Rows[0]["Patientname"].ToString() != "Self" && dsr8.Tables[0].Rows[0]["Patientname"].ToString() != "." && dsr8.Tables[0].Rows[0]["Patientname"].ToString() != "" && dsr8.Tables[0].Rows[0]["Patientname"].ToString() != "SELF")
                    {
                        string DAtes = "Refer To    " + dsr8.Tables[0].Rows[0]["Patientname"].ToString();
                        strHtmlString = strHtmlString + " <tr><td colspan='3' class='normal1'>" + DAtes + "</td></tr>";
                    }
                }
            }
            catch { }
            // Closes the wrapper row opened before the first section, but only when Medication
            // also returned rows.
            if (m23 == "1" && m23x == "1")
            {
                strHtmlString += "</tbody></table></td></tr>";
            }


            // Signature block: doctor name, qualification and registration number, right-aligned
            // in an 80% cell. They are blank when the doctor lookup found nothing.
            strHtmlString += "  <tr> <td colspan='3'><table style='width:100%;' border='0'><tbody> ";
            strHtmlString += "<tr> <td style='text-align:right; ' colspan='3'><b>&nbsp;</b></td></tr>";
            strHtmlString = strHtmlString + "<tr> <td style='text-align:right; width:80%'  class='normal1'>" + doctorname + "</td><td width:10%>&nbsp;</td><td width:10%></td></tr><tr> <td style='text-align:right; width:80%' class='normal'>" + Eduquali + "</td><td width:10%>&nbsp;</td><td width:10%>&nbsp;</td></tr><tr> <td style='text-align:right; width:80%' class='normal'>" + Registrationno + "</td><td width:10%>&nbsp;</td><td width:10%>&nbsp;</td></tr> </tbody> </table></td></tr>";

            // Closes the outer thead and table and then the page. Everything above was appended
            // inside this one outer table.
            strHtmlString += " </thead></table>  </div></div>    </div>    </form></body></html>";










            // Converts the finished HTML into a PDF. The result exposes both the raw Bytes and a
            // Base64 string of the same document.
            var result2 = HtmltoPDF.ValnelorPDF.GeneratePdf(strHtmlString, "OPDPriscription.pdf", null);

            // The Base64 copy goes into pdfbyteforsavetimepdf, while the response below uses the
            // raw bytes.
            pdfbyteforsavetimepdf = result2.Base64;



            // Passing a download name makes ASP.NET Core send the PDF as an attachment named
            // OPDPriscription.pdf instead of showing it inline.
            return File(result2.Bytes, "application/pdf", "OPDPriscription.pdf");




        }

    }
}
