/*
 * Builds a discharge-summary PDF for one reception-detail record and returns it as a file
 * download. One SQL connection is reused for a chain of parameterised queries: patient
 * demographics, the patient's latest OPD visit in the active financial year, the treating doctor,
 * the hospital profile, the discharge record, and a list of section headings. The method then
 * concatenates one HTML string in document order. Each heading row from that list chooses which
 * query fills its section, and the prescription table and a signature footer follow. The finished
 * HTML is rendered to PDF, its Base64 form is stored in a controller field, and its bytes are
 * returned; any failure not absorbed by an inner catch yields HTTP 500 instead.
 */
using Hl7.Fhir.Utility;
using HtmltoPDF;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using System.Data;
using System.IO;
using System.Net.Mail;
using System.Net.Sockets;
using WebApplication1.Models;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Web;
namespace WebApplication1.Controllers

{
    public partial class DischargeProcesController : Controller
    {       
        public IActionResult IPDPriscriptionreportnewreportsavetime(string data1)
        {
            // ds3 receives the hospital profile row and is declared outside the try so it lives
            // for the whole method. Only the header strings copied from it reach the HTML.
            DataSet ds3 = new DataSet();
            string _connectionstring = _configuration.GetConnectionString("DatabaseConnection");
            // Accumulates the whole HTML document. It must be declared outside the try because the
            // PDF call after the catch reads it. On the success path it ends as a complete html
            // element; on the failure path the method returns 500 before rendering.
            string ramtotalAmount = "";
            using SqlConnection cona = new(_connectionstring);
            #region Uhid,Name,Age,Address,Mobile
            // Everything up to the end of the HTML sits in this try. Exceptions that no inner
            // catch absorbs land in the catch that returns 500. The section loop, the VITALS query
            // and the prescription query have no inner catch.
            try
            {
                string Encounter = "";
                string UHIDNO = "";
                string PatientName = "";
                string PatientNameASDFG = "";
                // Gives today's date in yyyy-MM-dd form with zero-padded month and day. It is
                // copied into Encounter when the patient row is found.
                string currentdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(System.DateTime.Now.ToShortDateString()));
                // serial is the value bound to every @serial parameter below. ToString on a null
                // data1 throws here, and the outer catch turns that into a 500.
                var serial = (data1.ToString());
                string PneNo = "";
                string Sex = "";
                string AGEASDFG = "";
                string Address = "";

                string DateandTime = "";
                string videoindentity = "";
                string firegram = "";
                string notespredefind = "";
                string marketingse = "";
                string cemail = "";
                string DOB = "";
                try
                {
                    DOB = "";
                }
                catch
                {
                }
                #endregion

                string Weight = "";
                string Speciality = "";
                string Speciality1 = "";
                string Speciality2 = "";
                string Speciality3 = "";
                string AbhaNo = "";
                string lastOpdId = "";
                string query = "";
                // Financial-year filter for every query that takes @session. Convert.ToString
                // turns a null session into an empty string, which then matches only rows whose
                // FinancialYear is empty.
                string activeSession = Convert.ToString(Global.Activesession) ?? "";
                #region UhidDetails
                try
                {
                    // Reads the admission row and its parent patient row by rep_detailid. Several
                    // columns are aliased to names unlike their source (abhaaddress as
                    // voteridcard, abhanumber as pancard, sex as age, [20newrecord5] as goudno),
                    // so the reads below must use the aliases. Dates come back already formatted
                    // as dd-MM-yyyy strings.
                    query = "select t.repid, FORMAT(t1.checkdate,'dd-MM-yyyy') as 'birth',t.abhaaddress as 'voteridcard',t.abhanumber as 'pancard',CONCAT(FORMAT(t.Currentdate,'dd-MM-yyyy'),' ',t.Time) as 'date',t.weight,t.statusn3,t.statusn4,t.statusn5,t.statusb1,statusn1,t1.adharcard,t.opdnoipdno,t.Status2,t1.remark,t1.[20newrecord5] as 'goudno',FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',t1.Patientname,t1.phno,t1.address,t1.sex as 'age' from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@serial";

                    // The Open-if-closed check is repeated before queries because the hospital
                    // block closes the connection midway. Calling Open on an already open
                    // SqlConnection throws, so the check cannot be dropped.
                    if (cona.State == ConnectionState.Closed)
                    {
                        cona.Open();
                    }
                    SqlCommand cmdds = new(query, cona);
                    cmdds.Parameters.AddWithValue("@serial", serial);
                    // Execute the command and get back the results
                    DataSet DS = new();
                    SqlDataAdapter DACTIO = new SqlDataAdapter(cmdds);
                    // Fill produces one table even when no row matches, so Tables[0] exists and
                    // the Rows.Count check decides whether the fields stay empty.
                    DACTIO.Fill(DS);
                    if (DS != null)
                    {
                        // Only the first row is read. With no match, every field stays an empty
                        // string and the header prints blanks instead of failing. An exception
                        // here is swallowed by the empty catch, with the same result.
                        if (DS.Tables[0].Rows.Count != 0)
                        {
                            AbhaNo = DS.Tables[0].Rows[0]["pancard"].ToString();
                            // AGEASDFG holds the patient's repid, not an age. The next query uses
                            // it to find this patient's other visits.
                            AGEASDFG = DS.Tables[0].Rows[0]["repid"].ToString();
                            cemail = DS.Tables[0].Rows[0]["voteridcard"].ToString();
                            UHIDNO = DS.Tables[0].Rows[0]["goudno"].ToString();
                            PatientName = DS.Tables[0].Rows[0]["Patientname"].ToString();
                            Encounter = currentdate;
                            PneNo = DS.Tables[0].Rows[0]["phno"].ToString();
                            // The column aliased as age is tblreception.sex, so Sex receives the
                            // value printed in the Gender row.
                            Sex = DS.Tables[0].Rows[0]["age"].ToString();


                            Address = DS.Tables[0].Rows[0]["address"].ToString();
                            PatientNameASDFG = DS.Tables[0].Rows[0]["opdnoipdno"].ToString();
                            notespredefind = DS.Tables[0].Rows[0]["Status2"].ToString();
                            firegram = DS.Tables[0].Rows[0]["remark"].ToString();
                            videoindentity = DS.Tables[0].Rows[0]["statusn1"].ToString();
                            marketingse = DS.Tables[0].Rows[0]["adharcard"].ToString();
                            Weight = DS.Tables[0].Rows[0]["weight"].ToString();
                            Speciality = DS.Tables[0].Rows[0]["statusn3"].ToString();
                            Speciality1 = DS.Tables[0].Rows[0]["statusn4"].ToString();
                            Speciality2 = DS.Tables[0].Rows[0]["statusn5"].ToString();
                            Speciality3 = DS.Tables[0].Rows[0]["statusb1"].ToString();
                            DateandTime = DS.Tables[0].Rows[0]["date"].ToString();
                            DOB = DS.Tables[0].Rows[0]["birth"].ToString();
                        }
                    }
                }

                catch
                {

                }
                #endregion
                #region PhysicianPlaz
                try
                {

                    // Finds the most recent OPD visit (remark OPD, Status 2) of the same patient
                    // within the active financial year. Its rep_detailid, kept in lastOpdId, is
                    // where the INVESTIGATION section reads test results from, not the discharge
                    // record itself.
                    query = " select top 1 rep_detailid,repid,opdnoipdno,goudno from tblreception_detail where repid=@repid and remark='OPD' and Status='2' and FinancialYear = @session order by rep_detailid desc";

                    if (cona.State == ConnectionState.Closed)
                    {
                        cona.Open();
                    }
                    SqlCommand cmdds = new(query, cona);
                    cmdds.Parameters.AddWithValue("@repid", AGEASDFG);
                    // Both values are bound as strings. An empty repid, left by a failed or empty
                    // first query, simply yields no row.
                    cmdds.Parameters.AddWithValue("@session", activeSession);
                    // Execute the command and get back the results

                    SqlDataReader DACTIO = cmdds.ExecuteReader();


                    // top 1 limits the reader to at most one row, so the loop runs zero or one
                    // time. With no row, lastOpdId stays empty and the investigation query finds
                    // nothing.
                    while (DACTIO.Read())
                    {

                        lastOpdId = DACTIO["rep_detailid"].ToString();

                    }
                    // The reader must be closed before the next command runs on this connection,
                    // because a SqlConnection without multiple active result sets allows only one
                    // open reader at a time.
                    DACTIO.Close();
                }
                catch
                {

                }
                #endregion
                #region physicianName
                // DoctorName through DoctorName3 receive the name, qualification, registration
                // number and treatment name from the first joined row.
                String DoctorName = "";
                String DoctorName1 = "";
                String DoctorName2 = "";
                String DoctorName3 = "";

                DataSet ds2 = new DataSet();

                try
                {

                    // Lists the doctor and treatment rows attached to this reception record
                    // through tblreceptiontreatmentdetails. Only the first joined row is used. The
                    // query has no ORDER BY, so with several doctors the report shows whichever
                    // row the server returns first.
                    query = "select t1.Name,t1.Eduquali,t1.Registrationno,t2.Treatmentname from tblreceptiontreatmentdetails t inner join tblteacherreg t1 on (t.doctorid=t1.RegNO) inner join tbltreatmentmaster t2 on (t.treatmentid=t2.Id) where t.Recptid=@serial";

                    if (cona.State == ConnectionState.Closed)
                    {
                        cona.Open();
                    }
                    SqlCommand cmdds = new(query, cona);
                    cmdds.Parameters.AddWithValue("@serial", serial);
                    
                    SqlDataAdapter DACTIO1 = new SqlDataAdapter(cmdds);
                    DACTIO1.Fill(ds2);
                    if (ds2 != null)
                    {
                        if (ds2.Tables[0].Rows.Count != 0)
                        {
                            // DoctorName fills the Doctor Name cell of the patient grid.
                            DoctorName = ds2.Tables[0].Rows[0]["Name"].ToString();
                            DoctorName1 = ds2.Tables[0].Rows[0]["Eduquali"].ToString();
                            DoctorName2 = ds2.Tables[0].Rows[0]["Registrationno"].ToString();
                            DoctorName3 = ds2.Tables[0].Rows[0]["Treatmentname"].ToString();
                        }
                    }

                }

                catch
                {

                }
                #endregion



                #region Hospital
                // Header strings for the hospital block. Each stays empty if the profile query
                // fails or finds no ALL row; the header rows are still written, only blank.
                String hore_name = "";
                String hosp_location = "";
                String mobile = "";
                String emailid = "";
                String emailid1 = "";
                String addressAA = "";
                #region Hospital_AndLabdetails
                try
                {
                    // Reads the hospital profile marked Statusofdepartment ALL. concat joins
                    // street, city, state and pincode with no separator, and phone with mobile in
                    // the same way. For example, Phone 123 and Mobile 456 print as 123456.
                    string cmd = "SELECT t.Lab_name,concat(t.street,t.city,t.state,t.pincode) as 'address',concat(t.Phone,t.Mobile) as 'phone',t.email as 'email',t.web_site, t.Statusofdepartment, t.Statusfi1, t.[20newrecord5], t.Hospitalregtationno, t.Panno, t.[20newrecord1], t.logo_image, t.nabhlogo FROM   tbllab_profile t where Statusofdepartment='ALL'";

                    if (cona.State == ConnectionState.Closed)
                    {
                        cona.Open();
                    }
                    SqlCommand cmdds = new(cmd, cona);
                    SqlDataAdapter DACTIO1 = new SqlDataAdapter(cmdds);

                    DACTIO1.Fill(ds3);
                    if (ds3 != null)
                    {
                        if (ds3.Tables[0].Rows.Count != 0)
                        {
                            hore_name = ds3.Tables[0].Rows[0]["Lab_name"].ToString();

                            // Statusfi1 supplies the second header line, under the hospital name.
                            hosp_location = ds3.Tables[0].Rows[0]["statusfi1"].ToString();

                            addressAA = ds3.Tables[0].Rows[0]["address"].ToString();

                            mobile = ds3.Tables[0].Rows[0]["phone"].ToString();
                            emailid = ds3.Tables[0].Rows[0]["email"].ToString();
                            emailid1 = ds3.Tables[0].Rows[0]["web_site"].ToString();


                        }

                    }
                    // Closes the connection at the end of this block's success path. Later blocks
                    // reopen it through their State checks.
                    cona.Close();
                }
                catch
                {

                }
                #endregion
                #endregion
                // ds4 and the strings below hold the discharge record. They default to empty, and
                // an empty nextappointment hides the Next Appointment section.
                DataSet ds4 = new DataSet();

                #region lastvisitdate


                String nextappointment = "";
                String dod = "";
                String dateofoperation = "";
                String Status4 = "";
                String qualitiy = "";
                String str2 = "";
                try
                {

                    // Loads the discharge record for this admission, but only while its reception
                    // row has Status 6. Otherwise nothing is found and the Next Appointment
                    // section is left out. nextappointment is formatted as dd-MM-yyyy and only
                    // decides whether that section appears.
                    query = "select concat(FORMAT(t.currentdiscar,'dd-MM-yyyy'),'-', t.Time) as 'dod',t.dateofoperation,t.Status4,FORMAT(t.nextappointment,'dd-MM-yyyy') as 'nextappointment',t.statusf1,t.statusf2 from tblpatientdischarge t inner join tblreception_detail t1 on (t.patienthid=t1.rep_detailid) where t.patienthid=@serial and t1.Status='6'";

                    if (cona.State == ConnectionState.Closed)
                    {
                        cona.Open();
                    }
                    SqlCommand cmdds = new(query, cona);
                    cmdds.Parameters.AddWithValue("@serial", serial);

                    SqlDataAdapter DACTIO4 = new SqlDataAdapter(cmdds);

                    DACTIO4.Fill(ds4);
                    if (ds4 != null)
                    {
                        if (ds4.Tables[0].Rows.Count != 0)
                        {
                            dod = ds4.Tables[0].Rows[0]["dod"].ToString();
                            dateofoperation = ds4.Tables[0].Rows[0]["dateofoperation"].ToString();
                            Status4 = ds4.Tables[0].Rows[0]["Status4"].ToString();


                            nextappointment = ds4.Tables[0].Rows[0]["nextappointment"].ToString();

                            // statusf1 and statusf2 are the texts printed under Next Appointment
                            // Date, joined by a space.
                            qualitiy = ds4.Tables[0].Rows[0]["statusf1"].ToString();
                            str2 = ds4.Tables[0].Rows[0]["statusf2"].ToString();

                        }
                    }
                }

                catch
                {

                }

                #endregion

                #region Plaz

                // ds5 is declared outside the try so the section loop after it can read it.
                DataSet ds5 = new DataSet();
                try
                {
                    // Fetches the section headings that drive the report body: rows with status1
                    // 0, excluding the head '....', ordered by the status column. Changing status
                    // values in a100 therefore reorders the sections. The Rows.Count check below
                    // has an empty body; the rows are used by the loop further down.
                    query = "select id,Head,status1,status,STATUS2,STATUS3,new6 from a100 where status1='0' and Head!='....' order by status asc";

                    if (cona.State == ConnectionState.Closed)
                    {
                        cona.Open();
                    }
                    SqlCommand cmdds = new(query, cona);
                    //Execute the command and get back the results
                    SqlDataAdapter DACTIO5 = new SqlDataAdapter(cmdds);

                

                    // If this Fill fails, ds5 has no table. The loop over ds5.Tables[0] below has
                    // no inner try, so it throws and the outer catch returns 500.
                    DACTIO5.Fill(ds5);
                    if (ds5 != null)
                    {
                        if (ds5.Tables[0].Rows.Count != 0)
                        {

                        }
                    }
                }

                catch
                {

                }

                #endregion
                // From here the HTML is assembled in strict document order. Every step appends and
                // nothing is inserted later, so the closing tags further down must mirror the tags
                // opened here.
                ramtotalAmount = "<html xmlns='http://www.w3.org/1999/xhtml'><head id='Head1' runat='server'>    <title>Untitled Page</title>";
                ramtotalAmount += "<link rel='stylesheet' href='Stylesheets/bootstrap.min.css'></link>";
                ramtotalAmount += "<style type='text/css'> .normal   { font-variant: normal;  font-family:Arial; font-size: 12px; font-weight: normal; } .normal1 { font-variant: normal; font-family:Arial;  font-size: 13px; font-weight: bold;                } </style>";
                ramtotalAmount += "</head>";
                // Opens the form and two divs. The final append closes them together with the
                // bluediv opened next.
                ramtotalAmount += "<body> <form id='form1' runat='server'>    <div>        <div class='container-fluid'>";

                ramtotalAmount += "<div class='bluediv'>";
                // The outer table and its thead stay open until the last append, so all content,
                // including the patient block, sits inside this thead.
                ramtotalAmount += "<table style='width:100%; margin-left: 3%' border='0'> <thead>";
                ramtotalAmount += "<tr> <td colspan='4'> <table  border='0' style='width:100%'>";
                ramtotalAmount += "<tbody> <tr>";

                string webRootPath = _webHostEnvironment.WebRootPath;
                    // Six centred header rows follow: the hospital name in large type, then
                    // Statusfi1, address, phone, email and web site, each inserted as read from
                    // the profile row.
                    ramtotalAmount = ramtotalAmount + "<td style='text-align:center; width:80%'><font face='Arial' size='6'><b>" + hore_name + "</b></font></td></tr>";
                    ramtotalAmount = ramtotalAmount + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + hosp_location + "</font></td></tr>";
                    ramtotalAmount = ramtotalAmount + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + addressAA + "</font></td></tr>";
                    ramtotalAmount = ramtotalAmount + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + mobile + "</font></td></tr>";
                    ramtotalAmount = ramtotalAmount + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + emailid + "</font></td></tr>";
                    ramtotalAmount = ramtotalAmount + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + emailid1 + "</font></td></tr>";
                
                ramtotalAmount += "  </tbody></table></td></tr>";

              
                // Opens the patient_details table. It stays open through the heading sections, the
                // prescription and the next-appointment block, and is closed only after them.
                ramtotalAmount += " <tr><td colspan='4'><table style='width:100%;' class='patient_details' border='0'><tbody>";
                ramtotalAmount += "<tr> <td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                ramtotalAmount += "<tr><td colspan='4'> <div>";
                // Opens the inner table that holds the title, the patient grid and every heading
                // section. It is closed right after the heading loop.
                ramtotalAmount += "<table style='width:100%;' border='0'><tbody><tr><td style='text-align:center;padding:6px;' colspan='4' ><span>Discharge Summary</span></td></tr>";

                // Each row is a four-column label/value grid: labels at 17%, values at 40% and
                // 26%. The Address row spans the last three columns instead.
                ramtotalAmount = ramtotalAmount + "<tr> <td style='width:17%' class='normal1'>UHID:</td><td style='text-align:left; width:40%' class='normal'>" + UHIDNO + "</td> <td style='width:17%' class='normal1'>Birthdate.:</td><td style='text-align:left; width:26%' class='normal'> " + DOB + "</td></tr>";
                ramtotalAmount = ramtotalAmount + "<tr> <td style='width:17%' class='normal1'>Patient Name:</td><td style='text-align:left; width:40%' class='normal'>" + PatientName + "</td> <td style='width:17%' class='normal1'>Doctor Name: </td><td style='text-align:left; width:26%' class='normal'> " + DoctorName + "</td></tr>";
                ramtotalAmount = ramtotalAmount + "<tr> <td style='width:17%' class='normal1'>Gender:</td><td style='text-align:left; width:40%' class='normal'>" + Sex + "</td> <td style='width:17%' class='normal1'> Contact No: </td><td style='text-align:left; width:26%' class='normal'>" + PneNo + "</td></tr>";
                // cemail carries the ABHA address (the abhaaddress column) despite its name, and
                // AbhaNo carries the ABHA number.
                ramtotalAmount = ramtotalAmount + "<tr> <td style='width:17%' class='normal1'>ABHA No.:</td><td style='text-align:left; width:40%' class='normal'>" + AbhaNo + "</td><td style='width:17%' class='normal1'>ABHA Address:</td><td style='text-align:left; width:26%' class='normal'> " + cemail + "</td></tr>";
                ramtotalAmount = ramtotalAmount + "<tr> <td style='width:17%' class='normal1'>Address:</td><td style='text-align:left; width:80%' colspan='3' class='normal'>" + Address + "</td></tr>";

             
                ramtotalAmount += "<tr> <td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
              

                #region haldsloorisd
                // Walks the headings in ds5 order and emits a section only for the six head values
                // matched below. Any other head is skipped silently. Heads are compared exactly,
                // so a case or spacing difference in a100 makes its section disappear.
                for (int i = 0; i < ds5.Tables[0].Rows.Count; i++)
                {
                    // Each branch re-reads the head from ds5. The matching head decides both the
                    // query that runs and the layout of the section.
                    if (ds5.Tables[0].Rows[i]["Head"].ToString() == "VITALS")
                    {
                        DataSet pathologysideas = new DataSet();

                        // Fetches vital-sign and body-measurement results for this admission,
                        // ordered by tblcheckup id and not by category. This block has no try, so
                        // a failed query here ends the method with 500.
                        query = "select  t1.Name as 'Name',t.resulat as 'Result',t1.Status7,t1.Status6 from tbldischagetonexaminationdetails t inner join tblcheckup t1 on (t.checkup=t1.Id)  where t.patientid=@serial and t.status=0  and t.FinancialYear=@session and (t1.status7='Vital Signs' or t1.status7='Body Measurement') ORDER BY t1.id asc";

                        if (cona.State == ConnectionState.Closed)
                        {
                            cona.Open();
                        }
                        SqlCommand cmdds = new(query, cona);
                        cmdds.Parameters.AddWithValue("@serial", serial);
                        cmdds.Parameters.AddWithValue("@session", activeSession);
                        SqlDataAdapter DACTIO1 = new SqlDataAdapter(cmdds);
                        DACTIO1.Fill(pathologysideas);
                        if (pathologysideas != null)
                        {
                            if (pathologysideas.Tables[0].Rows.Count != 0)
                            {
                                string propNameee = "";
                                string propertyname = "";
                                // Visits the result rows in id order. Each row is written exactly
                                // once, under the category header most recently written.
                                for (int ii = 0; ii < pathologysideas.Tables[0].Rows.Count; ii++)
                                {

                                    string Nameqweqweqwr = pathologysideas.Tables[0].Rows[ii]["Name"].ToString();
                                    string Nameprofile = pathologysideas.Tables[0].Rows[ii]["Result"].ToString();
                                    string Status7 = pathologysideas.Tables[0].Rows[ii]["Status7"].ToString();
                                    string KPI = pathologysideas.Tables[0].Rows[ii]["Status6"].ToString();
                                    // Groups rows into categories by Status7, with propertyname
                                    // remembering the current category. The first row writes a
                                    // header; a row of the same category adds a line; a new
                                    // category writes a rule and a new header. Because rows come
                                    // in id order, interleaved categories repeat headers: Vital
                                    // Signs, Body Measurement, Vital Signs produces three headers.
                                    if (propertyname == "")
                                    {
                                        propertyname = Status7;


                                        ramtotalAmount = ramtotalAmount + " <tr><td colspan='2' class='normal1'><b>" + Status7 + "</b></td><td colspan='1' class='normal1'>Value</td><td colspan='1' class='normal1'>Unit</td></tr>";
                                        ramtotalAmount = ramtotalAmount + "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                                        // Each result row shows the checkup name, its result and
                                        // the Status6 value in the Unit column.
                                        ramtotalAmount = ramtotalAmount + " <tr><td colspan='2' class='normal'>" + Nameqweqweqwr + "</td><td colspan='1' class='normal'>" + Nameprofile + "</td><td colspan='1' class='normal'>" + KPI + "</td></tr> ";

                                    }
                                    else if (propertyname == Status7)
                                    {

                                        ramtotalAmount = ramtotalAmount + " <tr><td colspan='2' class='normal'>" + Nameqweqweqwr + "</td><td colspan='1' class='normal'>" + Nameprofile + "</td><td colspan='1' class='normal'>" + KPI + "</td></tr> ";

                                    }
                                    else
                                    {
                                        // On a change of category, propertyname is replaced before
                                        // the new header is written, so later rows of the same
                                        // category take the middle branch.
                                        propertyname = Status7;
                                        ramtotalAmount = ramtotalAmount + "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr>";

                                        ramtotalAmount = ramtotalAmount + " <tr><td colspan='2' class='normal1'><b>" + Status7 + "</b></td><td colspan='1' class='normal1'>Value</td><td colspan='1' class='normal1'>Unit</td></tr>";
                                        ramtotalAmount = ramtotalAmount + "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr>";

                                        ramtotalAmount = ramtotalAmount + " <tr><td colspan='2' class='normal'>" + Nameqweqweqwr + "</td><td colspan='1' class='normal'>" + Nameprofile + "</td><td colspan='1' class='normal'>" + KPI + "</td></tr> ";

                                    }
                                }
                            }
                        }

                        // This rule is written after the VITALS section even when no rows were
                        // found, so an empty VITALS section still leaves a separator line.
                        ramtotalAmount = ramtotalAmount + "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                    }
                    else if (ds5.Tables[0].Rows[i]["Head"].ToString() == "MEDICAL HISTORY")
                    {
                        try
                        {
                            // Reads the distinct diagnosis texts for this admission. Unlike the
                            // list sections below, this query has no FinancialYear filter.
                            query = "select distinct t1.dignosis as 'diagnosis' from tblDischargediagnosis t inner join tbldiagnosisprovisional t1 on(t.dignosisname=t1.id) where t.patientid=@serial";

                            if (cona.State == ConnectionState.Closed)
                            {
                                cona.Open();
                            }
                            DataSet caseStudy = new DataSet();
                            SqlCommand cmdds = new(query, cona);
                            cmdds.Parameters.AddWithValue("@serial", serial);
                            SqlDataAdapter DACTIO1 = new SqlDataAdapter(cmdds);
                            DACTIO1.Fill(caseStudy);
                            if (caseStudy != null)
                            {
                                if (caseStudy.Tables[0].Rows.Count != 0)
                                {

                                    for (int ii = 0; ii < caseStudy.Tables[0].Rows.Count; ii++)
                                    {

                                        string ramqw = caseStudy.Tables[0].Rows[ii]["diagnosis"].ToString();
                                        // Empty texts are skipped, but the heading is written only
                                        // together with row 0. If row 0 is empty and later rows
                                        // are not, those rows appear without the heading; if all
                                        // rows are empty, the section is omitted. The same rule
                                        // holds in the list sections below.
                                        if (ramqw != "")
                                        {
                                            if (ii == 0)
                                            {
                                                ramtotalAmount = ramtotalAmount + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + ds5.Tables[0].Rows[i]["Head"].ToString() + "</b></td></tr>";
                                                ramtotalAmount = ramtotalAmount + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + ramqw + " </td></tr>";
                                            }
                                            else
                                            {
                                                ramtotalAmount = ramtotalAmount + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + ramqw + " </td></tr>";
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {

                        }
                    }

                    else if (ds5.Tables[0].Rows[i]["Head"].ToString() == "PROCEDURES")
                    {
                        try
                        {
                            // This section and the next three do not check the connection state
                            // before filling. SqlDataAdapter.Fill opens a closed connection and
                            // closes it again afterwards, so they work either way.
                            query = "select Distinct t1.text from tbldischargesurgicalprocedure t inner join zzztblSURGICALPRO t1 on(t.patientdiagnosis=t1.id) where t.patientid=@serial and t.FinancialYear=@session";
                            DataSet caseStudy = new DataSet();
                          
                            SqlCommand cmdds = new(query, cona);
                            cmdds.Parameters.AddWithValue("@serial", serial);
                            cmdds.Parameters.AddWithValue("@session", activeSession);
                            SqlDataAdapter DACTIO1 = new SqlDataAdapter(cmdds);
                            DACTIO1.Fill(caseStudy);
                            if (caseStudy != null)
                            {
                                if (caseStudy.Tables[0].Rows.Count != 0)
                                {

                                    for (int ii = 0; ii < caseStudy.Tables[0].Rows.Count; ii++)
                                    {

                                        string ramqw = caseStudy.Tables[0].Rows[ii]["text"].ToString();
                                        if (ramqw != "")
                                        {
                                            if (ii == 0)
                                            {
                                                // The heading text is the a100 Head value itself,
                                                // here PROCEDURES.
                                                ramtotalAmount = ramtotalAmount + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + ds5.Tables[0].Rows[i]["Head"].ToString() + "</b></td></tr>";
                                                ramtotalAmount = ramtotalAmount + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + ramqw + " </td></tr>";
                                            }
                                            else
                                            {
                                                ramtotalAmount = ramtotalAmount + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + ramqw + " </td></tr>";
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {

                        }
                    }
                    else if (ds5.Tables[0].Rows[i]["Head"].ToString() == "CHIEF COMPLAINT")
                    {
                        try
                        {
                            // Reads the distinct symptom names recorded against this admission in
                            // the active financial year.
                            query = "select Distinct t1.Symptiomname from tbldischargefinaltablewithdoctorfindinP t inner join tblsymptionmaster t1 on(t.patientdiagnosis=t1.id) where t.patientid=@serial and t.FinancialYear=@session";
                            DataSet caseStudy = new DataSet();
                          
                            SqlCommand cmdds = new(query, cona);
                            cmdds.Parameters.AddWithValue("@serial", serial);
                            cmdds.Parameters.AddWithValue("@session", activeSession);
                            SqlDataAdapter DACTIO1 = new SqlDataAdapter(cmdds);
                            DACTIO1.Fill(caseStudy);
                            if (caseStudy != null)
                            {
                                if (caseStudy.Tables[0].Rows.Count != 0)
                                {

                                    for (int ii = 0; ii < caseStudy.Tables[0].Rows.Count; ii++)
                                    {

                                        string ramqw = caseStudy.Tables[0].Rows[ii]["Symptiomname"].ToString();
                                        if (ramqw != "")
                                        {
                                            if (ii == 0)
                                            {
                                                ramtotalAmount = ramtotalAmount + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + ds5.Tables[0].Rows[i]["Head"].ToString() + "</b></td></tr>";
                                                ramtotalAmount = ramtotalAmount + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + ramqw + " </td></tr>";
                                            }
                                            else
                                            {
                                                ramtotalAmount = ramtotalAmount + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + ramqw + " </td></tr>";
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {

                        }
                    }

                    else if (ds5.Tables[0].Rows[i]["Head"].ToString() == "INVESTIGATION")
                    {

                        #region testing fact
                        // testCount records how many completed tests were found. The loop below is
                        // bounded by the row count directly.
                        int testCount = 0;
                        try
                        {
                            // Reads the tests with teststatus 4 on the latest OPD visit found
                            // earlier, not on the discharge record. Each row's rectestopdsid keys
                            // the result lookup below.
                            query = "select testid,rectestopdsid from tblreceptiontestopddetails where Recptid=@opdid  and teststatus='4'";

                            if (cona.State == ConnectionState.Closed)
                            {
                                cona.Open();
                            }
                            DataSet ds = new DataSet();
                            SqlCommand cmdds = new(query, cona);
                            // Binds lastOpdId, not serial. When lastOpdId is empty, no tests match
                            // and the INVESTIGATION section prints nothing.
                            cmdds.Parameters.AddWithValue("@opdid", lastOpdId);
                            SqlDataAdapter da = new SqlDataAdapter(cmdds);
                            da.Fill(ds);
                            if (ds != null)
                            {
                                if (ds.Tables[0].Rows.Count != 0)
                                {
                                    testCount = ds.Tables[0].Rows.Count;

                                    // One iteration per completed test, and each iteration runs
                                    // its own results query, so n tests cost n extra round trips.
                                    for (int ik = 0; ik < ds.Tables[0].Rows.Count; ik++)
                                    {
                                        string receiptmasterid = "";
                                        string testidasdfdsa = "";
                                        try
                                        {
                                            // Read failures are swallowed and leave the ids empty.
                                            // In that case the results query for that row matches
                                            // nothing.
                                            receiptmasterid = ds.Tables[0].Rows[ik]["rectestopdsid"].ToString();
                                            testidasdfdsa = ds.Tables[0].Rows[ik]["testid"].ToString();

                                        }
                                        catch
                                        {

                                        }
                                        DataSet pathologysideas = new DataSet();

                                        // For each test receipt, pulls every measured feature with
                                        // its value, unit and a reference range built as Min-Max;
                                        // for example, min 4 and max 11 give 4-11. The filters
                                        // repeat the OPD id, status 0, teststatus 4 and the
                                        // financial year, so a result must satisfy all of them to
                                        // print.
                                        query = "select t4.Test_name, t6.Feature_name,t5.actualvalues,t6.unit,CONCAT(t6.Min_value,'-',t6.Max_value) as 'ref.no' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblreceptiontestopddetails t3 on (t3.Recptid=t1.rep_detailid) inner join test_master t4  on (t4.Test_Id=t3.testid) inner join tblpathologyprocess t5 on (t3.rectestopdsid=t5.receiptmasterid and t1.rep_detailid=t5.patientid)  inner join tblfeaturename t6 on (t5.featureid=t6.Feature_id) where t3.status='0' and t3.FinancialYear=@session and t1.rep_detailid=@opdid  and t3.teststatus='4'  and t5.receiptmasterid=@receiptid";

                                        if (cona.State == ConnectionState.Closed)
                                        {
                                            cona.Open();
                                        }
                                        // The outer command is not executed again after its Fill,
                                        // so reassigning cmdds here leaves the test list already
                                        // in ds intact.
                                        cmdds = new(query, cona);
                                        cmdds.Parameters.AddWithValue("@session", activeSession);
                                        cmdds.Parameters.AddWithValue("@opdid", lastOpdId);
                                        cmdds.Parameters.AddWithValue("@receiptid", receiptmasterid);
                                        SqlDataAdapter DACTIO4 = new SqlDataAdapter(cmdds);
                                        DACTIO4.Fill(pathologysideas);
                                        if (pathologysideas != null)
                                        {
                                            if (pathologysideas.Tables[0].Rows.Count != 0)
                                            {
                                            }
                                        }


                                        if (pathologysideas != null)
                                        {
                                            if (pathologysideas.Tables[0].Rows.Count != 0)
                                            {
                                                // Each test with results gets its own nested
                                                // five-column table: a header, a rule, the test
                                                // name, one line per feature, then a closing rule. A
                                                // test with no result rows produces nothing.
                                                ramtotalAmount += "<tr><td colspan='4'> <div>";
                                                ramtotalAmount += "<table style='width:100%;' border='0'><tbody>";
                                                ramtotalAmount += " <tr class='normal1'><td style='width:50%'><b>Description</b></td><td style='width:20%'><b>Result</b></td><td style='width:10%'><b >Unit</b></td><td style='width:15%'><b>Ref.Range</b></td><td style='width:5%'></td></tr>";
                                                ramtotalAmount += " <tr><td colspan=5 style='border-bottom:1px solid black; text-align:center; width:60px;'><b></b></td></tr>";
                                                // Features print in the order the server returns
                                                // them, since the query has no ORDER BY.
                                                for (int i3 = 0; i3 < pathologysideas.Tables[0].Rows.Count; i3++)
                                                {
                                                    // Test_name is taken from the first row and printed
                                                    // once, above all the features of this receipt.
                                                    if (i3 == 0)
                                                    {
                                                        ramtotalAmount = ramtotalAmount + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + pathologysideas.Tables[0].Rows[i3]["Test_name"].ToString() + "</b></td></tr>";
                                                    }
                                                    // Five cells per feature: the name at 50%, the value
                                                    // at 20%, the unit at 10%, the right-aligned range
                                                    // at 15% and an empty 5% spacer.
                                                    ramtotalAmount = ramtotalAmount + "<tr class='normal'> <td style='width:50%'>" + pathologysideas.Tables[0].Rows[i3]["Feature_name"].ToString() + "</td><td style='width:20%'>" + pathologysideas.Tables[0].Rows[i3]["actualvalues"].ToString() + "</td><td  style=' width:10%'>" + pathologysideas.Tables[0].Rows[i3]["unit"].ToString() + "</td><td style='text-align:right; width:15%'>" + pathologysideas.Tables[0].Rows[i3]["ref.no"].ToString() + "</td><td style='width:5%'></td></tr>";
                                                }
                                                ramtotalAmount += " <tr><td colspan=5 style='border-bottom:1px solid black; text-align:center; width:60px;'><b></b></td></tr>";
                                                ramtotalAmount += " </tbody></table></div></td></tr>";
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {

                        }
                        #endregion



                    }
                    else if (ds5.Tables[0].Rows[i]["Head"].ToString() == "ALLERGIES")
                    {
                        try
                        {
                            // Lists the distinct stattusofpatientcoursehospital values linked
                            // through the add-other tables for this admission and financial year,
                            // under the ALLERGIES heading.
                            query = "select Distinct t.stattusofpatientcoursehospital from tbldischargedetailsnewtableadddother5 t inner join tbldischargefinaltabledischargedetailsdnew11newtableaddother5 t1 on(t.id=t1.coursesinthehospotal) where t1.patientid=@serial and t1.FinancialYear=@session";
                            DataSet caseStudy = new DataSet();
                       
                            SqlCommand cmdds = new(query, cona);
                            cmdds.Parameters.AddWithValue("@serial", serial);
                            cmdds.Parameters.AddWithValue("@session", activeSession);
                            SqlDataAdapter DACTIO1 = new SqlDataAdapter(cmdds);
                            DACTIO1.Fill(caseStudy);
                            if (caseStudy != null)
                            {
                                if (caseStudy.Tables[0].Rows.Count != 0)
                                {

                                    for (int ii = 0; ii < caseStudy.Tables[0].Rows.Count; ii++)
                                    {

                                        string ramqw = caseStudy.Tables[0].Rows[ii]["stattusofpatientcoursehospital"].ToString();
                                        if (ramqw != "")
                                        {
                                            if (ii == 0)
                                            {
                                                ramtotalAmount = ramtotalAmount + " <tr class='normal1'><td style='width:90%' colspan='4'><b>" + ds5.Tables[0].Rows[i]["Head"].ToString() + "</b></td></tr>";
                                                ramtotalAmount = ramtotalAmount + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + ramqw + " </td></tr>";
                                            }
                                            else
                                            {
                                                ramtotalAmount = ramtotalAmount + " <tr class='normal'><td style='width:90%; text-align:left;' colspan='4'> " + ramqw + " </td></tr>";
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {

                        }
                    }
                    else if (ds5.Tables[0].Rows[i]["Head"].ToString() == "FAMILY HISTORY")
                    {
                        try
                        {
                            // Reads the family-history entries for this admission. This query has
                            // no DISTINCT, so a repeated entry prints twice. Its cells use 100%
                            // width instead of 90%.
                            query = "select t1.stattusofpatientcoursehospital from tbldischargefinaltablefamilyhistory t inner join tblfamilyhisory t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@serial and t.FinancialYear=@session";
                            DataSet caseStudy = new DataSet();
                          
                            SqlCommand cmdds = new(query, cona);
                            cmdds.Parameters.AddWithValue("@serial", serial);
                            cmdds.Parameters.AddWithValue("@session", activeSession);
                            SqlDataAdapter DACTIO1 = new SqlDataAdapter(cmdds);
                            DACTIO1.Fill(caseStudy);
                            if (caseStudy != null)
                            {
                                if (caseStudy.Tables[0].Rows.Count != 0)
                                {

                                    for (int ii = 0; ii < caseStudy.Tables[0].Rows.Count; ii++)
                                    {

                                        string ramqw = caseStudy.Tables[0].Rows[ii]["stattusofpatientcoursehospital"].ToString();
                                        if (ramqw != "")
                                        {
                                            if (ii == 0)
                                            {
                                                ramtotalAmount = ramtotalAmount + " <tr class='normal1'><td style='width:100%' colspan='4'><b>" + ds5.Tables[0].Rows[i]["Head"].ToString() + "</b></td></tr>";
                                                ramtotalAmount = ramtotalAmount + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + ramqw + " </td></tr>";
                                            }
                                            else
                                            {
                                                ramtotalAmount = ramtotalAmount + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + ramqw + " </td></tr>";
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {

                        }
                    }


                }
                // Closes the inner table opened at the title row, along with its div, cell and
                // row, ending the heading sections. The patient_details table stays open.
                ramtotalAmount += "</tbody></table></div></td></tr>";

                #endregion

                #region prescription
                string val3 = "";
                DataSet dsopdslipdsid = new DataSet();


                // Loads the discharge prescription in entry order (recmedicineopdsid). The mm
                // column builds a schedule text. When Dosage is None it is just Morning. Otherwise
                // it is the dosage in brackets plus an M, A, E or N part for each non-zero time,
                // with counts from noofdosage, Status1, Status2 and Status3. Dosage BD with
                // Morning 1, Night 1, Afternoon and Evening 0, noofdosage 1 and Status3 1 yields
                // "(BD) M-1, N-1, ". This query has no try, so a failure returns 500.
                query = "select t1.id, t1.Medicinename as 'Medicinename',t3.Dosage as 'Nooftimes',(case when t3.Dosage='None' then t.Morning else (Concat('(',t3.Dosage,') ',(case when t.Morning ='0' then '' else concat('M','-',t3.noofdosage,', ')end ),(case when t.Afternoon ='0' then '' else concat('A','-',t3.Status1,', ')end ),(case when t.Evening ='0' then '' else concat('E','-',t3.Status2,', ')end ),(case when t.Night ='0' then '' else concat('N','-',t3.Status3,', ')end )) )end )as 'mm',(case when t3.Dosage='None' then '' else t2.Feature_name end) as 'Feature_name',(case when t.field3='Regular' then'Regular' else t.field3 end) as 'No of Days',t2.Status5,t.Status3,t.Status7,t.Status6 from tbldischagetmedicicaldetails1dishcarge t inner join medicinemaster t1 on (t.medicineid=t1.id) inner join medicinefeature_master t2 on (t.wayofuse=t2.Feature_Id) inner join tbldosage t3  on(t.Disageid=t3.Id ) where t.Recptid=@serial and t.FinancialYear=@session order by t.recmedicineopdsid asc";

                if (cona.State == ConnectionState.Closed)
                {
                    cona.Open();
                }
                SqlCommand cmdddss = new(query, cona);
                cmdddss.Parameters.AddWithValue("@serial", serial);
                cmdddss.Parameters.AddWithValue("@session", activeSession);
                // Execute the command and get back the results
                SqlDataAdapter DACTIOss = new SqlDataAdapter(cmdddss);

               
                DACTIOss.Fill(dsopdslipdsid);
                if (dsopdslipdsid != null)
                {
                    if (dsopdslipdsid.Tables[0].Rows.Count != 0)
                    {
                        val3 = "1";
                        string ramlksss = "";
                      
                        // da numbers the printed medicines. It increases only for rows with a
                        // medicine name, so the numbering stays 1, 2, 3 even when empty names are
                        // skipped.
                        int da = 0;
                        // Rows are visited in recmedicineopdsid order. Index 0 writes the table
                        // header along with its line, and every later index adds one numbered
                        // line.
                        for (int i = 0; i < dsopdslipdsid.Tables[0].Rows.Count; i++)
                        {
                            string relativestaas = "";
                            string val = "";
                            string id565 = "";
                            string opdid789 = "";
                            opdid789 = dsopdslipdsid.Tables[0].Rows[i]["Medicinename"].ToString();
                            string pan = "";
                            string urgence = "";
                            // urgence, refund1 and bill hold the column captions Dosage, Way of
                            // Use and Duration used in the header row.
                            urgence = "Dosage";
                            // The Dosage column shows Nooftimes, the raw t3.Dosage value, not the
                            // composed mm schedule.
                            pan = dsopdslipdsid.Tables[0].Rows[i]["Nooftimes"].ToString();
                            string pan1 = "";
                            string bill = "";
                            bill = "Duration";
                            pan1 = dsopdslipdsid.Tables[0].Rows[i]["No of Days"].ToString();
                            string qty = "";
                            string qty1 = "";
                            qty1 = "Qty";
                            qty = dsopdslipdsid.Tables[0].Rows[i]["Status3"].ToString();
                            string refund = "";
                            string refund1 = "";
                            refund1 = "Way of Use";
                            // Single quotes in the way-of-use text are doubled, so a'b prints as
                            // a''b in the PDF.
                            refund = dsopdslipdsid.Tables[0].Rows[i]["Feature_name"].ToString().Replace("'", "''");
                            string refund2 = "";
                            try
                            {
                                refund2 = dsopdslipdsid.Tables[0].Rows[i]["Status5"].ToString();
                            }
                            catch
                            {
                            }
                            string bill1 = "1";
                              try
                             {
                                // An empty Status6 falls back to "1". An exception while reading
                                // it also leaves the "1" default.
                                bill1 = dsopdslipdsid.Tables[0].Rows[i]["Status6"].ToString();
                                if (bill1 == "")
                                {
                                    bill1 = "1";
                                }
                              }
                              catch
                              {
                              }
                              string cat = "";

                                ramlksss = "Jordan";
                            if (opdid789 != "")
                            {
                                try
                                {
                                    // The Rx table is opened only with the row at index 0. If that
                                    // row's medicine name is empty, no header or table is written,
                                    // and later rows are appended without one.
                                    if (i == 0)
                                    {
                                        da = da + 1;
                                    
                                        ramtotalAmount += "<tr>";
                                        // Opens a row, a five-column cell and a nested table
                                        // holding the Rx caption, a rule and the column headings.
                                        // The table is closed after the loop, in Plaz1.
                                        ramtotalAmount = ramtotalAmount + "<td colspan='5'><table style='width:100%; ' border='0' ><tbody><tr><td style='width:50%' colspan='4' class='normal1'>Rx</td></tr>";
                                        ramtotalAmount = ramtotalAmount + "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                                        ramtotalAmount = ramtotalAmount + "<tr><td style='width:60%' class='normal1' colspan='2'>Medicine</td><td style='width:5%' class='normal1'>" + urgence + "</td><td style='width:20%' class='normal1'>" + refund1 + "</td><td style='width:10%' class='normal1'>" + bill + "</td></tr>";
                                        ramtotalAmount = ramtotalAmount + "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                                        ramtotalAmount = ramtotalAmount + "<tr><td style='width:60%' class='normal' colspan='2'>" + da + ") " + opdid789 + "</td><td style='width:5%' class='normal'>" + pan + "</td><td style='width:20%' class='normal'>" + refund + "</td><td style='width:10%' class='normal'>" + pan1 + "</td></tr>";
                                    }
                                    else
                                    {

                                        da = da + 1;
                                        // Each later medicine adds one numbered row: name, dosage,
                                        // way of use and duration. Duration is No of Days, which
                                        // is field3 in both branches of its CASE.
                                        ramtotalAmount = ramtotalAmount + "<tr><td style='width:60%' class='normal' colspan='2'>" + da + ") " + opdid789 + "</td><td style='width:5%' class='normal'>" + pan + "</td><td style='width:20%' class='normal'>" + refund + "</td><td  style='width:10%' class='normal'>" + pan1 + "</td></tr>";
                                    }

                                }
                                catch
                                {

                                }
                            }
                        }
                    }

                }
                #endregion

                #region Plaz1

                // Closes the Rx table whenever prescription rows exist, matching the open done
                // with the first row.
                if (dsopdslipdsid != null && dsopdslipdsid.Tables[0].Rows.Count > 0)
                {
                    ramtotalAmount += " </tbody></table> </td></tr>";
                }
                #endregion

                #region MainPlaze2
                // This rule is written after the prescription even when there is none.
                ramtotalAmount += "<tr><td colspan='5' style='border-bottom:1px solid black;'></td></tr>";
                // The next-appointment section appears only when the discharge query returned a
                // date. Its body shows statusf1 and statusf2, not the date itself.
                if (nextappointment != "")
                {



                    ramtotalAmount += " <tr class='normal1'><td style='width:100%; text-align:left;' colspan='4'>Next Appointment Date</td></tr>";
                    ramtotalAmount = ramtotalAmount + " <tr class='normal'><td style='width:100%; text-align:left;' colspan='4'> " + qualitiy + " " + str2 + " </td></tr>";

                }
                // Closes the patient_details table opened before the title.
                ramtotalAmount += "</tbody></table></td></tr>";


                #endregion

                #region MainPlaze2Again

                // Opens a separate table for the footer: two blank spacer rows, then the signature
                // line.
                ramtotalAmount += "<tr><td colspan='4'><div><table style='width:100%;' border='0'><tbody>";


                ramtotalAmount += "<tr><td style='text-align:left;' width='80%' colspan='5'><b>&nbsp;</b></td></tr>";
                ramtotalAmount += "<tr><td style='text-align:left;' width='80%' colspan='5'><b>&nbsp;</b></td></tr>";


                // Prepare By shows Global.User_FullName as it is when the report is rendered. The
                // right-hand cell repeats the hospital name from the profile query.
                ramtotalAmount = ramtotalAmount + "<tr><td style='text-align:left;' width='5%' class='normal1' colspan='2'>Prepare By:" + Global.User_FullName + "</td><td style='text-align:right;' width='60%' colspan='3' class='normal1'> For " + hore_name + "</td></tr>";

                ramtotalAmount = ramtotalAmount + "</tbody></table></div></td></tr>";


                // Closes the thead, the outermost table, the three divs, the form, the body and
                // the html element opened at the top.
                ramtotalAmount += " </thead></table>  </div></div>    </div>    </form></body></html>";

                #endregion


            }           
             



            catch
            {
                // Any exception not absorbed by an inner catch ends here with a bare 500 and no
                // PDF. The connection is still disposed by its using declaration.
                return StatusCode(500);
            }
            // Renders the HTML string to a PDF named DischargeSummary.pdf. The result exposes both
            // the raw Bytes and a Base64 string.
            var result = ValnelorPDF.GeneratePdf(ramtotalAmount, "DischargeSummary.pdf", null);
            // Stores the Base64 copy in the field pdfbyteforsavetimepdf, in addition to returning
            // the bytes.
            pdfbyteforsavetimepdf = result.Base64;
            // Returns the bytes with the application/pdf content type and a download file name.
            // ASP.NET Core then sends a Content-Disposition attachment header.
            return File(result.Bytes, "application/pdf", "DischargeSummary.pdf");
        }
    }
}
