/*
 * Builds the data for the inpatient prescription pages. IPDPrescriptionUpdate fills dropdown
 * sources and the saved prescription sections for one patient, and Index fills the list of
 * admitted patients to choose from. Both first read the static flag
 * Global.sessionstatusactiveandclose. When that flag marks the user as logged out, they expire the
 * EventChannel cookie, clear the session and redirect to Home/Login. IPDPrescriptionUpdate reads
 * the patient id from the session and runs a first query for the treatment id, which the chief
 * complaint query needs. It then runs one guarded query block per section, each on its own
 * connection and each setting lists on the same Priscription model.
 */
using Microsoft.AspNetCore.Mvc;
using WebApplication1.Models;
using System.Data;
using Microsoft.Data.SqlClient;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Configuration;

namespace WebApplication1.Controllers
{
    public partial class IPDPrescriptionController : Controller
    {
        /// <summary>
        /// Renders the prescription update view for the patient id stored in the session. Each
        /// section below is wrapped in its own empty catch, so a failing query leaves only that
        /// section's list unassigned and the view still renders with the rest.
        /// </summary>
        public IActionResult IPDPrescriptionUpdate()
        {


            try
            {
                // The flag is a static field, so it is shared by every request and every user
                // rather than held per session. An empty value and the value written just below
                // are both treated as logged out.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Avery")
                {
                    try
                    {
                        // Appending an empty EventChannel cookie that expired a day ago makes the
                        // browser delete its copy.
                        var cookieOptions = new CookieOptions();
                        cookieOptions.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", cookieOptions);
                        // Writing the logged-out value keeps later requests on this redirect path
                        // until other code changes the flag.
                        Global.sessionstatusactiveandclose = "Avery";
                        HttpContext.Session.Clear();
                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception)
                    {

                        // The rethrown exception reaches the outer empty catch, so a failure while
                        // logging out falls through and the page is built anyway.
                        throw;
                    }
                }

            }
            catch { }






            // One Priscription carries everything the view needs. The dropdown sources are set
            // directly on it, and each section list holds fresh Priscription objects with only a
            // few fields filled.
            Priscription Priscription = new Priscription();
            // These binders run outside any try block, so an exception in one of them escapes the
            // action, unlike the section queries further down.
            Priscription.COMCHIEFCOMPLAINT = Chiefcomplaintfilldropdown();
            Priscription.COMPROVISIONALDIAGNOSIS = bindUsingDataReaderdiagnosis();
            Priscription.COMVITALDETAILSD = bindUsingDataReadervitalsd();
            Priscription.COMPEXAMFINDINGDETAILSD = bindUsingDataReaderFinding();

            Priscription.COMINVESTIGATIONDETAILSD = bindUsingDataReaderinvestigationdetaisld();
            Priscription.COMADVICEDETAILSDIAGNOSIS = bindUsingDataReaderadvicesdetailsd();
            Priscription.COMpasthistoryDETAILSDIAGNOSIS = bindUsingDataReaderPasthistorydetailsd();
            Priscription.COMfamiltyAllergyhisotyrDETAILSDIAGNOSIS = bindUsingDataReaderFamilyAllergyhistorydetailsd();

            Priscription.COMmedicinemasternamedetailsd = bindUsingDataReadermedicinename();
            Priscription.COMmedicinedosagenamedetailsd = bindUsingDOSAGEmedicine();
            Priscription.comboboxwayofusedworking = bindUsingwayofusedfinalmedicine();
            string Sqlquery = "";
            string Constring = _configuration.GetConnectionString("DatabaseConnection");
            // A missing session key gives null here. The queries then bind an empty string, and
            // Convert.ToInt32 of a null string returns 0.
            string patient = HttpContext.Session.GetString("Autopatientpatientopdpriscriot");
            string uhidpatient = patient;
            // Stays empty when the first query returns no rows. When several rows match, the loop
            // leaves the last row's treatment id here.
            string treatmentID = "";
            try
            {
                // Only OPD rows for the financial year held in Global.Activesession are matched,
                // keyed by the session patient id.
                Sqlquery = "select treatmentid, doctorid from tblreceptiontreatmentdetails t where Recptid = @patient and type = 'OPD' and FinancialYear = @session";

                List<Priscription> userinfo = new List<Priscription>();

                using (SqlConnection conn = new SqlConnection(Constring))
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    SqlCommand com = new SqlCommand(Sqlquery, conn);
                    com.Parameters.AddWithValue("@patient", patient ?? "");
                    com.Parameters.AddWithValue("@session", Convert.ToString(Global.Activesession) ?? "");
                    SqlDataReader sdr = com.ExecuteReader();
                    while (sdr.Read())
                    {
                        Priscription p1 = new Priscription();

                        // The patient id is converted before treatmentID is written. So for a
                        // non-numeric session value the FormatException is swallowed, treatmentID
                        // stays empty and the chief complaint query finds nothing.
                        p1.Patietnautoid = Convert.ToInt32(patient);
                        p1.treatmentid = Convert.ToInt32(sdr["treatmentid"].ToString());
                        treatmentID = sdr["treatmentid"].ToString();
                        p1.doctorid = sdr["doctorid"].ToString();
                        // Each row model is handed to VisitAbha.Fill together with the
                        // configuration before it is stored.
                        VisitAbha.Fill(_configuration, p1);
                        userinfo.Add(p1);
                    }
                    sdr.Close();

                    // Assigned only after the reader loop, so any exception above leaves
                    // OPDBILLINGONLYDETAILSD at its default.
                    Priscription.OPDBILLINGONLYDETAILSD = userinfo;
                }
            }
            catch { }

