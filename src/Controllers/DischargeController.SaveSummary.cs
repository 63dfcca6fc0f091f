/*
 * Saves an inpatient discharge summary posted as a JSON list, reading only the first element. It
 * first looks up the patient's current admission to get a bed id and a few identity columns. It
 * then handles the summary sections one by one in a fixed order. In most sections an empty text
 * clears the patient's rows in that section's table, while a non-empty text is matched to, or
 * added to, a master table of texts, and its id replaces the patient's row. After the sections it
 * updates the next appointment and the reception status, may store report bytes, and may add a
 * DischargeSummary row to [19abdmpriscriptiondetailsdfi], using one shared connection that each
 * step reopens when it finds it closed. The active session and user id come from static Global
 * members, and most failed steps turn the reply status to 500 without stopping the later steps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using WebApplication1.Models;


namespace WebApplication1.Controllers
{
    public partial class DischargeController : Controller
    {
        /// <summary>
        /// Handles the discharge summary save. The method is marked async but awaits nothing, so
        /// all database calls run synchronously on the request thread and the returned task is
        /// already complete when the caller gets it. Only customers[0] is read: an empty list makes
        /// the first indexed read throw before any database work, and any further elements are
        /// ignored. Once the database work starts, failures are caught step by step, so the method
        /// returns normally and signals a problem only through Response.StatusCode.
        /// </summary>
        public async Task<JsonResult> Insertremarkandnextappointment([FromBody] List<WebApplication1.Models.Dischargeprocess> customers)
        {


            string connetionString;
            // The connection string named DatabaseConnection comes from configuration. The using
            // declaration disposes the connection when the method exits by any path, including an
            // exception thrown by the unguarded reads of the request below.
            connetionString = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection cnn = new SqlConnection(connetionString);

            string deleteid = "N";





            // Today's date as yyyy-MM-dd text. DateTime.Now is turned into a culture-formatted
            // string and parsed back before formatting, so only the day part reaches the result.
            // This text becomes Date1 on the diagnosis row and Status7 on the rows of the later
            // text sections.
            string date = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToString())).ToString();
            string str = "";
            string str1 = "";




            // The patient key for all per-patient queries below. It is matched against the
            // rep_detailid, patientid, Patientid, patienthid and patientmasterid columns and is
            // always sent as a string parameter. This read and the diagnosis and procedure reads
            // sit outside any try, so a null value in one of them makes ToString throw and ends
            // the request before the database is touched.
            string patinetid = customers[0].patientmasterid.ToString();



            // The provisional diagnosis text. An empty value is not treated as "clear" the way the
            // other sections treat it; the diagnosis section replaces it with a dot further down.
            string txtdiagnosis = customers[0].txtdiagnosis.ToString();

            string txtDate = "";
            try
            {

                // The next appointment date, normalised to yyyy-MM-dd using the current culture's
                // parsing rules. If the value is null or does not parse, the empty catch leaves
                // txtDate empty, and that empty string is later written to nextappointment.
                txtDate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(customers[0].txtDate.ToString())).ToString();


            }
            catch
            {

            }

            // Unlike the texts below, the procedure text is read without a try. An empty string
            // here selects the branch that clears the patient's procedure rows.
            string txtprocedure = customers[0].txtprocedure.ToString();
            string txtpresentingcomplaints = "";
            try
            {
                // Each optional text is read in its own try. A null property therefore leaves the
                // local as the empty string, and the section code below treats the empty string as
                // "remove this section for the patient".
                txtpresentingcomplaints = customers[0].txtpresentingcomplaints.ToString();
            }
            catch
            {

            }
            string txtinvestigation = "";
            try
            {
                // The investigation text selects the a1investigation master further down. It is
                // separate from the investigation summary read into txtinvestigati.
                txtinvestigation = customers[0].txtinvestigation.ToString();
            }
            catch
            {

            }
            string txtcoursehospital = "";
            try
            {
                // The hospital course text drives the statusofcourseinhospital section. It is
                // separate from txtcoursehositaldetails, which drives the
                // tblcourseinthehospiral10new section.
                txtcoursehospital = customers[0].txtcoursehospital.ToString();
            }
            catch
            {

            }
            string txtfamilyhistory = "";
            try
            {
                // The model exposes the family history and final diagnosis as upper-case members.
                // As with the other optional reads, a null value leaves the local empty.
                txtfamilyhistory = customers[0].TXTFAMILYHISTORY.ToString();
            }
            catch
            {

            }
            string txtfinaldiagnosis = "";
            try
            {
                txtfinaldiagnosis = customers[0].TXTFINALDIAGNOSIS.ToString();
            }
            catch
            {

            }
            string txtinvestigati = "";
            try
            {
                // txtsummaryofinvesti9 becomes txtinvestigati, which drives the
                // tblsummaryofinvestiagan9new section. It is a different field from
                // txtinvestigation.
                txtinvestigati = customers[0].txtsummaryofinvesti9.ToString();
            }

            catch
            {


            }



            string txtcoursehositaldetails = "";
            try
            {
                // txtcoursehositaldetails10 drives the tblcourseinthehospiral10new section and its
                // per-patient table ending in new10.
                txtcoursehositaldetails = customers[0].txtcoursehositaldetails10.ToString();
            }

            catch
            {


            }



            string txtdischargeticket = "";
            try
            {
                // txtdischargesumary11 is held in txtdischargeticket, which drives the
                // tbldischargedetailsd11new section.
                txtdischargeticket = customers[0].txtdischargesumary11.ToString();
            }

            catch
            {


            }



            string txttotalfirstpage = "";


            string txttotalcloseout = "";


            string txtconsitationwitotherconsulbodyasesmentnew = "";



            string txtalergywithfreequencry = "";
            string txtsnhospitalcourseone = "";


            string txtdischargecondition = "";

            try
            {
                // The condition on discharge. Its section below runs only for non-empty text. An
                // empty or null value therefore leaves any existing
                // a11atbldischargeconditionondischarge row for the patient in place, instead of
                // clearing it.
                txtdischargecondition = customers[0].txtconditionondischarge.ToString();
            }
            catch
            {


            }

            string txtwithheadcircumfrance = "";



            string sql = "";



            // Bedno, PANno, cat and phone are filled from the admission lookup below. They stay
            // empty if that lookup finds no row. Bedno is written into the section rows, while
            // cat, PANno and phone feed the report gate and the closing
            // [19abdmpriscriptiondetailsdfi] step.
            string Bedno = "";

            string PANno = "";

            string cat = "";
            string phone = "";
            // Bedno



            try
            {
                DataSet ds6 = new DataSet();
                // Finds the patient's current inpatient admission. The reception detail row must
                // have remark 'IPD', Status at most '6' and the active financial year, and must
                // join to a bed record in tblipddetailsforbad with Status '2', the room in
                // tblroomename and the reception master in tblreception. The GROUP BY with
                // max(rep_detailid) folds duplicate join rows, and only the first returned row is
                // used.
                sql = "select t.voteridcard,t.pancard,t4.[20newrecord5], t.repid as 'Masterid',t4.goudno,t3.roomno,t3.id,t4.opdnoipdno,max(t4.rep_detailid) as 'repid',concat(t.fax,' ',t.Patientname) as 'Patientname',t.remark ,t.address,t.phno,t.patinetage,t.sex,t4.Currentdate from  tblreception_detail t4 inner join tblipddetailsforbad t2 on (t2.Patientid=t4.rep_detailid) inner join tblroomename t3 on (t2.roomno=t3.id) inner join tblreception  t on(t.repid=t4.repid  ) where t4.rep_detailid=@patientid and t4.remark='IPD' and t4.Status<='6' and t4.FinancialYear=@session and t2.Status='2' GROUP BY t.repid,t4.goudno,t3.roomno,t3.id,t4.opdnoipdno,t.Patientname,t.remark ,t.address,t.phno,t.patinetage,t.sex,t4.Currentdate,t.fax,t.voteridcard,t.pancard,t4.[20newrecord5]";
                if (cnn.State == System.Data.ConnectionState.Closed)
                {
                    // Opening only when the connection is closed lets every block share one
                    // connection. The blocks below repeat the same check because the reception
                    // status and report updates close the connection again.
                    cnn.Open();
                }

                SqlCommand cmd = new SqlCommand(sql, cnn);
                cmd.Parameters.AddWithValue("@patientid", patinetid);
                // The session is sent as the text of Global.Activesession. The same value is later
                // written into the FinancialYear, Finaalyear or Status1 columns, so the lookup and
                // the written rows agree on the session.
                cmd.Parameters.AddWithValue("@session", $"{Global.Activesession}");
                ds6 = new DataSet();
                SqlDataAdapter adp = new SqlDataAdapter(cmd);
                // Fill runs the query on the open connection and leaves the connection open
                // afterwards, so the following blocks reuse it without reopening.
                adp.Fill(ds6);


                // Rows[0] is read only when the first table has rows. With no matching admission
                // the four fields stay empty, and the sections below still run with an empty bed
                // id.
                if (ds6 != null && ds6.Tables[0].Rows.Count != 0)
                {



                    // phone is taken from the pancard column and PANno from the voteridcard
                    // column. At the end these values are written to abhanumber and addressnew,
                    // and phone also decides whether the report step runs.
                    phone = ds6.Tables[0].Rows[0]["pancard"].ToString();
                    PANno = ds6.Tables[0].Rows[0]["voteridcard"].ToString();
                    // cat holds the [20newrecord5] column. It becomes patientautoid in the closing
                    // step, which is skipped when cat is empty.
                    cat = ds6.Tables[0].Rows[0]["20newrecord5"].ToString();

                    // Bedno is the id column of tblroomename, not its roomno text. Every section
                    // row that has a bed column therefore stores the room row's key.
                    Bedno = ds6.Tables[0].Rows[0]["id"].ToString();
                }
            }

            catch
            {
                // Any failure in the lookup leaves Bedno empty. The other three fields keep
                // whatever they held at the moment of failure, which is empty unless the row had
                // already been read.
                Bedno = "";
            }

            // diagnosisid is shared by the diagnosis, procedure, complaints, investigation and
            // discharge condition sections, and each overwrites it when its own lookup returns a
            // row. diagtx is declared outside the try so that the catch can roll it back.
            string diagnosisid = "";
            SqlTransaction diagtx = null;
            // diagnois
            try
            {

                // An empty diagnosis is stored as a single dot. So unlike most sections, this one
                // always writes a row for the patient and never just clears it.
                if (txtdiagnosis == "")
                {
                    txtdiagnosis = ".";

                }
                // Looks up the master row whose dignosis text equals the input and has Status '0'.
                // Whether case and trailing spaces matter depends on the database collation and
                // SQL Server's padding rules for equality.
                sql = "Select id from tbldiagnosisprovisional where dignosis=@text and Status='0'";
                if (cnn.State == System.Data.ConnectionState.Closed)
                {
                    cnn.Open();
                }

                SqlCommand cmd1 = new SqlCommand(sql, cnn);
                cmd1.Parameters.AddWithValue("@text", txtdiagnosis);




                DataSet ds1 = new DataSet();
                SqlDataAdapter adp1 = new SqlDataAdapter(cmd1);
                adp1.Fill(ds1);

                // When no master row exists, the text is inserted and then selected again with the
                // same condition to learn its generated id. The insert sets only dignosis, so the
                // second select finds the new row only if its Status reads as '0' through the
                // table's default. If it finds nothing, diagnosisid stays empty.
                if (ds1 == null || ds1.Tables[0].Rows.Count == 0)
                {
                    sql = "insert into tbldiagnosisprovisional (dignosis) values(@text)";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }

                    SqlCommand cmd2 = new SqlCommand(sql, cnn);
                    cmd2.Parameters.AddWithValue("@text", txtdiagnosis);

                    // This insert runs outside any transaction and stays in place even if the
                    // patient row below later fails and is rolled back.
                    cmd2.ExecuteNonQuery();



                    sql = "Select id from tbldiagnosisprovisional where dignosis=@text and Status='0'";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }

                    SqlCommand cmd3 = new SqlCommand(sql, cnn);
                    cmd3.Parameters.AddWithValue("@text", txtdiagnosis);




                    ds1 = new DataSet();
                    adp1 = new SqlDataAdapter(cmd3);
                    adp1.Fill(ds1);

                    if (ds1 != null && ds1.Tables[0].Rows.Count != 0)
                    {
                        // The id is read as text. It is later sent as a string parameter into the
                        // patient row's dignosisname column.
                        diagnosisid = ds1.Tables[0].Rows[0]["id"].ToString();
                    }




                }
                else
                {
                    // If several master rows share the same text and Status '0', the first row
                    // returned by the query is used.
                    diagnosisid = ds1.Tables[0].Rows[0]["id"].ToString();
                }




                try
                {
                    // The patient's existing discharge diagnosis rows are deleted before the new
                    // one is inserted, so a completed save leaves one row per patient from this
                    // code. The delete and the insert share diagtx, so the pair commits or rolls
                    // back together.
                    sql = "delete from tblDischargediagnosis where patientid=@patientid";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    // BeginTransaction needs an open connection, which is why the open check comes
                    // first. While the transaction is pending, SqlClient requires every command on
                    // this connection to carry it. That is why the master lookup and insert above
                    // run before it begins, and why they are not undone by a rollback.
                    diagtx = cnn.BeginTransaction();
                    SqlCommand cmd6 = new SqlCommand(sql, cnn, diagtx);
                    cmd6.Parameters.AddWithValue("@patientid", patinetid);
                    cmd6.ExecuteNonQuery();
                }
                catch
                {

                }



                // dignosisname receives the master id, Date1 today's date, field3 the bed id and
                // Status1 the active session text. If BeginTransaction itself threw, diagtx is
                // null, this command runs without a transaction, and the null-conditional Commit
                // below does nothing.
                sql = "insert into tblDischargediagnosis (patientid,dignosisname,Date1,field3,Status1) values(@patientid,@id,@date,@bedno,@session)";
                if (cnn.State == System.Data.ConnectionState.Closed)
                {
                    cnn.Open();
                }
                SqlCommand cmd7 = new SqlCommand(sql, cnn, diagtx);
                cmd7.Parameters.AddWithValue("@patientid", patinetid);
                cmd7.Parameters.AddWithValue("@id", diagnosisid);
                cmd7.Parameters.AddWithValue("@date", date);
                cmd7.Parameters.AddWithValue("@bedno", Bedno);
                cmd7.Parameters.AddWithValue("@session", $"{Global.Activesession}");
                cmd7.ExecuteNonQuery();
                // Commit makes the delete and the insert visible together. After it the connection
                // has no pending transaction, so the later sections' commands, which pass no
                // transaction, can run on it.
                diagtx?.Commit();
            }
            catch
            {
                // A section that is not saved makes the reply 500, so the page does not show the
                // summary as saved.
                Response.StatusCode = 500;
                // Rollback is wrapped because it throws when the transaction has already completed
                // or the connection is broken. With a null diagtx it is skipped.
                try
                {
                    diagtx?.Rollback();
                }
                catch
                {

                }
            }





            // Surgical procedure section. An empty text only clears the patient's rows in
            // tbldischargesurgicalprocedure, and a failed clear marks the reply as 500.
            if (txtprocedure == "")
            {

                try
                {
                    sql = "delete from tbldischargesurgicalprocedure where patientid=@patientid";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    SqlCommand cmd6 = new SqlCommand(sql, cnn);
                    cmd6.Parameters.AddWithValue("@patientid", patinetid);
                    cmd6.ExecuteNonQuery();
                }
                catch
                {
                    Response.StatusCode = 500;

                }

            }
            else
            {
                try
                {

                    // Same find-or-insert as the diagnosis, against zzztblSURGICALPRO by its text
                    // column with Status '0'. The resulting id goes into the shared diagnosisid.
                    // That overwrites the diagnosis id, which was already written.
                    sql = "select id from zzztblSURGICALPRO where text=@text and Status='0' ";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }

                    SqlCommand cmd1 = new SqlCommand(sql, cnn);
                    cmd1.Parameters.AddWithValue("@text", txtprocedure);




                    DataSet ds1 = new DataSet();
                    SqlDataAdapter adp1 = new SqlDataAdapter(cmd1);
                    adp1.Fill(ds1);

                    // A missing master text is inserted and then re-selected by the same
                    // condition. The re-select checks for a row before reading it, so if it finds
                    // none, diagnosisid keeps its previous value.
                    if (ds1 == null || ds1.Tables[0].Rows.Count == 0)
                    {
                        sql = "insert into zzztblSURGICALPRO (text) values(@text)";


                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }

                        SqlCommand cmd2 = new SqlCommand(sql, cnn);
                        cmd2.Parameters.AddWithValue("@text", txtprocedure);

                        cmd2.ExecuteNonQuery();



                        sql = "select id from zzztblSURGICALPRO where text=@text and Status='0' ";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }

                        SqlCommand cmd3 = new SqlCommand(sql, cnn);
                        cmd3.Parameters.AddWithValue("@text", txtprocedure);




                        ds1 = new DataSet();
                        adp1 = new SqlDataAdapter(cmd3);
                        adp1.Fill(ds1);

                        if (ds1 != null && ds1.Tables[0].Rows.Count != 0)
                        {
                            diagnosisid = ds1.Tables[0].Rows[0]["id"].ToString();
                        }




                    }
                    else
                    {
                        diagnosisid = ds1.Tables[0].Rows[0]["id"].ToString();
                    }

                    try
                    {
                        // Delete then insert keeps a single procedure row per patient. No
                        // transaction is used here, so a swallowed delete failure still lets the
                        // insert run. An insert failure after a successful delete leaves the
                        // patient with no procedure row and a 500 reply.
                        sql = "delete from tbldischargesurgicalprocedure where patientid=@patientid";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd6 = new SqlCommand(sql, cnn);
                        cmd6.Parameters.AddWithValue("@patientid", patinetid);
                        cmd6.ExecuteNonQuery();
                    }
                    catch
                    {

                    }




                    // patientdiagnosis holds the procedure master id, FinancialYear the active
                    // session and Status1 the user id. Global.usermasterid.ToString() throws if
                    // that member is null, and the catch turns that into a 500 reply.
                    sql = "insert into tbldischargesurgicalprocedure (patientdiagnosis,patientid,FinancialYear,Status1) values(@id,@patientid,@session,@userid)";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }

                    SqlCommand cmd7 = new SqlCommand(sql, cnn);
                    cmd7.Parameters.AddWithValue("@id", diagnosisid);
                    cmd7.Parameters.AddWithValue("@patientid", patinetid);
                    cmd7.Parameters.AddWithValue("@session", $"{Global.Activesession}");
                    cmd7.Parameters.AddWithValue("@userid", Global.usermasterid.ToString());
                    cmd7.ExecuteNonQuery();



                }
                catch
                {
                    Response.StatusCode = 500;

                }



            }







            // Presenting complaints section. It uses the same clear-or-replace steps, with
            // tblsymptionmaster (searched by Symptiomname and Status '0') as the master and
            // tbldischargefinaltablewithdoctorfindinP as the per-patient table.
            if (txtpresentingcomplaints == "")
            {
                try
                {
                    sql = "delete from tbldischargefinaltablewithdoctorfindinP WHERE patientid=@patientid";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    SqlCommand cmd6 = new SqlCommand(sql, cnn);
                    cmd6.Parameters.AddWithValue("@patientid", patinetid);
                    cmd6.ExecuteNonQuery();
                }
                catch
                {
                    Response.StatusCode = 500;

                }
            }
            else
            {
                try
                {


                    sql = "Select id from tblsymptionmaster where Symptiomname=@text and Status='0'";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }

                    SqlCommand cmd2 = new SqlCommand(sql, cnn);
                    cmd2.Parameters.AddWithValue("@text", txtpresentingcomplaints);




                    DataSet ds2 = new DataSet();
                    SqlDataAdapter adp2 = new SqlDataAdapter(cmd2);
                    adp2.Fill(ds2);

                    if (ds2 == null || ds2.Tables[0].Rows.Count == 0)
                    {
                        // The new complaint text is inserted with only Symptiomname set. The
                        // re-select below relies on the same Status '0' filter as the first
                        // lookup.
                        sql = "insert into tblsymptionmaster(Symptiomname) values(@text)";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }

                        SqlCommand cmd2b = new SqlCommand(sql, cnn);
                        cmd2b.Parameters.AddWithValue("@text", txtpresentingcomplaints);

                        cmd2b.ExecuteNonQuery();



                        sql = "Select id from tblsymptionmaster where Symptiomname=@text and Status='0'";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }

                        SqlCommand cmd3 = new SqlCommand(sql, cnn);
                        cmd3.Parameters.AddWithValue("@text", txtpresentingcomplaints);




                        ds2 = new DataSet();
                        adp2 = new SqlDataAdapter(cmd3);
                        adp2.Fill(ds2);

                        if (ds2 != null && ds2.Tables[0].Rows.Count != 0)
                        {
                            diagnosisid = ds2.Tables[0].Rows[0]["id"].ToString();
                        }



                    }
                    else
                    {
                        diagnosisid = ds2.Tables[0].Rows[0]["id"].ToString();
                    }

                    try
                    {
                        // The patient's old complaint row is removed here, after the master id is
                        // known. A failure in the master steps above therefore leaves the existing
                        // row untouched.
                        sql = "delete from tbldischargefinaltablewithdoctorfindinP WHERE patientid=@patientid";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd6 = new SqlCommand(sql, cnn);
                        cmd6.Parameters.AddWithValue("@patientid", patinetid);
                        cmd6.ExecuteNonQuery();
                    }
                    catch
                    {

                    }

                    // The complaint master id goes into patientdiagnosis, using the same
                    // four-column layout as the procedure table.
                    sql = "insert into tbldischargefinaltablewithdoctorfindinP (patientdiagnosis,patientid,FinancialYear,Status1) values(@id,@patientid,@session,@userid)";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }

                    SqlCommand cmd7 = new SqlCommand(sql, cnn);
                    cmd7.Parameters.AddWithValue("@id", diagnosisid);
                    cmd7.Parameters.AddWithValue("@patientid", patinetid);
                    cmd7.Parameters.AddWithValue("@session", $"{Global.Activesession}");
                    cmd7.Parameters.AddWithValue("@userid", Global.usermasterid.ToString());
                    cmd7.ExecuteNonQuery();



                }
                catch
                {
                    Response.StatusCode = 500;

                }
            }


            // Investigation section. a1investigation is the master, keyed by its investigation
            // text with Status '0'. a11atbldischargeinvestigation holds the patient's link, with
            // the id in investigationid and the session in Finaalyear.
            if (txtinvestigation == "")
            {

                try
                {
                    sql = "delete from a11atbldischargeinvestigation where patientid=@patientid";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    SqlCommand cmd6 = new SqlCommand(sql, cnn);
                    cmd6.Parameters.AddWithValue("@patientid", patinetid);
                    cmd6.ExecuteNonQuery();
                }
                catch
                {
                    Response.StatusCode = 500;

                }

            }
            else
            {
                try
                {
                    sql = "Select id from a1investigation where investigation=@text and Status='0'";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }

                    SqlCommand cmd2 = new SqlCommand(sql, cnn);
                    cmd2.Parameters.AddWithValue("@text", txtinvestigation);




                    DataSet ds2 = new DataSet();
                    SqlDataAdapter adp2 = new SqlDataAdapter(cmd2);
                    adp2.Fill(ds2);

                    // When the investigation text is new, it is inserted and its id re-read before
                    // the patient row is replaced, so the patient row always points at an existing
                    // master row.
                    if (ds2 == null || ds2.Tables[0].Rows.Count == 0)
                    {
                        sql = "insert into a1investigation(investigation) values(@text)";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }

                        SqlCommand cmd2b = new SqlCommand(sql, cnn);
                        cmd2b.Parameters.AddWithValue("@text", txtinvestigation);

                        cmd2b.ExecuteNonQuery();



                        sql = "Select id from a1investigation where investigation=@text and Status='0'";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }

                        SqlCommand cmd3 = new SqlCommand(sql, cnn);
                        cmd3.Parameters.AddWithValue("@text", txtinvestigation);




                        ds2 = new DataSet();
                        adp2 = new SqlDataAdapter(cmd3);
                        adp2.Fill(ds2);

                        if (ds2 != null && ds2.Tables[0].Rows.Count != 0)
                        {
                            diagnosisid = ds2.Tables[0].Rows[0]["id"].ToString();
                        }



                    }
                    else
                    {
                        diagnosisid = ds2.Tables[0].Rows[0]["id"].ToString();
                    }
                    try
                    {
                        sql = "delete from a11atbldischargeinvestigation where patientid=@patientid";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd6 = new SqlCommand(sql, cnn);
                        cmd6.Parameters.AddWithValue("@patientid", patinetid);
                        cmd6.ExecuteNonQuery();
                    }
                    catch
                    {

                    }

                    // The column names here differ from the other sections (investigationid,
                    // Patientid, Finaalyear), but the values follow the same order: master id,
                    // patient, session, user id.
                    sql = "insert into a11atbldischargeinvestigation (investigationid,Patientid,Finaalyear,Status1) values(@id,@patientid,@session,@userid)";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }

                    SqlCommand cmd7 = new SqlCommand(sql, cnn);
                    cmd7.Parameters.AddWithValue("@id", diagnosisid);
                    cmd7.Parameters.AddWithValue("@patientid", patinetid);
                    cmd7.Parameters.AddWithValue("@session", $"{Global.Activesession}");
                    cmd7.Parameters.AddWithValue("@userid", Global.usermasterid.ToString());
                    cmd7.ExecuteNonQuery();


                }
                catch
                {
                    Response.StatusCode = 500;

                }
            }





            // Hospital course section. statusofcourseinhospital is searched without a Status
            // filter, so any existing row with equal text is reused whatever its status.
            if (txtcoursehospital == "")
            {

                try
                {
                    sql = "delete from tbldischargefinaltable where patientid=@patientid";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    SqlCommand cmd6 = new SqlCommand(sql, cnn);
                    cmd6.Parameters.AddWithValue("@patientid", patinetid);
                    cmd6.ExecuteNonQuery();
                }
                catch
                {
                    Response.StatusCode = 500;

                }

            }
            else
            {
                try
                {


                    // This inner try has an empty catch, so every failure in the lookup, delete or
                    // insert is swallowed here and never reaches the outer catch. For a non-empty
                    // hospital course, the reply status is not changed by this section.
                    try
                    {
                        // diagnosiss is this section's own id variable. The hospital course
                        // section neither reads nor changes the shared diagnosisid.
                        string diagnosiss = "";
                        sql = "select id,stattusofpatientcoursehospital from statusofcourseinhospital where stattusofpatientcoursehospital=@text";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd6 = new SqlCommand(sql, cnn);
                        cmd6.Parameters.AddWithValue("@text", txtcoursehospital);
                        DataSet ds6 = new DataSet();
                        SqlDataAdapter adp6 = new SqlDataAdapter(cmd6);
                        adp6.Fill(ds6);

                        // A new course text is inserted and re-selected without any Status
                        // condition. Any row carrying the same text is taken as the match.
                        if (ds6 == null || ds6.Tables[0].Rows.Count == 0)
                        {

                            sql = "insert into statusofcourseinhospital(stattusofpatientcoursehospital) values(@text)";
                            if (cnn.State == System.Data.ConnectionState.Closed)
                            {
                                cnn.Open();
                            }
                            SqlCommand cmd7b = new SqlCommand(sql, cnn);
                            cmd7b.Parameters.AddWithValue("@text", txtcoursehospital);
                            cmd7b.ExecuteNonQuery();

                            sql = "select id,stattusofpatientcoursehospital from statusofcourseinhospital where stattusofpatientcoursehospital=@text";
                            if (cnn.State == System.Data.ConnectionState.Closed)
                            {
                                cnn.Open();
                            }
                            SqlCommand cmd6b = new SqlCommand(sql, cnn);
                            cmd6b.Parameters.AddWithValue("@text", txtcoursehospital);
                            ds6 = new DataSet();
                            adp6 = new SqlDataAdapter(cmd6b);
                            adp6.Fill(ds6);

                            if (ds6 != null && ds6.Tables[0].Rows.Count != 0)
                            {
                                diagnosiss = ds6.Tables[0].Rows[0]["id"].ToString();
                            }


                        }
                        else
                        {
                            diagnosiss = ds6.Tables[0].Rows[0]["id"].ToString();
                        }





                        try
                        {
                            // The patient's previous hospital course row is removed only once an
                            // id is known. A failed delete is ignored and the insert still runs.
                            sql = "delete from tbldischargefinaltable where patientid=@patientid";
                            if (cnn.State == System.Data.ConnectionState.Closed)
                            {
                                cnn.Open();
                            }
                            SqlCommand cmd6d = new SqlCommand(sql, cnn);
                            cmd6d.Parameters.AddWithValue("@patientid", patinetid);
                            cmd6d.ExecuteNonQuery();
                        }
                        catch
                        {

                        }

                        // The per-patient row stores the bed id in bedno, the master id in
                        // coursesinthehospotal, the session in FinancialYear, today's date in
                        // Status7 and the user id in Status1. The later text sections write the
                        // same six columns to their own tables.
                        sql = "insert into tbldischargefinaltable(bedno,coursesinthehospotal,patientid,FinancialYear,Status7,Status1) values(@bedno,@id,@patientid,@session,@date,@userid)";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }

                        SqlCommand cmd7 = new SqlCommand(sql, cnn);
                        cmd7.Parameters.AddWithValue("@bedno", Bedno);
                        cmd7.Parameters.AddWithValue("@id", diagnosiss);
                        cmd7.Parameters.AddWithValue("@patientid", patinetid);
                        cmd7.Parameters.AddWithValue("@session", $"{Global.Activesession}");
                        cmd7.Parameters.AddWithValue("@date", date);
                        // String interpolation turns the user id into text. Interpolating a null
                        // gives an empty string instead of throwing, unlike the ToString form used
                        // in the procedure, complaints and investigation sections.
                        cmd7.Parameters.AddWithValue("@userid", $"{Global.usermasterid}");
                        cmd7.ExecuteNonQuery();
                    }
                    catch
                    {



                    }

                }
                catch
                {
                    Response.StatusCode = 500;

                }
            }



            // Family history section. tblfamilyhisory keeps its texts in a column named
            // stattusofpatientcoursehospital, and hdw carries the found id into
            // tbldischargefinaltablefamilyhistory.
            if (txtfamilyhistory == "")
            {
                try
                {
                    sql = "delete from tbldischargefinaltablefamilyhistory where patientid=@patientid";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    SqlCommand cmd6 = new SqlCommand(sql, cnn);
                    cmd6.Parameters.AddWithValue("@patientid", patinetid);
                    cmd6.ExecuteNonQuery();
                }
                catch
                {
                    Response.StatusCode = 500;

                }
            }
            else
            {
                try
                {
                    string hdw = "";



                    sql = "select id,stattusofpatientcoursehospital from tblfamilyhisory where stattusofpatientcoursehospital=@text";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    SqlCommand cmd6 = new SqlCommand(sql, cnn);
                    cmd6.Parameters.AddWithValue("@text", txtfamilyhistory);
                    DataSet ds6 = new DataSet();
                    SqlDataAdapter adp6 = new SqlDataAdapter(cmd6);
                    adp6.Fill(ds6);

                    // When the text is new, it is inserted without a status and re-selected by
                    // text alone. The re-select checks the row count, so a missing row leaves hdw
                    // empty and an empty id is written.
                    if (ds6 == null || ds6.Tables[0].Rows.Count == 0)
                    {

                        sql = "insert into tblfamilyhisory(stattusofpatientcoursehospital) values(@text)";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd7b = new SqlCommand(sql, cnn);
                        cmd7b.Parameters.AddWithValue("@text", txtfamilyhistory);
                        cmd7b.ExecuteNonQuery();

                        sql = "select id,stattusofpatientcoursehospital from tblfamilyhisory where stattusofpatientcoursehospital=@text";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd6b = new SqlCommand(sql, cnn);
                        cmd6b.Parameters.AddWithValue("@text", txtfamilyhistory);
                        ds6 = new DataSet();
                        adp6 = new SqlDataAdapter(cmd6b);
                        adp6.Fill(ds6);

                        if (ds6 != null && ds6.Tables[0].Rows.Count != 0)
                        {

                            hdw = ds6.Tables[0].Rows[0]["id"].ToString();
                        }


                    }
                    else
                    {
                        hdw = ds6.Tables[0].Rows[0]["id"].ToString();
                    }


                    try
                    {
                        // Deleting just before the insert keeps the family history to one row per
                        // patient, as long as the delete succeeds.
                        sql = "delete from tbldischargefinaltablefamilyhistory where patientid=@patientid";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd6d = new SqlCommand(sql, cnn);
                        cmd6d.Parameters.AddWithValue("@patientid", patinetid);
                        cmd6d.ExecuteNonQuery();
                    }
                    catch
                    {

                    }

                    // Same six-column row as the hospital course table, with hdw as the master id.
                    sql = "insert into tbldischargefinaltablefamilyhistory(bedno,coursesinthehospotal,patientid,FinancialYear,Status7,Status1) values(@bedno,@id,@patientid,@session,@date,@userid)";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }

                    SqlCommand cmd7 = new SqlCommand(sql, cnn);
                    cmd7.Parameters.AddWithValue("@bedno", Bedno);
                    cmd7.Parameters.AddWithValue("@id", hdw);
                    cmd7.Parameters.AddWithValue("@patientid", patinetid);
                    cmd7.Parameters.AddWithValue("@session", $"{Global.Activesession}");
                    cmd7.Parameters.AddWithValue("@date", date);
                    cmd7.Parameters.AddWithValue("@userid", $"{Global.usermasterid}");
                    cmd7.ExecuteNonQuery();
                }
                catch
                {
                    Response.StatusCode = 500;

                }
            }




            // Final diagnosis section. From here on, the re-select after a master insert reads
            // Rows[0] without checking the count. If the new row is not found, an
            // IndexOutOfRangeException reaches the catch, the patient row is left unchanged, and
            // the reply becomes 500.
            if (txtfinaldiagnosis == "")
            {
                try
                {
                    sql = "delete from tbldischargefinaltablefinaldiagnosisdetails where patientid=@patientid";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    SqlCommand cmd6 = new SqlCommand(sql, cnn);
                    cmd6.Parameters.AddWithValue("@patientid", patinetid);
                    cmd6.ExecuteNonQuery();
                }
                catch
                {
                    Response.StatusCode = 500;

                }
            }
            else
            {
                try
                {
                    string hdw = "";



                    // The master column is cast to varchar(max) before the equality, and the
                    // re-select repeats the same cast so both selects match the same rows.
                    // AddWithValue sends the text as nvarchar, so SQL Server converts the cast
                    // column to nvarchar for the comparison.
                    sql = "select id,stattusofpatientcoursehospital from tblfinaldiagnosisdetailsnew where cast (stattusofpatientcoursehospital as Varchar(max))=@text";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    SqlCommand cmd6 = new SqlCommand(sql, cnn);
                    cmd6.Parameters.AddWithValue("@text", txtfinaldiagnosis);
                    DataSet ds6 = new DataSet();
                    SqlDataAdapter adp6 = new SqlDataAdapter(cmd6);
                    adp6.Fill(ds6);

                    if (ds6 == null || ds6.Tables[0].Rows.Count == 0)
                    {

                        sql = "insert into tblfinaldiagnosisdetailsnew(stattusofpatientcoursehospital) values(@text)";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd7b = new SqlCommand(sql, cnn);
                        cmd7b.Parameters.AddWithValue("@text", txtfinaldiagnosis);
                        cmd7b.ExecuteNonQuery();

                        sql = "select id,stattusofpatientcoursehospital from tblfinaldiagnosisdetailsnew where cast (stattusofpatientcoursehospital as Varchar(max))=@text";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd6b = new SqlCommand(sql, cnn);
                        cmd6b.Parameters.AddWithValue("@text", txtfinaldiagnosis);
                        ds6 = new DataSet();
                        adp6 = new SqlDataAdapter(cmd6b);
                        adp6.Fill(ds6);


                        // The id of the newly inserted final diagnosis text, taken from the first
                        // row the re-select returns.
                        hdw = ds6.Tables[0].Rows[0]["id"].ToString();


                    }
                    else
                    {
                        hdw = ds6.Tables[0].Rows[0]["id"].ToString();
                    }


                    try
                    {
                        // Old final diagnosis rows for the patient are removed before the insert.
                        // A failure here is swallowed.
                        sql = "delete from tbldischargefinaltablefinaldiagnosisdetails where patientid=@patientid";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd6d = new SqlCommand(sql, cnn);
                        cmd6d.Parameters.AddWithValue("@patientid", patinetid);
                        cmd6d.ExecuteNonQuery();
                    }
                    catch
                    {

                    }

                    // Writes the final diagnosis link in the six-column layout, with hdw as
                    // coursesinthehospotal.
                    sql = "insert into tbldischargefinaltablefinaldiagnosisdetails(bedno,coursesinthehospotal,patientid,FinancialYear,Status7,Status1) values(@bedno,@id,@patientid,@session,@date,@userid)";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }

                    SqlCommand cmd7 = new SqlCommand(sql, cnn);
                    cmd7.Parameters.AddWithValue("@bedno", Bedno);
                    cmd7.Parameters.AddWithValue("@id", hdw);
                    cmd7.Parameters.AddWithValue("@patientid", patinetid);
                    cmd7.Parameters.AddWithValue("@session", $"{Global.Activesession}");
                    cmd7.Parameters.AddWithValue("@date", date);
                    cmd7.Parameters.AddWithValue("@userid", $"{Global.usermasterid}");
                    cmd7.ExecuteNonQuery();
                }
                catch
                {
                    Response.StatusCode = 500;

                }
            }





            // Investigation summary section. tblsummaryofinvestiagan9new is the master, matched by
            // exact text without a Status filter, and
            // tbldischargefinaltablesummaryofinvestigatinew9 is the per-patient table.
            if (txtinvestigati == "")
            {
                try
                {
                    sql = "delete from tbldischargefinaltablesummaryofinvestigatinew9 where patientid=@patientid";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    SqlCommand cmd6 = new SqlCommand(sql, cnn);
                    cmd6.Parameters.AddWithValue("@patientid", patinetid);
                    cmd6.ExecuteNonQuery();
                }
                catch
                {
                    Response.StatusCode = 500;

                }
            }
            else
            {
                try
                {
                    string hdw = "";



                    sql = "select id,stattusofpatientcoursehospital from tblsummaryofinvestiagan9new where stattusofpatientcoursehospital=@text";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    SqlCommand cmd6 = new SqlCommand(sql, cnn);
                    cmd6.Parameters.AddWithValue("@text", txtinvestigati);
                    DataSet ds6 = new DataSet();
                    SqlDataAdapter adp6 = new SqlDataAdapter(cmd6);
                    adp6.Fill(ds6);

                    // A new summary text is inserted, then selected again so its generated id can
                    // be used for the patient row.
                    if (ds6 == null || ds6.Tables[0].Rows.Count == 0)
                    {

                        sql = "insert into tblsummaryofinvestiagan9new(stattusofpatientcoursehospital) values(@text)";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd7b = new SqlCommand(sql, cnn);
                        cmd7b.Parameters.AddWithValue("@text", txtinvestigati);
                        cmd7b.ExecuteNonQuery();

                        sql = "select id,stattusofpatientcoursehospital from tblsummaryofinvestiagan9new where stattusofpatientcoursehospital=@text";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd6b = new SqlCommand(sql, cnn);
                        cmd6b.Parameters.AddWithValue("@text", txtinvestigati);
                        ds6 = new DataSet();
                        adp6 = new SqlDataAdapter(cmd6b);
                        adp6.Fill(ds6);


                        hdw = ds6.Tables[0].Rows[0]["id"].ToString();


                    }
                    else
                    {
                        hdw = ds6.Tables[0].Rows[0]["id"].ToString();
                    }



                    try
                    {
                        // Replacing rather than appending keeps one investigation summary row per
                        // patient after a successful save.
                        sql = "delete from tbldischargefinaltablesummaryofinvestigatinew9 where patientid=@patientid";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd6d = new SqlCommand(sql, cnn);
                        cmd6d.Parameters.AddWithValue("@patientid", patinetid);
                        cmd6d.ExecuteNonQuery();
                    }
                    catch
                    {

                    }

                    // The investigation summary id is written as coursesinthehospotal, with the
                    // same bed, session, date and user columns as the sections above.
                    sql = "insert into tbldischargefinaltablesummaryofinvestigatinew9(bedno,coursesinthehospotal,patientid,FinancialYear,Status7,Status1) values(@bedno,@id,@patientid,@session,@date,@userid)";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }

                    SqlCommand cmd7 = new SqlCommand(sql, cnn);
                    cmd7.Parameters.AddWithValue("@bedno", Bedno);
                    cmd7.Parameters.AddWithValue("@id", hdw);
                    cmd7.Parameters.AddWithValue("@patientid", patinetid);
                    cmd7.Parameters.AddWithValue("@session", $"{Global.Activesession}");
                    cmd7.Parameters.AddWithValue("@date", date);
                    cmd7.Parameters.AddWithValue("@userid", $"{Global.usermasterid}");
                    cmd7.ExecuteNonQuery();
                }
                catch
                {
                    Response.StatusCode = 500;

                }
            }





            // Detailed hospital course section. tblcourseinthehospiral10new is the master and
            // tbldischargefinaltablecourseinthehosoptianew10 is the per-patient table, handled in
            // the same clear-or-replace pattern.
            if (txtcoursehositaldetails == "")
            {
                try
                {
                    sql = "delete from tbldischargefinaltablecourseinthehosoptianew10 where patientid=@patientid";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    SqlCommand cmd6 = new SqlCommand(sql, cnn);
                    cmd6.Parameters.AddWithValue("@patientid", patinetid);
                    cmd6.ExecuteNonQuery();
                }
                catch
                {
                    Response.StatusCode = 500;

                }
            }
            else
            {
                try
                {
                    string hdw = "";



                    sql = "select id,stattusofpatientcoursehospital from tblcourseinthehospiral10new where stattusofpatientcoursehospital=@text";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    SqlCommand cmd6 = new SqlCommand(sql, cnn);
                    cmd6.Parameters.AddWithValue("@text", txtcoursehositaldetails);
                    DataSet ds6 = new DataSet();
                    SqlDataAdapter adp6 = new SqlDataAdapter(cmd6);
                    adp6.Fill(ds6);

                    // The text is looked up by exact equality, so two texts that differ only in
                    // spacing or line breaks become separate master rows.
                    if (ds6 == null || ds6.Tables[0].Rows.Count == 0)
                    {

                        sql = "insert into tblcourseinthehospiral10new(stattusofpatientcoursehospital) values(@text)";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd7b = new SqlCommand(sql, cnn);
                        cmd7b.Parameters.AddWithValue("@text", txtcoursehositaldetails);
                        cmd7b.ExecuteNonQuery();

                        sql = "select id,stattusofpatientcoursehospital from tblcourseinthehospiral10new where stattusofpatientcoursehospital=@text";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd6b = new SqlCommand(sql, cnn);
                        cmd6b.Parameters.AddWithValue("@text", txtcoursehositaldetails);
                        ds6 = new DataSet();
                        adp6 = new SqlDataAdapter(cmd6b);
                        adp6.Fill(ds6);


                        hdw = ds6.Tables[0].Rows[0]["id"].ToString();


                    }
                    else
                    {
                        hdw = ds6.Tables[0].Rows[0]["id"].ToString();
                    }


                    try
                    {
                        // The delete runs after the master id is known, so a failure while
                        // resolving the id keeps the patient's previous row.
                        sql = "delete from tbldischargefinaltablecourseinthehosoptianew10 where patientid=@patientid";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd6d = new SqlCommand(sql, cnn);
                        cmd6d.Parameters.AddWithValue("@patientid", patinetid);
                        cmd6d.ExecuteNonQuery();
                    }
                    catch
                    {

                    }

                    // Stores the detailed course link in the six-column layout shared with the
                    // other text sections.
                    sql = "insert into tbldischargefinaltablecourseinthehosoptianew10(bedno,coursesinthehospotal,patientid,FinancialYear,Status7,Status1) values(@bedno,@id,@patientid,@session,@date,@userid)";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }

                    SqlCommand cmd7 = new SqlCommand(sql, cnn);
                    cmd7.Parameters.AddWithValue("@bedno", Bedno);
                    cmd7.Parameters.AddWithValue("@id", hdw);
                    cmd7.Parameters.AddWithValue("@patientid", patinetid);
                    cmd7.Parameters.AddWithValue("@session", $"{Global.Activesession}");
                    cmd7.Parameters.AddWithValue("@date", date);
                    cmd7.Parameters.AddWithValue("@userid", $"{Global.usermasterid}");
                    cmd7.ExecuteNonQuery();
                }
                catch
                {
                    Response.StatusCode = 500;

                }
            }



            // Discharge details section, fed from txtdischargesumary11. tbldischargedetailsd11new
            // is the master and tbldischargefinaltabledischargedetailsdnew11 is the per-patient
            // table.
            if (txtdischargeticket == "")
            {
                try
                {
                    sql = "delete from tbldischargefinaltabledischargedetailsdnew11 where patientid=@patientid";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    SqlCommand cmd6 = new SqlCommand(sql, cnn);
                    cmd6.Parameters.AddWithValue("@patientid", patinetid);
                    cmd6.ExecuteNonQuery();
                }
                catch
                {
                    Response.StatusCode = 500;

                }
            }
            else
            {
                try
                {


                    string hdw = "";



                    sql = "select id,stattusofpatientcoursehospital from tbldischargedetailsd11new where stattusofpatientcoursehospital=@text";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    SqlCommand cmd6 = new SqlCommand(sql, cnn);
                    cmd6.Parameters.AddWithValue("@text", txtdischargeticket);
                    DataSet ds6 = new DataSet();
                    SqlDataAdapter adp6 = new SqlDataAdapter(cmd6);
                    adp6.Fill(ds6);

                    // New discharge detail text goes into the master table first; only its id, not
                    // the text, is stored on the patient row.
                    if (ds6 == null || ds6.Tables[0].Rows.Count == 0)
                    {

                        sql = "insert into tbldischargedetailsd11new(stattusofpatientcoursehospital) values(@text)";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd7b = new SqlCommand(sql, cnn);
                        cmd7b.Parameters.AddWithValue("@text", txtdischargeticket);
                        cmd7b.ExecuteNonQuery();

                        sql = "select id,stattusofpatientcoursehospital from tbldischargedetailsd11new where stattusofpatientcoursehospital=@text";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd6b = new SqlCommand(sql, cnn);
                        cmd6b.Parameters.AddWithValue("@text", txtdischargeticket);
                        ds6 = new DataSet();
                        adp6 = new SqlDataAdapter(cmd6b);
                        adp6.Fill(ds6);


                        hdw = ds6.Tables[0].Rows[0]["id"].ToString();


                    }
                    else
                    {
                        hdw = ds6.Tables[0].Rows[0]["id"].ToString();
                    }


                    try
                    {
                        // Removes the patient's previous discharge detail row; the insert that
                        // follows restores exactly one.
                        sql = "delete from tbldischargefinaltabledischargedetailsdnew11 where patientid=@patientid";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd6d = new SqlCommand(sql, cnn);
                        cmd6d.Parameters.AddWithValue("@patientid", patinetid);
                        cmd6d.ExecuteNonQuery();
                    }
                    catch
                    {

                    }

                    // Writes the discharge detail link with the bed id, session, today's date and
                    // user id.
                    sql = "insert into tbldischargefinaltabledischargedetailsdnew11(bedno,coursesinthehospotal,patientid,FinancialYear,Status7,Status1) values(@bedno,@id,@patientid,@session,@date,@userid)";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }

                    SqlCommand cmd7 = new SqlCommand(sql, cnn);
                    cmd7.Parameters.AddWithValue("@bedno", Bedno);
                    cmd7.Parameters.AddWithValue("@id", hdw);
                    cmd7.Parameters.AddWithValue("@patientid", patinetid);
                    cmd7.Parameters.AddWithValue("@session", $"{Global.Activesession}");
                    cmd7.Parameters.AddWithValue("@date", date);
                    cmd7.Parameters.AddWithValue("@userid", $"{Global.usermasterid}");
                    cmd7.ExecuteNonQuery();




                }
                catch
                {
                    Response.StatusCode = 500;

                }




            }





            // Section for txttotalfirstpage. tbldischargedetailsnewtableaddd is the master and
            // tbldischargefinaltabledischargedetailsdnew11newtableadd is the per-patient table. An
            // empty text clears the patient's rows, and a failed clear marks the reply as 500.
            if (txttotalfirstpage == "")
            {
                try
                {
                    sql = "delete from tbldischargefinaltabledischargedetailsdnew11newtableadd where patientid=@patientid";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    SqlCommand cmd6 = new SqlCommand(sql, cnn);
                    cmd6.Parameters.AddWithValue("@patientid", patinetid);
                    cmd6.ExecuteNonQuery();
                }
                catch
                {
                    Response.StatusCode = 500;

                }
            }
            else
            {
                try
                {



                    string hdw = "";



                    sql = "select id,stattusofpatientcoursehospital from tbldischargedetailsnewtableaddd where stattusofpatientcoursehospital=@text";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    SqlCommand cmd6 = new SqlCommand(sql, cnn);
                    cmd6.Parameters.AddWithValue("@text", txttotalfirstpage);
                    DataSet ds6 = new DataSet();
                    SqlDataAdapter adp6 = new SqlDataAdapter(cmd6);
                    adp6.Fill(ds6);

                    // For a non-empty text, the find-or-insert steps match those of the sections
                    // above, keyed on stattusofpatientcoursehospital.
                    if (ds6 == null || ds6.Tables[0].Rows.Count == 0)
                    {

                        sql = "insert into tbldischargedetailsnewtableaddd(stattusofpatientcoursehospital) values(@text)";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd7b = new SqlCommand(sql, cnn);
                        cmd7b.Parameters.AddWithValue("@text", txttotalfirstpage);
                        cmd7b.ExecuteNonQuery();

                        sql = "select id,stattusofpatientcoursehospital from tbldischargedetailsnewtableaddd where stattusofpatientcoursehospital=@text";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd6b = new SqlCommand(sql, cnn);
                        cmd6b.Parameters.AddWithValue("@text", txttotalfirstpage);
                        ds6 = new DataSet();
                        adp6 = new SqlDataAdapter(cmd6b);
                        adp6.Fill(ds6);


                        hdw = ds6.Tables[0].Rows[0]["id"].ToString();


                    }
                    else
                    {
                        hdw = ds6.Tables[0].Rows[0]["id"].ToString();
                    }


                    try
                    {
                        sql = "delete from tbldischargefinaltabledischargedetailsdnew11newtableadd where patientid=@patientid";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd6d = new SqlCommand(sql, cnn);
                        cmd6d.Parameters.AddWithValue("@patientid", patinetid);
                        cmd6d.ExecuteNonQuery();
                    }
                    catch
                    {

                    }

                    // Per-patient row for this section in the shared six-column layout.
                    sql = "insert into tbldischargefinaltabledischargedetailsdnew11newtableadd(bedno,coursesinthehospotal,patientid,FinancialYear,Status7,Status1) values(@bedno,@id,@patientid,@session,@date,@userid)";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }

                    SqlCommand cmd7 = new SqlCommand(sql, cnn);
                    cmd7.Parameters.AddWithValue("@bedno", Bedno);
                    cmd7.Parameters.AddWithValue("@id", hdw);
                    cmd7.Parameters.AddWithValue("@patientid", patinetid);
                    cmd7.Parameters.AddWithValue("@session", $"{Global.Activesession}");
                    cmd7.Parameters.AddWithValue("@date", date);
                    cmd7.Parameters.AddWithValue("@userid", $"{Global.usermasterid}");
                    cmd7.ExecuteNonQuery();



                }
                catch
                {
                    Response.StatusCode = 500;

                }

            }




            // Section for txttotalcloseout, with tbldischargedetailsnewtableadddother1 as the
            // master and the per-patient table ending in other1. An empty text clears the
            // patient's rows.
            if (txttotalcloseout == "")
            {
                try
                {
                    sql = "delete from tbldischargefinaltabledischargedetailsdnew11newtableaddother1 where patientid=@patientid";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    SqlCommand cmd6 = new SqlCommand(sql, cnn);
                    cmd6.Parameters.AddWithValue("@patientid", patinetid);
                    cmd6.ExecuteNonQuery();
                }
                catch
                {
                    Response.StatusCode = 500;

                }
            }
            else
            {
                try
                {
                    string hdw = "";



                    sql = "select id,stattusofpatientcoursehospital from tbldischargedetailsnewtableadddother1 where stattusofpatientcoursehospital=@text";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    SqlCommand cmd6 = new SqlCommand(sql, cnn);
                    cmd6.Parameters.AddWithValue("@text", txttotalcloseout);
                    DataSet ds6 = new DataSet();
                    SqlDataAdapter adp6 = new SqlDataAdapter(cmd6);
                    adp6.Fill(ds6);

                    // Find-or-insert on the other1 master by exact text, followed by an unchecked
                    // re-select of the new id.
                    if (ds6 == null || ds6.Tables[0].Rows.Count == 0)
                    {

                        sql = "insert into tbldischargedetailsnewtableadddother1(stattusofpatientcoursehospital) values(@text)";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd7b = new SqlCommand(sql, cnn);
                        cmd7b.Parameters.AddWithValue("@text", txttotalcloseout);
                        cmd7b.ExecuteNonQuery();

                        sql = "select id,stattusofpatientcoursehospital from tbldischargedetailsnewtableadddother1 where stattusofpatientcoursehospital=@text";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd6b = new SqlCommand(sql, cnn);
                        cmd6b.Parameters.AddWithValue("@text", txttotalcloseout);
                        ds6 = new DataSet();
                        adp6 = new SqlDataAdapter(cmd6b);
                        adp6.Fill(ds6);


                        hdw = ds6.Tables[0].Rows[0]["id"].ToString();


                    }
                    else
                    {
                        hdw = ds6.Tables[0].Rows[0]["id"].ToString();
                    }

                    try
                    {
                        sql = "delete from tbldischargefinaltabledischargedetailsdnew11newtableaddother1 where patientid=@patientid";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd6d = new SqlCommand(sql, cnn);
                        cmd6d.Parameters.AddWithValue("@patientid", patinetid);
                        cmd6d.ExecuteNonQuery();
                    }
                    catch
                    {

                    }


                    // Per-patient row for the other1 section, replacing the one deleted just
                    // above.
                    sql = "insert into tbldischargefinaltabledischargedetailsdnew11newtableaddother1(bedno,coursesinthehospotal,patientid,FinancialYear,Status7,Status1) values(@bedno,@id,@patientid,@session,@date,@userid)";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }

                    SqlCommand cmd7 = new SqlCommand(sql, cnn);
                    cmd7.Parameters.AddWithValue("@bedno", Bedno);
                    cmd7.Parameters.AddWithValue("@id", hdw);
                    cmd7.Parameters.AddWithValue("@patientid", patinetid);
                    cmd7.Parameters.AddWithValue("@session", $"{Global.Activesession}");
                    cmd7.Parameters.AddWithValue("@date", date);
                    cmd7.Parameters.AddWithValue("@userid", $"{Global.usermasterid}");
                    cmd7.ExecuteNonQuery();

                }
                catch
                {
                    Response.StatusCode = 500;

                }
            }



            // From here the sections test for non-empty text and have no else branch. An empty
            // value leaves the patient's existing rows in the other2 to other5 tables, and in the
            // discharge condition table, untouched instead of clearing them.
            if (txtwithheadcircumfrance != "")
            {
                try
                {
                    string hdw = "";



                    // Master lookup in tbldischargedetailsnewtableadddother2 by exact text, with
                    // no Status filter.
                    sql = "select id,stattusofpatientcoursehospital from tbldischargedetailsnewtableadddother2 where stattusofpatientcoursehospital=@text";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    SqlCommand cmd6 = new SqlCommand(sql, cnn);
                    cmd6.Parameters.AddWithValue("@text", txtwithheadcircumfrance);
                    DataSet ds6 = new DataSet();
                    SqlDataAdapter adp6 = new SqlDataAdapter(cmd6);
                    adp6.Fill(ds6);

                    if (ds6 == null || ds6.Tables[0].Rows.Count == 0)
                    {

                        sql = "insert into tbldischargedetailsnewtableadddother2(stattusofpatientcoursehospital) values(@text)";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd7b = new SqlCommand(sql, cnn);
                        cmd7b.Parameters.AddWithValue("@text", txtwithheadcircumfrance);
                        cmd7b.ExecuteNonQuery();

                        sql = "select id,stattusofpatientcoursehospital from tbldischargedetailsnewtableadddother2 where stattusofpatientcoursehospital=@text";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd6b = new SqlCommand(sql, cnn);
                        cmd6b.Parameters.AddWithValue("@text", txtwithheadcircumfrance);
                        ds6 = new DataSet();
                        adp6 = new SqlDataAdapter(cmd6b);
                        adp6.Fill(ds6);


                        hdw = ds6.Tables[0].Rows[0]["id"].ToString();


                    }
                    else
                    {
                        hdw = ds6.Tables[0].Rows[0]["id"].ToString();
                    }

                    try
                    {
                        // Replaces the patient's other2 row. As in the earlier sections, a failed
                        // delete is ignored.
                        sql = "delete from tbldischargefinaltabledischargedetailsdnew11newtableaddother2 where patientid=@patientid";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd6d = new SqlCommand(sql, cnn);
                        cmd6d.Parameters.AddWithValue("@patientid", patinetid);
                        cmd6d.ExecuteNonQuery();
                    }
                    catch
                    {

                    }


                    // Writes the other2 link in the six-column layout.
                    sql = "insert into tbldischargefinaltabledischargedetailsdnew11newtableaddother2(bedno,coursesinthehospotal,patientid,FinancialYear,Status7,Status1) values(@bedno,@id,@patientid,@session,@date,@userid)";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }

                    SqlCommand cmd7 = new SqlCommand(sql, cnn);
                    cmd7.Parameters.AddWithValue("@bedno", Bedno);
                    cmd7.Parameters.AddWithValue("@id", hdw);
                    cmd7.Parameters.AddWithValue("@patientid", patinetid);
                    cmd7.Parameters.AddWithValue("@session", $"{Global.Activesession}");
                    cmd7.Parameters.AddWithValue("@date", date);
                    cmd7.Parameters.AddWithValue("@userid", $"{Global.usermasterid}");
                    cmd7.ExecuteNonQuery();

                }
                catch
                {
                    Response.StatusCode = 500;

                }
            }





            // Section for the consultation text, with master tbldischargedetailsnewtableadddother3
            // and the per-patient table ending in other3. It only writes; it never clears.
            if (txtconsitationwitotherconsulbodyasesmentnew != "")
            {
                try
                {
                    string hdw = "";



                    sql = "select id,stattusofpatientcoursehospital from tbldischargedetailsnewtableadddother3 where stattusofpatientcoursehospital=@text";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    SqlCommand cmd6 = new SqlCommand(sql, cnn);
                    cmd6.Parameters.AddWithValue("@text", txtconsitationwitotherconsulbodyasesmentnew);
                    DataSet ds6 = new DataSet();
                    SqlDataAdapter adp6 = new SqlDataAdapter(cmd6);
                    adp6.Fill(ds6);

                    if (ds6 == null || ds6.Tables[0].Rows.Count == 0)
                    {

                        sql = "insert into tbldischargedetailsnewtableadddother3(stattusofpatientcoursehospital) values(@text)";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd7b = new SqlCommand(sql, cnn);
                        cmd7b.Parameters.AddWithValue("@text", txtconsitationwitotherconsulbodyasesmentnew);
                        cmd7b.ExecuteNonQuery();

                        sql = "select id,stattusofpatientcoursehospital from tbldischargedetailsnewtableadddother3 where stattusofpatientcoursehospital=@text";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd6b = new SqlCommand(sql, cnn);
                        cmd6b.Parameters.AddWithValue("@text", txtconsitationwitotherconsulbodyasesmentnew);
                        ds6 = new DataSet();
                        adp6 = new SqlDataAdapter(cmd6b);
                        adp6.Fill(ds6);


                        hdw = ds6.Tables[0].Rows[0]["id"].ToString();


                    }
                    else
                    {
                        hdw = ds6.Tables[0].Rows[0]["id"].ToString();
                    }

                    try
                    {
                        // Deletes the patient's other3 rows immediately before inserting the
                        // replacement.
                        sql = "delete from tbldischargefinaltabledischargedetailsdnew11newtableaddother3 where patientid=@patientid";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd6d = new SqlCommand(sql, cnn);
                        cmd6d.Parameters.AddWithValue("@patientid", patinetid);
                        cmd6d.ExecuteNonQuery();
                    }
                    catch
                    {

                    }


                    sql = "insert into tbldischargefinaltabledischargedetailsdnew11newtableaddother3(bedno,coursesinthehospotal,patientid,FinancialYear,Status7,Status1) values(@bedno,@id,@patientid,@session,@date,@userid)";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }

                    SqlCommand cmd7 = new SqlCommand(sql, cnn);
                    cmd7.Parameters.AddWithValue("@bedno", Bedno);
                    cmd7.Parameters.AddWithValue("@id", hdw);
                    cmd7.Parameters.AddWithValue("@patientid", patinetid);
                    cmd7.Parameters.AddWithValue("@session", $"{Global.Activesession}");
                    cmd7.Parameters.AddWithValue("@date", date);
                    cmd7.Parameters.AddWithValue("@userid", $"{Global.usermasterid}");
                    cmd7.ExecuteNonQuery();

                }
                catch
                {
                    Response.StatusCode = 500;

                }
            }





            // Section for the allergy text, with master tbldischargedetailsnewtableadddother4 and
            // the per-patient table ending in other4, following the same write-only pattern.
            if (txtalergywithfreequencry != "")
            {
                try
                {
                    string hdw = "";



                    sql = "select id,stattusofpatientcoursehospital from tbldischargedetailsnewtableadddother4 where stattusofpatientcoursehospital=@text";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    SqlCommand cmd6 = new SqlCommand(sql, cnn);
                    cmd6.Parameters.AddWithValue("@text", txtalergywithfreequencry);
                    DataSet ds6 = new DataSet();
                    SqlDataAdapter adp6 = new SqlDataAdapter(cmd6);
                    adp6.Fill(ds6);

                    if (ds6 == null || ds6.Tables[0].Rows.Count == 0)
                    {

                        sql = "insert into tbldischargedetailsnewtableadddother4(stattusofpatientcoursehospital) values(@text)";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd7b = new SqlCommand(sql, cnn);
                        cmd7b.Parameters.AddWithValue("@text", txtalergywithfreequencry);
                        cmd7b.ExecuteNonQuery();

                        sql = "select id,stattusofpatientcoursehospital from tbldischargedetailsnewtableadddother4 where stattusofpatientcoursehospital=@text";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd6b = new SqlCommand(sql, cnn);
                        cmd6b.Parameters.AddWithValue("@text", txtalergywithfreequencry);
                        ds6 = new DataSet();
                        adp6 = new SqlDataAdapter(cmd6b);
                        adp6.Fill(ds6);


                        hdw = ds6.Tables[0].Rows[0]["id"].ToString();


                    }
                    else
                    {
                        hdw = ds6.Tables[0].Rows[0]["id"].ToString();
                    }



                    try
                    {
                        // Removes the patient's previous other4 row before the new link is
                        // written.
                        sql = "delete from tbldischargefinaltabledischargedetailsdnew11newtableaddother4 where patientid=@patientid";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd6d = new SqlCommand(sql, cnn);
                        cmd6d.Parameters.AddWithValue("@patientid", patinetid);
                        cmd6d.ExecuteNonQuery();
                    }
                    catch
                    {

                    }



                    sql = "insert into tbldischargefinaltabledischargedetailsdnew11newtableaddother4(bedno,coursesinthehospotal,patientid,FinancialYear,Status7,Status1) values(@bedno,@id,@patientid,@session,@date,@userid)";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }

                    SqlCommand cmd7 = new SqlCommand(sql, cnn);
                    cmd7.Parameters.AddWithValue("@bedno", Bedno);
                    cmd7.Parameters.AddWithValue("@id", hdw);
                    cmd7.Parameters.AddWithValue("@patientid", patinetid);
                    cmd7.Parameters.AddWithValue("@session", $"{Global.Activesession}");
                    cmd7.Parameters.AddWithValue("@date", date);
                    cmd7.Parameters.AddWithValue("@userid", $"{Global.usermasterid}");
                    cmd7.ExecuteNonQuery();




                }

                catch
                {
                    Response.StatusCode = 500;

                }

            }



            // Section for txtsnhospitalcourseone, with master
            // tbldischargedetailsnewtableadddother5 and the per-patient table ending in other5.
            if (txtsnhospitalcourseone != "")
            {
                try
                {
                    string hdw = "";



                    sql = "select id,stattusofpatientcoursehospital from tbldischargedetailsnewtableadddother5 where stattusofpatientcoursehospital=@text";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    SqlCommand cmd6 = new SqlCommand(sql, cnn);
                    cmd6.Parameters.AddWithValue("@text", txtsnhospitalcourseone);
                    DataSet ds6 = new DataSet();
                    SqlDataAdapter adp6 = new SqlDataAdapter(cmd6);
                    adp6.Fill(ds6);

                    if (ds6 == null || ds6.Tables[0].Rows.Count == 0)
                    {

                        sql = "insert into tbldischargedetailsnewtableadddother5(stattusofpatientcoursehospital) values(@text)";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd7b = new SqlCommand(sql, cnn);
                        cmd7b.Parameters.AddWithValue("@text", txtsnhospitalcourseone);
                        cmd7b.ExecuteNonQuery();

                        sql = "select id,stattusofpatientcoursehospital from tbldischargedetailsnewtableadddother5 where stattusofpatientcoursehospital=@text";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd6b = new SqlCommand(sql, cnn);
                        cmd6b.Parameters.AddWithValue("@text", txtsnhospitalcourseone);
                        ds6 = new DataSet();
                        adp6 = new SqlDataAdapter(cmd6b);
                        adp6.Fill(ds6);


                        hdw = ds6.Tables[0].Rows[0]["id"].ToString();


                    }
                    else
                    {
                        hdw = ds6.Tables[0].Rows[0]["id"].ToString();
                    }




                    try
                    {
                        // Replaces the patient's other5 row with the one inserted below.
                        sql = "delete from tbldischargefinaltabledischargedetailsdnew11newtableaddother5 where patientid=@patientid";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd6d = new SqlCommand(sql, cnn);
                        cmd6d.Parameters.AddWithValue("@patientid", patinetid);
                        cmd6d.ExecuteNonQuery();
                    }
                    catch
                    {

                    }



                    sql = "insert into tbldischargefinaltabledischargedetailsdnew11newtableaddother5(bedno,coursesinthehospotal,patientid,FinancialYear,Status7,Status1) values(@bedno,@id,@patientid,@session,@date,@userid)";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }

                    SqlCommand cmd7 = new SqlCommand(sql, cnn);
                    cmd7.Parameters.AddWithValue("@bedno", Bedno);
                    cmd7.Parameters.AddWithValue("@id", hdw);
                    cmd7.Parameters.AddWithValue("@patientid", patinetid);
                    cmd7.Parameters.AddWithValue("@session", $"{Global.Activesession}");
                    cmd7.Parameters.AddWithValue("@date", date);
                    cmd7.Parameters.AddWithValue("@userid", $"{Global.usermasterid}");
                    cmd7.ExecuteNonQuery();




                }
                catch
                {
                    Response.StatusCode = 500;

                }
            }



            // Condition on discharge section. a11aconditionondischargemaster is searched with a
            // varchar(max) cast and Status '0', and a11atbldischargeconditionondischarge holds the
            // patient link. The id passes through the shared diagnosisid, and the re-select checks
            // for a row before reading it.
            if (txtdischargecondition != "")
            {
                try
                {
                    sql = "Select id from a11aconditionondischargemaster where  cast (conditiondischargemasted as Varchar(max))=@text and Status='0'";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }

                    SqlCommand cmd2 = new SqlCommand(sql, cnn);
                    cmd2.Parameters.AddWithValue("@text", txtdischargecondition);




                    DataSet ds2 = new DataSet();
                    SqlDataAdapter adp2 = new SqlDataAdapter(cmd2);
                    adp2.Fill(ds2);

                    if (ds2 == null || ds2.Tables[0].Rows.Count == 0)
                    {
                        sql = "insert into a11aconditionondischargemaster(conditiondischargemasted) values(@text)";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }

                        SqlCommand cmd2b = new SqlCommand(sql, cnn);
                        cmd2b.Parameters.AddWithValue("@text", txtdischargecondition);

                        cmd2b.ExecuteNonQuery();



                        sql = "Select id from a11aconditionondischargemaster where cast (conditiondischargemasted as Varchar(max))=@text and Status='0'";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }

                        SqlCommand cmd3 = new SqlCommand(sql, cnn);
                        cmd3.Parameters.AddWithValue("@text", txtdischargecondition);




                        ds2 = new DataSet();
                        adp2 = new SqlDataAdapter(cmd3);
                        adp2.Fill(ds2);

                        if (ds2 != null && ds2.Tables[0].Rows.Count != 0)
                        {
                            diagnosisid = ds2.Tables[0].Rows[0]["id"].ToString();
                        }



                    }
                    else
                    {
                        diagnosisid = ds2.Tables[0].Rows[0]["id"].ToString();
                    }
                    try
                    {
                        // Deletes by Patientid; the column spelling matches the insert below. A
                        // failure here is swallowed.
                        sql = "delete from a11atbldischargeconditionondischarge where Patientid=@patientid";
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        SqlCommand cmd6 = new SqlCommand(sql, cnn);
                        cmd6.Parameters.AddWithValue("@patientid", patinetid);
                        cmd6.ExecuteNonQuery();
                    }
                    catch
                    {

                    }

                    // conditionondischargeid receives the master id, Finaalyear the session and
                    // Status1 the user id. No bed id or date is stored for this section.
                    sql = "insert into a11atbldischargeconditionondischarge  (conditionondischargeid,Patientid,Finaalyear,Status1) values(@id,@patientid,@session,@userid)";
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }

                    SqlCommand cmd7 = new SqlCommand(sql, cnn);
                    cmd7.Parameters.AddWithValue("@id", diagnosisid);
                    cmd7.Parameters.AddWithValue("@patientid", patinetid);
                    cmd7.Parameters.AddWithValue("@session", $"{Global.Activesession}");
                    cmd7.Parameters.AddWithValue("@userid", $"{Global.usermasterid}");
                    cmd7.ExecuteNonQuery();


                }
                catch
                {
                    Response.StatusCode = 500;

                }
            }


            // The next appointment text is either the yyyy-MM-dd form of txtDate or empty when
            // parsing failed.
            string date111 = "";

            date111 = txtDate;



            try
            {




                // Records the saving user and the next appointment on the patient's IPD discharge
                // row for the active session. If no row matches, zero rows are affected and
                // nothing signals it, so the reply status is not changed for that case.
                sql = "update tblpatientdischarge set status1=@userid,nextappointment=@nextappointment where Financialyear=@session and patienthid=@patientid  and statusf4='IPD'";
                if (cnn.State == System.Data.ConnectionState.Closed)
                {
                    cnn.Open();
                }
                SqlCommand cmd = new SqlCommand(sql, cnn);
                cmd.Parameters.AddWithValue("@userid", $"{Global.usermasterid}");
                cmd.Parameters.AddWithValue("@nextappointment", date111.ToString());
                cmd.Parameters.AddWithValue("@session", $"{Global.Activesession}");
                cmd.Parameters.AddWithValue("@patientid", patinetid);
                cmd.ExecuteNonQuery();
            }
            catch
            {
                Response.StatusCode = 500;
            }


            try
            {


                // Sets the reception detail status to '6'. The admission lookup at the top accepts
                // Status up to '6', so the patient is still found when the same summary is saved
                // again.
                string saqVitalt = "Update tblreception_detail set Status='6' where rep_detailid=@patientid ";

                SqlCommand cmdSaveVitalt = new SqlCommand(saqVitalt, cnn);
                cmdSaveVitalt.Parameters.AddWithValue("@patientid", patinetid);
                if (cnn.State == System.Data.ConnectionState.Closed)
                {
                    cnn.Open();
                }
                cmdSaveVitalt.ExecuteNonQuery();
                // Closes the connection after the status update. The next block that needs it
                // reopens it through its closed-state check.
                cnn.Close();

            }

            catch
            {
                Response.StatusCode = 500;

            }


            // The report steps run only when the global flag is the text '1' and phone is
            // non-empty. phone holds the pancard column from the admission lookup, so the gate
            // stays closed when that lookup found nothing.
            if (Global.thischangestatusforadbmsendornot == "1" && phone != null && phone != "")
            {




                try
                {


                    // Any exception from this call is swallowed. A failure here neither stops the
                    // update below nor changes the reply status.
                    IPDPriscriptionreportnewreportsavetime(patinetid);


                }
                catch
                {

                }


                try
                {


                    // Stores the value of pdfbyteforsavetimepdf, as it reads after the call above,
                    // turned into text by string interpolation. It goes on the reception detail
                    // row for the active session, and a failure is ignored.
                    string saqVitalt = "Update tblreception_detail set pdfbyte=@pdfbyte where rep_detailid=@patientid and FinancialYear=@session";

                    SqlCommand cmdSaveVitalt = new SqlCommand(saqVitalt, cnn);
                    cmdSaveVitalt.Parameters.AddWithValue("@pdfbyte", $"{pdfbyteforsavetimepdf}");
                    cmdSaveVitalt.Parameters.AddWithValue("@patientid", patinetid);
                    cmdSaveVitalt.Parameters.AddWithValue("@session", $"{Global.Activesession}");
                    if (cnn.State == System.Data.ConnectionState.Closed)
                    {
                        cnn.Open();
                    }
                    cmdSaveVitalt.ExecuteNonQuery();
                    // Closes the connection again; the closing step below reopens it if needed.
                    cnn.Close();

                }

                catch
                {

                }


            }




            try
            {
                DataSet ds6 = new DataSet();
                // Checks whether a DischargeSummary row already exists in
                // [19abdmpriscriptiondetailsdfi] for this patient and the [20newrecord5] value
                // held in cat. This block runs whatever the global flag is.
                sql = "select abhanumber from [19abdmpriscriptiondetailsdfi] where patientautoid=@patientautoid and patientmasterid=@patientid and prescriptiontype='DischargeSummary'";
                if (cnn.State == System.Data.ConnectionState.Closed)
                {
                    cnn.Open();
                }

                SqlCommand cmd = new SqlCommand(sql, cnn);
                cmd.Parameters.AddWithValue("@patientautoid", cat);
                cmd.Parameters.AddWithValue("@patientid", patinetid);
                ds6 = new DataSet();
                SqlDataAdapter adp = new SqlDataAdapter(cmd);
                adp.Fill(ds6);


                // A row is added only when none exists and cat is non-empty. Repeated saves
                // therefore add at most one row per patient and cat value, and an empty cat skips
                // the insert.
                if ((ds6 == null || ds6.Tables[0].Rows.Count == 0) && cat != "")
                {


                    string PATIENTid = "";
                    try
                    {
                        // Appending the int 8 to a string appends its text. For example, cat
                        // "1234" gives "1234-8" for patientautoidcomnile.
                        PATIENTid = cat + "-" + 8;



                        // prescriptiontype is fixed to 'DischargeSummary' and statustype to '1'.
                        // addressnew takes PANno (the voteridcard column) and abhanumber takes
                        // phone (the pancard column).
                        string saqVitalt = "insert into [19abdmpriscriptiondetailsdfi] (prescriptiontype,addressnew,abhanumber,patientautoid,patientmasterid,statustype,patientautoidcomnile) values('DischargeSummary',@addressnew,@abhanumber,@patientautoid,@patientid,'1',@patientautoidcomnile)";

                        SqlCommand cmdSaveVitalt = new SqlCommand(saqVitalt, cnn);
                        cmdSaveVitalt.Parameters.AddWithValue("@addressnew", PANno);
                        cmdSaveVitalt.Parameters.AddWithValue("@abhanumber", phone);
                        cmdSaveVitalt.Parameters.AddWithValue("@patientautoid", cat);
                        cmdSaveVitalt.Parameters.AddWithValue("@patientid", patinetid);
                        cmdSaveVitalt.Parameters.AddWithValue("@patientautoidcomnile", PATIENTid);
                        if (cnn.State == System.Data.ConnectionState.Closed)
                        {
                            cnn.Open();
                        }
                        cmdSaveVitalt.ExecuteNonQuery();
                        // The connection is closed here only on success. On any path the using
                        // declaration disposes it when the method returns.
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



            // The posted list is returned unchanged. JsonResult leaves an earlier
            // Response.StatusCode of 500 in place, so when a guarded section failed the caller
            // gets that status with the same body.
            return Json(customers);
        }

    }


}
