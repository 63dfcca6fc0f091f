/*
 * Serves two OPD prescription pages from a SQL Server database. Index lists the day's OPD visits,
 * and OPDPriscriptionUpdate loads one visit, whose id comes from session, into a single
 * Priscription view model: a patient header, treatment rows, and lists of complaints, diagnoses,
 * findings, investigations, vitals, medicines, advice and history. Both actions first run the same
 * gate on Global.sessionstatusactiveandclose and send the user to Login when it is empty or "Ram".
 * Each data section runs in its own try with an empty catch, so a failing query leaves only that
 * list unassigned and the page still renders. Dropdown sources come from bind helpers such as
 * bindUsingwayofusedfinalmedicine.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;
using Microsoft.AspNetCore.Mvc;
using System.Text;
using WebApplication1.Models;
using Microsoft.VisualBasic;

namespace WebApplication1.Controllers
{
    public partial class OPDPriscriptionController : Controller
    {
        /// <summary>
        /// Every query in this action filters on the same session value, but it is matched against
        /// different columns per table (rep_detailid, Recptid, Patientid). If the session holds
        /// "125", each section loads the rows whose id column is 125.
        /// </summary>
        public IActionResult OPDPriscriptionUpdate()
        {
            try
            {
                // An empty value and "Ram" both mean there is no active session. The flag is set
                // to "Ram" before redirecting, so the next request passes this same check and is
                // redirected again until other code changes the value.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions options = new CookieOptions();
                        // A cookie whose expiry lies a day in the past tells the browser to delete
                        // it, which removes EventChannel along with the cleared session.
                        options.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", options);
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();
                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception ex)
                    {
                        // The rethrown exception is caught by the outer empty catch, so a failure
                        // while logging out falls through and the method goes on to build the
                        // page.
                        throw;
                    }

                }
            }
            catch
            {
            }

            // Each section below assigns one list property of this model once its loop finishes. A
            // section that throws leaves its property as Priscription initializes it.
            Priscription priscription1 = new Priscription();
            // These three lists feed the medicine, dosage and way-of-use dropdowns on the form,
            // independent of the visit id.
            priscription1.COMmedicinemasternamedetailsd = bindUsingDataReadermedicinename();
            priscription1.COMmedicinedosagenamedetailsd = bindUsingDOSAGEmedicine();
            priscription1.comboboxwayofusedworking = bindUsingwayofusedfinalmedicine();

            string sql = "";
            string constr = _configuration.GetConnectionString("DatabaseConnection");
            // GetString returns null when the key is absent. a replaces that null with "" for SQL
            // parameters, while Hrdocterautoid keeps the null, and Convert.ToInt32 of a null
            // string gives 0.
            string Hrdocterautoid = HttpContext.Session.GetString("Autopatientpatientopdpriscriot");
            string a = Hrdocterautoid ?? "";
            string? abhanumber = "";
            using SqlConnection? conn = new SqlConnection(constr);
            SqlCommand cmd1 = new SqlCommand();
            DataSet ds = new DataSet();
            string Uhid ="", Name="", Age="",Gender="", Abhaaddress="";
            try 
            {
                // Reads the visit's patient header by joining the visit detail row to its
                // reception master through repid. The aliases differ from the column meanings:
                // 'voteridcard' carries abhaaddress and 'pancard' carries abhanumber, and the
                // reads below use those aliases.
                sql = "select t1.[20newrecord5] as 'uhidkd', t.abhaaddress as 'voteridcard',t.abhanumber as 'pancard',t.goudno,FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',t1.Patientname,t1.phno,t1.address,t1.patinetage,t1.sex from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@id";
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                cmd1 = new SqlCommand(sql, conn);
                cmd1.Parameters.AddWithValue("@id", a);
                SqlDataAdapter sda = new SqlDataAdapter(cmd1);
                sda.Fill(ds);
                // Only the first row is used. When the id matches no row, Uhid, Name, Age, Gender
                // and the ABHA fields stay "", and the sections below copy those empty strings.
                if (ds != null && ds.Tables[0].Rows.Count != 0)
                {
                    Uhid = ds.Tables[0].Rows[0]["uhidkd"].ToString();
                    Name = ds.Tables[0].Rows[0]["Patientname"].ToString();
                    Age = ds.Tables[0].Rows[0]["patinetage"].ToString();
                    Gender = ds.Tables[0].Rows[0]["sex"].ToString();
                    abhanumber = ds.Tables[0].Rows[0]["pancard"].ToString();
                    Abhaaddress = ds.Tables[0].Rows[0]["voteridcard"].ToString();
                }
            }
            catch
            {

            }

            try 
            {

                // Treatment rows are limited to OPD entries for the active financial year.
                // Global.Activesession is converted to a string, so it must match FinancialYear's
                // stored text exactly.
                sql = "select treatmentid, doctorid from tblreceptiontreatmentdetails t where Recptid = @id and type = 'OPD' and FinancialYear = @year";
                List<Priscription> getddata1= new List<Priscription>();
                using (SqlConnection sqlcon = new SqlConnection(constr))
                {
                    if (sqlcon.State == ConnectionState.Closed)
                    {
                        sqlcon.Open();
                    }
                    SqlCommand cmd = new SqlCommand(sql, sqlcon);
                    cmd.Parameters.AddWithValue("@id", a);
                    cmd.Parameters.AddWithValue("@year", Convert.ToString(Global.Activesession) ?? "");
                    SqlDataReader sqr = cmd.ExecuteReader();

                    // Every field is converted inside the loop and the list is assigned only after
                    // it ends. A single row that fails conversion therefore throws into the empty
                    // catch and drops the whole treatment list, not just that row.
                    while (sqr.Read())
                    {

                        Priscription priscription = new Priscription();
                        // A non-numeric session value makes this throw on the first row, so no
                        // treatment rows are shown for that visit.
                        priscription.Patietnautoid = Convert.ToInt32(Hrdocterautoid);
                        priscription.treatmentid = Convert.ToInt32(sqr["treatmentid"].ToString());
                        priscription.doctorid = sqr["doctorid"].ToString();
                        // Every treatment row repeats the header values read above, so the view
                        // can take patient details from any row of this list.
                        priscription.ComUhidno = Uhid.ToString();
                        priscription.ComPatientName = Name.ToString();
                        // ComAddress on these rows receives the age string from the header query,
                        // so any view reading ComAddress here gets the age.
                        priscription.ComAddress = Age.ToString();
                        priscription.Comsex = Gender.ToString();
                        priscription.ABHANumber = abhanumber;
                        priscription.PreferredAbhaAddress = Abhaaddress;
                       


                        getddata1.Add(priscription);

                    }
                    sqr.Close();
                    priscription1.OPDBILLINGONLYDETAILSD = getddata1;
                    
                }
            }  
            catch
            {
            }
            
            // This connection is created outside the try, so only failures from opening it onward
            // are swallowed by the catch inside.
            using (SqlConnection sqlcon = new SqlConnection(constr))
            {
                List<Priscription> getddata2 = new List<Priscription>();
                Dischargeprocess get = new Dischargeprocess();


                try
                {
                    // Finaldate is formatted as yyyy-MM-dd text and stored in txtFrom, and the
                    // table's Address column is stored in txtremark.
                    sql = " select Format(Finaldate,'yyyy-MM-dd') as 'Finaldate',Address from tblopdtable where Patientid=@id";
                    if (sqlcon.State == ConnectionState.Closed)
                    {
                        sqlcon.Open();
                    }
                    SqlCommand cmd = new SqlCommand(sql, sqlcon);
                    cmd.Parameters.AddWithValue("@id", a);
                    SqlDataReader sqr = cmd.ExecuteReader();

                    while (sqr.Read())
                    {

                        Priscription priscription = new Priscription();
                        priscription.txtremark = sqr["Address"].ToString();
                        priscription.txtFrom = sqr["Finaldate"].ToString();
                        getddata2.Add(priscription);

                    }
                    sqr.Close();
                    priscription1.OPDBILLINGONLYDETAILSD1 = getddata2;
                }
                catch
                {

                }
            }
            
            //Fill chief complaint details
            try 
            {
                List<Priscription> getddata4 = new List<Priscription>();



                // DISTINCT keeps one entry per symptom when a visit links the same symptom more
                // than once. Status '0' on the master table limits the list to symptoms with that
                // status.
                sql = "select distinct t2.id as 'Symptomid' ,t2.combinerecord as 'SymptiomsName'  from tblreceptiondetails t join tblsymptionmaster t2 on (t.Symptomsid = t2.id) where  t2.Status = '0' and t.Recptid = @id";
                using (SqlConnection sqlcon = new SqlConnection(constr))
                {

                    if (sqlcon.State == ConnectionState.Closed)
                    {
                        sqlcon.Open();
                    }
                    SqlCommand cmd = new SqlCommand(sql, sqlcon);
                    cmd.Parameters.AddWithValue("@id", a);
                    SqlDataReader sqr = cmd.ExecuteReader();

                    while (sqr.Read())
                    {

                        Priscription priscription = new Priscription();
                        priscription.comtxtChiefComplaint = sqr["SymptiomsName"].ToString();
                        priscription.txtchiefcomplaintdetaild = Convert.ToInt32(sqr["Symptomid"].ToString());
                        getddata4.Add(priscription);
                    }
                    sqr.Close();
                    priscription1.Fillchiefcomplaintdetailsd = getddata4;

                }
            }
            catch
            {
            }


            //Fill Provisional insert diagnosis details
            try
            {

                List<Priscription> getddata4 = new List<Priscription>();

                // Provisional diagnoses have no DISTINCT and no status filter, so every stored
                // link row appears, repeats included. The diagnosis id is aliased 'treatmentid'
                // and read back under that alias.
                sql = "select t.provisionaldiagnosisid as 'treatmentid',t2.combinerecord as 'Treatmentname' from tblreceptionprovisiondiagnosisdetails t join tbldiagnosisprovisional t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@id";
                using (SqlConnection sqlcon = new SqlConnection(constr))
                {

                    if (sqlcon.State == ConnectionState.Closed)
                    {
                        sqlcon.Open();
                    }
                    SqlCommand cmd = new SqlCommand(sql, sqlcon);
                    cmd.Parameters.AddWithValue("@id", a);
                    SqlDataReader sqr = cmd.ExecuteReader();

                    while (sqr.Read())
                    {

                        Priscription priscription = new Priscription();
                        priscription.comtxtprovisioanldiagnosis = sqr["Treatmentname"].ToString();
                        priscription.txtprovisiaonaldiagnosisdetaild = Convert.ToInt32(sqr["treatmentid"].ToString());
                        getddata4.Add(priscription);

                    }
                    sqr.Close();
                    priscription1.Fillprovisioanldiagnosisdetailsd = getddata4;

                }
            }
            catch
            {
            }


            //Fill examination finding details
            try
            {

                List<Priscription> getddata4 = new List<Priscription>();

                // Findings are filtered on detail Status '0' and ordered by the detail row id,
                // which lists them in the order their rows were inserted. Font is selected but not
                // read into the model.
                sql = "select  t.id,t.combinerecord as 'Doctorfind',t.Font from tbldoctorfind t  inner join tblopddoctorfindingdetails t2 on(t.id=t2.doctorfindid)where t2.Status='0' and t2.Patientid=@id  order by t2.id asc";
                using (SqlConnection sqlcon = new SqlConnection(constr))
                {

                    if (sqlcon.State == ConnectionState.Closed)
                    {
                        sqlcon.Open();
                    }
                    SqlCommand cmd = new SqlCommand(sql, sqlcon);
                    cmd.Parameters.AddWithValue("@id", a);
                    SqlDataReader sqr = cmd.ExecuteReader();

                    while (sqr.Read())
                    {

                        Priscription priscription = new Priscription();
                        priscription.comtxtexaminationfinading = sqr["Doctorfind"].ToString();
                        priscription.txtexamifindinfdetaild = Convert.ToInt32(sqr["id"].ToString());
                        getddata4.Add(priscription);

                    }
                    sqr.Close();
                    priscription1.Fillfindingdetailsd = getddata4;
                }
            }
            catch
            {
            }

            //Fill Lab investigation Details
            try
            {
                // Lab tests and radiology items go into one list, labs first. With 3 lab rows and
                // 2 radiology rows, Fillinvestigationdetailsd holds 5 entries.
                List<Priscription> getddata4 = new List<Priscription>();

                // Each source has its own try. A radiology failure keeps the lab rows already
                // added, and a lab failure still lets radiology run.
                try
                {
                    // The constant 'P' column is selected but not read. Test ids come from
                    // test_master.Test_Id.
                    sql = "select distinct t1.Test_Id as 'TestId',t1.combinerecord as 'Testname','P' as 'P'  from tblreceptiontestopddetails t inner join test_master t1 on (t.testid=t1.Test_Id) where t.Recptid=@id";
                    using (SqlConnection sqlcon = new SqlConnection(constr))
                    {

                        if (sqlcon.State == ConnectionState.Closed)
                        {
                            sqlcon.Open();
                        }
                        SqlCommand cmd = new SqlCommand(sql, sqlcon);
                        cmd.Parameters.AddWithValue("@id", a);
                        SqlDataReader sqr = cmd.ExecuteReader();

                        while (sqr.Read())
                        {

                            Priscription priscription = new Priscription();
                            priscription.comtxtINVESTIGATIONnames = sqr["Testname"].ToString();
                            priscription.txtinvestigationnamedetaild = Convert.ToInt32(sqr["TestId"].ToString());
                            getddata4.Add(priscription);

                        }
                        sqr.Close();
                    }
                }
                catch
                {
                }
                try
                {
                    // Radiology ids come from tblradiologymaster.Id and share
                    // txtinvestigationnamedetaild with the lab test ids, so the stored number
                    // alone does not say which table an entry came from.
                    sql = "select distinct t1.Id as 'TestId',t1.Radiology as 'Testname' from tblopdrediologytable t inner join tblradiologymaster t1 on (t.RadilogyMasterid=t1.Id) where t.Patientid=@id";
                    using (SqlConnection sqlcon = new SqlConnection(constr))
                    {
                        // A new SqlConnection always starts closed, so this opens it without the
                        // state check used elsewhere.
                        sqlcon.Open();
                        SqlCommand cmd = new SqlCommand(sql, sqlcon);
                        cmd.Parameters.AddWithValue("@id", a);
                        SqlDataReader sqr = cmd.ExecuteReader();
                        while (sqr.Read())
                        {
                            Priscription priscription = new Priscription();
                            priscription.comtxtINVESTIGATIONnames = sqr["Testname"].ToString();
                            priscription.txtinvestigationnamedetaild = Convert.ToInt32(sqr["TestId"].ToString());
                            getddata4.Add(priscription);
                        }
                        sqr.Close();
                    }
                }
                catch
                {
                }
                priscription1.Fillinvestigationdetailsd = getddata4;
            }
            catch
            {
            }
            //Fill Vitals Details
            try
            {
                List<Priscription> getddata5 = new List<Priscription>();
                // Vitals carry the recorded Result text next to the checkup name, limited to
                // checkups whose master Status is '0'.
                sql = "select distinct t.Checkupid,t1.Name as 'Name',t.Result from tblreceptioncheckupdetails t inner join tblcheckup t1 on (t.Checkupid=t1.Id) where t.Recptid=@id and t1.Status='0'";
                using (SqlConnection sqlcon = new SqlConnection(constr))
                {


                    if (sqlcon.State == ConnectionState.Closed)
                    {
                        sqlcon.Open();
                    }
                    SqlCommand cmd = new SqlCommand(sql, sqlcon);
                    cmd.Parameters.AddWithValue("@id", a);
                    SqlDataReader sqr = cmd.ExecuteReader();

                    while (sqr.Read())
                    {

                        Priscription priscription = new Priscription();
                        priscription.comtxtvitalnames = sqr["Name"].ToString();
                        priscription.comtxtvitalresutlnames = sqr["Result"].ToString();
                        priscription.txtvitalnamedetaild = Convert.ToInt32(sqr["Checkupid"].ToString());
                        getddata5.Add(priscription);

                    }
                    sqr.Close();
                    priscription1.Fillvitaldetailsddetailsd = getddata5;
                }
            }
            catch
            {
            }
           
            //Fill Medicine Details

            try 
            {
                List<Priscription> getddata5 = new List<Priscription>();
                // All five joins are inner joins, so a medicine whose dosage, way-of-use or
                // formula row is missing is left out of the list. field3 supplies the duration and
                // a20newrecord5 fills resioncodedurationwi1.
                sql = "select distinct t.medicineid,t.Disageid,t2.combinerecord as 'MedicineName',t3.Dosage as 'Nooftimes',t.field3 as 'Nooftimes1',t4.Feature_name as 'WayOfUse',t.Status3,t5.MedicineFormulatext as 'salt',t4.Status5,t.a20newrecord5 from tblreceptionmedicineopddetails t inner join medicinemaster t2 on(t.medicineid=t2.id) inner join  tbldosage t3 on (t.Disageid=t3.id) inner join medicinefeature_master t4 on (t.wayofuse=t4.Feature_Id) inner join medicineformula t5 on(t2.Status3=t5.id) where t.Recptid=@id";
                using (SqlConnection sqlcon = new SqlConnection(constr))
                {



                    if (sqlcon.State == ConnectionState.Closed)
                    {
                        sqlcon.Open();
                    }
                    SqlCommand cmd = new SqlCommand(sql, sqlcon);
                    cmd.Parameters.AddWithValue("@id", a);
                    SqlDataReader sqr = cmd.ExecuteReader();
                    while (sqr.Read())
                    {

                        Priscription priscription = new Priscription();
                        priscription.medicinefinalname = sqr["MedicineName"].ToString();
                        priscription.medicinedosagefinaname = sqr["Nooftimes"].ToString();
                        priscription.durationwithmedince = sqr["Nooftimes1"].ToString();
                        priscription.wayofusewithmedince = sqr["WayOfUse"].ToString();
                        priscription.resioncodedurationwi1 = sqr["a20newrecord5"].ToString();
                        // The medicine and dosage ids are stored as integers so the form can match
                        // them against the dropdown values. A NULL id becomes "" and fails
                        // conversion, which drops the whole medicine list.
                        priscription.txtmedicinemasterdetaild = Convert.ToInt32(sqr["medicineid"].ToString());
                        priscription.txtmedicinedosagedetaild = Convert.ToInt32(sqr["Disageid"].ToString());
                        getddata5.Add(priscription);

                    }
                    sqr.Close();
                    priscription1.Fillmedicinemasterdetailsd = getddata5;
                }
            }
            catch
            {
            }

            //Fill Advice Details

            try
            {

                List<Priscription> getddata4 = new List<Priscription>();

                // Advice comes from tblopddoctorfindingdetailsfood joined to medicinelimit_master,
                // filtered by Patientid rather than Recptid.
                sql = "select distinct t1.id,t1.combinerecord as 'Doctorfind',t1.Font from tblopddoctorfindingdetailsfood t inner join medicinelimit_master t1 on (t.doctorfindid=t1.id) where t.Patientid=@id";
                using (SqlConnection sqlcon = new SqlConnection(constr))
                {

                    if (sqlcon.State == ConnectionState.Closed)
                    {
                        sqlcon.Open();
                    }
                    SqlCommand cmd = new SqlCommand(sql, sqlcon);
                    cmd.Parameters.AddWithValue("@id", a);
                    SqlDataReader sqr = cmd.ExecuteReader();
                    while (sqr.Read())
                    {

                        Priscription priscription = new Priscription();
                        priscription.comtxtADVIECEdiagnosis = sqr["Doctorfind"].ToString();
                        priscription.txtadviceddetailsddetaild = Convert.ToInt32(sqr["id"].ToString());
                        getddata4.Add(priscription);

                    }
                    sqr.Close();
                    priscription1.Filladviceseddetailsd = getddata4;
                }
            }
            catch
            {
            }

            //Fill Past  History Details

            try
            {
                List<Priscription> getddata4 = new List<Priscription>();
                // Past history is filtered on Stautus=0 and ordered by recprovisionalsid, so
                // entries keep their insertion order. The history id sits in a column named
                // provisionaldiagnosisid.
                sql = "select t2.id,t2.combinerecord as 'Symptiomname' from tblSignificantHistoryprocessdetailsd t join tblSignificantHistory t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@id  and t.Stautus=0 order by t.recprovisionalsid asc";
                using (SqlConnection sqlcon = new SqlConnection(constr))
                {


                    if (sqlcon.State == ConnectionState.Closed)
                    {
                        sqlcon.Open();
                    }
                    SqlCommand cmd = new SqlCommand(sql, sqlcon);
                    cmd.Parameters.AddWithValue("@id", a);
                    SqlDataReader sqr = cmd.ExecuteReader();

                    while (sqr.Read())
                    {

                        Priscription priscription = new Priscription();
                        priscription.comtxtpasthistorydiagnosis = sqr["Symptiomname"].ToString();
                        priscription.txtpasthistorydetailsddetaild = Convert.ToInt32(sqr["id"].ToString());
                        getddata4.Add(priscription);
                    }
                    sqr.Close();
                    priscription1.Fillpasthistorydetailsd = getddata4;
                }
            }
            catch
            {
            }


            //Fill Family Allergey  History Details

            try
            {
                List<Priscription> getddata4 = new List<Priscription>();
                // This query has the same shape as the past-history query but reads the
                // hospitalization tables, and its rows fill the family allergy history list.
                sql = "select t2.id,t2.combinerecord as 'Symptiomname' from tblHospitalizationprocessdetailsd t join tblHospitalization t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@id  and t.Stautus=0 order by t.recprovisionalsid asc";
                using (SqlConnection sqlcon = new SqlConnection(constr))
                {


                    if (sqlcon.State == ConnectionState.Closed)
                    {
                        sqlcon.Open();
                    }
                    SqlCommand cmd = new SqlCommand(sql, sqlcon);
                    cmd.Parameters.AddWithValue("@id", a);
                    SqlDataReader sqr = cmd.ExecuteReader();

                    while (sqr.Read())
                    {

                        Priscription priscription = new Priscription();
                        priscription.comtxtfamiltyAllergyhisotyrdiagnosis = sqr["Symptiomname"].ToString();
                        priscription.txtfamiltyAllergyhisotyrdetailsddetaild = Convert.ToInt32(sqr["id"].ToString());
                        getddata4.Add(priscription);

                    }
                    sqr.Close();
                    priscription1.Fillfamilyallergeydetailsd = getddata4;
                }
            }
            catch
            {
            }
            // Whatever sections succeeded are in priscription1. The view must cope with any list
            // left unassigned by a failed section.
            return View(priscription1);
        }


        /// <summary>
        /// Builds the way-of-use dropdown with Feature_name as the shown text and Feature_id as the
        /// submitted value. DISTINCT covers Status5 as well, so one feature id with two Status5
        /// values would be listed twice.
        /// </summary>
        private List<SelectListItem> bindUsingwayofusedfinalmedicine()
        {
            List<SelectListItem> Doctor = new List<SelectListItem>();
            string constr = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection sqlcon = new SqlConnection(constr))
            {
                string sql;

                sql = "select distinct Feature_id,Feature_name,Status5 from medicinefeature_master where status = '0'";
                using (SqlCommand cmdd = new SqlCommand(sql))
                {
                    cmdd.Connection = sqlcon;
                    // The connection opens only after the command is bound to it. Close runs
                    // before return, and disposal at the end of the using block follows it.
                    sqlcon.Open();
                    using (SqlDataReader sdr = cmdd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            Doctor.Add(new SelectListItem
                            {
                                Text = sdr["Feature_name"].ToString(),
                                Value = sdr["Feature_id"].ToString()


                            });
                        }
                    }
                    sqlcon.Close();
                    return Doctor;
                }
            }
        }

        /// <summary>
        /// Lists the day's OPD visits using the same login gate as OPDPriscriptionUpdate.
        /// </summary>
        public IActionResult Index()
        {
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions options = new CookieOptions();
                        options.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", options);
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();
                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception ex)
                    {
                        throw;
                    }

                }
            }
            catch
            {
            }
            string constr = _configuration.GetConnectionString("DatabaseConnection");
            Priscription priscription2 = new Priscription();
            // Today's date is formatted as yyyy-MM-dd text with no time part and bound to @date
            // for the Currentdate comparison. Parsing ToShortDateString output works because both
            // use the current culture's short date pattern.
            string lop = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            // "hh:mm tt" gives a 12-hour time with an AM/PM designator.
            string lstop1 = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            try
            {

                // Selects OPD visits dated today with status below 2, newest OPD number first. The
                // name is shown as fax and Patientname joined by a space. rep_detailid is in the
                // GROUP BY, so Max(rep_detailid) is that row's own id and each visit detail stays
                // a separate row.
                string sql = "select t.[20newrecord5] as  'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)   where  t1.remark='OPD' and t1.Currentdate=@date and t1.status<2  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t1.abhanumber,t1.abhaaddress order by t1.opdnoipdno desc";
                List<Priscription> getddata = new List<Priscription>();
                using (SqlConnection sqlcon = new SqlConnection(constr))
                {


                    SqlCommand cmd = new SqlCommand(sql, sqlcon);
                    cmd.Parameters.AddWithValue("@date", lop);
                    sqlcon.Open();
                    SqlDataReader sqr = cmd.ExecuteReader();

                    // Rows are converted inside the loop and usersinfo is set only afterward. A
                    // NULL repid, OPD number or detail id makes Convert.ToInt32 throw, which
                    // leaves the visit list unassigned.
                    while (sqr.Read())
                    {

                        Priscription priscription = new Priscription();
                        priscription.Uhidautoid = Convert.ToInt32(sqr["un"]);
                        priscription.ComUhidno = sqr["uh"].ToString();
                        priscription.OPDOpdno = Convert.ToInt32(sqr["opdnoipdno"]);
                        priscription.ComPatientName = sqr["Patientname1"].ToString();
                        priscription.Comfathername = sqr["Fathername"].ToString();
                        priscription.ComAdharcardno = sqr["adharcard"].ToString();
                        priscription.ComPhoneno = sqr["phno"].ToString();
                        priscription.OPDDoctorName = sqr["dr"].ToString();
                        priscription.ComAddress = sqr["address"].ToString();
                        priscription.Comsex = sqr["Sex"].ToString();
                        // PatientID holds rep_detailid, the same column the header query in
                        // OPDPriscriptionUpdate matches against @id.
                        priscription.Patietnautoid = Convert.ToInt32(sqr["PatientID"]);
                        priscription.ABHANumber = sqr["abhanumber"].ToString();
                        priscription.PreferredAbhaAddress = sqr["abhaaddress"].ToString();

                        getddata.Add(priscription);

                    }
                    priscription2.usersinfo = getddata;
                }



            }
            catch
            {
            }
            // On any failure above, the view gets a Priscription with usersinfo unassigned.
            return View(priscription2);





        }
    }
}