            // The using wraps the try, so this connection is disposed even when the query fails
            // and the catch swallows the error.
            using (SqlConnection conndate = new SqlConnection(Constring))
            {

                List<Priscription> userinfo12 = new List<Priscription>();

                Dischargeprocess dp = new Dischargeprocess();

                try
                {
                    // SQL Server formats Finaldate as a four-digit year, two-digit month and
                    // two-digit day joined by hyphens. A NULL date comes back as DBNull, whose
                    // ToString gives an empty string.
                    Sqlquery = " select Format(Finaldate,'yyyy-MM-dd') as 'Finaldate',Address from tblopdtable where Patientid=@patient";
                    if (conndate.State == ConnectionState.Closed)
                    {
                        conndate.Open();
                    }
                    SqlCommand com = new SqlCommand(Sqlquery, conndate);
                    com.Parameters.AddWithValue("@patient", uhidpatient ?? "");
                    SqlDataReader sdr = com.ExecuteReader();
                    while (sdr.Read())
                    {
                        Priscription p1 = new Priscription();

                        // The Address column is carried in txtremark and the formatted date in
                        // txtFrom. The view reads them from those fields.
                        p1.txtremark = sdr["Address"].ToString();
                        p1.txtFrom = sdr["Finaldate"].ToString();
                        userinfo12.Add(p1);
                    }
                    sdr.Close();

                    Priscription.OPDBILLINGONLYDETAILSD1 = userinfo12;
                }
                catch
                {
                }
            }




