/*
 * Turns one reception-detail id into a printable discharge summary PDF through a single controller
 * action. The action reads patient, doctor, hospital-profile and discharge rows over one shared
 * SqlConnection. It then walks the a100 section list in status order, runs one query per section
 * and appends table rows to a growing HTML string. The HTML is built in a fixed page order:
 * hospital header, patient grid, configured sections, medicines, next appointment, signature block
 * and footer. Moving an append therefore moves that content on the page. Only the finished string
 * goes to ValnelorPDF.GeneratePdf, whose bytes are returned and whose Base64 text is kept in
 * pdfbyteforsavetimepdf.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using HtmltoPDF;


namespace WebApplication1.Controllers
{
    public partial class DischargeController : Controller
    {
        /// <summary>
        /// Builds the discharge summary for the reception-detail id in data1. It runs a series of
        /// queries, concatenates one HTML document, renders it to PDF, keeps the Base64 form in
        /// pdfbyteforsavetimepdf and returns the bytes as a download. Each query sits in its own
        /// empty catch, so a failing query leaves only its part of the page blank and the rest
        /// still renders. When the outer try fails, the outer catch returns a server error and
        /// no PDF is generated.
        /// </summary>
        public IActionResult IPDPriscriptionreportnewreportsavetime(String data1)
        {
            // GetConnectionString reads the DatabaseConnection entry of the ConnectionStrings
            // configuration section. Every query below runs on the single connection built from
            // this value.
            string connectionstringreport = _configuration.GetConnectionString("DatabaseConnection");
            // Declared outside the try so that the PDF call after the finally block can read the
            // finished string.
            string html = "";
            // Created before the try so that the finally block can dispose it on both the success
            // path and the 500 path. Some blocks below open it only when it is Closed. The rest
            // rely on SqlDataAdapter.Fill, which opens a closed connection for the call and closes
            // it again afterwards.
            Microsoft.Data.SqlClient.SqlConnection cone = new Microsoft.Data.SqlClient.SqlConnection(connectionstringreport);

            // Exceptions that no inner try catches land in the catch below and produce the 500
            // response. These include a null data1, a failure of the physical-examination query,
            // and reading dsnd8.Tables[0] when the section-list query produced no table.
            try
            {
                // Round-trips the current time through the current culture's short date string,
                // which drops the time part, then formats it as yyyy-MM-dd. Parsing uses the same
                // culture that wrote the string, so the result is today's date with a zero-padded
                // month and day.
                string currentdate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();

                // If data1 is null, ToString throws here. The outer catch takes that and returns a
                // server error.
                string s = data1.ToString();
                // Concatenating with an empty string turns a null Global.Activesession into an
                // empty string. The value filters the physical-examination query, the status 2 to
                // 11 section queries and the medicine query. The patient, doctor, discharge and
                // status 1 queries do not use it.
                String financialyear = "" + Global.Activesession;
                // All patient and hospital values start as empty strings. When a query fails or
                // finds no row, its cells in the HTML print blank instead of throwing.
                String givendate_brn = "";
                String weight = "";

                String date = "";
                String age1 = "";
                String address_1 = "";
                String datec = "";
                String lab_name = "";
                String add = "";
                String ph = "";
                String e_mail = "";
                String web_site = "";

                String statusfi1 = "";
                String sql = "";
                SqlCommand cmd;
                DataSet ds = new DataSet();

                String pancard = "";
                String voteridcard = "";
                String goudno = "";
                String Patientname = "";
                String phno = "";
                String opdnoipdno = "";
                String Status2 = "";
                String remark = "";
                String statusn1 = "";
                String adharcard = "";
                String statusn3 = "";
                String statusn4 = "";
                String statusn5 = "";
                String statusb1 = "";

                // Receives the patient row. The query joins tblreception_detail (alias t) to
                // tblreception (alias t1) on repid and selects by rep_detailid, so s picks exactly
                // one reception-detail row and its parent reception row.
                System.Data.DataSet dsnpatient1 = new System.Data.DataSet();
                try
                {
                    // Several columns are renamed in the select: abhanumber comes back as pancard,
                    // abhaaddress as voteridcard, checkdate as birth and sex as age. The reads
                    // below use these aliases, so renaming one here means changing its read as
                    // well. The date alias joins the dd-MM-yyyy Currentdate, a space and the Time
                    // column.
                    sql = @"select FORMAT(t1.checkdate,'dd-MM-yyyy') as 'birth',t.abhaaddress as 'voteridcard',t.abhanumber as 'pancard',CONCAT(FORMAT(t.Currentdate,'dd-MM-yyyy'),' ',t.Time) as 'date',t.weight,t.statusn3,t.statusn4,t.statusn5,t.statusb1,statusn1,t1.adharcard,t.opdnoipdno,t.Status2,t1.remark,t.goudno,FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',t1.Patientname,t1.phno,t1.address,t1.sex as 'age' from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@s";


                    // Open only when Closed, because calling Open on a connection that is already
                    // open throws InvalidOperationException.
                    if (cone.State == ConnectionState.Closed)
                    {
                        cone.Open();
                    }
                    cmd = new SqlCommand(sql, cone);
                    // AddWithValue infers an NVarChar parameter from the string. Binding s as a
                    // parameter keeps the request text out of the SQL statement itself.
                    cmd.Parameters.AddWithValue("@s", s);


                    // The connection is already open at this point, so Fill leaves it open for the
                    // next block instead of closing it.
                    SqlDataAdapter dapn = new SqlDataAdapter(cmd);
                    // A successful Fill adds one table even when no rows match, so Tables[0]
                    // exists afterwards. If Fill throws, the empty catch leaves every patient
                    // value empty.
                    dapn.Fill(dsnpatient1);


                    // Only the first row is read. Rows.Count > 0 guards the Rows[0] access, and
                    // with zero rows every patient value stays empty.
                    if (dsnpatient1 != null && dsnpatient1.Tables[0].Rows.Count > 0)
                    {
                        // HtmlEncode turns characters such as <, > and & into entities, so a
                        // stored value prints as text and cannot open or close tags in the
                        // concatenated HTML. For example, a value A&B becomes A&amp;B.
                        pancard = WebUtility.HtmlEncode(dsnpatient1.Tables[0].Rows[0]["pancard"].ToString());
                        voteridcard = WebUtility.HtmlEncode(dsnpatient1.Tables[0].Rows[0]["voteridcard"].ToString());

                        goudno = WebUtility.HtmlEncode(dsnpatient1.Tables[0].Rows[0]["goudno"].ToString());
                        Patientname = WebUtility.HtmlEncode(dsnpatient1.Tables[0].Rows[0]["Patientname"].ToString());
                        // date takes today's formatted date from currentdate, not a column of the
                        // row.
                        date = currentdate;
                        phno = WebUtility.HtmlEncode(dsnpatient1.Tables[0].Rows[0]["phno"].ToString());
                        age1 = WebUtility.HtmlEncode(dsnpatient1.Tables[0].Rows[0]["age"].ToString());
                        address_1 = WebUtility.HtmlEncode(dsnpatient1.Tables[0].Rows[0]["address"].ToString());
                        opdnoipdno = dsnpatient1.Tables[0].Rows[0]["opdnoipdno"].ToString();
                        Status2 = dsnpatient1.Tables[0].Rows[0]["Status2"].ToString();
                        remark = WebUtility.HtmlEncode(dsnpatient1.Tables[0].Rows[0]["remark"].ToString());
                        statusn1 = dsnpatient1.Tables[0].Rows[0]["statusn1"].ToString();
                        adharcard = dsnpatient1.Tables[0].Rows[0]["adharcard"].ToString();

                        weight = dsnpatient1.Tables[0].Rows[0]["weight"].ToString();
                        statusn3 = dsnpatient1.Tables[0].Rows[0]["statusn3"].ToString();

                        statusn4 = dsnpatient1.Tables[0].Rows[0]["statusn4"].ToString();

                        statusn5 = dsnpatient1.Tables[0].Rows[0]["statusn5"].ToString();

                        statusb1 = dsnpatient1.Tables[0].Rows[0]["statusb1"].ToString();
                        // datec fills the Admission Date cell and givendate_brn the Birthdate
                        // cell. Both arrive already formatted as dd-MM-yyyy by the SQL, and datec
                        // also carries the Time text.
                        datec = WebUtility.HtmlEncode(dsnpatient1.Tables[0].Rows[0]["date"].ToString());
                        givendate_brn = WebUtility.HtmlEncode(dsnpatient1.Tables[0].Rows[0]["birth"].ToString());
                    }

                }
                catch
                { }



                String doctorspeically = "";

                string doctorname = "";
                string doctoreducation = "";
                string doctorregd = "";
                // dsn1 receives the doctor data: treatment-detail rows whose Recptid equals s,
                // joined to tblteacherreg on doctorid = RegNO and to tbltreatmentmaster on
                // treatmentid = Id. The inner joins drop any treatment row whose doctor or
                // treatment has no match.
                DataSet dsn1 = new DataSet();
                try
                {
                    sql = @"select t1.Name,t1.Eduquali,t1.Registrationno,t2.Treatmentname from tblreceptiontreatmentdetails t inner join tblteacherreg t1 on (t.doctorid=t1.RegNO) inner join tbltreatmentmaster t2 on (t.treatmentid=t2.Id) where t.Recptid=@s";

                    if (cone.State == ConnectionState.Closed)
                    {
                        cone.Open();
                    }
                    cmd = new SqlCommand(sql, cone);
                    cmd.Parameters.AddWithValue("@s", s);


                    SqlDataAdapter da1 = new SqlDataAdapter(cmd);
                    da1.Fill(dsn1);


                    // Only row 0 is used. The query has no ORDER BY, so when several treatment
                    // rows match, SQL Server guarantees no order, and the doctor shown is
                    // whichever row comes back first.
                    if (dsn1 != null && dsn1.Tables[0].Rows.Count > 0)
                    {

                        // Of the doctor values, only the name goes into the patient grid, so only
                        // it is encoded here.
                        doctorname = WebUtility.HtmlEncode(dsn1.Tables[0].Rows[0]["Name"].ToString());
                        doctoreducation = dsn1.Tables[0].Rows[0]["Eduquali"].ToString();
                        doctorregd = dsn1.Tables[0].Rows[0]["Registrationno"].ToString();
                        doctorspeically = dsn1.Tables[0].Rows[0]["Treatmentname"].ToString();


                    }
                }
                catch
                { }


                // Hospital letterhead: the first tbllab_profile row whose Statusofdepartment is
                // 'ALL'. No id parameter is involved, so every summary gets the same header.
                try
                {
                    // SQL Server CONCAT treats NULL as an empty string and adds no separator, so
                    // street, city, state and pincode run together. Values A and B give AB. Phone
                    // and Mobile are joined the same way into one phone string.
                    sql = @"SELECT t.Lab_name,concat(t.street,t.city,t.state,t.pincode) as 'address',concat(t.Phone,t.Mobile) as 'phone',t.email as 'email',t.web_site, t.Statusofdepartment, t.Statusfi1, t.[20newrecord5], t.Hospitalregtationno, t.Panno, t.[20newrecord1], t.logo_image, t.nabhlogo FROM   tbllab_profile t where Statusofdepartment='ALL'";

                    if (cone.State == ConnectionState.Closed)
                    {
                        cone.Open();
                    }
                    cmd = new SqlCommand(sql, cone);
                    SqlDataAdapter dap2 = new SqlDataAdapter(cmd);
                    // With no parameter, Fill returns every profile row with that department
                    // status, and only row 0 reaches the page.
                    dap2.Fill(ds);



                    if (ds != null && ds.Tables[0].Rows.Count > 0)
                    {
                        // Each profile value is encoded because it goes straight into the
                        // letterhead rows. lab_name is also reused unencoded in the footer, which
                        // relies on this step.
                        lab_name = WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["Lab_name"].ToString());
                        statusfi1 = WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["statusfi1"].ToString());

                        add = WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["address"].ToString());


                        ph = WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["phone"].ToString());
                        e_mail = WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["email"].ToString());

                        web_site = WebUtility.HtmlEncode(ds.Tables[0].Rows[0]["web_site"].ToString());


                    }


                    // The connection is closed after the profile read. The discharge and
                    // section-list blocks reopen it through their Closed checks, and Fill covers
                    // the blocks without one. If this block throws before reaching Close, the
                    // connection stays open, which those checks also handle.
                    cone.Close();

                }



                catch
                { }


                // Discharge details for the same id. The inner join with tblreception_detail and
                // the test t1.Status='6' return a row only when the reception-detail row has that
                // status. Otherwise dod, Status4 and nextappointment stay empty, the Discharge
                // Date and Discharge Type cells print blank, and the next-appointment rows are
                // skipped.
                DataSet dsn11 = new DataSet();
                String dod = "";
                String dateofoperation = "";
                String Status4 = "";
                String nextappointment = "";


                try
                {
                    // dod joins the dd-MM-yyyy discharge date, a hyphen and the Time column, so
                    // date d and time T print as d-T. SQL FORMAT returns NULL for a NULL date, and
                    // DBNull.ToString gives an empty string, so a missing next appointment reads
                    // as "".
                    sql = "select concat(FORMAT(t.currentdiscar,'dd-MM-yyyy'),'-', t.Time) as 'dod',t.dateofoperation,t.Status4,FORMAT(t.nextappointment,'dd-MM-yyyy') as 'nextappointment' from tblpatientdischarge t inner join tblreception_detail t1 on (t.patienthid=t1.rep_detailid) where t.patienthid=@s and t1.Status='6'";


                    if (cone.State == ConnectionState.Closed)
                    {
                        cone.Open();
                    }
                    cmd = new SqlCommand(sql, cone);
                    cmd.Parameters.AddWithValue("@s", s);


                    SqlDataAdapter da11 = new SqlDataAdapter(cmd);
                    da11.Fill(dsn11);


                    // Rows.Count > 0 guards Rows[0]. Without a matching discharge row, the four
                    // discharge values keep their empty defaults.
                    if (dsn11 != null && dsn11.Tables[0].Rows.Count > 0)
                    {
                        dod = WebUtility.HtmlEncode(dsn11.Tables[0].Rows[0]["dod"].ToString());
                        dateofoperation = dsn11.Tables[0].Rows[0]["dateofoperation"].ToString();
                        Status4 = WebUtility.HtmlEncode(dsn11.Tables[0].Rows[0]["Status4"].ToString());
                        nextappointment = WebUtility.HtmlEncode(dsn11.Tables[0].Rows[0]["nextappointment"].ToString());
                    }
                }
                catch
                { }

                // dsnd8 holds the configurable section list: a100 rows with status1 = '0', ordered
                // by status. The loop below prints sections in this order, using each row's Head
                // as the heading and its status to pick the query.
                DataSet dsnd8 = new DataSet();
                try
                {
                    sql = "select id,Head,status1,status,STATUS2,STATUS3,new6 from a100 where status1='0' order by status asc";
                    if (cone.State == ConnectionState.Closed)
                    {
                        cone.Open();
                    }
                    cmd = new SqlCommand(sql, cone);


                    SqlDataAdapter dad8 = new SqlDataAdapter(cmd);
                    dad8.Fill(dsnd8);
                    // Each Head is replaced inside the in-memory DataTable only. No Update is
                    // called, so nothing is written back to a100.
                    foreach (DataRow headrow in dsnd8.Tables[0].Rows)
                    {
                        // Head is encoded in place so that the section loop can insert it into the
                        // HTML as it stands. Encoding it again there would print entities such as
                        // &amp;amp;.
                        headrow["Head"] = WebUtility.HtmlEncode(headrow["Head"].ToString());
                    }
                }
                catch
                { }



                // From here on the document is built by appending strings in page order, so the
                // position of each append is its position in the printed PDF.
                html = "<html xmlns='http://www.w3.org/1999/xhtml'><head id='Head1' runat='server'>    <title>Untitled Page</title>";

                html += "<link rel='stylesheet' href='Stylesheets/bootstrap.min.css'></link>";
                // .normal is 12px regular Arial, used for values, and .normal1 is 15px bold Arial,
                // used for labels and headings. The cells below each pick one of the two classes.
                html += "<style type='text/css'> .normal   { font-variant: normal;  font-family:Arial; font-size: 12px; font-weight: normal; } .normal1 { font-variant: normal; font-family:Arial;  font-size: 15px; font-weight: bold;                } </style>";

                html += "</head>";
                // The outer table's thead opened next holds the entire summary and is closed only
                // by the last append before the PDF call. Every later append must sit between
                // these two points.
                html += "<body> <form id='form1' runat='server'>    <div>        <div class='container-fluid'>";


                html += "<div class='bluediv'>";
                html += "<table style='width:100%; margin-left: 3%' border='0'> <thead>";

                html += "<tr> <td colspan='4'> <table  border='0' style='width:100%'>";
                html += "<tbody> <tr>";

                // Six centered rows: the hospital name in size 6 bold, then statusfi1, the joined
                // address, the joined phone, email and web site in size 3. A failed profile query
                // leaves these rows in place but empty.
                html += "<td style='text-align:center; width:80%'><font face='Arial' size='6'><b>" + lab_name + "</b></font></td></tr>" + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + statusfi1 + "</font></td></tr>" + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + add + "</font></td></tr>" + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + ph + "</font></td></tr>" + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + e_mail + "</font></td></tr>" + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + web_site + "</font></td></tr>";

                html += "  </tbody></table></td></tr>";
                // The patient_details table holds the title, rule, patient grid, sections,
                // medicines and next appointment. It stays open until just after the
                // next-appointment rows.
                html += " <tr><td colspan='4'><table style='width:100%;' class='patient_details' border='0'><tbody>";
                // The empty 40% and 30% cells on either side center the two-column title cell.
                html += "<tr><td style='width:40%'></td><td style='text-align:center;padding:6px;'colspan='2' ><span><b>" + "Discharge Summary" + "</b></span></td><td style='width:30%'><b></b></td></tr>";
                // A full-width cell with only a bottom border draws a horizontal rule. The same
                // row at the end of the grid closes off the patient block.
                html += "<tr> <td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                html += "<tr><td colspan='4'> <div>";
                // Four-column grid with a .normal1 label and a .normal value twice per row. It
                // stays open through the whole section loop and is closed right after it.
                html += "<table style='width:100%;' border='0'><tbody>";

                // The Birthdate cell shows the checkdate column, which the patient query reads
                // under the alias birth.
                html += "<tr> <td style='width:15%' class='normal1'>UHID:</td><td style='text-align:left; width:40%' class='normal'>" + goudno + "</td> <td style='width:20%' class='normal1'>Birthdate.:</td><td style='text-align:left; width:26%' class='normal'> " + givendate_brn + "</td></tr>";

                // Doctor Name comes from the first treatment row found for this id. A failed
                // doctor query leaves the cell blank.
                html += "<tr> <td style='width:15%' class='normal1'>Patient Name:</td><td style='text-align:left; width:40%' class='normal'>" + Patientname + "</td> <td style='width:20%' class='normal1'>Doctor Name: </td><td style='text-align:left; width:26%' class='normal'> " + doctorname + "</td></tr>";


                // Guardian shows the remark column of the reception row. Admission Date shows the
                // Currentdate-plus-Time value built in the patient query.
                html += "<tr> <td style='width:15%' class='normal1'>Guardian:</td><td style='text-align:left; width:40%' class='normal'>" + remark + "</td> <td style='width:20%' class='normal1'> Admission Date: </td><td style='text-align:left; width:26%' class='normal'>" + datec + "</td></tr>";


                // The Gender cell prints age1, which holds the sex column read through the alias
                // age.
                html += "<tr> <td style='width:15%' class='normal1'>Gender:</td><td style='text-align:left; width:40%' class='normal'>" + age1 + "</td><td style='width:20%' class='normal1'>Discharge Date:</td><td style='text-align:left; width:26%' class='normal'> " + dod + "</td></tr>";
                // Discharge Type prints Status4 from the discharge row, which is empty unless the
                // status '6' condition matched.
                html += "<tr> <td style='width:15%' class='normal1'>Contact No:</td><td style='text-align:left; width:40%' class='normal'>" + phno + "</td><td style='width:20%' class='normal1'>Discharge Type:</td><td style='text-align:left; width:26%' class='normal'> " + Status4 + "</td></tr>";
                // ABHA No. prints pancard, which holds abhanumber, and ABHA Address prints
                // voteridcard, which holds abhaaddress, following the aliases in the patient
                // query.
                html += "<tr> <td style='width:15%' class='normal1'>ABHA No.:</td><td style='text-align:left; width:40%' class='normal'>" + pancard + "</td><td style='width:20%' class='normal1'>ABHA Address:</td><td style='text-align:left; width:26%' class='normal'> " + voteridcard + "</td></tr>";

                // Address spans the three remaining columns, so a long address wraps across the
                // width of the grid.
                html += "<tr> <td style='width:15%' class='normal1'>Address:</td><td style='text-align:left; width:80%' colspan='3' class='normal'>" + address_1 + "</td></tr>";

                html += "<tr> <td colspan='4' style='border-bottom:1px solid black;'></td></tr>";


                //Phy Exam
                {

                    // One pass per a100 row in status order. A Head of exactly '....' selects the
                    // physical-examination block, whatever its status. Any other row is routed by
                    // its status text, '1' through '11', and a status outside that set adds
                    // nothing. Each numbered block ends in continue or is the last test, so at
                    // most one block runs per row.
                    for (int k1123 = 0; k1123 < dsnd8.Tables[0].Rows.Count; k1123++)
                    {
                        // The test runs on the already encoded Head. HtmlEncode leaves dots
                        // unchanged, so the match against '....' still works.
                        if (dsnd8.Tables[0].Rows[k1123]["Head"].ToString() == "....")
                        {

                            {
                                // Physical-examination findings: each checkup name with its result
                                // for this patient and financial year. DISTINCT removes repeated
                                // name-result pairs. This query has no try of its own, so a
                                // failure here ends the whole request with the 500 response.
                                sql = "select distinct t1.Name,t.resulat from tbldischagetonexaminationdetails t inner join tblcheckup t1 on(t.checkup=t1.Id) where t.patientid=@s and t.FinancialYear=@financialyear";


                                if (cone.State == ConnectionState.Closed)
                                {
                                    cone.Open();
                                }
                                // Each branch declares its own dskl11 and dapkl11 inside its
                                // block, so the repeated names do not clash.
                                DataSet dskl11 = new DataSet();
                                cmd = new SqlCommand(sql, cone);
                                cmd.Parameters.AddWithValue("@s", s);
                                cmd.Parameters.AddWithValue("@financialyear", financialyear);


                                SqlDataAdapter dapkl11 = new SqlDataAdapter(cmd);
                                dapkl11.Fill(dskl11);


                                // The heading and the findings row are written whenever the query
                                // returns any row, even if every pair is empty and phydisc ends up
                                // blank. The heading here is fixed text, not the a100 Head.
                                if (dskl11 != null && dskl11.Tables[0].Rows.Count > 0)
                                {
                                    String phydisc = "";
                                    for (int ggg = 0; ggg < dskl11.Tables[0].Rows.Count; ggg++)
                                    {
                                        String namephy = WebUtility.HtmlEncode(dskl11.Tables[0].Rows[ggg]["Name"].ToString());
                                        String phyresult = WebUtility.HtmlEncode(dskl11.Tables[0].Rows[ggg]["resulat"].ToString());
                                        // A pair is kept when either part is non-empty. Kept pairs
                                        // become "name result" and are joined by commas with no
                                        // space after the comma, so rows (A, 1) and (B, 2) give "A
                                        // 1,B 2". A pair with an empty result keeps a trailing
                                        // space, as in "A ".
                                        if (namephy != "" || phyresult != "")
                                        {
                                            if (phydisc == "")
                                            {
                                                phydisc = namephy + " " + phyresult;
                                            }
                                            else
                                            {
                                                phydisc = phydisc + "," + namephy + " " + phyresult;
                                            }
                                        }
                                    }
                                    // All findings go into one cell under the heading, unlike the
                                    // numbered sections, which print one row per entry.
                                    html += " <tr class='normal1'><td style='width:90%' colspan='4'><b>KEY FINDING ON PHYSICAL EXAMINATION AT THE TIME OF ADMISSION</b></td></tr>";
                                    html += " <tr class='normal1'><td style='width:90%; text-align:left;' colspan='4'>" + phydisc + "</td></tr>";

                                }
                            }
                        }
                        else
                        {
                            // Status '1' lists diagnoses from tblDischargediagnosis joined to
                            // tbldiagnosisprovisional. Unlike statuses 2 to 11, it does not filter
                            // by financial year.
                            if (dsnd8.Tables[0].Rows[k1123]["status"].ToString() == "1")
                            {
                                {
                                    try
                                    {
                                        sql = "select distinct t1.dignosis as 'diagnosis' from tblDischargediagnosis t inner join tbldiagnosisprovisional t1 on(t.dignosisname=t1.id) where t.patientid=@s";


                                        if (cone.State == ConnectionState.Closed)
                                        {
                                            cone.Open();
                                        }
                                        DataSet dskl11 = new DataSet();
                                        cmd = new SqlCommand(sql, cone);
                                        cmd.Parameters.AddWithValue("@s", s);


                                        SqlDataAdapter dapkl11 = new SqlDataAdapter(cmd);
                                        dapkl11.Fill(dskl11);


                                        // The section heading is written only together with row 0.
                                        // Rows whose encoded text is empty are skipped, so if row
                                        // 0 is empty, the later rows print without a heading. With
                                        // no rows at all, the section adds nothing to the page.
                                        if (dskl11 != null && dskl11.Tables[0].Rows.Count > 0)
                                        {
                                            for (int h12 = 0; h12 < dskl11.Tables[0].Rows.Count; h12++)
                                            {


                                                // Encoding happens before the empty test. A NULL
                                                // value, whose ToString is an empty string, is
                                                // therefore skipped just like an empty one.
                                                String invresqa = WebUtility.HtmlEncode(dskl11.Tables[0].Rows[h12]["diagnosis"].ToString());

                                                if (invresqa != "")


                                                {
                                                    if (h12 == 0)
                                                    {
                                                        // Head was already encoded by the a100 loop, so it
                                                        // goes in here without another HtmlEncode.
                                                        html += " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + dsnd8.Tables[0].Rows[k1123]["Head"].ToString() + "</b></td></tr>";
                                                        html += " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + invresqa + " </td></tr>";
                                                    }
                                                    else
                                                    {
                                                        html += " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + invresqa + " </td></tr>";
                                                    }
                                                }
                                            }





                                        }

                                    }
                                    catch
                                    { }

                                }

                                // continue skips the remaining status tests for this a100 row. The
                                // same step ends each numbered block through status '10'.
                                continue;
                            }


                            // Status '2' lists surgical procedure text for this patient and
                            // financial year, one row per distinct text.
                            if (dsnd8.Tables[0].Rows[k1123]["status"].ToString() == "2")
                            {
                                {
                                    try
                                    {
                                        sql = "select Distinct t1.text from tbldischargesurgicalprocedure t inner join zzztblSURGICALPRO t1 on(t.patientdiagnosis=t1.id) where t.patientid=@s and t.FinancialYear=@financialyear";


                                        // From status '2' on, the blocks create their command
                                        // without a Closed check. Fill opens the connection itself
                                        // if it is closed and closes it again after the call.
                                        DataSet dskl11 = new DataSet();
                                        cmd = new SqlCommand(sql, cone);
                                        cmd.Parameters.AddWithValue("@s", s);
                                        cmd.Parameters.AddWithValue("@financialyear", financialyear);


                                        SqlDataAdapter dapkl11 = new SqlDataAdapter(cmd);
                                        dapkl11.Fill(dskl11);


                                        if (dskl11 != null && dskl11.Tables[0].Rows.Count > 0)
                                        {
                                            for (int h12 = 0; h12 < dskl11.Tables[0].Rows.Count; h12++)
                                            {
                                                String invresqa = WebUtility.HtmlEncode(dskl11.Tables[0].Rows[h12]["text"].ToString());
                                                if (invresqa != "")
                                                {
                                                    if (h12 == 0)
                                                    {
                                                        html += " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + dsnd8.Tables[0].Rows[k1123]["Head"].ToString() + "</b></td></tr>";
                                                        html += " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + invresqa + " </td></tr>";
                                                    }
                                                    else
                                                    {
                                                        html += " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + invresqa + " </td></tr>";
                                                    }
                                                }

                                            }
                                        }

                                    }
                                    catch
                                    { }

                                }

                                continue;


                            }


                            // Status '3' lists Symptiomname values from tblsymptionmaster, linked
                            // through tbldischargefinaltablewithdoctorfindinP and filtered by
                            // patient and financial year.
                            if (dsnd8.Tables[0].Rows[k1123]["status"].ToString() == "3")
                            {
                                {
                                    try
                                    {
                                        sql = "select Distinct t1.Symptiomname from tbldischargefinaltablewithdoctorfindinP t inner join tblsymptionmaster t1 on(t.patientdiagnosis=t1.id) where t.patientid=@s and t.FinancialYear=@financialyear";


                                        DataSet dskl11 = new DataSet();
                                        cmd = new SqlCommand(sql, cone);
                                        cmd.Parameters.AddWithValue("@s", s);
                                        cmd.Parameters.AddWithValue("@financialyear", financialyear);


                                        SqlDataAdapter dapkl11 = new SqlDataAdapter(cmd);
                                        dapkl11.Fill(dskl11);


                                        if (dskl11 != null && dskl11.Tables[0].Rows.Count > 0)
                                        {
                                            for (int h12 = 0; h12 < dskl11.Tables[0].Rows.Count; h12++)
                                            {
                                                String invresqa = WebUtility.HtmlEncode(dskl11.Tables[0].Rows[h12]["Symptiomname"].ToString());
                                                if (invresqa != "")
                                                {
                                                    if (h12 == 0)
                                                    {
                                                        html += " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + dsnd8.Tables[0].Rows[k1123]["Head"].ToString() + "</b></td></tr>";
                                                        html += " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + invresqa + " </td></tr>";
                                                    }
                                                    else
                                                    {
                                                        html += " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + invresqa + " </td></tr>";
                                                    }

                                                }
                                            }





                                        }
                                    }
                                    catch
                                    { }
                                }

                                continue;


                            }


                            // Status '4' filters on a column spelled Finaalyear, as the status '6'
                            // query does. The parameter is still named @financialyear.
                            if (dsnd8.Tables[0].Rows[k1123]["status"].ToString() == "4")
                            {
                                {
                                    try
                                    {
                                        sql = "select Distinct t1.investigation from a11atbldischargeinvestigation t inner join a1investigation t1 on(t.investigationid=t1.id) where t.patientid=@s and t.Finaalyear=@financialyear";


                                        DataSet dskl11 = new DataSet();
                                        cmd = new SqlCommand(sql, cone);
                                        cmd.Parameters.AddWithValue("@s", s);
                                        cmd.Parameters.AddWithValue("@financialyear", financialyear);


                                        SqlDataAdapter dapkl11 = new SqlDataAdapter(cmd);
                                        dapkl11.Fill(dskl11);


                                        if (dskl11 != null && dskl11.Tables[0].Rows.Count > 0)
                                        {
                                            for (int h12 = 0; h12 < dskl11.Tables[0].Rows.Count; h12++)
                                            {
                                                String invresqa = WebUtility.HtmlEncode(dskl11.Tables[0].Rows[h12]["investigation"].ToString());
                                                if (invresqa != "")
                                                {
                                                    if (h12 == 0)
                                                    {
                                                        html += " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + dsnd8.Tables[0].Rows[k1123]["Head"].ToString() + "</b></td></tr>";
                                                        html += " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + invresqa + " </td></tr>";
                                                    }
                                                    else
                                                    {
                                                        html += " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + invresqa + " </td></tr>";
                                                    }
                                                }
                                            }





                                        }

                                    }
                                    catch
                                    { }
                                }

                                continue;


                            }


                            // Status '5' reads the column stattusofpatientcoursehospital, and
                            // statuses 7 to 11 read a column of the same name from their own
                            // master tables.
                            if (dsnd8.Tables[0].Rows[k1123]["status"].ToString() == "5")
                            {
                                {
                                    try
                                    {
                                        sql = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltable t inner join statusofcourseinhospital t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@s and t.FinancialYear=@financialyear";


                                        DataSet dskl11 = new DataSet();
                                        cmd = new SqlCommand(sql, cone);
                                        cmd.Parameters.AddWithValue("@s", s);
                                        cmd.Parameters.AddWithValue("@financialyear", financialyear);


                                        SqlDataAdapter dapkl11 = new SqlDataAdapter(cmd);
                                        dapkl11.Fill(dskl11);


                                        if (dskl11 != null && dskl11.Tables[0].Rows.Count > 0)
                                        {
                                            for (int h12 = 0; h12 < dskl11.Tables[0].Rows.Count; h12++)
                                            {
                                                String invresqa = WebUtility.HtmlEncode(dskl11.Tables[0].Rows[h12]["stattusofpatientcoursehospital"].ToString());
                                                if (invresqa != "")
                                                {
                                                    if (h12 == 0)
                                                    {
                                                        html += " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + dsnd8.Tables[0].Rows[k1123]["Head"].ToString() + "</b></td></tr>";
                                                        html += " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + invresqa + " </td></tr>";
                                                    }
                                                    else
                                                    {
                                                        html += " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + invresqa + " </td></tr>";
                                                    }
                                                }
                                            }





                                        }

                                    }
                                    catch
                                    { }
                                }

                                continue;


                            }


                            // Status '6' casts the condition text to varchar(max) and aliases it
                            // back to its own column name, which is the name the reader below
                            // uses.
                            if (dsnd8.Tables[0].Rows[k1123]["status"].ToString() == "6")
                            {
                                {
                                    try
                                    {
                                        sql = "select distinct cast (t1.conditiondischargemasted as Varchar(max)) as 'conditiondischargemasted' from a11atbldischargeconditionondischarge t inner join a11aconditionondischargemaster t1 on(t.conditionondischargeid=t1.id) where t.patientid=@s and t.Finaalyear=@financialyear";


                                        DataSet dskl11 = new DataSet();
                                        cmd = new SqlCommand(sql, cone);
                                        cmd.Parameters.AddWithValue("@s", s);
                                        cmd.Parameters.AddWithValue("@financialyear", financialyear);


                                        SqlDataAdapter dapkl11 = new SqlDataAdapter(cmd);
                                        dapkl11.Fill(dskl11);


                                        if (dskl11 != null && dskl11.Tables[0].Rows.Count > 0)
                                        {
                                            for (int h12 = 0; h12 < dskl11.Tables[0].Rows.Count; h12++)
                                            {
                                                String invresqa = WebUtility.HtmlEncode(dskl11.Tables[0].Rows[h12]["conditiondischargemasted"].ToString());

                                                if (invresqa != "")
                                                {
                                                    if (h12 == 0)
                                                    {
                                                        html += " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + dsnd8.Tables[0].Rows[k1123]["Head"].ToString() + "</b></td></tr>";
                                                        html += " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + invresqa + " </td></tr>";
                                                    }
                                                    else
                                                    {
                                                        html += " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + invresqa + " </td></tr>";
                                                    }
                                                }
                                            }





                                        }

                                    }
                                    catch
                                    { }
                                }

                                continue;


                            }


                            // Status '7' is the only numbered query without DISTINCT, so each
                            // duplicate family-history entry prints as its own row. From here on
                            // the section rows use width 100% instead of 90%.
                            if (dsnd8.Tables[0].Rows[k1123]["status"].ToString() == "7")
                            {
                                {
                                    try
                                    {
                                        sql = "select t1.stattusofpatientcoursehospital from tbldischargefinaltablefamilyhistory t inner join tblfamilyhisory t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@s and t.FinancialYear=@financialyear";


                                        DataSet dskl11 = new DataSet();
                                        cmd = new SqlCommand(sql, cone);
                                        cmd.Parameters.AddWithValue("@s", s);
                                        cmd.Parameters.AddWithValue("@financialyear", financialyear);


                                        SqlDataAdapter dapkl11 = new SqlDataAdapter(cmd);
                                        dapkl11.Fill(dskl11);


                                        if (dskl11 != null && dskl11.Tables[0].Rows.Count > 0)
                                        {
                                            for (int h12 = 0; h12 < dskl11.Tables[0].Rows.Count; h12++)
                                            {
                                                String invresqa = WebUtility.HtmlEncode(dskl11.Tables[0].Rows[h12]["stattusofpatientcoursehospital"].ToString());
                                                if (invresqa != "")
                                                {
                                                    if (h12 == 0)
                                                    {
                                                        html += " <tr class='normal1'><td style='width:100%' colspan='4'><b>" + dsnd8.Tables[0].Rows[k1123]["Head"].ToString() + "</b></td></tr>";
                                                        html += " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + invresqa + " </td></tr>";
                                                    }
                                                    else
                                                    {
                                                        html += " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + invresqa + " </td></tr>";
                                                    }
                                                }
                                            }





                                        }

                                    }
                                    catch
                                    { }
                                }

                                continue;


                            }

                            // Status '8' aliases the column with a capital S, while the reader
                            // below uses a lower-case s. DataRow lookup by name falls back to a
                            // case-insensitive match when there is no exact one, so the value is
                            // still found.
                            if (dsnd8.Tables[0].Rows[k1123]["status"].ToString() == "8")
                            {
                                {
                                    try
                                    {
                                        sql = "select Distinct cast (t1.stattusofpatientcoursehospital as Varchar(max)) as 'Stattusofpatientcoursehospital' from tbldischargefinaltablefinaldiagnosisdetails t inner join tblfinaldiagnosisdetailsnew t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@s and t.FinancialYear=@financialyear";


                                        DataSet dskl11 = new DataSet();
                                        cmd = new SqlCommand(sql, cone);
                                        cmd.Parameters.AddWithValue("@s", s);
                                        cmd.Parameters.AddWithValue("@financialyear", financialyear);


                                        SqlDataAdapter dapkl11 = new SqlDataAdapter(cmd);
                                        dapkl11.Fill(dskl11);


                                        if (dskl11 != null && dskl11.Tables[0].Rows.Count > 0)
                                        {
                                            for (int h12 = 0; h12 < dskl11.Tables[0].Rows.Count; h12++)
                                            {
                                                String invresqa = WebUtility.HtmlEncode(dskl11.Tables[0].Rows[h12]["stattusofpatientcoursehospital"].ToString());
                                                if (invresqa != "")
                                                {
                                                    if (h12 == 0)
                                                    {
                                                        html += " <tr class='normal1'><td style='width:100%' colspan='4'><b>" + dsnd8.Tables[0].Rows[k1123]["Head"].ToString() + "</b></td></tr>";
                                                        html += " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + invresqa + " </td></tr>";
                                                    }
                                                    else
                                                    {
                                                        html += " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + invresqa + " </td></tr>";
                                                    }
                                                }
                                            }





                                        }

                                    }
                                    catch
                                    { }
                                }

                                continue;


                            }

                            // Status '9' has the same shape as status '5': distinct text for this
                            // patient and financial year, the heading with row 0, then one row per
                            // non-empty entry.
                            if (dsnd8.Tables[0].Rows[k1123]["status"].ToString() == "9")
                            {
                                {
                                    try
                                    {
                                        sql = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablesummaryofinvestigatinew9 t inner join tblsummaryofinvestiagan9new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@s and t.FinancialYear=@financialyear";


                                        DataSet dskl11 = new DataSet();
                                        cmd = new SqlCommand(sql, cone);
                                        cmd.Parameters.AddWithValue("@s", s);
                                        cmd.Parameters.AddWithValue("@financialyear", financialyear);


                                        SqlDataAdapter dapkl11 = new SqlDataAdapter(cmd);
                                        dapkl11.Fill(dskl11);


                                        if (dskl11 != null && dskl11.Tables[0].Rows.Count > 0)
                                        {
                                            for (int h12 = 0; h12 < dskl11.Tables[0].Rows.Count; h12++)
                                            {
                                                String invresqa = WebUtility.HtmlEncode(dskl11.Tables[0].Rows[h12]["stattusofpatientcoursehospital"].ToString());
                                                if (invresqa != "")
                                                {
                                                    if (h12 == 0)
                                                    {
                                                        html += " <tr class='normal1'><td style='width:100%' colspan='4'><b>" + dsnd8.Tables[0].Rows[k1123]["Head"].ToString() + "</b></td></tr>";
                                                        html += " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + invresqa + " </td></tr>";
                                                    }
                                                    else
                                                    {
                                                        html += " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + invresqa + " </td></tr>";
                                                    }
                                                }
                                            }





                                        }

                                    }
                                    catch
                                    { }
                                }

                                continue;


                            }

                            // Status '10' follows the same pattern, joining
                            // tbldischargefinaltablecourseinthehosoptianew10 to
                            // tblcourseinthehospiral10new.
                            if (dsnd8.Tables[0].Rows[k1123]["status"].ToString() == "10")
                            {
                                {
                                    try
                                    {
                                        sql = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablecourseinthehosoptianew10 t inner join  tblcourseinthehospiral10new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@s and t.FinancialYear=@financialyear";


                                        DataSet dskl11 = new DataSet();
                                        cmd = new SqlCommand(sql, cone);
                                        cmd.Parameters.AddWithValue("@s", s);
                                        cmd.Parameters.AddWithValue("@financialyear", financialyear);


                                        SqlDataAdapter dapkl11 = new SqlDataAdapter(cmd);
                                        dapkl11.Fill(dskl11);


                                        if (dskl11 != null && dskl11.Tables[0].Rows.Count > 0)
                                        {
                                            for (int h12 = 0; h12 < dskl11.Tables[0].Rows.Count; h12++)
                                            {
                                                String invresqa = WebUtility.HtmlEncode(dskl11.Tables[0].Rows[h12]["stattusofpatientcoursehospital"].ToString());
                                                if (invresqa != "")
                                                {
                                                    if (h12 == 0)
                                                    {
                                                        html += " <tr class='normal1'><td style='width:100%' colspan='4'><b>" + dsnd8.Tables[0].Rows[k1123]["Head"].ToString() + "</b></td></tr>";
                                                        html += " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + invresqa + " </td></tr>";
                                                    }
                                                    else
                                                    {
                                                        html += " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + invresqa + " </td></tr>";
                                                    }
                                                }
                                            }





                                        }

                                    }
                                    catch
                                    { }
                                }

                                continue;


                            }
                            // Status '11' is the last test, so it needs no continue. The loop
                            // moves on to the next a100 row either way.
                            if (dsnd8.Tables[0].Rows[k1123]["status"].ToString() == "11")
                            {
                                {
                                    try
                                    {
                                        sql = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltabledischargedetailsdnew11 t inner join tbldischargedetailsd11new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@s and t.FinancialYear=@financialyear";


                                        DataSet dskl11 = new DataSet();
                                        cmd = new SqlCommand(sql, cone);
                                        cmd.Parameters.AddWithValue("@s", s);
                                        cmd.Parameters.AddWithValue("@financialyear", financialyear);


                                        SqlDataAdapter dapkl11 = new SqlDataAdapter(cmd);
                                        dapkl11.Fill(dskl11);


                                        if (dskl11 != null && dskl11.Tables[0].Rows.Count > 0)
                                        {
                                            for (int h12 = 0; h12 < dskl11.Tables[0].Rows.Count; h12++)
                                            {
                                                String invresqa = WebUtility.HtmlEncode(dskl11.Tables[0].Rows[h12]["stattusofpatientcoursehospital"].ToString());
                                                if (invresqa != "")
                                                {
                                                    if (h12 == 0)
                                                    {
                                                        html += " <tr class='normal1'><td style='width:100%' colspan='4'><b>" + dsnd8.Tables[0].Rows[k1123]["Head"].ToString() + "</b></td></tr>";
                                                        html += " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + invresqa + " </td></tr>";
                                                    }
                                                    else
                                                    {
                                                        html += " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + invresqa + " </td></tr>";
                                                    }
                                                }
                                            }





                                        }

                                    }
                                    catch
                                    { }
                                }

                            }
                        }
                    }
                }

                // Closes the grid table opened before the patient rows, along with its div and
                // cell. The medicine and appointment rows that follow are still rows of
                // patient_details.
                html += "</tbody></table></div></td></tr>";


                //medicine
                try
                {
                    // Medicines for this patient and financial year, ordered by madicinedetaislid.
                    // The inner joins drop any row without a matching medicinemaster id or
                    // tbldosage id.
                    sql = "select  (t1.Medicinename) as 'Medicinename',t3.Dosage as 'Nooftimes',t.Status7 as 'No of Days',t.status5,t.status6 from tbldischagetmedicicaldetails t inner join medicinemaster t1 on (t.medicineid=t1.id) inner join tbldosage t3 on(t.Disageid=t3.Id) where t.patientid=@s and t.FinancialYear=@financialyear order by t.madicinedetaislid";

                    DataSet dsprnos11med = new DataSet();
                    cmd = new SqlCommand(sql, cone);
                    cmd.Parameters.AddWithValue("@s", s);
                    cmd.Parameters.AddWithValue("@financialyear", financialyear);


                    SqlDataAdapter dapprnos11med = new SqlDataAdapter(cmd);
                    dapprnos11med.Fill(dsprnos11med);


                    // With no medicine rows, or if the query throws, the whole medicine table,
                    // heading included, is left out of the page.
                    if (dsprnos11med != null && dsprnos11med.Tables[0].Rows.Count > 0)
                    {
                        html += "<tr><td colspan='4'><div><table style='width:100%;' border='0' cellspacing='0'><tbody>";
                        for (int prnk = 0; prnk < dsprnos11med.Tables[0].Rows.Count; prnk++)
                        {
                            // Each local takes one source column: Route holds the tbldosage Dosage
                            // value (alias Nooftimes), Frequency holds Status7 (alias 'No of
                            // Days'), dosage holds status5 and Days holds status6.
                            String medname = WebUtility.HtmlEncode(dsprnos11med.Tables[0].Rows[prnk]["Medicinename"].ToString());
                            String Route = WebUtility.HtmlEncode(dsprnos11med.Tables[0].Rows[prnk]["Nooftimes"].ToString());
                            String Frequency = WebUtility.HtmlEncode(dsprnos11med.Tables[0].Rows[prnk]["No of Days"].ToString());
                            String dosage = WebUtility.HtmlEncode(dsprnos11med.Tables[0].Rows[prnk]["status5"].ToString());
                            String Days = WebUtility.HtmlEncode(dsprnos11med.Tables[0].Rows[prnk]["status6"].ToString());
                            // A row prints when it has a medicine name or a day count. The title
                            // and header rows go out only with row 0, so if row 0 fails this test,
                            // the later rows print with no heading.
                            if (Frequency != "" || medname != "")
                            {
                                if (prnk == 0)
                                {
                                    html += "<tr><td style='text-align:left;' width='58%' class='normal1'>TREATMENT ADVISED ON DISCHARGE</td></tr>";
                                    html += "<tr><td style='text-align:left;' width='58%' class='normal1'>Medicine Name</td><td style='text-align:left;' width='10%' class='normal1'>Route</td><td style='text-align:left;' width='12%' class='normal1'>Frequency</td><td style='text-align:left;' width='10%' class='normal1'>Dosage</td><td style='text-align:left;' width='10%' class='normal1'>Days</td></tr>";

                                    // Cells are written in the order medname, dosage, Days, Route,
                                    // Frequency, under the headers Medicine Name, Route,
                                    // Frequency, Dosage, Days.
                                    html += "<tr><td style='text-align:left;' width='58%' class='normal'>" + medname + "</td><td style='text-align:left;' width='10%' class='normal'>" + dosage + "</td><td style='text-align:left;' width='12%' class='normal'>" + Days + "</td><td style='text-align:left;' width='10%' class='normal'>" + Route + "</td><td style='text-align:left;' width='10%' class='normal'>" + Frequency + "</td></tr>";
                                }
                                else
                                {
                                    html += "<tr><td style='text-align:left;' width='58' class='normal'>" + medname + "</td><td style='text-align:left;' width='10%' class='normal'>" + dosage + "</td><td style='text-align:left;' width='12%' class='normal'>" + Days + "</td><td style='text-align:left;' width='10%' class='normal'>" + Route + "</td><td style='text-align:left;' width='10%' class='normal'>" + Frequency + "</td></tr>";
                                }


                            }

                        }
                        // Closes the medicine table, div, cell and row. This happens only inside
                        // the Rows.Count check, so every opened table is also closed.
                        html += "</tbody></table></div></td></tr>";



                    }
                }
                catch
                { }
                // Printed only when the discharge query returned a row with a non-null next
                // appointment. The date is already dd-MM-yyyy and encoded.
                if (nextappointment != "")
                {
                    html += " <tr class='normal1'><td style='width:100%; text-align:left;' colspan='4'>Next Appointment Date</td></tr>";
                    html += " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + nextappointment + " </td></tr>";
                }




                // Closes patient_details and its cell. The signature grid after it is a new row of
                // the outer table with border 1, so its empty cells print as boxes.
                html += "</tbody></table></td></tr>";
                html += "<tr><td colspan='4'><div><table style='width:100%;' border='1'><tbody>";

                // The label cell spans two rows (Name, Signature) for the consultant and, below,
                // three rows (Name, Signature, Mobile) for the patient or attendant. The 50% cells
                // are left empty to be filled in on paper.
                html += "<tr ><td style='text-align:left;' width='40%' class='normal1' rowspan='2'> Treating Consultant / Authorized Team Doctor</td><td style='text-align:center;' width='10%' class='normal1'>Name</td><td style='text-align:center;' width='50%' class='normal1'></td></tr>";
                html += "<tr><td style='text-align:center;' width='10%' class='normal1'> Signature</td><td style='text-align:center;' width='50%' class='normal1'></td></tr>";

                html += "<tr ><td style='text-align:left;' width='40%' class='normal1' rowspan='3'>Patient / Attendant</td><td style='text-align:center;' width='10%' class='normal1'>Name</td><td style='text-align:center;' width='50%' class='normal1'></td></tr>";
                html += "<tr><td style='text-align:center;' width='10%' class='normal1'> Signature</td> <td style='text-align:center;' width='50%' class='normal1'></td></tr>";

                html += "<tr><td style='text-align:center;' width='10%' class='normal1'> Mobile</td> <td style='text-align:center;' width='50%' class='normal1'></td></tr>";

                html += "</tbody></table></div></td></tr>";
                html += "<tr><td colspan='4'><div><table style='width:100%;' border='0'><tbody>";

                // Two rows holding only a non-breaking space add vertical space before the footer.
                html += "<tr><td style='text-align:left;' width='80%' colspan='5'><b>&nbsp;</b></td></tr>";
                html += "<tr><td style='text-align:left;' width='80%' colspan='5'><b>&nbsp;</b></td></tr>";
                // Global.User_FullName is prefixed with an empty string so that null prints as
                // nothing, and it is encoded here because it does not come from a query. lab_name
                // was already encoded when the profile was read.
                html += "<tr><td style='text-align:left;' width='5%' class='normal1' colspan='2'>Prepare By:" + WebUtility.HtmlEncode("" + Global.User_FullName) + "</td><td style='text-align:right;' width='60%' colspan='3' class='normal1'> For " + lab_name.ToString() + "</td></tr>";
                html += "</tbody></table></div></td></tr>";
                // Closes the thead, the outer table, the container divs, the form, the body and
                // the html element, in reverse order of the openings at the top.
                html += " </thead></table>  </div></div>    </div>    </form></body></html>";



            }

            catch
            {
                // Any exception that escapes the inner catches ends the request with status 500
                // and no body. The finally block still disposes the connection before the response
                // is sent.
                return StatusCode(500);
            }
            finally
            {
                // Dispose also closes the connection if a query left it open. Nothing after this
                // point uses it.
                cone.Dispose();
            }


            // This runs only when the outer try completed, so the converter receives the whole
            // document.
            PdfResult obj = ValnelorPDF.GeneratePdf(html, "DischargeSummary.pdf", null);

            // Set only after GeneratePdf returns. An exception from the converter sits outside
            // every try in this method, so it propagates out of the action and leaves the field
            // unchanged.
            pdfbyteforsavetimepdf = obj.Base64;
            // Passing a download name makes ASP.NET Core send the bytes as an attachment named
            // DischargeSummary.pdf, with the application/pdf content type.
            return File(obj.Bytes, "application/pdf", "DischargeSummary.pdf");
        }
    }
}
