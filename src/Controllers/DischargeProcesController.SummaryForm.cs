/*
 * Drives the discharge screens of the patient workflow. The POST Index action lists admitted
 * patients, searching by UHID, by phone number or by neither, and returns them in an IPDdischarge
 * model. Processdetailsd stores the chosen patient id in the session under
 * "Autopatientpatientopdpriscriot" and redirects to DischargeProcess, which reads that key back,
 * so it must run first. DischargeProcess uses that id to find the patient's repid and the latest
 * OPD visit for the same repid, then loads that visit's complaints, diagnoses, findings, tests,
 * vitals, medicines, advice and history into a Priscription model. Each action first checks the
 * shared static Global.sessionstatusactiveandclose, and each query opens its own connection inside
 * a try whose empty catch drops any error.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Org.BouncyCastle.Crypto;
using System.Collections.Generic;
using System.Data.Common;
using WebApplication1.Models;

using System;

namespace WebApplication1.Controllers
{
    public partial class DischargeProcesController : Controller
    {
        /// <summary>
        /// Fills the discharge list view. It normalises the search inputs, picks one of three
        /// queries, maps each row into an IPDdischarge and attaches the list to the model that is
        /// returned. A new, empty model is returned even when the query fails.
        /// </summary>
        [HttpPost]
        public ActionResult Index(IPDdischarge model)
        {
            try
            {
                // Session guard used by every action here. An empty value or "Kim" in the shared
                // static Global.sessionstatusactiveandclose means no active login. In that case
                // the code expires the "EventChannel" cookie, marks the status "Kim", clears the
                // session and sends the user to Home/Login. The inner catch rethrows, and the
                // outer empty catch swallows that exception, so a failure inside the guard lets
                // the action carry on as normal.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Kim")
                {
                    try
                    { CookieOptions option = new CookieOptions();
                        // An expiry one day in the past makes the browser discard the cookie once
                        // it gets this response.
                        option.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", option);
                        Global.sessionstatusactiveandclose = "Kim";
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
            // UHNew stays empty unless a real UHID was sent. An empty UHNew makes the code skip
            // the UHID filter further down.
            string UHNew = "";
            try
            {

                // A UHID of "0" is treated the same as no UHID. If ComUhidno cannot be turned into
                // a string, the empty catch leaves UHNew as "".
                if (model.ComUhidno.ToString() == "0")
                {
                    UHNew = "";
                }
                else
                {
                    UHNew = model.ComUhidno.ToString();
                }
            }
            catch { }



            string phone = "";
            try
            {

                // A null phone number becomes "", so the phone branch below only runs when a
                // number was actually given.
                if (model.PhoneNumber == null)
                {
                    phone = "";
                }
                else
                {
                    phone = model.PhoneNumber.ToString();
                }
            }
            catch { }


            // Both values go through a short-string round trip, which drops seconds. They are then
            // formatted as yyyy-MM-dd and as a 12-hour hh:mm tt clock with AM/PM.
            String date = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            String Time = String.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();

            // p is created before the query so the view always gets a model. If the query throws,
            // FillRecordipddischarge keeps whatever default the model class gives it.
            IPDdischarge p = new IPDdischarge();




            try
            {

                string SqlConn = _configuration.GetConnectionString("DatabaseConnection");
                string sql1 = "";
                string creteria = "N";
                // Picks the filter in priority order: UHID first, then phone, then no patient
                // filter. If both a UHID and a phone are given, only the UHID is used. All three
                // queries return the same columns, so one mapping loop serves every branch.
                if (UHNew != "")
                {
                    // Returns rows only where t3.Status is '5', t4.Status is '0', the visit remark
                    // matches typeofpatientremark and the financial year matches
                    // Global.Activesession. The joins bring in bed details and the room name.
                    // DISTINCT removes repeats that the joins would otherwise create.
                    sql1 = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate',t3.goudno as 'uh',concat(t1.fax,' ',t1.Patientname) as 'Patientname1',t1.remark as 'Father name',t1.adharcard,t1.phno,t5.roomno as 'Ward/Bed',t3.rep_detailid as 'PatientID',t.RoomCategoryid,t1.address,t1.phno,t4.Status5 as 'dr',t1.address,t1.Sex,t5.id,t4.tpaid,t1.repid as 'un',t4.Status3,t3.opdnoipdno as 'opdnoipdno',concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt',t3.opdnoipdno as 'PatientID1',t3.abhanumber,t3.abhaaddress from tblreception t1 inner join tblreception_detail t3 on (t1.repid=t3.repid) inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) inner join tblroomename t5 on (t.roomno=t5.id)  where t3.remark=@remark and t3.goudno=@uhid  and t3.Status='5' and t3.FinancialYear=@financialyear and t4.Status='0' ";

                    creteria = "R";
                }
                else if (phone != "")
                {
                    // Same as the UHID query, but it matches t1.phno, the phone stored on the
                    // reception record, in place of goudno.
                    sql1 = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate',t3.goudno as 'uh',concat(t1.fax,' ',t1.Patientname) as 'Patientname1',t1.remark as 'Father name',t1.adharcard,t1.phno,t5.roomno as 'Ward/Bed',t3.rep_detailid as 'PatientID',t.RoomCategoryid,t1.address,t1.phno,t4.Status5 as 'dr',t1.address,t1.Sex,t5.id,t4.tpaid,t1.repid as 'un',t4.Status3,t3.opdnoipdno as 'opdnoipdno',concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt',t3.opdnoipdno as 'PatientID1',t3.abhanumber,t3.abhaaddress from tblreception t1 inner join tblreception_detail t3 on (t1.repid=t3.repid) inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) inner join tblroomename t5 on (t.roomno=t5.id)  where t3.remark=@remark  and t1.phno=@phone  and t3.Status='5' and t3.FinancialYear=@financialyear and t4.Status='0' ";

                    creteria = "R";
                }
                else
                {
                    // With no UHID and no phone, every admitted patient of this remark type in the
                    // active financial year is listed.
                    sql1 = "select distinct Format(t3.Currentdate,'dd-MM-yyyy') as 'Currentdate',t3.goudno as 'uh',concat(t1.fax,' ',t1.Patientname) as 'Patientname1',t1.remark as 'Father name',t1.adharcard,t1.phno,t5.roomno as 'Ward/Bed',t3.rep_detailid as 'PatientID',t.RoomCategoryid,t1.address,t1.phno,t4.Status5 as 'dr',t1.address,t1.Sex,t5.id,t4.tpaid,t1.repid as 'un',t4.Status3,t3.opdnoipdno as 'opdnoipdno',concat (FORMAT(t3.Currentdate,'dd-MM-yyyy'),' ',t3.Time) as 'dt',t3.opdnoipdno as 'PatientID1',t3.abhanumber,t3.abhaaddress from tblreception t1 inner join tblreception_detail t3 on (t1.repid=t3.repid) inner join tblipddetailsforbad t on (t3.rep_detailid=t.Patientid) inner join tblpatienttypeofaccordingcompnayandtpa t4 on (t3.rep_detailid=t4.receptionid) inner join tblroomename t5 on (t.roomno=t5.id)  where t3.remark=@remark  and t3.Status='5' and t3.FinancialYear=@financialyear and t4.Status='0' ";

                }

                List<IPDdischarge> getdata = new List<IPDdischarge>();
                using (SqlConnection connection = new SqlConnection(SqlConn))
                {
                    SqlCommand cmd = new SqlCommand(sql1, connection);
                    // All four parameters are added whatever branch was chosen. A parameter that
                    // the chosen SQL does not reference is sent anyway and has no effect on the
                    // result.
                    cmd.Parameters.AddWithValue("@remark", typeofpatientremark ?? "");
                    cmd.Parameters.AddWithValue("@uhid", UHNew);
                    cmd.Parameters.AddWithValue("@phone", phone);
                    // Global.Activesession is turned into a string to match FinancialYear. Every
                    // query in this file that has a financial year filter uses this same value.
                    cmd.Parameters.AddWithValue("@financialyear", Convert.ToString(Global.Activesession) ?? "");
                    connection.Open();
                    SqlDataReader sdr = cmd.ExecuteReader();
                    // Builds one IPDdischarge per row. Only the columns read below are kept; the
                    // other selected columns are not mapped.
                    while (sdr.Read())
                    {
                        var t = new IPDdischarge();
                        // Convert.ToInt32 throws on a NULL or non-numeric value. One bad row sends
                        // control to the outer catch before the list is assigned, so the view then
                        // gets no rows at all.
                        t.RepmasterID = Convert.ToInt32(sdr["un"]);
                        t.PatientID = Convert.ToInt32(sdr["PatientID"]);
                        t.UHID = sdr["uh"].ToString();
                        t.IPDNO = sdr["opdnoipdno"].ToString();
                        t.PatientName = sdr["Patientname1"].ToString();

                        t.GuardianName = sdr["Father name"].ToString();
                        // ABHAno is filled from the adharcard column. ABHANumber and
                        // PreferredAbhaAddress, just below, come from the separate abhanumber and
                        // abhaaddress columns.
                        t.ABHAno = sdr["adharcard"].ToString();
                        t.ContactNo = sdr["phno"].ToString();
                        t.Address = sdr["address"].ToString();
                        t.sex = sdr["Sex"].ToString();

                        t.ABHANumber = sdr["abhanumber"].ToString();
                        t.PreferredAbhaAddress = sdr["abhaaddress"].ToString();

                        getdata.Add(t);
                    }
                    // The list is assigned only after every row has been read. A partial list is
                    // never shown.
                    p.FillRecordipddischarge = getdata;
                }

            }
            catch { }
            return View(p);
        }



        /// <summary>
        /// Records which patient the discharge screen should open. The data1 string is saved in the
        /// session and then read back by DischargeProcess. If saving it fails, the action returns
        /// 400 BadRequest and does not redirect.
        /// </summary>
        public IActionResult Processdetailsd(string data1)
        {
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Kim")
                {
                    try
                    {
                        CookieOptions option = new CookieOptions();
                        option.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", option);
                        Global.sessionstatusactiveandclose = "Kim";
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
            { }
            try
            {

                HttpContext.Session.SetString("Autopatientpatientopdpriscriot", data1);

            }
            catch { return BadRequest(); }
            return RedirectToAction("DischargeProcess");
        }

        /// <summary>
        /// Builds the discharge form in three steps. First it fills the dropdown sources. Next it
        /// resolves which reception record to read, using serautoid. Then it runs one query per
        /// clinical section against that id. Each section has its own try, so one failing query
        /// leaves only that section unset or empty.
        /// </summary>
        public IActionResult DischargeProcess()
        {

            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Kim")
                {
                    try
                    {
                        CookieOptions option = new CookieOptions();
                        option.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", option);
                        Global.sessionstatusactiveandclose = "Kim";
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
            { }

            // The option lists are filled before any patient query. They therefore reach the view
            // even when every later query fails.
            var model = new Priscription();


            model.COMCHIEFCOMPLAINT = Chiefcomplaintfilldropdown();
            model.COMPROVISIONALDIAGNOSIS = bindUsingDataReaderdiagnosis();
            model.COMVITALDETAILSD = bindUsingDataReadervitalsd();
            model.COMPEXAMFINDINGDETAILSD = bindUsingDataReaderFinding();
            model.COMINVESTIGATIONDETAILSD = bindUsingDataReaderinvestigationdetaisld();
            model.COMADVICEDETAILSDIAGNOSIS = bindUsingDataReaderadvicesdetailsd();
            model.COMpasthistoryDETAILSDIAGNOSIS = bindUsingDataReaderPasthistorydetailsd();
            model.COMfamiltyAllergyhisotyrDETAILSDIAGNOSIS = bindUsingDataReaderFamilyAllergyhistorydetailsd();

            model.COMmedicinemasternamedetailsd = bindUsingDataReadermedicinename();
            model.COMmedicinedosagenamedetailsd = bindUsingDOSAGEmedicine();
            model.comboboxwayofusedworking = bindUsingwayofusedfinalmedicine();



            string sql1 = "";

            string SqlConn = _configuration.GetConnectionString("DatabaseConnection");
            // o is the id stored by Processdetailsd. It is null if that action was never called in
            // this session, and then "" is bound as the parameter, so no rows match.
            string o = HttpContext.Session.GetString("Autopatientpatientopdpriscriot");
            string p = o;
            string conid = "";


            try
            {

                // Finds the IPD treatment rows for reception detail o in the active financial
                // year. The join to tblreception_detail supplies repid, the key that links this
                // admission to the patient's other visits.
                sql1 = " select t.treatmentid, t.doctorid ,t1.rep_detailid,t1.repid,t1.opdnoipdno,t1.goudno from tblreceptiontreatmentdetails t inner join  tblreception_detail t1 on (t.Recptid=t1.rep_detailid) where t.Recptid = @recptid and t.type = 'IPD' and t.FinancialYear = @financialyear";

                List<Priscription> contectdetails = new List<Priscription>();
                using (SqlConnection connection = new SqlConnection(SqlConn))
                {
                    // A newly built SqlConnection starts out Closed, so this check always opens it
                    // here. The same pattern repeats in each section below.
                    if (connection.State.ToString() == "Closed")
                    {
                        connection.Open();
                    }
                    SqlCommand cmd = new SqlCommand(sql1, connection);
                    cmd.Parameters.AddWithValue("@recptid", o ?? "");
                    cmd.Parameters.AddWithValue("@financialyear", Convert.ToString(Global.Activesession) ?? "");
                    SqlDataReader sdr = cmd.ExecuteReader();
                    while (sdr.Read())
                    {
                        var contect = new Priscription();
                        // Convert.ToInt32(o) throws if o is not numeric. The catch then skips this
                        // section, so conid stays "" and the OPD lookup below finds nothing.
                        contect.Patietnautoid = Convert.ToInt32(o);
                        contect.treatmentid = Convert.ToInt32(sdr["treatmentid"].ToString());
                        p = sdr["treatmentid"].ToString();
                        // If several treatment rows come back, each one overwrites conid, so the
                        // repid of the last row read is kept.
                        conid= sdr["repid"].ToString();
                        contect.doctorid = sdr["doctorid"].ToString();
                        contectdetails.Add(contect);

                    }
                    sdr.Close();


                    // The treatment list is stored on the model for the view. This only happens
                    // when the query and every row conversion succeed.
                    model.OPDBILLINGONLYDETAILSD = contectdetails;
                }

            }

            catch { }

           


            // serautoid is the reception detail id that every clinical section below filters on.
            // It starts empty so the fallback that follows can tell whether an OPD visit was
            // found.
            string serautoid = "";

            
            try
            {

                // Takes the newest OPD visit for the same repid: remark 'OPD', Status '2', highest
                // rep_detailid. For example, if conid is "45" and that patient has OPD visits 91
                // and 98, serautoid becomes "98". The complaints, diagnoses, medicines and other
                // sections then come from visit 98.
                sql1 = " select top 1 rep_detailid,repid,opdnoipdno,goudno from tblreception_detail where repid=@repid and remark='OPD' and Status='2' and FinancialYear = @financialyear order by rep_detailid desc";
                using (SqlConnection connection = new SqlConnection(SqlConn))
                {
                    List<Priscription> contectdetails1 = new List<Priscription>();
                    if (connection.State.ToString() == "Closed")
                    {
                        connection.Open();
                    }
                    SqlCommand cmd1 = new SqlCommand(sql1, connection);
                    cmd1.Parameters.AddWithValue("@repid", conid ?? "");
                    cmd1.Parameters.AddWithValue("@financialyear", Convert.ToString(Global.Activesession) ?? "");
                    SqlDataReader sdr1 = cmd1.ExecuteReader();
                    while (sdr1.Read())
                    {
                        var contect1 = new Priscription();
                        // With TOP 1 there is at most one row, so serautoid holds that visit's
                        // rep_detailid.
                        serautoid = sdr1["rep_detailid"].ToString();

                        contect1.Patietnautoidsecond =Convert.ToInt32(sdr1["rep_detailid"].ToString());
                        contectdetails1.Add(contect1);

                    }
                    sdr1.Close();


                    model.OPDBILLINGONLYDETAILSD1 = contectdetails1;
                }

            }

            catch { }

            // Fallback when no OPD visit was found: the IPD id o is used instead. Convert.ToInt32
            // turns a null o into 0. The new list is assigned to the model before the item is
            // added, and because it is the same list object the item still shows up in the model.
            if (serautoid == "")
            {
                serautoid = o;
                List<Priscription> contectdetails1 = new List<Priscription>();
                var contect1 = new Priscription();
                contect1.Patietnautoidsecond = Convert.ToInt32(serautoid);
                model.OPDBILLINGONLYDETAILSD1 = contectdetails1;
                contectdetails1.Add(contect1);
            }

            try
            {


                List<Priscription> contectdetails = new List<Priscription>();


                // Chief complaints recorded against serautoid. Only symptom master rows with
                // Status '0' are included, and DISTINCT drops duplicates.
                sql1 = "select distinct t2.id as 'Symptomid' ,t2.combinerecord as 'SymptiomsName'  from tblreceptiondetails t join tblsymptionmaster t2 on (t.Symptomsid = t2.id) where  t2.Status = '0' and t.Recptid = @recptid";
               
                using (SqlConnection connection = new SqlConnection(SqlConn))
                {
                    if (connection.State.ToString() == "Closed")
                    {
                        connection.Open();
                    }
                    SqlCommand cmd = new SqlCommand(sql1, connection);
                    cmd.Parameters.AddWithValue("@recptid", serautoid ?? "");
                    SqlDataReader sdr = cmd.ExecuteReader();
                    while (sdr.Read())
                    {
                        var contect = new Priscription();
                        // comtxtChiefComplaint holds the display text and txtchiefcomplaintdetaild
                        // holds the symptom id. Each section below uses the same text-plus-id
                        // pairing.
                        contect.comtxtChiefComplaint = sdr["SymptiomsName"].ToString();
                        contect.txtchiefcomplaintdetaild = Convert.ToInt32(sdr["Symptomid"].ToString());


                        contectdetails.Add(contect);

                    }
                    sdr.Close();


                    model.Fillchiefcomplaintdetailsd = contectdetails;
                }

            }

            catch { }

                try
                {


                    List<Priscription> contectdetails = new List<Priscription>();


                    // Provisional diagnoses for serautoid. This query has no status filter and no
                    // DISTINCT, so every linked row is returned.
                    sql1 = "select t.provisionaldiagnosisid as 'treatmentid',t2.combinerecord as 'Treatmentname' from tblreceptionprovisiondiagnosisdetails t join tbldiagnosisprovisional t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@recptid";
                  
                    using (SqlConnection connection = new SqlConnection(SqlConn))
                    {
                        if (connection.State.ToString() == "Closed")
                        {
                            connection.Open();
                        }
                        SqlCommand cmd = new SqlCommand(sql1, connection);
                        cmd.Parameters.AddWithValue("@recptid", serautoid ?? "");
                        SqlDataReader sdr = cmd.ExecuteReader();
                        while (sdr.Read())
                        {
                            var contect = new Priscription();
                            contect.comtxtprovisioanldiagnosis = sdr["Treatmentname"].ToString();
                            contect.txtprovisiaonaldiagnosisdetaild = Convert.ToInt32(sdr["treatmentid"].ToString());


                            contectdetails.Add(contect);

                        }
                        sdr.Close();


                        model.Fillprovisioanldiagnosisdetailsd = contectdetails;
                    }

                }

                catch { }

                try
                {


                    List<Priscription> contectdetails = new List<Priscription>();

                    
                    // Examination findings are matched on Patientid, not Recptid, and are limited
                    // to detail rows with Status '0'. Ordering by t2.id ascending keeps them in
                    // the order they were recorded.
                    sql1 = "select  t.id,t.combinerecord as 'Doctorfind',t.Font from tbldoctorfind t  inner join tblopddoctorfindingdetails t2 on(t.id=t2.doctorfindid)where t2.Status='0' and t2.Patientid=@recptid  order by t2.id asc";
                using (SqlConnection connection = new SqlConnection(SqlConn))
                    {
                        if (connection.State.ToString() == "Closed")
                        {
                            connection.Open();
                        }
                        SqlCommand cmd = new SqlCommand(sql1, connection);
                        cmd.Parameters.AddWithValue("@recptid", serautoid ?? "");
                        SqlDataReader sdr = cmd.ExecuteReader();
                        while (sdr.Read())
                        {
                            var contect = new Priscription();
                            contect.comtxtexaminationfinading = sdr["Doctorfind"].ToString();
                            contect.txtexamifindinfdetaild = Convert.ToInt32(sdr["id"].ToString());

                            contectdetails.Add(contect);

                        }
                        sdr.Close();


                        model.Fillfindingdetailsd = contectdetails;
                    }

                }

                catch { }

            try
            {


                List<Priscription> contectdetails = new List<Priscription>();
                // This section has its own inner try. If the query fails, the empty list is still
                // assigned below, so Fillinvestigationdetailsd becomes an empty list. In the other
                // sections the property is simply left unassigned.
                try
                {

                    // Investigations (tests) for serautoid, with each test's id and name. The
                    // constant 'P' column is selected but not read.
                    sql1 = "select distinct t1.Test_Id as 'TestId',t1.combinerecord as 'Testname','P' as 'P'  from tblreceptiontestopddetails t inner join test_master t1 on (t.testid=t1.Test_Id) where t.Recptid=@recptid";
                    

                    using (SqlConnection connection = new SqlConnection(SqlConn))
                        {
                            if (connection.State.ToString() == "Closed")
                            {
                                connection.Open();
                            }
                            SqlCommand cmd = new SqlCommand(sql1, connection);
                            cmd.Parameters.AddWithValue("@recptid", serautoid ?? "");
                            SqlDataReader sdr = cmd.ExecuteReader();
                            while (sdr.Read())
                            {
                                var contect = new Priscription();
                                contect.comtxtINVESTIGATIONnames = sdr["Testname"].ToString();
                                contect.txtinvestigationnamedetaild = Convert.ToInt32(sdr["TestId"].ToString());

                                contectdetails.Add(contect);

                            }
                            sdr.Close();
                        }
                    }
                    catch { }




                model.Fillinvestigationdetailsd = contectdetails;

                }

                catch { }

                    try
                    {


                        List<Priscription> contectdetails = new List<Priscription>();

                        // Vitals come from the checkup details together with the result recorded
                        // for each one. Only checkup masters with Status '0' are included.
                        sql1 = "select distinct t.Checkupid,t1.Name as 'Name',t.Result from tblreceptioncheckupdetails t inner join tblcheckup t1 on (t.Checkupid=t1.Id) where t.Recptid=@recptid and t1.Status='0'";
                    using (SqlConnection connection = new SqlConnection(SqlConn))
                        {
                            if (connection.State.ToString() == "Closed")
                            {
                                connection.Open();
                            }
                            SqlCommand cmd = new SqlCommand(sql1, connection);
                            cmd.Parameters.AddWithValue("@recptid", serautoid ?? "");
                            SqlDataReader sdr = cmd.ExecuteReader();
                            while (sdr.Read())
                            {
                                var contect = new Priscription();
                                contect.comtxtvitalnames = sdr["Name"].ToString();
                                // The measured value is kept separately from the vital's name, so
                                // the view can show both.
                                contect.comtxtvitalresutlnames = sdr["Result"].ToString();
                                contect.txtvitalnamedetaild = Convert.ToInt32(sdr["Checkupid"].ToString());

                                contectdetails.Add(contect);

                            }
                            sdr.Close();


                            model.Fillvitaldetailsddetailsd = contectdetails;
                        }

                    }

                    catch { }

                try
                {


                    List<Priscription> contectdetails = new List<Priscription>();



                    // Medicines come with their dosage, duration (field3), way of use and formula.
                    // These are inner joins, so a medicine with no matching dosage, way-of-use
                    // feature or formula row is left out of the list.
                    sql1 = "select distinct t.medicineid,t.Disageid,t2.combinerecord as 'MedicineName',t3.Dosage as 'Nooftimes',t.field3 as 'Nooftimes1',t4.Feature_name as 'WayOfUse',t.Status3,t5.MedicineFormulatext as 'salt',t4.Status5,t.a20newrecord5 from tblreceptionmedicineopddetails t inner join medicinemaster t2 on(t.medicineid=t2.id) inner join  tbldosage t3 on (t.Disageid=t3.id) inner join medicinefeature_master t4 on (t.wayofuse=t4.Feature_Id) inner join medicineformula t5 on(t2.Status3=t5.id) where t.Recptid=@recptid";
                    
                    
                using (SqlConnection connection = new SqlConnection(SqlConn))
                {
                    if (connection.State.ToString() == "Closed")
                    {
                        connection.Open();
                    }
                    SqlCommand cmd = new SqlCommand(sql1, connection);
                    cmd.Parameters.AddWithValue("@recptid", serautoid ?? "");
                    SqlDataReader sdr = cmd.ExecuteReader();
                    while (sdr.Read())
                    {
                        var contect = new Priscription();
                        contect.medicinefinalname = sdr["MedicineName"].ToString();
                        contect.medicinedosagefinaname = sdr["Nooftimes"].ToString();
                        // Duration is taken from the Nooftimes1 alias, which is t.field3.
                        // Nooftimes itself is the dosage text from tbldosage.
                        contect.durationwithmedince = sdr["Nooftimes1"].ToString();
                        contect.wayofusewithmedince = sdr["WayOfUse"].ToString();
                        // resioncodedurationwi1 is filled from the a20newrecord5 column, read as
                        // text.
                        contect.resioncodedurationwi1 = sdr["a20newrecord5"].ToString();
                        contect.txtmedicinemasterdetaild = Convert.ToInt32(sdr["medicineid"].ToString());
                        // The dosage id is kept next to the medicine id, so the view knows which
                        // dosage row each medicine line uses.
                        contect.txtmedicinedosagedetaild = Convert.ToInt32(sdr["Disageid"].ToString());



                        contectdetails.Add(contect);

                    }
                    sdr.Close();


                    model.Fillmedicinemasterdetailsd = contectdetails;
                }

            }

            catch { }

                try
                {


                    List<Priscription> contectdetails = new List<Priscription>();


                    // Advice items: food finding rows for serautoid joined to
                    // medicinelimit_master. They are matched on Patientid, as the examination
                    // findings are.
                    sql1 = "select distinct t1.id,t1.combinerecord as 'Doctorfind',t1.Font from tblopddoctorfindingdetailsfood t inner join medicinelimit_master t1 on (t.doctorfindid=t1.id) where t.Patientid=@recptid";
                   
                    
                using (SqlConnection connection = new SqlConnection(SqlConn))
                    {
                        if (connection.State.ToString() == "Closed")
                        {
                            connection.Open();
                        }
                        SqlCommand cmd = new SqlCommand(sql1, connection);
                        cmd.Parameters.AddWithValue("@recptid", serautoid ?? "");
                        SqlDataReader sdr = cmd.ExecuteReader();
                        while (sdr.Read())
                        {
                            var contect = new Priscription();
                            // The advice text comes from the Doctorfind alias, which is
                            // t1.combinerecord. The Font column is selected but not used.
                            contect.comtxtADVIECEdiagnosis = sdr["Doctorfind"].ToString();
                            contect.txtadviceddetailsddetaild = Convert.ToInt32(sdr["id"].ToString());


                            contectdetails.Add(contect);

                        }
                        sdr.Close();


                        model.Filladviceseddetailsd = contectdetails;
                    }

                }

                catch { }

                try
                {


                    List<Priscription> contectdetails = new List<Priscription>();



                    // Past significant history entries with Stautus 0, in recprovisionalsid order.
                    // The link column is named provisionaldiagnosisid even though it points at
                    // tblSignificantHistory.
                    sql1 = "select t2.id,t2.combinerecord as 'Symptiomname' from tblSignificantHistoryprocessdetailsd t join tblSignificantHistory t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@recptid  and t.Stautus=0 order by t.recprovisionalsid asc";
                    
                    
                using (SqlConnection connection = new SqlConnection(SqlConn))
                    {
                        if (connection.State.ToString() == "Closed")
                        {
                            connection.Open();
                        }
                        SqlCommand cmd = new SqlCommand(sql1, connection);
                        cmd.Parameters.AddWithValue("@recptid", serautoid ?? "");
                        SqlDataReader sdr = cmd.ExecuteReader();
                        while (sdr.Read())
                        {
                            var contect = new Priscription();
                            contect.comtxtpasthistorydiagnosis = sdr["Symptiomname"].ToString();
                            contect.txtpasthistorydetailsddetaild = Convert.ToInt32(sdr["id"].ToString());


                            contectdetails.Add(contect);

                        }
                        sdr.Close();


                        model.Fillpasthistorydetailsd = contectdetails;
                    }

                }

                catch { }

                try
                {


                    List<Priscription> contectdetails = new List<Priscription>();



                // Hospitalization history entries with Stautus 0, in recprovisionalsid order. They
                // are stored in the family and allergy history fields of the model.
                sql1 = "select t2.id,t2.combinerecord as 'Symptiomname' from tblHospitalizationprocessdetailsd t join tblHospitalization t2 on(t.provisionaldiagnosisid=t2.id)  where t.Recptid=@recptid  and t.Stautus=0 order by t.recprovisionalsid asc";
                    
                    
                using (SqlConnection connection = new SqlConnection(SqlConn))
                    {
                        if (connection.State.ToString() == "Closed")
                        {
                            connection.Open();
                        }
                        SqlCommand cmd = new SqlCommand(sql1, connection);
                        cmd.Parameters.AddWithValue("@recptid", serautoid ?? "");
                        SqlDataReader sdr = cmd.ExecuteReader();
                        while (sdr.Read())
                        {
                            var contect = new Priscription();
                            contect.comtxtfamiltyAllergyhisotyrdiagnosis = sdr["Symptiomname"].ToString();
                            contect.txtfamiltyAllergyhisotyrdetailsddetaild = Convert.ToInt32(sdr["id"].ToString());


                            contectdetails.Add(contect);

                        }
                        sdr.Close();


                        // These rows fill the family and allergy history list that the view reads.
                        model.Fillfamilyallergeydetailsd = contectdetails;
                    }

                }

                catch { }


            // Any section whose query failed keeps its default value on the model. Only the
            // sections that were read successfully show patient data.
            return View(model);
        }

        
    }

}