            //Fill chiefcomplaint deatils
            try
            {



                List<Priscription> returnlinstdcp = new List<Priscription>();
                // The chief complaint list is the only section also filtered by treatmentID.
                // DISTINCT collapses repeated symptom rows, and only symptom master rows with
                // Status '0' are kept.
                Sqlquery = "select distinct t2.id as 'Symptomid' ,t2.Symptiomname as 'SymptiomsName'  from tblreceptiondetails t join tblsymptionmaster t2 on (t.Symptomsid = t2.id) where t.treatmentid = @treatmentid  and t2.Status = '0' and t.Recptid = @patient";
                using (SqlConnection conn = new SqlConnection(Constring))
                {

                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    SqlCommand cmd = new SqlCommand(Sqlquery, conn);
                    // Passed as the string captured from the first query, or as an empty string
                    // when that query matched nothing or failed before the assignment.
                    cmd.Parameters.AddWithValue("@treatmentid", treatmentID);
                    cmd.Parameters.AddWithValue("@patient", uhidpatient ?? "");
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {//Browseing the Rows

                        Priscription Prisbindresult = new Priscription();

                        Prisbindresult.comtxtChiefComplaint = dr["SymptiomsName"].ToString();
                        Prisbindresult.txtchiefcomplaintdetaild = Convert.ToInt32(dr["Symptomid"].ToString());
                        returnlinstdcp.Add(Prisbindresult);


                    }
                    dr.Close();
                    Priscription.Fillchiefcomplaintdetailsd = returnlinstdcp;
                }
            }
            catch { }
            try
            {
                List<Priscription> returnlinstdp = new List<Priscription>();

                // The aliases treatmentid and Treatmentname carry the provisional diagnosis id and
                // its text. The reader below uses those alias names. No status or treatment filter
                // applies here.
                Sqlquery = "select t.provisionaldiagnosisid as 'treatmentid',t2.dignosis as 'Treatmentname' from tblreceptionprovisiondiagnosisdetails t join tbldiagnosisprovisional t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@patient";


                using (SqlConnection conn = new SqlConnection(Constring))
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    SqlCommand cmd = new SqlCommand(Sqlquery, conn);
                    cmd.Parameters.AddWithValue("@patient", uhidpatient ?? "");
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {//Browseing the Rows
                        Priscription Prisbindresult = new Priscription();

                        Prisbindresult.comtxtprovisioanldiagnosis = dr["Treatmentname"].ToString();
                        Prisbindresult.txtprovisiaonaldiagnosisdetaild = Convert.ToInt32(dr["treatmentid"].ToString());
                        returnlinstdp.Add(Prisbindresult);


                    }
                    dr.Close();
                    Priscription.Fillprovisioanldiagnosisdetailsd = returnlinstdp;
                }
            }
            catch { }
            // examainations finding
            try
            {

                List<Priscription> returnlinstdpexamainations = new List<Priscription>();
                // Ordering by the detail row id returns findings in the order they were recorded.
                // Only detail rows with Status '0' are included.
                Sqlquery = "select  t.id,t.Doctorfind,t.Font from tbldoctorfind t  inner join tblopddoctorfindingdetails t2 on(t.id=t2.doctorfindid)where t2.Status='0' and t2.Patientid=@patient  order by t2.id asc";


                using (SqlConnection conn = new SqlConnection(Constring))
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    SqlCommand cmd = new SqlCommand(Sqlquery, conn);
                    cmd.Parameters.AddWithValue("@patient", uhidpatient ?? "");
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {//Browseing the Rows
                        Priscription Prisbindresult = new Priscription();

                        Prisbindresult.comtxtexaminationfinading = dr["Doctorfind"].ToString();
                        // Convert.ToInt32 on the id text throws for an empty value, which aborts
                        // the whole finding list rather than skipping one row.
                        Prisbindresult.txtexamifindinfdetaild = Convert.ToInt32(dr["id"].ToString());
                        returnlinstdpexamainations.Add(Prisbindresult);

                    }
                    dr.Close();
                    Priscription.Fillfindingdetailsd = returnlinstdpexamainations;
                }
            }
            catch { }

            //Investigationdetails
            try
            {

                // Lab tests and radiology entries go into one list, lab rows first. Each query has
                // its own inner try, so rows gathered before a failure are kept and the other
                // query still runs.
                List<Priscription> returnlinstdp = new List<Priscription>();
                try
                {
                    Sqlquery = "select distinct t1.Test_Id as 'TestId',t1.Test_name as 'Testname','P' as 'P'  from tblreceptiontestopddetails t inner join test_master t1 on (t.testid=t1.Test_Id) where t.Recptid=@patient";

                    using (SqlConnection conn = new SqlConnection(Constring))
                    {
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        SqlCommand cmd = new SqlCommand(Sqlquery, conn);
                        cmd.Parameters.AddWithValue("@patient", uhidpatient ?? "");
                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {//Browseing the Rows

                            Priscription Prisbindresult = new Priscription();

                            Prisbindresult.comtxtINVESTIGATIONnames = dr["Testname"].ToString();
                            Prisbindresult.txtinvestigationnamedetaild = Convert.ToInt32(dr["TestId"].ToString());
                            returnlinstdp.Add(Prisbindresult);

                        }
                        dr.Close();
                    }

                }
                catch { }
                try
                {
                    // Radiology rows reuse the TestId and Testname aliases so the same reader code
                    // can map them into the investigation fields.
                    Sqlquery = "select distinct t1.Id as 'TestId',t1.Radiology as 'Testname','R' as 'P' from tblopdrediologytable t inner join tblradiologymaster t1 on (t.RadilogyMasterid=t1.Id) where t.Patientid=@patient";

                    using (SqlConnection conn = new SqlConnection(Constring))
                    {
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        SqlCommand cmd = new SqlCommand(Sqlquery, conn);
                        cmd.Parameters.AddWithValue("@patient", uhidpatient ?? "");
                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {//Browseing the Rows

                            Priscription Prisbindresult = new Priscription();

                            Prisbindresult.comtxtINVESTIGATIONnames = dr["Testname"].ToString();
                            Prisbindresult.txtinvestigationnamedetaild = Convert.ToInt32(dr["TestId"].ToString());
                            returnlinstdp.Add(Prisbindresult);

                        }
                        dr.Close();
                    }

                }
                catch { }
                // Set whenever this point is reached. If both inner queries fail, it is set to an
                // empty list rather than left unassigned.
                Priscription.Fillinvestigationdetailsd = returnlinstdp;
            }
            catch { }
            //Vital_details
            try
            {

                List<Priscription> returnlinstdp = new List<Priscription>();
                // Each vital is returned with its recorded Result text, limited to checkup master
                // rows with Status '0'.
                Sqlquery = "select distinct t.Checkupid,t1.Name,t.Result from tblreceptioncheckupdetails t inner join tblcheckup t1 on (t.Checkupid=t1.Id) where t.Recptid=@patient and t1.Status='0'";
                using (SqlConnection conn = new SqlConnection(Constring))
                {

                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    SqlCommand cmd = new SqlCommand(Sqlquery, conn);
                    cmd.Parameters.AddWithValue("@patient", uhidpatient ?? "");
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {//Browseing the Rows

                        Priscription Prisbindresult = new Priscription();

                        Prisbindresult.comtxtvitalnames = dr["Name"].ToString();
                        Prisbindresult.comtxtvitalresutlnames = dr["Result"].ToString();
                        Prisbindresult.txtvitalnamedetaild = Convert.ToInt32(dr["Checkupid"].ToString());
                        returnlinstdp.Add(Prisbindresult);

                    }
                    dr.Close();
                    Priscription.Fillvitaldetailsddetailsd = returnlinstdp;
                }
            }
            catch { }

            // medicine master  details
            try
            {

                List<Priscription> returnlinstdp = new List<Priscription>();
                // Every join here is an inner join. A prescribed medicine row lacking a matching
                // dosage, way-of-use feature or formula record is therefore left out of the list.
                // field3 is aliased Nooftimes1 and stored as the duration text.
                Sqlquery = "select distinct t.medicineid,t.Disageid,t2.Medicinename as 'MedicineName',t3.Dosage as 'Nooftimes',t.field3 as 'Nooftimes1',t4.Feature_name as 'WayOfUse',t.Status3,t5.MedicineFormulatext as 'salt',t4.Status5 from tblreceptionmedicineopddetails t inner join medicinemaster t2 on(t.medicineid=t2.id) inner join  tbldosage t3 on (t.Disageid=t3.id) inner join medicinefeature_master t4 on (t.wayofuse=t4.Feature_Id) inner join medicineformula t5 on(t2.Status3=t5.id) where t.Recptid=@patient";
                using (SqlConnection conn = new SqlConnection(Constring))
                {

                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    SqlCommand cmd = new SqlCommand(Sqlquery, conn);
                    cmd.Parameters.AddWithValue("@patient", uhidpatient ?? "");
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {//Browseing the Rows

                        Priscription Prisbindresult = new Priscription();

                        Prisbindresult.medicinefinalname = dr["MedicineName"].ToString();
                        Prisbindresult.medicinedosagefinaname = dr["Nooftimes"].ToString();
                        Prisbindresult.durationwithmedince = dr["Nooftimes1"].ToString();
                        Prisbindresult.wayofusewithmedince = dr["WayOfUse"].ToString();
                        // Both ids are parsed from text. A NULL medicine or dosage id reads as an
                        // empty string and throws, which discards the whole medicine list.
                        Prisbindresult.txtmedicinemasterdetaild = Convert.ToInt32(dr["medicineid"].ToString());
                        Prisbindresult.txtmedicinedosagedetaild = Convert.ToInt32(dr["Disageid"].ToString());
                        returnlinstdp.Add(Prisbindresult);
                    }
                    dr.Close();
                    Priscription.Fillmedicinemasterdetailsd = returnlinstdp;
                }
            }
            catch { }



            //last doctornote
            try
            {

                List<Priscription> returnlinstdp = new List<Priscription>();
                // Advice entries are read from the food finding detail table joined to
                // medicinelimit_master and are placed in the advice fields of the model.
                Sqlquery = "select distinct t1.id,t1.Doctorfind,t1.Font from tblopddoctorfindingdetailsfood t inner join medicinelimit_master t1 on (t.doctorfindid=t1.id) where t.Patientid=@patient";
                using (SqlConnection conn = new SqlConnection(Constring))
                {

                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    SqlCommand cmd = new SqlCommand(Sqlquery, conn);
                    cmd.Parameters.AddWithValue("@patient", uhidpatient ?? "");
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {//Browseing the Rows

                        Priscription Prisbindresult = new Priscription();

                        Prisbindresult.comtxtADVIECEdiagnosis = dr["Doctorfind"].ToString();
                        Prisbindresult.txtadviceddetailsddetaild = Convert.ToInt32(dr["id"].ToString());
                        returnlinstdp.Add(Prisbindresult);

                    }
                    dr.Close();
                    Priscription.Filladviceseddetailsd = returnlinstdp;
                }
            }
            catch { }

            //Fill pastHistory deatils
            try
            {
                List<Priscription> returnlinstdpp = new List<Priscription>();

                // Rows come out in recording order via recprovisionalsid, and only detail rows
                // with Stautus 0 are included.
                Sqlquery = "select t2.id,t2.dignosis as 'Symptiomname' from tblSignificantHistoryprocessdetailsd t join tblSignificantHistory t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@patient  and t.Stautus=0 order by t.recprovisionalsid asc";

                using (SqlConnection conn = new SqlConnection(Constring))
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    SqlCommand cmd = new SqlCommand(Sqlquery, conn);
                    cmd.Parameters.AddWithValue("@patient", uhidpatient ?? "");
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {//Browseing the Rows
                        Priscription Prisbindresult = new Priscription();

                        Prisbindresult.comtxtpasthistorydiagnosis = dr["Symptiomname"].ToString();
                        Prisbindresult.txtpasthistorydetailsddetaild = Convert.ToInt32(dr["id"].ToString());
                        returnlinstdpp.Add(Prisbindresult);


                    }
                    dr.Close();
                    Priscription.Fillpasthistorydetailsd = returnlinstdpp;
                }
            }
            catch { }

            //Fill  family History
            try
            {

                List<Priscription> returnlinstdpp = new List<Priscription>();

                // This list follows the same query shape as past history but reads the
                // hospitalization detail and master tables. Its rows go into the family and
                // allergy history fields.
                Sqlquery = "select t2.id,t2.dignosis as 'Symptiomname' from tblHospitalizationprocessdetailsd t join tblHospitalization t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@patient  and t.Stautus=0 order by t.recprovisionalsid asc";

                using (SqlConnection conn = new SqlConnection(Constring))
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    SqlCommand cmd = new SqlCommand(Sqlquery, conn);
                    cmd.Parameters.AddWithValue("@patient", uhidpatient ?? "");
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {//Browseing the Rows
                        Priscription Prisbindresult = new Priscription();

                        Prisbindresult.comtxtfamiltyAllergyhisotyrdiagnosis = dr["Symptiomname"].ToString();
                        Prisbindresult.txtfamiltyAllergyhisotyrdetailsddetaild = Convert.ToInt32(dr["id"].ToString());
                        returnlinstdpp.Add(Prisbindresult);


                    }
                    dr.Close();
                    Priscription.Fillfamilyallergeydetailsd = returnlinstdpp;
                }
            }
            catch { }





            // The model is returned even if every section failed. Lists that were never assigned
            // keep whatever default Priscription gives them.
            return View(Priscription);
        }
        /// <summary>
        /// Builds the way-of-use dropdown from active rows of medicinefeature_master, using the
        /// feature name as text and the feature id as value. It has no try block, so a connection
        /// or query error propagates to the caller.
        /// </summary>
        List<SelectListItem> bindUsingwayofusedfinalmedicine()
        {
            List<SelectListItem> StateList = new List<SelectListItem>();
            string conStr = _configuration.GetConnectionString("DatabaseConnection");

            using (SqlConnection conn = new SqlConnection(conStr))
            {


                // DISTINCT over id, name and Status5 can still yield two items with the same name
                // when their ids differ.
                string query = "select distinct Feature_id,Feature_name,Status5 from medicinefeature_master where status = '0'";

                // The command is created without a connection and has one attached before it is
                // opened.
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = conn;
                    conn.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            StateList.Add(new SelectListItem()
                            {
                                Text = sdr["Feature_name"].ToString(),
                                Value = sdr["Feature_id"].ToString()
                            });

                        }
                    }
                    // The enclosing using would also close the connection, so this explicit close
                    // only ends it a little earlier.
                    conn.Close();
                }
            }
            return StateList;
        }


        /// <summary>
        /// Renders the list of admitted patients after the same logged-out check as the update
        /// action.
        /// </summary>
        public IActionResult Index()
        {
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Avery")
                {
                    try
                    {
                        var cookieOptions = new CookieOptions();
                        cookieOptions.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", cookieOptions);
                        Global.sessionstatusactiveandclose = "Avery";
                        HttpContext.Session.Clear();
                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception)
                    {

                        throw;
                    }
                }

            }
            catch { }
            string Constring = _configuration.GetConnectionString("DatabaseConnection");
            Priscription Priscription = new Priscription();
            string Date = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string times = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();


            try
            {

                // Lists detail rows marked IPD with status below 5 that also have a row in
                // dischargedoctorandtreatment, newest opdnoipdno first. rep_detailid is also a
                // grouping column, so each group holds one detail id and PatientID equals it. A
                // patient with several matching detail rows therefore appears once per row.
                string Sqlqueryusername = "select t1.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)   inner join dischargedoctorandtreatment t2 on (t1.rep_detailid=t2.Recptid)  where  t1.remark='IPD'  and t1.status<5  group by t1.rep_detailid,t1.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark order by t1.opdnoipdno desc";
                List<Priscription> usersinfo = new List<Priscription>();
                using (SqlConnection connid = new SqlConnection(Constring))
                {

                    SqlCommand comm = new SqlCommand(Sqlqueryusername, connid);

                    connid.Open();

                    SqlDataReader ssr = comm.ExecuteReader();

                    while (ssr.Read())
                    {
                        Priscription p = new Priscription();


                        // Convert.ToInt32 on a DBNull column throws InvalidCastException. The
                        // empty catch then drops the whole list, not just the row.
                        p.Uhidautoid = Convert.ToInt32(ssr["un"]);

                        // The uh, dr and un aliases are read back by those exact names, so
                        // renaming a column alias in the query needs the matching change here.
                        p.ComUhidno = ssr["uh"].ToString();
                        p.OPDOpdno = Convert.ToInt32(ssr["opdnoipdno"]);
                        p.ComPatientName = ssr["Patientname1"].ToString();
                        p.Comfathername = ssr["Fathername"].ToString();
                        p.ComAdharcardno = ssr["adharcard"].ToString();
                        p.ComPhoneno = ssr["phno"].ToString();
                        p.OPDDoctorName = ssr["dr"].ToString();
                        p.ComAddress = ssr["address"].ToString();
                        p.Comsex = ssr["Sex"].ToString();
                        p.Patietnautoid = Convert.ToInt32(ssr["PatientID"]);
                        usersinfo.Add(p);

                    }
                    // Assigned only after every row converts cleanly. Otherwise usersinfo keeps
                    // its default and the view receives no patient list.
                    Priscription.usersinfo = usersinfo;
                }
            }
            catch { }

            // The same empty model is returned when the query fails, so the page still loads
            // without patient rows.
            return View(Priscription);
        }

    }
}
