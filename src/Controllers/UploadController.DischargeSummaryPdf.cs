/*
 * Builds a hospital discharge summary as one HTML string and turns it into PDF bytes that are kept
 * on the controller. A single reception-detail id drives a series of SQL queries over one shared
 * connection. The queries read, in order, the patient and admission details, the treating doctor,
 * the facility profile, the active session, the discharge record, a list of configurable section
 * heads, and the discharge medicines. Each query sits in its own try block with an empty catch, so
 * a query that fails or returns no rows leaves its values blank and the report is still produced.
 * The session query must run before the section and medicine queries, because they filter on the
 * Global.Activesession value it sets.
 */
using System;
using System.Runtime;
using System.Data;
using Microsoft.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Data;
using Microsoft.Data.SqlClient;
using DataTable = System.Data.DataTable;
using Microsoft.Data.SqlClient;


namespace WebApplication1.Controllers
{
    public partial class UploadController : Controller
    {



        /// <summary>
        /// Takes the reception detail id as text and renders that admission's discharge summary.
        /// The PDF is not returned: it is stored in pdfbytefepriscriptionrecorfdFinalpdfonle, so a
        /// caller reads that field after the call. Query and rendering errors are swallowed by the
        /// nested and outer catch blocks. Only the final Close and the PDF generation call sit
        /// outside them.
        /// </summary>
        public void IPDPriscriptionreportnewreportsavetime(string data1)
        {
            // Receives the facility profile query result; it is declared here beside html, outside
            // the try, but only the profile block uses it.
            DataSet ds = new DataSet();
            // Declared outside the outer try so that whatever markup was built before an exception
            // still reaches PDF generation at the end of the method.
            string html = "";

            // The connection string comes from the "DatabaseConnection" entry. The using
            // declaration disposes the connection when the method returns, which is after the PDF
            // has been generated.
            string sessionFacility = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection con = new SqlConnection(sessionFacility);

            // Outer guard for the whole build. Steps that have no inner try, such as reading
            // dsheads.Tables[0] in the section loop and the HTML concatenation, fall through to
            // this catch. In that case html keeps only the markup added so far.
            try
            {
                DataSet ds1;
                // Today's date as yyyy-MM-dd text. Parsing the short date string drops the time of
                // day before formatting.
                string date = String.Format(format: "{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString()));

                // This id is bound as @recpitid in the patient, doctor, discharge, section and
                // medicine queries. If data1 is null this line throws, the outer catch leaves html
                // empty, and an empty string is sent to PDF generation.
                string recpitid = data1.ToString();
                // Every field defaults to an empty string, so a missing row or a failed query
                // prints a blank cell instead of stopping the report.
                string goodnum = "";
                string patientname = "";
                string currentdate = "";
                string patientmnumber = "";
                string address = "";
                string age = "";
                string opno = "";
                string status2 = "";
                string remark = "";
                string statusn1 = "";
                string adharno = "";
                string weitgt = "";
                string statusn3 = "";
                string statusn4 = "";
                string statusn5 = "";
                string statusn12 = "";
                string currentdate1 = "";
                string add = "";
                // One command variable is reused for every query; each block assigns a new
                // SqlCommand before binding its parameters.
                SqlCommand cmd;
                DataSet ds3 = new DataSet();
                string nu = "";
                string copy = "";
                string date23 = "";

                try
                {
                    // Joins the reception detail row to its parent reception by repid and filters
                    // on the detail id. The aliases rename columns: birth is
                    // tblreception.checkdate formatted dd-MM-yyyy, pancard is the ABHA number,
                    // voteridcard is the ABHA address, and age is the sex column. The date alias
                    // joins the formatted Currentdate, a space and the Time column.
                    add = "select FORMAT(t1.checkdate,'dd-MM-yyyy') as 'birth',t.abhaaddress as 'voteridcard',t.abhanumber as 'pancard',CONCAT(FORMAT(t.Currentdate,'dd-MM-yyyy'),' ',t.Time) as 'date',t.weight,t.statusn3,t.statusn4,t.statusn5,t.statusb1,statusn1,t1.adharcard,t.opdnoipdno,t.Status2,t1.remark,t.goudno,FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',t1.Patientname,t1.phno,t1.address,t1.sex as 'age' from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@recpitid";
                    // The connection is shared by every query in this method, and
                    // SqlConnection.Open throws if the connection is already open, so each block
                    // opens it only when it is closed.
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(add, con);
                    // AddWithValue binds the id as a string parameter, so the value is never
                    // spliced into the SQL text.
                    cmd.Parameters.AddWithValue("@recpitid", recpitid);
                    SqlDataAdapter sda2 = new SqlDataAdapter(cmd);
                    sda2.Fill(ds3);
                    // Only the first returned row is read. With zero rows every patient field
                    // stays empty, and the header grid renders with blank values.
                    if (ds3 != null && ds3.Tables[0].Rows.Count != 0)
                    {
                        // nu and copy receive the ABHA number and ABHA address through the pancard
                        // and voteridcard aliases; they are shown under the ABHA labels.
                        nu = WebUtility.HtmlEncode(ds3.Tables[0].Rows[0]["pancard"].ToString());
                        copy = WebUtility.HtmlEncode(ds3.Tables[0].Rows[0]["voteridcard"].ToString());
                        goodnum = WebUtility.HtmlEncode(ds3.Tables[0].Rows[0]["goudno"].ToString()); ;
                        patientname = WebUtility.HtmlEncode(ds3.Tables[0].Rows[0]["Patientname"].ToString()); ;
                        currentdate = date;
                        patientmnumber = WebUtility.HtmlEncode(ds3.Tables[0].Rows[0]["phno"].ToString());
                        // The age field holds the sex column through its alias and is printed
                        // under the Gender label further down.
                        age = WebUtility.HtmlEncode(ds3.Tables[0].Rows[0]["age"].ToString());
                        address = WebUtility.HtmlEncode(ds3.Tables[0].Rows[0]["address"].ToString()); ;
                        opno = ds3.Tables[0].Rows[0]["opdnoipdno"].ToString();
                        status2 = ds3.Tables[0].Rows[0]["Status2"].ToString();
                        // The remark column from tblreception is printed under the Guardian label.
                        remark = WebUtility.HtmlEncode(ds3.Tables[0].Rows[0]["remark"].ToString());
                        statusn1 = ds3.Tables[0].Rows[0]["statusn1"].ToString();
                        adharno = ds3.Tables[0].Rows[0]["adharcard"].ToString();
                        weitgt = ds3.Tables[0].Rows[0]["weight"].ToString();
                        statusn3 = ds3.Tables[0].Rows[0]["statusn3"].ToString();
                        statusn4 = ds3.Tables[0].Rows[0]["statusn4"].ToString();
                        statusn5 = ds3.Tables[0].Rows[0]["statusn5"].ToString();
                        statusn12 = ds3.Tables[0].Rows[0]["statusb1"].ToString();

                        // currentdate1 carries the admission date and time shown as Admission
                        // Date. date23 carries checkdate, shown as Birthdate.
                        currentdate1 = WebUtility.HtmlEncode(ds3.Tables[0].Rows[0]["date"].ToString());
                        date23 = WebUtility.HtmlEncode(ds3.Tables[0].Rows[0]["birth"].ToString());
                    }
                }
                catch { }


                // piu receives the doctor name printed as Doctor Name in the patient grid.
                string piu = "";
                string qwe = "";
                string wre = "";
                string ret = "";
                DataSet dta1 = new DataSet();
                try
                {
                    // Links the reception's treatment details to the doctor registration (doctorid
                    // = RegNO) and to the treatment master, filtered by this reception id. When
                    // several treatments exist, the first returned row decides the doctor shown.
                    add = "select t1.Name,t1.Eduquali,t1.Registrationno,t2.Treatmentname from tblreceptiontreatmentdetails t inner join tblteacherreg t1 on (t.doctorid=t1.RegNO) inner join tbltreatmentmaster t2 on (t.treatmentid=t2.Id) where t.Recptid=@recpitid";
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(add, con);
                    cmd.Parameters.AddWithValue("@recpitid", recpitid);
                    SqlDataAdapter sda = new SqlDataAdapter(cmd);
                    sda.Fill(dta1);
                    if (dta1 != null && dta1.Tables[0].Rows.Count != 0)
                    {
                        piu = WebUtility.HtmlEncode(dta1.Tables[0].Rows[0]["Name"].ToString());
                        qwe = dta1.Tables[0].Rows[0]["Eduquali"].ToString();
                        wre = dta1.Tables[0].Rows[0]["Registrationno"].ToString();
                        ret = dta1.Tables[0].Rows[0]["Treatmentname"].ToString();
                    }
                }
                catch { }


                // The facility heading lines. Each is HTML-encoded when read, and each stays blank
                // if no profile row is found.
                string labname = "";
                string labsubtitle = "";
                string labaddress = "";
                string labphone = "";
                string labemail = "";
                string labwebsite = "";
                try
                {
                    // Reads the profile rows whose Statusofdepartment is 'ALL' and uses the first
                    // one. CONCAT joins the parts with no separator, so a Phone of "123" and a
                    // Mobile of "456" come out as "123456". The address is joined the same way
                    // from street, city, state and pincode.
                    add = "SELECT t.logo_image, t.Lab_name,concat(t.street,t.city,t.state,t.pincode) as 'address',concat(t.Phone,t.Mobile) as 'phone',t.email as 'email',t.web_site, t.Statusofdepartment, t.Statusfi1, t.[20newrecord5], t.Hospitalregtationno, t.Panno, t.[20newrecord1], t.logo_image, t.nabhlogo FROM   tbllab_profile t where Statusofdepartment='ALL'";
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(add, con);
                    SqlDataAdapter sda = new SqlDataAdapter(cmd);
                    sda.Fill(ds);
                    if (ds != null && ds.Tables[0].Rows.Count != 0)
                    {
                        labname = WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["Lab_name"].ToString());
                        // DataRow lookup by column name ignores case when the name is unambiguous,
                        // so "statusfi1" resolves to the Statusfi1 column selected above.
                        labsubtitle = WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["statusfi1"].ToString());
                        labaddress = WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["address"].ToString());
                        labphone = WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["phone"].ToString());
                        labemail = WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["email"].ToString());
                        labwebsite = WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["web_site"].ToString());
                        try
                        {
                            // A NULL logo is DBNull, so this cast throws InvalidCastException. The
                            // inner catch swallows it and keeps the text fields already read. In
                            // that case Global.logoimagebase64stringfinald keeps whatever value an
                            // earlier call left there.
                            byte[] logobytes = (byte[])ds.Tables[0].Rows[0]["logo_image"];
                            // The logo is stored as a JPEG data URI in Global only; the markup
                            // built below contains no image element.
                            Global.logoimagebase64stringfinald = "data:image/jpeg;base64," + Convert.ToBase64String(logobytes);
                        }
                        catch { }
                    }
                    // The connection is closed after the profile read. The session, discharge and
                    // heads blocks reopen it through their state checks.
                    con.Close();
                }
                catch { }

                try
                {
                    // Selects the session rows with status '1'. The first row's sessionID becomes
                    // the shared active session that later queries bind as @session.
                    string gyd = "select sessionID from tblsessionmaster where status='1'";
                    DataSet dtsession = new DataSet();
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(gyd, con);
                    SqlDataAdapter sda = new SqlDataAdapter(cmd);
                    sda.Fill(dtsession);
                    // No active session row sets "None". If the query itself throws,
                    // Global.Activesession keeps its previous value, because it is shared state
                    // and is not reset here.
                    if (dtsession == null || dtsession.Tables[0].Rows.Count == 0)
                    {
                        Global.Activesession = "None";
                    }
                    else
                    {
                        Global.Activesession = dtsession.Tables[0].Rows[0]["sessionID"].ToString();
                    }
                }
                catch { }

                ds1 = new DataSet();
                string dischargedate = "";
                string dateofoperation = "";
                string dischargetype = "";
                string nextappointment = "";
                try
                {
                    // Returns the discharge only when the linked reception detail has Status '6'.
                    // dod is the date formatted dd-MM-yyyy, a hyphen, then the Time column. A NULL
                    // next appointment stays NULL through FORMAT, reads back as an empty string,
                    // and suppresses the Next Appointment rows later.
                    add = "select concat(FORMAT(t.currentdiscar,'dd-MM-yyyy'),'-', t.Time) as 'dod',t.dateofoperation,t.Status4,FORMAT(t.nextappointment,'dd-MM-yyyy') as 'nextappointment' from tblpatientdischarge t inner join tblreception_detail t1 on (t.patienthid=t1.rep_detailid) where t.patienthid=@recpitid and t1.Status='6'";
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(add, con);
                    cmd.Parameters.AddWithValue("@recpitid", recpitid);
                    SqlDataAdapter sda = new SqlDataAdapter(cmd);
                    sda.Fill(ds1);
                    if (ds1 != null && ds1.Tables[0].Rows.Count != 0)
                    {
                        // With no matching discharge row, Discharge Date, Discharge Type and the
                        // next appointment all remain empty.
                        dischargedate = WebUtility.HtmlEncode(ds1.Tables[0].Rows[0]["dod"].ToString());
                        dateofoperation = WebUtility.HtmlEncode(ds1.Tables[0].Rows[0]["dateofoperation"].ToString());
                        dischargetype = WebUtility.HtmlEncode(ds1.Tables[0].Rows[0]["Status4"].ToString());
                        nextappointment = WebUtility.HtmlEncode(ds1.Tables[0].Rows[0]["nextappointment"].ToString());
                    }
                }
                catch { }

                DataSet dsheads = new DataSet();
                try
                {
                    // Loads the section heads from a100 whose status1 is '0', ordered by status.
                    // The loop below prints one section per head in this order. The status value
                    // of each head selects which discharge table supplies its lines.
                    add = "select id,Head,status1,status,STATUS2,STATUS3,new6 from a100 where status1='0' and Head!='....' order by status asc";
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(add, con);
                    SqlDataAdapter sda = new SqlDataAdapter(cmd);
                    // If this fill fails, dsheads has no tables, and the loop below throws on
                    // Tables[0]. The outer catch then stops the build with only the patient header
                    // in html.
                    sda.Fill(dsheads);
                }
                catch { }

                // The page head. The markup is a plain string, so the runat attributes are only
                // text here.
                html = "<html xmlns='http://www.w3.org/1999/xhtml'><head id='Head1' runat='server'>    <title>Untitled Page</title>";
                html = html + "<link rel='stylesheet' href='Stylesheets/bootstrap.min.css'></link>";
                // Two text styles are used throughout: normal (12px, regular) for values and
                // normal1 (15px, bold) for labels and section headings.
                html = html + "<style type='text/css'> .normal   { font-variant: normal;  font-family:Arial; font-size: 12px; font-weight: normal; } .normal1 { font-variant: normal; font-family:Arial;  font-size: 15px; font-weight: bold;                } </style>";
                html = html + "</head>";
                html = html + "<body> <form id='form1' runat='server'>    <div>        <div class='container-fluid'>";
                html = html + "<div class='bluediv'>";
                // All remaining content is nested inside the thead of this single full-width outer
                // table, which is closed at the very end.
                html = html + "<table style='width:100%; margin-left: 3%' border='0'> <thead>";
                html = html + "<tr> <td colspan='4'> <table  border='0' style='width:100%'>";
                html = html + "<tbody> <tr>";
                // The facility header: name in large bold, then subtitle, address, phone, email
                // and website, each centred on its own row.
                html = html + "<td style='text-align:center; width:80%'><font face='Arial' size='6'><b>" + labname + "</b></font></td></tr>";
                html = html + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + labsubtitle + "</font></td></tr>";
                html = html + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + labaddress + "</font></td></tr>";
                html = html + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + labphone + "</font></td></tr>";
                html = html + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + labemail + "</font></td></tr>";
                html = html + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + labwebsite + "</font></td></tr>";
                html = html + "  </tbody></table></td></tr>";
                html = html + " <tr><td colspan='4'><table style='width:100%;' class='patient_details' border='0'><tbody>";
                // The centred title row. It is followed by a full-width bottom-border row that
                // acts as a divider.
                html = html + "<tr><td style='width:40%'></td><td style='text-align:center;padding:6px;'colspan='2' ><span><b>Discharge Summary</b></span></td><td style='width:30%'><b></b></td></tr>";
                html = html + "<tr> <td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                html = html + "<tr><td colspan='4'> <div>";
                html = html + "<table style='width:100%;' border='0'><tbody>";
                // The patient grid has four columns per row: label, value, label, value. The left
                // column pairs with UHID, name, guardian, gender, contact and ABHA number; the
                // right with birthdate, doctor, admission, discharge date, discharge type and ABHA
                // address.
                html = html + "<tr> <td style='width:15%' class='normal1'>UHID:</td><td style='text-align:left; width:40%' class='normal'>" + goodnum + "</td> <td style='width:20%' class='normal1'>Birthdate.:</td><td style='text-align:left; width:26%' class='normal'> " + date23 + "</td></tr>";
                html = html + "<tr> <td style='width:15%' class='normal1'>Patient Name:</td><td style='text-align:left; width:40%' class='normal'>" + patientname + "</td> <td style='width:20%' class='normal1'>Doctor Name: </td><td style='text-align:left; width:26%' class='normal'> " + piu + "</td></tr>";
                html = html + "<tr> <td style='width:15%' class='normal1'>Guardian:</td><td style='text-align:left; width:40%' class='normal'>" + remark + "</td> <td style='width:20%' class='normal1'> Admission Date: </td><td style='text-align:left; width:26%' class='normal'>" + currentdate1 + "</td></tr>";
                html = html + "<tr> <td style='width:15%' class='normal1'>Gender:</td><td style='text-align:left; width:40%' class='normal'>" + age + "</td><td style='width:20%' class='normal1'>Discharge Date:</td><td style='text-align:left; width:26%' class='normal'> " + dischargedate + "</td></tr>";
                html = html + "<tr> <td style='width:15%' class='normal1'>Contact No:</td><td style='text-align:left; width:40%' class='normal'>" + patientmnumber + "</td><td style='width:20%' class='normal1'>Discharge Type:</td><td style='text-align:left; width:26%' class='normal'> " + dischargetype + "</td></tr>";
                html = html + "<tr> <td style='width:15%' class='normal1'>ABHA No.:</td><td style='text-align:left; width:40%' class='normal'>" + nu + "</td><td style='width:20%' class='normal1'>ABHA Address:</td><td style='text-align:left; width:26%' class='normal'> " + copy + "</td></tr>";
                // The address spans the three remaining columns so long addresses are not squeezed
                // into the 40% value cell.
                html = html + "<tr> <td style='width:15%' class='normal1'>Address:</td><td style='text-align:left; width:80%' colspan='3' class='normal'>" + address + "</td></tr>";
                html = html + "<tr> <td colspan='4' style='border-bottom:1px solid black;'></td></tr>";

                // One pass per head row. A head whose status matches none of the branches below
                // adds nothing to the report.
                for (int h = 0; h < dsheads.Tables[0].Rows.Count; h++)
                {
                    // The head text is encoded once and reused as the bold heading of whichever
                    // section this row produces. headstatus is compared as an exact string, so "1"
                    // matches but "01" does not.
                    string head = WebUtility.HtmlEncode(dsheads.Tables[0].Rows[h]["Head"].ToString());
                    string headstatus = dsheads.Tables[0].Rows[h]["status"].ToString();
                    if (head == "....")
                    {
                        add = "select distinct t1.Name,t.resulat from tbldischagetonexaminationdetails t inner join tblcheckup t1 on(t.checkup=t1.Id) where t.patientid=@recpitid and t.FinancialYear=@session";
                        if (con.State == ConnectionState.Closed)
                        {
                            con.Open();
                        }
                        DataSet dtfinding = new DataSet();
                        cmd = new SqlCommand(add, con);
                        cmd.Parameters.AddWithValue("@recpitid", recpitid);
                        cmd.Parameters.AddWithValue("@session", Global.Activesession ?? "");
                        SqlDataAdapter sda = new SqlDataAdapter(cmd);
                        sda.Fill(dtfinding);
                        if (dtfinding != null && dtfinding.Tables[0].Rows.Count != 0)
                        {
                            string findings = "";
                            for (int j = 0; j < dtfinding.Tables[0].Rows.Count; j++)
                            {
                                string name = WebUtility.HtmlEncode(dtfinding.Tables[0].Rows[j]["Name"].ToString());
                                string result = WebUtility.HtmlEncode(dtfinding.Tables[0].Rows[j]["resulat"].ToString());
                                if (name != "" || result != "")
                                {
                                    if (findings == "")
                                    {
                                        findings = name + " " + result;
                                    }
                                    else
                                    {
                                        findings = findings + "," + name + " " + result;
                                    }
                                }
                            }
                            html = html + " <tr class='normal1'><td style='width:90%' colspan='4'><b>KEY FINDING ON PHYSICAL EXAMINATION AT THE TIME OF ADMISSION</b></td></tr>";
                            html = html + " <tr class='normal1'><td style='width:90%; text-align:left;' colspan='4'>" + findings + "</td></tr>";
                        }
                    }
                    else if (headstatus == "1")
                    {
                        try
                        {
                            // Diagnoses for the patient, de-duplicated by name. Unlike the other
                            // sections, this query is filtered only by patient id, not by
                            // @session.
                            add = "select distinct t1.dignosis as 'diagnosis' from tblDischargediagnosis t inner join tbldiagnosisprovisional t1 on(t.dignosisname=t1.id) where t.patientid=@recpitid";
                            if (con.State == ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            DataSet dtsection = new DataSet();
                            cmd = new SqlCommand(add, con);
                            cmd.Parameters.AddWithValue("@recpitid", recpitid);
                            SqlDataAdapter sda = new SqlDataAdapter(cmd);
                            sda.Fill(dtsection);
                            // Each non-empty value becomes its own row, and the heading row is
                            // written together with row index 0. For example, rows "A" and "B"
                            // produce the heading row, then "A", then "B". With no rows the
                            // section is left out entirely.
                            if (dtsection != null && dtsection.Tables[0].Rows.Count != 0)
                            {
                                for (int z = 0; z < dtsection.Tables[0].Rows.Count; z++)
                                {
                                    string text = WebUtility.HtmlEncode(dtsection.Tables[0].Rows[z]["diagnosis"].ToString());
                                    if (text != "")
                                    {
                                        if (z == 0)
                                        {
                                            html = html + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + head + "</b></td></tr>";
                                            html = html + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + text + " </td></tr>";
                                        }
                                        else
                                        {
                                            html = html + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + text + " </td></tr>";
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                    else if (headstatus == "2")
                    {
                        try
                        {
                            // This branch and every later one skip the connection state check.
                            // They depend on the connection having been left open by the earlier
                            // blocks, since Fill on an open connection leaves it open.
                            add = "select Distinct t1.text from tbldischargesurgicalprocedure t inner join zzztblSURGICALPRO t1 on(t.patientdiagnosis=t1.id) where t.patientid=@recpitid and t.FinancialYear=@session";
                            DataSet dtsection = new DataSet();
                            cmd = new SqlCommand(add, con);
                            cmd.Parameters.AddWithValue("@recpitid", recpitid);
                            cmd.Parameters.AddWithValue("@session", Global.Activesession ?? "");
                            SqlDataAdapter sda = new SqlDataAdapter(cmd);
                            sda.Fill(dtsection);
                            if (dtsection != null && dtsection.Tables[0].Rows.Count != 0)
                            {
                                for (int z = 0; z < dtsection.Tables[0].Rows.Count; z++)
                                {
                                    string text = WebUtility.HtmlEncode(dtsection.Tables[0].Rows[z]["text"].ToString());
                                    if (text != "")
                                    {
                                        if (z == 0)
                                        {
                                            html = html + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + head + "</b></td></tr>";
                                            html = html + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + text + " </td></tr>";
                                        }
                                        else
                                        {
                                            html = html + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + text + " </td></tr>";
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                    else if (headstatus == "3")
                    {
                        try
                        {
                            // The symptom names recorded for the patient in the active session,
                            // joined to tblsymptionmaster by id.
                            add = "select Distinct t1.Symptiomname from tbldischargefinaltablewithdoctorfindinP t inner join tblsymptionmaster t1 on(t.patientdiagnosis=t1.id) where t.patientid=@recpitid and t.FinancialYear=@session";
                            DataSet dtsection = new DataSet();
                            cmd = new SqlCommand(add, con);
                            cmd.Parameters.AddWithValue("@recpitid", recpitid);
                            cmd.Parameters.AddWithValue("@session", Global.Activesession ?? "");
                            SqlDataAdapter sda = new SqlDataAdapter(cmd);
                            sda.Fill(dtsection);
                            if (dtsection != null && dtsection.Tables[0].Rows.Count != 0)
                            {
                                for (int z = 0; z < dtsection.Tables[0].Rows.Count; z++)
                                {
                                    string text = WebUtility.HtmlEncode(dtsection.Tables[0].Rows[z]["Symptiomname"].ToString());
                                    if (text != "")
                                    {
                                        if (z == 0)
                                        {
                                            html = html + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + head + "</b></td></tr>";
                                            html = html + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + text + " </td></tr>";
                                        }
                                        else
                                        {
                                            html = html + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + text + " </td></tr>";
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                    else if (headstatus == "4")
                    {
                        try
                        {
                            // Investigations for the patient. In this table the session column is
                            // spelled Finaalyear, not FinancialYear.
                            add = "select Distinct t1.investigation from a11atbldischargeinvestigation t inner join a1investigation t1 on(t.investigationid=t1.id) where t.patientid=@recpitid and t.Finaalyear=@session";
                            DataSet dtsection = new DataSet();
                            cmd = new SqlCommand(add, con);
                            cmd.Parameters.AddWithValue("@recpitid", recpitid);
                            cmd.Parameters.AddWithValue("@session", Global.Activesession ?? "");
                            SqlDataAdapter sda = new SqlDataAdapter(cmd);
                            sda.Fill(dtsection);
                            if (dtsection != null && dtsection.Tables[0].Rows.Count != 0)
                            {
                                for (int z = 0; z < dtsection.Tables[0].Rows.Count; z++)
                                {
                                    string text = WebUtility.HtmlEncode(dtsection.Tables[0].Rows[z]["investigation"].ToString());
                                    if (text != "")
                                    {
                                        if (z == 0)
                                        {
                                            html = html + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + head + "</b></td></tr>";
                                            html = html + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + text + " </td></tr>";
                                        }
                                        else
                                        {
                                            html = html + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + text + " </td></tr>";
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                    else if (headstatus == "5")
                    {
                        try
                        {
                            // Hospital-course entries for the patient in the active session, read
                            // from the master table's stattusofpatientcoursehospital column.
                            add = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltable t inner join statusofcourseinhospital t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@recpitid and t.FinancialYear=@session";
                            DataSet dtsection = new DataSet();
                            cmd = new SqlCommand(add, con);
                            cmd.Parameters.AddWithValue("@recpitid", recpitid);
                            cmd.Parameters.AddWithValue("@session", Global.Activesession ?? "");
                            SqlDataAdapter sda = new SqlDataAdapter(cmd);
                            sda.Fill(dtsection);
                            if (dtsection != null && dtsection.Tables[0].Rows.Count != 0)
                            {
                                for (int z = 0; z < dtsection.Tables[0].Rows.Count; z++)
                                {
                                    string text = WebUtility.HtmlEncode(dtsection.Tables[0].Rows[z]["stattusofpatientcoursehospital"].ToString());
                                    if (text != "")
                                    {
                                        if (z == 0)
                                        {
                                            html = html + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + head + "</b></td></tr>";
                                            html = html + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + text + " </td></tr>";
                                        }
                                        else
                                        {
                                            html = html + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + text + " </td></tr>";
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                    else if (headstatus == "6")
                    {
                        try
                        {
                            // DISTINCT is applied to the value after the cast to varchar(max). The
                            // alias keeps the column name that the loop reads back.
                            add = "select distinct cast (t1.conditiondischargemasted as Varchar(max)) as 'conditiondischargemasted' from a11atbldischargeconditionondischarge t inner join a11aconditionondischargemaster t1 on(t.conditionondischargeid=t1.id) where t.patientid=@recpitid and t.Finaalyear=@session";
                            DataSet dtsection = new DataSet();
                            cmd = new SqlCommand(add, con);
                            cmd.Parameters.AddWithValue("@recpitid", recpitid);
                            cmd.Parameters.AddWithValue("@session", Global.Activesession ?? "");
                            SqlDataAdapter sda = new SqlDataAdapter(cmd);
                            sda.Fill(dtsection);
                            if (dtsection != null && dtsection.Tables[0].Rows.Count != 0)
                            {
                                for (int z = 0; z < dtsection.Tables[0].Rows.Count; z++)
                                {
                                    string text = WebUtility.HtmlEncode(dtsection.Tables[0].Rows[z]["conditiondischargemasted"].ToString());
                                    if (text != "")
                                    {
                                        if (z == 0)
                                        {
                                            html = html + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + head + "</b></td></tr>";
                                            html = html + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + text + " </td></tr>";
                                        }
                                        else
                                        {
                                            html = html + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + text + " </td></tr>";
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                    else if (headstatus == "7")
                    {
                        try
                        {
                            // This query has no DISTINCT, so repeated entries print as repeated
                            // rows. This and the following sections use 100% cell widths instead
                            // of 90%.
                            add = "select t1.stattusofpatientcoursehospital from tbldischargefinaltablefamilyhistory t inner join tblfamilyhisory t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@recpitid and t.FinancialYear=@session";
                            DataSet dtsection = new DataSet();
                            cmd = new SqlCommand(add, con);
                            cmd.Parameters.AddWithValue("@recpitid", recpitid);
                            cmd.Parameters.AddWithValue("@session", Global.Activesession ?? "");
                            SqlDataAdapter sda = new SqlDataAdapter(cmd);
                            sda.Fill(dtsection);
                            if (dtsection != null && dtsection.Tables[0].Rows.Count != 0)
                            {
                                for (int z = 0; z < dtsection.Tables[0].Rows.Count; z++)
                                {
                                    string text = WebUtility.HtmlEncode(dtsection.Tables[0].Rows[z]["stattusofpatientcoursehospital"].ToString());
                                    if (text != "")
                                    {
                                        if (z == 0)
                                        {
                                            html = html + " <tr class='normal1'><td style='width:100%' colspan='4'><b>" + head + "</b></td></tr>";
                                            html = html + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + text + " </td></tr>";
                                        }
                                        else
                                        {
                                            html = html + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + text + " </td></tr>";
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                    else if (headstatus == "8")
                    {
                        try
                        {
                            // The alias differs in case from the name read in the loop, but
                            // DataRow lookup ignores case, so "stattusofpatientcoursehospital"
                            // still resolves.
                            add = "select Distinct cast (t1.stattusofpatientcoursehospital as Varchar(max)) as 'Stattusofpatientcoursehospital' from tbldischargefinaltablefinaldiagnosisdetails t inner join tblfinaldiagnosisdetailsnew t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@recpitid and t.FinancialYear=@session";
                            DataSet dtsection = new DataSet();
                            cmd = new SqlCommand(add, con);
                            cmd.Parameters.AddWithValue("@recpitid", recpitid);
                            cmd.Parameters.AddWithValue("@session", Global.Activesession ?? "");
                            SqlDataAdapter sda = new SqlDataAdapter(cmd);
                            sda.Fill(dtsection);
                            if (dtsection != null && dtsection.Tables[0].Rows.Count != 0)
                            {
                                for (int z = 0; z < dtsection.Tables[0].Rows.Count; z++)
                                {
                                    string text = WebUtility.HtmlEncode(dtsection.Tables[0].Rows[z]["stattusofpatientcoursehospital"].ToString());
                                    if (text != "")
                                    {
                                        if (z == 0)
                                        {
                                            html = html + " <tr class='normal1'><td style='width:100%' colspan='4'><b>" + head + "</b></td></tr>";
                                            html = html + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + text + " </td></tr>";
                                        }
                                        else
                                        {
                                            html = html + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + text + " </td></tr>";
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                    else if (headstatus == "9")
                    {
                        try
                        {
                            // Summary-of-investigation entries for the patient and session, from
                            // the tbldischargefinaltablesummaryofinvestigatinew9 detail table.
                            add = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablesummaryofinvestigatinew9 t inner join tblsummaryofinvestiagan9new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@recpitid and t.FinancialYear=@session";
                            DataSet dtsection = new DataSet();
                            cmd = new SqlCommand(add, con);
                            cmd.Parameters.AddWithValue("@recpitid", recpitid);
                            cmd.Parameters.AddWithValue("@session", Global.Activesession ?? "");
                            SqlDataAdapter sda = new SqlDataAdapter(cmd);
                            sda.Fill(dtsection);
                            if (dtsection != null && dtsection.Tables[0].Rows.Count != 0)
                            {
                                for (int z = 0; z < dtsection.Tables[0].Rows.Count; z++)
                                {
                                    string text = WebUtility.HtmlEncode(dtsection.Tables[0].Rows[z]["stattusofpatientcoursehospital"].ToString());
                                    if (text != "")
                                    {
                                        if (z == 0)
                                        {
                                            html = html + " <tr class='normal1'><td style='width:100%' colspan='4'><b>" + head + "</b></td></tr>";
                                            html = html + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + text + " </td></tr>";
                                        }
                                        else
                                        {
                                            html = html + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + text + " </td></tr>";
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                    else if (headstatus == "10")
                    {
                        try
                        {
                            // Course-in-hospital entries from the table pair
                            // tbldischargefinaltablecourseinthehosoptianew10 and
                            // tblcourseinthehospiral10new, filtered like the other sections by
                            // patient and session.
                            add = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablecourseinthehosoptianew10 t inner join  tblcourseinthehospiral10new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@recpitid and t.FinancialYear=@session";
                            DataSet dtsection = new DataSet();
                            cmd = new SqlCommand(add, con);
                            cmd.Parameters.AddWithValue("@recpitid", recpitid);
                            cmd.Parameters.AddWithValue("@session", Global.Activesession ?? "");
                            SqlDataAdapter sda = new SqlDataAdapter(cmd);
                            sda.Fill(dtsection);
                            if (dtsection != null && dtsection.Tables[0].Rows.Count != 0)
                            {
                                for (int z = 0; z < dtsection.Tables[0].Rows.Count; z++)
                                {
                                    string text = WebUtility.HtmlEncode(dtsection.Tables[0].Rows[z]["stattusofpatientcoursehospital"].ToString());
                                    if (text != "")
                                    {
                                        if (z == 0)
                                        {
                                            html = html + " <tr class='normal1'><td style='width:100%' colspan='4'><b>" + head + "</b></td></tr>";
                                            html = html + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + text + " </td></tr>";
                                        }
                                        else
                                        {
                                            html = html + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + text + " </td></tr>";
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                    else if (headstatus == "11")
                    {
                        try
                        {
                            // Discharge detail entries for the patient and session; rendered the
                            // same way as the other sections.
                            add = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltabledischargedetailsdnew11 t inner join tbldischargedetailsd11new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@recpitid and t.FinancialYear=@session";
                            DataSet dtsection = new DataSet();
                            cmd = new SqlCommand(add, con);
                            cmd.Parameters.AddWithValue("@recpitid", recpitid);
                            cmd.Parameters.AddWithValue("@session", Global.Activesession ?? "");
                            SqlDataAdapter sda = new SqlDataAdapter(cmd);
                            sda.Fill(dtsection);
                            if (dtsection != null && dtsection.Tables[0].Rows.Count != 0)
                            {
                                for (int z = 0; z < dtsection.Tables[0].Rows.Count; z++)
                                {
                                    string text = WebUtility.HtmlEncode(dtsection.Tables[0].Rows[z]["stattusofpatientcoursehospital"].ToString());
                                    if (text != "")
                                    {
                                        if (z == 0)
                                        {
                                            html = html + " <tr class='normal1'><td style='width:100%' colspan='4'><b>" + head + "</b></td></tr>";
                                            html = html + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + text + " </td></tr>";
                                        }
                                        else
                                        {
                                            html = html + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + text + " </td></tr>";
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                }
                // Closes the patient grid table and its wrapper cell, which also contain all the
                // section rows.
                html = html + "</tbody></table></div></td></tr>";

                try
                {
                    // Discharge medicines for the patient and session, joined to the medicine
                    // master and the dosage table. Ordering by madicinedetaislid keeps the rows in
                    // their stored id order. The dosage text is aliased Nooftimes, and Status7 is
                    // aliased 'No of Days'.
                    add = "select  (t1.Medicinename) as 'Medicinename',t3.Dosage as 'Nooftimes',t.Status7 as 'No of Days',t.status5,t.status6 from tbldischagetmedicicaldetails t inner join medicinemaster t1 on (t.medicineid=t1.id) inner join tbldosage t3 on(t.Disageid=t3.Id) where t.patientid=@recpitid and t.FinancialYear=@session order by t.madicinedetaislid";
                    DataSet dtmedicine = new DataSet();
                    cmd = new SqlCommand(add, con);
                    cmd.Parameters.AddWithValue("@recpitid", recpitid);
                    cmd.Parameters.AddWithValue("@session", Global.Activesession ?? "");
                    SqlDataAdapter sda = new SqlDataAdapter(cmd);
                    sda.Fill(dtmedicine);
                    // The medicine table is added only when at least one row comes back. Its
                    // wrapper is closed after the loop, so the markup stays balanced.
                    if (dtmedicine != null && dtmedicine.Tables[0].Rows.Count != 0)
                    {
                        html = html + "<tr><td colspan='4'><div><table style='width:100%;' border='0' cellspacing='0'><tbody>";
                        for (int z = 0; z < dtmedicine.Tables[0].Rows.Count; z++)
                        {
                            string medicinename = WebUtility.HtmlEncode(dtmedicine.Tables[0].Rows[z]["Medicinename"].ToString());
                            string dosage = WebUtility.HtmlEncode(dtmedicine.Tables[0].Rows[z]["Nooftimes"].ToString());
                            string days = WebUtility.HtmlEncode(dtmedicine.Tables[0].Rows[z]["No of Days"].ToString());
                            // status5 is printed under Route and status6 under Frequency. The
                            // dosage column comes from tbldosage.Dosage.
                            string route = WebUtility.HtmlEncode(dtmedicine.Tables[0].Rows[z]["status5"].ToString());
                            string frequency = WebUtility.HtmlEncode(dtmedicine.Tables[0].Rows[z]["status6"].ToString());
                            // A row is dropped only when both the name and the days are empty. For
                            // example, a name with no days still prints, with a blank Days cell.
                            if (days != "" || medicinename != "")
                            {
                                // The section heading and the five-column header are written
                                // together with the first medicine row, in the same way as the
                                // section loop above.
                                if (z == 0)
                                {
                                    html = html + "<tr><td style='text-align:left;' width='58%' class='normal1'>TREATMENT ADVISED ON DISCHARGE</td></tr>";
                                    html = html + "<tr><td style='text-align:left;' width='58%' class='normal1'>Medicine Name</td><td style='text-align:left;' width='10%' class='normal1'>Route</td><td style='text-align:left;' width='12%' class='normal1'>Frequency</td><td style='text-align:left;' width='10%' class='normal1'>Dosage</td><td style='text-align:left;' width='10%' class='normal1'>Days</td></tr>";
                                    html = html + "<tr><td style='text-align:left;' width='58%' class='normal'>" + medicinename + "</td><td style='text-align:left;' width='10%' class='normal'>" + route + "</td><td style='text-align:left;' width='12%' class='normal'>" + frequency + "</td><td style='text-align:left;' width='10%' class='normal'>" + dosage + "</td><td style='text-align:left;' width='10%' class='normal'>" + days + "</td></tr>";
                                }
                                else
                                {
                                    html = html + "<tr><td style='text-align:left;' width='58%' class='normal'>" + medicinename + "</td><td style='text-align:left;' width='10%' class='normal'>" + route + "</td><td style='text-align:left;' width='12%' class='normal'>" + frequency + "</td><td style='text-align:left;' width='10%' class='normal'>" + dosage + "</td><td style='text-align:left;' width='10%' class='normal'>" + days + "</td></tr>";
                                }
                            }
                        }
                        html = html + "</tbody></table></div></td></tr>";
                    }
                }
                catch { }

                // Printed only when the discharge query returned a next appointment date; a NULL
                // date or no discharge row leaves it out.
                if (nextappointment != "")
                {
                    html = html + " <tr class='normal1'><td style='width:100%; text-align:left;' colspan='4'>Next Appointment Date</td></tr>";
                    html = html + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + nextappointment + " </td></tr>";
                }
                // Closes the patient_details table opened before the patient grid.
                html = html + "</tbody></table></td></tr>";
                // A bordered sign-off table with empty cells to be filled in by hand. The rowspans
                // group two rows (name, signature) under the consultant and three (name,
                // signature, mobile) under the patient or attendant.
                html = html + "<tr><td colspan='4'><div><table style='width:100%;' border='1'><tbody>";
                html = html + "<tr ><td style='text-align:left;' width='40%' class='normal1' rowspan='2'> Treating Consultant / Authorized Team Doctor</td><td style='text-align:center;' width='10%' class='normal1'>Name</td><td style='text-align:center;' width='50%' class='normal1'></td></tr>";
                html = html + "<tr><td style='text-align:center;' width='10%' class='normal1'> Signature</td><td style='text-align:center;' width='50%' class='normal1'></td></tr>";
                html = html + "<tr ><td style='text-align:left;' width='40%' class='normal1' rowspan='3'>Patient / Attendant</td><td style='text-align:center;' width='10%' class='normal1'>Name</td><td style='text-align:center;' width='50%' class='normal1'></td></tr>";
                html = html + "<tr><td style='text-align:center;' width='10%' class='normal1'> Signature</td> <td style='text-align:center;' width='50%' class='normal1'></td></tr>";
                html = html + "<tr><td style='text-align:center;' width='10%' class='normal1'> Mobile</td> <td style='text-align:center;' width='50%' class='normal1'></td></tr>";
                html = html + "</tbody></table></div></td></tr>";
                // The footer adds two non-breaking-space rows for spacing, then a line with the
                // preparer and the facility name.
                html = html + "<tr><td colspan='4'><div><table style='width:100%;' border='0'><tbody>";
                html = html + "<tr><td style='text-align:left;' width='80%' colspan='5'><b>&nbsp;</b></td></tr>";
                html = html + "<tr><td style='text-align:left;' width='80%' colspan='5'><b>&nbsp;</b></td></tr>";
                // The preparer name is whatever Global.User_FullName holds at call time, encoded
                // here. labname was already encoded when it was read.
                html = html + "<tr><td style='text-align:left;' width='5%' class='normal1' colspan='2'>Prepare By:" + WebUtility.HtmlEncode(Global.User_FullName) + "</td><td style='text-align:right;' width='60%' colspan='3' class='normal1'> For " + labname.ToString() + "</td></tr>";
                html = html + "</tbody></table></div></td></tr>";
                // Closes the outer thead and table, the wrapper divs, the form and the document,
                // in the reverse order they were opened.
                html = html + " </thead></table>  </div></div>    </div>    </form></body></html>";
            }
            catch { }
            // Closing again is harmless, and the using declaration also disposes the connection
            // when the method exits.
            con.Close();
            // Runs even after a failure, so an empty or partial html still produces a PDF. The
            // result replaces the field's previous value on every call. The converter also
            // receives the file name "DischargeSummary.pdf" and a null third argument.
            pdfbytefepriscriptionrecorfdFinalpdfonle = HtmltoPDF.ValnelorPDF.GeneratePdfFromHtml(html.ToString(), "DischargeSummary.pdf", null);

        }


    }
}
