/*
 * Builds the two OPD prescription screens from SQL Server. One lists today's OPD billing entries.
 * The other prefills an edit form for the reception whose id is kept in session. Before any data
 * work, both actions check the shared static Global.sessionstatusactiveandclose, and when it is
 * empty or "Ram" they clear the session, expire the EventChannel cookie and redirect to
 * Home/Login. The update action fills dropdown sources and then runs one query per section, each
 * on its own connection inside its own try. A failing section therefore leaves only its own list
 * unassigned. The treatment id found by the first query feeds the chief-complaint lookup, so that
 * order must be kept.
 */
using System.Data;
using System.Data.Common;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.AspNetCore.Mvc.Rendering;
using WebApplication1.Models;
namespace WebApplication1.Controllers
{
    public partial class OPDPriscriptionwController : Controller
    {
        /// <summary>
        /// Returns the update view with a Priscription model whose Fill* lists hold what is already
        /// stored for the reception in session, next to the full option lists each section's
        /// dropdown offers.
        /// </summary>
        public IActionResult OPDPriscriptionUpdate()
        {
            try
            {
                // Global.sessionstatusactiveandclose is static, so one value is shared by every
                // request and user in the process. An empty value and "Ram" both send the request
                // to login, and the branch sets "Ram" so later requests keep doing so until the
                // value is changed elsewhere.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose== "Ram")
                {
                    try
                    {
                        CookieOptions option = new CookieOptions();
                        // Re-appending EventChannel with an empty value and an expiry one day in
                        // the past makes the browser discard the cookie.
                        option.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", option);
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();
                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception)
                    {
                        // The rethrow leaves only this inner block; the empty outer catch absorbs
                        // it, so an exception during logout falls through to building the form
                        // instead of redirecting.
                        throw;
                    }
                }

            }
            catch
            {

            }
                Priscription _obj = new Priscription();

            // These calls supply the full option lists; the entries already chosen for this
            // reception are loaded separately below into the matching Fill* properties.
            _obj.COMCHIEFCOMPLAINT = Chiefcomplaintfilldropdown();

            _obj.COMPROVISIONALDIAGNOSIS = bindUsingDataReaderdiagnosis();
            _obj.COMVITALDETAILSD = bindUsingDataReadervitalsd();
            _obj.COMPEXAMFINDINGDETAILSD = bindUsingDataReaderFinding();
            _obj.COMINVESTIGATIONDETAILSD = bindUsingDataReaderinvestigationdetaisld();

            _obj.COMADVICEDETAILSDIAGNOSIS = bindUsingDataReaderadvicesdetailsd();
            _obj.COMpasthistoryDETAILSDIAGNOSIS = bindUsingDataReaderPasthistorydetailsd();
            _obj.COMfamiltyAllergyhisotyrDETAILSDIAGNOSIS = bindUsingDataReaderFamilyAllergyhistorydetailsd();

            _obj.COMmedicinemasternamedetailsd = bindUsingDataReadermedicinename();
            _obj.COMmedicinedosagenamedetailsd = bindUsingDOSAGEmedicine();
            _obj.comboboxwayofusedworking = bindUsingwayofusedfinalmedicine();
            string query = "";
            string connectionstring = _configuration.GetConnectionString("DatabaseConnection");
            // The session value is the reception id and is used both as Recptid and as Patientid
            // in every query below. It stays a string, and each parameter falls back to an empty
            // string when the session key is missing.
            string receptionid = HttpContext.Session.GetString("Autopatientpatientopdpriscriot");
            string receptionidinteger = receptionid;
            string treatmenid = "";
            try
            {
                // Finds this reception's OPD treatment rows, limited to the active financial year.
                query = "select treatmentid, doctorid from tblreceptiontreatmentdetails t where Recptid = @Recptid and type = 'OPD' and FinancialYear = @FinancialYear";
                List<Priscription> ObjPayment = new List<Priscription>();

                using (SqlConnection con = new SqlConnection(connectionstring))
                {
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    SqlCommand cmd1 = new SqlCommand(query, con);
                    cmd1.Parameters.AddWithValue("@Recptid", receptionid ?? "");
                    // If Global.Activesession is null, ?. yields null, and the object cast lets ??
                    // replace it with an empty string so the parameter always has a value.
                    cmd1.Parameters.AddWithValue("@FinancialYear", (object)Global.Activesession?.ToString() ?? "");
                    SqlDataReader rdr1 = cmd1.ExecuteReader();
                    while (rdr1.Read())
                    {
                        Priscription _objItemPayment = new Priscription();
                        // Convert.ToInt32 turns a null string into 0 but throws on non-numeric
                        // text, which ends this block before OPDBILLINGONLYDETAILSD is assigned.
                        _objItemPayment.Patietnautoid = Convert.ToInt32(receptionid);
                        _objItemPayment.treatmentid = Convert.ToInt32(rdr1["treatmentid"].ToString());
                        // treatmenid is overwritten on each row, so the last row read wins. For
                        // example, rows with treatment ids 5 and then 9 leave "9" for the
                        // chief-complaint query. With no rows it stays empty and is sent as an
                        // empty string.
                        treatmenid = rdr1["treatmentid"].ToString();
                        _objItemPayment.doctorid = rdr1["doctorid"].ToString();
                        // VisitAbha.Fill is handed the configuration and each item before the item
                        // is stored in the list.
                        VisitAbha.Fill(_configuration, _objItemPayment);
                        ObjPayment.Add(_objItemPayment);
                    }
                    rdr1.Close();
                    _obj.OPDBILLINGONLYDETAILSD = ObjPayment;
                }
            }
            catch
            {

            }

            using (SqlConnection con = new SqlConnection(connectionstring))
            {
                List<Priscription> _obj1 = new List<Priscription>();
                Dischargeprocess Obj = new Dischargeprocess();
                try
                {
                    // Format returns Finaldate as year-month-day text, so txtFrom receives a
                    // string rather than a DateTime. The Address column is copied into txtremark.
                    query = " select Format(Finaldate,'yyyy-MM-dd') as 'Finaldate',Address from tblopdtable where Patientid=@Patientid";

                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }

                    SqlCommand cmd = new SqlCommand(query, con);
                    cmd.Parameters.AddWithValue("@Patientid", receptionidinteger ?? "");
                    SqlDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        Priscription _objItemPayment = new Priscription();

                        _objItemPayment.txtremark = rdr["Address"].ToString();
                        _objItemPayment.txtFrom  = rdr["Finaldate"].ToString();
                        _obj1.Add(_objItemPayment);
                    }
                    rdr.Close();
                    _obj.OPDBILLINGONLYDETAILSD1 = _obj1;
                }
                catch
                {

                }

            }
            
