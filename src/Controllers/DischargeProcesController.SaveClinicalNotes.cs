/*
 * Stores the discharge entries that a client posts for one patient: diagnoses, surgical
 * procedures, examination results, investigations and medicines. Each action reads the patient id
 * from the first posted item, deletes that patient's existing rows from its discharge detail
 * table, and then walks the items in order. For each item it splits the posted text at hyphens
 * into a name and a code, finds or creates a matching master row to get its id, and inserts a
 * detail row that points at that id. The medicine action skips the master lookup when the item
 * already carries a usable medicine id. All five actions run every command on one connection per
 * call, reopening it whenever an earlier step has closed it, and each returns a JSON flag that is
 * false only when a detail insert threw.
 */
using WebApplication1.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace WebApplication1.Controllers
{
    public partial class DischargeProcesController : Controller
    {
        //For HIN 2.0 ABDM Insert Diagnosis
        [HttpPost]
        public async Task<JsonResult> Insertdiagnosisdetailsd([FromBody] List<Priscription> user)
        {
            // Replaces the patient's discharge diagnoses with the posted list. Only the final
            // insert into tblDischargediagnosis can turn the returned flag false. Failures while
            // deleting, looking up or creating the master diagnosis row are caught and ignored, so
            // such an item is still written, with an empty diagnosis id if no id was found.
            bool getPriscription = false;

            // Round-trips the current local date through its short string form and formats it as
            // zero-padded year-month-day, so the time of day is dropped. The result is spliced
            // into the detail insert below as Date1.
            string todayDate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string treatmentid = "";

            string doctorid = "";
            string Patietid = "";

            try
            {
                // The patient, treatment and doctor ids come only from the first item, and later
                // items' values for these fields are ignored. An empty list or a null value leaves
                // the id as "", so the delete below then targets patientid "".
                treatmentid = user[0].treatmentid.ToString();
            }
            catch { }
            if (treatmentid == "")
            {
                treatmentid = "";
            }

            try
            {
                Patietid = user[0].Patietnautoid.ToString();
            }
            catch { }
            if (Patietid == "")
            {
                Patietid = "";
            }

            try
            {
                doctorid = user[0].doctorid.ToString();
            }
            catch { }
            if (doctorid == "")
            {
                doctorid = "";
            }


            // Every command in this action runs on this single connection, and the using
            // declaration disposes it when the action returns. Each step reopens the connection if
            // an earlier step closed it, which the master insert below does.
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection con = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand();
            bool insertFailed = false;

            try
            {
                // Deletes all of the patient's existing discharge diagnoses before the posted ones
                // are inserted, so the posted list becomes the complete set rather than being
                // added on. The delete and the inserts run as separate commands with no
                // transaction around them.
                string InsertQ = "delete from tblDischargediagnosis where patientid=@patientid";
                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }
                cmd = new SqlCommand(InsertQ, con);
                cmd.Parameters.AddWithValue("@patientid", Patietid);
                cmd.ExecuteNonQuery();


            }
            catch
            { }
            // Each item is handled independently. If the same text appears twice in the list, the
            // second occurrence finds the master row created for the first, and each still gets
            // its own detail row. A null list makes user.Count throw outside any catch, so the
            // request ends with an exception instead of returning the flag.
            for (int i = 0; i < user.Count; i++)
            {

                string diagonsis = "";
                string abdm = "";
                string abdmLoinc = "";
                try
                {
                    // The full posted text, hyphen and code included, is stored as the master
                    // table's combinerecord and is the key used to find an existing master row.
                    abdmLoinc = user[i].Chiefcomplaintname.ToString();
                }
                catch { }

                try
                {
                    try
                    {
                        // Splits at every hyphen but keeps only the first two parts. "Cough-123"
                        // gives name "Cough" and code "123". "A-B-C" gives name "A" and code "B",
                        // and "C" is dropped from those columns, although combinerecord still
                        // holds the whole text.
                        string[] splitString = user[i].Chiefcomplaintname.ToString().Split('-');
                        diagonsis = splitString[0];
                        abdm = splitString.Length > 1 ? splitString[1] : "";
                    }
                    catch { }
                    // When no code follows a hyphen, the whole posted text becomes the name. This
                    // covers text with no hyphen at all and text with a trailing hyphen, so
                    // "Cough-" is stored as the name "Cough-" with an empty code.
                    if (abdm == "")
                    {
                        try
                        {
                            diagonsis = user[i].Chiefcomplaintname.ToString();
                        }
                        catch { }
                    }



                    string IdReturn = "";
                    try
                    {
                        // Looks for an active master row, meaning one with Status '0', whose
                        // combinerecord equals the full posted text. Only the first returned id is
                        // used if several rows match.
                        string Q = "Select id from tbldiagnosisprovisional where combinerecord=@combinerecord and Status='0'";
                        if (con.State == ConnectionState.Closed)
                        {
                            con.Open();
                        }
                        cmd = new SqlCommand(Q, con);
                        cmd.Parameters.AddWithValue("@combinerecord", abdmLoinc);
                        DataSet ds = new DataSet();
                        SqlDataAdapter da = new SqlDataAdapter(cmd);
                        da.Fill(ds);
                        // An empty result means no active master row carries this text, so one is
                        // created and then read back to learn its id.
                        if (ds == null || ds.Tables[0].Rows.Count == 0)
                        {
                            try
                            {
                                // The new master row stores the split name and code plus the full
                                // text. Its status is set to '0' so that the follow-up select,
                                // which filters on Status '0', can find it.
                                string Insert = "insert into tbldiagnosisprovisional(dignosis,status,abdmstcode,combinerecord) values(@dignosis,'0',@abdmstcode,@combinerecord)";
                                cmd = new SqlCommand(Insert, con);
                                cmd.Parameters.AddWithValue("@dignosis", diagonsis);
                                cmd.Parameters.AddWithValue("@abdmstcode", abdm);
                                cmd.Parameters.AddWithValue("@combinerecord", abdmLoinc);
                                if (con.State == ConnectionState.Closed)
                                {
                                    con.Open();
                                }
                                cmd.ExecuteNonQuery();
                                // Closes the shared connection after the insert. The read-back and
                                // the detail insert below reopen it through their state checks.
                                con.Close();
                            }
                            catch
                            { }
                            //Resulat Return ID
                            try
                            {

                                // Reads back the id of the row just inserted by matching the same
                                // combinerecord. If the insert failed and no row matches, IdReturn
                                // stays "" and the detail row below is written with an empty
                                // diagnosis id.
                                string Q1 = "Select id from tbldiagnosisprovisional where combinerecord=@combinerecord  and Status='0'";
                                if (con.State == ConnectionState.Closed)
                                {
                                    con.Open();
                                }
                                cmd = new SqlCommand(Q1, con);
                                cmd.Parameters.AddWithValue("@combinerecord", abdmLoinc);
                                DataSet ds1 = new DataSet();
                                SqlDataAdapter da1 = new SqlDataAdapter(cmd);
                                da1.Fill(ds1);
                                if (ds1 != null && ds1.Tables[0].Rows.Count != 0)
                                {

                                    IdReturn = ds1.Tables[0].Rows[0]["id"].ToString();


                                }
                            }
                            catch
                            {

                            }
                        }
                        else
                        {
                            try
                            {
                                IdReturn = ds.Tables[0].Rows[0]["id"].ToString();

                            }
                            catch
                            {
                                // A matching row exists but its id could not be read, so the id
                                // falls back to "1".
                                IdReturn = "1";
                            }

                        }
                    }
                    catch
                    { }



                    // This constant is written to the detail row's field3 column for every
                    // diagnosis.
                    string DiagnosisType = "0";
                    try
                    {
                        // dignosisname receives the master row id, not the diagnosis text. Date1
                        // receives the date formatted above and field3 receives the constant "0";
                        // both are concatenated into the command text.
                        string InsertQ = "insert into tblDischargediagnosis (patientid,dignosisname,Date1,field3,Status1) values(@patientid,@dignosisname,'" + todayDate + "','" + DiagnosisType + "',@status1)";
                        if (con.State == ConnectionState.Closed)
                        {
                            con.Open();
                        }
                        cmd = new SqlCommand(InsertQ, con);
                        cmd.Parameters.AddWithValue("@patientid", Patietid);
                        cmd.Parameters.AddWithValue("@dignosisname", IdReturn);
                        // Status1 holds Global.Activesession converted to text, or "" when that
                        // conversion yields null. The other actions put this value in their
                        // financial-year column instead.
                        cmd.Parameters.AddWithValue("@status1", Convert.ToString(Global.Activesession) ?? "");
                        // A failure here is the only thing that sets insertFailed. The loop
                        // carries on with the next item, so one failing item does not stop the
                        // rest from being written.
                        cmd.ExecuteNonQuery();
                    }
                    catch
                    { insertFailed = true; }



                }
                catch
                { }

            }
            // The result is true when every attempted detail insert succeeded, including when the
            // list was empty and nothing was inserted.
            getPriscription = !insertFailed;
            return Json(new be<Boolean>(getPriscription));
        }
        //For HIN 2.0 Exam.Find Insert start
        [HttpPost]
        public async Task<JsonResult> InsertExamfindigdetailsd([FromBody] List<Priscription> user)
        {
            // Follows the same steps as the diagnosis action, but replaces the patient's rows in
            // tbldischargesurgicalprocedure and uses zzztblSURGICALPRO as the master table, keyed
            // by the full posted text. The master id goes into patientdiagnosis,
            // Global.Activesession into FinancialYear and Global.usermasterid into Status1. Only a
            // failing detail insert makes the returned flag false.
            bool getPriscription = false;

            string todayDate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string treatmentid = "";

            string doctorid = "";
            string Patietid = "";

            try
            {
                treatmentid = user[0].treatmentid.ToString();
            }
            catch { }
            if (treatmentid == "")
            {
                treatmentid = "";
            }

            try
            {
                Patietid = user[0].Patietnautoid.ToString();
            }
            catch { }
            if (Patietid == "")
            {
                Patietid = "";
            }

            try
            {
                doctorid = user[0].doctorid.ToString();
            }
            catch { }
            if (doctorid == "")
            {
                doctorid = "";
            }


            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection con = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand();
            bool insertFailed = false;

            try
            {
                // Clears every surgical-procedure row for the patient first, so the posted list
                // replaces what was stored rather than adding to it.
                string InsertQ = "delete from tbldischargesurgicalprocedure where patientid=@patientid";
                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }
                cmd = new SqlCommand(InsertQ, con);
                cmd.Parameters.AddWithValue("@patientid", Patietid);
                cmd.ExecuteNonQuery();


            }
            catch
            { }
            for (int i = 0; i < user.Count; i++)
            {



                string diagonsis = "";
                string abdm = "";

                string abdmLoinc = "";
                try
                {
                    abdmLoinc = user[i].Chiefcomplaintname.ToString();
                }
                catch { }

                try
                {
                    try
                    {
                        // Uses the same split rule as the diagnosis action. The part before the
                        // first hyphen goes into the master text column, and the part after it, up
                        // to any second hyphen, is the code.
                        string[] splitString = user[i].Chiefcomplaintname.ToString().Split('-');
                        diagonsis = splitString[0];
                        abdm = splitString.Length > 1 ? splitString[1] : "";
                    }
                    catch { }
                    if (abdm == "")
                    {
                        try
                        {
                            diagonsis = user[i].Chiefcomplaintname.ToString();
                        }
                        catch { }
                    }



                    string IdReturn = "";
                    try
                    {
                        // Matches on the exact full posted text and Status '0'. A posted entry
                        // that differs only in spacing or in its code part is treated as a new
                        // procedure and gets its own master row.
                        string Q = "Select id from zzztblSURGICALPRO where combinerecord=@combinerecord and Status='0'";
                        if (con.State == ConnectionState.Closed)
                        {
                            con.Open();
                        }
                        cmd = new SqlCommand(Q, con);
                        cmd.Parameters.AddWithValue("@combinerecord", abdmLoinc);
                        DataSet ds = new DataSet();
                        SqlDataAdapter da = new SqlDataAdapter(cmd);
                        da.Fill(ds);
                        if (ds == null || ds.Tables[0].Rows.Count == 0)
                        {
                            try
                            {
                                // Sets status '0' on the new master row so the read-back below,
                                // which filters on Status '0', returns it.
                                string Insert = "insert into zzztblSURGICALPRO(text,status,abdmstcode,combinerecord) values(@text,'0',@abdmstcode,@combinerecord)";
                                cmd = new SqlCommand(Insert, con);
                                cmd.Parameters.AddWithValue("@text", diagonsis);
                                cmd.Parameters.AddWithValue("@abdmstcode", abdm);
                                cmd.Parameters.AddWithValue("@combinerecord", abdmLoinc);
                                if (con.State == ConnectionState.Closed)
                                {
                                    con.Open();
                                }
                                cmd.ExecuteNonQuery();
                                // Closing the connection here is why every later step checks the
                                // connection state before running.
                                con.Close();
                            }
                            catch
                            { }
                            //Resulat Return ID

                            try
                            {
                                string Q1 = "Select id from zzztblSURGICALPRO where combinerecord=@combinerecord  and Status='0'";
                                if (con.State == ConnectionState.Closed)
                                {
                                    con.Open();
                                }
                                cmd = new SqlCommand(Q1, con);
                                cmd.Parameters.AddWithValue("@combinerecord", abdmLoinc);
                                DataSet ds1 = new DataSet();
                                SqlDataAdapter da1 = new SqlDataAdapter(cmd);
                                da1.Fill(ds1);
                                if (ds1 != null && ds1.Tables[0].Rows.Count != 0)
                                {

                                    // The first matching id wins. An item whose master row could
                                    // be neither found nor created keeps IdReturn "" and is still
                                    // written below.
                                    IdReturn = ds1.Tables[0].Rows[0]["id"].ToString();


                                }
                            }
                            catch
                            {

                            }
                        }
                        else
                        {
                            try
                            {
                                IdReturn = ds.Tables[0].Rows[0]["id"].ToString();

                            }
                            catch
                            {
                                // A matching row exists but its id could not be read, so "1" is
                                // used instead.
                                IdReturn = "1";
                            }

                        }
                    }
                    catch
                    { }

                    try
                    {

                        // patientdiagnosis holds the master procedure id rather than the procedure
                        // text.
                        string InsertQ = "insert into tbldischargesurgicalprocedure (patientdiagnosis,patientid,FinancialYear,Status1) values(@patientdiagnosis,@patientid,@financialyear,@status1)";
                        if (con.State == ConnectionState.Closed)
                        {
                            con.Open();
                        }
                        cmd = new SqlCommand(InsertQ, con);
                        cmd.Parameters.AddWithValue("@patientdiagnosis", IdReturn);
                        cmd.Parameters.AddWithValue("@patientid", Patietid);
                        cmd.Parameters.AddWithValue("@financialyear", Convert.ToString(Global.Activesession) ?? "");
                        // Status1 records Global.usermasterid as text, while FinancialYear holds
                        // the active session value.
                        cmd.Parameters.AddWithValue("@status1", Global.usermasterid.ToString());
                        cmd.ExecuteNonQuery();


                    }
                    catch
                    { insertFailed = true; }

                }
                catch
                { }

            }
            // The flag is false only if at least one detail insert threw.
            getPriscription = !insertFailed;
            return Json(new be<Boolean>(getPriscription));
        }
        //For HIN 2.0 Exam.Find insert end
        //For HIN 2.0 ABDM Vital Sign Result Insert Start
        [HttpPost]
        public async Task<JsonResult> InsertExamfindigdetailsdvital([FromBody] List<Priscription> user)
        {
            // Replaces the patient's examination results. Each item carries a check name, with an
            // optional code, and a result. The name is matched in tblcheckup, and a row linking
            // that checkup id to the result is written to tbldischagetonexaminationdetails. Items
            // with an empty or missing result are skipped entirely. Items whose result is exactly
            // "0" get a master row if needed, but no detail row.
            bool getPriscription = false;

            string todayDate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string treatmentid = "";

            string doctorid = "";
            string Patietid = "";

            try
            {
                treatmentid = user[0].treatmentid.ToString();
            }
            catch { }
            if (treatmentid == "")
            {
                treatmentid = "";
            }

            try
            {
                Patietid = user[0].Patietnautoid.ToString();
            }
            catch { }
            if (Patietid == "")
            {
                Patietid = "";
            }

            try
            {
                doctorid = user[0].doctorid.ToString();
            }
            catch { }
            if (doctorid == "")
            {
                doctorid = "";
            }


            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection con = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand();
            bool insertFailed = false;

            try
            {
                // Unlike the other actions, the delete closes the connection right after it runs,
                // so the first lookup in the loop reopens it.
                string InsertQ = "delete from tbldischagetonexaminationdetails where patientid=@patientid";
                cmd = new SqlCommand(InsertQ, con);
                cmd.Parameters.AddWithValue("@patientid", Patietid);
                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }
                cmd.ExecuteNonQuery();
                con.Close();

            }
            catch
            { }
            for (int i = 0; i < user.Count; i++)
            {



                string diagonsis = "";
                string abdm = "";

                string abdmLoinc = "";
                try
                {
                    abdmLoinc = user[i].Chiefcomplaintname.ToString();
                }
                catch { }
                // A missing name leaves both the name and the code empty, so the lookup below then
                // searches tblcheckup for Name "".
                try
                {
                    string[] splitString = user[i].Chiefcomplaintname.ToString().Split('-');
                    diagonsis = splitString[0];
                    abdm = splitString.Length > 1 ? splitString[1] : "";
                }
                catch { }
                if (abdm == "")
                {
                    try
                    {
                        diagonsis = user[i].Chiefcomplaintname.ToString();
                    }
                    catch { }
                }

                string Result = "";
                try
                {
                    // The result text comes from comtxtvitalresutlnames. A null value there is
                    // caught and leaves Result "", which skips the item.
                    Result = user[i].comtxtvitalresutlnames.ToString();
                }
                catch { }


                // An empty result skips both the master lookup and the detail insert, so no master
                // row is created for such an item.
                if (Result != "")
                {
                    string IdReturn = "";
                    try
                    {
                        // Unlike the other actions, the master row is matched by the split name,
                        // not by the full posted text. "Pulse-1" and "Pulse-2" therefore share one
                        // checkup row, whose stored code is the one posted first.
                        string Q = "Select id from tblcheckup where Name=@name and Status='0'";
                        if (con.State == ConnectionState.Closed)
                        {
                            con.Open();
                        }
                        cmd = new SqlCommand(Q, con);
                        cmd.Parameters.AddWithValue("@name", diagonsis);
                        DataSet ds = new DataSet();
                        SqlDataAdapter da = new SqlDataAdapter(cmd);
                        da.Fill(ds);
                        if (ds == null || ds.Tables[0].Rows.Count == 0)
                        {
                            try
                            {
                                // New checkup rows get status '0' so the read-back by name finds
                                // them. The full posted text is stored in combinerecord but is not
                                // used for matching in this action.
                                string Insert = "insert into tblcheckup(Name,status,abdmstcode,combinerecord) values(@name,'0',@abdmstcode,@combinerecord)";
                                cmd = new SqlCommand(Insert, con);
                                cmd.Parameters.AddWithValue("@name", diagonsis);
                                cmd.Parameters.AddWithValue("@abdmstcode", abdm);
                                cmd.Parameters.AddWithValue("@combinerecord", abdmLoinc);
                                if (con.State == ConnectionState.Closed)
                                {
                                    con.Open();
                                }
                                cmd.ExecuteNonQuery();
                                con.Close();
                            }
                            catch
                            { }
                            //Resulat Return ID
                            try
                            {

                                // Reads the id back by name. If that name is stored more than once
                                // with Status '0', the first returned row is used.
                                string Q1 = "Select id from tblcheckup where Name=@name  and Status='0'";
                                if (con.State == ConnectionState.Closed)
                                {
                                    con.Open();
                                }
                                cmd = new SqlCommand(Q1, con);
                                cmd.Parameters.AddWithValue("@name", diagonsis);
                                DataSet ds1 = new DataSet();
                                SqlDataAdapter da1 = new SqlDataAdapter(cmd);
                                da1.Fill(ds1);
                                if (ds1 != null && ds1.Tables[0].Rows.Count != 0)
                                {

                                    IdReturn = ds1.Tables[0].Rows[0]["id"].ToString();


                                }
                            }
                            catch
                            {

                            }
                        }
                        else
                        {
                            try
                            {
                                IdReturn = ds.Tables[0].Rows[0]["id"].ToString();

                            }
                            catch
                            {
                                // The row was found but its id could not be read, so "1" is used
                                // instead.
                                IdReturn = "1";
                            }

                        }
                    }
                    catch
                    { }



                    try
                    {
                        // A result of exactly "0" writes nothing, so that check is left off the
                        // patient's record. Other values, such as "0.0", are stored as given.
                        if (Result != "0")
                        {
                            // checkup holds the tblcheckup id and resulat holds the posted result
                            // text. FinancialYear and Status1 take Global.Activesession and
                            // Global.usermasterid, each as "" when its conversion yields null.
                            string InsertQ = "insert into tbldischagetonexaminationdetails (checkup,resulat,patientid,FinancialYear,Status1) values(@checkup,@resulat,@patientid,@financialyear,@status1)";
                            cmd = new SqlCommand(InsertQ, con);
                            cmd.Parameters.AddWithValue("@checkup", IdReturn);
                            cmd.Parameters.AddWithValue("@resulat", Result);
                            cmd.Parameters.AddWithValue("@patientid", Patietid);
                            cmd.Parameters.AddWithValue("@financialyear", Convert.ToString(Global.Activesession) ?? "");
                            cmd.Parameters.AddWithValue("@status1", Convert.ToString(Global.usermasterid) ?? "");
                            if (con.State == ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            cmd.ExecuteNonQuery();
                            // The connection is closed after each detail row, and the next item's
                            // lookup reopens it.
                            con.Close();
                        }
                    }
                    catch
                    { insertFailed = true; }

                }

            }
            // Skipped items do not affect the flag; it is false only if an attempted detail insert
            // threw.
            getPriscription = !insertFailed;
            return Json(new be<Boolean>(getPriscription));
        }
        //For HIN 2.0 ABDM Vital Sign Result Insert end
        //For HIN 2.0 ABDM Investigation Ref. Insert Start
        [HttpPost]
        public async Task<JsonResult> InsertInvestigatindetialsdworkind([FromBody] List<Priscription> user)
        {
            // Replaces the patient's investigation rows in a11atbldischargeinvestigation, finding
            // or creating each posted investigation in the a1investigation master table by its
            // full posted text. The lookup, master insert and read-back share one try block here.
            // A failure in any of them therefore skips the rest and leaves the investigation id
            // empty for the detail row.
            bool getPriscription = false;

            string todayDate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string time = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();

            string treatmentid = "";

            string doctorid = "";
            string Patietid = "";

            try
            {
                treatmentid = user[0].treatmentid.ToString();
            }
            catch { }
            if (treatmentid == "")
            {
                treatmentid = "";
            }

            try
            {
                Patietid = user[0].Patietnautoid.ToString();
            }
            catch { }
            if (Patietid == "")
            {
                Patietid = "";
            }

            try
            {
                doctorid = user[0].doctorid.ToString();
            }
            catch { }
            if (doctorid == "")
            {
                doctorid = "";
            }


            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection con = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand();
            bool insertFailed = false;

            try
            {
                // Clears the patient's investigation rows before the loop. The connection stays
                // open for the loop after this.
                string Q = "delete from a11atbldischargeinvestigation where patientid=@patientid";
                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }
                cmd = new SqlCommand(Q, con);
                cmd.Parameters.AddWithValue("@patientid", Patietid);
                cmd.ExecuteNonQuery();

            }
            catch
            { }
            for (int i = 0; i < user.Count; i++)
            {



                string abdmLoinc = "";

                try
                {
                    abdmLoinc = user[i].Chiefcomplaintname.ToString();
                }
                catch { }

                string IdReturn = "";

                string investigation = "";

                string abdm = "";

                try
                {
                    try
                    {
                        // Uses the same split rule: the name is the part before the first hyphen
                        // and the code is the part after it. When there is no code, the whole text
                        // becomes the name.
                        string[] splitString = user[i].Chiefcomplaintname.ToString().Split('-');
                        investigation = splitString[0];
                        abdm = splitString.Length > 1 ? splitString[1] : "";
                    }
                    catch { }
                    if (abdm == "")
                    {
                        try
                        {
                            investigation = user[i].Chiefcomplaintname.ToString();
                        }
                        catch { }
                    }



                    try
                    {
                        string Q = "Select id from a1investigation where combinerecord=@combinerecord and Status='0'";
                        if (con.State == ConnectionState.Closed)
                        {
                            con.Open();
                        }
                        cmd = new SqlCommand(Q, con);
                        cmd.Parameters.AddWithValue("@combinerecord", abdmLoinc.ToString());
                        DataSet ds = new DataSet();
                        SqlDataAdapter da = new SqlDataAdapter(cmd);
                        da.Fill(ds);

                        if (ds == null || ds.Tables[0].Rows.Count == 0)
                        {

                            // This insert sets no Status value, but the read-back below filters on
                            // Status '0'. Whether it finds the new row therefore depends on how
                            // the table fills Status for new rows; if no row matches, IdReturn
                            // stays "".
                            string Insert = "insert into a1investigation(investigation,abdmstcode,combinerecord) values(@investigation,@abdmstcode,@combinerecord)";
                            if (con.State == ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            cmd = new SqlCommand(Insert, con);
                            cmd.Parameters.AddWithValue("@investigation", investigation);
                            cmd.Parameters.AddWithValue("@abdmstcode", abdm);
                            cmd.Parameters.AddWithValue("@combinerecord", abdmLoinc);
                            // There is no Close after this insert, so the connection stays open
                            // for the read-back and the detail insert.
                            cmd.ExecuteNonQuery();


                            string Q1 = "Select id from a1investigation where combinerecord=@combinerecord and Status='0'";
                            if (con.State == ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            cmd = new SqlCommand(Q1, con);
                            cmd.Parameters.AddWithValue("@combinerecord", abdmLoinc.ToString());
                            DataSet ds1 = new DataSet();
                            SqlDataAdapter da1 = new SqlDataAdapter(cmd);
                            da1.Fill(ds1);
                            if (ds1 == null || ds1.Tables[0].Rows.Count == 0)
                            {

                            }
                            else
                            {
                                IdReturn = ds1.Tables[0].Rows[0]["id"].ToString();
                            }
                        }
                        else
                        {
                            // For an existing match the first row's id is used. Unlike the other
                            // actions, there is no fallback to "1" if reading it fails, so
                            // IdReturn stays "".
                            IdReturn = ds.Tables[0].Rows[0]["id"].ToString();
                        }
                    }
                    catch
                    { }



                    string id = IdReturn.ToString();



                    // This value is fixed to "P", so the check below always passes and every item
                    // gets a detail row.
                    string investigation_advised = "P";

                    if (investigation_advised == "P")
                    {
                        try
                        {
                            // investigationid holds the master id, which may be "". Finaalyear
                            // holds the active session value and Status1 holds Global.usermasterid
                            // as text.
                            string InsertQ = "insert into a11atbldischargeinvestigation (investigationid,Patientid,Finaalyear,Status1) values(@investigationid,@patientid,@finaalyear,@status1)";
                            if (con.State == ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            cmd = new SqlCommand(InsertQ, con);
                            cmd.Parameters.AddWithValue("@investigationid", id);
                            cmd.Parameters.AddWithValue("@patientid", Patietid);
                            cmd.Parameters.AddWithValue("@finaalyear", Convert.ToString(Global.Activesession) ?? "");
                            cmd.Parameters.AddWithValue("@status1", Global.usermasterid.ToString());
                            cmd.ExecuteNonQuery();

                        }
                        catch
                        { insertFailed = true; }
                    }

                }
                catch
                { }

            }
            // The flag is false only when one of the detail inserts threw.
            getPriscription = !insertFailed;
            return Json(new be<Boolean>(getPriscription));
        }
        // for HIN 2.0 ABDM Investigation Ref. Insert End


        [HttpPost]
        public async Task<JsonResult> Insertmedicinedetailsworking([FromBody] List<Priscription> user)
        {
            // Replaces the patient's discharge medicines in
            // tbldischagetmedicicaldetails1dishcarge, keyed by Recptid. Each item supplies a
            // medicine text with an optional code, an optional medicine id, a frequency text and
            // key, a unit and a number. A medicine id of "0" or "1" triggers a find-or-create in
            // medicinemaster by the full posted text. The frequency key is found or created in
            // medicinefeature_master to get a Feature_Id. The detail row then combines both ids
            // with the posted values and fixed defaults for the timing columns.
            bool getPriscription = false;

            string todayDate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string time = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            string treatmentid = "";

            string doctorid = "";
            string Patietid = "";
            string Tokenid = "1";
            try
            {
                treatmentid = user[0].treatmentid.ToString();
            }
            catch { }
            if (treatmentid == "")
            {
                treatmentid = "";
            }

            try
            {
                Patietid = user[0].Patietnautoid.ToString();
            }
            catch { }
            if (Patietid == "")
            {
                Patietid = "";
            }

            try
            {
                doctorid = user[0].doctorid.ToString();
            }
            catch { }
            if (doctorid == "")
            {
                doctorid = "";
            }


            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection con = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand();
            bool insertFailed = false;

            try
            {
                // Medicine rows are keyed by Recptid rather than patientid, but the value is the
                // same patient id taken from the first item.
                string InsertQ = "delete from tbldischagetmedicicaldetails1dishcarge where Recptid=@recptid";
                cmd = new SqlCommand(InsertQ, con);
                cmd.Parameters.AddWithValue("@recptid", Patietid);
                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }
                cmd.ExecuteNonQuery();
                con.Close();

            }
            catch
            { }
            for (int i = 0; i < user.Count; i++)
            {

                // MedicienId starts as "1", so an item without Chiefcomplaintname2 goes through
                // the master lookup below. MorningCount is written to Status3 on every row.
                string MedicienId = "1";
                string MorningCount = "1";

                string MedicienName = "";


                string Medicienloinc2 = "";
                string Medicienloinc = "";

                string abdm = "";



                string MedicinenameLoinAcc = "";
                try
                {
                    // The full posted text is kept unchanged and used as the combinerecord key for
                    // medicinemaster.
                    MedicinenameLoinAcc = user[i].Chiefcomplaintname.ToString();
                }
                catch { }



                try
                {
                    string[] splitString = user[i].Chiefcomplaintname.ToString().Split('-');
                    MedicienName = splitString[0];
                    abdm = splitString.Length > 1 ? splitString[1] : "";
                }
                catch { }
                if (abdm == "")
                {
                    try
                    {
                        MedicienName = user[i].Chiefcomplaintname.ToString();
                    }
                    catch { }
                }

                try
                {
                    // A posted medicine id other than "0" or "1" is used as it is, and the master
                    // lookup is skipped. A null value leaves the default "1".
                    MedicienId = user[i].Chiefcomplaintname2.ToString();
                }
                catch { }

                string number = "";
                try
                {
                    // This value is passed through unchanged into a20newrecord5.
                    number = user[i].resioncodedurationwi1.ToString();
                }
                catch { }

                // An id of "0" or "1" is resolved from medicinemaster by the full posted text. For
                // example, "Tab-77" matches only a row whose combinerecord is exactly "Tab-77" and
                // whose Status is '0'.
                if (MedicienId == "0" || MedicienId == "1")
                {
                    string NewMedicien = "";
                    try
                    {
                        // The query selects Id while the code below reads "id". DataRow lookup by
                        // column name falls back to a case-insensitive match, so this reads the Id
                        // column.
                        string Q = "select Id,Medicinename from medicinemaster where Status='0' and combinerecord=@combinerecord";
                        if (con.State == ConnectionState.Closed)
                        {
                            con.Open();
                        }
                        cmd = new SqlCommand(Q, con);
                        cmd.Parameters.AddWithValue("@combinerecord", MedicinenameLoinAcc.ToString());
                        DataSet ds = new DataSet();
                        SqlDataAdapter da = new SqlDataAdapter(cmd);
                        da.Fill(ds);
                        if (ds == null || ds.Tables[0].Rows.Count == 0)
                        {
                            // "N" marks that there is no active match. If the query itself throws,
                            // the marker stays "" and MedicienId keeps the posted "0" or "1".
                            NewMedicien = "N";
                        }
                        else
                        {
                            MedicienId = ds.Tables[0].Rows[0]["id"].ToString();
                        }
                    }
                    catch
                    { }

                    if (NewMedicien == "N")
                    {
                        try
                        {
                            // The new medicine row sets six Status columns to '1' but leaves
                            // Status unset. The read-back below filters on Status '0', so it finds
                            // this row only if the table's default gives Status that value;
                            // otherwise MedicienId keeps "0" or "1".
                            string Insert = "insert into medicinemaster (Medicinename,Status1,Status2,Status3,Status4,Status6,Status7,abdmstcode,combinerecord) values(@medicinename,'1','1','1','1','1','1',@abdmstcode,@combinerecord)";
                            cmd = new SqlCommand(Insert, con);
                            cmd.Parameters.AddWithValue("@medicinename", MedicienName.ToString());
                            cmd.Parameters.AddWithValue("@abdmstcode", abdm);
                            cmd.Parameters.AddWithValue("@combinerecord", MedicinenameLoinAcc);
                            if (con.State == ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            cmd.ExecuteNonQuery();
                            con.Close();
                        }
                        catch
                        { }
                        try
                        {
                            string Q1 = "select Id,Medicinename from medicinemaster where Status='0' and combinerecord=@combinerecord";
                            if (con.State == ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            cmd = new SqlCommand(Q1, con);
                            cmd.Parameters.AddWithValue("@combinerecord", MedicinenameLoinAcc.ToString());
                            DataSet ds1 = new DataSet();
                            SqlDataAdapter da1 = new SqlDataAdapter(cmd);
                            da1.Fill(ds1);
                            if (ds1 != null && ds1.Tables[0].Rows.Count != 0)
                            {
                                // The newly found medicine id replaces the "0" or "1" that
                                // triggered the lookup.
                                MedicienId = ds1.Tables[0].Rows[0]["id"].ToString();
                            }
                        }
                        catch
                        { }
                    }
                }


                try
                {
                    // Chiefcomplaintnameid2 becomes the unit, which is written to both Disageid
                    // and Status7.
                    Medicienloinc2 = user[i].Chiefcomplaintnameid2.ToString();


                }
                catch { }

                try
                {
                    Medicienloinc = user[i].Chiefcomplaintnameid.ToString();


                }
                catch { }

                string Frequehcy = "";


                try
                {
                    // The frequency text is stored as posted in field3.
                    Frequehcy = user[i].Chiefcomplaintname1.ToString();


                }
                catch { }


                string FrequehcyId = "";

                try
                {
                    // The frequency key is matched against Feature_name in medicinefeature_master,
                    // and its Feature_Id becomes doseage, which is written to wayofuse.
                    FrequehcyId = user[i].Chiefcomplaintnameid1.ToString();
                }
                catch { }




                string doseage = "";
                try
                {
                    // An empty or missing key is looked up as Feature_name "". If no such row
                    // exists yet, one is created for it, just as for any other unmatched key.
                    string Q = "select Feature_Id,Feature_name from medicinefeature_master where Status='0' and Feature_name=@featurename";
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(Q, con);
                    cmd.Parameters.AddWithValue("@featurename", FrequehcyId);
                    DataSet ds = new DataSet();
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    da.Fill(ds);
                    if (ds == null || ds.Tables[0].Rows.Count == 0)
                    {
                        try
                        {
                            // This insert sets only Feature_name. The read-back filters on Status
                            // '0', so it returns the new row only if the table's default gives
                            // Status that value; otherwise doseage stays "".
                            string Insert = "insert into medicinefeature_master (Feature_name) values(@featurename)";
                            cmd = new SqlCommand(Insert, con);
                            cmd.Parameters.AddWithValue("@featurename", FrequehcyId);
                            if (con.State == ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            cmd.ExecuteNonQuery();
                            con.Close();

                        }
                        catch
                        { }
                        try
                        {
                            string Q1 = "select Feature_Id,Feature_name from medicinefeature_master where Status='0' and Feature_name=@featurename";
                            if (con.State == ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            cmd = new SqlCommand(Q1, con);
                            cmd.Parameters.AddWithValue("@featurename", FrequehcyId);
                            DataSet ds1 = new DataSet();
                            SqlDataAdapter da1 = new SqlDataAdapter(cmd);
                            da1.Fill(ds1);
                            if (ds1 != null && ds1.Tables[0].Rows.Count != 0)
                            {

                                doseage = ds1.Tables[0].Rows[0]["Feature_Id"].ToString();


                            }
                        }
                        catch
                        {

                        }
                    }
                    else
                    {
                        try
                        {
                            doseage = ds.Tables[0].Rows[0]["Feature_Id"].ToString();

                        }
                        catch
                        {
                            // The feature row exists but its Feature_Id could not be read, so "1"
                            // is used instead.
                            doseage = "1";
                        }

                    }
                }
                catch
                {

                }

                // The posted unit is reused as is; it is not looked up in any master table.
                string unit = Medicienloinc2;
                // The five timing columns are always written as "0" and Status6 as "1". These
                // constants are concatenated into the command text, while the posted values go in
                // as parameters.
                string Morining = "0";
                string noon = "0";
                string Night = "0";
                string EveningTime = "0";

                string bedtime = "0";
                string KeyNote = "1";
                try
                {

                    // Recptid gets the patient, medicineid the resolved medicine id, Disageid the
                    // unit, Date the date formatted at the start, wayofuse the feature id, and
                    // doctorid the first item's doctor. FinancialYear gets the active session
                    // value, type is always 'OPD', field3 gets the frequency text, Status1 the
                    // user id and a20newrecord5 the posted number.
                    string Insert = "insert into tbldischagetmedicicaldetails1dishcarge (Recptid,medicineid,Disageid,Morning,Afternoon,Evening,Night,Anytime,Date,wayofuse,doctorid,FinancialYear,type,field3,Status1,Status3,Status7,Status6,a20newrecord5) values(@recptid,@medicineid,@disageid,'" + Morining + "','" + EveningTime + "','" + noon + "','" + Night + "','" + bedtime + "','" + todayDate + "',@wayofuse,@doctorid,@financialyear,'OPD',@field3,@status1,'" + MorningCount + "',@status7,'" + KeyNote + "',@newrecord5)";
                    cmd = new SqlCommand(Insert, con);
                    cmd.Parameters.AddWithValue("@recptid", Patietid);
                    cmd.Parameters.AddWithValue("@medicineid", MedicienId);
                    cmd.Parameters.AddWithValue("@disageid", unit);
                    cmd.Parameters.AddWithValue("@wayofuse", doseage);
                    cmd.Parameters.AddWithValue("@doctorid", doctorid);
                    cmd.Parameters.AddWithValue("@financialyear", Convert.ToString(Global.Activesession) ?? "");
                    cmd.Parameters.AddWithValue("@field3", Frequehcy);
                    cmd.Parameters.AddWithValue("@status1", Convert.ToString(Global.usermasterid) ?? "");
                    cmd.Parameters.AddWithValue("@status7", Medicienloinc2);
                    cmd.Parameters.AddWithValue("@newrecord5", number);
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd.ExecuteNonQuery();
                    // The connection is closed after each item, and the next item's first step
                    // reopens it.
                    con.Close();

                }
                catch
                { insertFailed = true; }

            }
            // Failures in the medicine or feature lookups do not affect the flag; only a failed
            // detail insert makes it false.
            getPriscription = !insertFailed;
            return Json(new be<Boolean>(getPriscription));
        }
    }
}
