/*
 * Serves the imaging desk's work on radiology tests: patient worklists, per-patient test pick
 * lists, saving report text for a test, and turning saved text into a printable PDF. A typical
 * path starts with an action such as Regularimaging. It stores the chosen patient id and type in
 * session and redirects to a page action, which reads those keys back to list the patient's tests
 * for today in the financial year held in Global.Activesession. Callers post a JSON list to
 * InsertCustomers or InsertCustomersupdate, which write the report text into
 * tblradiologyheadinganddetailswmapped. The two report actions rebuild that text as HTML, convert
 * it to PDF bytes, park the bytes in session under "ImagingReport.pdf" and redirect to
 * Printimglab, after which ImagingReportPdf streams them. Each database method opens its own
 * SqlConnection from the DatabaseConnection string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using HtmltoPDF;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using WebApplication1.Models;
namespace WebApplication1.Controllers
{
    /// <summary>
    /// Actions read Global members through the type name, so Activesession, User_FullName and
    /// sessionstatusactiveandclose are shared static values. The patient id, patient type and
    /// generated PDF live in the per-user session.
    /// </summary>
    [SessionCheck]
    public class ImagingController : Controller
    {
        /// <summary>
        /// Supplies the DatabaseConnection connection string, which each database method reads
        /// again before opening its own connection.
        /// </summary>
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Used only to locate WebRootPath, so that the report HTML can point at newlogo/logo.png.
        /// </summary>
        private readonly IWebHostEnvironment _webHostEnvironment;
        public ImagingController(IWebHostEnvironment webHostEnvironment, IConfiguration configuration)
        {
            _webHostEnvironment = webHostEnvironment;
            _configuration = configuration;
        }
        /// <summary>
        /// Builds the same model as imagingIndex. It holds the pick list of the session patient's
        /// tests still at status '6' today, plus that patient's reception detail row if it is dated
        /// today. Nothing here writes to the database.
        /// </summary>
        public IActionResult Mainindexupdate()
        {
            // Produces today's date as a yyyy-MM-dd string. It formats Now with the culture's
            // short date and parses it back, which drops the time part. The string is compared
            // with Currentdate below, so only a reception entry dated today matches.
            string updateimagingcurrentdateupdate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string time = String.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            // Set by Regularimaging, Regularimagingreport or Regularimagingupdate. If none of them
            // ran in this session, the value is null.
            string previousrecordimagingid = HttpContext.Session.GetString("Regularimagingpid");
            Detail model = new Detail();
            // Filled outside the try block, so a failure in the pick-list query ends the request
            // with an error instead of being swallowed like the reception lookup below.
            model.COMINVESTIGATIONDETAILSD = bindimagingtestname();
            try
            {
                // Matches only the tblreception_detail row whose id equals the session patient id,
                // whose Currentdate is today and whose year is the active financial year. A
                // patient registered on an earlier day gives an empty list.
                string query = "select rep_detailid,remark from tblreception_detail where rep_detailid=@pid and Currentdate=@date and FinancialYear = @fy";
                using (SqlConnection con = new SqlConnection(connectionString))
                {
                    List<Detail> myList = new List<Detail>();
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    SqlCommand myCommand = new SqlCommand(query, con);
                    // AddWithValue with a null value leaves the parameter without a value, and SQL
                    // Server then rejects the command. A missing session id is therefore bound as
                    // an empty string instead.
                    myCommand.Parameters.AddWithValue("@pid", previousrecordimagingid ?? "");
                    myCommand.Parameters.AddWithValue("@date", updateimagingcurrentdateupdate);
                    // Global.Activesession is a shared static value, so every user's query at that
                    // moment filters on the same financial year.
                    myCommand.Parameters.AddWithValue("@fy", Global.Activesession);
                    SqlDataReader dr = myCommand.ExecuteReader();
                    while (dr.Read())
                    {
                        Detail repd = new Detail();
                        // rep_detailid is read as text and converted back to int. A non-numeric
                        // value throws, lands in the empty catch and leaves OPDBILLINGONLYDETAILSD
                        // unassigned.
                        repd.Patietnautoid = Convert.ToInt32(dr["rep_detailid"].ToString());
                        // The reception detail remark travels in Patiettypedetailsd.
                        // InsertCustomers stores whatever arrives in that same field as typecase.
                        repd.Patiettypedetailsd = dr["remark"].ToString();
                        myList.Add(repd);

                    }
                    dr.Close();
                    // Assigned only after the reader finishes, so any exception earlier in the
                    // block leaves the property at its default while the view still renders.
                    model.OPDBILLINGONLYDETAILSD = myList;
                }
            }
            catch
            { }
            return View(model);
        }
        /// <summary>
        /// JSON endpoint over Getchargeratedetailsd. It returns an array of items whose Text and
        /// Value both hold saved report text, and the array is empty when nothing is stored for
        /// that test.
        /// </summary>
        [HttpGet]
        public JsonResult Getratedetalofchargeno(int pid, string ptype, int radiologymasteid, string Treatementmasteiddd)
        {
            List<SelectListItem> userList = Getchargeratedetailsd(pid, ptype, radiologymasteid, Treatementmasteiddd);
            return Json(userList);
        }
        /// <summary>
        /// Looks up saved report text (status7) for one test of one patient in the active financial
        /// year. The ptype values 'OPD', '.' and 'IPD' all produce the same query text. Any other
        /// ptype leaves the command text empty, so ExecuteReader throws and the JSON action fails.
        /// </summary>
        List<SelectListItem> Getchargeratedetailsd(int pid, string ptype, int radiologymasteid, string Treatementmasteiddd)
        {
            string decidernew = "N";
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            List<SelectListItem> userList = new List<SelectListItem>();
            // Treatementmasteiddd only goes through ToString here, so a missing query-string value
            // (null) throws before any query runs.
            string getstatusmaindtl = Treatementmasteiddd.ToString();
            int getId = radiologymasteid;
            int getsubid = pid;
            SqlConnection con = new SqlConnection(connectionString);
            string query = "";
            if (ptype == "OPD" || ptype == ".")
            {
                query = "select status7 from tblradiologyheadinganddetailswmapped where radiologyid=@radiologyid and  patientid=@patientid and FinancialYear=@fy";
            }
            else
            if (ptype == "IPD")
            {
                query = "select status7 from tblradiologyheadinganddetailswmapped where radiologyid=@radiologyid and  patientid=@patientid and FinancialYear=@fy";
            }
            // The connection is not in a using block, so the con.Close below is reached only when
            // the reader loop completes.
            using (SqlCommand cmd = new SqlCommand(query))
            {
                cmd.Parameters.AddWithValue("@radiologyid", radiologymasteid.ToString());
                cmd.Parameters.AddWithValue("@patientid", getsubid.ToString());
                cmd.Parameters.AddWithValue("@fy", Global.Activesession);
                cmd.Connection = con;
                con.Open();
                SqlDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    // Each stored row becomes one item, with the same text as Text and Value.
                    // Several rows for the same test yield several items, in no fixed order
                    // because the query has no ORDER BY.
                    userList.Add(new SelectListItem
                    {
                        Text = dr["status7"].ToString(),
                        Value = dr["status7"].ToString()
                    });
                }
                con.Close();
            }
            return userList;
        }
        //imaging section
        public IActionResult ImagingIndexupdate()
        {
            // Edit counterpart of imagingIndex, with the identical reception lookup. The pick list
            // comes from bindimagingtestnameupdate, so it offers today's tests already at status
            // '2'. For OPD rows, that is the status InsertCustomers sets after a first save.
            string updateimagingcurrentdateupdate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string time = String.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");

            string previousrecordimagingid = HttpContext.Session.GetString("Regularimagingpid");

            Detail model = new Detail();
            // Swapping this call for bindimagingtestname is the only difference from
            // Mainindexupdate and imagingIndex.
            model.COMINVESTIGATIONDETAILSD = bindimagingtestnameupdate();
            //for last id get start
            try
            {
                string query = "select rep_detailid,remark from tblreception_detail where rep_detailid=@pid and Currentdate=@date and FinancialYear = @fy";
                using (SqlConnection con = new SqlConnection(connectionString))
                {
                    List<Detail> myList = new List<Detail>();
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    SqlCommand myCommand = new SqlCommand(query, con);
                    myCommand.Parameters.AddWithValue("@pid", previousrecordimagingid ?? "");
                    myCommand.Parameters.AddWithValue("@date", updateimagingcurrentdateupdate);
                    myCommand.Parameters.AddWithValue("@fy", Global.Activesession);
                    SqlDataReader dr = myCommand.ExecuteReader();

                    while (dr.Read())
                    {

                        Detail repd = new Detail();
                        repd.Patietnautoid = Convert.ToInt32(dr["rep_detailid"].ToString());
                        repd.Patiettypedetailsd = dr["remark"].ToString();
                        myList.Add(repd);

                    }
                    dr.Close();

                    model.OPDBILLINGONLYDETAILSD = myList;

                }
            }
            catch
            { }
            //for last id get end
            return View(model);
        }
        /// <summary>
        /// Landing page after Regularimaging. It offers the session patient's tests still at status
        /// '6' for today, read by bindimagingtestname, together with the patient's reception detail
        /// row from today. Errors in the second lookup are swallowed and the view still renders.
        /// </summary>
        public IActionResult imagingIndex()
        {
            string updateimagingcurrentdate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string time = String.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
                     
            string previousrecordimagingid = HttpContext.Session.GetString("Regularimagingpid");

            Detail model = new Detail();
            model.COMINVESTIGATIONDETAILSD = bindimagingtestname();
            //for last id get start
            try
            {
                string query = "select rep_detailid,remark from tblreception_detail where rep_detailid=@pid and Currentdate=@date and FinancialYear = @fy";
                using (SqlConnection con = new SqlConnection(connectionString))
                {
                    List<Detail> myList = new List<Detail>();
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    SqlCommand myCommand = new SqlCommand(query, con);
                    myCommand.Parameters.AddWithValue("@pid", previousrecordimagingid ?? "");
                    myCommand.Parameters.AddWithValue("@date", updateimagingcurrentdate);
                    myCommand.Parameters.AddWithValue("@fy", Global.Activesession);
                    SqlDataReader dr = myCommand.ExecuteReader();
                    
                    while (dr.Read())
                    {
                        
                            Detail repd = new Detail();
                            repd.Patietnautoid =Convert.ToInt32(dr["rep_detailid"].ToString());
                            repd.Patiettypedetailsd = dr["remark"].ToString();
                            myList.Add(repd);

                    }
                    dr.Close();

                    model.OPDBILLINGONLYDETAILSD = myList;

                }
            }
            catch
            { }
            //for last id get end
            return View(model);
        }
        /// <summary>
        /// Builds the dropdown of radiology tests for the session patient dated today in the active
        /// financial year, whose row in the OPD or IPD order table has Status '2'. Text is the test
        /// name from tblradiologymaster and Value is its Id, so the selected value is a master test
        /// id.
        /// </summary>
        private List<SelectListItem> bindimagingtestnameupdate()
        {
            string mainpid = HttpContext.Session.GetString("Regularimagingpid");
            List<SelectListItem> items = new List<SelectListItem>();
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            // Chooses the table. The exact value "IPD" reads tblipdrediologytable; anything else,
            // including a missing type, reads tblopdrediologytable.
            string mainpidtype = HttpContext.Session.GetString("Regularimagingpidtype");

            String currentdatenow = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            String currenttimenow = String.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();

            using (SqlConnection con = new SqlConnection(connectionString))
            {
                string query = "";
                if (mainpidtype == "IPD")
                {
                    // The IPD query also returns a combined 'type -- test' label and Subsession,
                    // but only Description and ID are copied into the list below.
                    query = "select distinct t4.id as 'typeid',t.Radiology as 'Description',t4.Radiologytypemaster as 'gr',t.Id as 'ID'," +
                         "Concat(t4.Radiologytypemaster,' -- ',t.Radiology) as 'Radiology',t.Subsession,t4.Radiologytypemaster from tblipdrediologytable t1 inner join tblradiologymaster t on (t1.RadilogyMasterid=t.Id) inner join tblradiologytypemaster t4 on (t.Status1=t4.id) where t1.Patientid=@pid " +
                         " and t1.Status='2' and t1.FinancialYear=@fy and t1.Date=@date";
                }
                else
                {
                    // DISTINCT collapses duplicate order rows. A test ordered twice today for the
                    // same patient yields identical selected columns and appears once.
                    query = "select distinct t4.id as 'typeid',t4.Radiologytypemaster as 'gr',t.Radiology as 'Description',t.Id as 'ID' from tblopdrediologytable t1 inner join tblradiologymaster t on (t1.RadilogyMasterid=t.Id) inner join tblradiologytypemaster t4 on (t.Status1=t4.id) " +
                             "  where t1.Patientid=@pid and t1.Status='2' and t1.FinancialYear=@fy and t1.Date=@date";

                }
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Parameters.AddWithValue("@pid", mainpid ?? "");
                    cmd.Parameters.AddWithValue("@fy", Global.Activesession);
                    // The date is today's yyyy-MM-dd string, so tests ordered on earlier days
                    // never appear, even at the matching status.
                    cmd.Parameters.AddWithValue("@date", currentdatenow);
                    cmd.Connection = con;
                    con.Open();
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {

                            items.Add(new SelectListItem
                            {
                                Text = dr["Description"].ToString(),
                                Value = dr["ID"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            }
            return items;
        }
        /// <summary>
        /// Same lookup as bindimagingtestnameupdate except that it selects rows with Status '6'.
        /// Once InsertCustomers moves today's OPD row to '2', that test drops out of this list and
        /// shows up in the update list instead.
        /// </summary>
        private List<SelectListItem> bindimagingtestname()
        {
            string mainpid = HttpContext.Session.GetString("Regularimagingpid");
            List<SelectListItem> items = new List<SelectListItem>();
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            string mainpidtype = HttpContext.Session.GetString("Regularimagingpidtype");

            String currentdatenow = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            String currenttimenow = String.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();

            using (SqlConnection con = new SqlConnection(connectionString))
            {
                string query = "";
                if (mainpidtype == "IPD")
                {
                    query = "select distinct t4.id as 'typeid',t.Radiology as 'Description',t4.Radiologytypemaster as 'gr',t.Id as 'ID'," +
                         "Concat(t4.Radiologytypemaster,' -- ',t.Radiology) as 'Radiology',t.Subsession,t4.Radiologytypemaster from tblipdrediologytable t1 inner join tblradiologymaster t on (t1.RadilogyMasterid=t.Id) inner join tblradiologytypemaster t4 on (t.Status1=t4.id) where t1.Patientid=@pid " +
                         " and t1.Status='6' and t1.FinancialYear=@fy and t1.Date=@date";
                }
                else
                {
                    query = "select distinct t4.id as 'typeid',t4.Radiologytypemaster as 'gr',t.Radiology as 'Description',t.Id as 'ID' from tblopdrediologytable t1 inner join tblradiologymaster t on (t1.RadilogyMasterid=t.Id) inner join tblradiologytypemaster t4 on (t.Status1=t4.id) "+
                        "  where t1.Patientid=@pid and t1.Status='6' and t1.FinancialYear=@fy and t1.Date=@date";
                    
                }
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Parameters.AddWithValue("@pid", mainpid ?? "");
                    cmd.Parameters.AddWithValue("@fy", Global.Activesession);
                    cmd.Parameters.AddWithValue("@date", currentdatenow);
                    cmd.Connection = con;
                    con.Open();
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {

                            items.Add(new SelectListItem
                            {
                                Text = dr["Description"].ToString(),
                                Value = dr["ID"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            }
            return items;
        }
        //regular
        [HttpPost]
        public IActionResult Regularpathreport(string data1, string data2, string data3,string data4)
        {
            // POST action that assembles an HTML report for one reception detail id passed as
            // data1. The report holds a hospital letterhead, a patient header with doctor and
            // department, then every saved report text for that patient in the active financial
            // year, across all tests. The HTML becomes PDF bytes, which are stored in session
            // before the browser is redirected to Printimglab.
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            String html = "";
            // data1.ToString() throws on a null data1 before any query, so the action fails with
            // an unhandled exception instead of producing an empty report.
            string getpatientid22 = data1.ToString();
            
            string getcurrenttime222 = "";
            DataSet dsMainDetails;
            String todaydated = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            using SqlConnection cone = new SqlConnection(connectionString);
            // One connection, declared with a using declaration, is shared by all four queries and
            // disposed when the method returns. Each step reopens it if an earlier step closed it.
            DataSet Map_speciality22 = new DataSet();
            SqlCommand cmd;
            DataSet dshospitaldetailspk = new DataSet();
            // Every field starts as an empty string, so a patient with no matching row still gets
            // a report with blank header cells rather than a null error.
            string com_Name = "", com_Date = "", com_phoneno = "", com_Age = "", com_Address = "", com_Opdipdno = "", com_Ipdadmissionstatus = "", com_fathername = "", com_Bedno = "", com_theaterchargeamt = "",
                com_uhidautono = "", com_adharcard = "", com_ipdno = "", com_weight = "", com_similarnumberyn = "", com_similarnumbertext = "", com_difference = "";
            try
            {
                // Joins the tblreception_detail row with the tblreception row sharing its repid.
                // 'date' combines the visit date and Time, so a Time of '10:30 AM' gives
                // 'dd-MM-yyyy 10:30 AM' with the date filled in. 'age' joins age and sex, for
                // example '34/M'.
                getcurrenttime222 = "select CONCAT(FORMAT(t.Currentdate,'dd-MM-yyyy'),' ',t.Time) as 'date',t.weight,t.statusn3,t.statusn4,t.statusn5,t.statusb1,statusn1,t1.adharcard,t.opdnoipdno,t.Status2,t1.remark,t.goudno,FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',t1.Patientname,t1.phno,t1.address,CONCAT(t1.patinetage,'/',t1.sex) as 'age' from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@pid";
                if (cone.State == System.Data.ConnectionState.Closed)
                {
                    cone.Open();
                }
                cmd = new SqlCommand(getcurrenttime222, cone);
                cmd.Parameters.AddWithValue("@pid", getpatientid22);
                SqlDataAdapter da222 = new SqlDataAdapter(cmd);

                // The adapter finds the connection already open and leaves it open afterwards, so
                // the next step reuses it.
                da222.Fill(Map_speciality22);
                if (Map_speciality22 != null)
                {
                    // Only the first row is read. With zero rows, every field keeps its empty
                    // default.
                    if (Map_speciality22.Tables[0].Rows.Count > 0)
                    {
                        com_uhidautono = Map_speciality22.Tables[0].Rows[0]["goudno"].ToString();
                        com_Name = Map_speciality22.Tables[0].Rows[0]["Patientname"].ToString();
                        com_Date = todaydated;
                        com_phoneno = Map_speciality22.Tables[0].Rows[0]["phno"].ToString();
                        com_Age = Map_speciality22.Tables[0].Rows[0]["age"].ToString();
                        com_Address = Map_speciality22.Tables[0].Rows[0]["address"].ToString();
                        com_Opdipdno = Map_speciality22.Tables[0].Rows[0]["opdnoipdno"].ToString();
                        com_Ipdadmissionstatus = Map_speciality22.Tables[0].Rows[0]["Status2"].ToString();
                        // The tblreception remark is printed under the Guardian label in the HTML
                        // below.
                        com_fathername = Map_speciality22.Tables[0].Rows[0]["remark"].ToString();
                        com_Bedno = Map_speciality22.Tables[0].Rows[0]["statusn1"].ToString();
                        com_adharcard = Map_speciality22.Tables[0].Rows[0]["adharcard"].ToString();
                        com_weight = Map_speciality22.Tables[0].Rows[0]["weight"].ToString();
                        com_similarnumberyn = Map_speciality22.Tables[0].Rows[0]["statusn3"].ToString();
                        com_similarnumbertext = Map_speciality22.Tables[0].Rows[0]["statusn4"].ToString();
                        com_ipdno = Map_speciality22.Tables[0].Rows[0]["statusn5"].ToString();
                        com_difference = Map_speciality22.Tables[0].Rows[0]["statusb1"].ToString();
                        // Holds the visit date-and-time string, which is printed under the DOA
                        // label.
                        com_theaterchargeamt = Map_speciality22.Tables[0].Rows[0]["date"].ToString();
                    }
                }

            }
            catch
            {

            }
            string newname1 = "", newlocalation = "", newage = "", newpatientname = "";
            DataSet Map_speciality223 = new DataSet();

            try
            {
                // Fetches the doctor name, qualification and registration number from
                // tblteacherreg, and the treatment name, by joining tblreceptiontreatmentdetails
                // on doctorid and treatmentid. The key is the same data1 id, compared with
                // Recptid.
                getcurrenttime222 = "select t1.Name,t1.Eduquali,t1.Registrationno,t2.Treatmentname from tblreceptiontreatmentdetails t inner join tblteacherreg t1 on (t.doctorid=t1.RegNO) inner join tbltreatmentmaster t2 on (t.treatmentid=t2.Id) where t.Recptid=@pid";
                if (cone.State == System.Data.ConnectionState.Closed)
                {
                    cone.Open();
                }
                cmd = new SqlCommand(getcurrenttime222, cone);
                cmd.Parameters.AddWithValue("@pid", getpatientid22);
                SqlDataAdapter da2222 = new SqlDataAdapter(cmd);

                da2222.Fill(Map_speciality223);
                if (Map_speciality223 != null)
                {
                    // If several treatment rows exist, only the first returned one is shown, and
                    // without ORDER BY that choice is up to the server.
                    if (Map_speciality223.Tables[0].Rows.Count > 0)
                    {
                        newname1 = Map_speciality223.Tables[0].Rows[0]["Name"].ToString();
                        newlocalation = Map_speciality223.Tables[0].Rows[0]["Eduquali"].ToString();
                        newage = Map_speciality223.Tables[0].Rows[0]["Registrationno"].ToString();
                        // Treatmentname is printed under the Department label.
                        newpatientname = Map_speciality223.Tables[0].Rows[0]["Treatmentname"].ToString();

                    }
                }
            }
            catch
            {

            }
            //hospital details get start
            string name = "", address = "", phone = "", email = "";
            string hospiotallogo = "";
            try
            {
                // Letterhead data from the tbllab_profile row marked 'ALL'. concat joins parts
                // with no separator, so a street 'Main Rd' and city 'Town' become 'Main RdTown'.
                // The same holds for phone plus mobile and for email plus website.
                getcurrenttime222 = "SELECT t.Lab_name,concat(t.street,t.city,t.state,t.pincode) as 'address',concat(t.Phone,t.Mobile) as 'phone',concat(t.email, t.web_site) as 'email',t.Statusofdepartment, t.Statusfi1, t.[20newrecord5], t.Hospitalregtationno, t.Panno, t.[20newrecord1], t.logo_image, t.nabhlogo FROM   tbllab_profile t where Statusofdepartment='ALL'";
                if (cone.State == System.Data.ConnectionState.Closed)
                {
                    cone.Open();
                }
                cmd = new SqlCommand(getcurrenttime222, cone);
                SqlDataAdapter dar = new SqlDataAdapter(cmd);

                dar.Fill(dshospitaldetailspk);
                if (dshospitaldetailspk != null)
                {
                    if (dshospitaldetailspk.Tables[0].Rows.Count > 0)
                    {
                        name = dshospitaldetailspk.Tables[0].Rows[0]["Lab_name"].ToString();
                        // Statusfi1 is printed as a plain text line under the hospital name, not
                        // as an image.
                        hospiotallogo = dshospitaldetailspk.Tables[0].Rows[0]["statusfi1"].ToString();
                        address = dshospitaldetailspk.Tables[0].Rows[0]["address"].ToString();
                        phone = dshospitaldetailspk.Tables[0].Rows[0]["phone"].ToString();
                        email = dshospitaldetailspk.Tables[0].Rows[0]["email"].ToString();
                    }


                }
                // If this block throws before Close, the connection stays open and the next State
                // check simply skips Open.
                cone.Close();

            }

            catch
            {

            }
            dsMainDetails = new DataSet();
            // Reads every saved report text for the patient in the active financial year, for all
            // tests. ImagingReportIndexsecond narrows the same query to one radiologyid.
            string queryTotalbilldtl = "select status7 from tblradiologyheadinganddetailswmapped where patientid=@pid and FinancialYear=@fy";
            if (cone.State == System.Data.ConnectionState.Closed)
            {
                cone.Open();
            }
            cmd = new SqlCommand(queryTotalbilldtl, cone);
            cmd.Parameters.AddWithValue("@pid", getpatientid22);
            cmd.Parameters.AddWithValue("@fy", Global.Activesession);
            SqlDataAdapter ddTotalbiildtl = new SqlDataAdapter(cmd);

            // Unlike the three lookups above, this query is outside any try, so a database error
            // here ends the request instead of yielding an empty body.
            ddTotalbiildtl.Fill(dsMainDetails);

            // From here the whole report is one string built by concatenation. It holds a
            // letterhead table, a rule, the patient grid, another rule, one row per saved text and
            // the signature row.
            html = html + "<html xmlns='http://www.w3.org/1999/xhtml'><head id='Head1' runat='server'>    <title>Untitled Page</title>";
            html = html + "<link rel='stylesheet' href='Stylesheets/bootstrap.min.css'></link>";
            html = html + "<style type='text/css'> ";
            html = html + ".normal   { font-variant: normal;  font-family:Arial; font-size: 12px; font-weight: normal; } " +
                ".normal1 { font-variant: normal; font-family:Arial;  font-size: 15px; font-weight: bold;                } </style>";
            html = html + "</head>";
            html = html + "<body> <form id='form1' runat='server'>    <div>        <div class='container-fluid'>";
            html = html + "<div class='bluediv'>";
            html = html + "<table style='width:100%; margin-left: 3%'> <thead>";
            html = html + "<tr> <td colspan='4'> <table  border='0' style='width:100%'>";
            html = html + "<tbody> <tr> <td style='width:20%' rowspan='5'>";
            var wwwRootPath = _webHostEnvironment.WebRootPath;
            // The img src is a filesystem path under WebRootPath, not a URL. The renderer is
            // handed a local file location.
            var imagePath = Path.Combine(wwwRootPath, "newlogo", "logo.png");

            html = html + "<img src='" + imagePath + "' style='width:90px;height:90px;margin-top:5px;'></img>";
            html = html + "</td><td style='text-align:center; width:80%'><font face='Arial' size='6'><b>" + name + "</b></font></td></tr>";
            html = html + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + hospiotallogo + "</font></td></tr>";
            html = html + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + address + "</font></td></tr>";
            html = html + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + phone + "</font></td></tr>";
            html = html + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + email + "</font></td></tr>";
            html = html + "  </tbody></table></td></tr>";
            html = html + " <tr><td colspan='4'><table style='width:100%;' class='patient_details' border='0'><tbody>";
            html = html + "<tr> <td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
            html = html + "<tr><td colspan='4'> <div>";
            html = html + "<table style='width:100%;' border='0'><tbody>";
            // Patient fields pass through WebUtility.HtmlEncode, so a name like 'A & B' is written
            // as 'A &amp; B' and prints as typed. The value under 'IPD No.' is opdnoipdno whatever
            // the patient type is.
            html = html + "<tr> <td style='width:15%' class='normal1'>UHID:</td><td style='text-align:left; width:40%' class='normal'>" + WebUtility.HtmlEncode(com_uhidautono.ToString()) + "</td> <td style='width:15%' class='normal1'>IPD No.:</td><td style='text-align:left; width:26%' class='normal'> " + WebUtility.HtmlEncode(com_Opdipdno.ToString()) + "</td></tr>";
            html = html + "<tr> <td style='width:15%' class='normal1'>Patient Name:</td><td style='text-align:left; width:40%' class='normal'>" + WebUtility.HtmlEncode(com_Name.ToString()) + "</td> <td style='width:15%' class='normal1'>Doctor Name: </td><td style='text-align:left; width:26%' class='normal'> " + WebUtility.HtmlEncode(newname1.ToString()) + "</td></tr>";
            html = html + "<tr> <td style='width:15%' class='normal1'>Guardian:</td><td style='text-align:left; width:40%' class='normal'>" + WebUtility.HtmlEncode(com_fathername.ToString()) + "</td> <td style='width:15%' class='normal1'>Department: </td><td style='text-align:left; width:26%' class='normal'>" + WebUtility.HtmlEncode(newpatientname.ToString()) + "</td></tr>";
            html = html + "<tr> <td style='width:15%' class='normal1'>Age / Gender:</td><td style='text-align:left; width:40%' class='normal'>" + WebUtility.HtmlEncode(com_Age.ToString()) + "</td><td style='width:15%' class='normal1'>Bed No:</td><td style='text-align:left; width:26%' class='normal'> " + WebUtility.HtmlEncode(com_Bedno.ToString()) + "</td></tr>";
            html = html + "<tr> <td style='width:15%' class='normal1'>Contact No:</td><td style='text-align:left; width:40%' class='normal'>" + WebUtility.HtmlEncode(com_phoneno.ToString()) + "</td><td style='width:15%' class='normal1'>DOA:</td><td style='text-align:left; width:26%' class='normal'> " + WebUtility.HtmlEncode(com_theaterchargeamt.ToString()) + "</td></tr>";
            html = html + "<tr> <td style='width:15%' class='normal1'>Address:</td><td style='text-align:left; width:80%' colspan='3' class='normal'>" + WebUtility.HtmlEncode(com_Address.ToString()) + "</td></tr>";
            html = html + "</tbody></table></div></td></tr>";
            html = html + "<tr> <td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
            html = html + "<tr><td colspan='4'> <div>";
            html = html + "<table style='width:100%;' border='0'><tbody>";

            // dsMainDetails holds one table after Fill, so its row count decides the body. No
            // saved texts leave an empty body table, and three texts produce three full-width rows
            // in the order the server returns them.
            if (dsMainDetails != null)
            {
                if (dsMainDetails.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < dsMainDetails.Tables[0].Rows.Count; i++)
                    {
                        // status7 is inserted without encoding, so HTML saved as report text
                        // renders as formatting in the PDF.
                        html = html + "<tr> <td style='width:100%'>" + dsMainDetails.Tables[0].Rows[i]["status7"].ToString() + "</td></tr>";
                    }
                }

            }

            html = html + " </tbody></table></div></td></tr>";
            html = html + "</tbody></table></td></tr>";
            html = html + "<tr><td colspan='4'><div><table style='width:100%;' border='0'><tbody>";
            html = html + "<tr><td style='text-align:left;' width='80%' colspan='5'><b>&nbsp;</b></td></tr>";
            html = html + "<tr><td style='text-align:left;' width='80%' colspan='5'><b>&nbsp;</b></td></tr>";
            // The preparer name comes from the static Global.User_FullName, not from this
            // request's session. The closing 'For' line repeats the letterhead name.
            html = html + "<tr><td style='text-align:left;' width='5%' class='normal1' colspan='2'>Prepare By:" + WebUtility.HtmlEncode(Global.User_FullName) + "</td><td style='text-align:right;' width='60%' colspan='3' class='normal1'> For " + WebUtility.HtmlEncode(name.ToString()) + "</td></tr>";
            html = html + "</tbody></table></div></td></tr>";
            html = html + " </thead></table>  </div></div>    </div>";
            html = html + "    </form></body></html>";
            // GeneratePdfwithlogo receives the HTML and Global.logoimagebase64stringfinald and
            // returns the PDF as a byte array, which is stored whole in session.
            byte[] pdfBytes = ValnelorPDF.GeneratePdfwithlogo(html, Global.logoimagebase64stringfinald);
            // Kept in this user's session for ImagingReportPdf
            HttpContext.Session.Set("ImagingReport.pdf", pdfBytes);
            // Both report actions write the same session key, so the latest generated report
            // replaces any earlier one for this user.
            return RedirectToAction("Printimglab");
        }

        /// <summary>
        /// Single-test variant of Regularpathreport, with the same patient, doctor and letterhead
        /// lookups. The body lists only saved texts whose radiologyid equals data4. It carries no
        /// HttpPost attribute, so it also answers GET requests with data1 and data4.
        /// </summary>
        public ActionResult ImagingReportIndexsecond(string data1, string data2, string data3, string data4)
        {
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");

            String html = "";
            // As in Regularpathreport, a missing data1 throws here before any query.
            string getpatientid211 = data1.ToString();


            string getcurrenttimenew211 = "";
           
            DataSet dsMainDetails;
            String todaydated = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            using SqlConnection cone = new SqlConnection(connectionString);
            DataSet Map_speciality211 = new DataSet();
            SqlCommand cmd;
            DataSet dshospitaldetailspk1 = new DataSet();
            string com_Name1 = "", com_Date1 = "", com_phoneno1 = "", com_Age1 = "", com_Address1 = "", com_Opdipdno1 = "", com_Ipdadmissionstatus1 = "", com_fathername1 = "", com_Bedno1 = "", com_theaterchargeamt1 = "",
                com_uhidautono1 = "", com_adharcard1 = "", com_ipdno1 = "", com_weight1 = "", com_similarnumberyn1 = "", com_similarnumbertext1 = "", com_difference1 = "";
            try
            {
                getcurrenttimenew211 = "select CONCAT(FORMAT(t.Currentdate,'dd-MM-yyyy'),' ',t.Time) as 'date',t.weight,t.statusn3,t.statusn4,t.statusn5,t.statusb1,statusn1,t1.adharcard,t.opdnoipdno,t.Status2,t1.remark,t.goudno,FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',t1.Patientname,t1.phno,t1.address,CONCAT(t1.patinetage,'/',t1.sex) as 'age' from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@pid";
                if (cone.State == System.Data.ConnectionState.Closed)
                {
                    cone.Open();
                }
                cmd = new SqlCommand(getcurrenttimenew211, cone);
                cmd.Parameters.AddWithValue("@pid", getpatientid211);
                SqlDataAdapter da211 = new SqlDataAdapter(cmd);

                da211.Fill(Map_speciality211);
                if (Map_speciality211 != null)
                {
                    if (Map_speciality211.Tables[0].Rows.Count > 0)
                    {
                        com_uhidautono1 = Map_speciality211.Tables[0].Rows[0]["goudno"].ToString();
                        com_Name1 = Map_speciality211.Tables[0].Rows[0]["Patientname"].ToString();
                        com_Date1 = todaydated;
                        com_phoneno1 = Map_speciality211.Tables[0].Rows[0]["phno"].ToString();
                        com_Age1 = Map_speciality211.Tables[0].Rows[0]["age"].ToString();
                        com_Address1 = Map_speciality211.Tables[0].Rows[0]["address"].ToString();
                        com_Opdipdno1 = Map_speciality211.Tables[0].Rows[0]["opdnoipdno"].ToString();
                        com_Ipdadmissionstatus1 = Map_speciality211.Tables[0].Rows[0]["Status2"].ToString();
                        com_fathername1 = Map_speciality211.Tables[0].Rows[0]["remark"].ToString();
                        com_Bedno1 = Map_speciality211.Tables[0].Rows[0]["statusn1"].ToString();
                        com_adharcard1 = Map_speciality211.Tables[0].Rows[0]["adharcard"].ToString();
                        com_weight1 = Map_speciality211.Tables[0].Rows[0]["weight"].ToString();
                        com_similarnumberyn1 = Map_speciality211.Tables[0].Rows[0]["statusn3"].ToString();
                        com_similarnumbertext1 = Map_speciality211.Tables[0].Rows[0]["statusn4"].ToString();
                        com_ipdno1 = Map_speciality211.Tables[0].Rows[0]["statusn5"].ToString();
                        com_difference1 = Map_speciality211.Tables[0].Rows[0]["statusb1"].ToString();
                        com_theaterchargeamt1 = Map_speciality211.Tables[0].Rows[0]["date"].ToString();
                    }
                }

            }
            catch
            {

            }
            string newname11 = "", newlocalation11 = "", newage11 = "", newpatientname11 = "";
            DataSet Map_speciality2211 = new DataSet();

            try
            {
                getcurrenttimenew211 = "select t1.Name,t1.Eduquali,t1.Registrationno,t2.Treatmentname from tblreceptiontreatmentdetails t inner join tblteacherreg t1 on (t.doctorid=t1.RegNO) inner join tbltreatmentmaster t2 on (t.treatmentid=t2.Id) where t.Recptid=@pid";
                if (cone.State == System.Data.ConnectionState.Closed)
                {
                    cone.Open();
                }
                cmd = new SqlCommand(getcurrenttimenew211, cone);
                cmd.Parameters.AddWithValue("@pid", getpatientid211);
                SqlDataAdapter da22111 = new SqlDataAdapter(cmd);

                da22111.Fill(Map_speciality2211);
                if (Map_speciality2211 != null)
                {
                    if (Map_speciality2211.Tables[0].Rows.Count > 0)
                    {
                        newname11 = Map_speciality2211.Tables[0].Rows[0]["Name"].ToString();
                        newlocalation11 = Map_speciality2211.Tables[0].Rows[0]["Eduquali"].ToString();
                        newage11 = Map_speciality2211.Tables[0].Rows[0]["Registrationno"].ToString();
                        newpatientname11 = Map_speciality2211.Tables[0].Rows[0]["Treatmentname"].ToString();
                       

                    }
                }
            }
            catch
            {

            }
            //hospital details get start
            string name11 = "", address11 = "", phone11 = "", email11 = "";
            string hospiotallogo1 = "";
            try
            {
                getcurrenttimenew211 = "SELECT t.Lab_name,concat(t.street,t.city,t.state,t.pincode) as 'address',concat(t.Phone,t.Mobile) as 'phone',concat(t.email, t.web_site) as 'email',t.Statusofdepartment, t.Statusfi1, t.[20newrecord5], t.Hospitalregtationno, t.Panno, t.[20newrecord1], t.logo_image, t.nabhlogo FROM   tbllab_profile t where Statusofdepartment='ALL'";
                if (cone.State == System.Data.ConnectionState.Closed)
                {
                    cone.Open();
                }
                cmd = new SqlCommand(getcurrenttimenew211, cone);
                SqlDataAdapter dar = new SqlDataAdapter(cmd);

                dar.Fill(dshospitaldetailspk1);
                if (dshospitaldetailspk1 != null)
                {
                    if (dshospitaldetailspk1.Tables[0].Rows.Count > 0)
                    {
                        name11 = dshospitaldetailspk1.Tables[0].Rows[0]["Lab_name"].ToString();
                        hospiotallogo1 = dshospitaldetailspk1.Tables[0].Rows[0]["statusfi1"].ToString();
                        address11 = dshospitaldetailspk1.Tables[0].Rows[0]["address"].ToString();
                        phone11 = dshospitaldetailspk1.Tables[0].Rows[0]["phone"].ToString();
                        email11 = dshospitaldetailspk1.Tables[0].Rows[0]["email"].ToString();
                    }


                }
                cone.Close();

            }

            catch
            {

            }
            dsMainDetails = new DataSet();
            // Adds the radiologyid filter. With data4 equal to a master id such as 5, only texts
            // saved for test 5 in the active financial year appear.
            string queryTotalbilldtl = "select status7 from tblradiologyheadinganddetailswmapped where radiologyid=@radiologyid and  patientid=@pid and FinancialYear=@fy";
            if (cone.State == System.Data.ConnectionState.Closed)
            {
                cone.Open();
            }
            cmd = new SqlCommand(queryTotalbilldtl, cone);
            // data4.ToString() throws for a missing data4, and this step is outside any try, so
            // the request fails.
            cmd.Parameters.AddWithValue("@radiologyid", data4.ToString());
            cmd.Parameters.AddWithValue("@pid", getpatientid211);
            cmd.Parameters.AddWithValue("@fy", Global.Activesession);
            SqlDataAdapter ddTotalbiildtl = new SqlDataAdapter(cmd);

            ddTotalbiildtl.Fill(dsMainDetails);

            html = html + "<html xmlns='http://www.w3.org/1999/xhtml'><head id='Head1' runat='server'>    <title>Untitled Page</title>";
            html = html + "<link rel='stylesheet' href='Stylesheets/bootstrap.min.css'></link>";
            html = html + "<style type='text/css'> ";
            html = html + ".normal   { font-variant: normal;  font-family:Arial; font-size: 12px; font-weight: normal; } " +
                ".normal1 { font-variant: normal; font-family:Arial;  font-size: 15px; font-weight: bold;                } </style>";
            html = html + "</head>";
            html = html + "<body> <form id='form1' runat='server'>    <div>        <div class='container-fluid'>";
            html = html + "<div class='bluediv'>";
            html = html + "<table style='width:100%; margin-left: 3%'> <thead>";
            html = html + "<tr> <td colspan='4'> <table  border='0' style='width:100%'>";
            html = html + "<tbody> <tr> <td style='width:20%' rowspan='5'>";
            var wwwRootPath = _webHostEnvironment.WebRootPath;
            var imagePath = Path.Combine(wwwRootPath, "newlogo", "logo.png");

            html = html + "<img src='" + imagePath + "' style='width:90px;height:90px;margin-top:5px;'></img>";
            html = html + "</td><td style='text-align:center; width:80%'><font face='Arial' size='6'><b>" + name11 + "</b></font></td></tr>";
            html = html + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + hospiotallogo1 + "</font></td></tr>";
            html = html + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + address11 + "</font></td></tr>";
            html = html + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + phone11 + "</font></td></tr>";
            html = html + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + email11 + "</font></td></tr>";
            html = html + "  </tbody></table></td></tr>";
            html = html + " <tr><td colspan='4'><table style='width:100%;' class='patient_details' border='0'><tbody>";
            html = html + "<tr> <td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
            html = html + "<tr><td colspan='4'> <div>";
            html = html + "<table style='width:100%;' border='0'><tbody>";
            html = html + "<tr> <td style='width:15%' class='normal1'>UHID:</td><td style='text-align:left; width:40%' class='normal'>" + WebUtility.HtmlEncode(com_uhidautono1.ToString()) + "</td> <td style='width:15%' class='normal1'>IPD No.:</td><td style='text-align:left; width:26%' class='normal'> " + WebUtility.HtmlEncode(com_Opdipdno1.ToString()) + "</td></tr>";
            html = html + "<tr> <td style='width:15%' class='normal1'>Patient Name:</td><td style='text-align:left; width:40%' class='normal'>" + WebUtility.HtmlEncode(com_Name1.ToString()) + "</td> <td style='width:15%' class='normal1'>Doctor Name: </td><td style='text-align:left; width:26%' class='normal'> " + WebUtility.HtmlEncode(newname11.ToString()) + "</td></tr>";
            html = html + "<tr> <td style='width:15%' class='normal1'>Guardian:</td><td style='text-align:left; width:40%' class='normal'>" + WebUtility.HtmlEncode(com_fathername1.ToString()) + "</td> <td style='width:15%' class='normal1'>Department: </td><td style='text-align:left; width:26%' class='normal'>" + WebUtility.HtmlEncode(newpatientname11.ToString()) + "</td></tr>";
            html = html + "<tr> <td style='width:15%' class='normal1'>Age / Gender:</td><td style='text-align:left; width:40%' class='normal'>" + WebUtility.HtmlEncode(com_Age1.ToString()) + "</td><td style='width:15%' class='normal1'>Bed No:</td><td style='text-align:left; width:26%' class='normal'> " + WebUtility.HtmlEncode(com_Bedno1.ToString()) + "</td></tr>";
            html = html + "<tr> <td style='width:15%' class='normal1'>Contact No:</td><td style='text-align:left; width:40%' class='normal'>" + WebUtility.HtmlEncode(com_phoneno1.ToString()) + "</td><td style='width:15%' class='normal1'>DOA:</td><td style='text-align:left; width:26%' class='normal'> " + WebUtility.HtmlEncode(com_theaterchargeamt1.ToString()) + "</td></tr>";
            html = html + "<tr> <td style='width:15%' class='normal1'>Address:</td><td style='text-align:left; width:80%' colspan='3' class='normal'>" + WebUtility.HtmlEncode(com_Address1.ToString()) + "</td></tr>";
            html = html + "</tbody></table></div></td></tr>";
            html = html + "<tr> <td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
            html = html + "<tr><td colspan='4'> <div>";
            html = html + "<table style='width:100%;' border='0'><tbody>";

            if (dsMainDetails != null)
            {
                if (dsMainDetails.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < dsMainDetails.Tables[0].Rows.Count; i++)
                    {
                        html = html + "<tr> <td style='width:100%'>" + dsMainDetails.Tables[0].Rows[i]["status7"].ToString() + "</td></tr>";
                    }
                }

            }

            html = html + " </tbody></table></div></td></tr>";
            html = html + "</tbody></table></td></tr>";
            html = html + "<tr><td colspan='4'><div><table style='width:100%;' border='0'><tbody>";
            html = html + "<tr><td style='text-align:left;' width='80%' colspan='5'><b>&nbsp;</b></td></tr>";
            html = html + "<tr><td style='text-align:left;' width='80%' colspan='5'><b>&nbsp;</b></td></tr>";
            html = html + "<tr><td style='text-align:left;' width='5%' class='normal1' colspan='2'>Prepare By:" + WebUtility.HtmlEncode(Global.User_FullName) + "</td><td style='text-align:right;' width='60%' colspan='3' class='normal1'> For " + WebUtility.HtmlEncode(name11.ToString()) + "</td></tr>";
            html = html + "</tbody></table></div></td></tr>";
            html = html + " </thead></table>  </div></div>    </div>";
            html = html + "    </form></body></html>";
            byte[] pdfBytes = ValnelorPDF.GeneratePdfwithlogo(html, Global.logoimagebase64stringfinald);
            // Kept in this user's session for ImagingReportPdf
            HttpContext.Session.Set("ImagingReport.pdf", pdfBytes);
            return RedirectToAction("Printimglab");
        }
        /// <summary>
        /// Renders the Printimglab view only when a report PDF is present in this session.
        /// Otherwise it returns 404, for example when opened before any report action ran or after
        /// the session was cleared.
        /// </summary>
        public IActionResult Printimglab()
        {
            if (HttpContext.Session.TryGetValue("ImagingReport.pdf", out _))
            {
                return View("Printimglab");
            }
            else
            {
                return NotFound();
            }
        }
        /// <summary>
        /// Streams the stored bytes as application/pdf without a download file name. Reading does
        /// not remove them, so repeated requests return the same report until a report action
        /// overwrites the key.
        /// </summary>
        public IActionResult ImagingReportPdf()
        {
            byte[] pdf = HttpContext.Session.Get("ImagingReport.pdf");
            return pdf == null ? NotFound() : File(pdf, "application/pdf");
        }
        /// <summary>
        /// Entry point for a chosen patient. It stores data1 as the patient id and data2 as the
        /// patient type in session, then redirects to imagingIndex, which reads both keys back.
        /// </summary>
        public IActionResult Regularimaging(string data1, string data2)
        {
            try
            {
                // Storing the id must succeed, otherwise the caller gets a 400 response and no
                // redirect.
                HttpContext.Session.SetString("Regularimagingpid", data1);
            }
            catch
            { return BadRequest(); }
           
                try
                {
                    // A failure storing the type is ignored, so a type value from an earlier
                    // selection stays in place.
                    HttpContext.Session.SetString("Regularimagingpidtype", data2);
                }
                catch
                { }
            
            return RedirectToAction("imagingIndex");
        }
        
        /// <summary>
        /// Same session setup as Regularimaging, but it continues to imagingReportIndex for the
        /// report listing.
        /// </summary>
        public IActionResult Regularimagingreport(string data1, string data2)
        {
            try
            {
                HttpContext.Session.SetString("Regularimagingpid", data1);
            }
            catch
            { return BadRequest(); }
                
                try
                {
                    HttpContext.Session.SetString("Regularimagingpidtype", data2);
                }
                catch
                { }
            
            return RedirectToAction("imagingReportIndex");
        }

        /// <summary>
        /// Lists the session patient's tests whose OPD row has Status '2' in the active financial
        /// year, with no date filter, so tests saved on earlier days appear too. Each item carries
        /// the master test id, the test name, the order row id and the patient id.
        /// </summary>
        public IActionResult imagingReportIndex()
        {
            string getpatientt = HttpContext.Session.GetString("Regularimagingpid");
            string patientsubtypedatanew = HttpContext.Session.GetString("Regularimagingpidtype");

            //rule to logout whenever close start
            try
            {
                // Logout guard repeated in several actions. When the shared flag is empty or
                // already 'Toma', it expires the EventChannel cookie, marks the flag 'Toma',
                // clears this user's session and sends the browser to Home/Login. The flag is
                // static and the test includes 'Toma', so once set it redirects every request
                // reaching a guarded action until the flag changes.
                if ((Global.sessionstatusactiveandclose == "") || (Global.sessionstatusactiveandclose == "Toma"))
                {
                    try
                    {
                        CookieOptions option = new CookieOptions();

                        // Appending an empty value whose expiry is one day in the past makes the
                        // browser delete the cookie.
                        option.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", option);

                        Global.sessionstatusactiveandclose = "Toma";
                        HttpContext.Session.Clear();

                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception)
                    {
                        // This catch only rethrows, and the outer catch swallows the error. If
                        // expiring the cookie or clearing the session throws, the action continues
                        // to its normal listing.
                        throw;
                    }
                }

            }
            catch
            { }
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");

            Priscription model = new Priscription();
            String currentdate1 = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            String time = String.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                // The inner joins need matching tblradiologymaster and tbldr_profile rows. The
                // doctor link compares tblreception_detail.totalamount with Dr_id, so a detail
                // whose totalamount matches no Dr_id yields no tests.
                string query = "select t4.Id as 'Test_Id',t4.Radiology as 'Test_name',t3.radiologydetailsid as 'rectestopdsid',t.Sex,t1.rep_detailid as 'PatientID' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid) \r\n" +
                    " inner join tblopdrediologytable t3 on (t3.patientid=t1.rep_detailid) \r\n inner join tblradiologymaster t4  on (t4.Id=t3.RadilogyMasterid) inner join tbldr_profile t5 on (t1.totalamount=t5.Dr_id)  where "+
                    " t3.Status='2' and t3.FinancialYear=@fy and t1.rep_detailid=@pid";
                
                List<Priscription> myList = new List<Priscription>();
                using (SqlConnection con = new SqlConnection(connectionString))
                {
                    SqlCommand myCommand = new SqlCommand(query, con);
                    myCommand.Parameters.AddWithValue("@fy", Global.Activesession);
                    myCommand.Parameters.AddWithValue("@pid", getpatientt ?? "");
                    con.Open();
                    SqlDataReader dr = myCommand.ExecuteReader();
                    while (dr.Read())
                    {
                        Priscription rtn = new Priscription();
                        rtn.Testnameid = (dr["Test_Id"].ToString());
                        rtn.Testname = (dr["Test_name"].ToString());
                        rtn.Receiptmasteidtest = dr["rectestopdsid"].ToString();

                        // Convert.ToInt32 on a DBNull PatientID throws. The empty catch swallows
                        // it and leaves usersinfo unassigned for the view.
                        rtn.Patietnautoid = Convert.ToInt32((dr["PatientID"]));
                        myList.Add(rtn);
                    }

                    model.usersinfo = myList;
                }
            }
            catch
            { }
            return View(model);
        }
        /// <summary>
        /// Same session setup as Regularimaging, leading to ImagingIndexupdate, which offers
        /// today's tests at status '2'.
        /// </summary>
        public IActionResult Regularimagingupdate(string data1, string data2)
        {
            try
            {
                HttpContext.Session.SetString("Regularimagingpid", data1);
            }
            catch
            { return BadRequest(); }
            try
            {
                HttpContext.Session.SetString("Regularimagingpidtype", data2);
            }
            catch
            { }
            return RedirectToAction("ImagingIndexupdate");
        }
        /// <summary>
        /// Overwrites the saved report text for one test. It takes the first element of the posted
        /// list and sets Status7 on every mapped row with that radiologyid and patientid, across
        /// all financial years because no year filter is applied. Extra list elements are ignored.
        /// </summary>
        public async Task<JsonResult> InsertCustomersupdate(
         [FromBody] List<Detail> customers)
        {
            var response = false;

            try
            {
                string status = "N";
                SqlCommand cmd;
                string connectionString = _configuration.GetConnectionString("DatabaseConnection");
                SqlConnection cone = new SqlConnection(connectionString);
                string rptdepartmentnamev = "";
                // customers[0] throws on an empty or null list, and ToString throws on a null
                // Departmentfinalname or Patiettypedetailsd. Each such error falls to the outer
                // catch, and response stays false.
                rptdepartmentnamev = customers[0].Departmentfinalname.ToString();

                string getinvestigationidnowformapping = customers[0].radiologyid.ToString();

                string getpatientid = customers[0].Patietnautoid.ToString();
                string getpatienttype = customers[0].Patiettypedetailsd.ToString();
                String currentdate1 = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
                String time = String.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();

                try
                {
                    // The affected row count is not checked, so a test with no stored row still
                    // produces a true response.
                    string query = "update tblradiologyheadinganddetailswmapped set Status7=@status7 where radiologyid=@radiologyid and patientid=@patientid";
                    cmd = new SqlCommand(query, cone);
                    cmd.Parameters.AddWithValue("@status7", rptdepartmentnamev);
                    cmd.Parameters.AddWithValue("@radiologyid", getinvestigationidnowformapping);
                    cmd.Parameters.AddWithValue("@patientid", getpatientid);
                    if (cone.State == System.Data.ConnectionState.Closed)
                    {
                        cone.Open();
                    }
                    cmd.ExecuteNonQuery();


                }
                catch
                {
                    // The catch only rethrows. finally closes the connection either way before the
                    // outer catch settles the response.
                    throw;
                }
                finally
                {
                    cone.Close();
                }

                response = true;
            }
            catch
            {
            }

            // response is true only when every step above ran without throwing.
            return Json(new be<bool>(response));
        }

        /// <summary>
        /// First save for a test. It inserts a report row for the posted test and patient with
        /// today's date, the active financial year, the patient type as typecase and the text as
        /// Status7. It then sets the matching OPD order row to Status '2', which moves the test
        /// from the status-'6' pick list to the update list. Only customers[0] is used.
        /// </summary>
        public async Task<JsonResult> InsertCustomers(
      [FromBody] List<Detail> customers)
        {
            var response = false;

            try
            {
                string status = "N";
                SqlCommand cmd;
                string connectionString = _configuration.GetConnectionString("DatabaseConnection");
                SqlConnection cone = new SqlConnection(connectionString);
                string rptdepartmentnamev = "";
                rptdepartmentnamev = customers[0].Departmentfinalname.ToString();

                string getinvestigationidnowformapping = customers[0].radiologyid.ToString();

                string getpatientid = customers[0].Patietnautoid.ToString();
                string getpatienttype = customers[0].Patiettypedetailsd.ToString();
                String currentdate1 = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
                String time = String.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
                
                   // There is no existence check, so saving the same test twice creates two rows.
                   // Regularpathreport and Getchargeratedetailsd then return both texts.
                   string query = "insert into tblradiologyheadinganddetailswmapped (radiologyid,patientid,date,FinancialYear,typecase,Status7) values(@radiologyid,@patientid,@date,@fy,@typecase,@status7)";
                try
                {
                    cmd = new SqlCommand(query, cone);
                    cmd.Parameters.AddWithValue("@radiologyid", getinvestigationidnowformapping);
                    cmd.Parameters.AddWithValue("@patientid", getpatientid);
                    cmd.Parameters.AddWithValue("@date", currentdate1);
                    cmd.Parameters.AddWithValue("@fy", Global.Activesession);
                    cmd.Parameters.AddWithValue("@typecase", getpatienttype);
                    cmd.Parameters.AddWithValue("@status7", rptdepartmentnamev);
                    if (cone.State == System.Data.ConnectionState.Closed)
                    {
                        cone.Open();
                    }
                    // If the insert throws, the catch closes the connection and rethrows. The
                    // status update is then skipped and the response stays false.
                    cmd.ExecuteNonQuery();
                     }
                catch
                { cone.Close(); throw; }
                // The two statements run without a transaction. If this update fails, the row
                // inserted above remains while the response is false.
                try
                {
                    // Always targets tblopdrediologytable, whatever typecase holds, and only the
                    // row dated today in the active financial year. An IPD order, or one dated
                    // earlier, keeps its status.
                    string query1 = "update tblopdrediologytable set Status='2' where RadilogyMasterid=@radiologyid and patientid=@patientid" +
                        "  and Date=@date and FinancialYear=@fy";
                    cmd = new SqlCommand(query1, cone);
                    cmd.Parameters.AddWithValue("@radiologyid", getinvestigationidnowformapping);
                    cmd.Parameters.AddWithValue("@patientid", getpatientid);
                    cmd.Parameters.AddWithValue("@date", currentdate1);
                    cmd.Parameters.AddWithValue("@fy", Global.Activesession);
                    if (cone.State == System.Data.ConnectionState.Closed)
                    {
                        cone.Open();
                    }
                    cmd.ExecuteNonQuery();


                }
                catch
                {
                    throw;
                }
                finally
                {
                    cone.Close();
                }

                response = true;
            }
            catch
            {
            }

            return Json(new be<bool>(response));
        }


        /// <summary>
        /// Today's worklist. It shows every reception detail with at least one OPD radiology order
        /// at Status '6' dated today in the active financial year, one line per detail, highest
        /// opdnoipdno first. The logout guard runs before the query.
        /// </summary>
        public IActionResult Mainindex()

        {
            // Cleared on every visit to the list pages, before the logout guard runs.
            HttpContext.Session.SetString("finalrecordvaluetakeintextbox", "");
            //rule to logout whenever close start
            try
            {
                if ((Global.sessionstatusactiveandclose == "") || (Global.sessionstatusactiveandclose == "Toma"))
                {
                    try
                    {
                        CookieOptions option = new CookieOptions();

                        option.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", option);

                        Global.sessionstatusactiveandclose = "Toma";
                        HttpContext.Session.Clear();

                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }

            }
            catch
            { }

            // GetString returns null when User_FullName is absent. Calling ToString on it throws
            // outside any try, so a session without that key ends the request with an error.
            string Useridd = HttpContext.Session.GetString("User_FullName").ToString();
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");

            Priscription model = new Priscription();
            String currentdate1 = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            String time = String.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                // Grouping by t1.rep_detailid with the display columns makes MAX(rep_detailid)
                // equal that id and folds several orders into one line. A patient with three tests
                // today appears once. t.fax is prefixed to the patient name with a space.
                string query = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t1.remark" +
                 " from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)" +
                            " inner join tblopdrediologytable t3 on (t3.Patientid=t1.rep_detailid) inner join tblradiologymaster t4  on (t4.Id=t3.RadilogyMasterid) inner join tbldr_profile t5 on (t1.totalamount=t5.Dr_id) " +
                             " where t3.status='6' and t3.FinancialYear=@fy and t3.Date=@date" +

                             " group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t1.remark order by t1.opdnoipdno desc";
                List<Priscription> myList = new List<Priscription>();
                using (SqlConnection con = new SqlConnection(connectionString))
                {
                    SqlCommand myCommand = new SqlCommand(query, con);
                    myCommand.Parameters.AddWithValue("@fy", Global.Activesession);
                    myCommand.Parameters.AddWithValue("@date", currentdate1);
                    con.Open();
                    SqlDataReader dr = myCommand.ExecuteReader();
                    while (dr.Read())
                    {
                        Priscription rt = new Priscription();
                        // 'un' carries tblreception.repid into Uhidautoid, while 'PatientID' below
                        // carries the reception detail id into Patietnautoid.
                        rt.Uhidautoid = Convert.ToInt32((dr["un"]));
                        rt.ComUhidno = (dr["uh"].ToString());
                        // TryParse turns a non-numeric or empty opdnoipdno into 0 instead of
                        // throwing; '12A', for example, becomes 0.
                        int.TryParse(dr["opdnoipdno"].ToString(), out int opdnoipdnovalue);
                        rt.OPDOpdno = opdnoipdnovalue;

                        rt.ComPatientName = (dr["Patientname1"].ToString());
                        rt.Comfathername = (dr["Fathername"].ToString());
                        rt.ComAdharcardno = (dr["adharcard"].ToString());
                        rt.ComPhoneno = (dr["phno"].ToString());
                        rt.OPDDoctorName = dr["dr"].ToString();
                        rt.ComAddress = (dr["address"].ToString());
                        rt.Comsex = dr["Sex"].ToString();

                        rt.Patietnautoid = Convert.ToInt32((dr["PatientID"]));
                        // The reception detail remark is passed on as COMpatienttype.
                        rt.COMpatienttype = (dr["remark"].ToString());
                        myList.Add(rt);
                    }

                    model.usersinfo = myList;
                }
            }
            catch
            { }
            return View(model);
        }
        /// <summary>
        /// Same guard, columns and grouping as Mainindex, except that it selects orders already at
        /// Status '2' today, the state InsertCustomers leaves after a first save.
        /// </summary>
        public IActionResult MainindexUpdateIndex()

        {
            HttpContext.Session.SetString("finalrecordvaluetakeintextbox", "");
            //rule to logout whenever close start
            try
            {
                if ((Global.sessionstatusactiveandclose == "") || (Global.sessionstatusactiveandclose == "Toma"))
                {
                    try
                    {
                        CookieOptions option = new CookieOptions();

                        option.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", option);

                        Global.sessionstatusactiveandclose = "Toma";
                        HttpContext.Session.Clear();

                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }

            }
            catch
            { }

            string Useridd = HttpContext.Session.GetString("User_FullName").ToString();
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");

            Priscription model = new Priscription();
            String currentdate1 = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            String time = String.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                string query = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t1.remark" +
                 " from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)" +
                            " inner join tblopdrediologytable t3 on (t3.Patientid=t1.rep_detailid) inner join tblradiologymaster t4  on (t4.Id=t3.RadilogyMasterid) inner join tbldr_profile t5 on (t1.totalamount=t5.Dr_id) " +
                             " where t3.status='2' and t3.FinancialYear=@fy and t3.Date=@date" +

                             " group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t1.remark order by t1.opdnoipdno desc";
                List<Priscription> myList = new List<Priscription>();
                using (SqlConnection con = new SqlConnection(connectionString))
                {
                    SqlCommand myCommand = new SqlCommand(query, con);
                    myCommand.Parameters.AddWithValue("@fy", Global.Activesession);
                    myCommand.Parameters.AddWithValue("@date", currentdate1);
                    con.Open();
                    SqlDataReader dr = myCommand.ExecuteReader();
                    while (dr.Read())
                    {
                        Priscription rt = new Priscription();
                        rt.Uhidautoid = Convert.ToInt32((dr["un"]));
                        rt.ComUhidno = (dr["uh"].ToString());
                        int.TryParse(dr["opdnoipdno"].ToString(), out int opdnoipdnovalue);
                        rt.OPDOpdno = opdnoipdnovalue;

                        rt.ComPatientName = (dr["Patientname1"].ToString());
                        rt.Comfathername = (dr["Fathername"].ToString());
                        rt.ComAdharcardno = (dr["adharcard"].ToString());
                        rt.ComPhoneno = (dr["phno"].ToString());
                        rt.OPDDoctorName = dr["dr"].ToString();
                        rt.ComAddress = (dr["address"].ToString());
                        rt.Comsex = dr["Sex"].ToString();

                        rt.Patietnautoid = Convert.ToInt32((dr["PatientID"]));
                        rt.COMpatienttype = (dr["remark"].ToString());
                        myList.Add(rt);
                    }

                    model.usersinfo = myList;
                }
            }
            catch
            { }
            return View(model);
        }
        /// <summary>
        /// Same query as MainindexUpdateIndex (Status '2', dated today). The POST overload of the
        /// same name narrows this list by UHID or mobile.
        /// </summary>
        public IActionResult MainindexReport()

        {
            HttpContext.Session.SetString("finalrecordvaluetakeintextbox", "");
            //rule to logout whenever close start
            try
            {
                if ((Global.sessionstatusactiveandclose == "") || (Global.sessionstatusactiveandclose == "Toma"))
                {
                    try
                    {
                        CookieOptions option = new CookieOptions();

                        option.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", option);

                        Global.sessionstatusactiveandclose = "Toma";
                        HttpContext.Session.Clear();

                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }

            }
            catch
            { }

            string Useridd = HttpContext.Session.GetString("User_FullName").ToString();
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");

            Priscription model = new Priscription();
            String currentdate1 = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            String time = String.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                string query = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t1.remark" +
                 " from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)" +
                            " inner join tblopdrediologytable t3 on (t3.Patientid=t1.rep_detailid) inner join tblradiologymaster t4  on (t4.Id=t3.RadilogyMasterid) inner join tbldr_profile t5 on (t1.totalamount=t5.Dr_id) " +
                             " where t3.status='2' and t3.FinancialYear=@fy and t3.Date=@date" +

                             " group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t1.remark order by t1.opdnoipdno desc";
                List<Priscription> myList = new List<Priscription>();
                using (SqlConnection con = new SqlConnection(connectionString))
                {
                    SqlCommand myCommand = new SqlCommand(query, con);
                    myCommand.Parameters.AddWithValue("@fy", Global.Activesession);
                    myCommand.Parameters.AddWithValue("@date", currentdate1);
                    con.Open();
                    SqlDataReader dr = myCommand.ExecuteReader();
                    while (dr.Read())
                    {
                        Priscription rt = new Priscription();
                        rt.Uhidautoid = Convert.ToInt32((dr["un"]));
                        rt.ComUhidno = (dr["uh"].ToString());
                        int.TryParse(dr["opdnoipdno"].ToString(), out int opdnoipdnovalue);
                        rt.OPDOpdno = opdnoipdnovalue;

                        rt.ComPatientName = (dr["Patientname1"].ToString());
                        rt.Comfathername = (dr["Fathername"].ToString());
                        rt.ComAdharcardno = (dr["adharcard"].ToString());
                        rt.ComPhoneno = (dr["phno"].ToString());
                        rt.OPDDoctorName = dr["dr"].ToString();
                        rt.ComAddress = (dr["address"].ToString());
                        rt.Comsex = dr["Sex"].ToString();

                        rt.Patietnautoid = Convert.ToInt32((dr["PatientID"]));
                        rt.COMpatienttype = (dr["remark"].ToString());
                        myList.Add(rt);
                    }

                    model.usersinfo = myList;
                }
            }
            catch
            { }
            return View(model);
        }
        /// <summary>
        /// Search handler that picks one of three filters in priority order: UHID first, then
        /// mobile number, otherwise today's date. Every branch selects Status '2' orders in the
        /// active financial year. The UHID and mobile searches drop the date condition, so they
        /// also return earlier days.
        /// </summary>
        [HttpPost]
        public ActionResult MainindexReport(Priscription model)
        {
            //rule to logout whenever close start
            try
            {
                if ((Global.sessionstatusactiveandclose == "") || (Global.sessionstatusactiveandclose == "Toma"))
                {
                    try
                    {
                        CookieOptions option = new CookieOptions();

                        option.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", option);

                        Global.sessionstatusactiveandclose = "Toma";
                        HttpContext.Session.Clear();

                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }

            }
            catch
            { }

            string UHID = "";
            try
            {
                // A UHID of '0' is treated as no UHID. A null ComUhidno makes ToString throw,
                // which the catch absorbs, leaving UHID empty as well.
                if (model.ComUhidno.ToString() == "0")
                {
                    UHID = "";
                }
                else
                {
                    UHID = model.ComUhidno.ToString();
                }
            }
            catch { }

            string mobile = "";
            try
            {
                // An empty-string PhoneNumber stays empty and falls through to the date search.
                if (model.PhoneNumber == null)
                {
                    mobile = "";
                }
                else
                {
                    mobile = model.PhoneNumber.ToString();
                }
            }
            catch { }
            

            string connectionString = _configuration.GetConnectionString("DatabaseConnection");

            Priscription model1 = new Priscription();
            String currentdate1 = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            String time = String.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                string query = "";
                string decider = "N";
                if (UHID != "")
                {
                    // The UHID is matched against tblreception_detail.goudno, while the column
                    // shown as 'uh' comes from tblreception.[20newrecord5].
                    query = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t1.remark" +
                                 " from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)" +
                                            " inner join tblopdrediologytable t3 on (t3.Patientid=t1.rep_detailid) inner join tblradiologymaster t4  on (t4.Id=t3.RadilogyMasterid) inner join tbldr_profile t5 on (t1.totalamount=t5.Dr_id) " +
                                             " where t3.status='2' and t3.FinancialYear=@fy and t1.goudno=@uhid" +

                                             " group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t1.remark order by t1.opdnoipdno desc";
                    decider = "R";
                }
                else if (mobile != "")
                {
                    // Matches the stored phone number exactly; no trimming or partial matching is
                    // applied.
                    query = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t1.remark" +
                                 " from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)" +
                                            " inner join tblopdrediologytable t3 on (t3.Patientid=t1.rep_detailid) inner join tblradiologymaster t4  on (t4.Id=t3.RadilogyMasterid) inner join tbldr_profile t5 on (t1.totalamount=t5.Dr_id) " +
                                             " where t3.status='2' and t3.FinancialYear=@fy and t.phno=@mobile" +

                                             " group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t1.remark order by t1.opdnoipdno desc";
                    decider = "R";
                }
                else
                {
                    query = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t1.remark" +
                                 " from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)" +
                                            " inner join tblopdrediologytable t3 on (t3.Patientid=t1.rep_detailid) inner join tblradiologymaster t4  on (t4.Id=t3.RadilogyMasterid) inner join tbldr_profile t5 on (t1.totalamount=t5.Dr_id) " +
                                             " where t3.status='2' and t3.FinancialYear=@fy and t3.Date=@date" +

                                             " group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t1.remark order by t1.opdnoipdno desc";
                }
               
                List<Priscription> myList = new List<Priscription>();
                using (SqlConnection con = new SqlConnection(connectionString))
                {
                    SqlCommand myCommand = new SqlCommand(query, con);
                    // All four parameters are bound whichever branch was taken, and SQL Server
                    // accepts parameters that the chosen text does not reference.
                    myCommand.Parameters.AddWithValue("@fy", Global.Activesession);
                    myCommand.Parameters.AddWithValue("@uhid", UHID);
                    myCommand.Parameters.AddWithValue("@mobile", mobile);
                    myCommand.Parameters.AddWithValue("@date", currentdate1);
                    con.Open();
                    SqlDataReader dr = myCommand.ExecuteReader();
                    while (dr.Read())
                    {
                        Priscription rt = new Priscription();
                        rt.Uhidautoid = Convert.ToInt32((dr["un"]));
                        rt.ComUhidno = (dr["uh"].ToString());
                        int.TryParse(dr["opdnoipdno"].ToString(), out int opdnoipdnovalue);
                        rt.OPDOpdno = opdnoipdnovalue;

                        rt.ComPatientName = (dr["Patientname1"].ToString());
                        rt.Comfathername = (dr["Fathername"].ToString());
                        rt.ComAdharcardno = (dr["adharcard"].ToString());
                        rt.ComPhoneno = (dr["phno"].ToString());
                        rt.OPDDoctorName = dr["dr"].ToString();
                        rt.ComAddress = (dr["address"].ToString());
                        rt.Comsex = dr["Sex"].ToString();

                        rt.Patietnautoid = Convert.ToInt32((dr["PatientID"]));
                        myList.Add(rt);
                    }

                    model1.usersinfo = myList;
                }
            }
            catch
            { }
            // After a swallowed error, the view receives a fresh model with usersinfo unassigned,
            // not the posted search values.
            return View(model1);
        }
       

        public class Category
        {
            public int CategoryId { get; set; }
            public string CategoryName { get; set; }
           
        }
    }
}
