/*
 * Saves an inpatient discharge summary taken from the first item of a posted list, then returns
 * that list to the caller. It first reads the patient's bed and identity values. Then, for each
 * text field, it finds the text in a master table or adds it there, and replaces the patient's row
 * in the matching discharge table with one that points to the master id. When the text is empty,
 * it only removes that row. After the summary sections it writes the next appointment, marks the
 * admission with Status '6' and, when a global flag is "1", stores a base64 PDF and may add a
 * 'DischargeSummary' row. Every step shares one SqlConnection that is reopened whenever it is
 * found closed, and each step catches its own errors so that the later steps still run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using WebApplication1.Models;
using Microsoft.AspNetCore.Http;
using System.Linq;
using System.Security.Cryptography;
using System.Net.Http;
using System.Text.Json;

namespace WebApplication1.Controllers
{
    public partial class DischargewController : Controller
    {
        /// <summary>
        /// Only customers[0] is read, and any later items in the list are ignored. An empty list,
        /// or a null patientmasterid, txtdiagnosis or txtprocedure, throws before any database
        /// work, because those three reads have no try/catch around them. The method has no await,
        /// so all of its work runs synchronously and the returned task is already complete when the
        /// caller gets it. No value in the response shows whether the saves succeeded.
        /// </summary>
        public async Task<JsonResult> Insertremarkandnextappointment([FromBody] List<Dischargeprocess> customers)
        {
            // One connection serves every query in the method. It is never opened up front.
            // Instead, each step checks for ConnectionState.Closed and opens it, so a step still
            // works after an earlier step has called Close. The final Close then leaves it shut.
            string cs = _configuration.GetConnectionString("DatabaseConnection");
            SqlConnection cnn = new SqlConnection(cs);
            // The current time is turned into text and parsed back, then formatted as
            // year-month-day with four, two and two digits. That string is written as the save
            // date into the Date1 and Status7 columns of the discharge tables below.
            string currentdate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToString())).ToString();
            string bed_number = "";
            // ipdno is the admission detail id (rep_detailid). Every delete, insert and update
            // below uses it as the patient key, so every table is written against this one
            // admission.
            string ipdno = customers[0].patientmasterid.ToString();
            // The diagnosis text must not be null, because ToString here has no guard. An empty
            // string is allowed and is changed into "." before the lookup further down.
            string cafildiagonsis = customers[0].txtdiagnosis.ToString();
            // This value ends up as the next appointment stored in tblpatientdischarge, not as any
            // certificate column. It is empty when txtDate is missing or cannot be parsed.
            string ceertificatefitandunfitdate = "";
            // Both values are read once from static members of Global at the start of the call.
            // Every query that filters or stamps the financial year or the saving user uses these
            // copies.
            string activesession = Convert.ToString(Global.Activesession) ?? "";
            string usermasterid = Convert.ToString(Global.usermasterid) ?? "";

            try
            {
                // The posted date is normalized to the same year-month-day form as currentdate. A
                // null txtDate throws on ToString, and text that DateTime.Parse rejects also
                // throws. In both cases the empty catch leaves the value as "", and an empty next
                // appointment is then written.
                ceertificatefitandunfitdate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(customers[0].txtDate.ToString())).ToString();
            }
            catch
            {

            }

            // A null txtprocedure throws here and stops the whole method. An empty string is
            // allowed, and it sends the procedure section into its delete-only branch.
            string ctextsurgcalpro = customers[0].txtprocedure.ToString();
            string CTXTPRESENTINGCOMP = "";
            try
            {
                // Each optional field below uses the same guard: a null field throws on ToString,
                // the empty catch keeps "", and its section later deletes the patient's row
                // instead of saving text. For example, a null txtpresentingcomplaints gives "", so
                // only the delete on tbldischargefinaltablewithdoctorfindinP runs.
                CTXTPRESENTINGCOMP = customers[0].txtpresentingcomplaints.ToString();
            }
            catch
            {

            }
            string CTXTINVESTIGATION = "";
            try
            {
                // The investigation text goes to the a1investigation master and the
                // a11atbldischargeinvestigation per-patient table.
                CTXTINVESTIGATION = customers[0].txtinvestigation.ToString();
            }
            catch
            {

            }
            string CTXTSTATUSOFAPINCOURSEINHP = "";
            try
            {
                // The course-in-hospital text goes to statusofcourseinhospital, and its id is
                // stored in tbldischargefinaltable.
                CTXTSTATUSOFAPINCOURSEINHP = customers[0].txtcoursehospital.ToString();
            }
            catch
            {

            }

            string pindengeier = "";
            try
            {
                // The family history text, despite its variable name, goes to tblfamilyhisory and
                // tbldischargefinaltablefamilyhistory.
                pindengeier = customers[0].TXTFAMILYHISTORY.ToString();
            }
            catch
            {

            }
            string diagonosis93 = "";
            try
            {
                // The final diagnosis text is matched through a varchar(max) cast in its lookup
                // further down.
                diagonosis93 = customers[0].TXTFINALDIAGNOSIS.ToString();
            }
            catch
            {

            }
            string capitalqaetdia = "";
            try
            {

                // The investigation summary text is stored through tblsummaryofinvestiagan9new.
                capitalqaetdia = customers[0].txtsummaryofinvesti9.ToString();
            }
            catch
            {

            }
            string jkijunfijewmdf = "";
            try
            {


                // The detailed hospital course text is stored through tblcourseinthehospiral10new.
                jkijunfijewmdf = customers[0].txtcoursehositaldetails10.ToString();
            }
            catch
            {

            }
            string purposev = "";
            try
            {

                // The discharge summary text is stored through tbldischargedetailsd11new.
                purposev = customers[0].txtdischargesumary11.ToString();

            }
            catch
            {

            }
            string purposev112 = "";
            string purposev1121 = "";
            string purposev11212 = "";
            string purposev1121212 = "";
            string purposev112121 = "";
            string purposev1121213 = "";
            string datetimeddddee = "";
            try
            {

                // The condition on discharge, despite the datetime-style variable name, is free
                // text saved through a11aconditionondischargemaster. Its section runs only when
                // this value is non-empty.
                datetimeddddee = customers[0].txtconditionondischarge.ToString();

            }
            catch
            {

            }
            // weightinjj holds the SQL text and command5 holds the command. Each step reassigns
            // both before it runs, so no step depends on the SQL text left by an earlier one.
            string weightinjj = "";
            DataSet dt1ghhccc;
            SqlCommand command5;
            string pancardno = "";
            string voteridno = "";
            string XXXXXXX8 = "";
            string wrie = "";
            // Reads the patient's bed, identity fields and an auto id. The query joins the
            // admission, the bed allocation, the room and the reception master, and only matches
            // an IPD admission with Status up to '6', in the active financial year, with a bed row
            // at Status '2'. If the query finds no row or fails, bed_number and the three identity
            // values stay empty. Later inserts then store empty text for these values instead of
            // failing.
            try
            {
                dt1ghhccc = new DataSet();
                // Four tables are joined per admission, so several rows can come back. The GROUP
                // BY with max(rep_detailid) collapses rows that differ only in the detail id, but
                // only the first row returned is read.
                weightinjj = "select t.voteridcard,t.pancard,t4.[20newrecord5], t.repid as 'Masterid',t4.goudno,t3.roomno,t3.id,t4.opdnoipdno,max(t4.rep_detailid) as 'repid',concat(t.fax,' ',t.Patientname) as 'Patientname',t.remark ,t.address,t.phno,t.patinetage,t.sex,t4.Currentdate from  tblreception_detail t4 inner join tblipddetailsforbad t2 on (t2.Patientid=t4.rep_detailid) inner join tblroomename t3 on (t2.roomno=t3.id) inner join tblreception  t on(t.repid=t4.repid  ) where t4.rep_detailid=@ipdno and t4.remark='IPD' and t4.Status<='6' and t4.FinancialYear=@session and t2.Status='2' GROUP BY t.repid,t4.goudno,t3.roomno,t3.id,t4.opdnoipdno,t.Patientname,t.remark ,t.address,t.phno,t.patinetage,t.sex,t4.Currentdate,t.fax,t.voteridcard,t.pancard,t4.[20newrecord5]";


                if (cnn.State == ConnectionState.Closed)
                {
                    cnn.Open();
                }

                command5 = new SqlCommand(weightinjj, cnn);
                command5.Parameters.AddWithValue("@ipdno", ipdno);
                command5.Parameters.AddWithValue("@session", activesession);
                dt1ghhccc = new DataSet();
                SqlDataAdapter adp5ghhccc = new SqlDataAdapter(command5);
                adp5ghhccc.Fill(dt1ghhccc);
                // Fill always creates Tables[0] for a select, so only the row count decides here.
                // With more than one row, which row is first is not fixed, because the query has
                // no ORDER BY.
                if (dt1ghhccc != null && dt1ghhccc.Tables[0].Rows.Count != 0)
                {
                    pancardno = dt1ghhccc.Tables[0].Rows[0]["pancard"].ToString();
                    voteridno = dt1ghhccc.Tables[0].Rows[0]["voteridcard"].ToString();
                    // XXXXXXX8 holds the value of column 20newrecord5. The prescription-details
                    // block at the end uses it as patientautoid, and it adds a row only when this
                    // value is non-empty.
                    XXXXXXX8 = dt1ghhccc.Tables[0].Rows[0]["20newrecord5"].ToString();
                    // bed_number takes t3.id, the room table's key, not the roomno column. That id
                    // is what the discharge rows store in their bedno or field3 column.
                    bed_number = dt1ghhccc.Tables[0].Rows[0]["id"].ToString();
                }

            }
            catch
            {

            }
            // This id variable is shared by the diagnosis, procedure, symptom, investigation and
            // condition sections, and it is assigned only when a lookup returns a row. The other
            // sections each declare their own local id inside their block, which starts as "".
            string wrwutqhjvfh7 = "";
            // diagtx wraps only the diagnosis delete and insert. It stays null if BeginTransaction
            // is never reached or throws, and the ?. calls below allow for that.
            SqlTransaction diagtx = null;

            try
            {
                if (cafildiagonsis == "")
                {
                    // Unlike the other sections, an empty diagnosis is never removed. It is stored
                    // as "." so that a master row and a per-patient diagnosis row are still
                    // written. For example, a blank txtdiagnosis looks up ".", adds "." to the
                    // master table if it is missing, and links the patient to its id.
                    cafildiagonsis = ".";
                }
                // This is the find-or-insert pattern that every section repeats. It selects the
                // master id for the exact text, inserts the text when no row matches, then selects
                // again to read the new id. The lookup only accepts rows whose Status is '0'.
                weightinjj = "Select id from tbldiagnosisprovisional where dignosis=@text and Status='0'";
                if (cnn.State == ConnectionState.Closed)
                {
                    cnn.Open();
                }
                command5 = new SqlCommand(weightinjj, cnn);
                command5.Parameters.AddWithValue("@text", cafildiagonsis);
                DataSet dt1 = new DataSet();
                SqlDataAdapter adp5 = new SqlDataAdapter(command5);
                adp5.Fill(dt1);
                if (dt1 == null || dt1.Tables[0].Rows.Count == 0)
                {
                    weightinjj = "insert into tbldiagnosisprovisional (dignosis) values(@text)";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@text", cafildiagonsis);
                    command5.ExecuteNonQuery();

                    // The re-select uses the same Status='0' filter, so it finds the new row only
                    // if that row's Status reads '0' after the insert. If it finds none, the
                    // shared id keeps its previous value.
                    weightinjj = "Select id from tbldiagnosisprovisional where dignosis=@text and Status='0'";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@text", cafildiagonsis);
                    dt1 = new DataSet();
                    adp5 = new SqlDataAdapter(command5);
                    adp5.Fill(dt1);
                    if (dt1 != null && dt1.Tables[0].Rows.Count != 0)
                    {
                        wrwutqhjvfh7 = dt1.Tables[0].Rows[0]["id"].ToString();
                    }
                }
                else
                {

                    // When the text already exists more than once with Status '0', the first row
                    // returned is used.
                    wrwutqhjvfh7 = dt1.Tables[0].Rows[0]["id"].ToString();
                }
                try
                {
                    weightinjj = "delete from tblDischargediagnosis where patientid=@ipdno";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    // The transaction starts just before the delete, so the delete and the insert
                    // below commit or roll back together. If the delete throws, its catch swallows
                    // the error and the insert still runs under diagtx.
                    diagtx = cnn.BeginTransaction();
                    command5 = new SqlCommand(weightinjj, cnn, diagtx);
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    command5.ExecuteNonQuery();
                }
                catch
                {

                }
                // Column mapping: patientid gets ipdno, dignosisname gets the master id rather
                // than the text, Date1 gets the save date and field3 gets the bed id. Status1 gets
                // the financial year here, while the other per-patient tables below put the user
                // id in Status1.
                weightinjj = "insert into tblDischargediagnosis (patientid,dignosisname,Date1,field3,Status1) values(@ipdno,@id,@currentdate,@bedno,@session)";
                if (cnn.State == ConnectionState.Closed)
                {
                    cnn.Open();
                }
                command5 = new SqlCommand(weightinjj, cnn, diagtx);
                command5.Parameters.AddWithValue("@ipdno", ipdno);
                command5.Parameters.AddWithValue("@id", wrwutqhjvfh7);
                command5.Parameters.AddWithValue("@currentdate", currentdate);
                command5.Parameters.AddWithValue("@bedno", bed_number);
                command5.Parameters.AddWithValue("@session", activesession);
                command5.ExecuteNonQuery();
                // Committing here ends the transaction. The commands after this block are created
                // without it and run on their own against the same connection.
                diagtx?.Commit();
            }
            catch
            {
                try
                {
                    // A rollback also undoes the delete above, so a failed insert keeps the
                    // patient's previous diagnosis row. The nested catch hides any error from the
                    // rollback itself.
                    diagtx?.Rollback();
                }
                catch
                {

                }
            }

            // An empty procedure text only removes the patient's procedure rows, in any financial
            // year, and adds nothing.
            if (ctextsurgcalpro == "")
            {
                try
                {
                    weightinjj = "delete from tbldischargesurgicalprocedure where patientid=@ipdno";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    command5.ExecuteNonQuery();
                }
                catch
                {

                }
            }
            else
            {
                try
                {
                    // The procedure section uses no transaction. If its insert fails after the
                    // delete succeeded, the patient is left with no procedure row, and the error
                    // is swallowed by the outer catch.
                    weightinjj = "select id from zzztblSURGICALPRO where text=@text and Status='0' ";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@text", ctextsurgcalpro);
                    DataSet dt1 = new DataSet();
                    SqlDataAdapter adp5 = new SqlDataAdapter(command5);
                    adp5.Fill(dt1);
                    if (dt1 == null || dt1.Tables[0].Rows.Count == 0)
                    {
                        weightinjj = "insert into zzztblSURGICALPRO (text) values(@text)";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", ctextsurgcalpro);
                        command5.ExecuteNonQuery();

                        weightinjj = "select id from zzztblSURGICALPRO where text=@text and Status='0' ";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", ctextsurgcalpro);
                        dt1 = new DataSet();
                        adp5 = new SqlDataAdapter(command5);
                        adp5.Fill(dt1);
                        if (dt1 != null && dt1.Tables[0].Rows.Count != 0)
                        {
                            wrwutqhjvfh7 = dt1.Tables[0].Rows[0]["id"].ToString();
                        }

                    }
                    else
                    {

                        wrwutqhjvfh7 = dt1.Tables[0].Rows[0]["id"].ToString();
                    }
                    try
                    {
                        // The delete is keyed only on patientid, so it clears rows from every
                        // financial year before the single new row is written. After each save,
                        // this method has left one row for the patient in this table.
                        weightinjj = "delete from tbldischargesurgicalprocedure where patientid=@ipdno";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@ipdno", ipdno);
                        command5.ExecuteNonQuery();
                    }
                    catch
                    {

                    }
                    // Column mapping: patientdiagnosis receives the procedure master id,
                    // FinancialYear gets the session and Status1 gets the saving user's id.
                    weightinjj = "insert into tbldischargesurgicalprocedure (patientdiagnosis,patientid,FinancialYear,Status1) values(@id,@ipdno,@session,@usermasterid)";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@id", wrwutqhjvfh7);
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    command5.Parameters.AddWithValue("@session", activesession);
                    command5.Parameters.AddWithValue("@usermasterid", usermasterid);
                    command5.ExecuteNonQuery();
                }
                catch
                {

                }
            }


            // This section stores the presenting complaints, using tblsymptionmaster as the master
            // table and tbldischargefinaltablewithdoctorfindinP for the patient's row.
            if (CTXTPRESENTINGCOMP == "")
            {
                try
                {
                    weightinjj = "delete from tbldischargefinaltablewithdoctorfindinP WHERE patientid=@ipdno";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    command5.ExecuteNonQuery();
                }
                catch
                {

                }
            }
            else
            {
                try
                {
                    // This lookup also filters on Status='0', so the same rule about the re-select
                    // finding the new row applies.
                    weightinjj = "Select id from tblsymptionmaster where Symptiomname=@text and Status='0'";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@text", CTXTPRESENTINGCOMP);
                    DataSet dt1 = new DataSet();
                    SqlDataAdapter adp5 = new SqlDataAdapter(command5);
                    adp5.Fill(dt1);
                    if (dt1 == null || dt1.Tables[0].Rows.Count == 0)
                    {
                        weightinjj = "insert into tblsymptionmaster(Symptiomname) values(@text)";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", CTXTPRESENTINGCOMP);
                        command5.ExecuteNonQuery();

                        weightinjj = "Select id from tblsymptionmaster where Symptiomname=@text and Status='0'";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", CTXTPRESENTINGCOMP);
                        dt1 = new DataSet();
                        adp5 = new SqlDataAdapter(command5);
                        adp5.Fill(dt1);
                        if (dt1 != null && dt1.Tables[0].Rows.Count != 0)
                        {
                            wrwutqhjvfh7 = dt1.Tables[0].Rows[0]["id"].ToString();
                        }

                    }
                    else
                    {

                        wrwutqhjvfh7 = dt1.Tables[0].Rows[0]["id"].ToString();
                    }
                    try
                    {
                        weightinjj = "delete from tbldischargefinaltablewithdoctorfindinP WHERE patientid=@ipdno";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@ipdno", ipdno);
                        command5.ExecuteNonQuery();
                    }
                    catch
                    {

                    }
                    // The same four-column layout as the procedure table is used: master id,
                    // patient id, financial year and user id.
                    weightinjj = "insert into tbldischargefinaltablewithdoctorfindinP (patientdiagnosis,patientid,FinancialYear,Status1) values(@id,@ipdno,@session,@usermasterid)";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@id", wrwutqhjvfh7);
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    command5.Parameters.AddWithValue("@session", activesession);
                    command5.Parameters.AddWithValue("@usermasterid", usermasterid);
                    command5.ExecuteNonQuery();
                }
                catch
                {

                }
            }








            // The investigation section follows the same delete-on-empty, find-or-insert and
            // replace flow, with a1investigation as the master table.
            if (CTXTINVESTIGATION == "")
            {
                try
                {
                    weightinjj = "delete from a11atbldischargeinvestigation where patientid=@ipdno";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    command5.ExecuteNonQuery();
                }
                catch
                {

                }
            }
            else
            {
                try
                {
                    weightinjj = "Select id from a1investigation where investigation=@text and Status='0'";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@text", CTXTINVESTIGATION);
                    DataSet dt1 = new DataSet();
                    SqlDataAdapter adp5 = new SqlDataAdapter(command5);
                    adp5.Fill(dt1);
                    if (dt1 == null || dt1.Tables[0].Rows.Count == 0)
                    {
                        weightinjj = "insert into a1investigation(investigation) values(@text)";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", CTXTINVESTIGATION);
                        command5.ExecuteNonQuery();

                        weightinjj = "Select id from a1investigation where investigation=@text and Status='0'";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", CTXTINVESTIGATION);
                        dt1 = new DataSet();
                        adp5 = new SqlDataAdapter(command5);
                        adp5.Fill(dt1);
                        if (dt1 != null && dt1.Tables[0].Rows.Count != 0)
                        {
                            wrwutqhjvfh7 = dt1.Tables[0].Rows[0]["id"].ToString();
                        }

                    }
                    else
                    {

                        wrwutqhjvfh7 = dt1.Tables[0].Rows[0]["id"].ToString();
                    }
                    try
                    {
                        weightinjj = "delete from a11atbldischargeinvestigation where patientid=@ipdno";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@ipdno", ipdno);
                        command5.ExecuteNonQuery();
                    }
                    catch
                    {

                    }
                    // This table spells its columns investigationid, Patientid and Finaalyear. The
                    // Status1 column again receives the user id.
                    weightinjj = "insert into a11atbldischargeinvestigation (investigationid,Patientid,Finaalyear,Status1) values(@id,@ipdno,@session,@usermasterid)";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@id", wrwutqhjvfh7);
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    command5.Parameters.AddWithValue("@session", activesession);
                    command5.Parameters.AddWithValue("@usermasterid", usermasterid);
                    command5.ExecuteNonQuery();
                }
                catch
                {

                }
            }


            // From here on, each section uses its own local id variable, so a failed lookup
            // inserts "" rather than an id left over from another section.
            if (CTXTSTATUSOFAPINCOURSEINHP == "")
            {
                try
                {
                    weightinjj = "delete from tbldischargefinaltable where patientid=@ipdno";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    command5.ExecuteNonQuery();
                }
                catch
                {

                }
            }
            else
            {
                try
                {
                    try
                    {
                        string wrwutqhjvfh788791 = "";
                        // Unlike the earlier master tables, this lookup has no Status filter, so
                        // any row with the exact text matches, and the first one returned is used.
                        weightinjj = "select id,stattusofpatientcoursehospital from statusofcourseinhospital where stattusofpatientcoursehospital=@text";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", CTXTSTATUSOFAPINCOURSEINHP);
                        DataSet dt1 = new DataSet();
                        SqlDataAdapter adp5 = new SqlDataAdapter(command5);
                        adp5.Fill(dt1);
                        if (dt1 == null || dt1.Tables[0].Rows.Count == 0)
                        {
                            weightinjj = "insert into statusofcourseinhospital(stattusofpatientcoursehospital) values(@text)";
                            if (cnn.State == ConnectionState.Closed)
                            {
                                cnn.Open();
                            }
                            command5 = new SqlCommand(weightinjj, cnn);
                            command5.Parameters.AddWithValue("@text", CTXTSTATUSOFAPINCOURSEINHP);
                            command5.ExecuteNonQuery();

                            weightinjj = "select id,stattusofpatientcoursehospital from statusofcourseinhospital where stattusofpatientcoursehospital=@text";
                            if (cnn.State == ConnectionState.Closed)
                            {
                                cnn.Open();
                            }
                            command5 = new SqlCommand(weightinjj, cnn);
                            command5.Parameters.AddWithValue("@text", CTXTSTATUSOFAPINCOURSEINHP);
                            dt1 = new DataSet();
                            adp5 = new SqlDataAdapter(command5);
                            adp5.Fill(dt1);
                            if (dt1 != null && dt1.Tables[0].Rows.Count != 0)
                            {
                                wrwutqhjvfh788791 = dt1.Tables[0].Rows[0]["id"].ToString();
                            }

                        }
                        else
                        {

                            wrwutqhjvfh788791 = dt1.Tables[0].Rows[0]["id"].ToString();
                        }
                        try
                        {
                            weightinjj = "delete from tbldischargefinaltable where patientid=@ipdno";
                            if (cnn.State == ConnectionState.Closed)
                            {
                                cnn.Open();
                            }
                            command5 = new SqlCommand(weightinjj, cnn);
                            command5.Parameters.AddWithValue("@ipdno", ipdno);
                            command5.ExecuteNonQuery();
                        }
                        catch
                        {

                        }
                        // The six-column layout used by several tables below: bedno gets the bed
                        // id, coursesinthehospotal gets the master id, patientid gets ipdno,
                        // FinancialYear gets the session, Status7 gets the save date and Status1
                        // gets the user id.
                        weightinjj = "insert into tbldischargefinaltable(bedno,coursesinthehospotal,patientid,FinancialYear,Status7,Status1) values(@bedno,@id,@ipdno,@session,@currentdate,@usermasterid)";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@bedno", bed_number);
                        command5.Parameters.AddWithValue("@id", wrwutqhjvfh788791);
                        command5.Parameters.AddWithValue("@ipdno", ipdno);
                        command5.Parameters.AddWithValue("@session", activesession);
                        command5.Parameters.AddWithValue("@currentdate", currentdate);
                        command5.Parameters.AddWithValue("@usermasterid", usermasterid);
                        command5.ExecuteNonQuery();
                    }
                    catch
                    {

                    }
                }
                catch
                {

                }
            }








            // Family history text is kept in the master table's stattusofpatientcoursehospital
            // column, the same column name the other text masters use.
            if (pindengeier == "")
            {
                try
                {
                    weightinjj = "delete from tbldischargefinaltablefamilyhistory where patientid=@ipdno";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    command5.ExecuteNonQuery();
                }
                catch
                {

                }
            }
            else
            {
                try
                {
                    string wrwutqhjvfh788791 = "";
                    // The match is on the exact text with no Status filter. Two family-history
                    // entries that differ only in spacing get separate master rows.
                    weightinjj = "select id,stattusofpatientcoursehospital from tblfamilyhisory where stattusofpatientcoursehospital=@text";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@text", pindengeier);
                    DataSet dt1 = new DataSet();
                    SqlDataAdapter adp5 = new SqlDataAdapter(command5);
                    adp5.Fill(dt1);
                    if (dt1 == null || dt1.Tables[0].Rows.Count == 0)
                    {
                        weightinjj = "insert into tblfamilyhisory(stattusofpatientcoursehospital) values(@text)";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", pindengeier);
                        command5.ExecuteNonQuery();

                        weightinjj = "select id,stattusofpatientcoursehospital from tblfamilyhisory where stattusofpatientcoursehospital=@text";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", pindengeier);
                        dt1 = new DataSet();
                        adp5 = new SqlDataAdapter(command5);
                        adp5.Fill(dt1);
                        if (dt1 != null && dt1.Tables[0].Rows.Count != 0)
                        {
                            wrwutqhjvfh788791 = dt1.Tables[0].Rows[0]["id"].ToString();
                        }

                    }
                    else
                    {

                        wrwutqhjvfh788791 = dt1.Tables[0].Rows[0]["id"].ToString();
                    }
                    try
                    {
                        weightinjj = "delete from tbldischargefinaltablefamilyhistory where patientid=@ipdno";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@ipdno", ipdno);
                        command5.ExecuteNonQuery();
                    }
                    catch
                    {

                    }
                    // The same six-column layout as tbldischargefinaltable, so the bed id and save
                    // date are stored with the family history link as well.
                    weightinjj = "insert into tbldischargefinaltablefamilyhistory(bedno,coursesinthehospotal,patientid,FinancialYear,Status7,Status1) values(@bedno,@id,@ipdno,@session,@currentdate,@usermasterid)";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@bedno", bed_number);
                    command5.Parameters.AddWithValue("@id", wrwutqhjvfh788791);
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    command5.Parameters.AddWithValue("@session", activesession);
                    command5.Parameters.AddWithValue("@currentdate", currentdate);
                    command5.Parameters.AddWithValue("@usermasterid", usermasterid);
                    command5.ExecuteNonQuery();
                }
                catch
                {

                }
            }

            // An empty final diagnosis only removes the patient's rows in
            // tbldischargefinaltablefinaldiagnosisdetails.
            if (diagonosis93 == "")
            {
                try
                {
                    weightinjj = "delete from tbldischargefinaltablefinaldiagnosisdetails where patientid=@ipdno";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    command5.ExecuteNonQuery();
                }
                catch
                {

                }
            }
            else
            {
                try
                {
                    string wrwutqhjvfh788791 = "";
                    // The column is cast to varchar(max) before the comparison, so equality with
                    // the parameter works even if the stored column is a large-text type that =
                    // cannot compare directly.
                    weightinjj = "select id,stattusofpatientcoursehospital from tblfinaldiagnosisdetailsnew where cast (stattusofpatientcoursehospital as Varchar(max))=@text";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@text", diagonosis93);
                    DataSet dt1 = new DataSet();
                    SqlDataAdapter adp5 = new SqlDataAdapter(command5);
                    adp5.Fill(dt1);
                    if (dt1 == null || dt1.Tables[0].Rows.Count == 0)
                    {
                        weightinjj = "insert into tblfinaldiagnosisdetailsnew(stattusofpatientcoursehospital) values(@text)";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", diagonosis93);
                        command5.ExecuteNonQuery();

                        weightinjj = "select id,stattusofpatientcoursehospital from tblfinaldiagnosisdetailsnew where cast (stattusofpatientcoursehospital as Varchar(max))=@text";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", diagonosis93);
                        dt1 = new DataSet();
                        adp5 = new SqlDataAdapter(command5);
                        adp5.Fill(dt1);
                        // This read has no row-count check. If the re-select returns nothing,
                        // Rows[0] throws, the outer catch ends the section, and the patient's
                        // existing final-diagnosis row is kept.
                        wrwutqhjvfh788791 = dt1.Tables[0].Rows[0]["id"].ToString();

                    }
                    else
                    {

                        wrwutqhjvfh788791 = dt1.Tables[0].Rows[0]["id"].ToString();
                    }
                    try
                    {
                        weightinjj = "delete from tbldischargefinaltablefinaldiagnosisdetails where patientid=@ipdno";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@ipdno", ipdno);
                        command5.ExecuteNonQuery();
                    }
                    catch
                    {

                    }
                    weightinjj = "insert into tbldischargefinaltablefinaldiagnosisdetails(bedno,coursesinthehospotal,patientid,FinancialYear,Status7,Status1) values(@bedno,@id,@ipdno,@session,@currentdate,@usermasterid)";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@bedno", bed_number);
                    command5.Parameters.AddWithValue("@id", wrwutqhjvfh788791);
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    command5.Parameters.AddWithValue("@session", activesession);
                    command5.Parameters.AddWithValue("@currentdate", currentdate);
                    command5.Parameters.AddWithValue("@usermasterid", usermasterid);
                    command5.ExecuteNonQuery();
                }
                catch
                {

                }
            }

            // The investigation-summary section uses tblsummaryofinvestiagan9new as the master
            // table and tbldischargefinaltablesummaryofinvestigatinew9 for the patient's row.
            if (capitalqaetdia == "")
            {
                try
                {
                    weightinjj = "delete from tbldischargefinaltablesummaryofinvestigatinew9 where patientid=@ipdno";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    command5.ExecuteNonQuery();
                }
                catch
                {

                }
            }
            else
            {
                try
                {
                    string wrwutqhjvfh788791 = "";
                    weightinjj = "select id,stattusofpatientcoursehospital from tblsummaryofinvestiagan9new where stattusofpatientcoursehospital=@text";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@text", capitalqaetdia);
                    DataSet dt1 = new DataSet();
                    SqlDataAdapter adp5 = new SqlDataAdapter(command5);
                    adp5.Fill(dt1);
                    if (dt1 == null || dt1.Tables[0].Rows.Count == 0)
                    {
                        weightinjj = "insert into tblsummaryofinvestiagan9new(stattusofpatientcoursehospital) values(@text)";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", capitalqaetdia);
                        command5.ExecuteNonQuery();

                        weightinjj = "select id,stattusofpatientcoursehospital from tblsummaryofinvestiagan9new where stattusofpatientcoursehospital=@text";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", capitalqaetdia);
                        dt1 = new DataSet();
                        adp5 = new SqlDataAdapter(command5);
                        adp5.Fill(dt1);
                        // As in the final-diagnosis section, this read is unchecked. An empty
                        // re-select throws and skips the delete and the insert that follow.
                        wrwutqhjvfh788791 = dt1.Tables[0].Rows[0]["id"].ToString();

                    }
                    else
                    {

                        wrwutqhjvfh788791 = dt1.Tables[0].Rows[0]["id"].ToString();
                    }
                    try
                    {
                        weightinjj = "delete from tbldischargefinaltablesummaryofinvestigatinew9 where patientid=@ipdno";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@ipdno", ipdno);
                        command5.ExecuteNonQuery();
                    }
                    catch
                    {

                    }
                    weightinjj = "insert into tbldischargefinaltablesummaryofinvestigatinew9(bedno,coursesinthehospotal,patientid,FinancialYear,Status7,Status1) values(@bedno,@id,@ipdno,@session,@currentdate,@usermasterid)";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@bedno", bed_number);
                    command5.Parameters.AddWithValue("@id", wrwutqhjvfh788791);
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    command5.Parameters.AddWithValue("@session", activesession);
                    command5.Parameters.AddWithValue("@currentdate", currentdate);
                    command5.Parameters.AddWithValue("@usermasterid", usermasterid);
                    command5.ExecuteNonQuery();
                }
                catch
                {

                }
            }


            // The detailed course-in-hospital section follows the same flow, with
            // tblcourseinthehospiral10new as the master table.
            if (jkijunfijewmdf == "")
            {
                try
                {
                    weightinjj = "delete from tbldischargefinaltablecourseinthehosoptianew10 where patientid=@ipdno";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    command5.ExecuteNonQuery();
                }
                catch
                {

                }
            }
            else
            {
                try
                {
                    string wrwutqhjvfh788791 = "";
                    weightinjj = "select id,stattusofpatientcoursehospital from tblcourseinthehospiral10new where stattusofpatientcoursehospital=@text";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@text", jkijunfijewmdf);
                    DataSet dt1 = new DataSet();
                    SqlDataAdapter adp5 = new SqlDataAdapter(command5);
                    adp5.Fill(dt1);
                    if (dt1 == null || dt1.Tables[0].Rows.Count == 0)
                    {
                        weightinjj = "insert into tblcourseinthehospiral10new(stattusofpatientcoursehospital) values(@text)";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", jkijunfijewmdf);
                        command5.ExecuteNonQuery();

                        weightinjj = "select id,stattusofpatientcoursehospital from tblcourseinthehospiral10new where stattusofpatientcoursehospital=@text";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", jkijunfijewmdf);
                        dt1 = new DataSet();
                        adp5 = new SqlDataAdapter(command5);
                        adp5.Fill(dt1);
                        wrwutqhjvfh788791 = dt1.Tables[0].Rows[0]["id"].ToString();

                    }
                    else
                    {

                        wrwutqhjvfh788791 = dt1.Tables[0].Rows[0]["id"].ToString();
                    }
                    try
                    {
                        weightinjj = "delete from tbldischargefinaltablecourseinthehosoptianew10 where patientid=@ipdno";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@ipdno", ipdno);
                        command5.ExecuteNonQuery();

                    }
                    catch
                    {

                    }
                    // The six-column layout is used again, so the bed id from the first query and
                    // the save date are stored next to the master id.
                    weightinjj = "insert into tbldischargefinaltablecourseinthehosoptianew10(bedno,coursesinthehospotal,patientid,FinancialYear,Status7,Status1) values(@bedno,@id,@ipdno,@session,@currentdate,@usermasterid)";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@bedno", bed_number);
                    command5.Parameters.AddWithValue("@id", wrwutqhjvfh788791);
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    command5.Parameters.AddWithValue("@session", activesession);
                    command5.Parameters.AddWithValue("@currentdate", currentdate);
                    command5.Parameters.AddWithValue("@usermasterid", usermasterid);
                    command5.ExecuteNonQuery();
                }
                catch
                {

                }
            }



            // The discharge summary section stores the text through tbldischargedetailsd11new and
            // the patient's row in tbldischargefinaltabledischargedetailsdnew11.
            if (purposev == "")
            {
                try
                {
                    weightinjj = "delete from tbldischargefinaltabledischargedetailsdnew11 where patientid=@ipdno";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    command5.ExecuteNonQuery();
                }
                catch
                {

                }
            }
            else
            {
                try
                {
                    string wrwutqhjvfh788791 = "";
                    // The lookup matches the full summary text exactly. Any change to the text
                    // produces a new master row, and the old master row is left in place.
                    weightinjj = "select id,stattusofpatientcoursehospital from tbldischargedetailsd11new where stattusofpatientcoursehospital=@text";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@text", purposev);
                    DataSet dt1 = new DataSet();
                    SqlDataAdapter adp5 = new SqlDataAdapter(command5);
                    adp5.Fill(dt1);
                    if (dt1 == null || dt1.Tables[0].Rows.Count == 0)
                    {
                        weightinjj = "insert into tbldischargedetailsd11new(stattusofpatientcoursehospital) values(@text)";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", purposev);
                        command5.ExecuteNonQuery();

                        weightinjj = "select id,stattusofpatientcoursehospital from tbldischargedetailsd11new where stattusofpatientcoursehospital=@text";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", purposev);
                        dt1 = new DataSet();
                        adp5 = new SqlDataAdapter(command5);
                        adp5.Fill(dt1);
                        wrwutqhjvfh788791 = dt1.Tables[0].Rows[0]["id"].ToString();

                    }
                    else
                    {

                        wrwutqhjvfh788791 = dt1.Tables[0].Rows[0]["id"].ToString();
                    }
                    try
                    {
                        weightinjj = "delete from tbldischargefinaltabledischargedetailsdnew11 where patientid=@ipdno";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@ipdno", ipdno);
                        command5.ExecuteNonQuery();
                    }
                    catch
                    {

                    }
                    weightinjj = "insert into tbldischargefinaltabledischargedetailsdnew11(bedno,coursesinthehospotal,patientid,FinancialYear,Status7,Status1) values(@bedno,@id,@ipdno,@session,@currentdate,@usermasterid)";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@bedno", bed_number);
                    command5.Parameters.AddWithValue("@id", wrwutqhjvfh788791);
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    command5.Parameters.AddWithValue("@session", activesession);
                    command5.Parameters.AddWithValue("@currentdate", currentdate);
                    command5.Parameters.AddWithValue("@usermasterid", usermasterid);
                    command5.ExecuteNonQuery();
                }
                catch
                {

                }
            }

            // When this value is empty, only the delete runs, and it clears the patient's row in
            // the newtableadd table.
            if (purposev112 == "")
            {
                try
                {
                    weightinjj = "delete from tbldischargefinaltabledischargedetailsdnew11newtableadd where patientid=@ipdno";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    command5.ExecuteNonQuery();
                }
                catch
                {

                }
            }
            else
            {
                try
                {
                    string wrwutqhjvfh788791 = "";
                    // This lookup uses the same pattern with tbldischargedetailsnewtableaddd as
                    // the master table and no Status filter.
                    weightinjj = "select id,stattusofpatientcoursehospital from tbldischargedetailsnewtableaddd where stattusofpatientcoursehospital=@text";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@text", purposev112);
                    DataSet dt1 = new DataSet();
                    SqlDataAdapter adp5 = new SqlDataAdapter(command5);
                    adp5.Fill(dt1);
                    if (dt1 == null || dt1.Tables[0].Rows.Count == 0)
                    {
                        weightinjj = "insert into tbldischargedetailsnewtableaddd(stattusofpatientcoursehospital) values(@text)";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", purposev112);
                        command5.ExecuteNonQuery();

                        weightinjj = "select id,stattusofpatientcoursehospital from tbldischargedetailsnewtableaddd where stattusofpatientcoursehospital=@text";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", purposev112);
                        dt1 = new DataSet();
                        adp5 = new SqlDataAdapter(command5);
                        adp5.Fill(dt1);
                        wrwutqhjvfh788791 = dt1.Tables[0].Rows[0]["id"].ToString();

                    }
                    else
                    {

                        wrwutqhjvfh788791 = dt1.Tables[0].Rows[0]["id"].ToString();
                    }
                    try
                    {
                        weightinjj = "delete from tbldischargefinaltabledischargedetailsdnew11newtableadd where patientid=@ipdno";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@ipdno", ipdno);
                        command5.ExecuteNonQuery();
                    }
                    catch
                    {

                    }
                    weightinjj = "insert into tbldischargefinaltabledischargedetailsdnew11newtableadd(bedno,coursesinthehospotal,patientid,FinancialYear,Status7,Status1) values(@bedno,@id,@ipdno,@session,@currentdate,@usermasterid)";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@bedno", bed_number);
                    command5.Parameters.AddWithValue("@id", wrwutqhjvfh788791);
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    command5.Parameters.AddWithValue("@session", activesession);
                    command5.Parameters.AddWithValue("@currentdate", currentdate);
                    command5.Parameters.AddWithValue("@usermasterid", usermasterid);
                    command5.ExecuteNonQuery();
                }
                catch
                {

                }
            }
            // The same delete-on-empty behaviour applies to the other1 table.
            if (purposev11212 == "")
            {
                try
                {
                    weightinjj = "delete from tbldischargefinaltabledischargedetailsdnew11newtableaddother1 where patientid=@ipdno";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    command5.ExecuteNonQuery();
                }
                catch
                {

                }
            }
            else
            {
                try
                {
                    string wrwutqhjvfh788791 = "";
                    // The other1 master table is searched by exact text, and the first matching
                    // row's id is used.
                    weightinjj = "select id,stattusofpatientcoursehospital from tbldischargedetailsnewtableadddother1 where stattusofpatientcoursehospital=@text";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@text", purposev11212);
                    DataSet dt1 = new DataSet();
                    SqlDataAdapter adp5 = new SqlDataAdapter(command5);
                    adp5.Fill(dt1);
                    if (dt1 == null || dt1.Tables[0].Rows.Count == 0)
                    {
                        weightinjj = "insert into tbldischargedetailsnewtableadddother1(stattusofpatientcoursehospital) values(@text)";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", purposev11212);
                        command5.ExecuteNonQuery();

                        weightinjj = "select id,stattusofpatientcoursehospital from tbldischargedetailsnewtableadddother1 where stattusofpatientcoursehospital=@text";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", purposev11212);
                        dt1 = new DataSet();
                        adp5 = new SqlDataAdapter(command5);
                        adp5.Fill(dt1);
                        wrwutqhjvfh788791 = dt1.Tables[0].Rows[0]["id"].ToString();

                    }
                    else
                    {

                        wrwutqhjvfh788791 = dt1.Tables[0].Rows[0]["id"].ToString();
                    }
                    try
                    {
                        weightinjj = "delete from tbldischargefinaltabledischargedetailsdnew11newtableaddother1 where patientid=@ipdno";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@ipdno", ipdno);
                        command5.ExecuteNonQuery();
                    }
                    catch
                    {

                    }
                    weightinjj = "insert into tbldischargefinaltabledischargedetailsdnew11newtableaddother1(bedno,coursesinthehospotal,patientid,FinancialYear,Status7,Status1) values(@bedno,@id,@ipdno,@session,@currentdate,@usermasterid)";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@bedno", bed_number);
                    command5.Parameters.AddWithValue("@id", wrwutqhjvfh788791);
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    command5.Parameters.AddWithValue("@session", activesession);
                    command5.Parameters.AddWithValue("@currentdate", currentdate);
                    command5.Parameters.AddWithValue("@usermasterid", usermasterid);
                    command5.ExecuteNonQuery();
                }
                catch
                {

                }
            }
            // The sections from other2 to other5 have no else branch. An empty value leaves the
            // patient's existing row in those tables untouched, instead of deleting it as the
            // sections above do.
            if (purposev1121 != "")
            {
                try
                {
                    string wrwutqhjvfh788791 = "";
                    weightinjj = "select id,stattusofpatientcoursehospital from tbldischargedetailsnewtableadddother2 where stattusofpatientcoursehospital=@text";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@text", purposev1121);
                    DataSet dt1 = new DataSet();
                    SqlDataAdapter adp5 = new SqlDataAdapter(command5);
                    adp5.Fill(dt1);
                    if (dt1 == null || dt1.Tables[0].Rows.Count == 0)
                    {
                        weightinjj = "insert into tbldischargedetailsnewtableadddother2(stattusofpatientcoursehospital) values(@text)";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", purposev1121);
                        command5.ExecuteNonQuery();

                        weightinjj = "select id,stattusofpatientcoursehospital from tbldischargedetailsnewtableadddother2 where stattusofpatientcoursehospital=@text";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", purposev1121);
                        dt1 = new DataSet();
                        adp5 = new SqlDataAdapter(command5);
                        adp5.Fill(dt1);
                        wrwutqhjvfh788791 = dt1.Tables[0].Rows[0]["id"].ToString();

                    }
                    else
                    {

                        wrwutqhjvfh788791 = dt1.Tables[0].Rows[0]["id"].ToString();
                    }
                    try
                    {
                        weightinjj = "delete from tbldischargefinaltabledischargedetailsdnew11newtableaddother2 where patientid=@ipdno";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@ipdno", ipdno);
                        command5.ExecuteNonQuery();
                    }
                    catch
                    {

                    }
                    // When this section runs, it writes the six-column layout into the other2
                    // per-patient table after deleting the patient's earlier row there.
                    weightinjj = "insert into tbldischargefinaltabledischargedetailsdnew11newtableaddother2(bedno,coursesinthehospotal,patientid,FinancialYear,Status7,Status1) values(@bedno,@id,@ipdno,@session,@currentdate,@usermasterid)";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@bedno", bed_number);
                    command5.Parameters.AddWithValue("@id", wrwutqhjvfh788791);
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    command5.Parameters.AddWithValue("@session", activesession);
                    command5.Parameters.AddWithValue("@currentdate", currentdate);
                    command5.Parameters.AddWithValue("@usermasterid", usermasterid);
                    command5.ExecuteNonQuery();
                }
                catch
                {

                }
            }
            // The other3 table follows the same rule: it is only written when the value is
            // non-empty, and never cleared.
            if (purposev1121212 != "")
            {
                try
                {
                    string wrwutqhjvfh788791 = "";
                    weightinjj = "select id,stattusofpatientcoursehospital from tbldischargedetailsnewtableadddother3 where stattusofpatientcoursehospital=@text";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@text", purposev1121212);
                    DataSet dt1 = new DataSet();
                    SqlDataAdapter adp5 = new SqlDataAdapter(command5);
                    adp5.Fill(dt1);
                    if (dt1 == null || dt1.Tables[0].Rows.Count == 0)
                    {
                        weightinjj = "insert into tbldischargedetailsnewtableadddother3(stattusofpatientcoursehospital) values(@text)";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", purposev1121212);
                        command5.ExecuteNonQuery();

                        weightinjj = "select id,stattusofpatientcoursehospital from tbldischargedetailsnewtableadddother3 where stattusofpatientcoursehospital=@text";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", purposev1121212);
                        dt1 = new DataSet();
                        adp5 = new SqlDataAdapter(command5);
                        adp5.Fill(dt1);
                        wrwutqhjvfh788791 = dt1.Tables[0].Rows[0]["id"].ToString();

                    }
                    else
                    {

                        wrwutqhjvfh788791 = dt1.Tables[0].Rows[0]["id"].ToString();
                    }
                    try
                    {
                        weightinjj = "delete from tbldischargefinaltabledischargedetailsdnew11newtableaddother3 where patientid=@ipdno";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@ipdno", ipdno);
                        command5.ExecuteNonQuery();
                    }
                    catch
                    {

                    }
                    weightinjj = "insert into tbldischargefinaltabledischargedetailsdnew11newtableaddother3(bedno,coursesinthehospotal,patientid,FinancialYear,Status7,Status1) values(@bedno,@id,@ipdno,@session,@currentdate,@usermasterid)";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@bedno", bed_number);
                    command5.Parameters.AddWithValue("@id", wrwutqhjvfh788791);
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    command5.Parameters.AddWithValue("@session", activesession);
                    command5.Parameters.AddWithValue("@currentdate", currentdate);
                    command5.Parameters.AddWithValue("@usermasterid", usermasterid);
                    command5.ExecuteNonQuery();
                }
                catch
                {

                }
            }
            // The other4 table follows the same rule: it is only written when the value is
            // non-empty, and never cleared.
            if (purposev112121 != "")
            {
                try
                {
                    string wrwutqhjvfh788791 = "";
                    weightinjj = "select id,stattusofpatientcoursehospital from tbldischargedetailsnewtableadddother4 where stattusofpatientcoursehospital=@text";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@text", purposev112121);
                    DataSet dt1 = new DataSet();
                    SqlDataAdapter adp5 = new SqlDataAdapter(command5);
                    adp5.Fill(dt1);
                    if (dt1 == null || dt1.Tables[0].Rows.Count == 0)
                    {
                        weightinjj = "insert into tbldischargedetailsnewtableadddother4(stattusofpatientcoursehospital) values(@text)";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", purposev112121);
                        command5.ExecuteNonQuery();

                        weightinjj = "select id,stattusofpatientcoursehospital from tbldischargedetailsnewtableadddother4 where stattusofpatientcoursehospital=@text";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", purposev112121);
                        dt1 = new DataSet();
                        adp5 = new SqlDataAdapter(command5);
                        adp5.Fill(dt1);
                        wrwutqhjvfh788791 = dt1.Tables[0].Rows[0]["id"].ToString();

                    }
                    else
                    {

                        wrwutqhjvfh788791 = dt1.Tables[0].Rows[0]["id"].ToString();
                    }
                    try
                    {
                        weightinjj = "delete from tbldischargefinaltabledischargedetailsdnew11newtableaddother4 where patientid=@ipdno";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@ipdno", ipdno);
                        command5.ExecuteNonQuery();
                    }
                    catch
                    {

                    }
                    weightinjj = "insert into tbldischargefinaltabledischargedetailsdnew11newtableaddother4(bedno,coursesinthehospotal,patientid,FinancialYear,Status7,Status1) values(@bedno,@id,@ipdno,@session,@currentdate,@usermasterid)";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@bedno", bed_number);
                    command5.Parameters.AddWithValue("@id", wrwutqhjvfh788791);
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    command5.Parameters.AddWithValue("@session", activesession);
                    command5.Parameters.AddWithValue("@currentdate", currentdate);
                    command5.Parameters.AddWithValue("@usermasterid", usermasterid);
                    command5.ExecuteNonQuery();
                }
                catch
                {

                }
            }
            // The other5 table follows the same rule: it is only written when the value is
            // non-empty, and never cleared.
            if (purposev1121213 != "")
            {
                try
                {
                    string wrwutqhjvfh788791 = "";
                    weightinjj = "select id,stattusofpatientcoursehospital from tbldischargedetailsnewtableadddother5 where stattusofpatientcoursehospital=@text";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@text", purposev1121213);
                    DataSet dt1 = new DataSet();
                    SqlDataAdapter adp5 = new SqlDataAdapter(command5);
                    adp5.Fill(dt1);
                    if (dt1 == null || dt1.Tables[0].Rows.Count == 0)
                    {
                        weightinjj = "insert into tbldischargedetailsnewtableadddother5(stattusofpatientcoursehospital) values(@text)";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", purposev1121213);
                        command5.ExecuteNonQuery();

                        weightinjj = "select id,stattusofpatientcoursehospital from tbldischargedetailsnewtableadddother5 where stattusofpatientcoursehospital=@text";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", purposev1121213);
                        dt1 = new DataSet();
                        adp5 = new SqlDataAdapter(command5);
                        adp5.Fill(dt1);
                        wrwutqhjvfh788791 = dt1.Tables[0].Rows[0]["id"].ToString();

                    }
                    else
                    {

                        wrwutqhjvfh788791 = dt1.Tables[0].Rows[0]["id"].ToString();
                    }
                    try
                    {
                        weightinjj = "delete from tbldischargefinaltabledischargedetailsdnew11newtableaddother5 where patientid=@ipdno";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@ipdno", ipdno);
                        command5.ExecuteNonQuery();
                    }
                    catch
                    {

                    }
                    weightinjj = "insert into tbldischargefinaltabledischargedetailsdnew11newtableaddother5(bedno,coursesinthehospotal,patientid,FinancialYear,Status7,Status1) values(@bedno,@id,@ipdno,@session,@currentdate,@usermasterid)";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@bedno", bed_number);
                    command5.Parameters.AddWithValue("@id", wrwutqhjvfh788791);
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    command5.Parameters.AddWithValue("@session", activesession);
                    command5.Parameters.AddWithValue("@currentdate", currentdate);
                    command5.Parameters.AddWithValue("@usermasterid", usermasterid);
                    command5.ExecuteNonQuery();
                }
                catch
                {

                }
            }
            // The condition on discharge is saved only when it is non-empty. An empty value keeps
            // the patient's previous condition row. This section uses the shared id variable
            // again.
            if (datetimeddddee != "")
            {
                try
                {
                    // The varchar(max) cast is combined with the Status='0' filter, so the
                    // re-select after an insert finds the new row only when its Status reads '0'.
                    weightinjj = "Select id from a11aconditionondischargemaster where  cast (conditiondischargemasted as Varchar(max))=@text and Status='0'";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@text", datetimeddddee);
                    DataSet dt1 = new DataSet();
                    SqlDataAdapter adp5 = new SqlDataAdapter(command5);
                    adp5.Fill(dt1);
                    if (dt1 == null || dt1.Tables[0].Rows.Count == 0)
                    {
                        weightinjj = "insert into a11aconditionondischargemaster(conditiondischargemasted) values(@text)";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", datetimeddddee);
                        command5.ExecuteNonQuery();

                        weightinjj = "Select id from a11aconditionondischargemaster where cast (conditiondischargemasted as Varchar(max))=@text and Status='0'";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@text", datetimeddddee);
                        dt1 = new DataSet();
                        adp5 = new SqlDataAdapter(command5);
                        adp5.Fill(dt1);
                        if (dt1 != null && dt1.Tables[0].Rows.Count != 0)
                        {
                            wrwutqhjvfh7 = dt1.Tables[0].Rows[0]["id"].ToString();
                        }

                    }
                    else
                    {
                        wrwutqhjvfh7 = dt1.Tables[0].Rows[0]["id"].ToString();
                    }
                    try
                    {
                        weightinjj = "delete from a11atbldischargeconditionondischarge where Patientid=@ipdno";
                        if (cnn.State == ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        command5 = new SqlCommand(weightinjj, cnn);
                        command5.Parameters.AddWithValue("@ipdno", ipdno);
                        command5.ExecuteNonQuery();
                    }
                    catch
                    {

                    }
                    // Column mapping: conditionondischargeid gets the master id, Finaalyear gets
                    // the session and Status1 gets the user id.
                    weightinjj = "insert into a11atbldischargeconditionondischarge  (conditionondischargeid,Patientid,Finaalyear,Status1) values(@id,@ipdno,@session,@usermasterid)";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@id", wrwutqhjvfh7);
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    command5.Parameters.AddWithValue("@session", activesession);
                    command5.Parameters.AddWithValue("@usermasterid", usermasterid);
                    command5.ExecuteNonQuery();
                }
                catch
                {

                }
            }


            // wrie is simply the parsed posted date, or "" when parsing failed. That value is what
            // gets written as nextappointment.
            wrie = ceertificatefitandunfitdate;
            try
            {

                // The update changes only existing discharge rows for this admission in the active
                // financial year with statusf4 'IPD'. When none match, nothing is written and no
                // row is created.
                weightinjj = "update tblpatientdischarge set status1=@usermasterid,nextappointment=@nextappointment where Financialyear=@session and patienthid=@ipdno  and statusf4='IPD'";
                if (cnn.State == ConnectionState.Closed)
                {
                    cnn.Open();
                }
                command5 = new SqlCommand(weightinjj, cnn);
                command5.Parameters.AddWithValue("@usermasterid", usermasterid);
                command5.Parameters.AddWithValue("@nextappointment", wrie.ToString());
                command5.Parameters.AddWithValue("@session", activesession);
                command5.Parameters.AddWithValue("@ipdno", ipdno);
                command5.ExecuteNonQuery();
            }
            catch
            {

            }



            try
            {


                // Status '6' marks the admission as discharged. This update matches on the id
                // only, without the financial year filter used in the first query. The first
                // query accepts Status up to '6', so a repeat save still finds the patient's bed
                // number and identity values.
                string test1 = "Update tblreception_detail set Status='6' where rep_detailid=@ipdno ";
                command5 = new SqlCommand(test1, cnn);
                command5.Parameters.AddWithValue("@ipdno", ipdno);
                if (cnn.State == ConnectionState.Closed)
                {
                    cnn.Open();
                }
                command5.ExecuteNonQuery();
                // Closing here does not stop the later steps, because each of them finds the
                // connection closed and opens it again.
                cnn.Close();
            }
            catch
            {

            }

            // The PDF and prescription-details steps run only when this static flag equals the
            // string "1". Any other value, including null, skips both steps.
            if (Global.thischangestatusforadbmsendornot == "1")
            {
                try
                {
                    // DischargeController builds the save-time PDF; its base64 is stored next.
                    // If the call throws, the value stored is whatever the field already held.
                    pdfbyteforsavetimepdf = Convert.ToBase64String(((FileContentResult)new DischargeController(_webHostEnvironment, _configuration).IPDPriscriptionreportnewreportsavetime(ipdno)).FileContents);
                }
                catch
                {

                }
                try
                {
                    // Unlike the Status '6' update, this update also filters on the financial
                    // year, so the PDF is stored only on a detail row from the active session.
                    string test11 = "Update tblreception_detail set pdfbyte=@pdfbyte where rep_detailid=@ipdno and FinancialYear=@session";
                    command5 = new SqlCommand(test11, cnn);
                    // Convert.ToString returns a null string unchanged, and ?? turns it into "".
                    // So if the PDF field was never set, an empty string is stored rather than a
                    // database null.
                    command5.Parameters.AddWithValue("@pdfbyte", Convert.ToString(pdfbyteforsavetimepdf) ?? "");
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    command5.Parameters.AddWithValue("@session", activesession);
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5.ExecuteNonQuery();
                    cnn.Close();
                }
                catch
                {

                }


                try
                {
                    DataSet dpplu11;
                    // This checks whether a 'DischargeSummary' row already exists for this
                    // patientautoid and admission, so repeat saves do not add a second row.
                    weightinjj = "select abhanumber from [19abdmpriscriptiondetailsdfi] where patientautoid=@patientautoid and patientmasterid=@ipdno and prescriptiontype='DischargeSummary'";
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    command5 = new SqlCommand(weightinjj, cnn);
                    command5.Parameters.AddWithValue("@patientautoid", XXXXXXX8);
                    command5.Parameters.AddWithValue("@ipdno", ipdno);
                    dpplu11 = new DataSet();
                    SqlDataAdapter adaw = new SqlDataAdapter(command5);
                    adaw.Fill(dpplu11);
                    // A row is added only when none exists and patientautoid is non-empty. When
                    // the first query found no admission row, XXXXXXX8 is "" and nothing is
                    // inserted.
                    if ((dpplu11 == null || dpplu11.Tables[0].Rows.Count == 0) && XXXXXXX8 != "")
                    {
                        try
                        {
                            // Column mapping: addressnew gets the reception voteridcard value,
                            // abhanumber gets the pancard value, patientautoid gets the
                            // 20newrecord5 value and statustype is fixed at '1'.
                            string add = "insert into [19abdmpriscriptiondetailsdfi] (prescriptiontype,addressnew,abhanumber,patientautoid,patientmasterid,statustype) values('DischargeSummary',@address,@abhanumber,@patientautoid,@ipdno,'1')";
                            command5 = new SqlCommand(add, cnn);
                            command5.Parameters.AddWithValue("@address", voteridno);
                            command5.Parameters.AddWithValue("@abhanumber", pancardno);
                            command5.Parameters.AddWithValue("@patientautoid", XXXXXXX8);
                            command5.Parameters.AddWithValue("@ipdno", ipdno);
                            if (cnn.State == ConnectionState.Closed)
                            {
                                cnn.Open();
                            }
                            command5.ExecuteNonQuery();
                            cnn.Close();
                        }
                        catch
                        {

                        }
                    }
                }
                catch
                {

                }
            }



            // This final Close runs whether or not the earlier steps succeeded. Calling Close on a
            // SqlConnection that is already closed does not throw.
            cnn.Close();
            // The posted list is returned unchanged, so the caller gets the same data back whether
            // each save step succeeded or was swallowed by its catch.
            return Json(customers);




        }


    }
}
