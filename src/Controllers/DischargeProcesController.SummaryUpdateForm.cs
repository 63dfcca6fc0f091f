/*
 * Builds the data behind a discharge-summary update screen, a JSON lookup of examination results,
 * and a patient list for discharge. DischargeProcessUpdate first checks the shared Global session
 * flag. It then fills a Priscription model with option lists and, for the reception detail id held
 * in session, with the entries already saved against that patient. Each lookup runs its own query
 * on its own connection. GetCitiesByDepartmentupdate returns examination rows for a posted patient
 * id. Index reads patient rows for the discharge list. Each query block catches its own
 * exceptions, so a failed lookup leaves only its own list unset and the view still renders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using WebApplication1.Controllers;
using WebApplication1.Models;
using System.Data;
using Microsoft.Data.SqlClient;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Mvc.TagHelpers;
using System.Text;
using WebApplication1.Models;
using System.Text.Json;
namespace WebApplication1.Controllers
{
    public partial class DischargeProcesController : Controller
    {
        public IActionResult DischargeProcessUpdate()
        {
            try
            {
                // Global.sessionstatusactiveandclose is static, so it is shared by every request.
                // When it is empty or "Ram", the request is treated as logged out. The inner catch
                // rethrows into the outer empty catch, so if any logout step throws, the action
                // goes on and builds the page.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions cookieOptions = new CookieOptions();
                        // An expiry one day in the past tells the browser to delete the
                        // "EventChannel" cookie.
                        cookieOptions.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", cookieOptions);
                        // The flag is set to "Ram" before the redirect, so every later request
                        // that reads this shared flag also takes this logout branch until other
                        // code changes it.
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
            // The option lists are filled first and outside any try block, so an exception from
            // one of these helpers is not caught here. The per-patient sections below only add the
            // saved selections.
            Priscription p = new Models.Priscription();
            p.COMCHIEFCOMPLAINT = Chiefcomplaintfilldropdown();
            p.COMPROVISIONALDIAGNOSIS = bindUsingDataReaderdiagnosis();
            p.COMVITALDETAILSD = bindUsingDataReadervitalsd();
            p.COMPEXAMFINDINGDETAILSD = bindUsingDataReaderFinding();
            p.COMINVESTIGATIONDETAILSD = bindUsingDataReaderinvestigationdetaisld();

            p.COMADVICEDETAILSDIAGNOSIS = bindUsingDataReaderadvicesdetailsd();
            p.COMpasthistoryDETAILSDIAGNOSIS = bindUsingDataReaderPasthistorydetailsd();
            p.COMfamiltyAllergyhisotyrDETAILSDIAGNOSIS = bindUsingDataReaderFamilyAllergyhistorydetailsd();
            p.COMmedicinemasternamedetailsd = bindUsingDataReadermedicinename();
            p.COMmedicinedosagenamedetailsd = bindUsingDOSAGEmedicine();
            p.comboboxwayofusedworking = bindUsingwayofusedfinalmedicine();


            string Patientid = "";
            string strconn = _configuration.GetConnectionString("DatabaseConnection");
            // The session value is the patient's reception detail id. It is bound as @Recptid in
            // the treatment query and, through searchid, as @searchid or @Recptid in every later
            // query. A missing value is sent as an empty string.
            string id1 = HttpContext.Session.GetString("Autopatientpatientopdpriscriot");
            string searchid1 = id1;
            string documentid1 = "";
            string documentidnew = "";
            try
            {
                // Only IPD treatment rows for the financial year in Global.Activesession are read.
                // Each matching row becomes one entry in OPDBILLINGONLYDETAILSD.
                Patientid = " select t.treatmentid, t.doctorid ,t1.rep_detailid,t1.repid,t1.opdnoipdno,t1.goudno from tblreceptiontreatmentdetails t inner join  tblreception_detail t1 on (t.Recptid=t1.rep_detailid) where t.Recptid = @Recptid and t.type = 'IPD' and t.FinancialYear = @FinancialYear";

                List<Priscription> listAutonewNew5 = new List<Priscription>();
                using (SqlConnection connnew = new SqlConnection(strconn))
                {
                    if (connnew.State == System.Data.ConnectionState.Closed)
                    {
                        connnew.Open();
                    }
                    SqlCommand cmdnew = new SqlCommand(Patientid, connnew);
                    cmdnew.Parameters.AddWithValue("@Recptid", id1 ?? "");
                    cmdnew.Parameters.AddWithValue("@FinancialYear", Convert.ToString(Global.Activesession) ?? "");
                    SqlDataReader dr_New = cmdnew.ExecuteReader();
                    while (dr_New.Read())
                    {
                        Priscription objList2new = new Models.Priscription();
                        // Convert.ToInt32 on a null session value gives 0. A non-numeric value
                        // throws FormatException, which skips the rest of this block and leaves
                        // OPDBILLINGONLYDETAILSD unassigned.
                        objList2new.Patietnautoid = Convert.ToInt32(id1);
                        objList2new.treatmentid = Convert.ToInt32(dr_New["treatmentid"].ToString());
                        // documentid1 and documentidnew are overwritten on each row, so after the
                        // loop they hold the treatment id and repid of the last row read.
                        documentid1 = dr_New["treatmentid"].ToString();
                        documentidnew = dr_New["repid"].ToString();
                        objList2new.doctorid = dr_New["doctorid"].ToString();

                        listAutonewNew5.Add(objList2new);

                    }
                    // The reader is closed inside the using block, before the connection is
                    // disposed.
                    dr_New.Close();
                    p.OPDBILLINGONLYDETAILSD = listAutonewNew5;
                }
            }
            catch
            {

            }
            string searchid = searchid1;
            try
            {
                List<Priscription> listAutosutgentername = new List<Priscription>();
                // Distinct rows from the discharge diagnosis table joined to the symptom master
                // with Status '0'. They fill Fillchiefcomplaintdetailsd as name/id pairs.
                Patientid = "select distinct t2.id as 'Symptomid' ,t2.combinerecord as 'SymptiomsName'  from tbldischargefinaltablewithdoctorfindinP t join tblsymptionmaster t2 on (t.patientdiagnosis = t2.id) where  t2.Status = '0' and t.patientid = @searchid";
                using (SqlConnection connnew = new SqlConnection(strconn))
                {
                    if (connnew.State == System.Data.ConnectionState.Closed)
                    {
                        connnew.Open();
                    }
                    SqlCommand cmdnew = new SqlCommand(Patientid, connnew);
                    cmdnew.Parameters.AddWithValue("@searchid", searchid ?? "");
                    SqlDataReader dr_New = cmdnew.ExecuteReader();
                    while (dr_New.Read())
                    {
                        Priscription objList2new = new Models.Priscription();
                        objList2new.comtxtChiefComplaint = dr_New["SymptiomsName"].ToString();
                        // A Symptomid that does not parse as an integer throws. The catch then
                        // drops the whole list, because the assignment to
                        // Fillchiefcomplaintdetailsd comes after the loop.
                        objList2new.txtchiefcomplaintdetaild = Convert.ToInt32(dr_New["Symptomid"].ToString());
                        listAutosutgentername.Add(objList2new);

                    }
                    dr_New.Close();
                    p.Fillchiefcomplaintdetailsd = listAutosutgentername;
                }
            }
            catch
            {

            }
            try
            {
                List<Priscription> listAutosutgentername1 = new List<Priscription>();

                // The dignosisname column holds the id of the provisional diagnosis. It is aliased
                // 'treatmentid' and parsed into txtprovisiaonaldiagnosisdetaild.
                Patientid = "select t.dignosisname as 'treatmentid',t2.combinerecord as 'Treatmentname' from tblDischargediagnosis t join tbldiagnosisprovisional t2 on(t.dignosisname=t2.id)  where t.patientid=@searchid";
                using (SqlConnection connnew = new SqlConnection(strconn))
                {
                    if (connnew.State == System.Data.ConnectionState.Closed)
                    {
                        connnew.Open();
                    }
                    SqlCommand cmdnew = new SqlCommand(Patientid, connnew);
                    cmdnew.Parameters.AddWithValue("@searchid", searchid ?? "");
                    SqlDataReader dr_New = cmdnew.ExecuteReader();
                    while (dr_New.Read())
                    {
                        Priscription objList2new = new Models.Priscription();
                        objList2new.comtxtprovisioanldiagnosis = dr_New["Treatmentname"].ToString();
                        objList2new.txtprovisiaonaldiagnosisdetaild = Convert.ToInt32(dr_New["treatmentid"].ToString());
                        listAutosutgentername1.Add(objList2new);

                    }
                    dr_New.Close();
                }

                // The assignment comes after the using block, so any exception while reading
                // leaves Fillprovisioanldiagnosisdetailsd unassigned rather than partly filled.
                p.Fillprovisioanldiagnosisdetailsd = listAutosutgentername1;
            }
            catch
            {

            }
            try
            {
                List<Priscription> listAutosutgentername2 = new List<Priscription>();
                // Procedures are ordered by dischargid ascending, so the list keeps the order in
                // which the entries were saved. Only procedure master rows with Status '0' are
                // included.
                Patientid = "select  t.id,t.combinerecord as 'Doctorfind' from zzztblSURGICALPRO t  inner join tbldischargesurgicalprocedure t2 on(t.id=t2.patientdiagnosis)where t.Status='0' and t2.Patientid=@searchid  order by t2.dischargid asc";


                using (SqlConnection connnew = new SqlConnection(strconn))
                {
                    if (connnew.State == System.Data.ConnectionState.Closed)
                    {
                        connnew.Open();
                    }
                    SqlCommand cmdnew = new SqlCommand(Patientid, connnew);
                    cmdnew.Parameters.AddWithValue("@searchid", searchid ?? "");
                    SqlDataReader dr_New = cmdnew.ExecuteReader();
                    while (dr_New.Read())
                    {
                        Priscription objList2new = new Models.Priscription();
                        objList2new.comtxtexaminationfinading = dr_New["Doctorfind"].ToString();
                        objList2new.txtexamifindinfdetaild = Convert.ToInt32(dr_New["id"].ToString());
                        listAutosutgentername2.Add(objList2new);

                    }
                    dr_New.Close();
                }

                p.Fillfindingdetailsd = listAutosutgentername2;
            }
            catch
            {

            }
            try
            {
                List<Priscription> listAutosutreplabtest = new List<Priscription>();

                try
                {
                    // The constant 'P' column is selected but not read in the loop.
                    Patientid = "select distinct t1.id as 'TestId',t1.combinerecord as 'Testname','P' as 'P'  from a11atbldischargeinvestigation t inner join a1investigation t1 on (t.investigationid=t1.id) where t.Patientid=@searchid";
                    using (SqlConnection connnew = new SqlConnection(strconn))
                    {
                        if (connnew.State == System.Data.ConnectionState.Closed)
                        {
                            connnew.Open();
                        }
                        SqlCommand cmdnew = new SqlCommand(Patientid, connnew);
                        cmdnew.Parameters.AddWithValue("@searchid", searchid ?? "");
                        SqlDataReader dr_New = cmdnew.ExecuteReader();
                        while (dr_New.Read())
                        {
                            Priscription objList2new = new Models.Priscription();
                            objList2new.comtxtINVESTIGATIONnames = dr_New["Testname"].ToString();
                            objList2new.txtinvestigationnamedetaild = Convert.ToInt32(dr_New["TestId"].ToString());
                            listAutosutreplabtest.Add(objList2new);

                        }
                        dr_New.Close();
                    }
                }
                catch
                {

                }

                p.Fillinvestigationdetailsd = listAutosutreplabtest;
            }
            catch
            {

            }

            try
            {
                List<Priscription> listAutosutgentername12new = new List<Priscription>();

                // The medicine rows are matched on t.Recptid, not on a patientid column. Every
                // join is an inner join, so a saved medicine whose dosage, way-of-use feature or
                // formula row is missing does not appear.
                Patientid = "select distinct t.medicineid,t.Disageid,t2.combinerecord as 'MedicineName',t3.Dosage as 'Nooftimes',t.field3 as 'Nooftimes1',t4.Feature_name as 'WayOfUse',t.Status3,t5.MedicineFormulatext as 'salt',t4.Status5,t.a20newrecord5 from tbldischagetmedicicaldetails1dishcarge t inner join medicinemaster t2 on(t.medicineid=t2.id) inner join  tbldosage t3 on (t.Disageid=t3.id) inner join medicinefeature_master t4 on (t.wayofuse=t4.Feature_Id) inner join medicineformula t5 on(t2.Status3=t5.id) where t.Recptid=@searchid";
                using (SqlConnection connnew = new SqlConnection(strconn))
                {
                    if (connnew.State == System.Data.ConnectionState.Closed)
                    {
                        connnew.Open();
                    }
                    SqlCommand cmdnew = new SqlCommand(Patientid, connnew);
                    cmdnew.Parameters.AddWithValue("@searchid", searchid ?? "");
                    SqlDataReader dr_New = cmdnew.ExecuteReader();
                    while (dr_New.Read())
                    {

                        Priscription objList2new = new Models.Priscription();
                        objList2new.medicinefinalname = dr_New["MedicineName"].ToString();
                        objList2new.medicinedosagefinaname = dr_New["Nooftimes"].ToString();
                        // field3 (aliased Nooftimes1) goes into the duration property, and
                        // a20newrecord5 into resioncodedurationwi1. Only the medicine and dosage
                        // ids are parsed as integers.
                        objList2new.durationwithmedince = dr_New["Nooftimes1"].ToString();
                        objList2new.wayofusewithmedince = dr_New["WayOfUse"].ToString();
                        objList2new.resioncodedurationwi1 = dr_New["a20newrecord5"].ToString();
                        objList2new.txtmedicinemasterdetaild = Convert.ToInt32(dr_New["medicineid"].ToString());
                        objList2new.txtmedicinedosagedetaild = Convert.ToInt32(dr_New["Disageid"].ToString());
                        listAutosutgentername12new.Add(objList2new);
                    }
                    dr_New.Close();
                }

                p.Fillmedicinemasterdetailsd = listAutosutgentername12new;
            }
            catch
            {

            }
            try
            {
                List<Priscription> listAutosutopdspeclayhistory1245 = new List<Priscription>();
                // Rows from the summary-of-investigation tables fill the advice properties
                // comtxtADVIECEdiagnosis and Filladviceseddetailsd.
                Patientid = "select distinct t1.id,t1.combinerecord as 'Doctorfind' from tbldischargefinaltablesummaryofinvestigatinew9 t inner join tblsummaryofinvestiagan9new t1 on (t.coursesinthehospotal=t1.id) where t.patientid=@searchid";

                using (SqlConnection connnew = new SqlConnection(strconn))
                {
                    if (connnew.State == System.Data.ConnectionState.Closed)
                    {
                        connnew.Open();
                    }
                    SqlCommand cmdnew = new SqlCommand(Patientid, connnew);
                    cmdnew.Parameters.AddWithValue("@searchid", searchid ?? "");
                    SqlDataReader dr_New = cmdnew.ExecuteReader();
                    while (dr_New.Read())
                    {
                        Priscription objList2new = new Models.Priscription();
                        objList2new.comtxtADVIECEdiagnosis = dr_New["Doctorfind"].ToString();
                        objList2new.txtadviceddetailsddetaild = Convert.ToInt32(dr_New["id"].ToString());
                        listAutosutopdspeclayhistory1245.Add(objList2new);

                    }
                    dr_New.Close();
                }

                p.Filladviceseddetailsd = listAutosutopdspeclayhistory1245;
            }
            catch
            {

            }
            try
            {
                List<Priscription> listAutosutopdspeclayhistory = new List<Priscription>();
                // Rows from the family history tables fill the past-history properties. They are
                // ordered by the linked master id, and only master rows with status 0 are kept.
                Patientid = "select t2.id,t2.combinerecord as 'Symptiomname' from tbldischargefinaltablefamilyhistory t join tblfamilyhisory t2 on(t.coursesinthehospotal=t2.id)  where t.patientid=@searchid  and t2.status=0 order by t.coursesinthehospotal asc";

                using (SqlConnection connnew = new SqlConnection(strconn))
                {
                    if (connnew.State == System.Data.ConnectionState.Closed)
                    {
                        connnew.Open();
                    }
                    SqlCommand cmdnew = new SqlCommand(Patientid, connnew);
                    cmdnew.Parameters.AddWithValue("@searchid", searchid ?? "");
                    SqlDataReader dr_New = cmdnew.ExecuteReader();
                    while (dr_New.Read())
                    {
                        Priscription objList2new = new Models.Priscription();
                        objList2new.comtxtpasthistorydiagnosis = dr_New["Symptiomname"].ToString();
                        objList2new.txtpasthistorydetailsddetaild = Convert.ToInt32(dr_New["id"].ToString());
                        listAutosutopdspeclayhistory.Add(objList2new);

                    }
                    dr_New.Close();
                }

                p.Fillpasthistorydetailsd = listAutosutopdspeclayhistory;
            }
            catch
            {

            }


            try
            {
                List<Priscription> listAutosutopdspeclayhistory1 = new List<Priscription>();
                // Rows from the additional discharge-details tables fill the
                // family/allergy-history properties. They use the same status filter and id
                // ordering as the block above.
                Patientid = "select t2.id,t2.combinerecord as 'Symptiomname' from tbldischargefinaltabledischargedetailsdnew11newtableaddother5 t join tbldischargedetailsnewtableadddother5 t2 on(t.coursesinthehospotal=t2.id)  where t.patientid=@searchid  and t2.status=0 order by t.coursesinthehospotal asc";

                using (SqlConnection connnew = new SqlConnection(strconn))
                {
                    if (connnew.State == System.Data.ConnectionState.Closed)
                    {
                        connnew.Open();
                    }
                    SqlCommand cmdnew = new SqlCommand(Patientid, connnew);
                    cmdnew.Parameters.AddWithValue("@searchid", searchid ?? "");
                    SqlDataReader dr_New = cmdnew.ExecuteReader();
                    while (dr_New.Read())
                    {
                        Priscription objList2new = new Models.Priscription();
                        objList2new.comtxtfamiltyAllergyhisotyrdiagnosis = dr_New["Symptiomname"].ToString();
                        objList2new.txtfamiltyAllergyhisotyrdetailsddetaild = Convert.ToInt32(dr_New["id"].ToString());
                        listAutosutopdspeclayhistory1.Add(objList2new);

                    }
                    dr_New.Close();
                }

                p.Fillfamilyallergeydetailsd = listAutosutopdspeclayhistory1;
            }
            catch
            {

            }
            // The model always reaches the view. Any list whose block failed is simply not set by
            // this action.
            return View(p);
        }

        /// <summary>
        /// With System.Text.Json input formatting, the object parameter holds a JsonElement. The
        /// dynamic call therefore resolves to JsonElement.TryGetProperty at run time.
        /// </summary>
        public JsonResult GetCitiesByDepartmentupdate([FromBody] object request)
        {
            string conn = _configuration.GetConnectionString("DatabaseConnection");
            JsonElement patientidElement = default;
            ((dynamic)request).TryGetProperty("Patientid", out patientidElement);
            // Only a JSON string is accepted as the id. For example, {"Patientid":"123"} gives
            // "123", while {"Patientid":123} or a missing property gives "". An empty id then
            // matches no rows.
            string Recptid = patientidElement.ValueKind == System.Text.Json.JsonValueKind.String ? patientidElement.GetString() : "";
            List<ProductModel> lResult = new List<ProductModel>();
            try
            {

                // The query returns distinct examination rows for the patient, joined to checkup
                // master rows with Status '0'. The checkup id, result, name, description and two
                // status columns are mapped onto ProductModel fields.
                string query1 = "select distinct t.checkup as 'id',t1.Name as 'Name',t.resulat,t1.Description,t1.status6,t1.Status2 from tbldischagetonexaminationdetails t inner join tblcheckup t1 on (t.checkup=t1.Id) where t.patientid=@Recptid and t1.Status='0'";
                using (SqlConnection con = new SqlConnection(conn))
                {
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    SqlCommand cmd = new SqlCommand(query1, con);
                    cmd.Parameters.AddWithValue("@Recptid", Recptid ?? "");
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        lResult.Add(new ProductModel()
                        {
                            Test_id = dr["id"].ToString(),
                            Actual_value = dr["resulat"].ToString(),
                            Feature_name = dr["Name"].ToString(),
                            firstvarlue = dr["Description"].ToString(),
                            Duration = dr["status6"].ToString(),
                            secondvalure = dr["Status2"].ToString(),
                            Recptid = Recptid.ToString(),
                        });
                    }
                    dr.Close();
                }
            }
            catch
            {

            }

            // Passing a new JsonSerializerOptions means no naming policy is applied. ProductModel
            // properties are therefore written with their declared casing, not the camelCase used
            // by default MVC JSON output. PropertyNameCaseInsensitive affects only reading, not
            // writing.
            return Json(new { data = lResult }, new System.Text.Json.JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });

        }

        public IActionResult Index()
        {

            try
            {
                // This is the same logout check as in DischargeProcessUpdate. An exception inside
                // it is swallowed by the outer catch, and the list is still built.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions cookieOptions = new CookieOptions();
                        cookieOptions.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", cookieOptions);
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
            IPDdischarge m1 = new IPDdischarge();

            try
            {
                string strconn = _configuration.GetConnectionString("DatabaseConnection");
                // Rows are selected where remark equals typeofpatientremark, Status is '5', the
                // financial year is Global.Activesession and the company/TPA row has Status '0'.
                // Several selected columns, such as Ward/Bed, dr and dt, are not read in the loop
                // below.
                string sqlQuery = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate',t3.goudno as 'uh',concat(t1.fax,' ',t1.Patientname) as 'Patientname1',t1.remark as 'Father name',t1.adharcard,t1.phno,t5.roomno as 'Ward/Bed',t3.rep_detailid as 'PatientID',t.RoomCategoryid,t1.address,t1.phno,t4.Status5 as 'dr',t1.address,t1.Sex,t5.id,t4.tpaid,t1.repid as 'un',t4.Status3,t3.opdnoipdno as 'opdnoipdno',concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt',t3.opdnoipdno as 'PatientID1',t3.abhanumber,t3.abhaaddress from tblreception t1 inner join tblreception_detail t3 on (t1.repid=t3.repid) inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) inner join tblroomename t5 on (t.roomno=t5.id)  where t3.remark=@remark  and t3.Status='5' and t3.FinancialYear=@FinancialYear and t4.Status='0' ";
                List<IPDdischarge> empList1 = new List<IPDdischarge>();
                using (SqlConnection con = new SqlConnection(strconn))
                {
                    SqlCommand cmd = new SqlCommand(sqlQuery, con);
                    cmd.Parameters.AddWithValue("@remark", typeofpatientremark ?? "");
                    cmd.Parameters.AddWithValue("@FinancialYear", Convert.ToString(Global.Activesession) ?? "");
                    // The command is built before the connection is opened, which is valid because
                    // nothing runs until ExecuteReader.
                    con.Open();
                    SqlDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        IPDdischarge m11 = new IPDdischarge();
                        // Convert.ToInt32 on a DBNull value throws InvalidCastException. Since
                        // FillRecordipddischarge is only set after the loop, one such row leaves
                        // the whole list unassigned.
                        m11.RepmasterID = Convert.ToInt32(rdr["un"]);
                        m11.PatientID = Convert.ToInt32(rdr["PatientID"]);
                        m11.UHID = rdr["uh"].ToString();
                        m11.IPDNO = rdr["opdnoipdno"].ToString();
                        m11.PatientName = rdr["Patientname1"].ToString();
                        m11.GuardianName = rdr["Father name"].ToString();
                        // ABHAno is filled from the adharcard column. The separate abhanumber
                        // column goes into ABHANumber.
                        m11.ABHAno = rdr["adharcard"].ToString();
                        m11.ContactNo = rdr["phno"].ToString();
                        m11.Address = rdr["address"].ToString();
                        m11.sex = rdr["Sex"].ToString();
                        m11.ABHANumber = rdr["abhanumber"].ToString();
                        m11.PreferredAbhaAddress = rdr["abhaaddress"].ToString();
                        empList1.Add(m11);
                    }
                    m1.FillRecordipddischarge = empList1;
                }
            }
            catch
            {

            }

            // The model is returned even when the query failed, in which case
            // FillRecordipddischarge is not set by this action.
            return View(m1);

        }
    }
}
