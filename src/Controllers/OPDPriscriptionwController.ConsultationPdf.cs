/*
 * Builds an OPD prescription as one HTML string for a single reception-detail id, converts it to a
 * PDF and returns it as a download. The request value is bound as @rid in every query that filters
 * by patient. The patient header, the doctor's signature fields and the visit date are read first.
 * A configured list of section headings then decides which clinical queries run and in what order
 * their rows are added. One SqlConnection is opened on first use and shared by every later query,
 * and most lookups sit in empty catch blocks, so a failed lookup usually leaves its text blank
 * instead of stopping the document.
 */
using System.Data;
using HtmltoPDF;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
    public partial class OPDPriscriptionwController : Controller
    {
        /// <summary>
        /// data1 carries the reception-detail id and must not be null, because ToString on it
        /// throws before any query runs. The result is a FileContentResult holding the generated
        /// PDF. As a side effect, the Base64 form of the PDF is stored in
        /// OPDconsultpdfbyteforsavetimepdf.
        /// </summary>
        public IActionResult OPDconsultantsavetime(string data1)
        {
            string Recptdetailsid = data1.ToString();
            string Query = "";
            // The connection string comes from the "DatabaseConnection" entry. The using
            // declaration disposes the connection when the method returns, whether it ends
            // normally or by an exception.
            string DatabaseConnection = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection _con = new SqlConnection(DatabaseConnection);
            SqlCommand _cmd = new SqlCommand();
            // These header fields start empty and stay empty when the patient lookup finds no row
            // or throws. The PDF then shows blank cells rather than failing.
            string goudno = "", pat_name = "", datedy = "", Phoneno = "", patientage = "", address = "";
            string pancard = "", voteridcard = "";
            DataSet dscc = new DataSet();
            try
            {
                // Joins the reception-detail row to its parent reception row through repid.
                // Currentdate is formatted as dd-MM-yyyy for display, and age and sex are joined
                // as "age/sex", so 34 and M become "34/M".
                Query = "select t1.voteridcard,t1.pancard,t.goudno,FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',t1.Patientname,t1.phno,t1.address,CONCAT(t1.patinetage,'/',t1.sex) as 'age' from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@rid";
                // A State of 0 is ConnectionState.Closed. Only the first check that is reached
                // actually opens the connection. SqlDataAdapter.Fill leaves an already open
                // connection open, so every later check finds it open.
                if (_con.State == 0)
                {
                    _con.Open();
                }
                // Each query gets a fresh SqlCommand with its own parameter list. The id is passed
                // as a parameter rather than spliced into the SQL text, and AddWithValue sends it
                // as a string.
                _cmd = new SqlCommand(Query, _con);
                _cmd.Parameters.AddWithValue("@rid", Recptdetailsid);
                SqlDataAdapter _sda15 = new SqlDataAdapter(_cmd);
                _sda15.Fill(dscc);
                // Only the first row is read, and any further matches for the same id are ignored.
                // A successful Fill creates Tables[0] even when no rows match, so the row-count
                // test is what guards the Rows[0] indexer.
                if (dscc != null && dscc.Tables[0].Rows.Count != 0)
                {
                    pancard = dscc.Tables[0].Rows[0]["pancard"].ToString();
                    voteridcard = dscc.Tables[0].Rows[0]["voteridcard"].ToString();
                    goudno = dscc.Tables[0].Rows[0]["goudno"].ToString();
                    pat_name = dscc.Tables[0].Rows[0]["Patientname"].ToString();
                    datedy = dscc.Tables[0].Rows[0]["dated"].ToString();
                    Phoneno = dscc.Tables[0].Rows[0]["phno"].ToString();
                    patientage = dscc.Tables[0].Rows[0]["age"].ToString();
                    address = dscc.Tables[0].Rows[0]["address"].ToString();
                }
            }
            catch
            {
            }
            // Sets the default visit date: today, with the time removed by a round trip through
            // the current-culture short date, rendered as yyyy-MM-dd to match the @date parameters
            // below. The OPD record's date replaces it when such a record exists.
            string llggdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            // This financial-year value is bound as @session in most section queries.
            // Convert.ToString of a null object returns an empty string, so a missing session
            // matches only rows whose FinancialYear is empty.
            string activesession = Convert.ToString(Global.Activesession) ?? "";
            string Username = "";
            string Uesereducation = "";
            string Userregn = "";
            DataSet dsc = new DataSet();
            try
            {
                // Finds the treating doctor by joining the treatment details to tblteacherreg on
                // doctorid = RegNO. The first row's name, qualification and registration number
                // fill the signature block printed near the end of the page.
                Query = "select t1.Name,t1.Eduquali,t1.Registrationno from tblreceptiontreatmentdetails t inner join tblteacherreg t1 on (t.doctorid=t1.RegNO) where t.Recptid=@rid";
                if (_con.State == 0)
                {
                    _con.Open();
                }
                _cmd = new SqlCommand(Query, _con);
                _cmd.Parameters.AddWithValue("@rid", Recptdetailsid);
                SqlDataAdapter _sda = new SqlDataAdapter(_cmd);
                _sda.Fill(dsc);
                if (dsc != null && dsc.Tables[0].Rows.Count != 0)
                {
                    Username = dsc.Tables[0].Rows[0]["Name"].ToString();
                    Uesereducation = dsc.Tables[0].Rows[0]["Eduquali"].ToString();
                    Userregn = dsc.Tables[0].Rows[0]["Registrationno"].ToString();
                }
            }
            catch
            {
            }
            DataSet ds1 = new DataSet();
            // Unlike the lookups above, this query has no try/catch, so a database error here
            // propagates out of the action. Its first row supplies two things: the visit date used
            // by every date-filtered section and the referral name checked after the loop.
            Query = "select Patientname,Status1,Format(Currenttime,'yyyy-MM-dd') as 'dateddd' from tblopdtable where Patientid=@rid";
            if (_con.State == 0)
            {
                _con.Open();
            }
            _cmd = new SqlCommand(Query, _con);
            _cmd.Parameters.AddWithValue("@rid", Recptdetailsid);
            SqlDataAdapter _sda220 = new SqlDataAdapter(_cmd);
            _sda220.Fill(ds1);
            if (ds1 != null && ds1.Tables[0].Rows.Count != 0)
            {
                // When the OPD record exists, its Currenttime day replaces today's date in
                // yyyy-MM-dd form. Reprinting on a later day therefore still selects the rows
                // saved for the original visit day.
                llggdate = ds1.Tables[0].Rows[0]["dateddd"].ToString();
            }
            string strprint = "<html xmlns='http://www.w3.org/1999/xhtml'><head id='Head1' runat='server'>    <title>Untitled Page</title>";
            strprint += "<link rel='stylesheet' href='Stylesheets/bootstrap.min.css'></link>";
            // Throughout the page, the normal class is used for values and normal1 for bold labels
            // and section headings.
            strprint += "<style type='text/css'> .normal   { font-variant: normal;  font-family:Arial; font-size: 12px; font-weight: normal; } .normal1 { font-variant: normal; font-family:Arial;  font-size: 15px; font-weight: bold;                } </style>";

            strprint += "</head>";

            strprint += "<body> <form id='form1' runat='server'>    <div>        <div class='container-fluid'>";
            strprint += "<div class='bluediv'>";
            // The outer table opened here, with its thead, is only closed by the final append. The
            // header, every section, the signature block and the barcode all land inside it.
            strprint += "<table style='width:100%; margin-left: 3%'> <thead>";
            strprint += "<tr> <td id='commp'> <table id='print_heading'>";
            strprint += "<tbody> <tr> <td width='25%' id='COmpany1'>";


            string extension = _webHostEnvironment.WebRootPath;
            // The logo is given to the HTML as an absolute file-system path under the web root
            // rather than a URL. The PDF converter therefore has to read it from that folder on
            // disk.
            string imgPath = System.IO.Path.Combine(extension, "mainimage1", "logoc.png");
            strprint = strprint + "<img src='" + imgPath + "' style='width:120px;height:120px;margin-top:10px;'></img>";

            strprint += "</td>";
            strprint += "<td colspan='2' id='COmpany2'>";
            strprint += "<table> <tbody> <tr id='company_name'> <td><font face='Arial' size='5'>&nbsp;</font></td> </tr>";
            strprint += "<tr><td colspan='2'>&nbsp;</td></tr>";
            strprint += "<tr><td> &nbsp; </td></tr>";
            strprint += "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
            strprint += "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
            strprint += "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
            strprint += " </tbody> </table>";
            strprint += "</td></tr> <tr><td colspan='3' style='text-align:right;padding:3px;'></td></tr> </tbody></table></td></tr>";
            // Patient header: a four-column grid of bold labels and plain values. UHID comes from
            // goudno and Date from the formatted Currentdate; name, contact number, address and
            // "age/sex" follow.
            strprint = strprint + " <tr><td colspan='3'><table style='width:100%;' border='0'><tbody><tr><td style='text-align:center;padding:6px;' colspan='4' ><span> OPD Prescription</span></td></tr> <tr> <td style='width:16%' class='normal1'>UHID:</td><td style='text-align:left; width:40%'  class='normal'>" + goudno + "</td> <td style='width:18%'  class='normal1'>Date:</td><td style='text-align:left; width:28%' class='normal'> " + datedy + "</td></tr><tr> <td style='width:16%' class='normal1'>Patient Name:</td><td style='text-align:left; width:40%' class='normal'>" + pat_name + "</td><td style='width:18%' class='normal1'>Contact No:</td><td style='text-align:left; width:28%' class='normal'> " + Phoneno + "</td></tr><tr> <td style='width:16%' class='normal1'>Address:</td><td style='text-align:left; width:40%' class='normal'>" + address + "</td><td style='width:18%' class='normal1'>Age:</td><td style='text-align:left; width:28%' class='normal'> " + patientage + "</td></tr>";
            // The ABHA No. and ABHA Address cells print the pancard and voteridcard columns read
            // in the first query. The empty bordered row below them draws the rule between the
            // header and the clinical sections.
            strprint = strprint + "<tr> <td style='width:16%' class='normal1'>ABHA No.:</td><td style='text-align:left; width:40%' class='normal'>" + pancard + "</td><td style='width:18%' class='normal1'>ABHA Address:</td><td style='text-align:left; width:28%' class='normal'> " + voteridcard + "</td></tr><tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr> </tbody></table></td></tr>";
            DataSet ds8 = new DataSet();
            try
            {
                // Reads the section configuration. Each row with status '0' names a HEAD, which
                // picks a branch below, and a Status3 title, which is printed. Sorting by status1
                // sets the print order. Rows whose HEAD is Investigation or Medication are
                // excluded by this filter.
                Query = "select HEAD,Status3 from a100opdpriscriptionopddetails where status='0' and (HEAD!='Investigation' and HEAD!='Medication') order by status1 asc";
                if (_con.State == 0)
                {
                    _con.Open();
                }
                _cmd = new SqlCommand(Query, _con);
                SqlDataAdapter _sda8 = new SqlDataAdapter(_cmd);
                _sda8.Fill(ds8);
                if (ds8 != null)
                {
                    int jj = ds8.Tables[0].Rows.Count;
                }
            }
            catch
            {
            }
            // GGB records whether the table wrapping all sections has been opened. It is opened
            // once, before the first heading, and closed once after the loop; when there are no
            // headings, neither tag is written. MccY is set when medicines are found.
            string GGB = "";
            string MccY = "";
            // The loop reads ds8.Tables[0] directly, so it depends on the fill above having
            // produced a table; if that query throws, the DataSet has no tables.
            for (int i = 0; i < ds8.Tables[0].Rows.Count; i++)
            {
                if (GGB == "")
                {
                    strprint = strprint + "<tr> <td colspan='3'> <table style='width:100%;' border='0'><tbody>";
                    GGB = "1";
                }
                string HeadName = "";
                try
                {
                    // Status3 supplies the printed title, while Head only chooses the branch. A
                    // NULL Status3 becomes an empty string through DBNull.ToString, so the section
                    // then prints without a visible title.
                    HeadName = ds8.Tables[0].Rows[i]["Status3"].ToString();
                }
                catch
                {
                }
                // The query returns HEAD, but DataTable column lookup falls back to a
                // case-insensitive match, so "Head" finds it. Each branch compares the exact text,
                // and a Head that matches none of the strings produces no output.
                if (ds8.Tables[0].Rows[i]["Head"].ToString() == "Chief Complaints")
                {
                    DataSet gg1 = new DataSet();
                    // Reads the symptoms recorded for this reception on the visit date and
                    // session, in entry order by recdetailsid. Stautus=0 keeps only active detail
                    // rows.
                    Query = "select t1.Symptiomname as 'Symptiomname' from tblreceptiondetails t inner join tblsymptionmaster t1 on (t.Symptomsid=t1.id)  where t.Recptid=@rid and t.Stautus=0 and t.date=@date and t.FinancialYear=@session order by t.recdetailsid asc";
                    if (_con.State == 0)
                    {
                        _con.Open();
                    }
                    _cmd = new SqlCommand(Query, _con);
                    _cmd.Parameters.AddWithValue("@rid", Recptdetailsid);
                    _cmd.Parameters.AddWithValue("@date", llggdate);
                    _cmd.Parameters.AddWithValue("@session", activesession);
                    SqlDataAdapter _sda01 = new SqlDataAdapter(_cmd);
                    _sda01.Fill(gg1);
                    if (gg1 != null && gg1.Tables[0].Rows.Count != 0)
                    {
                        string jogfhd = "";
                        // Joins the values with " - " and writes the heading and the joined line
                        // only once, on the last row. For example, rows Fever and Cough give
                        // "Fever" at j1=0 and "Fever - Cough" at j1=1, which is then printed under
                        // HeadName.
                        for (int j1 = 0; j1 < gg1.Tables[0].Rows.Count; j1++)
                        {
                            string symptomsname = gg1.Tables[0].Rows[j1]["Symptiomname"].ToString();
                            if (j1 == 0)
                            {
                                jogfhd = symptomsname;
                            }
                            else
                            {
                                jogfhd = jogfhd + " - " + symptomsname;
                            }
                            if (j1 == gg1.Tables[0].Rows.Count - 1)
                            {
                                if (jogfhd != "")
                                {
                                    strprint = strprint + " <tr><td colspan='4'  class='normal1'>" + HeadName + "</td></tr>";
                                    strprint = strprint + " <tr><td colspan='4' class='normal'>" + jogfhd + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                if (ds8.Tables[0].Rows[i]["Head"].ToString() == "Past History")
                {
                    DataSet gg1 = new DataSet();
                    // Past History reads from the significant-history tables through
                    // provisionaldiagnosisid, ordered by recprovisionalsid. Here the status filter
                    // applies to the master row t2, not to the detail row.
                    Query = "select t2.dignosis as 'Symptiomname' from tblSignificantHistoryprocessdetailsd t join tblSignificantHistory t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@rid and t2.status='0'  and t.date=@date and t.FinancialYear=@session order by t.recprovisionalsid asc";
                    if (_con.State == 0)
                    {
                        _con.Open();
                    }
                    _cmd = new SqlCommand(Query, _con);
                    _cmd.Parameters.AddWithValue("@rid", Recptdetailsid);
                    _cmd.Parameters.AddWithValue("@date", llggdate);
                    _cmd.Parameters.AddWithValue("@session", activesession);
                    SqlDataAdapter _sda01 = new SqlDataAdapter(_cmd);
                    _sda01.Fill(gg1);
                    if (gg1 != null && gg1.Tables[0].Rows.Count != 0)
                    {
                        string jogfhd = "";
                        for (int j1 = 0; j1 < gg1.Tables[0].Rows.Count; j1++)
                        {
                            string symptomsname = gg1.Tables[0].Rows[j1]["Symptiomname"].ToString();
                            if (j1 == 0)
                            {
                                jogfhd = symptomsname;
                            }
                            else
                            {
                                jogfhd = jogfhd + " - " + symptomsname;
                            }
                            if (j1 == gg1.Tables[0].Rows.Count - 1)
                            {
                                if (jogfhd != "")
                                {
                                    strprint = strprint + " <tr><td colspan='4' class='normal1'>" + HeadName + "</td></tr>";
                                    strprint = strprint + " <tr><td colspan='4' class='normal'>" + jogfhd + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                if (ds8.Tables[0].Rows[i]["Head"].ToString() == "Allergies History")
                {
                    DataSet gg1 = new DataSet();
                    // Allergies History is filled from the hospitalization detail and master
                    // tables, filtered by reception, active status, visit date and session. It
                    // uses the same join-and-print-once pattern as Chief Complaints.
                    Query = "select t2.dignosis as 'Symptiomname' from tblHospitalizationprocessdetailsd t join tblHospitalization t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@rid  and t.Stautus=0 and t.date=@date and t.FinancialYear=@session order by t.recprovisionalsid asc";
                    if (_con.State == 0)
                    {
                        _con.Open();
                    }
                    _cmd = new SqlCommand(Query, _con);
                    _cmd.Parameters.AddWithValue("@rid", Recptdetailsid);
                    _cmd.Parameters.AddWithValue("@date", llggdate);
                    _cmd.Parameters.AddWithValue("@session", activesession);
                    SqlDataAdapter _sda01 = new SqlDataAdapter(_cmd);
                    _sda01.Fill(gg1);
                    if (gg1 != null && gg1.Tables[0].Rows.Count != 0)
                    {
                        string jogfhd = "";
                        for (int j1 = 0; j1 < gg1.Tables[0].Rows.Count; j1++)
                        {
                            string symptomsname = gg1.Tables[0].Rows[j1]["Symptiomname"].ToString();
                            if (j1 == 0)
                            {
                                jogfhd = symptomsname;
                            }
                            else
                            {
                                jogfhd = jogfhd + " - " + symptomsname;
                            }
                            if (j1 == gg1.Tables[0].Rows.Count - 1)
                            {
                                if (jogfhd != "")
                                {
                                    strprint = strprint + " <tr><td colspan='4' class='normal1'>" + HeadName + "</td></tr>";
                                    strprint = strprint + " <tr><td colspan='4' class='normal'>" + jogfhd + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                if (ds8.Tables[0].Rows[i]["Head"].ToString() == "Diagnosis")
                {
                    DataSet gg1 = new DataSet();
                    // distinct removes repeated diagnoses. There is no ORDER BY, so rows come in
                    // whatever order the server returns them.
                    Query = "select distinct t1.dignosis from tblreceptionprovisiondiagnosisdetails t inner join tbldiagnosisprovisional t1 on (t.provisionaldiagnosisid=t1.id) where t.Recptid=@rid and t.Stautus=0 and t.date=@date and t.FinancialYear=@session";
                    if (_con.State == 0)
                    {
                        _con.Open();
                    }
                    _cmd = new SqlCommand(Query, _con);
                    _cmd.Parameters.AddWithValue("@rid", Recptdetailsid);
                    _cmd.Parameters.AddWithValue("@date", llggdate);
                    _cmd.Parameters.AddWithValue("@session", activesession);
                    SqlDataAdapter _sda01 = new SqlDataAdapter(_cmd);
                    _sda01.Fill(gg1);
                    if (gg1 != null && gg1.Tables[0].Rows.Count != 0)
                    {
                        // Unlike the joined sections, each diagnosis gets its own row. The heading
                        // is written only together with the row at j1 = 0, so an empty first value
                        // drops the heading while later non-empty diagnoses are still printed.
                        for (int j1 = 0; j1 < gg1.Tables[0].Rows.Count; j1++)
                        {
                            string symptomsname = gg1.Tables[0].Rows[j1]["dignosis"].ToString();
                            if (symptomsname != "")
                            {
                                if (j1 == 0)
                                {
                                    strprint = strprint + " <tr><td colspan='4' class='normal1'>" + HeadName + "</td></tr>";
                                    strprint = strprint + " <tr><td colspan='4' class='normal'>" + symptomsname + "</td></tr> ";
                                }
                                else
                                {
                                    strprint = strprint + " <tr><td colspan='4' class='normal'>" + symptomsname + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                if (ds8.Tables[0].Rows[i]["Head"].ToString() == "Vitals")
                {
                    DataSet gg1 = new DataSet();
                    // Each vital is formatted in SQL as "name-result", so Pulse and 72 become
                    // "Pulse-72". Result comes back as an empty placeholder column.
                    Query = "select distinct concat(t1.Name,'-',t.Result) as 'Name','' as 'Result' from tblreceptioncheckupdetails t inner join tblcheckup t1 on (t.Checkupid=t1.Id) where t.Recptid=@rid and t.Stautus=0 and t.Date=@date and t.FinancialYear=@session";
                    if (_con.State == 0)
                    {
                        _con.Open();
                    }
                    _cmd = new SqlCommand(Query, _con);
                    _cmd.Parameters.AddWithValue("@rid", Recptdetailsid);
                    _cmd.Parameters.AddWithValue("@date", llggdate);
                    _cmd.Parameters.AddWithValue("@session", activesession);
                    SqlDataAdapter _sda01 = new SqlDataAdapter(_cmd);
                    _sda01.Fill(gg1);
                    if (gg1 != null && gg1.Tables[0].Rows.Count != 0)
                    {
                        string jogfhd = "";
                        for (int j1 = 0; j1 < gg1.Tables[0].Rows.Count; j1++)
                        {
                            string symptomsname = gg1.Tables[0].Rows[j1]["Name"].ToString();
                            string duration = gg1.Tables[0].Rows[j1]["Result"].ToString();
                            if (j1 == 0)
                            {
                                jogfhd = symptomsname;
                            }
                            else
                            {
                                jogfhd = jogfhd + " - " + symptomsname;
                            }
                            if (j1 == gg1.Tables[0].Rows.Count - 1)
                            {
                                // Here the print test looks at the last row's own value, not at
                                // the joined text. An empty last value would suppress the whole
                                // section even when earlier rows had text.
                                if (symptomsname != "")
                                {
                                    strprint = strprint + " <tr><td colspan='4' class='normal1'>" + HeadName + "</td></tr>";
                                    strprint = strprint + " <tr><td colspan='4' class='normal'>" + jogfhd + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                if (ds8.Tables[0].Rows[i]["Head"].ToString() == "Examination")
                {
                    DataSet gg1 = new DataSet();
                    // Examination findings are matched on Patientid with the same id value,
                    // filtered by active status, date and session, and kept in entry order by id.
                    Query = "select t1.Doctorfind as 'Doctorfind' from tblopddoctorfindingdetails t inner join tbldoctorfind t1 on (t.doctorfindid=t1.id)  where t.Patientid=@rid and t.status=0 and t.date=@date and t.FinancialYear=@session  order by t.id asc";
                    if (_con.State == 0)
                    {
                        _con.Open();
                    }
                    _cmd = new SqlCommand(Query, _con);
                    _cmd.Parameters.AddWithValue("@rid", Recptdetailsid);
                    _cmd.Parameters.AddWithValue("@date", llggdate);
                    _cmd.Parameters.AddWithValue("@session", activesession);
                    SqlDataAdapter _sda01 = new SqlDataAdapter(_cmd);
                    _sda01.Fill(gg1);
                    if (gg1 != null && gg1.Tables[0].Rows.Count != 0)
                    {
                        string jogfhd = "";
                        for (int j1 = 0; j1 < gg1.Tables[0].Rows.Count; j1++)
                        {
                            string symptomsname = gg1.Tables[0].Rows[j1]["Doctorfind"].ToString();
                            if (j1 == 0)
                            {
                                jogfhd = symptomsname;
                            }
                            else
                            {
                                jogfhd = jogfhd + " - " + symptomsname;
                            }
                            if (j1 == gg1.Tables[0].Rows.Count - 1)
                            {
                                if (symptomsname != "")
                                {
                                    strprint = strprint + " <tr><td colspan='4' class='normal1'>" + HeadName + "</td></tr>";
                                    strprint = strprint + " <tr><td colspan='4' class='normal'>" + jogfhd + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                if (ds8.Tables[0].Rows[i]["Head"].ToString() == "Final Advice")
                {
                    DataSet ds15 = new DataSet();
                    // Advice rows are filtered only by patient and Date1, with no financial-year
                    // condition, and distinct removes repeated advice names.
                    Query = "select distinct t1.operationname as'advicename' from aatbladviceforpatient t inner join tbloperationname t1 on(t.advicename=t1.id) where t.patientid=@rid and t.Date1=@date ";
                    if (_con.State == 0)
                    {
                        _con.Open();
                    }
                    _cmd = new SqlCommand(Query, _con);
                    _cmd.Parameters.AddWithValue("@rid", Recptdetailsid);
                    _cmd.Parameters.AddWithValue("@date", llggdate);
                    SqlDataAdapter _sda151 = new SqlDataAdapter(_cmd);
                    _sda151.Fill(ds15);
                    if (ds15 != null && ds15.Tables[0].Rows.Count != 0)
                    {
                        for (int j = 0; j < ds15.Tables[0].Rows.Count; j++)
                        {
                            string advice = ds15.Tables[0].Rows[j]["advicename"].ToString();
                            if (advice != "")
                            {
                                // The first advice is printed together with the heading in the
                                // normal class. Later ones use a three-column cell with a Times
                                // New Roman font element of size 10. The heading appears only when
                                // the first advice is non-empty.
                                if (j == 0)
                                {
                                    strprint = strprint + " <tr><td colspan='4' class='normal1'>" + HeadName + "</td></tr>";
                                    strprint = strprint + " <tr><td colspan='4' class='normal'>" + advice + "</td></tr> ";
                                }
                                else
                                {
                                    strprint = strprint + " <tr><td colspan='3'><font face='Times New Roman' size='10'>" + advice + "</font></td></tr> ";
                                }
                            }
                        }
                    }
                }
                if (ds8.Tables[0].Rows[i]["Head"].ToString() == "Medication")
                {
                    DataSet gg1 = new DataSet();
                    // Reads the medicines for this reception in the active session, in entry order
                    // by recmedicineopdsid, with no date filter. When the dosage master's Dosage
                    // is 'None', the way-of-use name comes back empty. 'No of Days' returns field3
                    // whether or not it is 'Regular'.
                    Query = "select t1.id, t1.Medicinename as 'Medicinename',t3.Dosage as 'Nooftimes',(case when t3.Dosage='None' then t.Morning else (Concat('(',t3.Dosage,') ',(case when t.Morning ='0' then '' else concat('M','-',t3.noofdosage,', ')end ),(case when t.Afternoon ='0' then '' else concat('A','-',t3.Status1,', ')end ),(case when t.Evening ='0' then '' else concat('E','-',t3.Status2,', ')end ),(case when t.Night ='0' then '' else concat('N','-',t3.Status3,', ')end )) )end )as 'mm',(case when t3.Dosage='None' then '' else t2.Feature_name end) as 'Feature_name',(case when t.field3='Regular' then'Regular' else t.field3 end) as 'No of Days',t2.Status5,t.Status3,t.Status7,t.Status6 from tblreceptionmedicineopddetails t inner join medicinemaster t1 on (t.medicineid=t1.id) inner join medicinefeature_master t2 on (t.wayofuse=t2.Feature_Id) inner join tbldosage t3  on(t.Disageid=t3.Id ) where t.Recptid=@rid and t.FinancialYear=@session order by t.recmedicineopdsid asc";
                    if (_con.State == 0)
                    {
                        _con.Open();
                    }
                    _cmd = new SqlCommand(Query, _con);
                    _cmd.Parameters.AddWithValue("@rid", Recptdetailsid);
                    _cmd.Parameters.AddWithValue("@session", activesession);
                    SqlDataAdapter _sda01 = new SqlDataAdapter(_cmd);
                    _sda01.Fill(gg1);
                    if (gg1 != null && gg1.Tables[0].Rows.Count != 0)
                    {
                        MccY = "1";
                        string HDGF = "";
                        int JKKH = 0;
                        for (int j1 = 0; j1 < gg1.Tables[0].Rows.Count; j1++)
                        {
                            string symptomsname1 = "";
                            string dosagename = "";
                            string NOOftimes = "";
                            string Time = "";
                            symptomsname1 = gg1.Tables[0].Rows[j1]["Medicinename"].ToString();
                            string syy1 = "";
                            string syy2 = "";
                            syy2 = "Dosage";
                            // The Dosage column prints the dosage master's name (aliased
                            // Nooftimes), not the composed M/A/E/N schedule returned as mm.
                            syy1 = gg1.Tables[0].Rows[j1]["Nooftimes"].ToString();
                            string syy3 = "";
                            string syy4 = "";
                            syy4 = "Duration";
                            syy3 = gg1.Tables[0].Rows[j1]["No of Days"].ToString();
                            string syy43 = "";
                            string syy7 = "";
                            syy7 = "Qty";
                            syy43 = gg1.Tables[0].Rows[j1]["Status3"].ToString();
                            string syy45 = "";
                            string syy8 = "";
                            syy8 = "Way of Use";
                            syy45 = gg1.Tables[0].Rows[j1]["Feature_name"].ToString();
                            // Every apostrophe in the way-of-use text is doubled before it reaches
                            // the HTML, so a value a'b is printed as a''b.
                            syy45 = syy45.Replace("'", "''");
                            string syy46 = "";
                            try
                            {
                                syy46 = gg1.Tables[0].Rows[j1]["Status5"].ToString();
                            }
                            catch
                            {
                            }
                            string syy47 = "1";
                            try
                            {
                                syy47 = gg1.Tables[0].Rows[j1]["Status6"].ToString();
                                if (syy47 == "")
                                {
                                    syy47 = "1";
                                }
                            }
                            catch
                            {
                            }
                            string syy5 = "";
                            HDGF = "Jonas Example";
                            // Rows with an empty medicine name are skipped and use up no number,
                            // so the numbering stays consecutive. For example, the names A, empty,
                            // B print as 1) A and 2) B.
                            if (symptomsname1 != "")
                            {
                                try
                                {
                                    // The row at j1 = 0 also opens the nested Rx table and writes
                                    // the Rx title, the rules and the column headings (Medicine,
                                    // Dosage, Way of Use, Duration) before its own entry.
                                    if (j1 == 0)
                                    {
                                        JKKH++;
                                        strprint = strprint + "<tr>";

                                        strprint += "<td colspan='5'><table style='width:100%; ' border='0' ><tbody><tr><td style='width:50%' colspan='4' class='normal1'>Rx</td></tr>";
                                        strprint += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                                        strprint = strprint + "<tr><td style='width:60%' class='normal1' colspan='2'>Medicine</td><td style='width:5%' class='normal1'>" + syy2 + "</td><td style='width:20%' class='normal1'>" + syy8 + "</td><td style='width:10%' class='normal1'>" + syy4 + "</td></tr>";
                                        strprint += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                                        strprint = strprint + "<tr><td style='width:60%' class='normal' colspan='2'>" + JKKH.ToString() + ") " + symptomsname1 + "</td><td style='width:5%' class='normal'>" + syy1 + "</td><td style='width:20%' class='normal'>" + syy45 + "</td><td style='width:10%' class='normal'>" + syy3 + "</td></tr>";
                                    }
                                    else
                                    {
                                        JKKH++;

                                        strprint = strprint + "<tr><td style='width:60%' class='normal' colspan='2'>" + JKKH.ToString() + ") " + symptomsname1 + "</td><td style='width:5%' class='normal'>" + syy1 + "</td><td style='width:20%' class='normal'>" + syy45 + "</td><td  style='width:10%' class='normal'>" + syy3 + "</td></tr>";
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }

                    // The nested Rx table is closed whenever the query returned rows. The
                    // separator rule below is written even when no medicine was found.
                    if (gg1 != null && gg1.Tables[0].Rows.Count > 0)
                    {
                        strprint += " </tbody></table> </td></tr>";
                    }
                    strprint += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                }
                if (ds8.Tables[0].Rows[i]["Head"].ToString() == "Investigation")
                {
                    // Investigation prints its bold Times New Roman heading before any lookup, so
                    // the heading appears even when no tests or radiology rows exist.
                    strprint = strprint + " <tr><td colspan='3'><font face='Times New Roman' size='10'><b>" + HeadName + "</b></font></td></tr>";
                    DataSet gg1 = new DataSet();
                    // Each lab test is formatted in SQL as "Status6-Test_name". The tests are
                    // joined with " - " into one printed row, and the radiology list below becomes
                    // a second row.
                    Query = "select distinct concat(t3.Status6,'-',t3.Test_name)  as 'FeatureName',t4.Groupname from tblreceptiontestopddetails t inner join test_master t3 on (t.testid=t3.Test_Id) inner join tblgroup t4 on(t3.groupid=t4.Id) where t.Recptid=@rid and t.Stautus=0 and t.Date=@date and t.FinancialYear=@session";
                    if (_con.State == 0)
                    {
                        _con.Open();
                    }
                    _cmd = new SqlCommand(Query, _con);
                    _cmd.Parameters.AddWithValue("@rid", Recptdetailsid);
                    _cmd.Parameters.AddWithValue("@date", llggdate);
                    _cmd.Parameters.AddWithValue("@session", activesession);
                    SqlDataAdapter _sda01 = new SqlDataAdapter(_cmd);
                    _sda01.Fill(gg1);
                    if (gg1 != null && gg1.Tables[0].Rows.Count != 0)
                    {
                        string jogfhd = "";
                        for (int j1 = 0; j1 < gg1.Tables[0].Rows.Count; j1++)
                        {
                            string symptomsname = gg1.Tables[0].Rows[j1]["FeatureName"].ToString().ToString();
                            string duration = gg1.Tables[0].Rows[j1]["Groupname"].ToString();
                            if (j1 == 0)
                            {
                                jogfhd = symptomsname;
                            }
                            else
                            {
                                jogfhd = jogfhd + " - " + symptomsname;
                            }
                            if (j1 == gg1.Tables[0].Rows.Count - 1)
                            {
                                if (jogfhd != "")
                                {
                                    if (j1 == 0)
                                    {
                                        strprint = strprint + " <tr><td colspan='4' class='normal'>" + jogfhd + "</td></tr> ";
                                    }
                                    else
                                    {
                                        strprint = strprint + " <tr><td colspan='4' class='normal'>" + jogfhd + "</td></tr> ";
                                    }

                                }
                            }
                        }
                    }
                    DataSet gg12 = new DataSet();
                    // Reads the radiology entries for this patient on the visit date and session.
                    // The join to the radiology type master only requires that a matching type
                    // exists, and no type column is printed.
                    Query = "select distinct (t1.Radiology)  as 'Radiology' from tblopdrediologytable t inner join tblradiologymaster t1 on (t.RadilogyMasterid=t1.Id) inner join tblradiologytypemaster t2 on(t1.Status1=t2.id )  where t.Patientid=@rid and t.Date=@date and t.FinancialYear=@session";
                    if (_con.State == 0)
                    {
                        _con.Open();
                    }
                    _cmd = new SqlCommand(Query, _con);
                    _cmd.Parameters.AddWithValue("@rid", Recptdetailsid);
                    _cmd.Parameters.AddWithValue("@date", llggdate);
                    _cmd.Parameters.AddWithValue("@session", activesession);
                    SqlDataAdapter _sda012 = new SqlDataAdapter(_cmd);
                    _sda012.Fill(gg12);
                    if (gg12 != null && gg12.Tables[0].Rows.Count != 0)
                    {
                        string dfgfd = "";
                        for (int j1 = 0; j1 < gg12.Tables[0].Rows.Count; j1++)
                        {
                            string symptomsname = gg12.Tables[0].Rows[j1]["Radiology"].ToString();
                            if (j1 == 0)
                            {
                                dfgfd = symptomsname;
                            }
                            else
                            {
                                dfgfd = dfgfd + " - " + symptomsname;
                            }
                            if (j1 == gg12.Tables[0].Rows.Count - 1)
                            {
                                if (dfgfd != "")
                                {
                                    if (j1 == 0)
                                    {
                                        strprint = strprint + " <tr><td colspan='4' class='normal'>" + dfgfd + "</td></tr> ";
                                    }
                                    else
                                    {
                                        strprint = strprint + " <tr><td colspan='4' class='normal'>" + dfgfd + "</td></tr> ";
                                    }

                                }
                            }
                        }
                    }
                }
                if (ds8.Tables[0].Rows[i]["Head"].ToString() == "Preventive Strategies")
                {
                    DataSet gg1 = new DataSet();
                    // Preventive strategies come from medicinelimit_master through doctorfindid
                    // and are filtered only by patient and date. Apostrophes in each value are
                    // doubled before the values are joined.
                    Query = "select distinct (t1.Doctorfind) as 'Doctorfind',t1.Font from tblopddoctorfindingdetailsfood t inner join medicinelimit_master t1 on (t.doctorfindid=t1.id) where t.Patientid=@rid and t.date=@date";
                    if (_con.State == 0)
                    {
                        _con.Open();
                    }
                    _cmd = new SqlCommand(Query, _con);
                    _cmd.Parameters.AddWithValue("@rid", Recptdetailsid);
                    _cmd.Parameters.AddWithValue("@date", llggdate);
                    SqlDataAdapter _sda01 = new SqlDataAdapter(_cmd);
                    _sda01.Fill(gg1);
                    if (gg1 != null && gg1.Tables[0].Rows.Count != 0)
                    {
                        string jogfhd = "";
                        for (int j1 = 0; j1 < gg1.Tables[0].Rows.Count; j1++)
                        {
                            string symptomsname = gg1.Tables[0].Rows[j1]["Doctorfind"].ToString();

                            symptomsname = symptomsname.Replace("'", "''");
                            string dureationcourse = "";
                            try
                            {
                                dureationcourse = gg1.Tables[0].Rows[j1]["Font"].ToString();
                            }
                            catch
                            {
                            }
                            if (j1 == 0)
                            {
                                jogfhd = symptomsname;
                            }
                            else
                            {
                                jogfhd = jogfhd + " - " + symptomsname;
                            }
                            if (j1 == gg1.Tables[0].Rows.Count - 1)
                            {
                                if (jogfhd != "")
                                {
                                    strprint = strprint + " <tr><td colspan='4' class='normal1'>" + HeadName + "</td></tr>";
                                    strprint = strprint + " <tr><td colspan='4' class='normal'>" + jogfhd + "</td></tr> ";
                                }
                            }
                        }
                    }
                }
                if (ds8.Tables[0].Rows[i]["Head"].ToString() == "Vaccination")
                {
                    DataSet gg1 = new DataSet();
                    // Only vaccination rows with Status2 = '1' for this patient and date are read.
                    // Each one is formatted as "vaccine - d-M-yyyy" using the Status7 date.
                    Query = "select distinct concat( t1.vaccination,' - ',Format(t.Status7,'d-M-yyyy')) as 'Doctorfind','' as 'Font',t.Status2 from tblopddoctorfindingdetailsfoodvaccination t inner join tblvaccinationmaster t1 on (t.doctorfindid=t1.Id)  where t.Patientid=@rid and t.date=@date and t.Status2='1'";
                    if (_con.State == 0)
                    {
                        _con.Open();
                    }
                    _cmd = new SqlCommand(Query, _con);
                    _cmd.Parameters.AddWithValue("@rid", Recptdetailsid);
                    _cmd.Parameters.AddWithValue("@date", llggdate);
                    SqlDataAdapter _sda01 = new SqlDataAdapter(_cmd);
                    _sda01.Fill(gg1);
                    if (gg1 != null && gg1.Tables[0].Rows.Count != 0)
                    {
                        string jogfhd = "";
                        for (int j1 = 0; j1 < gg1.Tables[0].Rows.Count; j1++)
                        {
                            // Each vaccination row is handled in its own try block. An exception
                            // on one row is swallowed, and the loop continues with the next row.
                            try
                            {
                                string symptomsname = gg1.Tables[0].Rows[j1]["Doctorfind"].ToString();
                                string dureationcourse = "";
                                try
                                {
                                    dureationcourse = gg1.Tables[0].Rows[j1]["Font"].ToString();
                                }
                                catch
                                {
                                }
                                string Vaccid = "";
                                try
                                {
                                    Vaccid = gg1.Tables[0].Rows[j1]["Status7"].ToString();
                                }
                                catch
                                {
                                }
                                string Vaccid1 = "0";
                                try
                                {
                                    Vaccid1 = gg1.Tables[0].Rows[j1]["Status2"].ToString();
                                    if (Vaccid1 == "")
                                    {
                                        Vaccid1 = "0";
                                    }
                                }
                                catch
                                {
                                }

                                if (j1 == 0)
                                {
                                    jogfhd = symptomsname;
                                }
                                else
                                {
                                    jogfhd = jogfhd + " - " + symptomsname;
                                }
                                if (j1 == gg1.Tables[0].Rows.Count - 1)
                                {
                                    if (jogfhd != "")
                                    {
                                        strprint = strprint + " <tr><td colspan='4'  class='normal1'>" + HeadName + "</td></tr>";
                                        strprint = strprint + " <tr><td colspan='4' class='normal'>" + jogfhd + "</td></tr> ";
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
                DataSet ds911 = new DataSet();
                // Reads the next appointment for this patient and shows the first returned row as
                // day-month-year followed by the weekday name from the 'dddd' format. There is no
                // ORDER BY, so the row used is whichever the server returns first.
                Query = "select concat(Format(date1,'d-M-yyyy'),' - ',Format(date1,'dddd')) as 'DAtes', Format(date1,'yyyy-M-d') as 'Dates1' from zzzzzzzzzsendopdsms where patientid=@rid";
                if (_con.State == 0)
                {
                    _con.Open();
                }
                _cmd = new SqlCommand(Query, _con);
                _cmd.Parameters.AddWithValue("@rid", Recptdetailsid);
                SqlDataAdapter _sda9111 = new SqlDataAdapter(_cmd);
                _sda9111.Fill(ds911);
                if (ds911 != null && ds911.Tables[0].Rows.Count != 0)
                {
                    string DatessA = "Next Appointment Date : " + ds911.Tables[0].Rows[0]["DAtes"].ToString() + "";
                    strprint = strprint + " <tr><td colspan='3' class='normal1'>" + DatessA + "</td></tr>";
                }
            }
            catch
            {
            }

            try
            {
                if (ds1 != null && ds1.Tables[0].Rows.Count != 0)
                {
                    // The referral line is printed unless the OPD record's Patientname is exactly
                    // Self, SELF, "." or empty. The comparisons are case-sensitive, so other
                    // spellings such as "self" are still printed.
                    if (ds1.Tables[0].Rows[0]["Patientname"].ToString() != "Self" && ds1.Tables[0].Rows[0]["Patientname"].ToString() != "." && ds1.Tables[0].Rows[0]["Patientname"].ToString() != "" && ds1.Tables[0].Rows[0]["Patientname"].ToString() != "SELF")
                    {
                        string opdopd = "Refer To    " + ds1.Tables[0].Rows[0]["Patientname"].ToString() + "";
                        strprint = strprint + " <tr><td colspan='3' class='normal1'>" + opdopd + "</td></tr>";
                    }
                }
            }
            catch
            {
            }
            // Closes the sections wrapper only when the loop opened it, which keeps the table tags
            // balanced. When the wrapper is open, the appointment and referral rows above land
            // inside it.
            if (GGB == "1")
            {
                strprint += "</tbody></table></td></tr>";
            }

            strprint += "  <tr> <td colspan='3'><table style='width:100%;' border='0'><tbody> ";
            strprint += "<tr> <td style='text-align:right; ' colspan='3'><b>&nbsp;</b></td></tr>";
            // Doctor signature block: name, qualification and registration number, right-aligned
            // in an 80% cell. All three are blank when the doctor lookup found nothing or failed.
            strprint = strprint + "<tr> <td style='text-align:right; width:80%'  class='normal1'>" + Username + "</td><td width:10%>&nbsp;</td><td width:10%></td></tr><tr> <td style='text-align:right; width:80%' class='normal'>" + Uesereducation + "</td><td width:10%>&nbsp;</td><td width:10%>&nbsp;</td></tr><tr> <td style='text-align:right; width:80%' class='normal'>" + Userregn + "</td><td width:10%>&nbsp;</td><td width:10%>&nbsp;</td></tr> </tbody> </table></td></tr>";

            string extension02 = _webHostEnvironment.WebRootPath;
            // The barcode image is also referenced by its absolute path under the web root and is
            // centred at 150 by 150 pixels below the signature.
            string imgPath02 = System.IO.Path.Combine(extension02, "newlogo", "Barcode.jpg");
            strprint = strprint + "  <tr> <td colspan='3'> <table style='width:100%;' border='0'><tbody> <tr> <td> <div align='center'>  <img src='" + imgPath02 + "'  alt='Paris' width='150px' height='150px' /></div> </td> </tr> </tbody></table></td></tr>";
            // Closes the outer thead and table, then the page wrappers, so the string is now a
            // complete HTML document ready for conversion.
            strprint += " </thead></table>  </div></div>    </div>    </form></body></html>";

            // The HTML and the file name go to the converter. Its result exposes a Bytes member,
            // which is sent to the client, and a Base64 member, which is kept below.
            var results0 = HtmltoPDF.ValnelorPDF.GeneratePdf(strprint, "OPDConsultPriscription.pdf", null);
            // Stores the Base64 form of the PDF in OPDconsultpdfbyteforsavetimepdf, so code that
            // reads that member afterwards gets this prescription.
            OPDconsultpdfbyteforsavetimepdf = results0.Base64;

            // Returns the PDF bytes with content type application/pdf and a download name, so the
            // browser receives the file as OPDConsultPriscription.pdf.
            return File(results0.Bytes, "application/pdf", "OPDConsultPriscription.pdf");
        }
    }
}