            List <Priscription> ObjChiefcomplinatsitems = new List<Priscription>();
            // DISTINCT collapses repeated links to the same symptom, and Status '0' on the symptom
            // master limits results to masters with that status. treatmentid ties the rows to the
            // treatment found above.
            query = "select distinct t2.id as 'Symptomid' ,t2.Symptiomname as 'SymptiomsName'  from tblreceptiondetails t join tblsymptionmaster t2 on (t.Symptomsid = t2.id) where t.treatmentid = @treatmentid  and t2.Status = '0' and t.Recptid = @Recptid";
            try
            {
                using (SqlConnection con = new SqlConnection(connectionstring))
                {
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    SqlCommand cmd = new SqlCommand(query, con);
                    cmd.Parameters.AddWithValue("@treatmentid", treatmenid ?? "");
                    cmd.Parameters.AddWithValue("@Recptid", receptionidinteger ?? "");
                    SqlDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        Priscription obj = new Priscription();
                        obj.comtxtChiefComplaint = rdr["SymptiomsName"].ToString();
                        // Parsing goes through ToString, so a NULL id becomes an empty string and
                        // Convert.ToInt32 throws. That ends this section without assigning its
                        // list; every section below handles ids the same way.
                        obj.txtchiefcomplaintdetaild = Convert.ToInt32(rdr["Symptomid"].ToString());
                        ObjChiefcomplinatsitems.Add(obj);
                    }
                    rdr.Close();

                    _obj.Fillchiefcomplaintdetailsd = ObjChiefcomplinatsitems;
                } 
            }
            catch
            {
            }
            List<Priscription> ObjProvisionaldiagnosisitems = new List<Priscription>();

            // The aliases treatmentid and Treatmentname here carry the provisional diagnosis id
            // and its text, which are copied into the diagnosis fields.
            query = "select t.provisionaldiagnosisid as 'treatmentid',t2.dignosis as 'Treatmentname' from tblreceptionprovisiondiagnosisdetails t join tbldiagnosisprovisional t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@Recptid";
            try
            {
                using (SqlConnection con = new SqlConnection(connectionstring))
                {
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    SqlCommand cmd = new SqlCommand(query, con);
                    cmd.Parameters.AddWithValue("@Recptid", receptionidinteger ?? "");
                    SqlDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        Priscription obj = new Priscription();
                        obj.comtxtprovisioanldiagnosis = rdr["Treatmentname"].ToString();
                        obj.txtprovisiaonaldiagnosisdetaild = Convert.ToInt32(rdr["treatmentid"].ToString());
                        ObjProvisionaldiagnosisitems.Add(obj);
                    }
                    rdr.Close();

                    _obj.Fillprovisioanldiagnosisdetailsd = ObjProvisionaldiagnosisitems;
                }
            }
            catch
            {
            }
            List<Priscription> ObjExaminationfindingitems = new List<Priscription>();
             // Only detail rows with Status '0' are kept. Ordering by the detail row id keeps the
             // findings in row-id order.
             query = "select  t.id,t.Doctorfind,t.Font from tbldoctorfind t  inner join tblopddoctorfindingdetails t2 on(t.id=t2.doctorfindid)where t2.Status='0' and t2.Patientid=@Patientid  order by t2.id asc";
            try
            {
                using (SqlConnection con = new SqlConnection(connectionstring))
                {
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    SqlCommand cmd = new SqlCommand(query, con);
                    cmd.Parameters.AddWithValue("@Patientid", receptionidinteger ?? "");
                    SqlDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        Priscription obj = new Priscription();
                        obj.comtxtexaminationfinading = rdr["Doctorfind"].ToString();
                        obj.txtexamifindinfdetaild = Convert.ToInt32(rdr["id"].ToString());
                        ObjExaminationfindingitems.Add(obj);
                    }
                    rdr.Close();

                    _obj.Fillfindingdetailsd = ObjExaminationfindingitems;
                }
            }
            catch
            {
            }
           
            // Lab tests and radiology entries are merged into one list. The lab rows come first,
            // then the radiology rows.
            try
            {
                List<Priscription> ObjInvestigationitems = new List<Priscription>();
                try
                {
                    // Both queries alias their columns to TestId and Testname so the same mapping
                    // serves both. The ids come from two different master tables, so a lab test
                    // and a radiology entry can carry the same number in
                    // txtinvestigationnamedetaild.
                    query = "select distinct t1.Test_Id as 'TestId',t1.Test_name as 'Testname','P' as 'P'  from tblreceptiontestopddetails t inner join test_master t1 on (t.testid=t1.Test_Id) where t.Recptid=@Recptid";

                    using (SqlConnection con = new SqlConnection(connectionstring))
                    {
                        if (con.State == ConnectionState.Closed)
                        {
                            con.Open();
                        }
                        SqlCommand cmd = new SqlCommand(query, con);
                        cmd.Parameters.AddWithValue("@Recptid", receptionidinteger ?? "");
                        SqlDataReader rdr = cmd.ExecuteReader();
                        while (rdr.Read())
                        {
                            Priscription obj = new Priscription();
                            obj.comtxtINVESTIGATIONnames = rdr["Testname"].ToString();
                            obj.txtinvestigationnamedetaild = Convert.ToInt32(rdr["TestId"].ToString());
                            ObjInvestigationitems.Add(obj);
                        }
                        rdr.Close();
                    }
                }
                catch
                {

                }

               
                // This query has its own try, so a failed lab query still lets radiology rows be
                // added, and the reverse. Radiology is keyed by Patientid on tblopdrediologytable.
                try {
                     query = "select distinct t1.Id as 'TestId',t1.Radiology as 'Testname','R' as 'P' from tblopdrediologytable t inner join tblradiologymaster t1 on (t.RadilogyMasterid=t1.Id) where t.Patientid=@Patientid";
                    using (SqlConnection con = new SqlConnection(connectionstring))
                    {
                        if (con.State == ConnectionState.Closed)
                        {
                            con.Open();
                        }
                        SqlCommand cmd = new SqlCommand(query, con);
                        cmd.Parameters.AddWithValue("@Patientid", receptionidinteger ?? "");
                        SqlDataReader rdr = cmd.ExecuteReader();
                        while (rdr.Read())
                        {
                            Priscription obj = new Priscription();
                            obj.comtxtINVESTIGATIONnames = rdr["Testname"].ToString();
                            obj.txtinvestigationnamedetaild = Convert.ToInt32(rdr["TestId"].ToString());
                            ObjInvestigationitems.Add(obj);
                        }
                        rdr.Close();
                    }
                }
                catch
                {
                }

                _obj.Fillinvestigationdetailsd = ObjInvestigationitems;
            }
            catch
            {
            }

            try
            {
                List<Priscription> Objvitalitems = new List<Priscription>();

                // Each vital keeps its recorded Result alongside the checkup name. Only checkups
                // whose master Status is '0' are returned.
                query = "select distinct t.Checkupid,t1.Name,t.Result from tblreceptioncheckupdetails t inner join tblcheckup t1 on (t.Checkupid=t1.Id) where t.Recptid=@Recptid and t1.Status='0'";

                using (SqlConnection con = new SqlConnection(connectionstring))
                {
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    SqlCommand cmd = new SqlCommand(query, con);
                    cmd.Parameters.AddWithValue("@Recptid", receptionidinteger ?? "");
                    SqlDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        Priscription obj = new Priscription();
                        obj.comtxtvitalnames = rdr["Name"].ToString();
                        obj.comtxtvitalresutlnames = rdr["Result"].ToString();
                        obj.txtvitalnamedetaild = Convert.ToInt32(rdr["Checkupid"].ToString());
                        Objvitalitems.Add(obj);
                    }
                    rdr.Close();

                    _obj.Fillvitaldetailsddetailsd = Objvitalitems;
                }
            }
            catch
            {
            }
            try
            {
                List<Priscription> Objmedicineitems = new List<Priscription>();
                // Every join is an inner join, so a medicine row without a matching dosage,
                // way-of-use feature or formula is left out. field3, aliased Nooftimes1, becomes
                // the duration shown with the medicine.
                query = "select distinct t.medicineid,t.Disageid,t2.Medicinename as 'MedicineName',t3.Dosage as 'Nooftimes',t.field3 as 'Nooftimes1',t4.Feature_name as 'WayOfUse',t.Status3,t5.MedicineFormulatext as 'salt',t4.Status5 from tblreceptionmedicineopddetails t inner join medicinemaster t2 on(t.medicineid=t2.id) inner join  tbldosage t3 on (t.Disageid=t3.id) inner join medicinefeature_master t4 on (t.wayofuse=t4.Feature_Id) inner join medicineformula t5 on(t2.Status3=t5.id) where t.Recptid=@Recptid";


                using (SqlConnection con = new SqlConnection(connectionstring))
                {
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    SqlCommand cmd = new SqlCommand(query, con);
                    cmd.Parameters.AddWithValue("@Recptid", receptionidinteger ?? "");
                    SqlDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        Priscription obj = new Priscription();
                        obj.medicinefinalname = rdr["MedicineName"].ToString();
                        obj.medicinedosagefinaname = rdr["Nooftimes"].ToString();
                        obj.durationwithmedince = rdr["Nooftimes1"].ToString();
                        obj.wayofusewithmedince = rdr["WayOfUse"].ToString();
                        obj.txtmedicinemasterdetaild = Convert.ToInt32(rdr["medicineid"].ToString());
                        obj.txtmedicinedosagedetaild = Convert.ToInt32(rdr["Disageid"].ToString());
                        Objmedicineitems.Add(obj);
                    }
                    rdr.Close();

                    _obj.Fillmedicinemasterdetailsd = Objmedicineitems;
                }
            }
            catch
            {
            }


                List <Priscription> Objadvciceitems = new List<Priscription>();
            try
            {
                // The advice entries come from tblopddoctorfindingdetailsfood joined to
                // medicinelimit_master, keyed by Patientid. The Doctorfind text fills the advice
                // field.
                query = "select distinct t1.id,t1.Doctorfind,t1.Font from tblopddoctorfindingdetailsfood t inner join medicinelimit_master t1 on (t.doctorfindid=t1.id) where t.Patientid=@Patientid";
                using (SqlConnection con = new SqlConnection(connectionstring))
                {
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    SqlCommand cmd = new SqlCommand(query, con);
                    cmd.Parameters.AddWithValue("@Patientid", receptionidinteger ?? "");
                    SqlDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        Priscription obj = new Priscription();
                        obj.comtxtADVIECEdiagnosis = rdr["Doctorfind"].ToString();
                        obj.txtadviceddetailsddetaild = Convert.ToInt32(rdr["id"].ToString());
                        Objadvciceitems.Add(obj);
                    }
                    rdr.Close();

                    _obj.Filladviceseddetailsd = Objadvciceitems;
                }
            }
            catch
            {
            }
            try
            {
                List<Priscription> Objpasthistoryitems = new List<Priscription>();
                // Only rows with Stautus 0 are kept. Ordering by recprovisionalsid returns the
                // past-history entries in the order of their detail ids.
                query = "select t2.id,t2.dignosis as 'Symptiomname' from tblSignificantHistoryprocessdetailsd t join tblSignificantHistory t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@Recptid  and t.Stautus=0 order by t.recprovisionalsid asc";
                using (SqlConnection con = new SqlConnection(connectionstring))
                {
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    SqlCommand cmd = new SqlCommand(query, con);
                    cmd.Parameters.AddWithValue("@Recptid", receptionidinteger ?? "");
                    SqlDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        Priscription obj = new Priscription();
                        obj.comtxtpasthistorydiagnosis= rdr["Symptiomname"].ToString();
                        obj.txtpasthistorydetailsddetaild = Convert.ToInt32(rdr["id"].ToString());
                        Objpasthistoryitems.Add(obj);
                    }
                    rdr.Close();

                    _obj.Fillpasthistorydetailsd = Objpasthistoryitems;
                }
            }
            catch
            {
            }

           

            try
            {
                List<Priscription> Objallergyitems = new List<Priscription>();
                // Same shape as the past-history query but on the hospitalization tables. Its
                // results fill the family/allergy properties of the model.
                query = "select t2.id,t2.dignosis as 'Symptiomname' from tblHospitalizationprocessdetailsd t join tblHospitalization t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@Recptid  and t.Stautus=0 order by t.recprovisionalsid asc";

                using (SqlConnection con = new SqlConnection(connectionstring))
                {
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    SqlCommand cmd = new SqlCommand(query, con);
                    cmd.Parameters.AddWithValue("@Recptid", receptionidinteger ?? "");
                    SqlDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        Priscription obj = new Priscription();
                        obj.comtxtfamiltyAllergyhisotyrdiagnosis= rdr["Symptiomname"].ToString();
                        obj.txtfamiltyAllergyhisotyrdetailsddetaild = Convert.ToInt32(rdr["id"].ToString());
                        Objallergyitems.Add(obj);
                    }
                    rdr.Close();

                    _obj.Fillfamilyallergeydetailsd = Objallergyitems;
                }
            }
            catch
            {
            }
            // A section whose query threw keeps the model's default for that property, while a
            // section with no rows passes an empty list.
            return View(_obj);
        }

        /// <summary>
        /// Builds the way-of-use dropdown, with Feature_name as the text and Feature_id as the
        /// value, limited to features with status '0'.
        /// </summary>
        private List<SelectListItem> bindUsingwayofusedfinalmedicine()
        {
            List<SelectListItem> items = new List<SelectListItem>();
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                // DISTINCT also covers Status5, so one Feature_id can appear twice if its rows
                // differ only in Status5.
                string query = "select distinct Feature_id,Feature_name,Status5 from medicinefeature_master where status = '0'";
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = con;
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            items.Add(new SelectListItem
                            {
                                Text = sdr["Feature_name"].ToString(),
                                Value = sdr["Feature_id"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            }
            return items;
        }
        /// <summary>
        /// Lists today's OPD billing entries after the same session check the update action
        /// performs.
        /// </summary>
        public IActionResult Index()
        {
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions option = new CookieOptions();
                        option.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", option);
                        Global.sessionstatusactiveandclose = "Ram";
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
            {

            }
            string connectionstring = _configuration.GetConnectionString("DatabaseConnection");
            Priscription _obj = new Priscription();
            // The short date string is parsed back and reformatted as yyyy-MM-dd, leaving a
            // date-only string that matches the Currentdate parameter.
            string sqldate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string sqltime = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                // Selects today's OPD reception details whose status is below 2, with patient,
                // doctor and bill data and the bill's total balance as Due. Because rep_detailid
                // is in the GROUP BY, Max(t1.rep_detailid) is that row's own id. Rows are sorted
                // by OPD number, then by bill number descending.
                string query = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  t1.remark='OPD' and t1.Currentdate=@Currentdate and t1.status<2  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance order by t1.opdnoipdno,t2.Departmentbillno desc";
                List<Priscription> ObjUsers = new List<Priscription>();
                using (SqlConnection con = new SqlConnection(connectionstring))
                {
                    SqlCommand cmd = new SqlCommand(query, con);
                    cmd.Parameters.AddWithValue("@Currentdate", sqldate);

                    con.Open();
                    SqlDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        Priscription _objItem = new Priscription();
                        // Convert.ToInt32 on a DBNull column throws. Since usersinfo is assigned
                        // only after the loop, one such row leaves the whole list unassigned for
                        // the page.
                        _objItem.Uhidautoid = Convert.ToInt32(rdr["un"]);
                        _objItem.ComUhidno = rdr["uh"].ToString();
                        _objItem.OPDOpdno = Convert.ToInt32(rdr["opdnoipdno"]);
                        _objItem.OPDBillno = Convert.ToInt32(rdr["billno"]);
                        _objItem.ComPatientName = rdr["Patientname1"].ToString();
                        _objItem.Comfathername = rdr["Fathername"].ToString();
                        _objItem.ComAdharcardno = rdr["adharcard"].ToString();
                        _objItem.ComPhoneno = rdr["phno"].ToString();
                        _objItem.OPDDoctorName = rdr["dr"].ToString();
                        _objItem.ComAddress = rdr["address"].ToString();
                        _objItem.Comsex = rdr["Sex"].ToString();
                        _objItem.Patietnautoid = Convert.ToInt32(rdr["PatientID"]);
                        _objItem.OPDbilautoid = Convert.ToInt32(rdr["id"]);
                        _objItem.OPDDue = rdr["Due"].ToString();
                        ObjUsers.Add(_objItem);
                    }
                    _obj.usersinfo = ObjUsers;

                }
            }
            catch
            {
            }
            return View(_obj);
        }
    }
}
